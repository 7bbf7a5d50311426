namespace DALLALIN.RMS.POS.Pages.PreOrderMenu;

/// <summary>
/// Carries the pre-order menu dialog's outcome; which of the other properties is meaningful depends
/// on ResultType.
/// </summary>
public class PreOrderMenuManagerDialogResult
{
    /// <summary>
    /// 1：确认補菜 2：打开桌号
    /// </summary>
    public int ResultType { get; set; }
    
    /// <summary>
    /// 关联预点菜-菜单明细
    /// </summary>
    public long SelectMenuId { get; set; }
    
    /// <summary>
    /// 打开桌台时返回的结果实体
    /// </summary>
    public DALLALIN.RMS.POS.Cores.Models.OpenTableResultVModel OpenTableResult { get; set; }
}
