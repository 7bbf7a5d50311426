using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单的一笔支付及其退款
/// </summary>
public class ConsumptionPayVModel
{
    /// <summary>
    /// 支付记录
    /// </summary>
    public PosConsumptionPayInfo Pay { get; set; }

    /// <summary>
    /// 退款记录
    /// </summary>
    public List<PosConsumptionPayRefundInfo> Refunds { get; set; } = new List<PosConsumptionPayRefundInfo>();
}
