/*
 * Maps the mem_promotion_activity_dish_map table with SqlSugar, with MapId as the primary key. It
 * carries no logic and no typed view of its ConfigJson column.
 */
#pragma warning disable

using DALLALIN.RMS.Models;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///营销活动菜品映射表
/// </summary>
[SugarTable("mem_promotion_activity_dish_map")]
public class MemPromotionActivityDishMapInfo: Model
{
    /// <summary>
    ///映射ID
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "map_id")]
    public long MapId { get; set; }

    /// <summary>
    ///营销活动ID
    /// </summary>
    [SugarColumn(ColumnName = "activity_id")]
    public long ActivityId { get; set; }

    /// <summary>
    /// Unlike the coupon dish maps, this row also carries a CardLevelId column.
    /// </summary>
    [SugarColumn(ColumnName = "card_level_id")]
    public long CardLevelId { get; set; }

    [SugarColumn(ColumnName = "data_type")]
    public int DataType { get; set; }

    [SugarColumn(ColumnName = "data_id")]
    public long DataId { get; set; }

    [SugarColumn(ColumnName = "spec_id")]
    public long SpecId { get; set; }

    /// <summary>
    /// ConfigJson stays a raw string, and this class never parses it.
    /// </summary>
    [SugarColumn(ColumnName = "config_json")]
    public string ConfigJson { get; set; }

}
