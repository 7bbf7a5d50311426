namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.ThirdPlatform;

/// <summary>
/// 三方外卖订单详情（订单、配送、支付、费用、优惠、取消与退款信息）
/// </summary>
public class ThirdTakeoutOrderInfoModel
{
    /// <summary>
    /// 订单信息
    /// </summary>
    public OrderInfo Order { get; set; }

    /// <summary>
    /// 配送信息
    /// </summary>
    public DeliveryInfoModel DeliveryInfo { get; set; }

    /// <summary>
    /// 支付信息
    /// </summary>
    public PaymentInfo Payment { get; set; }

    /// <summary>
    /// 订单费用
    /// </summary>
    public List<OrderFee> OrderFees { get; set; } = new List<OrderFee>();

    /// <summary>
    /// 订单优惠
    /// </summary>
    public List<OrderPromo> OrderPromos { get; set; } = new List<OrderPromo>();

    /// <summary>
    /// 取消信息
    /// </summary>
    public OperateInfo CancelInfo { get; set; }

    /// <summary>
    /// 退款信息
    /// </summary>
    public OperateInfo RefundInfo { get; set; }

    /// <summary>
    /// 订单信息
    /// </summary>
    public class OrderInfo
    {
        /// <summary>
        /// 整单备注
        /// </summary>
        public string OrderRemark { get; set; }

        /// <summary>
        /// 收货人
        /// </summary>
        public string ReceiverName { get; set; }

        /// <summary>
        /// 收货地址
        /// </summary>
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// 收货人电话
        /// </summary>
        public string ReceiverPhone { get; set; }

        /// <summary>
        /// 订单金额
        /// </summary>
        public decimal TotalOriginAmount { get; set; }

        /// <summary>
        /// 菜品原价
        /// </summary>
        public decimal DishAmount { get; set; }

        /// <summary>
        /// 应收金额
        /// </summary>
        public decimal TotalActualAmount { get; set; }
    }

    /// <summary>
    /// 配送信息
    /// </summary>
    public class DeliveryInfoModel
    {
        /// <summary>
        /// 骑手姓名
        /// </summary>
        public string RiderName { get; set; }
    }

    /// <summary>
    /// 取消或退款信息
    /// </summary>
    public class OperateInfo
    {
        /// <summary>
        /// 原因
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime OperateTime { get; set; }
    }

    /// <summary>
    /// 订单费用
    /// </summary>
    public class OrderFee
    {
        /// <summary>
        /// 费用名称
        /// </summary>
        public string FeeName { get; set; }

        /// <summary>
        /// 费用金额
        /// </summary>
        public decimal FeeAmount { get; set; }
    }

    /// <summary>
    /// 订单优惠
    /// </summary>
    public class OrderPromo
    {
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PromoAmount { get; set; }
    }

    /// <summary>
    /// 支付信息
    /// </summary>
    public class PaymentInfo
    {
        /// <summary>
        /// 支付成功时间
        /// </summary>
        public DateTime SuccessTime { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        public decimal PaidAmount { get; set; }
    }
}
