/*
 * Renders a confirmation modal with a message and up to two buttons, and closes it through the
 * base dialog's Close with DialogResult.No for cancel or DialogResult.Yes for confirm. Clicking a
 * button and calling Submit both end up in Close.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Common.Extends;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Components;

/// <summary>
/// 确认取消对话框组件
/// </summary>
public class ConfirmDialogComp : BaseDialog<DialogResult>
{
    /// <summary>
    /// 确认取消文字
    /// </summary>
    [Parameter]
    public string Message { get; set; }

    /// <summary>
    /// When set, it replaces the title element entirely and Message is not rendered.
    /// </summary>
    [Parameter]
    public RenderFragment MessageFragment { get; set; }

    /// <summary>
    /// 是否显示取消按钮
    /// </summary>
    [Parameter]
    public bool ShowCancel { get; set; } = true;

    /// <summary>
    /// 是否显示确认按钮
    /// </summary>
    [Parameter]
    public bool ShowConfirm { get; set; } = true;

    /// <summary>
    /// 确认按钮文字
    /// </summary>
    [Parameter]
    public string ConfirmText { get; set; } = "确认";

    /// <summary>
    /// 取消按钮文字
    /// </summary>
    [Parameter]
    public string CancelText { get; set; } = "取消";

    private async Task OnNoClick()
    {
        await Close(DialogResult.No);
    }

    private async Task OnYesClick()
    {
        await Close(DialogResult.Yes);
    }

    /// <summary>
    /// Has no effect when ShowConfirm is false, so a dialog with only a cancel button cannot be
    /// confirmed this way.
    /// </summary>
    public override async Task Submit()
    {
        if(ShowConfirm)
        {
            await OnYesClick();
        }
    }

    /// <summary>
    /// 渲染对话框
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal m-modal--confirm");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "m-modal__header");
        if (MessageFragment == null)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__title");
            // Message is inserted as a MarkupString, not as escaped text, so any HTML tags in it
            // are rendered as elements.
            builder.AddContent(6, new MarkupString(Message));
            builder.CloseElement();
        }
        else
        {
            builder.AddContent(7, MessageFragment);
        }
        builder.CloseElement();
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__footer");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-modal__btns m-modal__btns--avg");
        if (ShowCancel)
        {
            builder.OpenElement(12, "button");
            // With both buttons shown, the cancel button is outlined; when it is the only button,
            // it takes the solid primary style instead.
            builder.AddAttribute(13, "class", "m-modal__btn " + (ShowConfirm ? "m-modal__btn--primary-outlined" : "m-modal__btn--primary"));
            // Clicking cancel closes the dialog with DialogResult.No; the confirm button below
            // closes it with DialogResult.Yes.
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNoClick));
            builder.AddContent(15, CancelText);
            builder.CloseElement();
        }
        if (ShowConfirm)
        {
            builder.OpenElement(16, "button");
            builder.AddAttribute(17, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnYesClick));
            builder.AddContent(19, ConfirmText);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
