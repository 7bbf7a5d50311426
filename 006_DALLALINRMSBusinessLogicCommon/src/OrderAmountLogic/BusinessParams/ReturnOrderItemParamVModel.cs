using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 退菜参数
/// </summary>
public class ReturnOrderItemParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 退菜明细：菜品行Id → 退菜数量
    /// </summary>
    public Dictionary<long, decimal> ItemIdNumMaps { get; set; } = new Dictionary<long, decimal>();

    /// <summary>
    /// 是否打印退菜单（厨房）
    /// </summary>
    public bool PrintKitBill { get; set; }

    /// <summary>
    /// 原因Id
    /// </summary>
    public long ReasonId { get; set; }

    /// <summary>
    /// 原因
    /// </summary>
    public string ReasonName { get; set; }

    /// <summary>
    /// 退菜类型
    /// </summary>
    public OrderDishReturnType ReturnType { get; set; }
}
