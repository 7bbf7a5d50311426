using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 扫码支付参数（扫顾客付款码，或登记终端上已完成的扫码收款）
/// </summary>
public class ScanPayParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 支付金额
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// 付款码
    /// </summary>
    public string BarCode { get; set; }

    /// <summary>
    /// 付款码类型（微信、支付宝、云闪付等）
    /// </summary>
    public OnlinePaymentAccountType BarcodeType { get; set; }

    /// <summary>
    /// 是否预付（押金）
    /// </summary>
    public bool IsForPreparePay { get; set; }

    /// <summary>
    /// 不检查支付金额是否超过待付金额（调用方已按待付金额取值）
    /// </summary>
    public bool IgnoreObligationCheck { get; set; }

    /// <summary>
    /// 收款员工Id（终端扫码收款）
    /// </summary>
    public long ScanPayStaffId { get; set; }

    /// <summary>
    /// 付款账号（多个授权码以 | 分隔）
    /// </summary>
    public string PayAccount { get; set; }

    /// <summary>
    /// 支付渠道
    /// </summary>
    public int PayChannel { get; set; }

    /// <summary>
    /// 支付方式（付款码类型）
    /// </summary>
    public int PayPattern { get; set; }
}
