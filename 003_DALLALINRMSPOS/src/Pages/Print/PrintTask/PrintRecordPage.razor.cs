/*
 * Page that lists print records. On load it fills the filter options, each with a leading "-1"
 * entry for "all", and sets a default date range. Searching, paging and re-queuing a record all
 * reload the list through PrintRecordService with the shared param field. Searches replace param
 * and copy DateRange into it. Paging changes only its PageNum and reuses it, so until a search
 * runs, paged queries carry no begin or end time from DateRange. A record's content can be opened
 * in a dialog, or the record can be queued again after its printer is checked in DataCache.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using static DALLALIN.RMS.POS.Cores.LocalData;
using System.Collections.Generic;

namespace DALLALIN.RMS.POS.Pages.Print.PrintTask
{
    /// <summary>
    /// 打印记录
    /// </summary>
    public partial class PrintRecordPage : BasePage
    {
        #region Properties

        /// <summary>
        /// Starts with an empty, non-null item list so the page can render before any search;
        /// ClearPrintRecordList restores this same state.
        /// </summary>
        private PageData<PrintRecordViewModel> records = new PageData<PrintRecordViewModel>() { Items = new List<PrintRecordViewModel>() };

        /// <summary>
        /// Replaced by each search and then changed in place by paging, so later page loads keep
        /// the filters of the last search.
        /// </summary>
        private PrintRecordViewModelListParam param = new PrintRecordViewModelListParam();

        private List<SelectedItem> printTicketTypeList = new List<SelectedItem>();

        private List<SelectedItem> printStatusList = new List<SelectedItem>();

        private List<SelectedItem> operatorList = new List<SelectedItem>();

        /// <summary>
        /// Its bounds are copied into the query on each search, overwriting any times already in
        /// the passed parameter.
        /// </summary>
        private DateTimeRangeValue DateRange = new DateTimeRangeValue();

        #endregion Properties

        #region Methods

        protected override async Task OnInitializedAsync()
        {
            // The default window runs from three days before now to one day after, about four days
            // in all, so records stamped slightly ahead of the local clock still match.
            DateRange.Start = DateTime.Now.AddDays(-3);
            DateRange.End = DateTime.Now.AddDays(1);   

            // Only ticket types whose numeric value is above zero are offered.
            printTicketTypeList = EnumUtil.GetEnumList<PrintTicketType>().Where(x => (int)x > 0).Select(x => new SelectedItem()
            {
                Text = x.GetDescription(),
                Value = $"{(int)x}"
            }).ToList();

            // The default status is left out, so only real statuses can be picked.
            printStatusList = EnumUtil.GetEnumList<PrintStatusEnum>().Where(x => x != PrintStatusEnum.DefaultPrintStatus).Select(x => new SelectedItem()
            {
                Text = x.GetDescription(),
                Value = $"{(int)x}"
            }).ToList();

            operatorList = DataCache.Instance.Staffs.Select(x => new SelectedItem()
            {
                Text = x.StaffName,
                Value = $"{x.StaffId}"
            }).ToList();


            // The "all" entries are inserted after the lists are built so they sit first. The
            // value "-1" stands for no filter. The ticket and status entries start active, but the
            // operator entry does not.
            printTicketTypeList.Insert(0, new SelectedItem()
            {
                Active = true,
                Text = "全部票据",
                Value = "-1"
            });
            printStatusList.Insert(0, new SelectedItem()
            {
                Active = true,
                Text = "全部状态",
                Value = "-1"
            });
            operatorList.Insert(0, new SelectedItem()
            {
                Text = "全部",
                Value = "-1"
            });

            await base.OnInitializedAsync();
        }


        public async Task SearchPrintRecordList(PrintRecordViewModelListParam param)
        {
            this.param = param;
            // The range is written onto the caller's object, which is now also this.param, so
            // later paging reuses these times.
            param.BeginTime = DateRange.Start;
            param.EndTime = DateRange.End;
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                records = await PrintRecordService.GetPrintRecordList(param);
                // Stores the requested page number for the pager; OnPageClick does not update it.
                pageIndex = param.PageNum;
            }, "加载中，请稍候...", null, null, 200);

            StateHasChanged();
        }

        public async Task ClearPrintRecordList()
        {
            records = new PageData<PrintRecordViewModel>() { Items = new List<PrintRecordViewModel>() };
            StateHasChanged();
            await Task.CompletedTask;
        }
        private int pageIndex = 0;

        /// <summary>
        /// Loads the chosen page with the last search filters and re-renders.
        /// </summary>
        private async Task OnPageClick(int pageIndex)
        {
            param.PageNum = pageIndex;
            records = await InvokeInLoadingWithLoadingTimer(async () =>
            {
                return await PrintRecordService.GetPrintRecordList(param);
            }, "加载中，请稍候...", null, null, 200);
            StateHasChanged();
            await Task.CompletedTask;
        }
        /// <summary>
        /// Clamps the requested page before loading. With TotalPage = 5, a request for 7 gives
        /// PageNum 5 and pageIndex 5, and a request for -1 gives PageNum 0 and pageIndex 1. When
        /// TotalPage is 0, the second check runs after the first and leaves both values at 0.
        /// </summary>
        private async Task PageClick(int pageNum)
        {
            param.PageNum = pageNum;
            pageIndex = pageNum;
            if (param.PageNum <= 0)
            {
                param.PageNum = 0;
                pageIndex = 1;
            }
            if (param.PageNum >= records.TotalPage)
            {
                param.PageNum = records.TotalPage;
                pageIndex = records.TotalPage;
            }

            records = await InvokeInLoadingWithLoadingTimer(async () =>
            {
                return await PrintRecordService.GetPrintRecordList(param);
            }, "加载中，请稍候...", null, null, 200);
        }

        /// <summary>
        /// Passes the record's ticket type, content and printer id to PrintContentDialog by
        /// parameter name, so these keys must match that component's parameters.
        /// </summary>
        private async Task ShowPrintDetialAsync(PrintRecordViewModel printRecord)
        {
            DialogCompOption dialogOption = new DialogCompOption()
            {
                Size = Size.Large,
                IsBackdrop = true,
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["PrintTicketType"] = printRecord.PrintTicketType,
                    ["PrintContent"] = printRecord.PrintContent,
                    ["PrinterId"] = printRecord.PrinterId
                }
            };
            await AlertDialog.ShowDialog<PrintContentDialog, DialogResult>(dialogOption);
        }

        /// <summary>
        /// Queues a record again only when its printer is still in the cache, enabled and reporting
        /// Success. The first failing check shows its message and stops, so the record is left
        /// unchanged.
        /// </summary>
        private async Task Repair(PrintRecordViewModel printRecord)

        {
            await Invoke(async () =>
            {
                var model = DataCache.Instance.PrinterInfos.FirstOrDefault(x => x.PrinterId == printRecord.UsePrinterId);

                if (model == null)
                {
                    await AlertDialog.ShowErrorMessage($"{printRecord.PrinterName}:已经删除");
                    return;
                }
                if (model.IsEnable == 0)
                {
                    await AlertDialog.ShowErrorMessage($"{model.PrinterName}:已经停用");
                    return;
                }

                if (model.PrinterStatus != (int)PrinterStatus.Success)
                {
                    PrinterStatus printerStatus = (PrinterStatus)model.PrinterStatus;
                    await AlertDialog.ShowErrorMessage($"{model.PrinterName}:{printerStatus.GetDescription()}");
                    return;
                }

                // The record is set back to waiting before the print message is sent, so a printer
                // acting on the message can find it.
                await PrintRecordService.SetPrintRecordToWait(printRecord.PrintRecordId);

                var model_1 = DataCache.Instance.PrinterInfos.FirstOrDefault(x => x.PrinterId == printRecord.UsePrinterId);

                if (model_1 != null)
                {
                    LocalMessage.SendPrintMsg(new List<Models.Entitys.BiPrinterInfo>() { model_1 });
                }


                // Reloads with the current param so the re-queued record shows its new status.
                records = await PrintRecordService.GetPrintRecordList(param);
                StateHasChanged();
                await AlertDialog.ShowInfoMessage($"已经加入打印队列");
            });
        }


        #endregion Methods
    }
}
