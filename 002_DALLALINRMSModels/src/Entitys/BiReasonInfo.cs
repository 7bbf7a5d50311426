using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 对应表: bi_reason（原因/备注）
    /// </summary>
    [SugarTable("bi_reason")]
    public class BiReasonInfo : Model
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 网络节点ID
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 原因ID
        /// </summary>
        [SugarColumn(ColumnName = "reason_id")]
        public long ReasonId { get; set; }

        /// <summary>
        /// 原因类型
        /// </summary>
        [SugarColumn(ColumnName = "reason_type")]
        public int ReasonType { get; set; }

        /// <summary>
        /// 原因内容
        /// </summary>
        [SugarColumn(ColumnName = "reason_name")]
        public string ReasonName { get; set; }

        /// <summary>
        /// 原因编号
        /// </summary>
        [SugarColumn(ColumnName = "reason_serial")]
        public string ReasonSerial { get; set; }

        /// <summary>
        /// 助记码
        /// </summary>
        [SugarColumn(ColumnName = "mnemonic_code")]
        public string MnemonicCode { get; set; }

        /// <summary>
        /// 是否报损 1是 0否
        /// </summary>
        [SugarColumn(ColumnName = "is_spoilage")]
        public int IsSpoilage { get; set; }

        /// <summary>
        /// 是否启用 1是 0否
        /// </summary>
        [SugarColumn(ColumnName = "is_enable")]
        public int IsEnable { get; set; }

        /// <summary>
        /// 创建来源
        /// </summary>
        [SugarColumn(ColumnName = "created_source")]
        public int CreatedSource { get; set; }

        /// <summary>
        /// 排序码
        /// </summary>
        [SugarColumn(ColumnName = "sort_index")]
        public int SortIndex { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }

        /// <summary>
        /// 状态: 1正常 0删除
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
    }
}
