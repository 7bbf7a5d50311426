using DALLALIN.RMS.Models.ViewModels;
 
namespace DALLALIN.RMS.Models.ParamModel.Coupon
{
    /// <summary>
    /// 购买优惠券包参数
    /// </summary>
    public class BuyCouponPackageParamModel: BasePaymentParamModel
    {
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public long CardId { get; set; }
        /// <summary>
        /// 优惠券包ID
        /// </summary>
        public long CouponPackageId { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayAmount { get; set; }
        /// <summary>
        /// 经办人
        /// </summary>
        public int SalerId { get; set; }
    }
    /// <summary>
    /// 退/撤购买优惠券包
    /// </summary>
    public class RevokeCouponPackageParamModel: BasePaymentParamModel
    {
        /// <summary>
        /// 订单号
        /// </summary>
        public string VoucherNo { get; set; }
        /// <summary>
        /// 退款原因ID
        /// </summary>
        public long ReasonId { get; set; }
        /// <summary>
        /// 退款原因
        /// </summary>
        public string Reason { get; set; }
    }
}
