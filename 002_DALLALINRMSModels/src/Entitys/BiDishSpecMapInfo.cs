using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{

    /// <summary>
    /// 菜品规格映射
    /// </summary>
    [SugarTable("bi_dish_spec_map")]
    public class BiDishSpecMapInfo : Model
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
        /// 系统菜品规格Id
        /// </summary>
        [SugarColumn(ColumnName = "spec_id")]
        public long SpecId { get; set; }


        /// <summary>
        /// 菜品Id
        /// </summary>
        [SugarColumn(ColumnName = "dish_id")]
        public long DishId { get; set; }


        /// <summary>
        /// 菜品规格Id(用于区分单品和套餐相同名称规格之间的唯一性)
        /// </summary>
        [SugarColumn(ColumnName = "dish_spec_id")]
        public long DishSpecId { get; set; }

        /// <summary>
        /// 是否默认规格(0-不是 1-是)
        /// </summary>
        [SugarColumn(ColumnName = "is_default")]
        public int IsDefault { get; set; }
        /// <summary>
        /// 售价
        /// </summary>
        [SugarColumn(ColumnName = "dish_price")]
        public decimal DishPrice { get; set; }
        /// <summary>
        /// 估清下限
        /// </summary>
        [SugarColumn(ColumnName = "estimated_costs")]
        public decimal EstimatedCosts { get; set; }
        /// <summary>
        /// 包装菜Id
        /// </summary>
        [SugarColumn(ColumnName = "packing_box_dish_id")]
        public long PackingBoxDishId { get; set; }

        /// <summary>
        /// 包装菜数量
        /// </summary>
        [SugarColumn(ColumnName = "packing_box_dish_num")]
        public decimal PackingBoxDishNum { get; set; }



        /// <summary>
        /// 价格M1
        /// </summary>
        [SugarColumn(ColumnName = "dish_price1")]
        public decimal DishPrice1 { get; set; }

        /// <summary>
        /// 价格M2
        /// </summary>
        [SugarColumn(ColumnName = "dish_price2")]
        public decimal DishPrice2 { get; set; }

        /// <summary>
        /// 价格M3
        /// </summary>
        [SugarColumn(ColumnName = "dish_price3")]
        public decimal DishPrice3 { get; set; }

        /// <summary>
        /// 价格M4
        /// </summary>
        [SugarColumn(ColumnName = "dish_price4")]
        public decimal DishPrice4 { get; set; }

        /// <summary>
        /// 价格M5
        /// </summary>
        [SugarColumn(ColumnName = "dish_price5")]
        public decimal DishPrice5 { get; set; }

        /// <summary>
        /// 外卖售价
        /// </summary>
        [SugarColumn(ColumnName = "takeout_price")]
        public decimal TakeoutPrice { get; set; }

        /// <summary>
        /// 外卖会员售价
        /// </summary>
        [SugarColumn(ColumnName = "takeout_member_price")]
        public decimal TakeoutMemberPrice { get; set; }

        /// <summary>
        /// 条码
        /// </summary>
        [SugarColumn(ColumnName = "barcode")]
        public string Barcode { get; set; }

        /// <summary>
        /// 排序(0-999)
        /// </summary>
        [SugarColumn(ColumnName = "sort_index")]
        public int SortIndex { get; set; }
        /// <summary>
        /// 创建组织机构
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

    }






}
