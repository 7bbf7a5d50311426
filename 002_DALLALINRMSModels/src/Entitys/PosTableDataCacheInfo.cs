using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{

    /// <summary>
    /// 表名：pos_table_data_cache
    /// 当前表注释：数据表缓存key
    /// </summary>
    [SugarTable("pos_table_data_cache")]
    public class PosTableDataCacheInfo : Model
    {
        /// <summary>
        /// 指定的表名
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "table_name")]
        public string TableName { get; set; }
        /// <summary>
        /// 缓存key
        /// </summary>
        [SugarColumn(ColumnName = "cache_key")]
        public string CacheKey { get; set; }
    }
}
