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
    public ConsumptionPayData Pay { get; set; }

    /// <summary>
    /// 支付记录（同 Pay）
    /// </summary>
    public ConsumptionPayData PayData => Pay;

    /// <summary>
    /// 退款记录
    /// </summary>
    public List<ConsumptionPayRefundData> Refunds { get; set; } = new List<ConsumptionPayRefundData>();
}
