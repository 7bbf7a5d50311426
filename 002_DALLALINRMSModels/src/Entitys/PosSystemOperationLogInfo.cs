using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 表名：pos_system_operation_log
    /// 当前表注释：系统操作日志
    /// </summary>
    [SugarTable("pos_system_operation_log")]
    public class PosSystemOperationLogInfo : Model
    {
        /// <summary>
        /// 主键id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 门店数据行id
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }
        /// <summary>
        /// 模块类型\nchange_dishes-换菜,discount-折扣操作,waive-抹零操作,escape-账单逃单,revocation-账单撤销,reopenLedger-重开账单,mergeLedger-合并账单,cancel-退菜,refund-整单退款,materialConversion-物料换算,reduce-扣减,reverseAction-账单反结账
        /// </summary>
        [SugarColumn(ColumnName = "module_type")]
        public string ModuleType { get; set; }
        /// <summary>
        /// 操作类型：数量,金额,备注,打印配置,折扣,抹零,取消折扣,扣减
        /// </summary>
        [SugarColumn(ColumnName = "operation_type")]
        public string OperationType { get; set; }
        /// <summary>
        /// 操作类型描述
        /// </summary>
        [SugarColumn(ColumnName = "operation_type_name")]
        public string OperationTypeName { get; set; }
        /// <summary>
        /// 操作时间 yyyymmddhhmmss
        /// </summary>
        [SugarColumn(ColumnName = "operation_time")]
        public DateTime OperationTime { get; set; }
        /// <summary>
        /// 操作人ID
        /// </summary>
        [SugarColumn(ColumnName = "operator_id")]
        public long OperatorId { get; set; }
        /// <summary>
        /// 操作人名字
        /// </summary>
        [SugarColumn(ColumnName = "operator_name")]
        public string OperatorName { get; set; }
        /// <summary>
        /// 授权人ID
        /// </summary>
        [SugarColumn(ColumnName = "authorizer_id")]
        public long AuthorizerId { get; set; }
        /// <summary>
        /// 授权人姓名
        /// </summary>
        [SugarColumn(ColumnName = "authorizer_name")]
        public string AuthorizerName { get; set; }
        /// <summary>
        /// 营业日
        /// </summary>
        [SugarColumn(ColumnName = "business_date")]
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 整单转台 1:转台;
        /// </summary>
        [SugarColumn(ColumnName = "content")]
        public string Content { get; set; }
        /// <summary>
        /// 操作的唯一key/流程号(B50R/1/00001586992437430101/W/0101/35/001094)
        /// </summary>
        [SugarColumn(ColumnName = "group_uni_flag")]
        public string GroupUniFlag { get; set; }
        /// <summary>
        /// 订单明细行id
        /// </summary>
        [SugarColumn(ColumnName = "order_item_id")]
        public long OrderItemId { get; set; }
        /// <summary>
        /// 订单流水号
        /// </summary>
        [SugarColumn(ColumnName = "order_serial_number")]
        public string OrderSerialNumber { get; set; }
        /// <summary>
        /// 订单ID
        /// </summary>
        [SugarColumn(ColumnName = "order_id")]
        public long OrderId { get; set; }
        /// <summary>
        /// 消费单流水号
        /// </summary>
        [SugarColumn(ColumnName = "consumption_serial_number")]
        public string ConsumptionSerialNumber { get; set; }
        /// <summary>
        /// 账单ID
        /// </summary>
        [SugarColumn(ColumnName = "consumption_id")]
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 终端编号
        /// </summary>
        [SugarColumn(ColumnName = "terminal_id")]
        public long TerminalId { get; set; }
        /// <summary>
        /// 终端名称
        /// </summary>
        [SugarColumn(ColumnName = "terminal_name")]
        public string TerminalName { get; set; }
        /// <summary>
        /// 终端类型 1: iOS平板 2: Android平板 3: Windows平板
        /// </summary>
        [SugarColumn(ColumnName = "terminal_type")]
        public int TerminalType { get; set; }
        /// <summary>
        /// 终端类型描述
        /// </summary>
        [SugarColumn(ColumnName = "terminal_type_name")]
        public string TerminalTypeName { get; set; }
        /// <summary>
        /// 终端设备MAC
        /// </summary>
        [SugarColumn(ColumnName = "terminal_mac")]
        public string TerminalMac { get; set; }
        /// <summary>
        /// 终端设备IP
        /// </summary>
        [SugarColumn(ColumnName = "terminal_ip")]
        public string TerminalIp { get; set; }
        /// <summary>
        /// 扩展字段
        /// </summary>
        [SugarColumn(ColumnName = "extra_json")]
        public string ExtraJson { get; set; }
        /// <summary>
        /// 逻辑删除状态 0正常 1删除
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
        /// <summary>
        /// 首次同步时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }
    }
}
