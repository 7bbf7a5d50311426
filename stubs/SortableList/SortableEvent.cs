// Stand-in for BootstrapBlazor.SortableList's SortableEvent (package not served): the positions the JS module reports after a drop.
using System.Text.Json.Serialization;

namespace BootstrapBlazor.Components;

/// <summary>
/// SortableList 排序事件参数
/// </summary>
public class SortableEvent
{
    /// <summary>
    /// 元素拖动前在列表中的位置
    /// </summary>
    [JsonPropertyName("oldIndex")]
    public int OldIndex { get; set; }

    /// <summary>
    /// 元素放下后在列表中的位置
    /// </summary>
    [JsonPropertyName("newIndex")]
    public int NewIndex { get; set; }
}
