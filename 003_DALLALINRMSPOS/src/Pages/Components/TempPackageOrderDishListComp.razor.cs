/*
 * Shows the dishes of a temporary package order as a Blazor component and keeps track of one
 * selected dish. The parent hands in the list through ResetAllOrderDishes, which works out the
 * selection again and passes it on to SetSelectDish. SetSelectDish then reports it through the
 * OnItemSelcted callback. After each render the selected dish is scrolled into view through
 * JavaScript interop.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using static DALLALIN.RMS.Common.Helpers.MemoryCacheService;

namespace DALLALIN.RMS.POS.Pages.Components
{
    /// <summary>
    /// 临时 套餐点菜组件
    /// </summary>
    public partial class TempPackageOrderDishListComp : BaseComponent
    {
        #region//parms
        /// <summary>
        /// 点击菜品条目
        /// </summary>
        [Parameter]
        public Func<OrderItemData, Task> OnItemSelcted { get; set; }

        /// <summary>
        /// 改单状态
        /// </summary>
        [Parameter]
        public Func<OrderItemData, bool> HasMustRequestEvent { get; set; }

        /// <summary>
        /// 必改单状态点击选择
        /// </summary>
        [Parameter]
        public Func<OrderItemData, Task> OnMsutRequestSelectEvent { get; set; }

        /// <summary>
        /// 数量类型
        /// </summary>
        [Parameter]
        public DisplayNumType NumType { get; set; } = DisplayNumType.ItemNum;

        /// <summary>
        /// 已选择菜品
        /// </summary>
        [Parameter]
        public Func<OrderItemData, bool> IsSelected { get; set; }
        #endregion

        /// <summary>
        /// 选中的菜
        /// </summary>
        public OrderItemData SelectedDish { get; set; } = null;


        /// <summary>
        /// 菜品集合
        /// </summary>
        public List<OrderItemData> Dishes { get; set; }


        /// <summary>
        /// Returns ItemNum when NumType is ItemNum, which is the default. Any other DisplayNumType
        /// value shows MultipleNum instead.
        /// </summary>
        private decimal GetDisplayNum(OrderItemData item)
        {
            if (NumType == DisplayNumType.ItemNum)
                return item.ItemNum;
            return item.MultipleNum;
        }

        #region//LM


        /// <summary>
        /// Runs after every render, not just the first one, so each re-render scrolls the current
        /// selection into view again. Nothing is scrolled while no dish is selected.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // 等列表渲染完成后系统自动执行
            if (SelectedDish != null)
            {
                await base.JSRuntime.InvokeVoidAsync("scrollIntoView", SelectedDish.Id.ToStr(), "dish-cart-list-1");
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        protected override Task OnInitializedAsync()
        {
            return base.OnInitializedAsync();
        }

        #endregion

        #region//Event

        public async Task SetSelectDish(OrderItemData dish)
        {
            if (dish == null)
            {
                SelectedDish = null;
                await OnItemSelcted.Invoke(null);
                return;
            }
            // Looks the dish up by Id in Dishes, so SelectedDish points at the list's own
            // instance. If no Id matches, SelectedDish becomes null and the callback receives
            // null.
            SelectedDish = Dishes.Find(t => t.Id == dish.Id);
            await OnItemSelcted.Invoke(SelectedDish);
            await Task.CompletedTask;
        }


        public async Task ResetAllOrderDishes(List<OrderItemData> dishes)
        {
            Dishes = dishes;
            if (SelectedDish != null)
            {
                // Matches on GroupUniFlag, not Id, so the same group stays selected in the new
                // list. If no entry carries that flag, the selection falls back to the first dish
                // below.
                SelectedDish = Dishes.FirstOrDefault(t => t.GroupUniFlag == SelectedDish.GroupUniFlag);
            }

            if (SelectedDish == null)
            {
                SelectedDish = Dishes.FirstOrDefault();
            }

            if (SelectedDish != null)
            {
                // Goes through SetSelectDish so the parent callback fires for the new selection.
                // With an empty list nothing is selected and no callback runs.
                await SetSelectDish(SelectedDish);
            }
        }

        #endregion
    }
}
