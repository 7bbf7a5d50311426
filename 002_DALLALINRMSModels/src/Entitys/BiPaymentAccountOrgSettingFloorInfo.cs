using SqlSugar;
namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 机构支付账户明细分楼层映射设置
///</summary>
[SugarTable("bi_payment_account_org_setting_floor")]
public class BiPaymentAccountOrgSettingFloorInfo : Model
{
    /// <summary>
    /// ID 主键
    ///</summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }
    /// <summary>
    /// 映射ID
    ///</summary>
    [SugarColumn(ColumnName = "setting_id")]
    public long SettingId { get; set; }
    /// <summary>
    /// 网络节点ID
    ///</summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }
    /// <summary>
    /// 餐厅楼层
    ///</summary>
    [SugarColumn(ColumnName = "floor_id")]
    public long FloorId { get; set; }
    /// <summary>
    /// 支付方式类型
    ///</summary>
    [SugarColumn(ColumnName = "payment_pattern_type")]
    public long PaymentPatternType { get; set; }
    /// <summary>
    /// 线上支付账户
    ///</summary>
    [SugarColumn(ColumnName = "online_restaurant_account_id")]
    public long OnlineRestaurantAccountId { get; set; }
    /// <summary>
    /// 线下支付账户
    ///</summary>
    [SugarColumn(ColumnName = "pos_restaurant_account_id")]
    public long PosRestaurantAccountId { get; set; }
    /// <summary>
    /// 扩展配置
    ///</summary>
    [SugarColumn(ColumnName = "extra_config_json")]
    public string ExtraConfigJson { get; set; }
    /// <summary>
    /// 创建机构
    ///</summary>
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }
    /// <summary>
    /// 创建人
    ///</summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }
    /// <summary>
    /// 创建时间
    ///</summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    /// <summary>
    /// 修改人
    ///</summary>
    [SugarColumn(ColumnName = "modified_by")]
    public long ModifiedBy { get; set; }
    /// <summary>
    /// 修改时间
    ///</summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }
    /// <summary>
    /// 状态码
    ///</summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }
}
