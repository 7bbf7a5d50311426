namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 作废订单参数
/// </summary>
public class CancelOrderParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 是否打印退菜单（厨房）
    /// </summary>
    public bool PrintKitBill { get; set; }

    /// <summary>
    /// 原因Id（自定义原因为 0）
    /// </summary>
    public long ReasonId { get; set; }

    /// <summary>
    /// 原因
    /// </summary>
    public string ReasonName { get; set; }
}
