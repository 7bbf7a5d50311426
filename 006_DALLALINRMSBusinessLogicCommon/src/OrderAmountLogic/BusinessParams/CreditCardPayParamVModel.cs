namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 信用卡支付参数
/// </summary>
public class CreditCardPayParamVModel : CashPayParamVModel
{
    /// <summary>
    /// 信用卡卡号
    /// </summary>
    public string CreditCardNo { get; set; }
}
