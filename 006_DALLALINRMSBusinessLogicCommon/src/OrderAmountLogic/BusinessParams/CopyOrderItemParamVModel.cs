namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 复制菜品到其他桌台参数
/// </summary>
public class CopyOrderItemParamVModel
{
    /// <summary>
    /// 要复制的菜品行Id
    /// </summary>
    public List<long> ItemIds { get; set; } = new List<long>();

    /// <summary>
    /// 复制方式（确认框选择的 1、2、3）
    /// </summary>
    public int CopyType { get; set; }

    /// <summary>
    /// 目标桌台与其订单：(桌台Id, 订单Id)
    /// </summary>
    public List<Tuple<long, long>> TableOrderIdMaps { get; set; } = new List<Tuple<long, long>>();

    /// <summary>
    /// 操作人Id
    /// </summary>
    public long OperatorId { get; set; }

    /// <summary>
    /// 操作人
    /// </summary>
    public string OperatorName { get; set; }
}
