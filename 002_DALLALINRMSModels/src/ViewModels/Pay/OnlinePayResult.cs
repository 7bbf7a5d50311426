/*
 * Outcome of an online payment call, built through the static Get factory.
 */
using DALLALIN.RMS.Models.Enums.Pay;

namespace DALLALIN.RMS.Models.ViewModels.Pay;

public class OnlinePayResult
{
    /// <summary>
    /// Get fills the status, transaction id and message. OpenId defaults to an empty string and
    /// ReceiptAmount to 0. Get does not set the JHF fields, so they stay null until assigned.
    /// </summary>
    public static OnlinePayResult Get(OnlinePayResultStatus status, string transactionId, string errMsg, string openId = "",decimal receiptAmount = 0)
    {
        return new OnlinePayResult() { Status = status, TransactionId = transactionId, ErrMsg = errMsg, OpenId = openId, ReceiptAmount = receiptAmount };
    }

    public OnlinePayResultStatus Status { get; set; }
    public string TransactionId { get; set; }
    public string ErrMsg { get; set; }
    /// <summary>
    /// 微信返回的用于小程序获取上次登入用户
    /// </summary>
    public string OpenId { get; set; }

    public string JHFMerchantCode { get; set; }
    public string JHFAesKey { get; set; }
    public string JHFPrivateKey { get; set; }
    
    /// <summary>
    /// 实收金额
    /// </summary>
    public decimal ReceiptAmount { get; set; }
}
