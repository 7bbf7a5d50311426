using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys;

[SugarTable("pos_business_pay_record")]
public class PosBusinessPayRecordInfo : Model
{
    /// <summary>
    /// ID PK
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }
    /// <summary>
    /// 交易单号
    /// </summary>
    [SugarColumn(ColumnName = "trade_no")]
    public string TradeNo { get; set; }
    /// <summary>
    /// 业务类型:1.现金 2.刷卡 3.会员卡充值 4.会员卡消费 5.订金 6.第三方结账 7.商场支付 8.反结账-退现金 9.反结账-记账消费退回 10.反结账-记账还款 11.反结账-订金退回 14.四方支付
    /// </summary>
    [SugarColumn(ColumnName = "business_type")]
    public int BusinessType { get; set; }
    /// <summary>
    /// 业务ID
    /// </summary>
    [SugarColumn(ColumnName = "business_id")]
    public long BusinessId { get; set; }
    /// <summary>
    /// 业务编号
    /// </summary>
    [SugarColumn(ColumnName = "business_number")]
    public string BusinessNumber { get; set; }
    /// <summary>
    /// 操作类型:1.支出 2.收入 3.作废
    /// </summary>
    [SugarColumn(ColumnName = "operation_type")]
    public int OperationType { get; set; }
    /// <summary>
    /// 操作金额
    /// </summary>
    [SugarColumn(ColumnName = "operation_amount")]
    public decimal OperationAmount { get; set; }
    /// <summary>
    /// 支付方式ID
    /// </summary>
    [SugarColumn(ColumnName = "payment_pattern_id")]
    public long PaymentPatternId { get; set; }
    /// <summary>
    /// 支付方式名称
    /// </summary>
    [SugarColumn(ColumnName = "payment_pattern_name")]
    public string PaymentPatternName { get; set; }
    /// <summary>
    /// 支付方式类型:1.现金 2.第三方自定义 3.支付宝 4.微信支付 5.消费金额 6.会员卡充值支付 7.会员卡消费 8.商场卡 9.订金 10.记账 11.品牌差额抵扣 12.第三方券 13.商场优惠券 14.其他 15.四方支付 16.银行卡/美团支付
    /// </summary>
    [SugarColumn(ColumnName = "payment_pattern_type")]
    public int PaymentPatternType { get; set; }
    /// <summary>
    /// 【商户中心】支付账户ID（交行付方式对接ID）
    /// </summary>
    [SugarColumn(ColumnName = "payment_account_type")]
    public long PaymentAccountType { get; set; }
    /// <summary>
    /// 交通银行子商户编号
    /// </summary>
    [SugarColumn(ColumnName = "jhf_merchant_code")]
    public string JhfMerchantCode { get; set; }
    /// <summary>
    /// 下单付款码（条形码）
    /// </summary>
    [SugarColumn(ColumnName = "pay_barcode")]
    public string PayBarcode { get; set; }
    /// <summary>
    /// 支付结果状态
    /// </summary>
    [SugarColumn(ColumnName = "is_success")]
    public int IsSuccess { get; set; }
    /// <summary>
    /// 失败时后台记录的错误信息
    /// </summary>
    [SugarColumn(ColumnName = "err_msg")]
    public string ErrMsg { get; set; }
    /// <summary>
    /// 请求时的方法
    /// </summary>
    [SugarColumn(ColumnName = "method")]
    public string Method { get; set; }
    [SugarColumn(ColumnName = "param")]
    public string Param { get; set; }
    /// <summary>
    /// 请求响应值
    /// </summary>
    [SugarColumn(ColumnName = "response")]
    public string Response { get; set; }
    /// <summary>
    /// 营业时间
    /// </summary>
    [SugarColumn(ColumnName = "business_date")]
    public DateTime BusinessDate { get; set; }
    /// <summary>
    /// 收银交班ID
    /// </summary>
    [SugarColumn(ColumnName = "handover_id")]
    public long HandoverId { get; set; }
    /// <summary>
    /// 门店ID
    /// </summary>
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }
    /// <summary>
    /// 操作人ID
    /// </summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }
    /// <summary>
    /// 创建时间
    /// </summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    /// <summary>
    /// 状态位: 1.有效 2.失效
    /// </summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }
    /// <summary>
    /// 是否已推送给云端
    /// </summary>
    [SugarColumn(ColumnName = "sync_status")]
    public int SyncStatus { get; set; }
}
