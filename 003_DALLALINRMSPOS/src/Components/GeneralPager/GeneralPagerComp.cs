/*
 * Pager container whose paging is done by its script module. It cascades its Id under the name
 * "Id", and the prev, next, number and list-number child components build their element ids from
 * it with the prefixes "pager_prev_", "pager_next_", "pager_number_" and "pager_list_number_".
 * InvokeInitAsync sends those same ids, plus "pager_" + Id, the item class names, Loop and
 * Direction as a string, to the script's init. Disposal calls the script's dispose with "pager_" +
 * Id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Components.GeneralPager;

[ModuleAutoLoader(JSObjectReference = true)]
public class GeneralPagerComp : BaseModuleComp
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; }
    [Parameter]
    public DirectionType Direction { get; set; }

    [Parameter]
    public bool Loop { get; set; }

    [Parameter]
    public string? PageListItemClassName { get; set; }

    [Parameter]
    public string? PageListItemActiveClassName { get; set; }

    public override async ValueTask DisposeAsync()
    {
        await this.Invoke(async () =>
        {
            await InvokeVoidAsync("dispose", $"pager_{Id}");
        });
        await base.DisposeAsync();
    }

    protected override Task OnInitializedAsync()
    {
        return base.OnInitializedAsync();
    }

    /// <summary>
    /// The id strings must keep the same prefixes as the child components, or the script will not
    /// find their elements.
    /// </summary>
    protected override Task InvokeInitAsync()
    {
        return InvokeVoidAsync("init", $"pager_{Id}", $"pager_prev_{Id}", $"pager_next_{Id}", $"pager_number_{Id}", $"pager_list_number_{Id}",
            this.PageListItemClassName, this.PageListItemActiveClassName, this.Loop, this.Direction.ToStr());
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<CascadingValue<string>>(0);
        __builder.AddAttribute(1, "Value", this.Id);
        __builder.AddAttribute(2, "IsFixed", true);
        __builder.AddAttribute(3, "Name", "Id");
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.AddContent(5, this.ChildContent);
        }));
        __builder.CloseComponent();
    }
}
