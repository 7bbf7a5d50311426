/*
 * Maps a merchant's unit-of-measure record onto the bi_unit table through SqlSugar attributes, so
 * queries and inserts read and write these properties under the listed snake_case column names. Id
 * is the row's primary key and UnitId is a separate column, so a lookup by unit must filter on
 * unit_id rather than on the key. The class only stores values and has no behavior of its own.
 */
using DALLALIN.RMS.BusinessLogicCommon;
using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// None of the properties carries IsIgnore, so every one is persisted. A property added without
    /// a ColumnName is mapped by SqlSugar under its own name unless it is marked IsIgnore.
    /// SortIndex is a plain int ordering key with no range check here.
    /// </summary>
    [SugarTable("bi_unit")]
    public class BiUnitInfo : Model
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 商户
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }
        /// <summary>
        /// 单位ID
        /// </summary>
        [SugarColumn(ColumnName = "unit_id")]
        public long UnitId { get; set; }
        /// <summary>
        /// 单位编码
        /// </summary>
        [SugarColumn(ColumnName = "unit_serial")]
        public string UnitSerial { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        [SugarColumn(ColumnName = "unit_name")]
        public string UnitName { get; set; }

        /// <summary>
        /// 助记码
        /// </summary>
        [SugarColumn(ColumnName = "mnemonic_code")]
        public string MnemonicCode { get; set; }

        /// <summary>
        /// 排序索引
        /// </summary>
        [SugarColumn(ColumnName = "sort_index")]
        public int SortIndex { get; set; }

        /// <summary>
        /// 创建来源
        /// </summary>
        [SugarColumn(ColumnName = "created_source")]
        public int CreatedSource { get; set; }
        /// <summary>
        /// 创建商户ID
        /// </summary>
        [SugarColumn(ColumnName = "created_org")]
        public long CreatedOrg { get; set; }
        /// <summary>
        /// 创建人ID
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// 修改人ID
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// 状态代码
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
    }
}
