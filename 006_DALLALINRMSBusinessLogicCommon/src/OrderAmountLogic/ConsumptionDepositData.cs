namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单使用的订金（pos_consumption_deposit）
/// </summary>
public partial class ConsumptionDepositData
{
    /// <summary>
    /// Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 消费单Id
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 订金Id
    /// </summary>
    public long DepositId { get; set; }

    /// <summary>
    /// 订金单Id（同 DepositId）
    /// </summary>
    public long DepositOrderId => DepositId;

    /// <summary>
    /// 订金单号
    /// </summary>
    public string DepositSerial { get; set; }

    /// <summary>
    /// 订金类型
    /// </summary>
    public int DepositType { get; set; }

    /// <summary>
    /// 预订单Id
    /// </summary>
    public long BookingOrderId { get; set; }

    /// <summary>
    /// 订金原金额
    /// </summary>
    public decimal OriginAmount { get; set; }

    /// <summary>
    /// 订金余额
    /// </summary>
    public decimal BalanceAmount { get; set; }

    /// <summary>
    /// 本单已使用金额
    /// </summary>
    public decimal PaidAmount { get; set; }

    /// <summary>
    /// 支付方式名称
    /// </summary>
    public string PaymentName { get; set; }

    /// <summary>
    /// 客户姓名
    /// </summary>
    public string CustomerName { get; set; }

    /// <summary>
    /// 客户电话
    /// </summary>
    public string CustomerPhone { get; set; }

    /// <summary>
    /// 订金指定的菜品组（订金扩展信息中的菜品）
    /// </summary>
    public List<OrderItemData> DishGroup { get; set; } = new List<OrderItemData>();

    /// <summary>
    /// 【系统服务】订金创建时间
    /// </summary>
    public DateTime DepositCreateTime { get; set; }

    /// <summary>
    /// 【系统服务】操作人姓名
    /// </summary>
    public string CreatedName { get; set; }
}
