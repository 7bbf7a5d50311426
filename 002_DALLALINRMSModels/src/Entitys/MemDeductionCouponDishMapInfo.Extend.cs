#pragma warning disable

using DALLALIN.RMS.Models;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///抵扣券-菜品关联表
/// </summary>
[SugarTable("mem_deduction_coupon_dish_map")]
public class MemDeductionCouponDishMapInfo: Model
{
    /// <summary>
    ///映射ID
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "map_id")]
    public long MapId { get; set; }

    /// <summary>
    ///抵扣券ID
    /// </summary>
    [SugarColumn(ColumnName = "deduction_coupon_id")]
    public long DeductionCouponId { get; set; }

    /// <summary>
    ///关联类型 (1全部菜品(菜品券暂无意义) 2菜品分类(菜品券暂无意义) 3单菜品 4菜品规格)
    /// </summary>
    [SugarColumn(ColumnName = "data_type")]
    public int DataType { get; set; }

    /// <summary>
    ///菜品ID
    /// </summary>
    [SugarColumn(ColumnName = "data_id")]
    public long DataId { get; set; }

    /// <summary>
    ///菜品规格ID
    /// </summary>
    [SugarColumn(ColumnName = "spec_id")]
    public long SpecId { get; set; }

    /// <summary>
    ///机构ID
    /// </summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }

    /// <summary>
    ///配置JSON
    /// </summary>
    [SugarColumn(ColumnName = "config_json")]
    public string ConfigJson { get; set; }

}
