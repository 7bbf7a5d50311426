/*
 * Maps the mem_card_type_consume_rule_dish_map table through SqlSugar, one property per named
 * column, with Id as the primary key and no behaviour of its own.
 */
#pragma warning disable

using DALLALIN.RMS.Models;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///会员卡种消费规则菜品关联
/// </summary>
[SugarTable("mem_card_type_consume_rule_dish_map")]
public class MemCardTypeConsumeRuleDishMapInfo: Model
{
    /// <summary>
    ///自增ID
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }

    /// <summary>
    ///消费规则id
    /// </summary>
    [SugarColumn(ColumnName = "consume_rule_id")]
    public long ConsumeRuleId { get; set; }

    /// <summary>
    ///会员卡种id
    /// </summary>
    [SugarColumn(ColumnName = "card_type_id")]
    public long CardTypeId { get; set; }

    /// <summary>
    /// DataType, DataId and SpecId use the same column layout as the other dish-map entities in
    /// this namespace, and their values are not checked here.
    /// </summary>
    [SugarColumn(ColumnName = "data_type")]
    public int DataType { get; set; }

    [SugarColumn(ColumnName = "data_id")]
    public long DataId { get; set; }

    [SugarColumn(ColumnName = "spec_id")]
    public long SpecId { get; set; }

}
