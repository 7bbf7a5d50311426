namespace DALLALIN.RMS.Models.ViewModels
{
    /// <summary>
    /// One operation-log entry tied to a consumption and an order. The serial numbers sit next to
    /// the ids so the log can be read without lookups.
    /// </summary>
    public class OrderOperationLogParam
    {
        /// <summary>
        /// 日志级别1:页面日志, 10:请求日志, 申请操作时间, 20:业务日志, 如返回成功才写入的日志
        /// </summary>
        public PosOperationLogLevel LogLevel { get; set; }
        /// <summary>
        /// 操作类别
        /// </summary>
        public LogOperationType OperationType { get; set; }

        /// <summary>
        /// 用餐记录ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// Kept with ConsumptionId so the log shows the human-readable number.
        /// </summary>
        public string ConsumptionSerialNumber { get; set; }

        /// <summary>
        /// 订单Id
        /// </summary>
        public long OrderId { get; set; }

        /// <summary>
        /// Kept with OrderId for the same reason.
        /// </summary>
        public string OrderSerialNumber { get; set; }

        /// <summary>
        /// 菜品唯一Id关联操作详情
        /// </summary>
        public long OrderItemId { get; set; }

        /// <summary>
        /// 组合菜编号分组
        /// </summary>
        public string GroupUniFlag { get; set; }
        /// <summary>
        /// 日志内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 操作时间,为空, 则使用日志记录时间
        /// </summary>
        public DateTime? OperationTime { get; set; }
    }
}
