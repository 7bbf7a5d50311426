using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 餐厅终端机
    /// </summary>
    [SugarTable("bi_terminal")]
    public class BiTerminalInfo : Model
    {
        /// <summary>
        /// 终端机Id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "terminal_id")]
        public long TerminalId { get; set; }

        /// <summary>
        /// 组织机构Id
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 终端机名
        /// </summary>
        [SugarColumn(ColumnName = "terminal_name")]
        public string TerminalName { get; set; }

        /// <summary>
        /// 终端机唯一编号
        /// </summary>
        [SugarColumn(ColumnName = "unique_code")]
        public string UniqueCode { get; set; }

        /// <summary>
        /// 终端类型（TerminalType）
        /// </summary>
        [SugarColumn(ColumnName = "terminal_type")]
        public int TerminalType { get; set; }
    }
}
