// Stand-in for BootstrapBlazor.SortableList's SortableList component (package not served): renders its content in a div and reports drag-and-drop reorders from wwwroot/sortable-list.js.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace BootstrapBlazor.Components;

/// <summary>
/// 可拖动排序列表组件
/// </summary>
[JSModuleAutoLoader("./_content/BootstrapBlazor.SortableList/sortable-list.js", JSObjectReference = true)]
public class SortableList : BootstrapModuleComponentBase
{
    /// <summary>
    /// 列表内容
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// 拖动配置
    /// </summary>
    [Parameter]
    public SortableOption? Option { get; set; }

    /// <summary>
    /// 同一列表内位置改变后回调
    /// </summary>
    [Parameter]
    public Func<SortableEvent, Task>? OnUpdate { get; set; }

    private string? ClassString => CssBuilder.Default("bb-sortable")
        .AddClassFromAttributes(AdditionalAttributes)
        .Build();

    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "id", Id);
        builder.AddAttribute(3, "class", ClassString);
        builder.AddContent(4, ChildContent);
        builder.CloseElement();
    }

    /// <inheritdoc/>
    protected override Task InvokeInitAsync() => InvokeVoidAsync("init", Id, Interop, Option ?? new SortableOption(), nameof(TriggerUpdate));

    /// <summary>
    /// JS 回调：元素在列表内被拖到新位置
    /// </summary>
    [JSInvokable]
    public async Task TriggerUpdate(SortableEvent @event)
    {
        if (OnUpdate != null)
        {
            await OnUpdate(@event);
        }
    }
}
