/*
 * Renders a two-row dish category bar for a show plan. The top row lists root show types (ParentId
 * 0) plus generated special types, and the bottom row lists the children of the selected top-row
 * type. Selection lives in selectedBigTypeId and selectedSmallTypeId, where 0 means a row's fixed
 * first item. Each selection change, ClearSelectedType and Refresh report the current pair to the
 * parent through OnTypeClick. The parent supplies the dishes through GetOrderDishDatas and
 * per-type counts through HasOrderNum, which drive the special types and the badges. Refresh runs
 * once after the first render and can be called again by the parent to rebuild the special types.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public class DishDataListShowPlanTypeComp : BaseComponent
    {
        [Parameter]
        public bool IsVisible { get; set; } = true;

        [Parameter]
        public ParentContainerType ParentType { get; set; }

        [Parameter]
        public EventCallback<DishTypeClickArg> OnTypeClick { get; set; }

        /// <summary>
        /// Called during each render with a type's dish ids and show type id. The returned count
        /// becomes a badge only when it is above zero, and a null delegate counts as 0.
        /// </summary>
        [Parameter]
        public Func<GetDishOrderNumbersArg, decimal> HasOrderNum { get; set; }

        /// <summary>
        /// Refresh reads only Item2, the dish list. A null delegate yields an empty pair, so no
        /// special types are built.
        /// </summary>
        [Parameter]
        public Func<Tuple<List<BiDishTypeInfo>, List<DishPriceModel>>> GetOrderDishDatas { get; set; }

        [Parameter]
        public DishShowPlanVModel ShowPlanInfo { get; set; }

        /// <summary>
        /// Dish list from the last Refresh, replaced whole on each call and used only to decide
        /// which special types to show.
        /// </summary>
        private List<DishPriceModel> _dishes = new List<DishPriceModel>();

        /// <summary>
        /// Extra top-row entries rebuilt by Refresh: an optional package entry followed by matching
        /// label types, at most 20 in total. They carry no badge and are selected like root types.
        /// </summary>
        private List<DishShowTypeVModel> specialDishTypes = new List<DishShowTypeVModel>();

        /// <summary>
        /// Selected top-row id; 0 selects the fixed first item and leaves the second row with only
        /// its own fixed item.
        /// </summary>
        private long selectedBigTypeId;

        /// <summary>
        /// Selected second-row id, reset to 0 whenever the top-row selection changes.
        /// </summary>
        private long selectedSmallTypeId;

        private List<DishShowTypeVModel> showDishTypes = new List<DishShowTypeVModel>();

        protected override async Task OnInitializedAsync()
        {
            // ShowPlanInfo is read only here, so a different plan passed in later does not change
            // the rows. A null plan leaves both rows with just their fixed first item.
            showDishTypes = ShowPlanInfo?.ShowTypes ?? new List<DishShowTypeVModel>();
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // This runs after the first render rather than during initialization. The first
                // paint therefore shows root types without special types, and the StateHasChanged
                // call in Refresh adds them.
                await Refresh();
            }
        }

        public async Task Refresh()
        {
            await Invoke(async delegate
            {
                var dishData = GetOrderDishDatas?.Invoke() ?? Tuple.Create(new List<BiDishTypeInfo>(), new List<DishPriceModel>());
                _dishes = dishData.Item2;
                specialDishTypes = new List<DishShowTypeVModel>();
                // With no dishes the special list stays empty, which also removes any entries from
                // a previous Refresh.
                if (!((IEnumerable<DishPriceModel>)_dishes).IsNullOrEmpty())
                {
                    // The package entry goes first when any dish has a DishProperty whose int
                    // value is 21 or more.
                    if (_dishes.Exists((DishPriceModel t) => (int)t.Dish.DishProperty >= 21))
                    {
                        specialDishTypes.Add(new DishShowTypeVModel
                        {
                            ShowTypeId = LocalData.DEFAULT_PACKAGE_CATEGORY_ID,
                            ShowTypeName = "\u3010\u5957\u9910\u3011"
                        });
                    }
                    foreach (DishShowTypeVModel labelType in Business.BaseDataCache.DishLabelMatchHelper.GetOrderLabelDishTypes())
                    {
                        // The cap also counts the package entry, so when it is present at most 19
                        // label types are added.
                        if (specialDishTypes.Count >= 20)
                        {
                            break;
                        }
                        // A label type is listed only if at least one loaded dish id is among its
                        // DishIds. Skipped label types do not count toward the cap.
                        if (_dishes.Exists((DishPriceModel t) => labelType.DishIds.Contains(t.Dish.DishId)))
                        {
                            specialDishTypes.Add(labelType);
                        }
                    }
                }
                // Reports the current selection with IsShowPlan false, unlike the click handlers.
                // IsActivity is true only when the top-row id equals
                // LocalData.DEFAULT_PROMO_CATEGORY_ID.
                if (OnTypeClick.HasDelegate)
                {
                    await OnTypeClick.InvokeAsync(new DishTypeClickArg
                    {
                        BigDishTypeId = selectedBigTypeId,
                        SmallDishTypeId = selectedSmallTypeId,
                        IsShowPlan = false,
                        IsActivity = ((selectedBigTypeId == LocalData.DEFAULT_PROMO_CATEGORY_ID) ? true : false)
                    });
                }
                // The special list changed outside a UI event, so this call is what makes the new
                // entries appear.
                StateHasChanged();
                await Task.CompletedTask;
            });
        }

        private async Task OnBigTypeSelected(long typeId)
        {
            // Clicking the current top-row item again does nothing and raises no callback.
            // Example: with big 5 and small 12 selected, clicking 7 gives big 7, small 0 and one
            // OnTypeClick; clicking 7 again changes nothing.
            if (selectedBigTypeId != typeId)
            {
                selectedBigTypeId = typeId;
                selectedSmallTypeId = 0L;
                if (OnTypeClick.HasDelegate)
                {
                    await OnTypeClick.InvokeAsync(new DishTypeClickArg
                    {
                        BigDishTypeId = selectedBigTypeId,
                        SmallDishTypeId = selectedSmallTypeId,
                        IsShowPlan = true
                    });
                }
            }
        }

        private async Task OnSmallTypeSelected(long typeId)
        {
            // Returns early only when the same second-row id is clicked while the top row is at 0.
            // Example: with big 0 and small 0, clicking the fixed item returns at once. With big 5
            // and small 12, clicking 12 again raises OnTypeClick with 5 and 12.
            if (selectedSmallTypeId == typeId && selectedBigTypeId == 0L)
            {
                return;
            }
            selectedSmallTypeId = typeId;
            if (OnTypeClick.HasDelegate)
            {
                await OnTypeClick.InvokeAsync(new DishTypeClickArg
                {
                    BigDishTypeId = selectedBigTypeId,
                    SmallDishTypeId = selectedSmallTypeId,
                    IsShowPlan = true
                });
            }
        }

        internal async Task ClearSelectedType()
        {
            // Resets both rows and always notifies the parent, even when both ids were already 0.
            selectedSmallTypeId = (selectedBigTypeId = 0L);
            if (OnTypeClick.HasDelegate)
            {
                await OnTypeClick.InvokeAsync(new DishTypeClickArg
                {
                    BigDishTypeId = selectedBigTypeId,
                    SmallDishTypeId = selectedSmallTypeId,
                    IsShowPlan = true
                });
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // When hidden, nothing is emitted, but the selection fields keep their values for when
            // the bar becomes visible again.
            if (!IsVisible)
            {
                return;
            }
            // Root types are those with ParentId 0; the query is enumerated lazily by the loop
            // below.
            var bigTypes = showDishTypes.Where(t => t.ParentId == 0L);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "category");
            // This bare attribute is the scope marker that ties elements to the component's
            // isolated CSS, and every element here carries it.
            builder.AddAttribute(2, "b-2upsy7smy4");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "category__list j-wheel-x-scroll j-mouse-x-scroll");
            builder.AddAttribute(5, "b-2upsy7smy4");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", $"category__item {(selectedBigTypeId == 0L ? "selected" : "")}");
            // The fixed first item selects id 0, which also clears the second-row selection
            // through OnBigTypeSelected.
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnBigTypeSelected(0L)));
            builder.AddAttribute(9, "b-2upsy7smy4");
            builder.AddMarkupContent(10, "<span b-2upsy7smy4>全部</span>");
            builder.CloseElement();

            foreach (var bigType in bigTypes)
            {
                // Type = 10 is passed through as given; the parent computes the count from the
                // type's dish ids.
                var orderNum = HasOrderNum?.Invoke(new GetDishOrderNumbersArg
                {
                    Type = 10,
                    DishIds = bigType.DishIds,
                    ItemId = bigType.ShowTypeId
                }) ?? 0m;
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", $"category__item {(selectedBigTypeId == bigType.ShowTypeId ? "selected" : "")}");
                builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnBigTypeSelected(bigType.ShowTypeId)));
                builder.AddAttribute(14, "b-2upsy7smy4");
                builder.OpenElement(15, "span");
                builder.AddAttribute(16, "b-2upsy7smy4");
                builder.AddContent(17, bigType.ShowTypeName);
                builder.CloseElement();
                // A badge appears only for a positive count and is formatted with "g0".
                if (orderNum > 0m)
                {
                    builder.OpenElement(18, "div");
                    builder.AddAttribute(19, "class", "category__badge");
                    builder.AddAttribute(20, "b-2upsy7smy4");
                    builder.AddContent(21, orderNum.ToString("g0"));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Special types reuse OnBigTypeSelected, so choosing one resets the second row just as
            // a root type does.
            if (!((IEnumerable<DishShowTypeVModel>)specialDishTypes).IsNullOrEmpty())
            {
                foreach (var specialType in specialDishTypes)
                {
                    builder.OpenElement(22, "div");
                    builder.AddAttribute(23, "class", $"category__item {(selectedBigTypeId == specialType.ShowTypeId ? "selected" : "")}");
                    builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnBigTypeSelected(specialType.ShowTypeId)));
                    builder.AddAttribute(25, "b-2upsy7smy4");
                    builder.OpenElement(26, "span");
                    builder.AddAttribute(27, "b-2upsy7smy4");
                    builder.AddContent(28, specialType.ShowTypeName);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.AddMarkupContent(29, "\r\n        ");

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "category__list j-wheel-x-scroll j-mouse-x-scroll");
            builder.AddAttribute(32, "b-2upsy7smy4");

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", $"category__item {(selectedSmallTypeId == 0L ? "selected" : "")}");
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSmallTypeSelected(0L)));
            builder.AddAttribute(36, "b-2upsy7smy4");
            builder.AddMarkupContent(37, "<span b-2upsy7smy4>全部</span>");
            builder.CloseElement();

            // Children are listed only for a non-zero top-row id and are matched by ParentId. With
            // 0 selected, the second row shows only its fixed first item.
            if (selectedBigTypeId > 0L)
            {
                foreach (var smallType in showDishTypes.FindAll(t => t.ParentId == selectedBigTypeId))
                {
                    // Each child type uses the same badge rule as the top row.
                    var orderNum = HasOrderNum?.Invoke(new GetDishOrderNumbersArg
                    {
                        Type = 10,
                        DishIds = smallType.DishIds,
                        ItemId = smallType.ShowTypeId
                    }) ?? 0m;
                    builder.OpenElement(38, "div");
                    builder.AddAttribute(39, "class", $"category__item {(selectedSmallTypeId == smallType.ShowTypeId ? "selected" : "")}");
                    builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSmallTypeSelected(smallType.ShowTypeId)));
                    builder.AddAttribute(41, "b-2upsy7smy4");
                    builder.OpenElement(42, "span");
                    builder.AddAttribute(43, "b-2upsy7smy4");
                    builder.AddContent(44, smallType.ShowTypeName);
                    builder.CloseElement();
                    if (orderNum > 0m)
                    {
                        builder.OpenElement(45, "div");
                        builder.AddAttribute(46, "class", "category__badge");
                        builder.AddAttribute(47, "b-2upsy7smy4");
                        builder.AddContent(48, orderNum.ToString("g0"));
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
