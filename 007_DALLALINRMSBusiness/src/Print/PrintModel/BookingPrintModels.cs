/*
 * Defines data-only print models for bookings: a single booking ticket with its pre-ordered items
 * and deposit payments, and a booking list made of BookingOrderItemPrintModel rows. Every
 * printable field is a preformatted string tagged with a [Description] label, so numbers, amounts
 * and dates must be formatted by whoever fills the model. Collections start as empty lists, so an
 * unfilled list gives no rows instead of null.
 */
using System.ComponentModel;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.BusinessLogicCommon.PrintModel.Booking
{
    /// <summary>
    /// 预订单打印模型
    /// </summary>
    public class BookingPrintModel : BasePrintModel
    {
        [Description("预订单号")]
        public string SerialNumber { get; set; }

        [Description("预订时间")]
        public string BookingTimeDesc { get; set; }

        [Description("人数")]
        public string DinerCount { get; set; }

        [Description("桌数")]
        public string BookingTableCount { get; set; }

        [Description("桌台")]
        public string BookingTableNames { get; set; }

        [Description("客户")]
        public string CustomerName { get; set; }

        [Description("电话")]
        public string CustomerPhone { get; set; }

        [Description("备注")]
        public string Remark { get; set; }

        [Description("整单备注")]
        public string OrderMemo { get; set; }

        /// <summary>
        /// The deposit is text here, so rounding and currency format are fixed before assignment.
        /// The payment rows in PayRecords are not summed into it.
        /// </summary>
        [Description("订金")]
        public string DepositAmount { get; set; }

        [Description("下单时间")]
        public string CreateOn { get; set; }

        /// <summary>
        /// The refund fields are plain strings like the rest. The model does not tie them to any
        /// booking state, so they print whatever was assigned.
        /// </summary>
        [Description("退订时间")]
        public string RefundTime { get; set; }

        [Description("退订原因")]
        public string RefundReason { get; set; }

        /// <summary>
        /// 预点菜品
        /// </summary>
        public List<OrderItemData> OrderItems { get; set; } = new List<OrderItemData>();

        /// <summary>
        /// 订金收款记录
        /// </summary>
        public List<PaymentRecord> PayRecords { get; set; } = new List<PaymentRecord>();
    }

    /// <summary>
    /// 预订列表打印模型
    /// </summary>
    public class BookingListPrintModel : BasePrintModel
    {
        /// <summary>
        /// BookingTime labels the whole list. BookingOrderCount is a separate string, so it matches
        /// OrderItems.Count only if the filler keeps the two in step.
        /// </summary>
        [Description("预订日期")]
        public string BookingTime { get; set; }

        [Description("预订数")]
        public string BookingOrderCount { get; set; }

        /// <summary>
        /// 预订单
        /// </summary>
        public List<BookingOrderItemPrintModel> OrderItems { get; set; } = new List<BookingOrderItemPrintModel>();
    }

    /// <summary>
    /// 预订列表中的一单
    /// </summary>
    public class BookingOrderItemPrintModel
    {
        /// <summary>
        /// BaseInfo is labelled as the customer, but it is free text, so whatever customer summary
        /// the filler composes is printed as is.
        /// </summary>
        [Description("客户")]
        public string BaseInfo { get; set; }

        [Description("状态")]
        public string BookingStatus { get; set; }

        [Description("类型")]
        public string BookingTypeDesc { get; set; }

        [Description("桌台")]
        public string BookingTableNames { get; set; }

        /// <summary>
        /// Backup tables are kept apart from BookingTableNames, so the two table lists print under
        /// separate labels.
        /// </summary>
        [Description("替补桌")]
        public string BackupTables { get; set; }

        [Description("餐标")]
        public string TableStandardAmountDesc { get; set; }

        [Description("订金")]
        public string DepositAmount { get; set; }

        [Description("备注")]
        public string Remark { get; set; }

        [Description("来源")]
        public string TerminalTypeDesc { get; set; }
    }
}
