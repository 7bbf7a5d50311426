using SqlSugar;
namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 机构支付方式明细设置台账
///</summary>
[SugarTable("bi_payment_account_org_setting")]
public class BiPaymentAccountOrgSettingInfo : Model
{
    /// <summary>
    /// 映射ID 主键
    ///</summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "setting_id")]
    public long SettingId { get; set; }
    /// <summary>
    /// 组织ID
    ///</summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }
    /// <summary>
    /// 支付方式类型
    ///</summary>
    [SugarColumn(ColumnName = "payment_pattern_type")]
    public long PaymentPatternType { get; set; }
    /// <summary>
    /// 线上点餐支付账户
    ///</summary>
    [SugarColumn(ColumnName = "online_restaurant_account_id")]
    public long OnlineRestaurantAccountId { get; set; }
    /// <summary>
    /// 线上外卖支付账户
    ///</summary>
    [SugarColumn(ColumnName = "online_takeout_account_id")]
    public long OnlineTakeoutAccountId { get; set; }
    /// <summary>
    /// 线上充值支付账户
    ///</summary>
    [SugarColumn(ColumnName = "online_recharge_account_id")]
    public long OnlineRechargeAccountId { get; set; }
    /// <summary>
    /// 线上其他支付账户
    ///</summary>
    [SugarColumn(ColumnName = "online_other_account_id")]
    public long OnlineOtherAccountId { get; set; }
    /// <summary>
    /// 线下点餐支付账户
    ///</summary>
    [SugarColumn(ColumnName = "pos_restaurant_account_id")]
    public long PosRestaurantAccountId { get; set; }
    /// <summary>
    /// 线下充值支付账户
    ///</summary>
    [SugarColumn(ColumnName = "pos_recharge_account_id")]
    public long PosRechargeAccountId { get; set; }
    /// <summary>
    /// 映射类型(0:专门针对某个门店 1:总店普通模式 2:总店分楼层模式)
    ///</summary>
    [SugarColumn(ColumnName = "setting_type")]
    public int SettingType { get; set; }
    /// <summary>
    /// 扩展属性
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
