/*
 * Coordinates three child components: a dish type list, a show-plan type list and a dish list.
 * Each is held by reference and may be null, so every call to them falls back to
 * Task.CompletedTask. When UseShowPlan is set, initialization loads the configured show plan and
 * appends a catch-all type for dishes the plan does not place. Refresh waits up to five seconds
 * for a type component, takes the dishes from GetOrderDishDatas, fills or drops the catch-all type
 * on its first run, then refreshes the children and stores the dishes. Clearing SearchKeyword
 * through parameters also triggers Refresh.
 */
using Flurl.Util;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Cores.Models;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public partial class DishDataListComp
    {
        /// <summary>
        /// Holds the dishes from the latest Refresh and is exposed through Dishes; it stays empty
        /// until Refresh runs.
        /// </summary>
        private List<DishPriceModel> _dishes = new();

        private DishDataListDishTypeComp dishTypeComp;
        private DishDataListShowPlanTypeComp dishShowPlanTypeComp;
        private DishDataListDishComp dishComp;
        private DishShowPlanVModel showPlan;
        /// <summary>
        /// Serves as both the id and the Sort of the catch-all show type, giving it the largest
        /// possible sort value.
        /// </summary>
        private const int OtherShowTypeId = int.MaxValue;
        /// <summary>
        /// True only when a show plan was found and has types; it gates the catch-all handling in
        /// Refresh.
        /// </summary>
        private bool showPlanType;

        /// <summary>
        /// Makes the catch-all assignment in Refresh run once, so later refreshes keep the DishIds
        /// worked out from the first result.
        /// </summary>
        private bool hasSetShowPlanDishId = false;

        [Parameter]
        public ParentContainerType ParentType
        {
            get;
            set;
        }

        [Parameter]
        public EventCallback<OrderOpeationEventArg> OnOpeationClick
        {
            get;
            set;
        }

        [Parameter]
        public EventCallback<bool> OnMutilSelectStatusChanged
        {
            get;
            set;
        }

        #region 卡桌

        [Parameter]
        public Func<GetDishOrderNumbersArg, decimal> HasOrderNum
        {
            get;
            set;
        }

        [Parameter]
        public EventCallback<DishClickEventData> OnDishClick
        {
            get;
            set;
        }

        /// <summary>
        /// Refresh calls this on every run; Item2 supplies the dishes that are matched against the
        /// show plan and stored in _dishes.
        /// </summary>
        [Parameter]
        public Func<Tuple<List<BiDishTypeInfo>, List<DishPriceModel>>> GetOrderDishDatas
        {
            get;
            set;
        }

        [Parameter]
        public bool ShowSpec
        {
            get;
            set;
        }

        [Parameter]
        public string SearchKeyword
        {
            get;
            set;
        }

        #endregion 卡桌

        #region 称重事件处理菜品

        /// <summary>
        /// 称重菜品事件
        /// </summary>
        [Parameter]
        public EventCallback<decimal> OnElecSaleStable
        {
            get;
            set;
        }

        #endregion 称重事件处理菜品

        public List<DishPriceModel> Dishes => _dishes;

        /// <summary>
        /// 指定菜品展示列数
        /// </summary>
        [Parameter]
        public int FixedColumn
        {
            get; set;
        }

        [Parameter]
        public bool UseShowPlan
        {
            get;
            set;
        }

        [Parameter]
        public Func<bool> IsEnabledGroupVerity { get; set; }

        [Parameter]
        public EventCallback<BatchSaleoutEventArgs> OnBatchSaleoutSave { get; set; }

        /// <summary>
        /// 检查菜品沽清状态
        /// </summary>
        [Parameter]
        public Func<DishPriceModel, SaleoutCheckResult> CheckDishSaleout { get; set; } = null;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            if (UseShowPlan)
            {
                // An id of zero or below means no plan is configured, so showPlan stays null and
                // showPlanType ends up false.
                long showPlanId = DataCache.Instance.ShowConfig.PosDishShowPlanId;
                if (showPlanId > 0)
                {
                    showPlan = DataCache.Instance.DishShowPlanModels.FirstOrDefault(t => t.PlanId == showPlanId).DeepCloneByEmit();
                    // The catch-all type goes after the plan's own types; its DishIds are filled
                    // in Refresh.
                    showPlan?.ShowTypes.Add(new DishShowTypeVModel()
                    {
                        ShowTypeId = OtherShowTypeId,
                        ShowTypeName = "未设置分类",
                        Sort = OtherShowTypeId,
                    });
                }

                // Once a plan is found, the catch-all type added above leaves at least one type,
                // so this is true whenever showPlan is not null.
                showPlanType = showPlan != null && showPlan.ShowTypes.Count > 0;
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }

        public override async Task SetParametersAsync(ParameterView parameters)
        {
            // Only a change from a non-blank keyword to a blank one refreshes, for example "rice"
            // to "". A change from "rice" to "noodle" is only applied. The new parameters are set
            // before Refresh so it sees the cleared keyword, and return keeps them from being set
            // twice.
            if (parameters.TryGetValue<string>(nameof(SearchKeyword), out string searchKeyword))
            {
                if (!searchKeyword.Equals(SearchKeyword, StringComparison.OrdinalIgnoreCase))
                {
                    if (searchKeyword.IsNullOrWhiteSpace() && !SearchKeyword.IsNullOrWhiteSpace())
                    {
                        await base.SetParametersAsync(parameters);
                        try
                        {
                            // Any exception from Refresh is dropped here, so the parameter update
                            // still completes.
                            await Refresh();
                        }
                        catch { }
                        return;
                    }
                }
            }

            await base.SetParametersAsync(parameters);
        }

        public async Task ClearSelectedType()
        {
            // Clears the selection in the dish list first, then in both type lists, one after
            // another.
            await (dishComp?.ClearSelectedType() ?? Task.CompletedTask);
            await (dishTypeComp?.ClearSelectedType() ?? Task.CompletedTask);
            await (dishShowPlanTypeComp?.ClearSelectedType() ?? Task.CompletedTask);
        }

        public async Task Refresh()
        {
            using CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            // Waits until at least one type component exists or five seconds pass. The token stops
            // both the delay and the polling loop, and the method continues either way.
            await Task.WhenAny(Task.Delay(5000, cts.Token), Task.Run(async () =>
            {
                while (dishTypeComp == null && dishShowPlanTypeComp == null && !cts.Token.IsCancellationRequested)
                {
                    await Task.Delay(50);
                }
            }));

            var result = GetOrderDishDatas();
            if (showPlanType && showPlan != null)
            {
                if (!hasSetShowPlanDishId)
                {
                    var otherShowType = showPlan.ShowTypes.FirstOrDefault(t => t.ShowTypeId == OtherShowTypeId);
                    if (otherShowType != null)
                    {
                        // Example: the result has dishes 1, 2 and 3 and the plan's own types hold
                        // {1, 2}, so the catch-all type gets {3}. If every dish is covered, the
                        // catch-all type is removed.
                        var allDishIds = result.Item2.Select(t => t.Dish.DishId);
                        var hasSetDishIds = showPlan.ShowTypes.Where(t => t.ShowTypeId != OtherShowTypeId)
                                                              .SelectMany(t => t.DishIds).ToHashSet();

                        var notHasSetDishIds = allDishIds.Where(t => !hasSetDishIds.Contains(t));
                        if (!notHasSetDishIds.Any())
                        {
                            showPlan.ShowTypes.Remove(otherShowType);
                        }
                        else
                        {
                            otherShowType.DishIds = notHasSetDishIds.ToHashSet();
                        }
                    }
                }
                // This is set even when no catch-all type was found, so the check runs only on the
                // first refresh that has a show plan.
                hasSetShowPlanDishId = true;
            }
            // The children refresh after the show plan has been adjusted, so the type list sees
            // the final catch-all type.
            await (dishTypeComp?.Refresh() ?? Task.CompletedTask);
            await (dishShowPlanTypeComp?.Refresh() ?? Task.CompletedTask);
            await (dishComp?.Refresh() ?? Task.CompletedTask);

            _dishes = result.Item2;
        }

        private async Task OnDishTypeClick(DishTypeClickArg data)
        {
            // Forwards the type selection to the dish list, which does the filtering.
            await (dishComp?.OnSelectDishType(data) ?? Task.CompletedTask);
        }

        private async Task CategorySettingChanged()
        {
            await (dishComp?.CategorySettingChanged() ?? Task.CompletedTask);
        }
    }
}
