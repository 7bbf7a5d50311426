/*
 * Maps one row of bi_dish_package: a sub dish placed in a package group of a package main dish.
 * The row carries the fixed portion count, the maximum choice count, the sub dish spec, the add
 * price, an alias, an amount apportionment rate, flags, and extra config JSON. All of these are
 * plain SqlSugar columns. CookingIds is the only added member and is ignored by SqlSugar. It turns
 * the SubDishRequestList JSON text into a list of long ids the first time it is read, using
 * Newtonsoft.Json, and caches the result in a private field for later reads on the same instance.
 */
using Newtonsoft.Json;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{

    /// <summary>
    /// 菜品套餐结构表
    /// </summary>
    [SugarTable("bi_dish_package")]
    public class BiDishPackageInfo : Model
    {
        /// <summary>
        /// Id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 菜品套餐Id
        /// </summary>
        [SugarColumn(ColumnName = "dish_package_id")]
        public long DishPackageId { get; set; }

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
        /// 关联套餐分组Id
        /// </summary>
        [SugarColumn(ColumnName = "package_group_id")]
        public long PackageGroupId { get; set; }

        /// <summary>
        /// 关联子菜Id
        /// </summary>
        [SugarColumn(ColumnName = "sub_dish_id")]
        public long SubDishId { get; set; }

        /// <summary>
        /// 定额份数（不可编辑）
        /// </summary>
        [SugarColumn(ColumnName = "sub_dish_fix_num")]
        public decimal SubDishFixNum { get; set; }

        /// <summary>
        /// 最大选择份数（可编辑）
        /// </summary>
        [SugarColumn(ColumnName = "sub_dish_max_choice_num")]
        public decimal SubDishMaxChoiceNum { get; set; }

        /// <summary>
        /// 关联子菜对应规格Id
        /// </summary>
        [SugarColumn(ColumnName = "sub_dish_spec_id")]
        public long SubDishSpecId { get; set; }

        /// <summary>
        /// 子菜加价金额
        /// </summary>
        [SugarColumn(ColumnName = "sub_dish_add_price")]
        public decimal SubDishAddPrice { get; set; }

        /// <summary>
        /// 子菜做法(json数组格式{[1001,1002]})
        /// </summary>
        [SugarColumn(ColumnName = "sub_dish_request_list")]
        public string SubDishRequestList { get; set; }

        /// <summary>
        /// 套餐设置时的子菜别名
        /// </summary>
        [SugarColumn(ColumnName = "sub_dish_alias")]
        public string SubDishAlias { get; set; }

        /// <summary>
        /// 子菜金额分摊比例
        /// </summary>
        [SugarColumn(ColumnName = "sub_dish_amount_apportionment_rate")]
        public decimal SubDishAmountApportionmentRate { get; set; }

        /// <summary>
        /// 是否必须主菜
        /// </summary>
        [SugarColumn(ColumnName = "is_must")]
        public int IsMust { get; set; }

        /// <summary>
        /// 是否默认子菜
        /// </summary>
        [SugarColumn(ColumnName = "is_default")]
        public int IsDefault { get; set; }

        /// <summary>
        /// 子菜是否允许替换(可扩展子菜替换价格菜单Id)
        /// </summary>
        [SugarColumn(ColumnName = "is_replace")]
        public int IsReplace { get; set; }

        /// <summary>
        /// 扩展信息Json格式序列化（允许差价替换配置）
        /// </summary>
        [SugarColumn(ColumnName = "extra_config_json")]
        public string ExtraConfigJson { get; set; }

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

        #region 扩展信息

        /// <summary>
        /// Cache for CookingIds; null means the text has not been parsed yet. Once filled, it is
        /// not refreshed when SubDishRequestList is later assigned, so the list keeps the values
        /// from the first read.
        /// </summary>
        private List<long> _dishRequestList;
        /// <summary>
        /// 子菜做法
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<long> CookingIds
        {
            // The list returned here is the cached instance. Callers who add to or remove from it
            // change what later reads return. They do not change SubDishRequestList, which is the
            // value SqlSugar persists.
            get
            {
                // Null, empty or whitespace text gives an empty list rather than null. Otherwise
                // the text is read as a JSON array of numbers: for example "[1001,1002]" yields a
                // list holding 1001 and 1002. Text that is not valid JSON makes Newtonsoft throw
                // from this getter. The JSON literal null deserializes to null, leaving the cache
                // empty, so it is parsed again on each read.
                if (_dishRequestList == null) { _dishRequestList = string.IsNullOrWhiteSpace(this.SubDishRequestList) ? new List<long>() : JsonConvert.DeserializeObject<List<long>>(this.SubDishRequestList); }

                // After the first successful parse, this returns the same list object on each
                // call.
                return _dishRequestList;
            }
        }

        #endregion


    }






}
