namespace DALLALIN.RMS.Models.ResponseModel.Report;

/// <summary>
/// Gift card figures for the reporting period. Every amount defaults to 0, so a period with no card
/// activity still produces a complete record.
/// </summary>
public class BusinessGifCardResponseModel
{
    /// <summary>
    /// 收入金额
    /// </summary>
    public decimal IncomeAmount { get; set; } = 0;
    /// <summary>
    /// 订单支付金额
    /// </summary> 
    public decimal OrderAmount { get; set; } = 0;
    /// <summary>
    /// 支付优惠金额
    /// </summary>  
    public decimal PayPromoAmount { get; set; } = 0;
    /// <summary>
    /// 订单优惠
    /// </summary>
    public decimal OrderPromoAmount { get; set; } = 0;
    /// <summary>
    /// 购卡金额
    /// </summary>
    public decimal RechargeAmount { get; set; } = 0;
    /// <summary>
    /// 赠送金额
    /// </summary>
    public decimal GiveAmount { get; set; } = 0 ;
    /// <summary>
    /// 余额
    /// </summary>
    public decimal Blance { get; set; } = 0;
}
