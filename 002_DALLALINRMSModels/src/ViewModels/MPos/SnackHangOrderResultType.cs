namespace DALLALIN.RMS.Models.ViewModels.MPos;

/// <summary>
/// 零食点菜-挂单结果类型
/// </summary>
public enum SnackHangOrderResultType
{
    /// <summary>
    /// 挂单成功
    /// </summary>
    HangSuccess = 1,
    /// <summary>
    /// 提取成功
    /// </summary>
    TakeSuccess = 2,
    /// <summary>
    /// 删除成功
    /// </summary>
    DeleteSuccess = 3,
    /// <summary>
    /// 无挂单
    /// </summary>
    NoHangOrders = 4,
    /// <summary>
    /// 取消操作
    /// </summary>
    Cancelled = 5
}
