using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;

using Newtonsoft.Json;

using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;
/// <summary>
/// 支付方式
///</summary>
[SugarTable("bi_payment_pattern")]
public class BiPaymentPatternInfo : Model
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
    /// 美食广场ID（门店配置 FoodCourtId，非美食广场为 0）
    ///</summary>
    [SugarColumn(ColumnName = "food_court_id")]
    public long FoodCourtId { get; set; }
    /// <summary>
    /// 支付方式ID
    ///</summary>
    [SugarColumn(ColumnName = "payment_pattern_id")]
    public long PaymentPatternId { get; set; }
    /// <summary>
    /// 支付方式类型
    ///</summary>
    [SugarColumn(ColumnName = "payment_pattern_type")]
    public int PaymentPatternType { get; set; }
    /// <summary>
    /// 支付方式序号
    ///</summary>
    [SugarColumn(ColumnName = "payment_pattern_serial")]
    public string PaymentPatternSerial { get; set; }
    /// <summary>
    /// 支付方式名称
    ///</summary>
    [SugarColumn(ColumnName = "payment_pattern_name")]
    public string PaymentPatternName { get; set; }
    /// <summary>
    /// 助记码
    ///</summary>
    [SugarColumn(ColumnName = "mnemonic_code")]
    public string MnemonicCode { get; set; }
    /// <summary>
    /// 实收规则
    ///</summary>
    [SugarColumn(ColumnName = "real_income_rule")]
    public int RealIncomeRule { get; set; }
    /// <summary>
    /// 实收系数
    ///</summary>
    [SugarColumn(ColumnName = "real_income_ratio")]
    public decimal RealIncomeRatio { get; set; }
    /// <summary>
    /// 会员赠送金额支付实收规则
    ///</summary>
    [SugarColumn(ColumnName = "member_gif_pay_income_rule")]
    public int MemberGifPayIncomeRule { get; set; }
    /// <summary>
    /// 发票规则(0:不开票;1:按实收金额开票;2:按整单金额开票)
    ///</summary>
    [SugarColumn(ColumnName = "invoice_rule")]
    public int InvoiceRule { get; set; }
    /// <summary>
    /// 交易场景(平台支付方式对应)：
    /// barcode(通用:主扫支付)
    /// auth_user_id(微信刷卡支付:USER_ID支付)
    /// auth_code(微信刷卡支付:AUTH_CODE支付)
    /// swing_card(支付宝:刷卡支付)
    /// alipay_bill_qr_code(支付宝:生成二维码支付-当面付)
    /// alipay_h5(支付宝:生成H5简单跳转口令)
    /// </summary>
    [SugarColumn(ColumnName = "pay_scene")]
    public string PayScene { get; set; }
    /// <summary>
    /// 支付终端(多个逗号分割)(0:餐厅;1:外卖;2:充值;3:其他)
    ///</summary>
    [SugarColumn(ColumnName = "pay_terminal")]
    public string PayTerminal { get; set; }
    /// <summary>
    /// 排序码
    ///</summary>
    [SugarColumn(ColumnName = "sort_index")]
    public int SortIndex { get; set; }
    /// <summary>
    /// 是否系统默认
    ///</summary>
    [SugarColumn(ColumnName = "is_system")]
    public int IsSystem { get; set; }
    /// <summary>
    /// 是否启用
    ///</summary>
    [SugarColumn(ColumnName = "is_enable")]
    public int IsEnable { get; set; }
    /// <summary>
    /// 是否允许积分
    ///</summary>
    [SugarColumn(ColumnName = "is_allow_score")]
    public int IsAllowScore { get; set; }
    /// <summary>
    /// 是否允许钱箱
    ///</summary>
    [SugarColumn(ColumnName = "is_allow_cashbox")]
    public int IsAllowCashbox { get; set; }
    /// <summary>
    /// 扩展(Json)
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
    /// <summary>
    /// 扫码枪付款码(扫了之后的码)
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public string Barcode { get; set; }

    /// <summary>
    /// Holds the parsed form of ExtraConfigJson. It is filled on first read of ExtraVm and then
    /// reused for the lifetime of this instance.
    /// </summary>
    private PaymentPatternBizExtraVModel _extraVm;

    /// <summary>
    /// Not mapped to a column, so SqlSugar neither reads nor writes it. To persist a change to the
    /// payment settings, update ExtraConfigJson itself; editing the returned object alone is not
    /// saved.
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public PaymentPatternBizExtraVModel ExtraVm
    {
        // Parsing happens lazily, on the first read rather than when the row is loaded. A
        // malformed ExtraConfigJson therefore throws a JsonReaderException from this getter, at
        // whatever point first touches ExtraVm.
        get
        {
            // Only a null cache triggers parsing. After the first successful parse, assigning a
            // new ExtraConfigJson does not refresh ExtraVm; this instance keeps returning the
            // earlier object. There is no lock, so two threads reading at once may each parse and
            // one result replaces the other.
            if (_extraVm == null)
            {
                // A null ExtraConfigJson is not parsed and yields null. An empty
                // or whitespace string yields null, the cache stays empty, and every later read
                // parses again and returns null, so callers must check the result before using it.
                _extraVm = this.ExtraConfigJson == null ? null : JsonConvert.DeserializeObject<PaymentPatternBizExtraVModel>(this.ExtraConfigJson);
            }
            // The same instance is returned on every read once cached, so a change one caller
            // makes to it is seen by every other caller holding this entity.
            return _extraVm;
        }
    }
}
