namespace DALLALIN.RMS.POS.Pages.TakeNumber;

/// <summary>
/// 取餐详情弹窗类型（TakeNumberCallTakeDetailDialog.Type：1 待叫号订单详情，2 已取餐订单详情）
/// </summary>
public static class TakeNumberCallTakeDetailDialogType
{
    /// <summary>
    /// 已取餐（历史）订单详情
    /// </summary>
    public const int History = 2;
}
