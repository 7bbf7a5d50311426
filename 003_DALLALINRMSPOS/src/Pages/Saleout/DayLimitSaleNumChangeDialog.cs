/*
 * A modal dialog lets the operator change the cycle sale number of a sale-out record, using an
 * integer input and an on-screen number keyboard. The number is copied into a local string when
 * the dialog initializes, and the input binds to that string both ways. After the first render,
 * the input's whole text is selected. Each keyboard key first runs a check that puts focus back on
 * the input. Submit writes the string back to the record, saves it through the sale-out service
 * and closes the dialog with Yes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Services.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.Saleout;

public class DayLimitSaleNumChangeDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Added with no value to every element so that rules scoped to this attribute name apply to
    /// the dialog's markup.
    /// </summary>
    private const string CssScope = "b-y1joygg37u";

    [Parameter]
    public SaleOutVModel SaleoutData { get; set; }

    private DallalinInput? inputComp;
    /// <summary>
    /// The edited text lives here rather than in SaleoutData, so leaving through Close changes
    /// nothing on the record.
    /// </summary>
    private string? cycleSaleNum;

    protected override Task OnInitializedAsync()
    {
        cycleSaleNum = SaleoutData.CycleSaleNum.ToString("g0");
        return base.OnInitializedAsync();
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // Waits 100 ms after the first render before selecting the text, so typing replaces
            // the shown number instead of appending to it.
            await Task.Delay(100);
            // The reference is assigned by the capture in BuildRenderTree, so it is checked before
            // use.
            if (inputComp is not null)
            {
                await inputComp.SelectAllTextAsync();
            }
        }
    }
    /// <summary>
    /// 发送键值到屏幕
    /// </summary>
    private async Task OnBeforSendKey()
    {
        await this.Invoke(async () =>
        {
            // Calls a JavaScript function named isTextFoucs that must exist on the page; when it
            // returns false, focus moves back to the input so the key lands there.
            var isTextFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
            if (!isTextFoucs)
            {
                await inputComp.FocusAsync();
            }
        });
    }

    public override async Task Submit()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // Converts the bound string back to a decimal only at submit time, after any keyboard
            // edits.
            SaleoutData.CycleSaleNum = cycleSaleNum.ToDecimal();

            await new SaleoutService().SaveSaleout(SaleoutData, null, false);
            // Runs only after the save has been awaited, so the dialog stays open while the save
            // is in progress.
            await Close(DialogResult.Yes);
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed constants, as Blazor's render-tree diffing expects;
        // reordering elements means renumbering them.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
        builder.AddAttribute(2, "data-flag", "DayLimitSaleNumChangeDialog");
        builder.AddAttribute(3, CssScope);

        // 标题栏
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, CssScope);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-modal__title");
        builder.AddAttribute(9, CssScope);
        builder.AddContent(10, "限售修改");
        builder.CloseElement();
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "m-modal__close-btn");
        // Both this close icon and the Cancel button call Close without a result, and neither
        // touches SaleoutData.
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(14, CssScope);
        builder.OpenElement(15, "i");
        builder.AddAttribute(16, "class", "iconfont icon-modal-close");
        builder.AddAttribute(17, CssScope);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // 输入区与数字键盘
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "m-modal__body");
        builder.AddAttribute(20, CssScope);
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "m-keypad-input m-keyboard-modal__keypad-input");
        builder.AddAttribute(23, CssScope);
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "m-keypad-input__content");
        builder.AddAttribute(26, CssScope);
        builder.OpenComponent<DallalinInput>(27);
        builder.AddComponentParameter(28, "Class", "m-keypad-input__dallalin-stepper");
        // Limits the integer input to the range 0 to 99999999.
        builder.AddComponentParameter(29, "Min", "0");
        builder.AddComponentParameter(30, "Max", "99999999");
        builder.AddComponentParameter(31, "IsAutoFocus", true);
        builder.AddComponentParameter(32, "ShowClear", true);
        builder.AddComponentParameter(33, "InputType", DallalinInput.DallalinInputType.Int);
        builder.AddComponentParameter(34, "KeyBoardType", KeyBoardType.Null);
        builder.AddComponentParameter(35, "UseInputEvent", true);
        builder.AddComponentParameter(36, "Value", cycleSaleNum);
        // Keeps cycleSaleNum in step with the input, so Submit reads the latest text.
        builder.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, value => cycleSaleNum = value));
        // Stores the rendered input instance, which OnAfterRenderAsync and OnBeforSendKey both
        // use.
        builder.AddComponentReferenceCapture(38, component => inputComp = (DallalinInput)component);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenComponent<NumberKeyboardCompForSystem>(39);
        builder.AddComponentParameter(40, "Class", "m-keyboard-modal__keyboard");
        // Hands OnBeforSendKey to the keyboard as its BeforSendKey callback.
        builder.AddComponentParameter(41, "BeforSendKey", new Func<Task>(OnBeforSendKey));
        builder.CloseComponent();
        builder.CloseElement();

        // 按钮栏
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "m-modal__footer");
        builder.AddAttribute(44, CssScope);
        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(47, CssScope);
        builder.OpenElement(48, "button");
        builder.AddAttribute(49, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(51, CssScope);
        builder.AddContent(52, "取消");
        builder.CloseElement();
        builder.OpenElement(53, "button");
        builder.AddAttribute(54, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
        builder.AddAttribute(56, CssScope);
        builder.AddContent(57, "确定");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
