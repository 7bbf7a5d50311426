/*
 * Builds the reprint menu for a selected consumption. It derives the applicable ticket types, in a
 * fixed order, from the order status, the placed dishes and the pays, and turns each into a select
 * item.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.POS.Pages.Order;

public partial class ShopOrderPage
{
    #region 打印

    /// <summary>
    /// 补打下拉菜单：按消费单的状态、菜品与支付列出可补打的小票（Value 为 PrintTicketType 的数值，Text 为小票名称）
    /// </summary>
    /// <param name="logic">选中消费单的结账逻辑</param>
    /// <returns></returns>
    private static List<SelectedItem> GetRePrintItems(ConsumptionLogic logic)
    {
        var ticketTypes = new List<PrintTicketType>();
        var consumption = logic.Consumption;
        // 已下单的菜品（不含购物车）
        var placedItems = (logic.OrderItems ?? new List<OrderItemData>()).Where(t => !t.IsShopCart).ToList();

        // 已结账补打结账单，未结账补打预结单；已取消、已退单的不再补打账单
        if (consumption.ConsumptionStatus == DiningOrderStatus.ClearPaid)
        {
            ticketTypes.Add(PrintTicketType.Checkout);
        }
        else if (consumption.ConsumptionStatus < DiningOrderStatus.ClearPaid && placedItems.Count > 0)
        {
            ticketTypes.Add(PrintTicketType.PreCheckout);
        }

        // 有未退的菜品：厨打类小票（补打时选择菜品）、整单的标签与凭证
        if (placedItems.Any(t => t.IsReturn != 1))
        {
            ticketTypes.Add(PrintTicketType.萝莉斯厨打小票);
            ticketTypes.Add(PrintTicketType.回锅厨打小票);
            ticketTypes.Add(PrintTicketType.加送厨打小票);
            ticketTypes.Add(PrintTicketType.标签批量打印);
            ticketTypes.Add(PrintTicketType.洗浆厂凭证);
        }

        // 有退菜
        if (placedItems.Any(t => t.IsReturn == 1))
        {
            ticketTypes.Add(PrintTicketType.DishBack1);
        }

        // 有会员卡（储值）支付成功的，补打消费记录
        if ((logic.Pays ?? new List<ConsumptionPayVModel>()).Any(t => t.Pay != null && t.Pay.IsSuccessPay && t.Pay.CardId > 0))
        {
            ticketTypes.Add(PrintTicketType.打印一卡平台消费记录);
        }

        // Example: a paid order with unreturned dishes and a successful card pay yields Checkout,
        // the five types above, then 打印一卡平台消费记录. Each item carries its int value and its
        // description text.
        return ticketTypes.Select(t => new SelectedItem(((int)t).ToString(), t.GetDescription())).ToList();
    }

    #endregion
}
