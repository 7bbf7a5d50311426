/*
 * Shows a modal for changing a dish's price. It displays the dish name, the current sale price and
 * the spec name, and collects a new decimal price between 0 and 99999.99. OnInitializedAsync asks
 * Dish for the sale info of Spec and seeds price with that sale price, so the input opens on the
 * current price. The input's ValueChanged callback keeps price current, and Submit closes the
 * dialog with the converted value. Enter in the input and the confirm button both reach Submit,
 * while cancel and the header close button call Close with no value.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class InputRandomPriceDialog : BaseDialog<decimal?>
{
    /// <summary>
    /// Added as a valueless attribute on each element and embedded in raw markup strings. New
    /// elements need it to match the scoped styles.
    /// </summary>
    private const string Scope = "b-aifyu6wlns";

    /// <summary>
    /// Must be set before initialization: OnInitializedAsync calls GetSaleInfo on it without a null
    /// check, although rendering tolerates null.
    /// </summary>
    [Parameter]
    public DishPriceModel Dish { get; set; }
    [Parameter]
    public DishSpecModel Spec { get; set; }
    private string price;
    private DallalinInput inputComp;
    /// <summary>
    /// Result of Dish.GetSaleInfo(Spec), read once during initialization. Its SalePrice seeds price
    /// and is shown in the dish info.
    /// </summary>
    private DishSpecSaleResult specResult;
    protected override Task OnInitializedAsync()
    {
        specResult = Dish.GetSaleInfo(Spec);
        // decimal.ToString keeps the stored scale and follows the current culture. For example,
        // 12.50m becomes "12.50" where the separator is a dot.
        price = specResult.SalePrice.ToString();
        return base.OnInitializedAsync();
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Runs once. After a 100 ms pause, the input is focused rather than having its text
        // selected. The step is skipped if the reference was never captured.
        if (firstRender)
        {
            await Task.Delay(100);
            if (inputComp is not null)
            {
                await inputComp.FocusAsync();
            }
        }
    }

    /// <summary>
    /// Given to the keyboard as BeforSendKey. It asks the JavaScript function isTextFoucs whether a
    /// text field has focus and, if not, focuses inputComp, without a null check.
    /// </summary>
    private async Task OnBeforSendKey()
    {

        await Invoke(async () =>
         {
             var isFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
             if (!isFoucs)
             {
                 await inputComp.FocusAsync();
             }
             return;
         });
    }
    public Task ValueChanged(string value)
    {
        this.price = value;
        return Task.CompletedTask;
    }

    /// <summary>
    /// The text is converted by TryConvertUtil.ToDecimal with 0m as its second argument. No range
    /// check runs here; the bounds are given only to the input.
    /// </summary>
    public override async Task Submit()
        => await Close(TryConvertUtil.ToDecimal(price, 0m));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Falls back to an empty name only when Dish itself is null. The inner Dish is read
        // without a check.
        var dishName = Dish?.Dish.DishName ?? "";

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
        builder.AddAttribute(2, "data-flag", nameof(InputRandomPriceDialog));
        builder.AddAttribute(3, Scope);
        {
            // header
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, Scope);
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "m-modal__title");
                builder.AddAttribute(9, Scope);
                // The title is fixed text followed by the dish name.
                builder.AddMarkupContent(10, "\r\n            改价-");
                builder.AddContent(11, dishName);
                builder.CloseElement();

                builder.AddMarkupContent(12, "\r\n        ");

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "m-modal__close-btn");
                builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Close));
                builder.AddAttribute(16, Scope);
                builder.AddMarkupContent(17, $"<i class=\"iconfont icon-modal-close\" {Scope}></i>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(18, "\r\n    ");

            // body
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "m-modal__body");
            builder.AddAttribute(21, Scope);
            {
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "dish-info");
                builder.AddAttribute(24, Scope);
                {
                    builder.OpenElement(25, "div");
                    builder.AddAttribute(26, "class", "dish-info__name");
                    builder.AddAttribute(27, Scope);
                    builder.AddContent(28, dishName);
                    builder.CloseElement();

                    builder.AddMarkupContent(29, "\r\n            ");

                    builder.OpenElement(30, "div");
                    builder.AddAttribute(31, "class", "dish-info__price");
                    builder.AddAttribute(32, Scope);
                    {
                        builder.OpenElement(33, "span");
                        builder.AddAttribute(34, Scope);
                        // Shows the sale price found at initialization, not the edited price. It
                        // shows 0 when specResult is null.
                        builder.AddContent(35, specResult?.SalePrice ?? 0m);
                        builder.CloseElement();

                        builder.AddMarkupContent(36, "\r\n                ");

                        builder.OpenElement(37, "span");
                        builder.AddAttribute(38, Scope);
                        // Spec name, or empty when Spec is null.
                        builder.AddContent(39, Spec?.SpecName ?? "");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.AddMarkupContent(40, "\r\n        ");

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "m-keypad-input m-keyboard-modal__keypad-input");
                builder.AddAttribute(43, Scope);
                {
                    builder.OpenElement(44, "div");
                    builder.AddAttribute(45, "class", "m-keypad-input__content");
                    builder.AddAttribute(46, Scope);
                    {
                        builder.OpenComponent<DallalinInput>(47);
                        builder.AddComponentParameter(48, "Class", "m-keypad-input__dallalin-stepper");
                        builder.AddComponentParameter(49, "PlaceHolder", "请输入价格");
                        builder.AddComponentParameter(50, "IsAutoFocus", true);
                        // Enter inside the input submits directly. The keyboard below gets no
                        // OnEnter.
                        builder.AddComponentParameter(51, "OnEnterAsync", EventCallback.Factory.Create(this, (Func<Task>)Submit));
                        builder.AddComponentParameter(52, "InputType", DallalinInput.DallalinInputType.Decimal);
                        builder.AddComponentParameter(53, "Min", "0");
                        builder.AddComponentParameter(54, "KeyBoardType", KeyBoardType.Null);
                        // Fixed bounds of 0 and 99999.99, handed to the input as strings.
                        builder.AddComponentParameter(55, "Max", "99999.99");
                        builder.AddComponentParameter(56, "ShowClear", true);
                        builder.AddComponentParameter(57, "Value", price);
                        // Created with this as receiver, so the dialog re-renders after each
                        // change and Value carries the new text back.
                        builder.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<string>(this, value => price = value));
                        builder.AddComponentReferenceCapture(59, component => inputComp = (DallalinInput)component);
                        builder.CloseComponent();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.AddMarkupContent(60, "\r\n        ");

                builder.OpenComponent<NumberKeyboardCompForSystem>(61);
                builder.AddComponentParameter(62, "Class", "m-keyboard-modal__keyboard");
                builder.AddComponentParameter(63, "BeforSendKey", (Func<Task>)OnBeforSendKey);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.AddMarkupContent(64, "\r\n    ");

            // footer
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "m-modal__footer");
            builder.AddAttribute(67, Scope);
            {
                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "m-modal__btns m-modal__btns--avg");
                builder.AddAttribute(70, Scope);
                {
                    builder.OpenElement(71, "button");
                    builder.AddAttribute(72, "class", "m-modal__btn m-modal__btn--default");
                    // Cancel calls the parameterless Close, so no price is returned.
                    builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Close));
                    builder.AddAttribute(74, Scope);
                    builder.AddMarkupContent(75, "取消");
                    builder.CloseElement();

                    builder.AddMarkupContent(76, "\r\n            ");

                    builder.OpenElement(77, "button");
                    builder.AddAttribute(78, "class", "m-modal__btn m-modal__btn--primary");
                    // A plain button with no disabled state, so Submit can run with any text,
                    // including empty text.
                    builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Submit));
                    builder.AddAttribute(80, Scope);
                    builder.AddMarkupContent(81, "确定");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
