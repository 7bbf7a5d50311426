/*
 * Maps one row of the pos_print_order_record table for SqlSugar, with PrintOrderRecordId as the
 * primary key. Both PosPrintOrderDishRecordInfo and PosPrintRecordInfo carry a
 * print_order_record_id column holding this key. That makes each row here the parent of its dish
 * lines and of its individual print records, which keep their own status, printer and begin and
 * end times. The row itself stores the order link, the target printer or kitchen display, and the
 * printable payload. That payload is split across PrintContent, PrintTicketStyle, PrintModelData
 * and DishJson, all kept as plain strings whose format is set by whatever code writes them. The
 * status, repair and operation-source columns are bare ints with no enum or check here.
 */
using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// PrinterId and TicketOutId are separate long columns, so a row can name a printer, a kitchen
    /// display, both or neither; an unset one reads as 0. The repair flags IsOrderRepair,
    /// IsManualRepair and IsErrorRepair are only stored values. Keeping a manually repaired record
    /// from being repaired again falls to the code that writes them. Non-nullable DateTime
    /// properties left unassigned hold DateTime.MinValue, and that is the value written on insert.
    /// Because the key has no identity flag, callers assign PrintOrderRecordId before inserting,
    /// and dish and print records copy it.
    /// </summary>
    [SugarTable("pos_print_order_record")]
    public class PosPrintOrderRecordInfo : Model
    {
        /// <summary>
        /// 打印点单记录主键id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "print_order_record_id")]
        public long PrintOrderRecordId { get; set; }

        /// <summary>
        /// 订单信息表ID
        /// </summary>
        [SugarColumn(ColumnName = "order_id")]
        public long OrderId { get; set; }

        /// <summary>
        /// 流水号
        /// </summary>
        [SugarColumn(ColumnName = "serial_number")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// 打印节点
        /// </summary>
        [SugarColumn(ColumnName = "title")]
        public string Title { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        [SugarColumn(ColumnName = "order_type")]
        public int OrderType { get; set; }

        /// <summary>
        /// 打印机id
        /// </summary>
        [SugarColumn(ColumnName = "printer_id")]
        public long PrinterId { get; set; }

        /// <summary>
        /// 打印机名称
        /// </summary>
        [SugarColumn(ColumnName = "printer_name")]
        public string PrinterName { get; set; }

        /// <summary>
        /// 厨显机ID
        /// </summary>
        [SugarColumn(ColumnName = "ticket_out_id")]
        public long TicketOutId { get; set; }

        /// <summary>
        /// 厨显机名称
        /// </summary>
        [SugarColumn(ColumnName = "ticket_out_name")]
        public string TicketOutName { get; set; }

        /// <summary>
        /// 打印数据源字符串(打印接来手写json)
        /// </summary>
        [SugarColumn(ColumnName = "print_content")]
        public string PrintContent { get; set; }

        /// <summary>
        /// 打印样式
        /// </summary>
        [SugarColumn(ColumnName = "print_ticket_style")]
        public string PrintTicketStyle { get; set; }

        /// <summary>
        /// 打印模型数据(打印2.0异步打印返回的整张小票数据模型)
        /// </summary>
        [SugarColumn(ColumnName = "print_model_data")]
        public string PrintModelData { get; set; }

        /// <summary>
        /// 菜品数据
        /// </summary>
        [SugarColumn(ColumnName = "dish_json")]
        public string DishJson { get; set; }

        /// <summary>
        /// 打印状态；触发打印会存入系统所有会存入观念下的点单打印数据，判断各自是否需要打印，不需要打印的状态为不需要打印
        /// </summary>
        [SugarColumn(ColumnName = "print_status")]
        public int PrintStatus { get; set; }

        /// <summary>
        /// 打印错误信息,打印失败可以腰栓打印失败原因
        /// </summary>
        [SugarColumn(ColumnName = "print_error_msg")]
        public string PrintErrorMsg { get; set; }

        /// <summary>
        /// 厨显单据组装出错的订单修复
        /// </summary>
        [SugarColumn(ColumnName = "is_order_repair")]
        public int IsOrderRepair { get; set; }

        /// <summary>
        /// 是否手动修复, 需要修复的手动修复后不允许再修复
        /// </summary>
        [SugarColumn(ColumnName = "is_manual_repair")]
        public int IsManualRepair { get; set; }

        /// <summary>
        /// REDIS 自动修复的需要长期存储次数
        /// </summary>
        [SugarColumn(ColumnName = "is_error_repair")]
        public int IsErrorRepair { get; set; }

        /// <summary>
        /// 打印小票类型(打印并记录流是记录打印来源)
        /// </summary>
        [SugarColumn(ColumnName = "print_ticket_type")]
        public int PrintTicketType { get; set; }

        /// <summary>
        /// 操作人的员工记录主键
        /// </summary>
        [SugarColumn(ColumnName = "operation_by")]
        public long OperationBy { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        [SugarColumn(ColumnName = "operation_on")]
        public DateTime OperationOn { get; set; }

        /// <summary>
        /// 记录操作来源;系统发起的操作及无人为直接介入操作，否则都为用户发起的操作。操作来源如下： 1: 服务端 2: 用户
        /// </summary>
        [SugarColumn(ColumnName = "operation_source")]
        public int OperationSource { get; set; }

        /// <summary>
        /// 数据所属组织ID
        /// </summary>
        [SugarColumn(ColumnName = "created_org")]
        public long CreatedOrg { get; set; }

        /// <summary>
        /// 创建人的员工记录主键
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 记录创建的时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改人的员工记录主键
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }

        /// <summary>
        /// 记录最后修改的时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 逻辑删除的标志，0: 未删除 1: 已删除；相同业务记录的删除状态应该保持一致。
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }

    }
}
