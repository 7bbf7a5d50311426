using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

namespace DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdCoupon
{
    /// <summary>
    /// 第三方券核销入参
    /// </summary>
    public class ThirdCouponConsumeRequestModel
    {
        /// <summary>
        /// 第三方平台类型 7-美团 25-抖音...
        /// </summary>
        public ThirdPlatformType ThirdPlatformType { get; set; }

        /// <summary>
        /// 核销券码（单个核销使用）
        /// </summary>
        public string CouponCode { get; set; }

        /// <summary>
        /// 本次核销数量
        /// </summary>
        public int ConsumeNum { get; set; }

        /// <summary>
        /// 第三方券项的 id 集合（凭证对应的 crouponItems);此参数支持传入多个,当前后端也只支持单个
        /// </summary>
        public string ThirdCouponItemId { get; set; }

        /// <summary>
        /// 券码列表
        /// </summary>
        public List<string> CouponCodes { get; set; }

        /// <summary>
        /// 加密后的券码，同 couponcode 二选一
        /// </summary>
        public List<string> EncryptedCodes { get; set; }

        /// <summary>
        /// 核销请求编号 16～32位
        /// </summary>
        public string VerifyRequestId { get; set; }

        /// <summary>
        /// 消费主表Id
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 消费单号
        /// </summary>
        public string ConsumptionSerialNumber { get; set; }

        /// <summary>
        /// 第三方交易号
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 核销时的营业日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 班次ID
        /// </summary>
        public long HandoverId { get; set; }
    }
}
