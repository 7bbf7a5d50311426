/*
 * The starting data for a deposit screen: booking and consumption ids and numbers, the customer's
 * name and phone, the table names and the deposit type. Every property is a plain settable value.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

namespace DALLALIN.RMS.POS.Cores.Models
{
    public class DepositInitVModel
    {
        /// 预约单Id
        public long BookingOrderId { get; set; }

        /// 预约单编号
        public string BookingOrderNumber { get; set; }

        /// 预约单客人姓名
        public string CustomerName { get; set; }

        /// 预约单客人手机号
        public string CustomerPhone { get; set; }
        
        /// 消费单Id
        public long ConsumptionId { get; set; }

        /// 消费单编号
        public string ConsumptionSerial { get; set; }

        /// 桌位名称
        public string TableNames { get; set; }

        /// 定金类型
        public DepositType DepositType { get; set; }
    }
}
