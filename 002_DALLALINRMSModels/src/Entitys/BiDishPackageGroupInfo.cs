using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{

    /// <summary>
    /// 菜品套餐组表
    /// </summary>
    [SugarTable("bi_dish_package_group")]
    public class BiDishPackageGroupInfo : Model
    {
        /// <summary>
        /// Id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 菜品套餐分组Id
        /// </summary>
        [SugarColumn(ColumnName = "dish_package_group_id")]
        public long DishPackageGroupId { get; set; }

        /// <summary>
        /// 组织机构Id
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 关联套餐主菜Id
        /// </summary>
        [SugarColumn(ColumnName = "main_dish_id")]
        public long MainDishId { get; set; }

        /// <summary>
        /// 菜品套餐分组名称
        /// </summary>
        [SugarColumn(ColumnName = "group_name")]
        public string GroupName { get; set; }

        /// <summary>
        /// 菜品套餐分组分组类型(1.必选组 2.可选组)
        /// </summary>
        [SugarColumn(ColumnName = "group_type")]
        public int GroupType { get; set; }

        /// <summary>
        /// 分组最少选择菜品数量
        /// </summary>
        [SugarColumn(ColumnName = "dish_min_sell_count")]
        public int DishMinSellCount { get; set; }

        /// <summary>
        /// 分组最大选择菜品数量
        /// </summary>
        [SugarColumn(ColumnName = "dish_max_sell_count")]
        public int DishMaxSellCount { get; set; }

        /// <summary>
        /// 选择的菜品是否可以多选
        /// </summary>
        [SugarColumn(ColumnName = "is_allow_multiple_dish")]
        public int IsAllowMultipleDish { get; set; }

        /// <summary>
        /// 是否可以替换菜品
        /// </summary>
        [SugarColumn(ColumnName = "is_enable_replace_dish")]
        public int IsEnableReplaceDish { get; set; }

        /// <summary>
        /// 排序(0-999)
        /// </summary>
        [SugarColumn(ColumnName = "sort_index")]
        public int SortIndex { get; set; }

        #region 审批信息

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
