using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

namespace DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdCoupon
{
    /// <summary>
    /// 第三方券核销撤销入参
    /// </summary>
    public class ThirdCouponRevokeRequestModel
    {
        /// <summary>
        /// 第三方平台类型 7-美团 25-抖音...
        /// </summary>
        public ThirdPlatformType ThirdPlatformType { get; set; }

        /// <summary>
        /// 券码和撤销券码唯一ID映射列表(table:t_core_coupon_third_verify_record_details;columns:couponcode,revokeuuid;appendVerifyRecordDetailId)
        /// </summary>
        public List<CouponRevokeInfo> CouponRevokeInfos { get; set; }

        /// <summary>
        /// 关联的核销撤销交易号,关联的核销交易号，第三方交易
        /// </summary>
        public string? RevokeTradeNo { get; set; }

        /// <summary>
        /// 本次撤销的第三方平台交易号
        /// </summary>
        public string? ConsumeTradeNo { get; set; }

        /// <summary>
        /// 消费主表Id
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 消费单号
        /// </summary>
        public string ConsumptionSerialNumber { get; set; }

        /// <summary>
        /// 核销时的营业日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 班次ID
        /// </summary>
        public long HandoverId { get; set; }

        /// <summary>
        /// 券码和撤销券码唯一ID映射类
        /// </summary>
        public class CouponRevokeInfo
        {
            /// <summary>
            /// 核销记录明细ID
            /// </summary>
            public long VerifyRecordDetailId { get; set; }
            /// <summary>
            /// 券码
            /// </summary>
            public string CouponCode { get; set; }
        }
    }
}
