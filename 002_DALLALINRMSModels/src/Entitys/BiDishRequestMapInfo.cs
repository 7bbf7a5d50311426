using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{

    /// <summary>
    /// 菜品做法映射
    /// </summary>
    [SugarTable("bi_dish_request_map")]
    public class BiDishRequestMapInfo : Model
    {
        /// <summary>
        /// Id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 组织机构Id
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 菜品Id
        /// </summary>
        [SugarColumn(ColumnName = "dish_id")]
        public long DishId { get; set; }

        /// <summary>
        /// 类别Id
        /// </summary>
        [SugarColumn(ColumnName = "request_type_id")]
        public long RequestTypeId { get; set; }

        /// <summary>
        /// 做法Id
        /// </summary>
        [SugarColumn(ColumnName = "request_id")]
        public long RequestId { get; set; }

        /// <summary>
        /// 是否默认（0-否 1-是）
        /// </summary>
        [SugarColumn(ColumnName = "is_default")]
        public int IsDefault { get; set; }

        /// <summary>
        /// 是否推荐项目（0-否 1-是）
        /// </summary>
        [SugarColumn(ColumnName = "is_recommend")]
        public int IsRecommend { get; set; }

        /// <summary>
        /// 排序(0-999)
        /// </summary>
        [SugarColumn(ColumnName = "sort_index")]
        public int SortIndex { get; set; }

        #region 附加信息

        /// <summary>
        /// 菜品做法项目
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public BiRequestInfo Request { get; set; }

        #endregion

        #region 审批信息
        /// <summary>
        /// 创建来源
        /// </summary>
        [SugarColumn(ColumnName = "created_source")]
        public int CreatedSource { get; set; }

        /// <summary>
		/// 创建组织机构Id
		/// </summary>
		[SugarColumn(ColumnName = "created_org")]
        public long CreatedOrg { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 状态，1: Normal, 0: InActive.
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }

        #endregion

    }






}
