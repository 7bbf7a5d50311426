namespace DALLALIN.RMS.POS.Pages.SharePages;

/// <summary>
/// Action is always set to 1 on confirm.
/// </summary>
public class InputDishNumDialogResult
{
    /// <summary>
    /// 动作
    /// </summary>
    public int Action { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public decimal ItemNum { get; set; }
}
