/*
 * Displays one consumption record in a shop order list. The parent supplies the record, whether it
 * is selected, and a callback typed to carry a PosConsumptionInfo. The record's integer status is
 * translated into a CSS class name for styling.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public partial class ShopOrderListItemComp : BaseComponent
    {
        /// <summary>
        /// 点餐模式更多
        /// </summary>
        [Parameter]
        public PosConsumptionInfo Consumption { get; set; } = new PosConsumptionInfo();

        /// <summary>
        /// 是否被选中
        /// </summary>
        [Parameter]
        public bool IsSelected { get; set; } = false;

        /// <summary>
        /// 选中事件
        /// </summary>
        [Parameter]
        public EventCallback<PosConsumptionInfo> OnConsumptionClick { get; set; }

        /// <summary>
        /// Compares ConsumptionStatus with DiningOrderStatus values cast to int. For example, a
        /// Billed record yields "bill" and a Cancel record yields "cancel".
        /// </summary>
        private string OrderStatusClass
        {
            get
            {
                // A null record gets no class instead of throwing.
                if (Consumption == null)
                {
                    return "";
                }

                if (Consumption.ConsumptionStatus == (int)DiningOrderStatus.TakeMealIng)
                {
                    return "take";
                }
                else if (Consumption.ConsumptionStatus == (int)DiningOrderStatus.Billed)
                {
                    return "bill";
                }
                else if (Consumption.ConsumptionStatus == (int)DiningOrderStatus.LeftTable)
                {
                    return "over";
                }
                else if (Consumption.ConsumptionStatus == (int)DiningOrderStatus.Cancel)
                {
                    return "cancel";
                }
                else if (Consumption.ConsumptionStatus == (int)DiningOrderStatus.SnackOrderd)
                {
                    return "snackordered";
                }
                else if (Consumption.ConsumptionStatus == (int)DiningOrderStatus.Return)
                {
                    return "returned";
                }
                // Any status not matched above, including ones that have a DiningOrderStatus value
                // but are not listed, falls through to an empty class, so the item gets no status
                // styling.
                return "";
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }
    }
}
