using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Models.Helpers;
using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 礼品卡（会员名下礼品卡列表、礼品卡支付选择）
/// </summary>
public class GiftCardVModel
{
    /// <summary>
    /// 卡Id
    /// </summary>
    public long CardId { get; set; }

    /// <summary>
    /// 会员Id
    /// </summary>
    public long MemberId { get; set; }

    /// <summary>
    /// 卡面号
    /// </summary>
    public string CardFaceNo { get; set; }

    /// <summary>
    /// 卡号
    /// </summary>
    public string CardNumber { get; set; }

    /// <summary>
    /// 礼品卡模板名称
    /// </summary>
    public string TemplateName { get; set; }

    /// <summary>
    /// 有效期至（3099-01-01 及以后为永久有效）
    /// </summary>
    public DateTime ExpiredDate { get; set; }

    /// <summary>
    /// 本金余额
    /// </summary>
    public decimal Money { get; set; }

    /// <summary>
    /// 赠送余额
    /// </summary>
    public decimal PresentMoney { get; set; }

    /// <summary>
    /// 可用余额
    /// </summary>
    public decimal ActualMoney { get; set; }

    /// <summary>
    /// 是否可储值
    /// </summary>
    public bool IsStored { get; set; }

    /// <summary>
    /// 卡状态
    /// </summary>
    public MemCardStatus CardStatus { get; set; }

    /// <summary>
    /// 界面上是否隐藏卡号（只在界面切换，不随数据传输）
    /// </summary>
    [JsonIgnore]
    public bool IsHideCardNo { get; set; } = true;

    /// <summary>
    /// 脱敏卡面号（保留前3位和后4位）
    /// </summary>
    [JsonIgnore]
    public string EncodeCardFaceNo => MaskHelper.MaskPhone(CardFaceNo);

    /// <summary>
    /// 开卡门店
    /// </summary>
    public string OrgName { get; set; }

    /// <summary>
    /// 开卡时间
    /// </summary>
    public DateTime? IssueDate { get; set; }
}
