using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Models.ViewModels.Deposit
{
    /// <summary>
    /// Deposit order as returned to callers. RemainAmount is the part of TotalAmount not yet used
    /// or refunded.
    /// </summary>
    public class DepositOrderResponseModel : BasePaymentResponseModel
    {
        /// <summary>
        /// 开台单id
        /// </summary>
        public long ConsumptionId { get; set; }
        
        /// <summary>
        /// 开台单号
        /// </summary>
        public string ConsumptionNumber { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string PaymentName { get; set; }

        /// <summary>
        /// 订单金额
        /// </summary>
        public decimal TotalAmount { get; set; }
        
        /// <summary>
        /// 剩余金额
        /// </summary>
        public decimal RemainAmount { get; set; }
        
        /// <summary>
        /// 客户姓名
        /// </summary>
        public string CustomerName { get; set; }
        
        /// <summary>
        /// 客户手机号
        /// </summary>
        public string CustomerPhone { get; set; }

        /// <summary>
        /// 押金订单创建时间
        /// </summary>
        public DateTime DepositCreateTime { get; set; }

        /// <summary>
        /// 押金类型
        /// </summary>
        public DepositType DepositType { get; set; }

        /// <summary>
        /// 押金订单状态
        /// </summary>
        public DepositOrderStatus Status { get; set; }
        
        /// <summary>
        /// Binding flag, using the same convention as DepositBindConsumptionParamModel.
        /// </summary>
        public int IsBindConsumption { get; set; }
    }
}
