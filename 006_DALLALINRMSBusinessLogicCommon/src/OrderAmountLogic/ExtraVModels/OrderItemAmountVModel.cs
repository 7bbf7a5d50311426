namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 菜品行（做法、加料）的金额
/// </summary>
public class OrderItemAmountVModel
{
    /// <summary>
    /// 原价金额
    /// </summary>
    public decimal OriginAmount { get; set; }

    /// <summary>
    /// 实收金额
    /// </summary>
    public decimal ActualAmount { get; set; }
}
