/*
 * Maps the mem_card_type_consume_rule table with SqlSugar and exposes three of its text columns as
 * typed objects. BasicConfigVm, ConsumeConfigVm and AdvancedConfigVm each deserialize their
 * matching string with Newtonsoft.Json on first read. Each keeps the result in its own private
 * field, so later reads return the same instance. The three caches are independent: reading one
 * never parses the others, and none is refreshed when its source string changes.
 */
#pragma warning disable

using DALLALIN.RMS.Models;
using SqlSugar;

using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///会员卡种消费规则
/// </summary>
[SugarTable("mem_card_type_consume_rule")]
public class MemCardTypeConsumeRuleInfo: Model
{
    /// <summary>
    ///自增ID
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }

    /// <summary>
    ///规则名称
    /// </summary>
    [SugarColumn(ColumnName = "rule_name")]
    public string RuleName { get; set; }

    /// <summary>
    ///会员卡种id
    /// </summary>
    [SugarColumn(ColumnName = "card_type_id")]
    public long CardTypeId { get; set; }

    /// <summary>
    ///基础配置
    /// </summary>
    [SugarColumn(ColumnName = "basic_config")]
    public string BasicConfig { get; set; }

    /// <summary>
    ///消费时间配置
    /// </summary>
    [SugarColumn(ColumnName = "consume_config")]
    public string ConsumeConfig { get; set; }

    /// <summary>
    ///高级配置
    /// </summary>
    [SugarColumn(ColumnName = "advanced_config")]
    public string AdvancedConfig { get; set; }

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

    /// <summary>
    /// Backing cache for BasicConfigVm. It stays null until the first read, and it also stays null
    /// after that read if the text is the JSON literal null.
    /// </summary>
    MemConsumeRuleBasicConfig _basicConfigVm;

    /// <summary>
    /// IsIgnore keeps this computed property out of the table mapping.
    /// </summary>
    [SqlSugar.SugarColumn(IsIgnore = true)]
    public MemConsumeRuleBasicConfig BasicConfigVm
    {
        get
        {
            // No emptiness check is made first, so BasicConfig must hold JSON for
            // MemConsumeRuleBasicConfig whenever this getter is first used.
            if (_basicConfigVm == null)
            {
                _basicConfigVm = JsonConvert.DeserializeObject<MemConsumeRuleBasicConfig>(BasicConfig);
            }

            return _basicConfigVm;
        }
    }

    MemConsumeRuleConsumeConfig _consumeConfigVm;

    [SqlSugar.SugarColumn(IsIgnore = true)]
    public MemConsumeRuleConsumeConfig ConsumeConfigVm
    {
        get
        {
            if (_consumeConfigVm == null)
            {
                // Same lazy pattern as BasicConfigVm, applied to the ConsumeConfig text.
                _consumeConfigVm = JsonConvert.DeserializeObject<MemConsumeRuleConsumeConfig>(ConsumeConfig);
            }

            return _consumeConfigVm;
        }
    }

    MemConsumeRuleAdvancedConfig _advancedConfigVm;

    [SqlSugar.SugarColumn(IsIgnore = true)]
    public MemConsumeRuleAdvancedConfig AdvancedConfigVm
    {
        get
        {
            if (_advancedConfigVm == null)
            {
                // Same lazy pattern again, for AdvancedConfig.
                _advancedConfigVm = JsonConvert.DeserializeObject<MemConsumeRuleAdvancedConfig>(AdvancedConfig);
            }

            return _advancedConfigVm;
        }
    }
}
