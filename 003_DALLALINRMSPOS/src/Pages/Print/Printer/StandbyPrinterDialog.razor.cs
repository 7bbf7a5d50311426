/*
 * Lets the user pick a standby printer for the printer passed in as PrinterVModel, or choose none.
 * On initialization it loads the printer list, drops the printer itself, and keeps only printers
 * of the same label or non-label kind. The field checkPrinterId holds the current choice and
 * starts from the model's saved StandbyPrinterId. Clicking an entry changes that field and the
 * re-render moves the highlight. Save writes the id and its matching name back into PrinterVModel
 * and closes with DialogResult.Yes, while Cancel leaves the model untouched; PrinterVModel must be
 * set before the component initializes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Print.Printer
{
    /// <summary>
    /// 备用打印机弹窗
    /// </summary>
    public class StandbyPrinterDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Added as a bare attribute to every element and written into the header markup, so styles
        /// keyed to it match each element of this dialog.
        /// </summary>
        private const string Scope = "b-4lqfvgqlrz";

        /// <summary>
        /// 打印机ViewModel
        /// </summary>
        [Parameter]
        public PrinterViewModel? PrinterVModel { get; set; }


        /// <summary>
        /// Zero means no standby printer; the "不使用备用打印机" entry sets it and is highlighted when it
        /// holds.
        /// </summary>
        private long checkPrinterId;
        private DALLALIN.RMS.Business.Services.Print.PrintService printService = new ();
        /// <summary>
        /// Holds the filtered candidates; Save also searches it to turn the chosen id into a name.
        /// </summary>
        private List<PrinterViewModel> allPrinterVModels { get; set; } = new List<PrinterViewModel>();

        protected override async Task OnInitializedAsync()
        {

            await Invoke(async () =>{
                // Seeding from the saved standby id makes the current choice appear selected when
                // the dialog opens.
                checkPrinterId = PrinterVModel!.StandbyPrinterId;
                allPrinterVModels = await DALLALIN.RMS.Business.Services.Print.PrintService.GetAllPrinterList();
                // Removing the printer itself keeps it from being chosen as its own standby.
                allPrinterVModels = allPrinterVModels.Where(x => x.PrinterId != PrinterVModel.PrinterId).ToList();
                // Label printers pair only with label printers, and every other type only with
                // non-label printers; for example, a label printer's list holds only other label
                // printers.
                if (PrinterVModel.PrinterType == PrinterType.Label)
                {
                    allPrinterVModels = allPrinterVModels.Where(x => x.PrinterType == PrinterType.Label).ToList();
                }
                else
                {
                    allPrinterVModels = allPrinterVModels.Where(x => x.PrinterType != PrinterType.Label).ToList();
                }
                await Task.CompletedTask;
            }, null, null);

            await base.OnInitializedAsync();
        }

        private async Task CheckedPrinter(long id)
        {
            // Only the field changes here; the event callback created with this component as
            // receiver re-renders it, which moves the "selected" class.
            checkPrinterId = id;
            await Task.CompletedTask;
        }

        private async Task Save()
        {
            PrinterVModel!.StandbyPrinterId = checkPrinterId;
            // Any id not in the filtered list, such as 0 for none or a saved id whose printer is
            // no longer listed, gets the name "无", while the id itself is still stored unchanged.
            PrinterVModel.StandbyPrinterName = allPrinterVModels.FirstOrDefault(x => x.PrinterId == checkPrinterId)?.PrinterName ?? "无";
            // Closing with Yes lets the caller tell a save apart from a cancel.
            await Close(DialogResult.Yes);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal standby-printer-modal");
            builder.AddAttribute(2, "data-flag", "StandbyPrinterDialog");
            builder.AddAttribute(3, Scope);
            builder.AddMarkupContent(4, "<div class=\"m-modal__header\" " + Scope + "><div class=\"m-modal__title\" " + Scope + ">选择备用打印机</div></div>\r\n    ");

            // 弹窗主体
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-modal__body standby-printer-modal__body");
            builder.AddAttribute(7, Scope);
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "main");
            builder.AddAttribute(10, Scope);

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "main__header");
            builder.AddAttribute(13, Scope);
            builder.OpenElement(14, "div");
            // Setting the class from the field on every render keeps exactly one entry highlighted
            // when the id matches.
            builder.AddAttribute(15, "class", "printer " + (checkPrinterId == 0L ? "selected" : ""));
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CheckedPrinter(0L)));
            builder.AddAttribute(17, Scope);
            builder.AddMarkupContent(18, " 不使用备用打印机");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(19, "\r\n            ");

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "main__body");
            builder.AddAttribute(22, Scope);
            // Sequence numbers inside the loop stay fixed per position rather than counting up per
            // item, and with no keys the renderer matches entries by their order.
            foreach (var item in allPrinterVModels)
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "printer " + (item.PrinterId == checkPrinterId ? "selected" : ""));
                // A C# foreach gives each iteration its own item variable, so each handler selects
                // its own printer's id.
                builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CheckedPrinter(item.PrinterId)));
                builder.AddAttribute(26, Scope);

                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "printer__name");
                builder.AddAttribute(29, Scope);
                builder.AddContent(30, item.PrinterName);
                builder.CloseElement();
                builder.AddMarkupContent(31, "\r\n                        ");

                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "printer__desc");
                builder.AddAttribute(34, Scope);
                builder.OpenElement(35, "span");
                builder.AddAttribute(36, Scope);
                // Brand, connection type and paper type are each shown in their own span through
                // GetDescription.
                builder.AddContent(37, item.PrinterBrand.GetDescription());
                builder.CloseElement();
                builder.AddMarkupContent(38, "\r\n                            ");
                builder.OpenElement(39, "span");
                builder.AddAttribute(40, Scope);
                builder.AddContent(41, item.ConnectType.GetDescription());
                builder.CloseElement();
                builder.AddMarkupContent(42, "\r\n                            ");
                builder.OpenElement(43, "span");
                builder.AddAttribute(44, Scope);
                builder.AddContent(45, item.PaperType.GetDescription());
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
            // These three calls close the list body, the main block and the modal body, in that
            // order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(46, "\r\n    ");

            // 弹窗底部按钮
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "m-modal__footer");
            builder.AddAttribute(49, Scope);
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(52, Scope);

            builder.OpenElement(53, "button");
            builder.AddAttribute(54, "class", "m-modal__btn m-modal__btn--default");
            // Cancel only closes; PrinterVModel keeps its earlier values because only Save writes
            // to it.
            builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(56, Scope);
            builder.AddMarkupContent(57, "取消");
            builder.CloseElement();
            builder.AddMarkupContent(58, "\r\n            ");

            builder.OpenElement(59, "button");
            builder.AddAttribute(60, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Save()));
            builder.AddAttribute(62, Scope);
            builder.AddMarkupContent(63, "保存");
            builder.CloseElement();

            // These close the button row, the footer and the root modal element opened first.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
