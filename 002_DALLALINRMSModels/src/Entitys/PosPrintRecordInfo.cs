using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 表名：pos_print_record
    /// 当前表注释：打印记录表
    /// </summary>
    [SugarTable("pos_print_record")]
    public class PosPrintRecordInfo : Model
    {
        /// <summary>
        /// 打印记录主键id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "print_record_id")]
        public long PrintRecordId { get; set; }
        /// <summary>
        /// 打印点单记录id
        /// </summary>
        [SugarColumn(ColumnName = "print_order_record_id")]
        public long PrintOrderRecordId { get; set; }
        /// <summary>
        /// 打印状态
        /// </summary>
        [SugarColumn(ColumnName = "print_status")]
        public int PrintStatus { get; set; }
        /// <summary>
        /// 打印错误信息
        /// </summary>
        [SugarColumn(ColumnName = "print_error_msg")]
        public string PrintErrorMsg { get; set; }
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
        /// 使用的打印机id
        /// </summary>
        [SugarColumn(ColumnName = "use_printer_id")]
        public long UsePrinterId { get; set; }
        /// <summary>
        /// 使用打印机名称
        /// </summary>
        [SugarColumn(ColumnName = "use_printer_name")]
        public string UsePrinterName { get; set; }
        /// <summary>
        /// 打印机使用来源
        /// </summary>
        [SugarColumn(ColumnName = "use_printer_source")]
        public int UsePrinterSource { get; set; }
        /// <summary>
        /// 打印的开始时间
        /// </summary>
        [SugarColumn(ColumnName = "print_begin_time")]
        public DateTime PrintBeginTime { get; set; }
        /// <summary>
        /// 打印返回结果的最后时间
        /// </summary>
        [SugarColumn(ColumnName = "print_end_time")]
        public DateTime PrintEndTime { get; set; }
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
