namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 订金支付参数（使用消费单上的订金抵付）
/// </summary>
public class DepositPayParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 支付金额（不超过订金余额与待付金额）
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// 消费单订金Id（pos_consumption_deposit.id）
    /// </summary>
    public long ConsumptionDepositId { get; set; }

    /// <summary>
    /// 订金单Id
    /// </summary>
    public long DepositOrderId { get; set; }

    /// <summary>
    /// 订金单号
    /// </summary>
    public string DepositSerial { get; set; }
}
