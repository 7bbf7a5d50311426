using DALLALIN.RMS.BusinessLogicCommon.Models;
using System;

namespace DALLALIN.RMS.Models.ViewModels.Member;

/// <summary>
/// Member card debit result; the paid amounts are negative, so the after-balance is the pre-balance
/// plus the paid amount, e.g. 100 + (-30) = 70.
/// </summary>
public class CardConsumeResponse
{
    /// <summary>
    /// 交易流水号
    /// </summary>
    public string TradeNo { get; set; }

    /// <summary>
    /// 扣费凭证号
    /// </summary>
    public string VoucherNo { get; set; }

    /// <summary>
    /// 实付本金（为负数）
    /// </summary>
    public decimal PrincipalPaidAmount { get; set; }

    /// <summary>
    /// 实付赠送金（为负数）
    /// </summary>
    public decimal GiftPaidAmount { get; set; }

    /// <summary>
    /// 交易前本金
    /// </summary>
    public decimal PrePrincipalAmount { get; set; }

    /// <summary>
    /// 交易后本金
    /// </summary>
    public decimal AfterPrincipalAmount { get; set; }

    /// <summary>
    /// 交易前赠送金
    /// </summary>
    public decimal PreGiftAmount { get; set; }

    /// <summary>
    /// 交易后赠送金
    /// </summary>
    public decimal AfterGiftAmount { get; set; }

    /// <summary>
    /// 交易前本金+赠送金
    /// </summary>
    public decimal PreAmount { get; set; }

    /// <summary>
    /// 交易后本金+赠送金
    /// </summary>
    public decimal AfterAmount { get; set; }

    /// <summary>
    /// 交易前积分
    /// </summary>
    public decimal PreScore { get; set; }

    /// <summary>
    /// 交易后积分
    /// </summary>
    public decimal AfterScore { get; set; }

    /// <summary>
    /// 会员卡信息
    /// </summary>
    public CardVModel CardInfo { get; set; }

    /// <summary>
    /// 返回扣费成功时间
    /// <para>
    /// 存储消费类型的本地交易流水中用到
    /// </para>
    /// </summary>
    public DateTime SuccessTime { get; set; }
}

/// <summary>
/// Points change record; Score is signed, positive for points added and negative for points
/// deducted.
/// </summary>
public class ScoreDataVModel
{
    /// <summary>
    /// 卡ID
    /// </summary>
    public long CardId { get; set; }
    /// <summary>
    /// 会员ID
    /// </summary>
    public long MemberId { get; set; }
    /// <summary>
    /// 积分
    /// <para>积分金额，可为正负</para>
    /// </summary>
    public decimal Score { get; set; }
    /// <summary>
    /// 消费记录ID
    /// <para>关联的消费订单ID</para>
    /// </summary>
    public long ConsumptionId { get; set; }
    /// <summary>
    /// 交易时间
    /// </summary>
    public DateTime CreateDate { get; set; }
    /// <summary>
    /// 交易流水号
    /// </summary>
    public string ConsumptionSerial { get; set; }
    /// <summary>
    /// 是否退款
    /// </summary>
    public bool IsRefund { get; set; }
    /// <summary>
    /// 交易流水所属营业日
    /// </summary>
    public DateTime BusinessDate { get; set; }
    /// <summary>
    /// 交班ID
    /// </summary>
    public long HandoverId { get; set; }
}
