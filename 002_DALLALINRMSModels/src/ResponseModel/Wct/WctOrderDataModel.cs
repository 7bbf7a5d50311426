using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.Models.ResponseModel.Wct;

/// <summary>
/// One imported order from the Wct file. It holds the header, dishes, fees, pays and promos that
/// are created together.
/// </summary>
public class WctOrderDataModel
{
    /// <summary>
    /// 文件外围标识 
    /// </summary>
    public long WctOrderId { get; set; }
    
    /// <summary>
    /// 订单流水号
    /// </summary>
    public string SerialNumber { get; set; }

    /// <summary>
    /// 下单时间
    /// </summary>
    public DateTime OrderTime { get; set; }

    /// <summary>
    /// 订单来源(0 未知,1 点餐宝,2 股东,3 掌通,4 等位桌) 
    /// </summary>
    public OrderSourceType OrderSource { get; set; }

    /// <summary>
    /// 是否是新单据
    /// </summary>
    public int IsNewOrder { get; set; }

    /// <summary>
    /// 批量创建订单头数据
    /// </summary>
    public OrderData Order { get; set; }

    /// <summary>
    /// 批量创建订单明细数据
    /// </summary>
    public List<OrderItemData> OrderDishes { get; set; }

    /// <summary>
    /// 批量创建订单费用数据
    /// </summary>
    public List<OrderFeeData> OrderFees { get; set; }

    /// <summary>
    /// 订单支付数据
    /// </summary>
    public List<ConsumptionPayVModel> OrderPays { get; set; }

    /// <summary>
    /// 订单优惠数据
    /// </summary>
    public List<ConsumptionPromoData> OrderPromos { get; set; }

}
