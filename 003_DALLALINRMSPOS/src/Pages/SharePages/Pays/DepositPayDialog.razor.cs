/*
 * Runs a dialog where a settlement can use deposits, either ones already on the current order or
 * ones found on other orders by keyword. Picking a current-order deposit passes it to
 * OnUseCurrentOrderDeposit and swaps in the returned Settle, so the view re-renders. A search
 * queries the deposit API and lets the user choose when several deposits match. It then passes the
 * choice to OnUseOtherDeposit and closes the dialog. A flag and a one-slot semaphore keep searches
 * from overlapping.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays
{
    /// <summary>
    /// 订金消费弹窗
    /// </summary>
    public partial class DepositPayDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Index of the section shown first; it is set once, during initialisation.
        /// </summary>
        private int selectedIndex = 0;

        /// <summary>
        /// 结算信息
        /// </summary>
        [Parameter]
        public ConsumptionLogic Settle { get; set; }

        private DallalinInput inputComp;

        /// <summary>
        /// 使用本单订金
        /// </summary>
        [Parameter]
        public Func<ConsumptionDepositData,Task<ConsumptionLogic>> OnUseCurrentOrderDeposit { get; set; }

        /// <summary>
        /// 使用其它订单订金回调
        /// </summary>
        [Parameter] 
        public Func<DepositOrderListViewModel,Task<ConsumptionLogic>> OnUseOtherDeposit { get; set; }

        /// <summary>
        /// 搜索文本
        /// </summary>
        private string SearchText { get; set; }

        /// <summary>
        /// 是否未输入搜索文本
        /// </summary>
        private bool HasSearchText => SearchText.IsNullOrEmpty();

        protected override async Task OnInitializedAsync()
        {
            // The dialog opens at index 1 when the settlement has no deposits of its own and at
            // index 0 otherwise, e.g. an empty ConsumptionDeposits list gives 1.
            selectedIndex = Settle.ConsumptionDeposits.IsNullOrEmpty() ? 1 : 0;

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 使用订金
        /// </summary>
        /// <param name="deposit"></param>
        /// <returns></returns>
        private async Task UseDeposit(ConsumptionDepositData deposit)
        {
            await this.Invoke(async () =>
            {
                ConsumptionLogic? newSettle = await OnUseCurrentOrderDeposit?.Invoke(deposit);

                if (newSettle != null)
                {
                    // Replacing the parameter locally makes the dialog show the amounts returned
                    // by the callback; a null result keeps the old settlement.
                    Settle = newSettle;

                    StateHasChanged();
                }
            });
        }

        /// <summary>
        /// Set when a search starts and cleared by the completion callback of that search's Invoke;
        /// a second trigger while it is set returns at once.
        /// </summary>
        bool isSubmited = false;

        /// <summary>
        /// 查询其它订单订金
        /// </summary>
        private async Task SearchDeposit()
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                return;
            }

            // 防止重复提交
            if (isSubmited)
            {
                return;
            }

            isSubmited = true;

            await this.Invoke(async () =>
            {
                // Waiting on locker lets only one search body run at a time; after the short delay
                // the flag is checked again before querying.
                await locker.WaitAsync();
                await Task.Delay(50);

                if (!isSubmited)
                {
                    return;
                }

                List<DepositOrderListViewModel>? list = await this.InvokeInLoadingWithLoadingTimer(async () =>
                {
                    // Requests only the first page of 20 deposits that still have a remaining
                    // amount. Deposits already attached to this settlement are excluded, the
                    // current consumption id is passed, and the keyword is trimmed.
                    var response = await new DepositApi().GetDepositOrderListAsync(new DepositOrderListParamModel()
                    {
                        PageNum = 1,
                        PageSize = 20,
                        ExceptDepositIds = Settle.ConsumptionDeposits.Select(x=>x.DepositId).ToList(),
                        ConsumptionId = Settle.Consumption.Id,
                        HasRemainAmount = true,
                        SearchKeyWord = SearchText.Trim()
                    });

                    return response.PagedList.Items;
                }, "加载中，请稍候...");

                // 未查询到可用订金
                if (list.IsNullOrEmpty())
                {
                    // When nothing matches, an error is shown and the dialog stays open.
                    await AlertDialog.ShowErrorMessage("未查询到可用订金,请核实后重试");

                    return;
                }

                DepositOrderListViewModel? selectedDeposit = null;
                // 查询到多订单
                if (list.Count > 1)
                {
                    // With more than one match, the user picks one in SelectDepositPayDialog;
                    // cancelling returns null and ends the search without using any deposit.
                    DialogCompOption option = new DialogCompOption
                    {
                        Title = "查询结果",
                        Size = Size.Large,
                        ComponentParamters = new Dictionary<string, object>
                        {
                            ["DepositOrders"] = list,
                        }
                    };

                    DepositOrderListViewModel? orderListViewModel = await AlertDialog.ShowDialog<SelectDepositPayDialog, DepositOrderListViewModel>(option);

                    if (orderListViewModel == null)
                    {
                        return;
                    }

                    selectedDeposit = orderListViewModel;
                }
                // 查询到单订单
                else
                {
                    // Exactly one match remains here, so it is used without asking the user.
                    selectedDeposit = list.FirstOrDefault();
                }

                // 使用订金
                await OnUseOtherDeposit.Invoke(selectedDeposit);

                // The chosen deposit has already gone to OnUseOtherDeposit; the dialog closes
                // after that task finishes, and the settlement it returns is not read.
                await Close();
            }, null, () =>
            {
                // Clearing the flag and releasing locker here, rather than in the search body,
                // lets a later search run.
                isSubmited = false;
                locker.Release();
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// 触发按键发送
        /// </summary>
        private async Task OnBeforSendKey()
        {
            await this.Invoke(async () =>
            {
                //判断键盘区域的点击没有清空输入框焦点
                bool haveFocus = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
                if (!haveFocus)
                {
                    //输入组件触发聚焦
                    await inputComp.FocusAsync();
                }
            });
        }


        #region Fields
        /// <summary>
        /// Single-permit semaphore shared by searches; it is taken at the start of each search body
        /// and released in that search's completion callback.
        /// </summary>
        SemaphoreSlim locker = new SemaphoreSlim(1, 1);
        #endregion
    }
}
