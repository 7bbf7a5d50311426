using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;

/// <summary>
/// Result of redeeming third-party coupons.
/// </summary>
public class ThirdCouponConsumeResponseModel
{
    /// <summary>
    /// 核销状态
    /// </summary>
    public ThirdCouponVerifyStatus VerifyStatus { get; set; }

    /// <summary>
    /// 核销失败的原因
    /// </summary>
    public string ErrorMsg { get; set; }

    /// <summary>
    /// 核销记录单号
    /// </summary>
    public string ThirdCouponVerifyReordNo { get; set; }

    /// <summary>
    /// 三方核销券模板信息
    /// </summary>
    public ThirdCouponTemplateVModel ThirdCouponTemplateVModel { get; set; }
    
    /// <summary>
    /// 消费的券的信息,但消费成功才需要返回
    /// </summary>
    public List<ConsumeCouponInfoModel> CouponInfos { get; set; }
    
    /// <summary>
    /// Amounts for one redeemed coupon code.
    /// </summary>
    public class ConsumeCouponInfoModel
    {
        /// <summary>
        /// 核销记录明细Id
        /// </summary>
        public long VerifyRecordDetailId { get; set; }

        /// <summary>
        /// 核销券码
        /// </summary>
        public string CouponCode { get; set; }
        
        /// <summary>
        /// 售价/原价
        /// </summary>
        public decimal SalePrice { get; set; }
        
        /// <summary>
        /// 面值/抵值
        /// </summary>
        public decimal FaceAmount { get; set; }
        
        /// <summary>
        /// 优惠核销金额
        ///  0-面值抵扣
        ///  >0 -折扣抵扣
        /// </summary>
        public decimal UserPayAmount { get; set; }
        
        /// <summary>
        /// 商家实收金额
        /// </summary>
        public decimal MerchantActualReceivedAmount { get; set; }
    }
}
