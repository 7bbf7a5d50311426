using DALLALIN.RMS.Models.Enums.Booking;

namespace DALLALIN.RMS.Models.ViewModels.Booking;

/// <summary>
/// 取消订座请求参数
/// </summary>
public record BookingOrderCancelParamModel
{
    /// <summary>
    /// 订座订单Id
    /// </summary>
    public long BookingOrderId { get; set; }

    /// <summary>
    /// 取消原因
    /// </summary>
    public string? Reason { get; set; }

    /// <summary>
    /// 是否发送消息；true发送；false不发送
    /// </summary>
    public bool IsSendMsg { get; set; }
}

/// <summary>
/// 顾客到店请求参数
/// </summary>
public record BookingOrderArrivedParamModel
{
    /// <summary>
    /// 订座订单Id
    /// </summary>
    public long BookingOrderId { get; set; }
}

/// <summary>
/// 处理超时请求参数
/// </summary>
public record BookingOrderOverdueParamModel
{
    /// <summary>
    /// 机构Id
    /// </summary>
    public long OrgId { get; set; }
}

/// <summary>
/// 实际开台消费请求参数
/// </summary>
public record BookingOrderConsumptionParamModel
{
    /// <summary>
    /// 订座订单Id
    /// </summary>
    public long BookingOrderId { get; set; }

    /// <summary>
    /// 第三方流水类型
    /// </summary>
    public int ThirdTradeType { get; set; }

    /// <summary>
    /// 第三方流水号
    /// </summary>
    public string? ThirdTradeNo { get; set; }

    /// <summary>
    /// 消费单ID
    /// </summary>

    public long ConsumptionId { get; set; }

    /// <summary>
    /// 消费单号
    /// </summary>

    public string? ConsumptionNumber { get; set; }

    /// <summary>
    /// 消费金额
    /// </summary>
    public decimal ConsumptionAmount { get; set; }

    /// <summary>
    /// 消费人数
    /// </summary>
    public int ConsumerCount { get; set; }

    /// <summary>
    /// 消费桌台数
    /// </summary>
    public int ConsumptionTableCount { get; set; }

    /// <summary>
    /// 消费时间
    /// </summary>
    public DateTime ConsumptionTime { get; set; }
}

/// <summary>
/// 实际开台消费-计算提成请求参数
/// </summary>
public record BookingOrderStaffCommissionParamModel
{
    /// <summary>
    /// 订座订单Id
    /// </summary>
    public long BookingOrderId { get; set; }

    /// <summary>
    /// 消费单ID
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 消费单号
    /// </summary>
    public string? ConsumptionNumber { get; set; }

    #region 账单金额

    /// <summary>
    /// 消费金额
    /// </summary>
    public decimal ConsumptionAmount { get; set; }

    /// <summary>
    /// 消费已支付金额
    /// </summary>
    public decimal ConsumptionPaidAmount { get; set; }

    /// <summary>
    /// 消费应收金额
    /// </summary>
    public decimal ConsumptionReciveAmount { get; set; }

    /// <summary>
    /// 服务费金额
    /// </summary>
    public decimal ServiceAmount { get; set; }

    #endregion

    /// <summary>
    /// 账单的桌台详情
    /// </summary>
    public List<BookingTableItemViewModel> BookingTableConfig { get; set; }

    /// <summary>
    /// 账单的菜品详情
    /// </summary>
    public List<ConsumptionDishItem> DishItems { get; set; }

    /// <summary>
    /// 账单的支付详情
    /// </summary>
    public List<ConsumptionPaymentItem> PaymentItems { get; set; }

    /// <summary>
    /// 账单菜品详情
    /// </summary>
    public class ConsumptionDishItem
    {
        /// <summary>
        /// 菜品ID
        /// </summary>

        public long DishId { get; set; }

        /// <summary>
        /// 菜品类型ID
        /// </summary>

        public long DishTypeId { get; set; }

        /// <summary>
        /// 套餐ID；默认为0；非套餐明细，套餐ID传0；
        /// </summary>

        public long PackageId { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Quantity { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Amount => Price * Quantity;
    }

    /// <summary>
    /// 账单支付详情
    /// </summary>
    public class ConsumptionPaymentItem
    {
        /// <summary>
        /// 支付方式Id;1:现金,2:银行卡,3:支付宝,4:微信,10:冲账金额,11:内转,31:团购按桌折扣,32:团购按人折扣
        /// </summary>
        public long PaymentPatternId { get; set; }

        /// <summary>
        /// 付款方式名称
        /// </summary>
        public long PaymentPatternName { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PaymentAmount { get; set; }
    }
}
