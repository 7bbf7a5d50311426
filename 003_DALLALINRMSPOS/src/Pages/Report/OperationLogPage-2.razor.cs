/*
 * Builds a filtered, paged report of operation logs. On initialization it fills the function,
 * operation, operator and terminal dropdowns, each with an "all" entry at index 0, and sets a date
 * range covering the seven days before the current business date, then loads page 1. QueryData
 * turns the "all" selections into the empty string or zero passed to FindUnionOperation. It stores
 * the returned page rows and total count, and TotalPageNum is derived from that count. Changing
 * the function rebuilds the operation list, and row actions show full content in a dialog or open
 * the order dialog for a serial number.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;

using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Order;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Models.ViewModels;

using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using System.Linq.Expressions;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

namespace DALLALIN.RMS.POS.Pages.Report
{
    public partial class OperationLogPage_2 : BasePage
    {
        private List<SelectedItem> FunctionItems = new List<SelectedItem>();

        private SelectedItem Function = new SelectedItem();

        private List<SelectedItem> OperationItems = new List<SelectedItem>();

        private SelectedItem Operation = new SelectedItem();

        private List<SelectedItem> OperatorItems = new List<SelectedItem>();

        private SelectedItem Operator = new SelectedItem();

        private List<SelectedItem> TerminalItems = new List<SelectedItem>();

        private SelectedItem Terminal = new SelectedItem();

        private DateTimeRangeValue DateRange = new DateTimeRangeValue();
        /// <summary>
        /// Read once when the page is constructed, so it keeps that business date even if the
        /// cached date later changes.
        /// </summary>
        private DateTime MaxDate = DataCache.Instance.CurrentBusinessDate;

        string SerialNumber = string.Empty;
        string Content = string.Empty;

        OperationLogBusiness operationLogBusiness = new OperationLogBusiness();
        List<OrderOperationLogVModel> OperationLogList = new List<OrderOperationLogVModel>();

        //每页条目数量
        int PageSize = 10;
        //当前页
        int CurrentPage = 1;
        //总条目数
        int TotalCount = 0;
        //总页数
        private int TotalPageNum
        {
            get
            {
                // Rounds up so a partial last page counts, e.g. TotalCount 25 with PageSize 10
                // gives 2.5, which becomes 3; TotalCount 0 gives 0 pages.
                return (int)Math.Ceiling(TotalCount * 1.0 / PageSize);
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Init must run before the query because QueryData reads the Function, Operation,
            // Operator and Terminal selections that Init assigns.
            await Invoke(async () =>
            {
                Init();
                await OnResetQuery();
            });
        }

        private void Init()
        {
            FunctionItems = OperationLogHelper.ListPosFunctions.Select(x => new BootstrapBlazor.Components.SelectedItem
            {
                Text = x.Name,
                Value = x.Serial
            }).ToList();
            // "ALL" is inserted at index 0 so FirstOrDefault picks it as the default, and
            // QueryData turns it into an empty function serial.
            FunctionItems.Insert(0, new SelectedItem
            {
                Text = "全部功能",
                Value = "ALL"
            });
            Function = FunctionItems.FirstOrDefault();

            // The default selection is "ALL", so the operation list starts with only its own "all"
            // entry.
            LoadOperations(FunctionItems.FirstOrDefault()?.Value ?? "ALL");

            OperatorItems = DataCache.Instance.Staffs.Select(x => new BootstrapBlazor.Components.SelectedItem
            {
                Text = x.StaffName,
                Value = x.StaffId.ToString(),
            }).ToList();
            // QueryData sends operator 0 for any value not above zero, e.g. "-1" becomes -1 and
            // then 0, so this entry means no operator filter.
            OperatorItems.Insert(0, new SelectedItem
            {
                Text = "全部操作员",
                Value = "-1"
            });
            Operator = OperatorItems.FirstOrDefault();

            //设备类型
            var Terminals = Enum.GetValues<TerminalType>();
            // Each enum member becomes an item showing its description, with its numeric value as
            // a string. QueryData sends members whose value is 0 or less as 0, the same as the
            // "all" entry.
            foreach (TerminalType terminalType in Terminals)
            {
                TerminalItems.Add(new SelectedItem
                {
                    Text = EnumExtend.GetDescription(terminalType),
                    Value = ((int)terminalType) + "",
                });
            }
            TerminalItems.Insert(0, new SelectedItem
            {
                Text = "全部设备",
                Value = "-1"
            });
            Terminal = TerminalItems.FirstOrDefault();

            //操作日期
            DateRange.Start = DataCache.Instance.CurrentBusinessDate.AddDays(-7);
            // The range ends on the business date and starts seven days before it.
            DateRange.End = DataCache.Instance.CurrentBusinessDate;
        }

        private void LoadOperations(string functionSerial)
        {
            OperationItems.Clear();
            if (functionSerial != "ALL")
            {
                // Operations are linked to a function by its ID, so the selected serial is first
                // resolved to the function record.
                LogFunction function = OperationLogHelper.ListPosFunctions.FirstOrDefault((x) => x.Serial == functionSerial);
                OperationItems = OperationLogHelper.ListPosOperations.FindAll((x) => x.ParentFunctionId == function.ID).Select(x => new SelectedItem
                {
                    Text = x.Name,
                    Value = x.Serial
                }).ToList();
            }
            // An "all" entry is always prepended, so the list is never empty. Operation goes back
            // to "all" each time the function changes, which stops a stale operation from another
            // function from staying selected.
            OperationItems.Insert(0, new SelectedItem
            {
                Text = "全部功能",
                Value = "ALL"
            });

            Operation = OperationItems.FirstOrDefault();

            //刷新数据
            StateHasChanged();
        }

        private async Task OnFunctionChange(BootstrapBlazor.Components.SelectedItem item)
        {
            // The operation dropdown is rebuilt from the newly chosen function's serial, and "ALL"
            // clears it to the single "all" entry.
            LoadOperations(item.Value);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Selecting the page already shown returns without a query. Any other page index becomes
        /// CurrentPage before the reload.
        /// </summary>
        private async Task GotoPage(int pageIndex)
        {
            //如果传回的页码和原来的一致，则退出
            if (CurrentPage == pageIndex)
                return;

            //将回传的页码设置为当前页
            CurrentPage = pageIndex;

            await QueryData();
        }

        private async Task OnResetQuery()
        {
            // The page goes back to 1 because new filters can shrink the result below the current
            // page.
            CurrentPage = 1;
            await QueryData();
        }

        private async Task QueryData()
        {
            // The filter mapping and the query both run inside the loading wrapper, which shows
            // the given wait message.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                string functionSerial = string.Empty;
                // "ALL" becomes an empty serial, so FindUnionOperation gets no function filter.
                if (Function.Value != "ALL")
                {
                    functionSerial = Function.Value;
                }

                string operationSerial = string.Empty;
                if (Operation.Value != "ALL")
                {
                    operationSerial = Operation.Value;
                }

                long operatorId = 0;
                if (Operator.Value.ToLong() > 0)
                {
                    operatorId = Operator.Value.ToLong();
                }

                int deviceType = 0;
                if (Terminal.Value.ToInt() > 0)
                {
                    deviceType = Terminal.Value.ToInt();
                }

                (List<OrderOperationLogVModel>, int) LogResult = await operationLogBusiness.FindUnionOperation(DateRange.Start, DateRange.End, functionSerial, operationSerial, operatorId, deviceType, SerialNumber, Content, CurrentPage, PageSize);
                // Item1 holds only the rows of CurrentPage, at most PageSize of them. Item2 is the
                // full match count that drives TotalPageNum.
                OperationLogList = LogResult.Item1;
                TotalCount = LogResult.Item2;

            }, "加载中，请稍候...");
        }

        private async Task OnShowMore(string content)
        {
            // Shows the full operation content in a confirm dialog. The result is not used, so
            // either button just closes it.
            await AlertDialog.ShowConfirm(content, "操作内容", false, true, Size.Medium, "确认", "取消");
        }

        private async Task OnDetail(string serialNumber)
        {
            // A row with no serial number has no order to open, so nothing happens.
            if(string.IsNullOrEmpty(serialNumber))
            {
                return;
            }
            DialogCompOption DialogOption = new DialogCompOption
            {
                Title = "",
                Size = Size.ExtraExtraLarge,
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object>(),
                OnShownAsync = async (currentDialog) =>
                {
                    // The callback runs after the dialog is shown and opens tab "1" for this
                    // serial. Other dialog types are ignored.
                    if (currentDialog is OrderIndexDialog orderIndexDialog)
                    {
                        orderIndexDialog.SetTabIndex("1", serialNumber);
                    }
                    await Task.CompletedTask;
                }
            };
            await this.AlertDialog.ShowDialog<OrderIndexDialog, DialogResult>(DialogOption);
        }
    }
}
