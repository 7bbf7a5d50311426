using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{

    /// <summary>
    /// 菜品做法类型映射
    /// </summary>
    [SugarTable("bi_dish_request_type_map")]
    public class BiDishRequestTypeMapInfo : Model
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
        /// 可选数量类型(1-自定义 2-不限 3-必选)
        /// </summary>
        [SugarColumn(ColumnName = "choice_num_type")]
        public int ChoiceNumType { get; set; }

        /// <summary>
        /// 最小选择数量
        /// </summary>
        [SugarColumn(ColumnName = "min_choice_num")]
        public int MinChoiceNum { get; set; }

        /// <summary>
        /// 最大选择数量
        /// </summary>
        [SugarColumn(ColumnName = "max_choice_num")]
        public int MaxChoiceNum { get; set; }

        /// <summary>
        /// 排序(0-999)
        /// </summary>
        [SugarColumn(ColumnName = "sort_index")]
        public int SortIndex { get; set; }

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

        /// <summary>
        /// 菜品做法类型信息
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public BiRequestTypeInfo RequestType { get; set; }

    }






}
