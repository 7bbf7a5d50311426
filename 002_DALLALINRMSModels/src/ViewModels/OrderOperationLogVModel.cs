using System;

namespace DALLALIN.RMS.Models.ViewModels
{
    /// <summary>
    /// 操作日志（订单操作日志与系统操作日志合并查询的一行）
    /// </summary>
    public class OrderOperationLogVModel
    {
        /// <summary>
        /// 功能（LogFunctionType 名称）
        /// </summary>
        public string FunctionType { get; set; }

        /// <summary>
        /// 操作（LogOperationType 编码）
        /// </summary>
        public string OperationType { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime OperationTime { get; set; }

        /// <summary>
        /// 操作人ID
        /// </summary>
        public long OperatorId { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public string OperatorName { get; set; }

        /// <summary>
        /// 授权人
        /// </summary>
        public string AuthorizerName { get; set; }

        /// <summary>
        /// 操作内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        public string ConsumptionSerialNumber { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        public int TerminalType { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string TerminalName { get; set; }

        /// <summary>
        /// 设备IP
        /// </summary>
        public string TerminalIp { get; set; }
    }
}
