/*
 * Shortcut key settings grouped into six lists by area (fixed, checkout, order, preferential,
 * table, other), each holding items with an id, a name and a key string.
 */
namespace DALLALIN.RMS.Models.ViewModels.Configs;

public class ShortcutKeySettingVModel
{
    public List<ShortcutKeyItemVModel> Fixed { get; set; }
    public List<ShortcutKeyItemVModel> Checkout { get; set; }
    public List<ShortcutKeyItemVModel> Order { get; set; }
    public List<ShortcutKeyItemVModel> Preferential { get; set; }
    public List<ShortcutKeyItemVModel> Table { get; set; }
    public List<ShortcutKeyItemVModel> Other { get; set; }
}

public class ShortcutKeyItemVModel
{
    public long Id { get; set; }

    public string Name { get; set; }
    /// <summary>
    /// 快捷键
    /// </summary>
    public string ShortcutKey { get; set; }
}
