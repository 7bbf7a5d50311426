namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 消费单业务扩展信息（消费单 BusinessExtra 列的 json）
/// <para>Parsed from PosConsumptionInfo.BusinessExtra; no part of the program reads a member of it yet.</para>
/// </summary>
public class ConsumptionBizExtraVModel
{
}
