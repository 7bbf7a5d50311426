using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 对应表: pos_dish_sale_out
    /// </summary>
    [SugarTable("pos_dish_sale_out")]
    public class PosDishSaleOutInfo : Model
    {
        /// <summary>
        /// 主键ID - Snowflake ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 部门ID:commerce_org.id
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 售罄类型：1-菜品售罄，2-规格售罄，3-做法售罄
        /// </summary>
        [SugarColumn(ColumnName = "item_type")]
        public int ItemType { get; set; }

        /// <summary>
        /// 菜品ID:commerce_product_spu.id
        /// </summary>
        [SugarColumn(ColumnName = "dish_id")]
        public long DishId { get; set; }

        /// <summary>
        /// 菜品名称
        /// </summary>
        [SugarColumn(ColumnName = "dish_name")]
        public string DishName { get; set; }

        /// <summary>
        /// 菜品规格ID:commerce_product_sku.id
        /// </summary>
        [SugarColumn(ColumnName = "spec_id")]
        public long SpecId { get; set; }

        /// <summary>
        /// 菜品规格名称
        /// </summary>
        [SugarColumn(ColumnName = "spec_name")]
        public string SpecName { get; set; }

        /// <summary>
        /// 做法ID
        /// </summary>
        [SugarColumn(ColumnName = "request_id")]
        public long RequestId { get; set; }

        /// <summary>
        /// 做法名称
        /// </summary>
        [SugarColumn(ColumnName = "request_name")]
        public string RequestName { get; set; }

        /// <summary>
        /// 做法分类ID:commerce_product_request_type.id
        /// </summary>
        [SugarColumn(ColumnName = "request_type_id")]
        public long RequestTypeId { get; set; }

        /// <summary>
        /// 做法分类名称
        /// </summary>
        [SugarColumn(ColumnName = "request_type_name")]
        public string RequestTypeName { get; set; }

        /// <summary>
        /// 售罄生效日期
        /// </summary>
        [SugarColumn(ColumnName = "business_date")]
        public DateTime BusinessDate { get; set; }

        /// <summary>
        /// 售罄类型：1-当天剩余，2-日限量，3-周期限量
        /// </summary>
        [SugarColumn(ColumnName = "sale_out_type")]
        public int SaleOutType { get; set; }

        /// <summary>
        /// 售罄总数
        /// </summary>
        [SugarColumn(ColumnName = "total_sale_num")]
        public decimal TotalSaleNum { get; set; }

        /// <summary>
        /// 周期类型：1-日，2-周，3-月
        /// </summary>
        [SugarColumn(ColumnName = "cycle_mode")]
        public int CycleMode { get; set; }

        /// <summary>
        /// 周期售罄总数
        /// </summary>
        [SugarColumn(ColumnName = "cycle_sale_num")]
        public decimal CycleSaleNum { get; set; }

        /// <summary>
        /// 日售罄数量
        /// </summary>
        [SugarColumn(ColumnName = "today_sale_num")]
        public decimal TodaySaleNum { get; set; }

        /// <summary>
        /// 售罄时段类型配置
        /// </summary>
        [SugarColumn(ColumnName = "timespan_config")]
        public string TimespanConfig { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 创建人id
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 修改时间 (Web端修改)
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 修改人Id (Web端修改)
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }

        /// <summary>
        /// 状态码：默认9, 9-启用, 0-停用
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }

        /// <summary>
        /// 同步状态（0-待上传/1-上传成功/2-上传中)
        /// </summary>
        [SugarColumn(ColumnName = "sync_status")]
        public int SyncStatus { get; set; }
    }

    /// <summary>
    /// 对应表: pos_dish_sale_out_log
    /// </summary>
    [SugarTable("pos_dish_sale_out_log")]
    public class PosDishSaleOutLogInfo : Model
    {
        /// <summary>
        /// 部门ID:commerce_org.id
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 主键ID - Snowflake ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 操作类型： -2=修改售罄数量，-1=修改启停状态，1=增加
        /// </summary>
        [SugarColumn(ColumnName = "operation_type")]
        public int OperationType { get; set; }

        /// <summary>
        /// 售罄类型：1-菜品售罄，2-规格售罄，3-做法售罄
        /// </summary>
        [SugarColumn(ColumnName = "item_type")]
        public int ItemType { get; set; }

        /// <summary>
        /// 菜品ID:commerce_product_spu.id
        /// </summary>
        [SugarColumn(ColumnName = "dish_id")]
        public long DishId { get; set; }

        /// <summary>
        /// 菜品名称
        /// </summary>
        [SugarColumn(ColumnName = "dish_name")]
        public string DishName { get; set; }

        /// <summary>
        /// 菜品规格ID:commerce_product_sku.id
        /// </summary>
        [SugarColumn(ColumnName = "spec_id")]
        public long SpecId { get; set; }

        /// <summary>
        /// 菜品规格名称
        /// </summary>
        [SugarColumn(ColumnName = "spec_name")]
        public string SpecName { get; set; }

        /// <summary>
        /// 做法ID
        /// </summary>
        [SugarColumn(ColumnName = "request_id")]
        public long RequestId { get; set; }

        /// <summary>
        /// 做法名称
        /// </summary>
        [SugarColumn(ColumnName = "request_name")]
        public string RequestName { get; set; }

        /// <summary>
        /// 做法分类ID:commerce_product_request_type.id
        /// </summary>
        [SugarColumn(ColumnName = "request_type_id")]
        public long RequestTypeId { get; set; }

        /// <summary>
        /// 做法分类名称
        /// </summary>
        [SugarColumn(ColumnName = "request_type_name")]
        public string RequestTypeName { get; set; }

        /// <summary>
        /// 售罄生效日期
        /// </summary>
        [SugarColumn(ColumnName = "business_date")]
        public DateTime BusinessDate { get; set; }

        /// <summary>
        /// 售罄类型：1-当天剩余，2-日限量，3-周期限量
        /// </summary>
        [SugarColumn(ColumnName = "sale_out_type")]
        public int SaleOutType { get; set; }

        /// <summary>
        /// 售罄总数
        /// </summary>
        [SugarColumn(ColumnName = "total_sale_num")]
        public decimal TotalSaleNum { get; set; }

        /// <summary>
        /// 周期类型：1-日，2-周，3-月
        /// </summary>
        [SugarColumn(ColumnName = "cycle_mode")]
        public int CycleMode { get; set; }

        /// <summary>
        /// 周期售罄总数
        /// </summary>
        [SugarColumn(ColumnName = "cycle_sale_num")]
        public decimal CycleSaleNum { get; set; }

        /// <summary>
        /// 日售罄数量
        /// </summary>
        [SugarColumn(ColumnName = "today_sale_num")]
        public decimal TodaySaleNum { get; set; }

        /// <summary>
        /// 售罄时段类型配置
        /// </summary>
        [SugarColumn(ColumnName = "timespan_config")]
        public string TimespanConfig { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 创建人id
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 修改时间 (Web端修改)
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 修改人Id (Web端修改)
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }

        /// <summary>
        /// 状态码：默认9, 9-启用, 0-停用
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }

        /// <summary>
        /// 同步状态（0-待上传/1-上传成功/2-上传中)
        /// </summary>
        [SugarColumn(ColumnName = "sync_status")]
        public int SyncStatus { get; set; }
    }
}
