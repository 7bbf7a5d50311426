/*
 * Shows a modal where staff pick a free-order (免单) reason through ReasonSelectComp, then hands
 * that choice to the opener's OnSubmit callback instead of closing with a result. The reasonId and
 * reasonText fields are written only by the selector's change callbacks and read by Submit, so
 * Submit always sends the last value picked. Submit rejects a blank reason with a MessageException
 * before OnSubmit runs. The header close icon and the Cancel button both call Close.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.POS.Cores;
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Extends;
using static DALLALIN.RMS.POS.Components.DallalinInput;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class FreeOrderDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
{
    /// <summary>
    /// Last id reported by the selector. It stays 0 until one is picked, and Submit sends it as is,
    /// because only the text is validated.
    /// </summary>
    private long reasonId;
    private string reasonText;

    /// <summary>
    /// The opener must set this, because Submit calls it directly. The callback gets the dialog
    /// itself as Sender, so it can reach the dialog once its own work is done.
    /// </summary>
    [Parameter]
    public Func<FreeOrderEventArgs, Task> OnSubmit { get; set; }

    public override async Task Submit()
    {
        await Invoke(async () =>
        {
            // Whitespace-only text counts as empty, so "  " is rejected. Throwing here leaves
            // OnSubmit uncalled.
            if (string.IsNullOrWhiteSpace(reasonText))
            {
                throw new MessageException("请输入免单原因！");
            }
            await OnSubmit(new FreeOrderEventArgs()
            {
                ReasonId = reasonId,
                ReasonText = reasonText,
                Sender = this
            });
        });
    }

    /// <summary>
    /// The renderer diffs the tree by sequence number, and each call site keeps its own constant
    /// number. Adding markup means using new numbers rather than shifting the existing ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal free-modal");
        builder.AddAttribute(2, "data-flag", "FreeOrderDialog");
        builder.AddAttribute(3, "b-q3f934a4qj");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header free-modal__header");
        builder.AddAttribute(6, "b-q3f934a4qj");
        builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-q3f934a4qj>免单</div>\r\n        ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        // The close icon and the Cancel button share Close, so dismissing the dialog either way
        // never reaches OnSubmit.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(11, "b-q3f934a4qj");
        builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-q3f934a4qj></i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n    ");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "m-modal__body free-modal__body");
        builder.AddAttribute(16, "b-q3f934a4qj");
        builder.OpenComponent<ReasonSelectComp>(17);
        // Two-way binding: the selector receives the current text and id and writes changes back
        // through the two callbacks. Because each callback is created with this as receiver, the
        // dialog re-renders after every change.
        builder.AddComponentParameter(18, "RType", ReasonTypeEnum.免单原因);
        builder.AddComponentParameter(19, "SelectedReasonText", reasonText);
        builder.AddComponentParameter(20, "SelectedReasonTextChanged", EventCallback.Factory.Create<string>(this, value => { reasonText = value; }));
        builder.AddComponentParameter(21, "SelectedReasonId", reasonId);
        builder.AddComponentParameter(22, "SelectedReasonIdChanged", EventCallback.Factory.Create<long>(this, value => { reasonId = value; }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(23, "\r\n    ");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "m-modal__footer");
        builder.AddAttribute(26, "b-q3f934a4qj");
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(29, "b-q3f934a4qj");
        builder.OpenElement(30, "button");
        builder.AddAttribute(31, "class", "m-modal__btn m-modal__btn--default free-modal__btn");
        builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(33, "b-q3f934a4qj");
        builder.AddMarkupContent(34, "取消");
        builder.CloseElement();
        builder.AddMarkupContent(35, "\r\n            ");
        builder.OpenElement(36, "button");
        builder.AddAttribute(37, "class", "m-modal__btn m-modal__btn--primary free-modal__btn");
        // This is the only button that leads to OnSubmit, and it passes through the blank-reason
        // check in Submit.
        builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
        builder.AddAttribute(39, "b-q3f934a4qj");
        builder.AddMarkupContent(40, "免单并结账");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
/// <summary>
/// Payload passed to OnSubmit. ReasonText is never blank here, but ReasonId can still be 0 if the
/// selector never reported an id.
/// </summary>
public class FreeOrderEventArgs
{
    public long ReasonId { get; set; }

    public string ReasonText { get; set; }

    public FreeOrderDialog Sender { get; set; }
}
