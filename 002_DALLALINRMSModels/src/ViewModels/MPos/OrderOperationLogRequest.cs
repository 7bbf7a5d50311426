namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// 查询订单操作日志请求
    /// </summary>
    public class OrderOperationLogRequest
    {
        /// <summary>
        /// 订单消费Id
        /// </summary>
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 订单Id
        /// </summary>
        public long OrderId { get; set; }
        /// <summary>
        /// 是否查询发票日志mode
        /// <para>true：查询OperateType=20,21的日志</para>
        /// </summary>
        public bool IsQueryInvoiceLogMode { get; set; }
    }
}
