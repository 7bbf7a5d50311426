namespace DALLALIN.RMS.POS.Pages.ShopSetting.Terminal;

/// <summary>
/// 绑定智盘标签对象
/// </summary>
public class BindZhiPanTagItem
{
    /// <summary>
    /// 标签UID
    /// </summary>
    public string Uid { get; set; } = string.Empty;

    /// <summary>
    /// 格位
    /// </summary>
    public string BlockData { get; set; } = string.Empty;

    /// <summary>
    /// 绑定的菜名
    /// </summary>
    public string DishName { get; set; } = "未绑定";
}
