namespace DALLALIN.RMS.Models.ViewModels.Configs;

/// <summary>
/// Button visibility for the table-ordering navigation bar; comments give 0 as hidden and 1 as
/// shown.
/// </summary>
public class NavigationBarTableOrderVModel
{

    /// <summary>
    /// Order and PushOrder default to 2, a value outside the documented 0/1 pair, so readers of
    /// this setting must handle it.
    /// </summary>
    public int Order { get; set; } = 2;

    public int PushOrder { get; set; } = 2;

    public int Member { get; set; } = 1;

    /// <summary>
    /// 核销按钮 0-隐藏，1-显示
    /// </summary>
    public int WriteOff { get; set; } = 1;

    /// <summary>
    /// 线下会员码扫描枪
    /// </summary>
    public int DishCode { get; set; } = 1;

    /// <summary>
    /// 封单按钮 0-隐藏，1-显示
    /// </summary>
    public int Seal { get; set; } = 1;

    /// <summary>
    /// 沽清按钮-0隐藏，1-显示
    /// </summary>
    public int SaleOut { get; set; } = 1;

    /// <summary>
    /// 订位按钮
    /// </summary>
    public int Book { get; set; } = 1;

    /// <summary>
    /// 押金按钮
    /// </summary>
    public int Deposit { get; set; } = 1;

    /// <summary>
    /// 时段按钮-菜品沽清使用,0-隐藏，1-显示
    /// </summary>
    public int ValidityPeriod { get; set; } = 1;
}
