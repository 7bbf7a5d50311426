namespace DALLALIN.RMS.Models.ViewModels;

/// <summary>
/// 叫号通知状态（存于系统业务状态 TakeNumberNotify，JSON）。
/// </summary>
public class TakeNumberNotifyVModel
{
    /// <summary>是否已推送：0 否，1 是</summary>
    public int IsNotify { get; set; }

    /// <summary>取餐号</summary>
    public string TakeNumber { get; set; }
}
