namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 免单参数
/// </summary>
public class FreeOrderParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 消费单Id（为 0 时取当前消费单）
    /// </summary>
    public long OrderId { get; set; }

    /// <summary>
    /// 原因Id
    /// </summary>
    public long ReasonId { get; set; }

    /// <summary>
    /// 原因
    /// </summary>
    public string ReasonName { get; set; }

    /// <summary>
    /// 是否退还已收的现金等线下支付（找零）
    /// </summary>
    public bool RefundChangeMoney { get; set; }

    /// <summary>
    /// 是否打印结账单
    /// </summary>
    public bool PrintSettleBill { get; set; }
}
