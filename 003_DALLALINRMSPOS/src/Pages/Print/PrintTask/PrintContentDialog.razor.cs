/*
 * Shows a print ticket as an image preview inside a modal. On initialization it passes the
 * serialized content, printer id and template type to PrintPreviewService and keeps the returned
 * Base64 string. The render tree then places that string in an img inside the modal body, or
 * leaves the body empty when the string is blank.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Print.PrintTask;

public class PrintContentDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// 样式隔离作用域标识
    /// </summary>
    private const string CssScope = "b-ghpeun4ao2";

    /// <summary>
    /// 打印模板类型
    /// </summary>
    [Parameter]
    public PrintTicketType PrintTicketType { get; set; }

    /// <summary>
    /// 打印内容（Json模型,根据打印模板反序列化）
    /// </summary>
    [Parameter]
    public string PrintContent { get; set; }

    [Parameter]
    public long PrinterId { get; set; }

    /// <summary>
    /// Stays null until the preview call returns, so the image block is skipped on any render
    /// before then.
    /// </summary>
    private string bitmapBase64 { get; set; }


    protected override async Task OnInitializedAsync()
    {
        await Invoke(async () =>
        {
            bitmapBase64 = await PrintPreviewService.GetPrintRecordImageBase64(PrintContent, PrinterId, PrintTicketType);
            await Task.CompletedTask;
        }, null, null);
        // The base initialization runs only after the preview call has finished.
        await base.OnInitializedAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // 弹窗容器
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal print-modal");
        builder.AddAttribute(2, "data-flag", "PrintContentDialog");
        // The name-only AddAttribute emits CssScope as a valueless attribute so scoped stylesheet
        // rules match; each element repeats it.
        builder.AddAttribute(3, CssScope);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__body print-modal__body");
        builder.AddAttribute(6, CssScope);

        // 预览图片
        if (!string.IsNullOrWhiteSpace(bitmapBase64))
        {
            // Sequence numbers stay fixed inside the conditional so the renderer's diff can match
            // the image block across renders.
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "print-modal__img j-mouse-y-scroll j-wheel-y-scroll");
            builder.AddAttribute(9, CssScope);

            builder.OpenElement(10, "img");
            // The string is used verbatim as the src, so it must already be a form the browser
            // accepts as an image URL.
            builder.AddAttribute(11, "src", bitmapBase64);
            builder.AddAttribute(12, CssScope);
            builder.CloseElement();

            builder.CloseElement();
        }

        // Closes the body, then the outer container, in reverse order of opening.
        builder.CloseElement();
        builder.CloseElement();
    }
}
