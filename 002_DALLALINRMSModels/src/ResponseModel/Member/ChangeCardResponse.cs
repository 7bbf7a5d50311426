/*
 * Defines member-card response shapes: a pay-code lookup whose Card counts only when Status is 1,
 * a payment confirmation extending a shared payment base, and a card change's reference numbers.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ResponseModel.Member;


public class GetMemberCardByPayAuthCodeResponse
{
    /// <summary>
    /// 查询状态类型  1.成功(有且只有一个会员卡) 2.不是会员付款码(无法根据付款码匹配到会员卡) 3.多个会员匹配(匹配到一个以上的会员卡)
    /// </summary>
    public int Status { get; set; }

    /// <summary>
    /// 会员卡信息(状态为1时生效)
    /// </summary>
    public CardDetailVModel Card { get; set; }
}

public class ConfirmPaymentResponse: BasePaymentParamModel
{
    /// <summary>
    /// 供应推断是否会员完成支付
    /// </summary>
    public bool IsPay { get; set; } 
    
    /// <summary>
    /// 当前实际应支付的会员金额
    /// </summary>
    public decimal PayAmount { get; set; }
}

public class ChangeCardResponse
{
    /// <summary>
    /// The null! initializer only silences nullable warnings, so whoever builds this response must
    /// set both numbers.
    /// </summary>
    public string ChangeTradeNo { get; set; } = null!;
    
    public string VoucherNo { get; set; } = null!;
}
