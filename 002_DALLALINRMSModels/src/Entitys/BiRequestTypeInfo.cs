using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 菜品做法/加料类别
    /// </summary>
    [SugarTable("bi_request_type")]
    public class BiRequestTypeInfo : Model
    {
        /// <summary>
        /// 做法类别Id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "request_type_id")]
        public long RequestTypeId { get; set; }

        /// <summary>
        /// 组织机构Id
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 做法类别名称
        /// </summary>
        [SugarColumn(ColumnName = "request_type_name")]
        public string RequestTypeName { get; set; }

        /// <summary>
        /// 项目类型（0做法，其他为加料）
        /// </summary>
        [SugarColumn(ColumnName = "request_type")]
        public int RequestType { get; set; }
    }
}
