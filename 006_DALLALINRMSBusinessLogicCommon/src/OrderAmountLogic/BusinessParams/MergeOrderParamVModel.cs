namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 并台（合并订单）参数
/// </summary>
public class MergeOrderParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 并入的订单Id（被合并掉的桌台）
    /// </summary>
    public long FromOrderId { get; set; }

    /// <summary>
    /// 目标订单Id
    /// </summary>
    public long ToOrderId { get; set; }
}
