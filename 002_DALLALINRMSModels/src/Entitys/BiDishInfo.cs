using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{


    /// <summary>
    /// 菜品表
    /// </summary>
    [SugarTable("bi_dish")]
    public class BiDishInfo : Model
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
        /// 菜品类型Id
        /// </summary>
        [SugarColumn(ColumnName = "dish_type_id")]
        public long DishTypeId { get; set; }

        /// <summary>
        /// 菜品编码
        /// </summary>
        [SugarColumn(ColumnName = "dish_serial")]
        public string DishSerial { get; set; }

        /// <summary>
        /// 菜品名称
        /// </summary>
        [SugarColumn(ColumnName = "dish_name")]
        public string DishName { get; set; }

        /// <summary>
        /// 助记码(菜品简拼)
        /// </summary>
        [SugarColumn(ColumnName = "mnemonic_code")]
        public string MnemonicCode { get; set; }

        /// <summary>
        /// 菜品别名
        /// </summary>
        [SugarColumn(ColumnName = "dish_alias")]
        public string DishAlias { get; set; }

        /// <summary>
        /// 排序(0-999)
        /// </summary>
        [SugarColumn(ColumnName = "sort_index")]
        public int SortIndex { get; set; }

        /// <summary>
        /// 启用状态（0-禁用品 1-可用品）
        /// </summary>
        [SugarColumn(ColumnName = "is_enable")]
        public int IsEnable { get; set; }

        /// <summary>
        /// 是否多规格(0-非多规格菜品 1-多规格菜品)
        /// </summary>
        [SugarColumn(ColumnName = "is_multi_spec")]
        public int IsMultiSpec { get; set; }

        /// <summary>
        /// 档口Id
        /// </summary>
        [SugarColumn(ColumnName = "department_id")]
        public long DepartmentId { get; set; }

        /// <summary>
        /// 收益科目Id
        /// </summary>
        [SugarColumn(ColumnName = "income_subject_id")]
        public long IncomeSubjectId { get; set; }

        /// <summary>
        /// 销售单位
        /// </summary>
        [SugarColumn(ColumnName = "unit_id")]
        public long UnitId { get; set; }

        /// <summary>
        /// 单位重量换算率(每销售单位的克数，称重数×1000÷换算率得销售数量；0、1:按秤的重量 500:斤)
        /// </summary>
        [SugarColumn(ColumnName = "unit_weight_rate")]
        public int UnitWeightRate { get; set; }

        /// <summary>
        /// 是否双单位菜品
        /// </summary>
        [SugarColumn(ColumnName = "is_double_unit")]
        public int IsDoubleUnit { get; set; }

        /// <summary>
        /// 订货单位
        /// </summary>
        [SugarColumn(ColumnName = "order_unit_id")]
        public long OrderUnitId { get; set; }

        /// <summary>
        /// 统计标签Id
        /// </summary>
        [SugarColumn(ColumnName = "statistical_tag_id")]
        public long StatisticalTagId { get; set; }

        /// <summary>
        /// 菜品属性（1.单品 11.规格单品 21.套餐 22.自选套餐 23.规格套餐  23.规格自选套餐）
        /// </summary>
        [SugarColumn(ColumnName = "dish_property")]
        public int DishProperty { get; set; }

        /// <summary>
        /// 菜品图片地址
        /// </summary>
        [SugarColumn(ColumnName = "image_url")]
        public string ImageUrl { get; set; }

        /// <summary>
        /// 菜品略缩图地址
        /// </summary>
        [SugarColumn(ColumnName = "thumbnail_image_url")]
        public string ThumbnailImageUrl { get; set; }

        /// <summary>
        /// 菜品介绍
        /// </summary>
        [SugarColumn(ColumnName = "dish_introduction")]
        public string DishIntroduction { get; set; }

        /// <summary>
        /// 菜品描述(更多描述可支持富文本，json格式exp:[{"txt":"xxxxxx","img":"http://xxxxx"}])
        /// </summary>
        [SugarColumn(ColumnName = "dish_description")]
        public string DishDescription { get; set; }

        /// <summary>
        /// 是否有详情（0-没有 1-有）
        /// </summary>
        [SugarColumn(ColumnName = "is_detail")]
        public int IsDetail { get; set; }

        /// <summary>
        /// 详情是否图片轮播（0-不轮播， 1-轮播图片）
        /// </summary>
        [SugarColumn(ColumnName = "is_detail_img_slider")]
        public int IsDetailImgSlider { get; set; }

        /// <summary>
        /// 是否当前时价菜（0-不是 1-是）
        /// </summary>
        [SugarColumn(ColumnName = "is_current_price")]
        public int IsCurrentPrice { get; set; }

        /// <summary>
        /// 是否修改数量(0-不能修改菜品数量 1-可以修改)
        /// </summary>
        [SugarColumn(ColumnName = "is_modify_num")]
        public int IsModifyNum { get; set; }

        /// <summary>
        /// 口味固定数量
        /// </summary>
        [SugarColumn(ColumnName = "taste_fixed_num")]
        public int TasteFixedNum { get; set; }

        /// <summary>
        /// 做法固定数量
        /// </summary>
        [SugarColumn(ColumnName = "feeding_fixed_num")]
        public int FeedingFixedNum { get; set; }

        /// <summary>
        /// 是否手动充折让(0-不能 1-能)
        /// </summary>
        [SugarColumn(ColumnName = "is_manual_discount")]
        public int IsManualDiscount { get; set; }

        /// <summary>
        /// 是否允许点杂记菜品(0-不允许点杂记菜品 1-允许点杂记菜品)
        /// </summary>
        [SugarColumn(ColumnName = "is_allowed_mix_dish")]
        public int IsAllowedMixDish { get; set; }

        /// <summary>
        /// 是否多主菜
        /// </summary>
        [SugarColumn(ColumnName = "is_eat_more")]
        public int IsEatMore { get; set; }

        /// <summary>
        ///  多主菜类型(0-等价互换多主菜 1-順序加价多主菜)
        /// </summary>
        [SugarColumn(ColumnName = "eat_more_type")]
        public int EatMoreType { get; set; }

        /// <summary>
        /// 是否临时菜品(0-不是 1-是)
        /// </summary>
        [SugarColumn(ColumnName = "is_temporary")]
        public int IsTemporary { get; set; }

        /// <summary>
        /// 是否需要确认称重(0-不需要 1-需要)
        /// </summary>
        [SugarColumn(ColumnName = "is_confirm_weight")]
        public int IsConfirmWeight { get; set; }

        /// <summary>
        /// 是否管理库存(0-不管理 1-管理)
        /// </summary>
        [SugarColumn(ColumnName = "is_manage_stock")]
        public int IsManageStock { get; set; }

        /// <summary>
        /// 是否打包盒菜品(0-不是 1-是)
        /// </summary>
        [SugarColumn(ColumnName = "is_packing_box_dish")]
        public int IsPackingBoxDish { get; set; }

        /// <summary>
        /// 是否餐位费菜品(0-不是 1-是)
        /// </summary>
        [SugarColumn(ColumnName = "is_feeding_dish")]
        public int IsFeedingDish { get; set; }

        /// <summary>
        /// 是否启用了打印标签
        /// </summary>
        [SugarColumn(ColumnName = "is_print_tag")]
        public int IsPrintTag { get; set; }

        /// <summary>
        /// 是否全部销售渠道
        /// </summary>
        [SugarColumn(ColumnName = "is_all_sale_channels")]
        public int IsAllSaleChannels { get; set; }

        /// <summary>
        /// 销售渠道(1-堂食 2-外卖外送 4-叫号排队 8-微信预约 16-微信小程序)
        /// </summary>
        [SugarColumn(ColumnName = "sale_channels")]
        public string SaleChannels { get; set; }

        /// <summary>
        /// 是否启用了厨打
        /// </summary>
        [SugarColumn(ColumnName = "is_kit_print")]
        public int IsKitPrint { get; set; }

        /// <summary>
        /// 税率(为0-不计税 其他-纳税率)
        /// </summary>
        [SugarColumn(ColumnName = "tax_rate")]
        public decimal TaxRate { get; set; }

        /// <summary>
        /// 保质期(日期)
        /// </summary>
        [SugarColumn(ColumnName = "shelf_life")]
        public string ShelfLife { get; set; }

        /// <summary>
        /// 套餐价格是否为最后明细菜品价格見(0-否 1-是)
        /// </summary>
        [SugarColumn(ColumnName = "package_price_share")]
        public int PackagePriceShare { get; set; }

        /// <summary>
        /// 销售最小数量(其他终端-1.0重量标准 2点菜宝2.0重量标准)
        /// </summary>
        [SugarColumn(ColumnName = "sale_min_count")]
        public decimal SaleMinCount { get; set; }

        /// <summary>
        /// 销售数量递增量(其他终端-1.0重量标准 2点菜宝2.0重量标准)
        /// </summary>
        [SugarColumn(ColumnName = "sale_add_count")]
        public decimal SaleAddCount { get; set; }

        /// <summary>
        /// 销售时段状态(0-不限制 1-限制)
        /// </summary>
        [SugarColumn(ColumnName = "sale_time_status")]
        public int SaleTimeStatus { get; set; }

        /// <summary>
        /// 销售开始时间
        /// </summary>
        [SugarColumn(ColumnName = "sale_begin_time")]
        public DateTime SaleBeginTime { get; set; }

        /// <summary>
        /// 销售结束时间
        /// </summary>
        [SugarColumn(ColumnName = "sale_end_time")]
        public DateTime SaleEndTime { get; set; }

        /// <summary>
        /// 自定义字段1
        /// </summary>
        [SugarColumn(ColumnName = "customize_field_1")]
        public string CustomizeField1 { get; set; }

        /// <summary>
        /// 自定义字段2
        /// </summary>
        [SugarColumn(ColumnName = "customize_field_2")]
        public string CustomizeField2 { get; set; }

        /// <summary>
        /// 自定义字段3
        /// </summary>
        [SugarColumn(ColumnName = "customize_field_3")]
        public string CustomizeField3 { get; set; }

        /// <summary>
        /// 自定义字段4
        /// </summary>
        [SugarColumn(ColumnName = "customize_field_4")]
        public string CustomizeField4 { get; set; }

        /// <summary>
        /// 自定义字段5
        /// </summary>
        [SugarColumn(ColumnName = "customize_field_5")]
        public string CustomizeField5 { get; set; }

        /// <summary>
        /// 餐厅特价时段配置(Json格式{StatusType:1,Users:[品牌Id1,品牌Id2]})
        /// </summary>
        [SugarColumn(ColumnName = "extra_config_json")]
        public string ExtraConfigJson { get; set; }
     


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

        #region 扩展字段

        /// <summary>
        /// 是否是套餐
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public bool IsPackageDish
        {
            // Treats every property code of 21 or more as a set meal, so the plain-set,
            // pick-your-own, spec-set and spec pick-your-own codes all count. A new property code
            // added at 21 or above would be taken for a set meal too, and one added below 21 would
            // not. Single items (1) and spec single items (11) return false. IgnoreColumn keeps
            // this out of the table mapping, so it cannot be queried in SQL and has to be worked
            // out after loading.
            get { return this.DishProperty >= 21; }
        }

        /// <summary>
        /// 是否多规格多主菜
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public bool IsMultiMainDish
        {
            // Both flags must hold: the dish eats as multi-main (IsEatMore is 1) and its
            // multi-main type is 1, the sequential surcharge kind. Type 0, the equal-swap kind,
            // returns false even when IsEatMore is 1. Any value other than exactly 1 in either
            // column also gives false, so a stored 2 is not read as true.
            get { return this.IsEatMore == 1 && this.EatMoreType == 1; }
        }


        /// <summary>
        /// 是否单品
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public bool IsNormalDish
        {
            // Only property code 1 counts. Spec single items (11) and every set-meal code return
            // false, so this is not the complement of IsPackageDish.
            get { return this.DishProperty == 1; }
        }


        /// <summary>
        /// Holds the parsed ExtraConfigJson after its first read. The cache is never cleared, so if
        /// ExtraConfigJson is set after Config has been read, Config keeps returning the old
        /// object.
        /// </summary>
        private DishConfigVModel _config = null;
        /// <summary>
        /// 菜品配置信息
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public DishConfigVModel Config
        {
            get {
                // The parse runs only while the cache is null. If ExtraConfigJson is null,
                // Json.NET throws an ArgumentNullException. If it is the JSON text null, the
                // result is null, nothing is cached, and the string is parsed again on every read.
                // The check and the assignment are not locked, so two threads reading at once may
                // each parse and one result replaces the other.
                if (_config == null) { _config= JsonConvert.DeserializeObject<DishConfigVModel>(this.ExtraConfigJson); }
                return _config;
            }
        }




        /// <summary>
        /// 复制菜品信息
        /// </summary>
        /// <returns></returns>
        public DishModel CopyToDishModel()
        {
            // The result comes from ObjectCopyUtil.CopyFrom and is returned unchanged. Fields this
            // method does not set itself depend on what that utility copies, and the lazily cached
            // Config object is not rebuilt here.
            return ObjectCopyUtil.CopyFrom<BiDishInfo, DishModel>(this);
        }



        #endregion

    }






}
