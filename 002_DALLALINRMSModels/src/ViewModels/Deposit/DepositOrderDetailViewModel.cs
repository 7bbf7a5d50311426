using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

namespace DALLALIN.RMS.Models.ViewModels.Deposit
{
    /// <summary>
    /// Full deposit detail. It extends the list row with the payment, the linked orders and the
    /// record history. A transfer is held as a single record.
    /// </summary>
    public class DepositOrderDetailViewModel: DepositOrderListViewModel
    {
        /// <summary>
        /// 预订订单号
        /// </summary>
        public string BookingOrderNumber { get; set; }

        /// <summary>
        ///开台订单id
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 开台订单号
        /// </summary>
        public string ConsumptionNumber { get; set; }
        
        /// <summary>
        /// 收款人id
        /// </summary>
        public long CreatedBy { get; set; }
        
        /// <summary>
        /// 收款人
        /// </summary>
        public string CreatedByName { get; set; }
        
        /// <summary>
        /// 支付方式id
        /// </summary>
        public long PaymentPatternId { get; set; }
        
        /// <summary>
        /// 支付时间
        /// </summary>
        public DateTime PaymentTime { get; set; }

        /// <summary>
        /// 消费记录
        /// </summary>
        public List<DepositOrderRecordItem> ConsumptionRecordItems { get; set; }
        
        /// <summary>
        /// 退款记录
        /// </summary>
        public List<DepositOrderRecordItem>  RefundRecordItems { get; set; }
        
        /// <summary>
        /// 转结附加费记录
        /// </summary>
        public DepositOrderRecordItem TransferRecord { get; set; }
        
        /// <summary>
        /// 押金订单操作日志
        /// </summary>
        public List<DepositOrderLogItem> OperateLogs { get; set; }
    }
}
