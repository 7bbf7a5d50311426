/*
 * Asks the user to confirm reversing (red-flushing) invoices for one order. The order type, order
 * id, invoice type and record ids all come in as parameters. On confirm it builds one request from
 * them, runs the service call and the optional callback inside the base dialog's loading wrapper,
 * and then closes with DialogResult.Yes. Cancel closes with DialogResult.Close and makes no
 * service call.
 */
using DALLALIN.RMS.Business.Services.Invoice;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Models.Enums.Invoice;
using DALLALIN.RMS.Models.ViewModels.Invoice;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Order;

public class InvoiceFlushRedDialog : BaseDialog<DialogResult>
{   
    private const string Scope = "b-597s6utq2x";

    /// <summary>
    /// 发票订单类型
    /// </summary>
    [Parameter]
    public InvoiceOrderType OrderType { get; set; }
    
    /// <summary>
    /// 订单id
    /// </summary>
    [Parameter]
    public long OrderId { get; set; }
    
    /// <summary>
    /// 发票类型
    /// </summary>
    [Parameter]
    public InvoiceType InvoiceType { get; set; }

    /// <summary>
    /// 发票id
    /// </summary>
    [Parameter]
    public List<long> InvoiceRecordIds { get; set; }
    
    /// <summary>
    /// Optional hook that is awaited with OrderId once the reversal call has completed, so the
    /// opener can refresh that order.
    /// </summary>
    [Parameter]
    public Func<long, Task>? InvoiceFlushRedCallBack { get; set; }
    /// <summary>
    /// 取消
    /// </summary>
    /// <returns></returns>
    private async Task OnCancel()
    {
        // Ends the dialog without contacting the invoice service.
        await Close(DialogResult.Close);
    }

    /// <summary>
    /// 确认
    /// </summary>
    /// <returns></returns>
    private async Task OnConfirm()
    {
        // A new service instance is created on each confirm. The request simply copies the four
        // parameters, and InvoiceRecordIds is passed through as the same list reference.
        var serivce = new InvoiceService();
        InvoiceFlushRedRequestVModel param = new InvoiceFlushRedRequestVModel()
        {
            OrderType = OrderType,
            OrderId = OrderId,
            InvoiceType = InvoiceType,
            InvoiceRecordIds = InvoiceRecordIds
        };
        
        // The service call and the callback run in sequence inside the wrapper, so the callback
        // only starts after InvoiceFlushRed's task has finished.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            await serivce.InvoiceFlushRed(param);
            // Skips the refresh when no callback was supplied.
            if (InvoiceFlushRedCallBack != null)
                await InvoiceFlushRedCallBack?.Invoke(OrderId);
        });

        // Reached only after the awaited wrapper returns. If the wrapper throws, the dialog is not
        // closed with Yes.
        await Close(DialogResult.Yes);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal m-modal--confirm");
        builder.AddAttribute(2, Scope);
        // Static header containing only the confirmation question, with the scope attribute
        // written directly into the markup string.
        builder.AddMarkupContent(3, "<div class=\"m-modal__header\" b-597s6utq2x><div class=\"m-modal__title\" b-597s6utq2x>确定冲红发票?</div></div>\r\n    ");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__footer");
        builder.AddAttribute(6, Scope);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(9, Scope);
        builder.OpenElement(10, "button");
        builder.AddAttribute(11, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddAttribute(13, Scope);
        builder.AddMarkupContent(14, "取消");
        builder.CloseElement();
        builder.AddMarkupContent(15, "\r\n            ");
        builder.OpenElement(16, "button");
        builder.AddAttribute(17, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConfirm));
        builder.AddAttribute(19, Scope);
        builder.AddMarkupContent(20, "确定");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
