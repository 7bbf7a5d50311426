/*
 * Maps one row of the bi_dish_multi_map table through SqlSugar attributes. Each row links a main
 * dish id to one sub dish id and that sub dish's spec id within one organization, with a sort
 * index and the shared audit and status columns. The class has no computed or ignored members and
 * no logic of its own. Code that stores or reads these links goes through SqlSugar using the
 * column names given here.
 */
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// Id is the only primary key. Every property names its column explicitly, so a C# property can
    /// be renamed without changing the table mapping. The database column name is what must stay in
    /// step with the schema.
    /// </summary>
    [SugarTable("bi_dish_multi_map")]
    public class BiDishMultiMapInfo : Model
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
        /// 主菜Id
        /// </summary>
        [SugarColumn(ColumnName = "main_dish_id")]
        public long MainDishId { get; set; }

        /// <summary>
        /// 子菜Id
        /// </summary>
        [SugarColumn(ColumnName = "sub_dish_id")]
        public long SubDishId { get; set; }

        /// <summary>
        /// 子菜规格Id
        /// </summary>
        [SugarColumn(ColumnName = "sub_dish_spec_id")]
        public long SubDishSpecId { get; set; }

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
