namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;

/// <summary>
/// 可拖拽排序的功能项
/// </summary>
public class DragDropItemVModel
{
    /// <summary>
    /// 功能项Id（枚举值或支付方式Id）
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 是否显示
    /// </summary>
    public bool IsShow { get; set; }

    /// <summary>
    /// 显示方式（取自枚举成员的 ProperyAttribute）
    /// </summary>
    public int DisplayType { get; set; }

    /// <summary>
    /// 排序
    /// </summary>
    public int SortIndex { get; set; }

    /// <summary>
    /// 显示文本（即名称）
    /// </summary>
    public string Text => Name;

    /// <summary>
    /// 图标
    /// </summary>
    public string Icon { get; set; }
}
