namespace DALLALIN.RMS.Models.ViewModels.MPos;

/// <summary>
/// 扫码使用团购券的返回结果
/// </summary>
public enum ScanCouponUseResult
{
    /// <summary>
    /// 取消
    /// </summary>
    Cancel = 0,
    /// <summary>
    /// 使用
    /// </summary>
    Use = 1,
    /// <summary>
    /// 使用并全部点菜
    /// </summary>
    UseAndShowAll = 2
}
