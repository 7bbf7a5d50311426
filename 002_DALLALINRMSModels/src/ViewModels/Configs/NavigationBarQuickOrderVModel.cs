namespace DALLALIN.RMS.Models.ViewModels.Configs;

/// <summary>
/// Quick-order counterpart of the table navigation bar; every button here defaults to 2 rather than
/// 1.
/// </summary>
public class NavigationBarQuickOrderVModel
{
    public int Order { get; set; } = 2;

    public int Table { get; set; } = 2;

    public int CallNumber { get; set; } = 2;

    public int Member { get; set; } = 2;

    /// <summary>
    /// 核销按钮 0-隐藏，1-显示
    /// </summary>
    public int WriteOff { get; set; } = 2;

    /// <summary>
    /// 线下会员码扫描枪
    /// </summary>
    public int DishCode { get; set; } = 2;

    /// <summary>
    /// 封单按钮 0-隐藏，1-显示
    /// </summary>
    public int Seal { get; set; } = 2;

    /// <summary>
    /// 沽清按钮-0隐藏，1-显示
    /// </summary>
    public int SaleOut { get; set; } = 2;

    /// <summary>
    /// 时段按钮-菜品沽清使用,0-隐藏，1-显示
    /// </summary>
    public int ValidityPeriod { get; set; } = 2;


}
