/*
 * Renders an on-screen numeric keypad whose keys type into the focused input instead of changing
 * the page's own state. Each digit and the dot key first await the optional BeforSendKey hook,
 * then send their character through WindowsKeyboardManager. Backspace sends a delete through
 * KeyboardHelper on click. Holding backspace repeats the delete, using a flag and a version
 * counter that StartHandleTouch and EndHandleTouch share. On the first render a script call makes
 * the keypad unable to take focus.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.POS.Cores;

namespace DALLALIN.RMS.POS.Components;

public class NumberKeyboardCompForSystem : Cores.BaseComponent
{
    /// <summary>
    /// Added as a valueless attribute on the keypad, every key and the raw icon markup.
    /// </summary>
    private const string CssScope = "b-dj90zr61zh";

    [Parameter]
    public EventCallback OnEnter { get; set; }

    [Parameter]
    public Func<Task>? BeforSendKey { get; set; }

    [Parameter]
    public Func<Task>? ClearInput { get; set; }

    /// <summary>
    /// When true, an empty cell takes the dot key's place.
    /// </summary>
    [Parameter]
    public bool HideDot { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            //先设置文本框获取不了焦点
            await JSRuntime.InvokeVoidAsync("registerKeyboardNoFocus");
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }

    [Parameter]
    public string? Class { get; set; } = string.Empty;

    /// <summary>
    /// Milliseconds a touch must last before backspace starts repeating.
    /// </summary>
    private int longPressTime = 800;
    private bool isStartTouch = false;
    /// <summary>
    /// Bumped on every touchstart, so a repeat loop left over from an earlier touch can tell it is
    /// stale and stop.
    /// </summary>
    private int touchVersion = 0;


    private async Task StartHandleTouch()
    {
        // For example, if touch A ends and touch B starts within 800 ms, A wakes up with the flag
        // set again by B, but its version is 1 and not 2, so only B's loop deletes.
        var version = ++touchVersion;
        isStartTouch = true;
        // A tap shorter than 800 ms clears the flag first, so the loop never runs and only the
        // click handler deletes.
        await Task.Delay(longPressTime);
        // The loop stops when EndHandleTouch clears the flag or a newer touch begins, so a missing
        // touchend event leaves it deleting until then.
        while (isStartTouch && version == touchVersion)
        {
            // Repeated deletes skip BeforSendKey; for a 1.25 s hold the loop deletes at about 800,
            // 900, 1000, 1100 and 1200 ms.
            await KeyboardHelper.SendDel();
            await Task.Delay(100);
        }
    }

    private Task EndHandleTouch()
    {
        isStartTouch = false;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Like every key handler, it awaits BeforSendKey first, so the hook can change the target
    /// input before the character arrives.
    /// </summary>
    private async Task SendNum1()
    {
        if (BeforSendKey != null)
        {
            await BeforSendKey.Invoke();
        }

        await WindowsKeyboardManager.SendTextToInput("1");
    }

    private async Task SendNum2()
    {
        if (BeforSendKey != null)
        {
            await BeforSendKey.Invoke();
        }

        await WindowsKeyboardManager.SendTextToInput("2");
    }

    private async Task SendNum3()
    {
        if (BeforSendKey != null)
        {
            await BeforSendKey.Invoke();
        }

        await WindowsKeyboardManager.SendTextToInput("3");
    }

    private async Task SendNum4()
    {
        if (BeforSendKey != null)
        {
            await BeforSendKey.Invoke();
        }

        await WindowsKeyboardManager.SendTextToInput("4");
    }

    private async Task SendNum5()
    {
        if (BeforSendKey != null)
        {
            await BeforSendKey.Invoke();
        }

        await WindowsKeyboardManager.SendTextToInput("5");
    }

    private async Task SendNum6()
    {
        if (BeforSendKey != null)
        {
            await BeforSendKey.Invoke();
        }

        await WindowsKeyboardManager.SendTextToInput("6");
    }

    private async Task SendNum7()
    {
        if (BeforSendKey != null)
        {
            await BeforSendKey.Invoke();
        }

        await WindowsKeyboardManager.SendTextToInput("7");
    }

    private async Task SendNum8()
    {
        if (BeforSendKey != null)
        {
            await BeforSendKey.Invoke();
        }

        await WindowsKeyboardManager.SendTextToInput("8");
    }

    private async Task SendNum9()
    {
        if (BeforSendKey != null)
        {
            await BeforSendKey.Invoke();
        }

        await WindowsKeyboardManager.SendTextToInput("9");
    }

    private async Task SendNum0()
    {
        if (BeforSendKey != null)
        {
            await BeforSendKey.Invoke();
        }

        await WindowsKeyboardManager.SendTextToInput("0");
    }

    /// <summary>
    /// Unlike the digit keys, delete goes through KeyboardHelper and not WindowsKeyboardManager.
    /// </summary>
    private async Task SendDel()
    {
        if (BeforSendKey != null)
        {
            await BeforSendKey.Invoke();
        }

        await KeyboardHelper.SendDel();
    }

    private async Task SendDot()
    {
        if (BeforSendKey != null)
        {
            await BeforSendKey.Invoke();
        }

        await WindowsKeyboardManager.SendTextToInput(".");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "keyboard nofocus " + Class);
        builder.AddAttribute(2, "data-flag", "NumberKeyboardCompForSystem");
        builder.AddAttribute(3, CssScope);

        RenderKey(builder, 4, "1", SendNum1);
        RenderKey(builder, 5, "2", SendNum2);
        RenderKey(builder, 6, "3", SendNum3);
        RenderKey(builder, 7, "4", SendNum4);
        RenderKey(builder, 8, "5", SendNum5);
        RenderKey(builder, 9, "6", SendNum6);
        RenderKey(builder, 10, "7", SendNum7);
        RenderKey(builder, 11, "8", SendNum8);
        RenderKey(builder, 12, "9", SendNum9);

        // The dot key and its placeholder use different sequence numbers, so switching HideDot
        // replaces one element with the other.
        if (!HideDot)
        {
            RenderKey(builder, 13, ".", SendDot, "keyboard__key--decimal-point");
        }
        else
        {
            builder.AddMarkupContent(14, $"<div class=\"keyboard__key nofocus keyboard__key--decimal-point\" {CssScope}></div>");
        }

        RenderKey(builder, 15, "0", SendNum0);

        // The backspace key handles click and touch both: click deletes once, and touch starts or
        // stops the repeat loop.
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "keyboard__key nofocus keyboard__key--backspace");
        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendDel));
        builder.AddAttribute(19, "ontouchstart", EventCallback.Factory.Create<TouchEventArgs>(this, StartHandleTouch));
        builder.AddAttribute(20, "ontouchend", EventCallback.Factory.Create<TouchEventArgs>(this, EndHandleTouch));
        builder.AddAttribute(21, CssScope);
        builder.AddMarkupContent(22, $"<i class=\"iconfont icon-backspace nofocus\" {CssScope}></i>");
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderKey(RenderTreeBuilder builder, int sequence, string text, Func<Task> onClick, string? extraClass = null)
    {
        // Each key sits in its own region, so every key can use sequence numbers from 0 while
        // BuildRenderTree gives the regions distinct numbers.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", extraClass == null ? "keyboard__key nofocus" : "keyboard__key nofocus " + extraClass);
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(3, CssScope);
        builder.AddContent(4, text);
        builder.CloseElement();
        builder.CloseRegion();
    }
}
