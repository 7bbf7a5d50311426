using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单金额逻辑的数据：消费单、订单（含菜品与费用）、支付与优惠。
/// <para>以 json 保存（挂单、预点菜、快照、跨进程传递），由 <see cref="SerializeAmountLogic"/> 与 <see cref="DeserializeAmountLogic"/> 读写。</para>
/// </summary>
public partial class ConsumptionLogic
{
    /// <summary>
    /// 消费单
    /// </summary>
    public ConsumptionData Consumption { get; set; }

    /// <summary>
    /// 订单（含菜品与费用）
    /// </summary>
    public List<OrderModel> Orders { get; set; } = new List<OrderModel>();

    /// <summary>
    /// 支付
    /// </summary>
    public List<ConsumptionPayVModel> Pays { get; set; } = new List<ConsumptionPayVModel>();

    /// <summary>
    /// 优惠
    /// </summary>
    public List<ConsumptionPromoData> ConsumptionPromos { get; set; } = new List<ConsumptionPromoData>();

    /// <summary>
    /// 金额逻辑转为 json；逻辑为 null 时返回 null
    /// </summary>
    public static string SerializeAmountLogic(ConsumptionLogic logic)
    {
        if (logic == null) return null;
        return JsonConvert.SerializeObject(logic);
    }

    /// <summary>
    /// 由 json 还原金额逻辑；json 为 null 时抛出 ArgumentNullException，json 文本 null 得到 null
    /// </summary>
    public static ConsumptionLogic DeserializeAmountLogic(string data)
    {
        return JsonConvert.DeserializeObject<ConsumptionLogic>(data);
    }
}
