/*
 * Lists the print records of a set of orders, lets the user narrow them with filters, and lets
 * them view, reprint or close. OnInitializedAsync fills the filter drop-downs from DataCache and
 * the enums. If order ids were passed in, it then runs SearchOrderRecordListByOrderId. The search
 * reads the filter fields and writes recordDic and orderIds. Repair queues one record again and
 * reruns the search with the stored orderIds, so the list shows the new status under the same
 * filters. ShowPrintDetialAsync opens the ticket content in a dialog, and Close only calls the
 * parent's CloseAction.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using static DALLALIN.RMS.POS.Cores.LocalData;
using Microsoft.AspNetCore.Components;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace DALLALIN.RMS.POS.Pages.Print.PrintTask
{
    public partial class PrintOrderRecordPage
    {
        /// <summary>
        /// 订单打印记录
        /// </summary>
        private Dictionary<DateTime, List<PrintOrderRecordViewModel>> recordDic = new Dictionary<DateTime, List<PrintOrderRecordViewModel>>();

        /// <summary>
        /// 订单id
        /// </summary>
        private List<long> orderIds = new List<long>();

        /// <summary>
        /// 订单id
        /// </summary>
        [Parameter]
        public List<long> OrderIds { get => orderIds; set => orderIds = value; }

        /// <summary>
        /// 关闭依据
        /// </summary>
        [Parameter]
        public Action CloseAction { get; set; }
        /// <summary>
        /// 查询选项
        /// </summary>
        #region 查询选项

        /// <summary>
        /// 打印机id
        /// </summary>
        private long printerId = -1;

        /// <summary>
        /// 打印机
        /// </summary>
        private List<BootstrapBlazor.Components.SelectedItem> printerSelectItems = new List<BootstrapBlazor.Components.SelectedItem>();

        /// <summary>
        /// 操作人id
        /// </summary>
        private long operatorId = -1;

        /// <summary>
        /// 操作人
        /// </summary>
        private List<BootstrapBlazor.Components.SelectedItem> operatorSelectItems = new List<BootstrapBlazor.Components.SelectedItem>();

        /// <summary>
        /// 打印状态
        /// </summary>
        private int printStatus = -1;

        /// <summary>
        /// 打印状态
        /// </summary>
        private List<BootstrapBlazor.Components.SelectedItem> printStatusSelectItems = new List<BootstrapBlazor.Components.SelectedItem>();

        /// <summary>
        /// 单据类型
        /// </summary>
        private int ticketType = -1;

        /// <summary>
        /// 单据类型
        /// </summary>
        private List<BootstrapBlazor.Components.SelectedItem> ticketTypeSelectItems = new List<BootstrapBlazor.Components.SelectedItem>();

        /// <summary>
        /// 菜品名
        /// </summary>
        private string dishName = "";

        /// <summary>
        /// 是否只显示失败
        /// </summary>
        private bool isError = false;

        #endregion

        #region 构造页面数据

        /// <summary>
        /// Every option list gets a "-1" entry at index 0. This matches the -1 defaults of
        /// printerId, operatorId, printStatus and ticketType, which the search treats as no filter
        /// because it tests each value with "&gt; 0".
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            printerSelectItems = DataCache.Instance.PrinterInfos.Select(x => new BootstrapBlazor.Components.SelectedItem() { Text = x.PrinterName, Value = $"{x.PrinterId}" }).ToList();
            operatorSelectItems = DataCache.Instance.Staffs.Select(x => new BootstrapBlazor.Components.SelectedItem() { Text = x.StaffName, Value = $"{x.StaffId}" }).ToList();
            printStatusSelectItems = EnumUtil.GetEnumList<PrintStatusEnum>().Select(x => new BootstrapBlazor.Components.SelectedItem() { Text = x.GetDescription(), Value = $"{(int)x}" }).ToList();
            // Ticket types whose value is zero or negative are left out, so only positive values
            // can be chosen as a filter.
            ticketTypeSelectItems = EnumUtil.GetEnumList<PrintTicketType>().Where(x => (int)x > 0).Select(x => new BootstrapBlazor.Components.SelectedItem() { Text = x.GetDescription(), Value = $"{(int)x}" }).ToList();
            // The "all" options are inserted after the lists are built, so each one sits first,
            // ahead of the cached and enum entries.
            this.printerSelectItems.Insert(0, new BootstrapBlazor.Components.SelectedItem() { Text = "全部打印机", Value = "-1" });
            this.operatorSelectItems.Insert(0, new BootstrapBlazor.Components.SelectedItem() { Text = "全部", Value = "-1" });
            this.printStatusSelectItems.Insert(0, new BootstrapBlazor.Components.SelectedItem() { Text = "全部状态", Value = "-1" });
            this.ticketTypeSelectItems.Insert(0, new BootstrapBlazor.Components.SelectedItem() { Text = "全部票据", Value = "-1" });
            // A null list makes the lifted comparison false, and so does an empty one. In both
            // cases no search runs and recordDic stays the empty dictionary it started as.
            if (this.orderIds?.Count > 0)
            {
                await SearchOrderRecordListByOrderId(this.orderIds);
            }
            await base.OnInitializedAsync();
        }

        #endregion

        #region 查询打印记录

        public async Task SearchOrderRecordListByOrderId(List<long> orderIds)
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var orderRecords = await PrintRecordService.GetPrintOrderRecordListByOrderId(orderIds);
                // With isError on, only Fail and Anomaly records remain before the other filters
                // run. If a different status is also chosen, for example a success value, nothing
                // matches and the result is empty.
                orderRecords = orderRecords.WhereIF(isError, x => x.PrintStatus == PrintStatusEnum.Fail || x.PrintStatus == PrintStatusEnum.Anomaly).ToList();
                // Each WhereIF applies its predicate only when its condition holds, so a filter
                // left at -1 (or 0) passes every record. For example, printerId 5 with the others
                // at -1 keeps only printer 5's records. The dish name test is an ordinal,
                // case-sensitive substring match.
                orderRecords = orderRecords
                    .WhereIF(printerId > 0, x => x.PrinterId == printerId)
                    .WhereIF(operatorId > 0, x => x.CreatedBy == operatorId)
                    .WhereIF(printStatus > 0, x => (int)x.PrintStatus == printStatus)
                    .WhereIF(ticketType > 0, x => (int)x.PrintTicketType == ticketType)
                    .WhereIF(!string.IsNullOrWhiteSpace(dishName), x => x.PrintDishNameStr.Contains(dishName))
                    .ToList();
                // Sorting before grouping makes each group's list newest first, because GroupBy
                // keeps the source order inside each group.
                orderRecords = orderRecords.OrderByDescending(x => x.CreatedOn).ToList();
                // Records are grouped by OperationOn, so only records with exactly the same
                // DateTime share a key. Records with the same CreatedOn but different OperationOn
                // land in separate groups.
                recordDic = orderRecords.GroupBy(x => x.OperationOn).ToDictionary(x => x.Key, x => x.ToList());
                // A search that matches nothing leaves recordDic null, not empty. Before the first
                // search it is an empty dictionary, so code that reads it must handle both.
                recordDic = recordDic.Keys.Count == 0 ? null : recordDic;
                // The ids are kept so that Repair can refresh the same set of orders later.
                this.orderIds = orderIds;
                // Requests a re-render, since the fields changed inside the loading wrapper's
                // callback.
                StateHasChanged();
            });
        }

        #endregion

        #region ShowRecordDetail

        /// <summary>
        /// 根据打印记录类型获取单据说明
        /// </summary>
        /// <param name="printOrder"></param>
        /// <returns></returns>
        private string GetTicketOperationType(PrintOrderRecordViewModel printOrder)
        {
            string typeName = "";

            // A repair record returns its label at once, whatever its ticket type. For example, a
            // Checkout record flagged YES shows "订单补打" and never reaches the switch.
            if (printOrder.IsOrderRepair == (int)RetentionStatus.YES)
            {
                return "订单补打";
            }

            // Several ticket types share the fixed labels for dish return, pre-checkout, checkout,
            // booking, invoice and ordering. Types not listed fall to default, which returns the
            // empty string set above.
            switch (printOrder.PrintTicketType)
            {
                case PrintTicketType.DishBack1:
                    typeName = "退菜";
                    break;
                case PrintTicketType.PreCheckout:
                    typeName = "预结";
                    break;
                case PrintTicketType.Checkout:
                case PrintTicketType.PartPay:
                case PrintTicketType.DomeBill:
                    typeName = "结账";
                    break;
                case PrintTicketType.BookGoods1:
                case PrintTicketType.BookGoods2:
                    typeName = "预订";
                    break;
                case PrintTicketType.Invoice:
                    typeName = "发票";
                    break;
                case PrintTicketType.KitchenPrint:
                case PrintTicketType.Party:
                case PrintTicketType.GoodTick:
                case PrintTicketType.VoucherTick:
                    typeName = "下单";
                    break;
                case PrintTicketType.ModifyOrder:
                case PrintTicketType.RejectOrder:
                case PrintTicketType.AttendancePrint:
                case PrintTicketType.Consume:
                case PrintTicketType.CashIn:
                case PrintTicketType.CashOut:
                case PrintTicketType.ShiftChange:
                case PrintTicketType.DailyChange:
                case PrintTicketType.LogoutDailyReport:
                case PrintTicketType.Recharge:
                case PrintTicketType.PrintCenter:
                case PrintTicketType.PrintSettleMentCenter:
                case PrintTicketType.PrintMemberRechargeTick:
                case PrintTicketType.TakeoutCenter:
                case PrintTicketType.DailyBalanceReport:
                case PrintTicketType.MondayTicketPrint:
                case PrintTicketType.DishOrderCalculationPrint:
                case PrintTicketType.TakeoutMerchantMonthlyCheckout:
                case PrintTicketType.TakeoutMerchantMonthPay:
                case PrintTicketType.TakeoutMerchantWeekcheckout:
                case PrintTicketType.TakeoutMerchantWeekPay:
                case PrintTicketType.DailyAllInRal:
                case PrintTicketType.KotCenterPrint:
                case PrintTicketType.VoucherBill:
                case PrintTicketType.VipCardCancel:
                case PrintTicketType.VipRefundCard:
                case PrintTicketType.VipModifyVoucher:
                case PrintTicketType.VipRefundVoucher:
                case PrintTicketType.VipModifyIntegral:
                case PrintTicketType.VipOpenCardPaTick:
                case PrintTicketType.VipCancelCardTick:
                case PrintTicketType.VipReFundCardTick:
                    // This long group of types shows the enum's own description instead of a fixed
                    // label.
                    typeName = printOrder.PrintTicketType.GetDescription();
                    break;
                default:
                    break;
            }
            return typeName;
        }

        /// <summary>
        /// 显示打印详情
        /// </summary>
        /// <param name="printOrderRecord"></param>
        /// <returns></returns>
        public async Task ShowPrintDetialAsync(PrintOrderRecordViewModel printOrderRecord)
        {
            // The parameter keys come from nameof on PrintContentDialog's properties, so they stay
            // in step if those properties are renamed. The dialog receives the record's ticket
            // type, stored content and printer id.
            var dialogOptions = new DialogCompOption()
            {
                Size = BootstrapBlazor.Components.Size.Large,
                IsBackdrop = true,
                ComponentParamters = new Dictionary<string, object>
                {
                    { nameof(DALLALIN.RMS.POS.Pages.Print.PrintTask.PrintContentDialog.PrintTicketType), printOrderRecord.PrintTicketType },
                    { nameof(DALLALIN.RMS.POS.Pages.Print.PrintTask.PrintContentDialog.PrintContent), printOrderRecord.PrintContent },
                    { nameof(DALLALIN.RMS.POS.Pages.Print.PrintTask.PrintContentDialog.PrinterId), printOrderRecord.PrinterId }
                }
            };

            // Waits until the dialog closes, and the DialogResult is not used.
            await AlertDialog.ShowDialog<DALLALIN.RMS.POS.Pages.Print.PrintTask.PrintContentDialog, BootstrapBlazor.Components.DialogResult>(dialogOptions);
        }

        #endregion

        /// <summary>
        /// 补打
        /// </summary>
        /// <param name="printOrderRecord"></param>
        /// <returns></returns>
        private async Task Repair(PrintOrderRecordViewModel printOrderRecord)
        {
            // Three checks run in order: the printer is in the cache, it is enabled, and its
            // status is Enable. The first one that fails shows its message and returns, leaving
            // the record unchanged. The deleted case uses the record's own PrinterName because the
            // cache has no entry to read it from.
            var printerInfo = DataCache.Instance.PrinterInfos.FirstOrDefault(x => x.PrinterId == printOrderRecord.PrinterId);
            if (printerInfo == null)
            {
                await AlertDialog.ShowErrorMessage($"{printOrderRecord.PrinterName}：已经删除");
                return;
            }

            if (printerInfo.IsEnable == (int)IsEnableEnum.Disable)
            {
                await AlertDialog.ShowErrorMessage($"{printerInfo.PrinterName}：已经停用");
                return;
            }

            if (printerInfo.PrinterStatus != (int)PrinterStatus.Enable)
            {
                // The stored int is cast to PrinterStatus so that its description can form the
                // message. For example, a printer in an offline-type state reports that state's
                // text.
                PrinterStatus printerStatus = (PrinterStatus)printerInfo.PrinterStatus;
                await AlertDialog.ShowErrorMessage($"{printerInfo.PrinterName}：{printerStatus.GetDescription()}");
                return;
            }
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // The service marks the record as waiting and returns printer ids. Only those also
                // found in the cache are notified, and no message is sent if none match.
                var printerIds = await PrintRecordService.SetPrintOrderRecordToWait(printOrderRecord.PrintOrderRecordId);
                var printers = DataCache.Instance.PrinterInfos.Where(x => printerIds.Contains(x.PrinterId)).ToList();
                if (printers?.Count > 0)
                {
                    LocalMessage.SendPrintMsg(printers);
                }
                // Rerunning the search with the stored ids and the current filters lets the user
                // see the changed status. The info message then shows after the list has
                // refreshed.
                await SearchOrderRecordListByOrderId(this.orderIds);
                await AlertDialog.ShowInfoMessage("已经加入打印队列");
            });
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            // If the parent set no callback, closing does nothing.
            CloseAction?.Invoke();
        }

        /// <summary>
        /// 查看全部菜品名
        /// </summary>
        /// <param name="viewModel"></param>
        private void ShowDishNameClick(PrintOrderRecordViewModel viewModel)
        {
            // The flag lives on the view model itself, so the expanded or collapsed state lasts
            // only until the next search replaces the records.
            viewModel.IsShowFullDishName = !viewModel.IsShowFullDishName;
        }


    }
}
