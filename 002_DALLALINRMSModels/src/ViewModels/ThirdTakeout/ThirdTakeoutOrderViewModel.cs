/*
 * Describes one row of the takeout order list. It links the local order id, the third-party order
 * id and a dine-in order id. Status, takeout type and platform are kept as raw ints.
 */
namespace DALLALIN.RMS.Models.ViewModels.ThirdTakeout
{
    /// <summary>
    /// 外卖订单列表
    /// </summary>
    public class ThirdTakeoutOrderViewModel
    {
        public long OrderId { get; set; }                   //外卖订单Id
        public String RecipientAddress { get; set; }        //收件人地址
        public int OrderStatus { get; set; }                //订单状态
        public decimal TotalAmount { get; set; }            //订单总额
        /// <summary>
        /// Held as an int here, whereas ThirdTakeoutOrderDetailVModel keeps its day sequence as a
        /// string.
        /// </summary>
        public int DaySeq { get; set; }                     //第三方的订单流水号
        public int TakeoutType { get; set; }                //外卖类型
        public String ThirdOrderId { get; set; }            //第三方订单Id
        public long DiningOrderId { get; set; }             //堂食订单Id
        public int PlaftForm { get; set; }                  //平台类型
    }
}
