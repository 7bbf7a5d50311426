using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
namespace DALLALIN.RMS.Models.ViewModels.Deposit
{
    /// <summary>
    /// Create request for a deposit order. The booking and consumption ids link the deposit to a
    /// reservation and/or an opened table order.
    /// </summary>
    public class DepositOrderCreateModel : BasePaymentParamModel
    {
        /// <summary>
        /// Deposit kind. It decides which of the booking or consumption references apply.
        /// </summary>
        public DepositType Type { get; set; }
        
        /// <summary>
        /// 客户姓名
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 客户手机号码
        /// </summary>
        public string CustomerPhone { get; set; }

        /// <summary>
        /// 收取金额(支付金额)
        /// </summary>
        public decimal ReceiveAmount { get; set; }

        /// <summary>
        /// 押金订单预订订单id
        /// </summary>
        public long BookingOrderId { get; set; }
        
        /// <summary>
        /// 预订订单号
        /// </summary>
        public string BookingOrderNumber { get; set; }
        
        /// <summary>
        /// 押金订单开台订单id
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 开台订单号
        /// </summary>
        public string ConsumptionNumber { get; set; }

        /// <summary>
        /// 桌台信息
        /// </summary>
        public string TableNames { get; set; }
    }
}
