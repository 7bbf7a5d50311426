/*
 * Builds a re-settle reason dialog in code from three parts. The header has a close icon, the body
 * has a ReasonSelectComp for CheckOutReverse reasons bound two ways to reasonId and reasonText,
 * and the footer has Cancel and Confirm buttons. Submit checks the chosen text and closes with
 * both values; the close icon and Cancel both call the parameterless Close.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.Order;

/// <summary>
/// 选择反结账原因：从反结账原因（ReasonTypeEnum.CheckOutReverse）中选择或输入原因，
/// 确定后以 SelectReSettleReasonDialogResult 关闭；取消或关闭时结果为 null
/// </summary>
public class SelectReSettleReasonDialog : BaseDialog<SelectReSettleReasonDialogResult>
{
    private long reasonId;
    /// <summary>
    /// Stays null until the reason component reports a choice or typed input, which is the state
    /// Submit rejects.
    /// </summary>
    private string reasonText;

    /// <summary>
    /// 没有原因文字时提示，不关闭弹窗
    /// </summary>
    public override async Task Submit()
    {
        // The check throws inside Invoke instead of returning, so the MessageException stops the
        // action before Close is reached.
        await Invoke(async () =>
        {
            if (string.IsNullOrWhiteSpace(reasonText))
            {
                throw new MessageException("请选择反结账原因！");
            }
            // Only the text is checked, so if only the text has been set, ReasonId goes out as 0,
            // the field's default.
            await Close(new SelectReSettleReasonDialogResult
            {
                ReasonId = reasonId,
                ReasonText = reasonText
            });
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal resettle-reason-modal");
        builder.AddAttribute(2, "data-flag", "SelectReSettleReasonDialog");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal__header");
        builder.AddMarkupContent(5, "<div class=\"m-modal__title\">反结账原因</div>");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "m-modal__close-btn");
        // Wrapping Close in a Func<Task> selects its parameterless overload, which the class
        // summary ties to a null result.
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddMarkupContent(9, "<i class=\"iconfont icon-modal-close\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-modal__body");
        builder.OpenComponent<ReasonSelectComp>(12);
        builder.AddComponentParameter(13, "RType", ReasonTypeEnum.CheckOutReverse);
        // The value and Changed-callback pair forms a two-way binding. The component reports edits
        // through the callback, the field is updated, and the callback's re-render passes the new
        // value back down.
        builder.AddComponentParameter(14, "SelectedReasonText", reasonText);
        builder.AddComponentParameter(15, "SelectedReasonTextChanged", EventCallback.Factory.Create<string>(this, value => { reasonText = value; }));
        builder.AddComponentParameter(16, "SelectedReasonId", reasonId);
        builder.AddComponentParameter(17, "SelectedReasonIdChanged", EventCallback.Factory.Create<long>(this, value => { reasonId = value; }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "m-modal__footer");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "m-modal__btns m-modal__btns--avg");
        builder.OpenElement(22, "button");
        builder.AddAttribute(23, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddContent(25, "取消");
        builder.CloseElement();
        builder.OpenElement(26, "button");
        builder.AddAttribute(27, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
        builder.AddContent(29, "确定");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
