namespace DALLALIN.RMS.Models.Enums.Wct;

/// <summary>
/// 扫码点餐订单入账状态
/// </summary>
public enum WctOrderImportStatus
{
    #region 结果

    /// <summary>
    /// 1 and 2 are final results, while 3 and 4 below are states awaiting review.
    /// </summary>
    Success = 1,
    Error = 2,
    #endregion

    #region 状态，需要审核
    /// <summary>
    /// 等待手动入账
    /// </summary>
    WaitManualImport = 3,
    /// <summary>
    /// 已拒绝
    /// </summary>
    Rejected = 4,
    /// <summary>
    /// 同 Error（导入出错，上报云端）
    /// </summary>
    ErrorOfSystem = Error,
    /// <summary>
    /// 同 Rejected（商户拒单，不再导入）
    /// </summary>
    PermanentError = Rejected,
    #endregion
}
