/*
 * Filters the order item list supplied by a parent down to its package entries and exposes them as
 * DishList.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public partial class ShopOrderItemListComp : BaseComponent
    {
        [Parameter]
        public List<OrderItemData> OrderItemList { get; set; } = new List<OrderItemData>();

        public List<OrderItemData> DishList
        {
            get
            {
                if (OrderItemList == null || OrderItemList.Count < 0)
                {
                    return new List<OrderItemData>();
                }

                // FindAll builds a new list on every read, so changes to the result never touch
                // OrderItemList; a null OrderItemList yields an empty list instead.
                return OrderItemList.FindAll((x) => x.ItemType == DALLALIN.RMS.BusinessLogicCommon.Enums.OrderDishItemType.Package);
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }
    }
}
