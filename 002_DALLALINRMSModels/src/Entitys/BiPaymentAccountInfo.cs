using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 机构支付账户
///</summary>
[SugarTable("bi_payment_account")]
public class BiPaymentAccountInfo : Model
{
    /// <summary>
    /// ID 主键
    ///</summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }
    /// <summary>
    /// 网络节点ID
    ///</summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }
    /// <summary>
    /// 支付账号ID
    ///</summary>
    [SugarColumn(ColumnName = "payment_account_id")]
    public long PaymentAccountId { get; set; }
    /// <summary>
    /// 账户名称
    ///</summary>
    [SugarColumn(ColumnName = "account_name")]
    public string AccountName { get; set; }
    /// <summary>
    /// 支付通道(枚举)
    ///</summary>
    [SugarColumn(ColumnName = "channel_no")]
    public int ChannelNo { get; set; }
    /// <summary>
    /// 支付通道名称
    ///</summary>
    [SugarColumn(ColumnName = "channel_name")]
    public string ChannelName { get; set; }
    /// <summary>
    /// 平台商户号
    ///</summary>
    [SugarColumn(ColumnName = "jhf_merchant_code")]
    public string JhfMerchantCode { get; set; }
    /// <summary>
    /// AES密钥
    ///</summary>
    [SugarColumn(ColumnName = "jhf_aes_key")]
    public string JhfAesKey { get; set; }
    /// <summary>
    /// 平台私钥
    ///</summary>
    [SugarColumn(ColumnName = "jhf_private_key")]
    public string JhfPrivateKey { get; set; }
    /// <summary>
    /// 户商商户号
    ///</summary>
    [SugarColumn(ColumnName = "channel_merchant_code")]
    public string ChannelMerchantCode { get; set; }
    /// <summary>
    /// 支付设置(JSON)
    ///</summary>
    [SugarColumn(ColumnName = "channel_pay_setting")]
    public string ChannelPaySetting { get; set; }
    /// <summary>
    /// 扩展(JSON)
    ///</summary>
    [SugarColumn(ColumnName = "extra_config_json")]
    public string ExtraConfigJson { get; set; }
    /// <summary>
    /// 创建来源
    ///</summary>
    [SugarColumn(ColumnName = "created_source")]
    public int CreatedSource { get; set; }
    /// <summary>
    /// 创建机构
    ///</summary>
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }
    /// <summary>
    /// 创建人员
    ///</summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }
    /// <summary>
    /// 创建时间
    ///</summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    /// <summary>
    /// 修改人员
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
