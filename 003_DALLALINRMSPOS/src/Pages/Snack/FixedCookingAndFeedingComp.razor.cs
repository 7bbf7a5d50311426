/*
 * Keeps a child selection component in step with the current order item. Each time parameters are
 * set, and each time a caller pushes a new item through SetDish, RefreshData forwards Dish to the
 * child. The isBusy flag makes a parameter pass that overlaps a running one skip rather than
 * queue.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.Snack
{
    public partial class FixedCookingAndFeedingComp : BaseComponent
    {
        private RequestAndFeedingSelectComp? selectCookingComp;

        [Parameter]
        public OrderItemData? Dish { get; set; }

        [Parameter]
        public Func<OrderItemData, List<(BiRequestInfo request, BiDishRequestTypeMapInfo dish_request)>, Task<OrderItemData?>>? OnCookingSelected { get; set; }

        [Parameter]
        public Func<OrderItemData, (OrderItemData dish,int changeCount), Task<OrderItemData?>>? OnChangeFeedingNum { get; set; }
        [Parameter]
        public int Cols { get; set; } = 6;

        private bool isBusy = false;
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
           
            try
            {
                // A parameter pass that arrives while another is still awaiting returns at once,
                // so it forwards nothing; SetDish does not check this flag.
                if(isBusy)
                {
                    return;
                }

                isBusy = true;

                await Task.Delay(25);

                await RefreshData();
            }
            finally
            {
                isBusy = false;
            }
        }

        internal async Task SetDish(ShowOrderItemVModel? selectedItem)
        {
            // A null selection, or one whose FirstOriginItem is null, sets Dish to null, and that
            // null is forwarded to the child.
            this.Dish = selectedItem?.FirstOriginItem;

            await RefreshData();

            StateHasChanged();
        }

        private async Task RefreshData()
        {
            // Until the child reference is captured on render, the null-coalesce yields a
            // completed task and nothing is forwarded.
            await (selectCookingComp?.SetDish(Dish) ?? Task.CompletedTask);
        }

    }
}
