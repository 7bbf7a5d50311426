/*
 * Loading dialog that shows a spinning icon followed by the Message text, with its render tree
 * built by hand.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;

namespace DALLALIN.RMS.POS.Components;

/// <summary>
/// 加载
/// </summary>
public class LoadingComp : BaseDialog<DialogResult>
{
    /// <summary>
    /// 提示语
    /// </summary>
    [Parameter]
    public string Message { get; set; }

    /// <summary>
    /// Turns off the base dialog's shortcut-key handling while loading is shown.
    /// </summary>
    protected override bool EnabledShortcutKey => false;

    /// <summary>
    /// The sequence numbers are fixed constants, one for each element or attribute, so the renderer
    /// can match them between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "loading");
        builder.AddAttribute(2, "b-5emcemf4c9");
        builder.AddMarkupContent(3, "<i class=\"iconfont icon-spin\" b-5emcemf4c9></i>\r\n    ");
        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "b-5emcemf4c9");
        builder.AddContent(6, Message);
        builder.CloseElement();
        builder.CloseElement();
    }
}
