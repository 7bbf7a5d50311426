namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 会员卡详情
/// </summary>
public class CardDetailVModel : CardVModel
{
    /// <summary>
    /// 会员Id（会员系统）
    /// </summary>
    public long MbrId { get; set; }

    /// <summary>
    /// 会员等级Id（会员系统）
    /// </summary>
    public long MbrRankId { get; set; }

    /// <summary>
    /// 卡号
    /// </summary>
    public string CardSerialNo { get; set; }

    /// <summary>
    /// 余额
    /// </summary>
    public decimal Balance { get; set; }

    /// <summary>
    /// 积分（会员系统）
    /// </summary>
    public decimal Integral { get; set; }

    /// <summary>
    /// 累计积分
    /// </summary>
    public decimal TotalScore { get; set; }

    /// <summary>
    /// 已用积分抵扣金额
    /// </summary>
    public decimal SummaryUsedScoreAmount { get; set; }

    /// <summary>
    /// 成长值
    /// </summary>
    public decimal GrowthValue { get; set; }

    /// <summary>
    /// 是否启用成长值
    /// </summary>
    public bool IsGrowthValue { get; set; }

    /// <summary>
    /// 生日
    /// </summary>
    public DateTime Birthday { get; set; }

    /// <summary>
    /// 公历生日
    /// </summary>
    public string GregorianCalendarBirthdayStr { get; set; }

    /// <summary>
    /// 农历生日
    /// </summary>
    public string ChineseCalendarBirthdayStr { get; set; }

    /// <summary>
    /// 是否生日有效
    /// </summary>
    public bool IsVialidBirday { get; set; }

    /// <summary>
    /// 邮箱
    /// </summary>
    public string Email { get; set; }

    /// <summary>
    /// 地址
    /// </summary>
    public string Address { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }

    /// <summary>
    /// 发票抬头
    /// </summary>
    public string InvoiceTitle { get; set; }

    /// <summary>
    /// 可开票额度
    /// </summary>
    public decimal InvoiceQuota { get; set; }

    /// <summary>
    /// 开票记录数
    /// </summary>
    public int InvoiceRecordCount { get; set; }

    /// <summary>
    /// 累计充值
    /// </summary>
    public decimal RechargeAmount { get; set; }

    /// <summary>
    /// 累计消费
    /// </summary>
    public decimal ConsumeAmount { get; set; }

    /// <summary>
    /// 消费次数
    /// </summary>
    public int ConsumeTimes { get; set; }

    /// <summary>
    /// 最近消费时间
    /// </summary>
    public string LastConsumeTime { get; set; }

    /// <summary>
    /// 开卡门店
    /// </summary>
    public string OpenCardOrgName { get; set; }

    /// <summary>
    /// 开卡时间
    /// </summary>
    public string OpenCardTime { get; set; }

    /// <summary>
    /// 优惠券数量
    /// </summary>
    public int CouponCount { get; set; }

    /// <summary>
    /// 权益卡数量
    /// </summary>
    public int EquitiesCardCount { get; set; }

    /// <summary>
    /// 礼品卡数量
    /// </summary>
    public int GiftCardCount { get; set; }

    /// <summary>
    /// 存酒单数量
    /// </summary>
    public int WineOrderCount { get; set; }

    /// <summary>
    /// 会员标签
    /// </summary>
    public List<string> Tags { get; set; } = new List<string>();

    /// <summary>
    /// 是否未设密码
    /// </summary>
    public bool IsEmptyPwd { get; set; }

    /// <summary>
    /// 开卡门店
    /// </summary>
    public string OrgName { get; set; }

    /// <summary>
    /// 性别
    /// </summary>
    public int Sex { get; set; }

    /// <summary>
    /// 会员标签Id
    /// </summary>
    public List<long> TagIds { get; set; } = new List<long>();

    /// <summary>
    /// 卡状态
    /// </summary>
    public DALLALIN.RMS.BusinessLogicCommon.Enums.Member.MemCardStatus CardStatus { get; set; }

    /// <summary>
    /// 显示名称（会员姓名，没有时为卡面号）
    /// </summary>
    public string DisplayName => string.IsNullOrWhiteSpace(MemberName) ? CardFaceNo : MemberName;
}
