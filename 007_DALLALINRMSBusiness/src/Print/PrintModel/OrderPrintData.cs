using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.Print.PrintModel
{
    /// <summary>
    /// 一张订单类小票的打印数据（整单或分单）
    /// </summary>
    public class OrderPrintData
    {
        /// <summary>
        /// 本张小票的菜品
        /// </summary>
        public List<OrderItemData> OrderItems { get; set; } = new List<OrderItemData>();

        /// <summary>
        /// 订单及本张小票的菜品
        /// </summary>
        public OrderModel OrderModel { get; set; }

        /// <summary>
        /// 出品方案
        /// </summary>
        public TicketOutVModel TicketOutVModel { get; set; }
    }
}
