/*
 * Maps the mem_promotion_activity table onto an entity through SqlSugar attributes, one property
 * per named column. A row holds two ids (Id and ActivityId), owner ids, descriptive text, a
 * status, a date range and eight configuration strings. None of these strings is parsed here, and
 * no rule between fields is enforced, such as BeginDate coming before EndDate.
 */
#pragma warning disable

using DALLALIN.RMS.Models;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///会员营销活动
/// </summary>
[SugarTable("mem_promotion_activity")]
public class MemPromotionActivityInfo: Model
{
    /// <summary>
    /// Id is the primary key; ActivityId is a separate ordinary column, so SqlSugar picks the row
    /// for updates and deletes by Id alone.
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }

    [SugarColumn(ColumnName = "activity_id")]
    public long ActivityId { get; set; }

    [SugarColumn(ColumnName = "equities_card_id")]
    public long EquitiesCardId { get; set; }

    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }

    [SugarColumn(ColumnName = "brand_id")]
    public long BrandId { get; set; }

    /// <summary>
    ///活动分类
    ///            活动分类（1普通活动 2季节性活动 3限时活动 4会员专属）
    /// </summary>
    [SugarColumn(ColumnName = "activity_category")]
    public int ActivityCategory { get; set; }

    /// <summary>
    ///活动类型
    ///            活动类型（1赠送 2兑换 3折扣 4单菜特价 5单菜第N件特价 6整单满减 7整单满折 8整单满赠 9单菜满赠 10整单满单 11单菜满单 12整单满幸运抽奖 13单菜满幸运抽奖 14赠菜抽奖 15整单买赠 16单菜买赠 17单菜指定促销价 18卡项权益赠送 19卡项权益兑换 20卡项权益折扣）
    /// </summary>
    [SugarColumn(ColumnName = "activity_type")]
    public int ActivityType { get; set; }

    [SugarColumn(ColumnName = "activity_name")]
    public string ActivityName { get; set; }

    [SugarColumn(ColumnName = "activity_serial")]
    public string ActivitySerial { get; set; }

    [SugarColumn(ColumnName = "activity_title")]
    public string ActivityTitle { get; set; }

    [SugarColumn(ColumnName = "activity_show_tag")]
    public string ActivityShowTag { get; set; }

    [SugarColumn(ColumnName = "activity_group_id")]
    public long ActivityGroupId { get; set; }

    [SugarColumn(ColumnName = "activity_remark")]
    public string ActivityRemark { get; set; }

    [SugarColumn(ColumnName = "activity_description")]
    public string ActivityDescription { get; set; }

    /// <summary>
    /// ActivityStatus is a plain int, and unlike ActivityCategory and ActivityType above, this code
    /// gives no list of its values.
    /// </summary>
    [SugarColumn(ColumnName = "activity_status")]
    public int ActivityStatus { get; set; }

    /// <summary>
    /// BeginDate and EndDate are non-nullable DateTime values, so one left unset defaults to
    /// DateTime.MinValue.
    /// </summary>
    [SugarColumn(ColumnName = "begin_date")]
    public DateTime BeginDate { get; set; }

    [SugarColumn(ColumnName = "end_date")]
    public DateTime EndDate { get; set; }

    /// <summary>
    /// BasicConfig through AdvancedConfig stay raw text; there are no typed views here like those
    /// on the consume-rule entity.
    /// </summary>
    [SugarColumn(ColumnName = "basic_config")]
    public string BasicConfig { get; set; }

    [SugarColumn(ColumnName = "time_config")]
    public string TimeConfig { get; set; }

    [SugarColumn(ColumnName = "scope_config")]
    public string ScopeConfig { get; set; }

    [SugarColumn(ColumnName = "share_config")]
    public string ShareConfig { get; set; }

    [SugarColumn(ColumnName = "theme_decoration_config")]
    public string ThemeDecorationConfig { get; set; }

    [SugarColumn(ColumnName = "reward_config")]
    public string RewardConfig { get; set; }

    [SugarColumn(ColumnName = "other_config")]
    public string OtherConfig { get; set; }

    [SugarColumn(ColumnName = "advanced_config")]
    public string AdvancedConfig { get; set; }

    [SugarColumn(ColumnName = "created_source")]
    public int CreatedSource { get; set; }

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

    /// <summary>
    /// StatusCode is an int column separate from ActivityStatus, and this class does not link the
    /// two.
    /// </summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }

}
