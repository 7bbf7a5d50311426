/*
 * Wraps child content in a div with the component's Id and has a JavaScript module report long
 * presses on it back to .NET. InvokeInitAsync passes the Id, the Interop reference and the
 * callback method name to the module's init function. The module then calls
 * JsInvokableOnLongPressClick with a JSON payload, and its x and y are forwarded to the parent as
 * a Point.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using System.Drawing;

namespace DALLALIN.RMS.POS.Components;

[ModuleAutoLoader(JSObjectReference = true)]
public class LongPressContainerComp : BaseModuleComp
{
    private class LongPressClickParam
    {
        public decimal width { get; set; }
        public decimal height { get; set; }
        public decimal top { get; set; }
        public decimal left { get; set; }
        public decimal x { get; set; }
        public decimal y { get; set; }
    }

    [Parameter]
    public string? Class { get; set; }
    [Parameter]
    public string? Style { get; set; }
    [Parameter]
    public RenderFragment? ChildContent { get; set; }
    [Parameter]
    public EventCallback<Point> OnLongPressClick { get; set; }

    [JSInvokable]
    public async Task JsInvokableOnLongPressClick(object param)
    {
        // The payload is turned into a string and parsed as JSON into LongPressClickParam.
        var objParam = JsonConvert.DeserializeObject<LongPressClickParam>(param.ToStr());

        if (OnLongPressClick.HasDelegate)
        {
            // The casts truncate the decimals toward zero, so x = 12.7 becomes 12.
            await OnLongPressClick.InvokeAsync(new Point((int)objParam.x, (int)objParam.y));
        }
    }

    protected override Task InvokeInitAsync()
    {
        // The Id given here must match the div's id attribute in BuildRenderTree, so the module
        // can find the element.
        return InvokeVoidAsync("init", Id, Interop, nameof(JsInvokableOnLongPressClick));
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", Class);
        builder.AddAttribute(2, "style", Style);
        builder.AddAttribute(3, "id", Id);
        builder.AddContent(4, ChildContent);
        builder.CloseElement();
    }
}
