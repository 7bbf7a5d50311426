/*
 * Posts coupon package purchases and refunds to the cloud couponPackage area with a 60-second
 * timeout, twice the default. A purchase reports its outcome through ExecuteStatus rather than by
 * exception, but transport errors and nonzero envelope statuses still throw MessageException.
 * Refunds get their payment fields from DepositService.FillPaymentParam before they are sent.
 */
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ParamModel.Coupon;
using DALLALIN.RMS.Models.ResponseModel.Coupon;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 会员购买券包：收款并发券（云端处理），退券包
    /// </summary>
    public class BuyCouponPackageService : BaseApi
    {
        private const string Area = "couponPackage";

        /// <summary>
        /// 支付并购买券包；ExecuteStatus 为 2 表示已支付且券已全部发放，其他值时 ExecuteErrorMsg 为原因
        /// </summary>
        public async Task<MemberBuyCouponPackageResponse> OrderPayAsync(BuyCouponPackageParamModel param)
        {
            // The timeout is passed explicitly as 60 seconds. Callers must check ExecuteStatus
            // even when no exception is thrown.
            return await PostAsync<MemberBuyCouponPackageResponse>($"{Area}/OrderPay", param, 60);
        }

        /// <summary>
        /// 退券包（原路退款并作废未使用的券），返回退款后的购买单
        /// </summary>
        public async Task<MemberBuyCouponPackageResponse> OrderRefundAsync(RevokeCouponPackageParamModel param)
        {
            // 退款单与充值退款一样带交易号、终端和营业日（页面只给凭证号和原因）
            DepositService.FillPaymentParam(param, BusinessType.Member_BuyCouponPackage);
            // FillPaymentParam must run before this call, because PostAsync serializes param
            // immediately and fields set afterwards would not be sent.
            return await PostAsync<MemberBuyCouponPackageResponse>($"{Area}/OrderRefund", param, 60);
        }
    }
}
