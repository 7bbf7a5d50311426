/*
 * Provides a Blazor text box backed by a JavaScript module that filters edits by input kind,
 * raises ValueChanged and drives a shared on-screen keyboard. Edits pass through the CurrentValue
 * setter, which rejects invalid text by returning before Value is assigned. OnInitializedAsync
 * adds browser-side limits for decimals, and InvokeInitAsync then resolves the keyboard type and
 * hands the script an interop reference and the names of the two JSInvokable callbacks.
 * ShowKeyboard and HideKeyboard broadcast FULL_KEYBOARD_VISIBLE_CHANGED through MsgEvent.
 * DisposeAsync hides the keyboard before setting IsDisposed, and that flag afterwards blocks the
 * callbacks and every JS call.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Components;

[ModuleAutoLoader(null, JSObjectReference = true)]
public partial class DallalinInput : BaseModuleComp
{
    #region Param

    [Parameter] public string? Class { get; set; }

    /// <summary>
    /// 有清除按钮 false
    /// </summary>
    [Parameter]
    public bool ShowClear { get; set; }

    /// <summary>
    /// 是否显示键盘按钮
    /// </summary>
    [Parameter]
    public bool ShowKeyBoard { get; set; }

    /// <summary>
    /// 弹出键盘位置 上  下
    /// </summary>
    [Parameter]
    public KeyboardPosition KeyboardPosition { get; set; }

    /// <summary>
    /// 弹出键盘水平位置 偏移量
    /// </summary>
    [Parameter]
    public int PositionOffsetX { get; set; }

    /// <summary>
    /// 只读 false
    /// </summary>    
    [Parameter]
    public bool Readonly { get; set; }

    /// <summary>
    /// 按下Enter事件 null
    /// </summary>
    [Parameter]
    public EventCallback OnEnterAsync { get; set; }

    /// <summary>
    /// 获得焦点
    /// </summary>
    [Parameter]
    public EventCallback<DallalinInput> OnFocusInAsync { get; set; }

    /// <summary>
    /// 禁用 false
    /// </summary>
    [Parameter]
    public bool IsDisabled { get; set; }

    /// <summary>
    /// 文本改变方式  Change 时触发 Input 立刻触发 false
    /// </summary>
    [Parameter]
    public bool UseInputEvent { get; set; }

    /// <summary>
    /// 是否自动获得焦点 false
    /// </summary>
    [Parameter]
    public bool IsAutoFocus { get; set; }

    [Parameter] public bool IsPassword { get; set; }

    [Parameter] public string? PlaceHolder { get; set; }

    /// <summary>
    /// 输入框类型 text
    /// </summary>
    [Parameter]
    public DallalinInputType InputType { get; set; } = DallalinInputType.Text;

    /// <summary>
    /// InputType不为Text时有意义 最小值 null
    /// </summary>
    [Parameter]
    public string? Min { get; set; }

    /// <summary>
    /// InputType不为Text时有意义 最大值 null
    /// </summary>
    [Parameter]
    public string? Max { get; set; }

    /// <summary>
    /// InputType不为Text时有意义 步长 1
    /// </summary>
    [Parameter]
    public string? Step { get; set; }

    [Parameter]
    public int DecimalDigit { get; set; } = 2;

    [Parameter]
    public int MaxLength { get; set; } = 100;

    /// <summary>
    /// InputType不为Text时有意义 显示加减按钮 false
    /// </summary>
    [Parameter]
    public bool ShowButton { get; set; }

    /// <summary>
    /// 清楚按钮按下后执行 
    /// </summary>
    [Parameter]
    public EventCallback AfterOnClear { get; set; }

    /// <summary>
    /// 强制禁用自动键盘
    /// </summary>
    [Parameter]
    public bool ForceDisabledAutoKeybord { get; set; }

    /// <summary>
    /// 键盘类型
    /// </summary>
    [Parameter]
    public KeyBoardType KeyBoardType { get; set; } = KeyBoardType.Auto;

    [Parameter] public EventCallback<string> ValueChanged { get; set; }

    #endregion

    public bool IsDisposed { get; set; }

    [Parameter]
    public string Value { get; set; } = string.Empty;

    /// <summary>
    /// Each branch that accepts input assigns Value and calls OnValueChanged, and every rejection
    /// simply returns, so Value keeps its previous text.
    /// </summary>
    public string CurrentValue
    {
        get => Value;
        set
        {
            if (InputType == DallalinInputType.Text)
            {
                Value = value;
                OnValueChanged();
                return;
            }

            if (InputType == DallalinInputType.Int)
            {
                if (value.IsNullOrWhiteSpace())
                {
                    Value = value;
                    OnValueChanged();
                    return;
                }

                // The -1 given here is the marker checked on the next line, so any text that
                // converts to -1 is treated as invalid.
                var val = TryConvertUtil.ToInt(value, -1);
                if (val == -1)
                {
                    return;
                }

                if (!Max.IsNullOrWhiteSpace())
                {
                    // Max and Min are parsed with 1 as the fallback, so a bound that does not
                    // parse acts as 1.
                    if (val > TryConvertUtil.ToInt(Max, 1))
                    {
                        return;
                    }
                }

                if (!Min.IsNullOrWhiteSpace())
                {
                    if (val < TryConvertUtil.ToInt(Min, 1))
                    {
                        return;
                    }
                }

                // Leading zeros are removed only when there is more than one character: "007"
                // becomes "7", "0" stays "0", and "00" becomes an empty string.
                Value = value?.Length > 1 ? value.TrimStart('0') : value;
                OnValueChanged();
            }

            if (InputType == DallalinInputType.Decimal)
            {
                if (value.IsNullOrWhiteSpace())
                {
                    Value = value;
                    OnValueChanged();
                    return;
                }

                // The full-width full stop is turned into an ASCII point before parsing, so it
                // works as a decimal separator.
                value = value.Replace("。", ".");

                var val = TryConvertUtil.ToDecimal(value, -1);
                if (val == -1)
                {
                    return;
                }

                //判断小数点位数是否超出
                var multiplier = "1".PadRight(DecimalDigit + 1, '0').ToDecimal();
                var truncatedValue = Math.Truncate(val * multiplier) / multiplier;
                if (val != truncatedValue)
                {
                    return;
                }

                if (!Max.IsNullOrWhiteSpace())
                {
                    if (val > TryConvertUtil.ToDecimal(Max, 1))
                    {
                        return;
                    }
                }

                if (!Min.IsNullOrWhiteSpace())
                {
                    // Zero skips the Min check, so a field whose Min is above zero can still hold
                    // 0 while the user is typing toward a larger number.
                    if (val != 0 && val < TryConvertUtil.ToDecimal(Min, 1))
                    {
                        return;
                    }
                }

                Value = val.ToStr();

                // The fractional part is cut to at most DecimalDigit characters when the formatted
                // number contains a point.
                if (Value.Contains('.'))
                {
                    var strs = Value.Split('.');
                    Value = $"{strs[0]}.{(strs[1].Length > DecimalDigit ? strs[1].Substring(0, DecimalDigit) : strs[1])}";
                }

                // The parsed number drops a trailing point, so "12." would come back as "12"; the
                // point is appended again so the user can keep typing decimals.
                if (value.EndsWith('.'))
                {
                    Value += ".";
                }

                OnValueChanged();
            }

            if (InputType == DallalinInputType.Number)
            {
                if (value.IsNullOrWhiteSpace())
                {
                    Value = value;
                    OnValueChanged();
                    return;
                }

                // Number mode keeps the raw string unchanged once CommonUtil.IsNumber accepts it,
                // with no range or digit limits.
                if (!CommonUtil.IsNumber(value))
                {
                    return;
                }

                Value = value;
                OnValueChanged();
            }
        }
    }

    /// <summary>
    /// True only for Int or Decimal when Value is non-empty, Min is set and the value equals Min.
    /// </summary>
    private bool IsMinValue
    {
        get
        {
            if (Value.IsNullOrEmpty()) return false;
            switch (InputType)
            {
                case DallalinInputType.Int:
                {
                    var val = TryConvertUtil.ToInt(Value);
                    return !Min.IsNullOrWhiteSpace() && val == TryConvertUtil.ToInt(Min!.ToDecimal(), 1);
                }
                case DallalinInputType.Decimal:
                {
                    var val = TryConvertUtil.ToDecimal(Value);
                    return !Min.IsNullOrWhiteSpace() && val == TryConvertUtil.ToDecimal(Min, 1);
                }
            }

            return false;
        }
    }

    private bool IsMaxValue
    {
        get
        {
            if (Value.IsNullOrEmpty()) return false;
            GetStepString();
            switch (InputType)
            {
                case DallalinInputType.Int:
                {
                    var val = TryConvertUtil.ToInt(Value);
                    return !Max.IsNullOrWhiteSpace() && val == TryConvertUtil.ToInt(Max!.ToDecimal(), 1);
                }
                case DallalinInputType.Decimal:
                    {
                        var val = TryConvertUtil.ToDecimal(Value);
                        return !Max.IsNullOrWhiteSpace() && val == TryConvertUtil.ToDecimal(Max, 1);
                    }
            }

            return false;
        }
    }

    /// <summary>
    /// Selects the DOM event used to push text back: "oninput" on every keystroke, "onchange" only
    /// when the edit is committed.
    /// </summary>
    protected string? EventString => UseInputEvent ? "oninput" : "onchange";

    private string? ReadonlyString => Readonly ? "true" : null;

    /// <summary>
    /// Reads the visibility held by WindowsKeyboardManager, which is state shared by every input
    /// rather than kept per instance.
    /// </summary>
    private bool GetKeybordStatus => WindowsKeyboardManager.IsVisible;

    /// <summary>
    /// Truncates toward zero without rounding: for 1.239 and 2 places, 123.9 becomes 123, giving
    /// 1.23; negatives also move toward zero, so -1.239 gives -1.23.
    /// </summary>
    public static decimal TruncateDecimal(decimal value, int decimalPlaces)
    {
        decimal multiplier = (decimal)Math.Pow(10, decimalPlaces);
        return Math.Truncate(value * multiplier) / multiplier;
    }

    protected string? Disabled => IsDisabled ? "disabled" : null;

    /// <summary>
    /// An empty Step or "any" (in any letter case) counts as 1; otherwise the Step text is returned
    /// unparsed.
    /// </summary>
    private string GetStepString()
    {
        return string.IsNullOrEmpty(Step) || Step.Equals("any", StringComparison.OrdinalIgnoreCase)
                 ? "1"
                 : Step;
    }

    /// <summary>
    /// On the first render only, registers the script's keyboard no-focus handling; auto-focus
    /// waits 50 ms first and then selects all text.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            await JSRuntime.InvokeVoidAsync("registerKeyboardNoFocus");
            if (IsAutoFocus)
            {
                await Task.Delay(50);
                await SelectAllTextAsync();
            }
        }
    }

    /// <summary>
    /// Decimal inputs get extra attributes. With DecimalDigit 2 the step is "0.01", the soft keypad
    /// mode is decimal, and an inline oninput handler removes the last character whenever the text
    /// no longer matches an optional minus, digits and up to DecimalDigit decimals. If
    /// AdditionalAttributes is a Dictionary that already holds one of these keys, Add throws.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        if (InputType == DallalinInputType.Decimal)
        {
            AdditionalAttributes ??= new Dictionary<string, object?>();
            if( DecimalDigit > 0) AdditionalAttributes.Add("step", $"0.{"1".PadLeft(DecimalDigit, '0')}");
            AdditionalAttributes.Add("inputmode", "decimal");
            AdditionalAttributes.Add("oninput", $@" let regex = /^-?\d*\.?\d{{0,{DecimalDigit}}}$/;    if (!regex.test(this.value)) {{  this.value = this.value.slice(0, -1); }}");
        }
    }

    /// <summary>
    /// When automatic selection is allowed and the type is Auto, Text resolves to 手写 and Int,
    /// Decimal and Number resolve to 数字. The flag passed to init is true when the keyboard is
    /// forced off, the type is Null, the input is read-only or disabled, or the device's local
    /// config has IsPopupKeyboard off.
    /// </summary>
    protected override Task InvokeInitAsync()
    {
        if (!ForceDisabledAutoKeybord)
        {
            if (KeyBoardType == KeyBoardType.Auto)
            {
                if (InputType == DallalinInputType.Text)
                {
                    KeyBoardType = KeyBoardType.手写;
                }
                else if (InputType == DallalinInputType.Int || InputType == DallalinInputType.Decimal || InputType == DallalinInputType.Number)
                {
                    KeyBoardType = KeyBoardType.数字;
                }
            }
        }

        var disableClearKeyboard = ForceDisabledAutoKeybord || KeyBoardType == KeyBoardType.Null || Readonly || IsDisabled || !DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).IsPopupKeyboard;
        return InvokeVoidAsync("init", Id, disableClearKeyboard, Interop, "ShowKeyboard", "HideKeyboard");
    }

    /// <summary>
    /// HideKeyboardCore is called directly because HideKeyboard would do nothing once IsDisposed is
    /// set; the flag is set afterwards so later script callbacks are ignored.
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        await HideKeyboardCore();
        IsDisposed = true;
        await base.DisposeAsync();
    }

    /// <summary>
    /// Only Enter raises OnEnterAsync, and only when a handler is bound; a null key is treated as
    /// no match.
    /// </summary>
    private async Task OnKeyPress(KeyboardEventArgs ev)
    {
        if (OnEnterAsync.HasDelegate)
        {
            if (ev?.Key?.Equals("Enter", StringComparison.OrdinalIgnoreCase) == true)
            {
                await OnEnterAsync.InvokeAsync();
            }
        }
    }

    private async Task FocusInAsync(FocusEventArgs ev)
    {
        if (OnFocusInAsync.HasDelegate)
        {
            await OnFocusInAsync.InvokeAsync(this);
        }
    }

    /// <summary>
    /// Toggles the shared keyboard: if it is visible it is hidden; otherwise it is shown and the
    /// input then takes focus.
    /// </summary>
    private async Task SetKeybordStatus()
    {
        if (GetKeybordStatus)
        {
            await this.HideKeyboard();
        }
        else
        {
            await JsShowKeyboard();
            await FocusAsync();
        }
    }

    /// <summary>
    /// Passes the current Value to the binding parent; with no handler bound, the change stays
    /// local.
    /// </summary>
    private async Task OnValueChanged()
    {
        if (ValueChanged.HasDelegate)
        {
            await ValueChanged.InvokeAsync(Value);
        }
    }

    /// <summary>
    /// Calls into the script only when the component is live and the module is loaded, and logs
    /// failures instead of throwing to the caller.
    /// </summary>
    public async Task FocusAsync()
    {
        try
        {
            if (!IsDisposed && Module != null)
            {
                await InvokeVoidAsync("focus", this.Id);
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error("输入框设置焦点错误", ex);
        }
    }

    public async Task JsShowKeyboard()
    {
        try
        {
            if (!IsDisposed && Module != null)
            {
                await InvokeVoidAsync("showKeyboard", this.Id);
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error("显示键盘错误", ex);
        }
    }

    public async Task SelectAllTextAsync()
    {
        try
        {
            if (!IsDisposed && Module != null)
            {
                await InvokeVoidAsync("focusAndSelectAll", this.Id);
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error("输入框设置全选错误", ex);
        }
    }

    /// <summary>
    /// Receives the width, height, top and left sent by the script when it asks for the keyboard.
    /// </summary>
    private class KeyboardParam
    {
        public decimal width { get; set; }
        public decimal height { get; set; }
        public decimal top { get; set; }
        public decimal left { get; set; }
    }

    public enum DallalinInputType
    {
        Text = 0,
        Int = 1,
        Decimal = 2,
        Number = 3
    }

    /// <summary>
    /// The script argument is turned back into a string and deserialized into KeyboardParam. Sizes
    /// are cast to int, which truncates, so a left of 120.7 becomes PointX 120. A Null keyboard
    /// type is shown as 数字.
    /// </summary>
    [JSInvokable]
    public async Task ShowKeyboard(object param)
    {
        if (IsDisposed)
        {
            return;
        }
        var dic = JsonConvert.DeserializeObject<KeyboardParam>(param.ToStr()!);
        await MsgEvent.Send("FULL_KEYBOARD_VISIBLE_CHANGED", new WindowsKeyboardManager.WindowsKeyboardVisibleParam()
        {
            Visible = true,
            BoardType = KeyBoardType == KeyBoardType.Null ? KeyBoardType.数字 : KeyBoardType,
            Height = (int)dic!.height,
            PointX = (int)dic!.left,
            PointY = (int)dic!.top,
            Width = (int)dic!.width,
            PositionOffsetX = PositionOffsetX,
            KeyboardPosition = KeyboardPosition
        }, null);
    }

    /// <summary>
    /// Script-facing entry point, ignored after disposal; the broadcast itself is in
    /// HideKeyboardCore.
    /// </summary>
    [JSInvokable]
    public async Task HideKeyboard()
    {
        if (IsDisposed)
        {
            return;
        }
        await HideKeyboardCore();
    }

    /// <summary>
    /// Sends only Visible = false, so listeners get no size, position or board type with a hide.
    /// </summary>
    private async Task HideKeyboardCore()
    {
        await MsgEvent.Send("FULL_KEYBOARD_VISIBLE_CHANGED", new WindowsKeyboardManager.WindowsKeyboardVisibleParam()
        {
            Visible = false
        }, null);
    }

    /// <summary>
    /// The inner catch swallows errors from clearing and refocusing, and the finally block makes
    /// AfterOnClear run even if those steps fail. The 10 ms pause comes before refocusing.
    /// </summary>
    private async Task ClearValue()
    {
        try
        {
            try
            {
                Value = string.Empty;
                await OnValueChanged();
                await Task.Delay(10);
                await FocusAsync();
            }
            catch { }
        }
        finally
        {
            if (AfterOnClear.HasDelegate)
            {
                await AfterOnClear.InvokeAsync();
            }
        }
    }

    /// <summary>
    /// An empty Value does nothing. The step is subtracted and the result is clamped to Max first
    /// and Min second, so Min wins when Min exceeds Max. For example, Value "3", no Step and Min
    /// "3" gives 2, which is clamped back to 3. Afterwards the text is re-selected after 10 ms.
    /// </summary>
    private async Task OnClickDec()
    {
        if (Value.IsNullOrEmpty()) return;
        var strstep = GetStepString()!;

        switch (InputType)
        {
            case DallalinInputType.Int:
                {
                    var val = TryConvertUtil.ToInt(Value);
                    val -= TryConvertUtil.ToInt(strstep, 1);
                    if (!Max.IsNullOrWhiteSpace()) val = Math.Min(val, TryConvertUtil.ToInt(Max!.ToDecimal(), 1));
                    if (!Min.IsNullOrWhiteSpace()) val = Math.Max(val, TryConvertUtil.ToInt(Min!.ToDecimal(), 1));
                    Value = val.ToStr();
                    await OnValueChanged();
                    await Task.Delay(10);
                    await SelectAllTextAsync();
                    break;
                }
            case DallalinInputType.Decimal:
                {
                    var val = TryConvertUtil.ToDecimal(Value);
                    val -= TryConvertUtil.ToDecimal(strstep, 1);
                    if (!Max.IsNullOrWhiteSpace()) val = Math.Min(val, TryConvertUtil.ToDecimal(Max, 1));
                    if (!Min.IsNullOrWhiteSpace()) val = Math.Max(val, TryConvertUtil.ToDecimal(Min, 1));
                    Value = val.ToStr()!;
                    await OnValueChanged();
                    await Task.Delay(10);
                    await SelectAllTextAsync();
                    break;
                }
        }
    }

    /// <summary>
    /// Mirrors OnClickDec with the step added, so the same clamping order applies: Max is checked
    /// first and Min second.
    /// </summary>
    private async Task OnClickInc()
    {
        if (Value.IsNullOrEmpty()) return;
        var strstep = GetStepString()!;

        switch (InputType)
        {
            case DallalinInputType.Int:
                {
                    var val = TryConvertUtil.ToInt(Value);
                    val += TryConvertUtil.ToInt(strstep, 1);
                    if (!Max.IsNullOrWhiteSpace()) val = Math.Min(val, TryConvertUtil.ToInt(Max!.ToDecimal(), 1));
                    if (!Min.IsNullOrWhiteSpace()) val = Math.Max(val, TryConvertUtil.ToInt(Min!.ToDecimal(), 1));
                    Value = val.ToStr()!;
                    await OnValueChanged();
                    await Task.Delay(10);
                    await SelectAllTextAsync();
                    break;
                }
            case DallalinInputType.Decimal:
                {
                    var val = TryConvertUtil.ToDecimal(Value);
                    // For decimals, the current value is first normalized to DecimalDigit places
                    // with ToFixed and the step is added afterwards, so a step of 0.5 on "2.00"
                    // gives 2.50 before Max and Min are applied.
                    val = val.ToFixed(DecimalDigit);
                    val += TryConvertUtil.ToDecimal(strstep, 1);
                    if (!Max.IsNullOrWhiteSpace()) val = Math.Min(val, TryConvertUtil.ToDecimal(Max, 1));
                    if (!Min.IsNullOrWhiteSpace()) val = Math.Max(val, TryConvertUtil.ToDecimal(Min, 1));
                    Value = val.ToStr()!;
                    await OnValueChanged();
                    await Task.Delay(10);
                    await SelectAllTextAsync();
                    break;
                }
        }
    }
}
