/*
 * Maps the mem_card_level_score_dish_map table, tying a card type and card level to one entry
 * given by the DataType, DataId and SpecId columns. It carries no logic, and Id is its primary
 * key.
 */
#pragma warning disable

using DALLALIN.RMS.Models;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///会员卡等级积分规则菜品关联
/// </summary>
[SugarTable("mem_card_level_score_dish_map")]
public class MemCardLevelScoreDishMapInfo: Model
{
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }

    [SugarColumn(ColumnName = "card_type_id")]
    public long CardTypeId { get; set; }

    [SugarColumn(ColumnName = "card_level_id")]
    public long CardLevelId { get; set; }

    [SugarColumn(ColumnName = "data_type")]
    public int DataType { get; set; }

    [SugarColumn(ColumnName = "data_id")]
    public long DataId { get; set; }

    [SugarColumn(ColumnName = "spec_id")]
    public long SpecId { get; set; }

}
