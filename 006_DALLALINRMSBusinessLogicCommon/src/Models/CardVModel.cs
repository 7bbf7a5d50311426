using DALLALIN.RMS.Models.Helpers;
using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 会员卡（列表与选择使用的简要信息）
/// </summary>
public class CardVModel
{
    /// <summary>
    /// 会员卡Id
    /// </summary>
    public long CardId { get; set; }

    /// <summary>
    /// 卡面号
    /// </summary>
    public string CardFaceNo { get; set; }

    /// <summary>
    /// 卡类型Id
    /// </summary>
    public long CardTypeId { get; set; }

    /// <summary>
    /// 卡类型名称
    /// </summary>
    public string CardTypeName { get; set; }

    /// <summary>
    /// 卡介质
    /// </summary>
    public int CardMedia { get; set; }

    /// <summary>
    /// 会员Id
    /// </summary>
    public long MemberId { get; set; }

    /// <summary>
    /// 会员等级Id
    /// </summary>
    public long MemberRankId { get; set; }

    /// <summary>
    /// 等级Id
    /// </summary>
    public long LevelId { get; set; }

    /// <summary>
    /// 会员姓名
    /// </summary>
    public string MemberName { get; set; }

    /// <summary>
    /// 手机号
    /// </summary>
    public string Mobile { get; set; }

    /// <summary>
    /// 性别
    /// </summary>
    public string SexStr { get; set; }

    /// <summary>
    /// 等级名称
    /// </summary>
    public string LevelName { get; set; }

    /// <summary>
    /// 本金余额
    /// </summary>
    public decimal Money { get; set; }

    /// <summary>
    /// 赠送余额
    /// </summary>
    public decimal PresentMoney { get; set; }

    /// <summary>
    /// 总余额
    /// </summary>
    public decimal TotalMoney { get; set; }

    /// <summary>
    /// 可用余额
    /// </summary>
    public decimal ActualMoney { get; set; }

    /// <summary>
    /// 积分
    /// </summary>
    public decimal Score { get; set; }

    /// <summary>
    /// 是否储值卡
    /// </summary>
    public bool IsStored { get; set; }

    /// <summary>
    /// 是否显示完整手机号（界面状态）
    /// </summary>
    public bool ShowFullMobile { get; set; }

    /// <summary>
    /// 脱敏手机号（保留前3位和后4位）
    /// </summary>
    public string EncodeMobile => MaskHelper.MaskPhone(Mobile);

    /// <summary>
    /// 可用优惠券张数
    /// </summary>
    public int CouponCount { get; set; }

    /// <summary>
    /// 会员持有的权益卡
    /// </summary>
    public List<MemberEquitiesCardVModel> EquitiesCards { get; set; } = new List<MemberEquitiesCardVModel>();
}
