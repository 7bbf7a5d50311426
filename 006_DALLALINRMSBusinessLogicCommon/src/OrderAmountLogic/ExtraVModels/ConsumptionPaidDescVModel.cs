namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 消费单支付描述（消费单 PaidDesc 列的 json 列表项）
/// <para>Parsed from PosConsumptionInfo.PaidDesc.</para>
/// </summary>
public class ConsumptionPaidDescVModel
{
    /// <summary>
    /// 支付方式名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 支付金额
    /// </summary>
    public decimal Amount { get; set; }
}
