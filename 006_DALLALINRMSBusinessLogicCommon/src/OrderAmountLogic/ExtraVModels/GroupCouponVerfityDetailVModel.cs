namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 团购券核销明细
/// </summary>
public class GroupCouponVerfityDetailVModel
{
    /// <summary>
    /// 核销记录明细Id
    /// </summary>
    public long VerifyRecordDetailId { get; set; }

    /// <summary>
    /// 券码
    /// </summary>
    public string Code { get; set; }
}
