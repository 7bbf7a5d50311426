/*
 * Pre-order menu summary row. TotalAmount and TotalItemNum are totals over the menu's lines, and
 * the status, type and template flags are raw integers.
 */
namespace DALLALIN.RMS.Models.ViewModels.PreOrderMenu;

public class PreOrderMenuVModel
{
    public long Id { get; set; }
    public string MenuName { get; set; }
    public DateTime CreatedOn { get; set; }
    public DateTime ModifiedOn { get; set; }
    public string MenuRemark { get; set; }
    public int IsTemplate { get; set; }
    public int MenuStatus { get; set; }
    public int MenuType { get; set; }
    /// <summary>
    /// 菜单行的累积总价
    /// </summary>
    public decimal TotalAmount { get; set; }
    /// <summary>
    /// 菜单行的累积总数量
    /// </summary>
    public decimal TotalItemNum{ get; set; }
}
