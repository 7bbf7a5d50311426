/*
 * Turns batches of key presses from KeyService into edits of the bound Value. The callback is
 * registered in OnInitialized and removed in Dispose. A batch longer than OnceMaxReceiveLength is
 * treated as scanner input and sent to OnScanInput without touching Value. Otherwise Value is
 * cleared first if the browser reports selected text. Printable keys are then filtered by
 * InputType, Delete and Backspace drop the last character, and Enter raises OnEnter. ValueChanged
 * is raised once after the batch.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Components;

public partial class KeyInputComp : BaseComponent, IDisposable
{
    /// <summary>
    /// Maximum character count, checked only in the branch for InputType other than 1 or 2, and
    /// only when positive.
    /// </summary>
    [Parameter]
    public int Length { get; set; }

    /// <summary>
    /// For InputType 1, once the text after the first "." has this many characters, the rest of the
    /// batch is dropped; with 2, Value "3.14" plus key "5" hits the break.
    /// </summary>
    [Parameter]
    public int Digits { get; set; } = 2;

    /// <summary>
    /// When false, IsSelectAll always returns false, so typed keys append to Value instead of
    /// replacing it.
    /// </summary>
    [Parameter] 
    public bool CheckRangeText { get; set; } = true;

    /// <summary>
    /// 输入值
    /// </summary>
    [Parameter]
    public string Value { get; set; } = string.Empty;

    /// <summary>
    /// 限制输入类型
    /// 0: 无
    /// 1: 金额
    /// 2: 正整数
    /// </summary>
    [Parameter]
    public int InputType { get; set; }
    

    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    /// <summary>
    /// Only blocks "." and only in the branch for InputType other than 1 or 2.
    /// </summary>
    [Parameter]
    public bool Disable { get; set; }

    /// <summary>
    /// 是否启用
    /// </summary>
    [Parameter] 
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// 扫码输入回调
    /// </summary>
    [Parameter]
    public EventCallback<string> OnScanInput { get; set; }

    /// <summary>
    /// A batch with more keys than this is treated as scanner input; zero or less turns the check
    /// off.
    /// </summary>
    [Parameter]
    public int OnceMaxReceiveLength { get; set; }

    [Parameter]
    public EventCallback<string> OnEnter { get; set; }

    /// <summary>
    /// Characters accepted when InputType is 1 or 2: minus, the ten digits and the point.
    /// </summary>
    private static IEnumerable<string> NumberDefined = new List<string>() { "-", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "." };

    /// <summary>
    /// Reads a non-empty JS "getRangeText" result, together with a non-empty Value, as selected
    /// text that the next keys should replace.
    /// </summary>
    private async Task<bool> IsSelectAll()
    {
        // 全部选中,并且当前显示文本一致 等同于选择框
        if (CheckRangeText && !Value.IsNullOrEmpty() && !(await JSRuntime.InvokeAsync<string>("getRangeText")).IsNullOrEmpty())
        {
            return true;
        }
        return false;
    }

    protected override void OnInitialized()
    {
        // The callback runs OnKeyInput through InvokeAsync on the component's dispatcher; `this`
        // is the registration key that Dispose passes back to remove it.
        KeyService.RegisterKeyInputCallback(this, keys=> InvokeAsync(async () => await OnKeyInput(keys)));
        base.OnInitialized();
    }

    private async Task OnKeyInput(List<InputKey> keys)
    {
        // The whole batch is ignored, including Enter, and ValueChanged is not raised.
        if (!Enabled)
        {
            return;
        }

        if (OnceMaxReceiveLength > 0 && keys.Count > OnceMaxReceiveLength)
        {
            if (OnScanInput.HasDelegate)
            {
                //取前n-1个非命令字符，条码枪最后一个字符是回车
                string scanValue = string.Join("", keys.Take(keys.Count - 1).Where(t => t.Value.Length == 1).Select(t => t.Value));
                await OnScanInput.InvokeAsync(scanValue);
            }

            // Scanner batches never edit Value, even when no OnScanInput handler is set.
            return;
        }

        if (await IsSelectAll())
        {
            // The cleared value is reported at once, before any key of the batch applies.
            Value = string.Empty;
            await ValueChanged.InvokeAsync(Value);
        }

        foreach (var k in keys)
        {
            if (!k.IsFunctionKey)
            {
                if (InputType == 1)
                {
                    if (NumberDefined.Contains(k.Value))
                    {
                        if (!Value.IsNullOrWhiteSpace() && Value.Contains("."))
                        {
                            if (Value.Split(".")[1].Trim().Length >= Digits)
                            {
                                // The break ends the whole batch, so later keys, Enter and
                                // Backspace included, are not processed.
                                break;
                            }
                        }

                        if (k.Value.Length == 1)
                        {
                            Value += k.Value;
                        }
                    }
                }
                else if (InputType == 2)
                {
                    // Ends the batch, so this branch never appends a point.
                    if (k.Value == ".")
                    {
                        break;
                    }

                    if (NumberDefined.Contains(k.Value))
                    {
                        Value += k.Value;
                    } 
                }
                else
                {
                    if (Length > 0)
                    {
                        if (Value?.Length >= Length)
                        {
                            // `continue` skips only this key, so with Length 4 and Value "1234",
                            // the keys "5" then Backspace still give "123".
                            continue;
                        }
                    }

                    if (k.Value == "." && Disable)
                    {
                        continue;
                    }

                    //首位不能输入"."
                    if (Value?.Length == 0 && k.Value == ".")
                    {
                        continue;
                    }

                    // Key values longer than one character are not appended.
                    if (k.Value.Length == 1)
                    {
                        Value += k.Value;
                    }
                }
            }
            else
            {
                if (k.Code == KeyboardHelper.VirtualKeyCode.DELETE || k.Code == KeyboardHelper.VirtualKeyCode.BACK)
                {
                    if (!Value.IsNullOrEmpty())
                    {
                        // Removes the last character; an empty Value is left as is.
                        Value = Value[..^1];
                    }
                }

                if (k.Code == KeyboardHelper.VirtualKeyCode.RETURN)
                {
                    if (OnEnter.HasDelegate)
                    {
                        // OnEnter gets Value as built so far, and keys after Enter in the same
                        // batch still apply.
                        await OnEnter.InvokeAsync(Value);
                    }
                }
            }
        }

        // Raised once per batch, even when no key changed Value.
        await InvokeAsync(() => { ValueChanged.InvokeAsync(Value); });
    }

    public void Dispose()
    {
        // Stops KeyService from calling back into a disposed component.
        KeyService.UnRegisterKeyInputCallback(this);
        GC.SuppressFinalize(this);
    }
}
