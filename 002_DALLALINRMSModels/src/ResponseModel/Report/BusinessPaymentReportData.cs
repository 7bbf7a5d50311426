using System.ComponentModel.DataAnnotations;

namespace DALLALIN.RMS.Models.ResponseModel.Report;

/// <summary>
/// 营业报表-销售总计表-收款相关 
/// </summary>
public class BusinessPaymentReportData
{
    /// <summary>
    /// 总收款
    /// </summary>
    public decimal TotalIncomeAmount { get; set; }
    /// <summary>
    /// 营业收款
    /// </summary>
    public decimal BusinessIncomeAmount { get; set; }
    /// <summary>
    /// 会员收款
    /// </summary>
    public decimal MemberRechargeIncomeAmount { get; set; }
    /// <summary>
    /// 挂账还款
    /// </summary>
    public decimal CreditRepaymentIncomeAmount { get; set; }
    /// <summary>
    /// 订金收款
    /// </summary>
    public decimal DepositIncomeAmount { get; set; }
    /// <summary>
    /// 礼品卡
    /// </summary>
    public decimal GiftCardIncomeAmount { get; set; }
    
    /// <summary>
    /// Free-text description that comes with the payment totals. It has no default, so it may be
    /// null.
    /// </summary>
    public string Desc { get; set; }
    
    /// <summary>
    /// 会员消费
    /// </summary>
    public decimal MemberConsumptionAmount { get; set; }
    
    /// <summary>
    /// 挂账消费
    /// </summary>
    public decimal CreditConsumptionAmount { get; set; }
    
    /// <summary>
    /// 定金使用
    /// </summary>
    public decimal DepositConsumptionAmount { get; set; }
    
    /// <summary>
    /// 礼品卡使用
    /// </summary>
    public decimal GiftCardConsumptionAmount { get; set; }

    /// <summary>
    /// 收款方式统计数据
    /// </summary>
    public List<BusinessPaymentSummaryData> SummaryDataList { get; set; } = new List<BusinessPaymentSummaryData>();
}

/// <summary>
/// One row of the payment method breakdown. Child holds rows for sub-methods and nests recursively,
/// and it defaults to an empty list rather than null.
/// </summary>
public class BusinessPaymentSummaryData
{
    /// <summary>
    /// 行标记
    /// </summary>
    [Display(Name = "行号")] 
    public string RowNum { get; set; }
    /// <summary>
    /// 收款方式Id
    /// </summary>
    public long PaymentPatternId { get; set; }
    /// <summary>
    /// 收款方式类型(收款账户类型)
    /// Other = 0,//其他
    /// Weixin = 1,//微信
    /// ZhiFuBao = 2,//支付宝
    /// WechatPayment = 3,//微信支付
    /// AlipayPayment = 4,//支付宝支付-线下
    /// BankCard = 5,//银行卡
    /// WechatPaymentOffline = 6,//微信线下支付
    /// DaiJinQuan = 7,//代金券
    /// HuaBei = 8,//花呗
    /// JinDong = 9,//京东支付
    /// </summary>
    public long PaymentAccountType { get; set; }
    /// <summary>
    /// 代金券名
    /// </summary>
    public string CouponName { get; set; }
    /// <summary>
    /// 支付方式
    /// </summary>
    [Display(Name = "支付方式")]
    public string PaymentPatternName { get; set; }
    /// <summary>
    /// 总到账金额
    /// </summary>
    [Display(Name = "总收款")]
    public decimal TotalIncomeAmount { get; set; }
    /// <summary>
    /// 营业收款
    /// </summary>
    [Display(Name = "营业收款")]
    public decimal BusinessIncomeAmount { get; set; }
    /// <summary>
    /// 会员收款
    /// </summary>
    [Display(Name = "会员收款")]
    public decimal MemberRechargeIncomeAmount { get; set; }
    /// <summary>
    /// 挂账还款
    /// </summary>
    [Display(Name = "挂账还款")]
    public decimal CreditRepaymentIncomeAmount { get; set; }
    /// <summary>
    /// 订金收款
    /// </summary>
    [Display(Name = "订金收款")]
    public decimal DepositIncomeAmount { get; set; }
    /// <summary>
    /// 礼品卡收款
    /// </summary>
    [Display(Name = "礼品卡收款")]
    public decimal GiftCardIncomeAmount { get; set; }
    
    /// <summary>
    /// 子支付方式
    /// </summary>
    public List<BusinessPaymentSummaryData> Child { get; set; } = new List<BusinessPaymentSummaryData>();
}
