namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 消费单支付描述（消费单 PaidDesc 列的 json 列表项）
/// <para>Parsed from PosConsumptionInfo.PaidDesc; no part of the program reads a member of it yet.</para>
/// </summary>
public class ConsumptionPaidDescVModel
{
}
