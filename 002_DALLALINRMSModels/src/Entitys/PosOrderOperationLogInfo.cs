using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 餐饮操作记录流水表(通用日志)
    /// </summary>
    [SugarTable("pos_order_operation_log")]
    public class PosOrderOperationLogInfo : Model
    {
        /// <summary>
        /// 日志ID 
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 组织ID（门店ID）
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }
        /// <summary>
        /// 模块类型
        /// </summary>
        [SugarColumn(ColumnName = "module_type")]
        public string ModuleType { get; set; }
        /// <summary>
        /// 操作类型
        /// </summary>
        [SugarColumn(ColumnName = "operation_type")]
        public string OperationType { get; set; }
        /// <summary>
        /// 操作类型名称(权限验证名称)
        /// </summary>
        [SugarColumn(ColumnName = "operation_type_name")]
        public string OperationTypeName { get; set; }
        /// <summary>
        /// 操作时间 
        /// </summary>
        [SugarColumn(ColumnName = "operation_time")]
        public DateTime OperationTime { get; set; }
        /// <summary>
        /// 操作人ID
        /// </summary>
        [SugarColumn(ColumnName = "operator_id")]
        public long OperatorId { get; set; }
        /// <summary>
        /// 操作人姓名
        /// </summary>
        [SugarColumn(ColumnName = "operator_name")]
        public string OperatorName { get; set; }
        /// <summary>
        /// 授权人ID
        /// </summary>
        [SugarColumn(ColumnName = "authorizer_id")]
        public long AuthorizerId { get; set; }
        /// <summary>
        /// 授权人名称
        /// </summary>
        [SugarColumn(ColumnName = "authorizer_name")]
        public string AuthorizerName { get; set; }
        /// <summary>
        /// 营业日
        /// </summary>
        [SugarColumn(ColumnName = "business_date")]
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 日志内容
        /// </summary>
        [SugarColumn(ColumnName = "content")]
        public string Content { get; set; }
        /// <summary>
        /// 日志类型, 1: 普通, 2: 重要, 3: 危险
        /// </summary>
        [SugarColumn(ColumnName = "log_level")]
        public int LogLevel { get; set; }
        /// <summary>
        /// 消费ID
        /// </summary>
        [SugarColumn(ColumnName = "consumption_id")]
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 消费流水号
        /// </summary>
        [SugarColumn(ColumnName = "consumption_serial_number")]
        public string ConsumptionSerialNumber { get; set; }
        /// <summary>
        /// 订单ID
        /// </summary>
        [SugarColumn(ColumnName = "order_id")]
        public long OrderId { get; set; }
        /// <summary>
        /// 订单流水号
        /// </summary>
        [SugarColumn(ColumnName = "order_serial_number")]
        public string OrderSerialNumber { get; set; }
        /// <summary>
        /// 订单明细ID
        /// </summary>
        [SugarColumn(ColumnName = "order_item_id")]
        public long OrderItemId { get; set; }
        /// <summary>
        /// 子单节点组合分组uniFlag
        /// </summary>
        [SugarColumn(ColumnName = "group_uni_flag")]
        public string GroupUniFlag { get; set; }
        /// <summary>
        /// 终端机ID
        /// </summary>
        [SugarColumn(ColumnName = "terminal_id")]
        public long TerminalId { get; set; }
        /// <summary>
        /// 终端机名称
        /// </summary>
        [SugarColumn(ColumnName = "terminal_name")]
        public string TerminalName { get; set; }
        /// <summary>
        /// 终端机类型：0-pc 1-pi 2-模拟PI 
        /// </summary>
        [SugarColumn(ColumnName = "terminal_type")]
        public int TerminalType { get; set; }
        /// <summary>
        /// 终端机类型名称：0-pc 1-pi 2-模拟PI 
        /// </summary>
        [SugarColumn(ColumnName = "terminal_type_name")]
        public string TerminalTypeName { get; set; }
        /// <summary>
        /// 终端机MAC
        /// </summary>
        [SugarColumn(ColumnName = "terminal_mac")]
        public string TerminalMac { get; set; }
        /// <summary>
        /// 终端机IP
        /// </summary>
        [SugarColumn(ColumnName = "terminal_ip")]
        public string TerminalIp { get; set; }
        /// <summary>
        /// 额外参数
        /// </summary>
        [SugarColumn(ColumnName = "extra_json")]
        public string ExtraJson { get; set; }
        /// <summary>
        /// 状态标识符, 0: 失效, 1: 有效
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
        /// <summary>
        /// 创建时间 
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// No defaults are set. String fields such as Content, ExtraJson and the terminal fields
        /// are null, LogLevel and StatusCode are 0, and OperationTime, BusinessDate and CreatedOn
        /// are DateTime.MinValue until assigned. StatusCode 0 is the "invalid" value in this
        /// table's own encoding, so callers must set 1 for an active record.
        /// </summary>
        public PosOrderOperationLogInfo()
        {

        }
    }
}
