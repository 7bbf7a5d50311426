/*
 * Maps one row of the mem_promotion_rule table through SqlSugar attributes, each property bound to
 * the snake_case column named in its attribute. It has no logic of its own. ScopeConfig and
 * RuleConfig are plain strings, so any structure inside them is parsed outside this class.
 */
using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys;

[SugarTable("mem_promotion_rule")]
public class MemPromotionRuleInfo : Model
{
    /// <summary>
    /// RuleId is the only primary key, so SqlSugar uses it to match rows on update and delete. As a
    /// long, an unset value is 0.
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "rule_id")]
    public long RuleId { get; set; }
    [SugarColumn(ColumnName = "rule_name")]
    public string RuleName { get; set; }
    [SugarColumn(ColumnName = "rule_category")]
    public int RuleCategory { get; set; }
    [SugarColumn(ColumnName = "rule_type")]
    public int RuleType { get; set; }
    [SugarColumn(ColumnName = "scope_config")]
    public string ScopeConfig { get; set; }
    [SugarColumn(ColumnName = "rule_config")]
    public string RuleConfig { get; set; }
    [SugarColumn(ColumnName = "remark")]
    public string Remark { get; set; }
    [SugarColumn(ColumnName = "is_enable")]
    public int IsEnable { get; set; }
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    [SugarColumn(ColumnName = "modified_by")]
    public long ModifiedBy { get; set; }
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }
}
