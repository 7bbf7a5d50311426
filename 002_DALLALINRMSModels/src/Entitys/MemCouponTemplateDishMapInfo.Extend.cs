/*
 * Maps the mem_coupon_template_dish_map table with SqlSugar and adds two read-only computed
 * properties that the mapping ignores.
 */
#pragma warning disable

using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///优惠券模板菜品关联
/// </summary>
[SugarTable("mem_coupon_template_dish_map")]
public class MemCouponTemplateDishMapInfo: Model
{
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }

    /// <summary>
    ///优惠券模板ID
    /// </summary>
    [SugarColumn(ColumnName = "coupon_template_id")]
    public long CouponTemplateId { get; set; }

    [SugarColumn(ColumnName = "coupon_template_record_id")]
    public long CouponTemplateRecordId { get; set; }

    [SugarColumn(ColumnName = "data_type")]
    public int DataType { get; set; }

    [SugarColumn(ColumnName = "data_id")]
    public long DataId { get; set; }

    [SugarColumn(ColumnName = "spec_id")]
    public long SpecId { get; set; }
    /// <summary>
    /// Casts the stored int straight to DishDataType. A number with no matching enum member still
    /// converts, without an exception, to an unnamed enum value.
    /// </summary>
    [SugarColumn(IsIgnore = true)] public DALLALIN.RMS.BusinessLogicCommon.Enums.DishDataType Type => (DALLALIN.RMS.BusinessLogicCommon.Enums.DishDataType)DataType;
    /// <summary>
    /// ItemId is DataId under another name, so it always shows the current DataId.
    /// </summary>
    [SugarColumn(IsIgnore = true)] public long ItemId => DataId;

    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }

}
