/*
 * Shows a modal listing enabled printers whose status is anything other than Normal, with a close
 * button and a link that replaces this modal with the full-screen printer management dialog.
 * OnInitializedAsync loads and filters the list into the printers field, and BuildRenderTree reads
 * that field to emit one card per printer or an empty-state message. Markup is built by hand with
 * RenderTreeBuilder, and every element carries the ScopeId attribute so scoped CSS applies.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Print;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages
{
    public class PrinterStatusDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Added as a valueless attribute on each element built here; it equals the attribute
        /// written inline in the AddMarkupContent strings, so isolated styles match both kinds of
        /// element.
        /// </summary>
        private const string ScopeId = "b-ipe2q1gnyq";

        /// <summary>
        /// Starts as an empty list so BuildRenderTree has a non-null list if Blazor renders while
        /// the load is still awaited.
        /// </summary>
        List<PrinterViewModel> printers = new();

        PrintService printService = new PrintService();

        protected override async Task OnInitializedAsync()
        {
            printers = await PrintService.GetAllPrinterList();

            // Keeps only printers with IsEnable equal to 1 and a status other than Normal. For
            // example, of three printers (one disabled, one enabled and Normal, one enabled with
            // another status), only the third remains.
            printers = printers.Where(x => x.IsEnable == 1 && x.PrinterStatus != BusinessLogicCommon.Enums.Print.PrinterStatus.Normal).ToList();


            await base.OnInitializedAsync();
        }

        private async Task ToPrinterManage()
        {
            // Closes this dialog first so the management dialog opens in its place rather than on
            // top of it.
            await Close();

            // Opens as a large, full-screen dialog, and no parameters are passed to
            // PrintIndexDialog.
            DialogCompOption dialogOpt = new DialogCompOption()
            {
                Size = Size.Large,
                FullScreen = true,//全屏
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object>()
                {

                }
            };

            #region 弹窗
            await AlertDialog.ShowDialog<PrintIndexDialog, DialogResult>(dialogOpt);
            #endregion
        }

        private async Task RepairClick()
        {
            await AlertDialog.ShowInfoMessage("开发中");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals, not counters, so Blazor's diff can match the
            // same frame across renders. The loop below reuses 20 to 51 for every printer.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal ps-modal");
            builder.AddAttribute(2, "data-flag", "PrinterStatusDialog");
            builder.AddAttribute(3, ScopeId);

            #region 标题
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, ScopeId);
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-ipe2q1gnyq>\r\n            异常打印机\r\n        </div>\r\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // Creating the EventCallback with this component as receiver makes the component
            // re-render after Close runs.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(11, ScopeId);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-ipe2q1gnyq></i>");
            builder.CloseElement();
            builder.CloseElement();
            #endregion

            builder.AddMarkupContent(13, "\r\n    ");

            #region 打印机列表
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body ps-modal__body");
            builder.AddAttribute(16, ScopeId);
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "printer-list");
            builder.AddAttribute(19, ScopeId);

            // A null or empty list goes to the else branch, which shows the empty-state
            // placeholder instead of cards.
            if (!IEnumerableExtend.IsNullOrEmpty(printers))
            {
                foreach (PrinterViewModel printer in printers)
                {
                    // The brand text comes from the enum's description. When that description is
                    // empty, the brand span below is skipped.
                    string brand = EnumExtend.GetDescription(printer.PrinterBrand);

                    builder.OpenElement(20, "div");
                    builder.AddAttribute(21, "class", "printer");
                    builder.AddAttribute(22, ScopeId);

                    builder.OpenElement(23, "div");
                    builder.AddAttribute(24, "class", "printer__info");
                    builder.AddAttribute(25, ScopeId);
                    builder.AddMarkupContent(26, "<div class=\"printer__img\" b-ipe2q1gnyq><img src=\"/images/print/printer_img.png\" b-ipe2q1gnyq></div>\r\n                            ");

                    builder.OpenElement(27, "div");
                    builder.AddAttribute(28, "class", "printer__name");
                    builder.AddAttribute(29, ScopeId);
                    builder.OpenElement(30, "div");
                    builder.AddAttribute(31, ScopeId);
                    builder.AddContent(32, printer.PrinterName);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.AddMarkupContent(33, "\r\n                            ");

                    builder.OpenElement(34, "div");
                    builder.AddAttribute(35, "class", "printer__desc");
                    builder.AddAttribute(36, ScopeId);
                    // Each span is written only when it has text, so the description line holds
                    // zero, one or two spans.
                    if (!StringExtend.IsNullOrEmpty(brand))
                    {
                        builder.OpenElement(37, "span");
                        builder.AddAttribute(38, ScopeId);
                        builder.AddContent(39, brand);
                        builder.CloseElement();
                    }
                    if (!StringExtend.IsNullOrEmpty(printer.TicketOutNameStr))
                    {
                        builder.OpenElement(40, "span");
                        builder.AddAttribute(41, ScopeId);
                        builder.AddContent(42, printer.TicketOutNameStr);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.AddMarkupContent(43, " \r\n                        ");

                    builder.OpenElement(44, "div");
                    builder.AddAttribute(45, "class", "printer__error");
                    builder.AddAttribute(46, ScopeId);
                    builder.OpenElement(47, "div");
                    builder.AddAttribute(48, ScopeId);
                    builder.AddMarkupContent(49, "<i class=\"iconfont icon-attention\" b-ipe2q1gnyq></i>\r\n                                ");
                    // The connection type and status descriptions are written back to back, with
                    // no separator, into the same div.
                    builder.AddContent(50, EnumExtend.GetDescription(printer.ConnectType));
                    builder.AddContent(51, EnumExtend.GetDescription(printer.PrinterStatus));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            else
            {
                builder.AddMarkupContent(52, "<div class=\"m-modal__empty print-empty\" b-ipe2q1gnyq><div class=\"m-modal__empty-text\" b-ipe2q1gnyq>暂无异常打印机</div></div>");
            }

            builder.CloseElement();
            builder.CloseElement();
            #endregion

            builder.AddMarkupContent(53, "\r\n    ");

            #region 底部
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "m-modal__footer");
            builder.AddAttribute(56, ScopeId);
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "ps-modal__footer-btn");
            builder.AddAttribute(59, ScopeId);
            builder.AddMarkupContent(60, "\r\n            前往 ");
            builder.OpenElement(61, "div");
            // Only this inner div is clickable; the text on either side of it is static markup.
            builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToPrinterManage()));
            builder.AddAttribute(63, ScopeId);
            builder.AddMarkupContent(64, "打印机管理查看");
            builder.CloseElement();
            builder.AddMarkupContent(65, " 全部打印设备\r\n        ");
            builder.CloseElement();
            builder.CloseElement();
            #endregion

            builder.CloseElement();
        }
    }
}
