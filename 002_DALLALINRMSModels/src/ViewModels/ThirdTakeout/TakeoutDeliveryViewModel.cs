/*
 * Carries one takeout delivery for display. It pairs the PosTakeoutDeliveryInfo entity with order
 * fields: serial number, date, pickup number, recipient details, a raw status code, the amount,
 * and flags for refund, cancellation and self-pickup.
 */
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Models.ViewModels.ThirdTakeout
{
    public class TakeoutDeliveryViewModel
    {
        /// <summary>
        /// No initialiser, so Delivery is null until a caller assigns it.
        /// </summary>
        public PosTakeoutDeliveryInfo Delivery { get; set; }         //外卖配送信息
        public String SerialNumber { get; set; }                     //订单流水号
        public DateTime BillDate { get; set; }                       //订单日期
        public String Num { get; set; }                              //单号 （自取号）
        public String RecipientName { get; set; }                    //收件人姓名
        public String RecipientPhone { get; set; }                   //收件人电话
        public String RecipientAddress { get; set; }                 //收件人地址
        public int ConsumptionStatus { get; set; }                   //流水状态
        public decimal Amount { get; set; }                          //金额
        public bool IsReturn { get; set; }                           //是否退款（配送费退款）

        public bool UserCancel { get; set; }                      //用户是否可取消订单
        public bool IsSelfTaken { get; set; }                        //是否为自提
    }
}
