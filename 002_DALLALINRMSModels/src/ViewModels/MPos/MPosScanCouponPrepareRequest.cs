using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// Request to prepare a customer-scanned coupon; SelectedCardId is null until a stored-value
    /// card has been chosen.
    /// </summary>
    public class MPosScanCouponPrepareRequest
    {
        /// <summary>
        /// 顾客扫码获取的优惠券券码
        /// </summary>
        public string CouponCode { get; set; }
        /// <summary>
        /// 商品消费Id
        /// </summary>
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 选择的储值卡Id（用于投券场景）
        /// </summary>
        public long? SelectedCardId { get; set; }
        /// <summary>
        /// 订单上下文类型
        /// <para>0门店 1零售</para>
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }
}
