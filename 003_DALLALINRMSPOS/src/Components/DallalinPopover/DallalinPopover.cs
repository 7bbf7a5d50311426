/*
 * Blazor popover container that shares its Id, its visibility flag and a toggle delegate with
 * descendant tag and content components through three named cascading values. Opening goes through
 * the cascaded toggle, usually from a tag click. OnClickEvent reaches the same path by asking the
 * script module to click the tag's element. Closing comes from the script: it calls
 * CloseDallalinPopover with an id, which broadcasts POPOVER_CLOSE_MSG_EVENT on MsgEvent, and a
 * listening popover hides itself and raises OnClose only when that id equals its own Id.
 * InvokeInitAsync hands the script the Id, the positioning options and the interop reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Components.DallalinPopover;

[ModuleAutoLoader(JSObjectReference = true)]
public class DallalinPopover : BaseModuleComp
{
    #region 参数

    [Parameter] public RenderFragment? ChildContent { get; set; }

    [Parameter] public bool HideParentNode { get; set; }

    [Parameter] public EventCallback OnClose { get; set; }

    [Parameter] public bool IsAutoPosition { get; set; } = false;

    [Parameter] public string ViewportContainerId { get; set; } = "";

    [Parameter] public string ClassName { get; set; } = "";

    [Parameter] public string Style { get; set; } = "";

    #endregion
    /// <summary>
    /// Set to true once, after the first render; nothing in this class reads it.
    /// </summary>
    public bool IsRender = false;
    private Func<Task> DisplayContent;

    [CascadingParameter] public bool ShowContent { get; set; } = false;

    /// <summary>
    /// One event name is shared by every popover, so OnClosePopover tells them apart by comparing
    /// the message data with Id.
    /// </summary>
    private const string POPOVER_CLOSE_MSG_EVENT = "POPOVER_CLOSE_MSG_EVENT";

    public override ValueTask DisposeAsync()
    {
        // Without this, a disposed popover would stay registered and keep handling close messages.
        MsgEvent.RemoveListener(POPOVER_CLOSE_MSG_EVENT, OnClosePopover, Id);
        return base.DisposeAsync();
    }

    protected override Task OnInitializedAsync()
    {
        DisplayContent = OnDisplayContent;
        // Clears any earlier registration under this Id before registering, so running
        // initialization again does not leave a second handler.
        MsgEvent.RemoveListener(POPOVER_CLOSE_MSG_EVENT, OnClosePopover, Id);
        MsgEvent.Receive(POPOVER_CLOSE_MSG_EVENT, OnClosePopover, Id, false);
        return base.OnInitializedAsync();
    }

    /// <summary>
    /// Flips visibility; this is the delegate cascaded as OnDisplayContent and called by the tag on
    /// each click.
    /// </summary>
    private Task OnDisplayContent()
    {
        ShowContent = !ShowContent;
        this.StateHasChanged();
        return Task.CompletedTask;
    }

    public Task OnDisplay(bool visiable)
    {
        ShowContent = visiable;
        this.StateHasChanged();
        return Task.CompletedTask;
    }

    /// <summary>
    /// InvokeAsync runs the hide and OnClose on the component's dispatcher; the second call
    /// re-renders only after OnClose has finished.
    /// </summary>
    public async Task OnClosePopover(object? sender, MsgEventArgs e)
    {
        if (e.Data.ToStr() == Id)
        {
            await this.InvokeAsync(async () =>
            {
                ShowContent = false;
                if (OnClose.HasDelegate)
                {
                    await OnClose.InvokeAsync();
                }
            });

            await this.InvokeAsync(this.StateHasChanged);
        }
    }

    /// <summary>
    /// The element id matches what the tag renders, so the click runs the tag's own handler: toggle
    /// first, then its OnClick.
    /// </summary>
    public async Task OnClickEvent()
    {
        var btn_id = "dallalin_trigger_" + Id;
        await Module.InvokeVoidAsync("triggerClick", btn_id);
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            IsRender = true;
        }
    }

    protected override Task InvokeInitAsync()
    {
        Dictionary<string, object> options = new()
        {
            { "isAutoPosition", this.IsAutoPosition },
            { "viewportContainerId", this.ViewportContainerId }
        };
        // Script calls back CloseDallalinPopover by this name, which must match the method below.
        return InvokeVoidAsync("init", Id, options, Interop, "CloseDallalinPopover");
    }
    /// <summary>
    /// Only the popover whose Id equals id reacts to the broadcast message.
    /// </summary>
    [JSInvokable]
    public Task CloseDallalinPopover(string id)
    {
        return MsgEvent.Send(POPOVER_CLOSE_MSG_EVENT, id);
    }

    /// <summary>
    /// The cascade names Id, ShowContent and OnDisplayContent must match the CascadingParameter
    /// names used by the tag and content components.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<CascadingValue<string>>(0);
        __builder.AddAttribute(1, "Value", this.Id);
        __builder.AddAttribute(2, "IsFixed", true);
        __builder.AddAttribute(3, "Name", "Id");
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<CascadingValue<bool>>(5);
            __builder2.AddAttribute(6, "Value", this.ShowContent);
            __builder2.AddAttribute(7, "IsFixed", true);
            __builder2.AddAttribute(8, "Name", "ShowContent");
            __builder2.AddAttribute(9, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<CascadingValue<Func<Task>>>(10);
                __builder3.AddAttribute(11, "Value", this.DisplayContent);
                __builder3.AddAttribute(12, "IsFixed", true);
                __builder3.AddAttribute(13, "Name", "OnDisplayContent");
                __builder3.AddAttribute(14, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    // With HideParentNode set, the child content is emitted without the wrapper,
                    // so the relative positioning, Style and ClassName are not applied.
                    if (!HideParentNode)
                    {
                        __builder4.OpenElement(15, "div");
                        __builder4.AddAttribute(16, "style", "position: relative; " + this.Style);
                        __builder4.AddAttribute(17, "class", this.ClassName);
                        __builder4.AddContent(18, this.ChildContent);
                        __builder4.CloseElement();
                    }
                    else
                    {
                        __builder4.AddContent(19, this.ChildContent);
                    }
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
