using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{

    /// <summary>
    /// 表名：pos_system_business_state
    /// 当前表注释：系统数据状态值
    /// </summary>
    [SugarTable("pos_system_business_state")]
    public class PosSystemBusinessStateInfo : Model
    {
        /// <summary>
        /// 系统数据状态 key
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "state_key")]
        public string StateKey { get; set; }
        /// <summary>
        /// 系统数据状态 json
        /// </summary>
        [SugarColumn(ColumnName = "state_value")]
        public string StateValue { get; set; }
    }
}
