using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 点单列表中一行菜品参与的优惠
/// </summary>
public class OrderItemPromoInfoVModel
{
    /// <summary>
    /// 优惠编码
    /// </summary>
    public PromotionCode PromoCode { get; set; }

    /// <summary>
    /// 活动Id
    /// </summary>
    public long ActivityId { get; set; }

    /// <summary>
    /// 优惠标签（活动名称，无名称时为优惠类型名称）
    /// </summary>
    public string TagDescription { get; set; }

    /// <summary>
    /// 参与的份数
    /// </summary>
    public decimal ItemNum { get; set; }

    /// <summary>
    /// 优惠金额
    /// </summary>
    public decimal PromoAmount { get; set; }
}
