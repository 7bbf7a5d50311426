using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Enums.Coupon;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 会员优惠券
    /// </summary>
    public class MemberCouponListResponse
    {
        /// <summary>
        /// 优惠券名称
        /// </summary>
        public string CouponName { get; set; }

        /// <summary>
        /// 优惠券图片Url
        /// </summary>
        public string CouponImgUrl { get; set; }

        /// <summary>
        /// 优惠券状态
        /// </summary>
        public int CouponStatus { get; set; }

        /// <summary>
        /// 开始时间 转字符'
        /// </summary>
        public DateTime BeginTime { get; set; }

        /// <summary>
        /// 过期时间 转字符'
        /// </summary>
        public DateTime ExpireTime { get; set; }

        /// <summary>
        /// 优惠券模板Id
        /// </summary>
        public long CouponTemplateId { get; set; }

        /// <summary>
        /// 优惠券记录表Id
        /// </summary>
        public long CouponTemplateRecordId { get; set; }

        /// <summary>
        /// 礼品卡组号（礼品券专用）
        /// </summary>
        public long GroupId { get; set; }

        /// <summary>
        /// 优惠券类型
        /// </summary>
        public CouponType CouponType { get; set; }

        /// <summary>
        /// 优惠券类型描述
        /// </summary>
        public string CouponTypeStr { get => CouponType.GetDescription(); }

        /// <summary>
        /// 发放数量
        /// </summary>
        public int TotalNum { get; set; }

        /// <summary>
        /// 已核销数量
        /// </summary>
        public int UsedNum { get; set; }

        /// <summary>
        /// 未核销数量
        /// </summary>
        public int UnusedNum { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// 优惠券时间配置（json）
        /// </summary>
        public string TimeConfig { get; set; }

        /// <summary>
        /// 优惠券门槛配置（json）
        /// </summary>
        public string? PreferentialRuleConfig { get; set; }

        /// <summary>
        /// 门槛说明 全场消费满20可用，自动折扣后使用
        /// </summary>
        public string CouponThreshold => CouponHelper.GetCouponThreshold(this.PreferentialRuleConfig, this.CouponType);

        /// <summary>
        /// 优惠详情展示 新客专享20折 休闲茶饮9折
        /// </summary>
        public string PreferentialStr => CouponHelper.GetPreferentialStr(this.PreferentialRuleConfig, this.CouponType);

    }
}
