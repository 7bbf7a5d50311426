/*
 * A Blazor dialog lists every printer connection type as a clickable card and keeps one of them
 * selected, with network selected at the start. The next button then opens a follow-up dialog that
 * depends on the selected type. When the follow-up dialog returns anything other than No, this
 * dialog closes and passes that result on to its caller. The markup is built by hand in
 * BuildRenderTree, and every element carries the scope attribute so the scoped styles apply to it.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Print.Printer
{
    /// <summary>
    /// 选择打印机连接方式
    /// </summary>
    public partial class ChoicePrinterConnectTypeDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Added as a valueless attribute to each element and written into each raw markup string,
        /// because scoped CSS only matches elements that carry this attribute.
        /// </summary>
        private const string CssScope = "b-sv2jaemg7c";

        /// <summary>
        /// The type NextStep acts on and the card that is highlighted; only OnInitializedAsync and
        /// Checked change it.
        /// </summary>
        private PrinterConnectType CheckedPrinterConnectType;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Cards are rendered in the order this list returns, one card for each enum value.
            printerConnectTypeList = EnumUtil.GetEnumList<PrinterConnectType>();
            // Network is preselected no matter where it sits in the list, so NextStep always has a
            // type even if the user never clicks a card.
            CheckedPrinterConnectType = PrinterConnectType.Net;
        }

        /// <summary>
        /// 连接类型 List
        /// </summary>
        private List<PrinterConnectType> printerConnectTypeList { get; set; } = new List<PrinterConnectType>();

        /// <summary>
        /// 选择打印机连接方式
        /// </summary>
        /// <param name="printerConnectType"></param>
        private void Checked(PrinterConnectType printerConnectType)
        {
            // Clicking a card in BuildRenderTree triggers a re-render, which moves the "selected"
            // class to the clicked card.
            CheckedPrinterConnectType = printerConnectType;
        }

        /// <summary>
        /// 点击返回按钮
        /// </summary>
        /// <returns></returns>
        private async Task GoBack()
        {
            // Both the header back arrow and the footer cancel button come here, so they behave
            // the same way.
            await Close();
        }

        /// <summary>
        /// 下一步
        /// </summary>
        /// <returns></returns>
        private async Task NextStep()
        {
            // The title is built from the selected type's description, so a different description
            // text changes the edit dialog's heading.
            string title = "确认" + CheckedPrinterConnectType.GetDescription() + "信息";

            PrinterViewModel printerVModel = new PrinterViewModel();
            printerVModel.ConnectType = CheckedPrinterConnectType;
            // New printers created from this path always start as receipt printers.
            printerVModel.PrinterType = PrinterType.Receipt;

            // Network goes straight to the edit form with a prefilled view model. Every other
            // type, such as USB or driver, first goes to an intermediate dialog that receives only
            // the type.
            if (printerVModel.ConnectType == PrinterConnectType.Net)
            {
                DialogCompOption dialogOption = new DialogCompOption()
                {
                    Title = title,
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object?>()
                    {
                        ["PrinterVModel"] = printerVModel
                    }
                };
                DialogResult ret = await AlertDialog.ShowDialog<EditPrinterDialog, DialogResult>(dialogOption);
                // If the result is No, this dialog stays open so the user can pick another type.
                // Any other result closes it and forwards that result unchanged.
                if (ret != DialogResult.No)
                {
                    await Close(ret);
                }
            }
            else
            {
                DialogCompOption dialogOption = new DialogCompOption()
                {
                    Title = "添加打印机",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object?>()
                    {
                        ["PrinterConnectType"] = CheckedPrinterConnectType,
                    }
                };
                // That dialog gets the raw connect type instead of a view model, so it has to
                // build its own printer data.
                DialogResult ret = await AlertDialog.ShowDialog<ChoiceUsbOrDrivePrinterDialog, DialogResult>(dialogOption);
                if (ret != DialogResult.No)
                {
                    await Close(ret);
                }
            }
        }

        /// <summary>
        /// Sequence numbers are literal constants tied to each source position. The loop reuses
        /// 24–40 for each card, which is the pattern Blazor's diffing expects, so renumbering
        /// breaks efficient updates.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal connect-type-modal");
            builder.AddAttribute(2, "data-flag", "ChoicePrinterConnectTypeDialog");
            builder.AddAttribute(3, CssScope);

            // 头部
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "connect-type-modal__btn-back");
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
            builder.AddAttribute(10, CssScope);
            builder.AddMarkupContent(11, "<i class=\"iconfont icon-back\" " + CssScope + "></i>");
            builder.CloseElement();

            builder.AddMarkupContent(12, "<div class=\"m-modal__title\" " + CssScope + ">选择打印机连接方式</div>");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-modal__close-btn");
            // The close icon calls Close without a result, while the back arrow goes through
            // GoBack; both end in the same call.
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddAttribute(16, CssScope);
            builder.AddMarkupContent(17, "<i class=\"iconfont icon-modal-close\" " + CssScope + "></i>");
            builder.CloseElement();

            builder.CloseElement();

            // 连接方式列表
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "m-modal__body connect-type-modal__body");
            builder.AddAttribute(20, CssScope);

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "printer-list j-mouse-y-scroll j-wheel-y-scroll");
            builder.AddAttribute(23, CssScope);

            foreach (PrinterConnectType item in printerConnectTypeList)
            {
                builder.OpenElement(24, "div");
                // For the selected card this gives "printer selected"; for the others it gives
                // "printer " with a harmless trailing space.
                builder.AddAttribute(25, "class", "printer " + (item == CheckedPrinterConnectType ? "selected" : ""));
                // The foreach variable is fresh on each pass, so each card's lambda captures its
                // own type and not the last one in the list.
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Checked(item)));
                builder.AddAttribute(27, CssScope);

                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "printer__img");
                builder.AddAttribute(30, CssScope);
                builder.OpenElement(31, "img");
                // The image path is "images/print/" followed by the icon file name for that type.
                builder.AddAttribute(32, "src", "images/print/" + GetPrintConnectTypeIconName(item));
                builder.AddAttribute(33, CssScope);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "printer__name");
                builder.AddAttribute(36, CssScope);
                builder.AddContent(37, item.GetDescription());
                builder.CloseElement();

                // These three checks are separate, so a type that matches none of them gets a card
                // with no description line.
                if (item == PrinterConnectType.Net)
                {
                    builder.AddMarkupContent(38, "<div class=\"printer__desc\" " + CssScope + ">常用于打印后厨票据</div>");
                }
                if (item == PrinterConnectType.Usb)
                {
                    builder.AddMarkupContent(39, "<div class=\"printer__desc\" " + CssScope + ">常用于前厅票据和标签</div>");
                }
                if (item == PrinterConnectType.Driver)
                {
                    builder.AddMarkupContent(40, "<div class=\"printer__desc\" " + CssScope + ">需要先安装驱动</div>");
                }

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();

            // 底部按钮
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "m-modal__footer");
            builder.AddAttribute(43, CssScope);

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(46, CssScope);

            builder.OpenComponent<Button>(47);
            builder.AddAttribute(48, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
            builder.AddAttribute(50, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddMarkupContent(51, "取消")));
            builder.CloseComponent();

            builder.OpenComponent<Button>(52);
            builder.AddAttribute(53, "class", "m-modal__btn m-modal__btn--primary");
            // The primary button runs NextStep; the default button to its left cancels through
            // GoBack.
            builder.AddAttribute(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NextStep));
            builder.AddAttribute(55, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddMarkupContent(56, "下一步")));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

    }
}
