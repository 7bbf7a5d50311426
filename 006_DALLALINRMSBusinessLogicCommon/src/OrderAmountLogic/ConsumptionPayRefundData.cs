using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单一笔支付的退款记录
/// </summary>
public class ConsumptionPayRefundData : PosConsumptionPayRefundInfo
{
}
