/*
 * Maps the mem_card_level table with SqlSugar and adds one computed view. On its first read,
 * ScoreConfigVm turns the score_config text into a MemCardLevelScoreConfig with Newtonsoft.Json
 * and caches the result in a private field. The cache is not refreshed when ScoreConfig is later
 * assigned.
 */
#pragma warning disable

using DALLALIN.RMS.Models;
using SqlSugar;

using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///会员卡等级
/// </summary>
[SugarTable("mem_card_level")]
public class MemCardLevelInfo: Model
{
    [SugarColumn(IsPrimaryKey = true, ColumnName = "card_level_id")]
    public long CardLevelId { get; set; }

    [SugarColumn(ColumnName = "brand_id")]
    public long BrandId { get; set; }

    [SugarColumn(ColumnName = "card_type_id")]
    public long CardTypeId { get; set; }

    [SugarColumn(ColumnName = "card_level_name")]
    public string CardLevelName { get; set; }

    [SugarColumn(ColumnName = "card_level_sort")]
    public int CardLevelSort { get; set; }

    [SugarColumn(ColumnName = "card_cover_image")]
    public string CardCoverImage { get; set; }

    [SugarColumn(ColumnName = "upgrade_demote_rule")]
    public string UpgradeDemoteRule { get; set; }

    [SugarColumn(ColumnName = "score_config")]
    public string ScoreConfig { get; set; }

    [SugarColumn(ColumnName = "description")]
    public string Description { get; set; }

    [SugarColumn(ColumnName = "card_num")]
    public int CardNum { get; set; }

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

    MemCardLevelScoreConfig _scoreConfig;

    /// <summary>
    /// IsIgnore keeps this property out of SqlSugar's column mapping, so it is never read from or
    /// written to the table.
    /// </summary>
    [SqlSugar.SugarColumn(IsIgnore = true)]
    public MemCardLevelScoreConfig ScoreConfigVm
    {
        get
        {
            // Parsing runs only while nothing is cached and IsEmpty does not report ScoreConfig as
            // empty; otherwise the cached value, or null, is returned.
            if (_scoreConfig == null && !ScoreConfig.IsEmpty())
            {
                // If the text is the JSON literal null, the result is null, the cache stays empty,
                // and the next read parses again.
                _scoreConfig = JsonConvert.DeserializeObject<MemCardLevelScoreConfig>(ScoreConfig);
            }

            return _scoreConfig;
        }
    }
}
