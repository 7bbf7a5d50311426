using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单优惠数据
/// </summary>
public partial class ConsumptionPromoData
{
    /// <summary>
    /// Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 活动Id
    /// </summary>
    public long ActivityId { get; set; }

    /// <summary>
    /// 优惠码
    /// </summary>
    public PromotionCode PromoCode { get; set; }

    /// <summary>
    /// 规则计算方式
    /// </summary>
    public int RuleCalType { get; set; }

    /// <summary>
    /// 优惠金额
    /// </summary>
    public decimal TotalPromoAmount { get; set; }

    /// <summary>
    /// 菜品分组唯一标识（整单优惠如抹零、免单为空字符串）
    /// </summary>
    public string ItemGroupUniFlag { get; set; } = string.Empty;

    /// <summary>
    /// 分组标签
    /// </summary>
    public string GroupTag { get; set; }

    /// <summary>
    /// 授权人Id
    /// </summary>
    public long AuthId { get; set; }

    /// <summary>
    /// 授权人
    /// </summary>
    public string AuthName { get; set; }

    /// <summary>
    /// 授权员工Id
    /// </summary>
    public long AuthStaffId { get; set; }

    /// <summary>
    /// 优惠Id
    /// </summary>
    public long PromoId { get; set; }

    /// <summary>
    /// 活动名称
    /// </summary>
    public string ActivityName { get; set; }

    /// <summary>
    /// 优惠券Id
    /// </summary>
    public long CouponId { get; set; }

    /// <summary>
    /// 券码
    /// </summary>
    public string CouponNo { get; set; }

    /// <summary>
    /// 本次使用数量
    /// </summary>
    public int CurrentUseNum { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public decimal Quantity { get; set; }

    /// <summary>
    /// 券类型, 允许抵扣类（不含团购和贵宾券核销）: 200,  抵金券:201, 礼品券: 202
    /// </summary>
    public int CouponType { get; set; }

    /// <summary>
    /// 权益卡编号
    /// </summary>
    public long EquitiesCardId { get; set; }

    /// <summary>
    /// 原因Id
    /// </summary>
    public long ReasonId { get; set; }

    /// <summary>
    /// 原因
    /// </summary>
    public string Reason { get; set; }
}
