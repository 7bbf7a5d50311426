// Stand-in for BootstrapBlazor.SortableList's SortableOption (package not served): settings handed to the list's JS module.
using System.Text.Json.Serialization;

namespace BootstrapBlazor.Components;

/// <summary>
/// SortableList 配置项
/// </summary>
public class SortableOption
{
    /// <summary>
    /// 可拖动元素所在容器的选择器（为空时为组件根元素本身）
    /// </summary>
    [JsonPropertyName("rootSelector")]
    public string? RootSelector { get; set; }

    /// <summary>
    /// 拖动把手选择器：只有在此元素上按下才开始拖动（为空时整行可拖动）
    /// </summary>
    [JsonPropertyName("handle")]
    public string? Handle { get; set; }

    /// <summary>
    /// 拖出时是否复制元素（原元素留在原处）
    /// </summary>
    [JsonPropertyName("clone")]
    public bool Clone { get; set; }

    /// <summary>
    /// 拖到列表以外松开时元素是否放回原处
    /// </summary>
    [JsonPropertyName("putback")]
    public bool Putback { get; set; } = true;
}
