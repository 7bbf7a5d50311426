/*
 * Renders a numeric on-screen keypad as a hand-built render tree. Each key does not change any
 * bound value; its click handler sends its character, a delete or an Enter through the shared
 * keyboard helpers. Digits and the dot go through WindowsKeyboardManager.SendTextToInput, while
 * delete and Enter go through KeyboardHelper. HideDot chooses the last row: either dot then
 * backspace, or backspace then an Enter key. The backspace key also repeats deletes while a touch
 * is held, and its touch start and end handlers share isStartTouch and touchGeneration to do this.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.POS.Components.Cores;
using System.ComponentModel.Design.Serialization;

namespace DALLALIN.RMS.POS.Pages.Components
{


    public class WinLoginKeyboard : BaseComponent
    {


        /// <summary>
        /// When true, the dot key is dropped and an Enter key is placed after backspace instead;
        /// the default of false keeps the dot.
        /// </summary>
        [Parameter]
        public bool HideDot { get; set; } = false;


        private bool shouldRender = true;


        /// <summary>
        /// Milliseconds a touch must be held on backspace before repeated deleting begins.
        /// </summary>
        private int longPressTime = 800;

        /// <summary>
        /// Set by touch start and cleared by touch end; the repeat loop stops once it reads false.
        /// </summary>
        private bool isStartTouch;

        /// <summary>
        /// Incremented on each touch start, so a repeat loop left over from an earlier touch sees a
        /// different value and exits instead of running alongside the new one.
        /// </summary>
        private int touchGeneration;

        /// <summary>
        /// Blazor CSS isolation scope attribute, added to each element so the component's scoped
        /// styles still match the hand-written tree.
        /// </summary>
        private const string ScopeAttribute = "b-tlxgvtodc0";

        private const string KeyClass = "keyboard__key nofocus";

        private const string DecimalKeyClass = "keyboard__key keyboard__key--decimal-point nofocus";

        private const string BackspaceKeyClass = "keyboard__key keyboard__key--backspace nofocus";


        protected override bool ShouldRender()
        {
            return shouldRender;
        }


        protected override async Task OnAfterRenderAsync(bool firstRender)
        {

            // Runs only on the first render, once the keyboard elements exist in the DOM.
            if (firstRender)
            {
                await JSRuntime.InvokeVoidAsync("registerKeyboardNoFocus",[]);
            }

            await base.OnAfterRenderAsync(firstRender);
        }


        /// <summary>
        /// Held backspace: waits longPressTime, then deletes about every 100 ms until the touch
        /// ends or a newer touch starts. Held for about 1.05 s, the repeated deletes land at
        /// roughly 800, 900 and 1000 ms, which makes three.
        /// </summary>
        private async Task StartHandleTouch()
        {
            isStartTouch = true;
            int generation = ++touchGeneration;
            await Task.Delay(longPressTime);

            while (true)
            {
                // Checked before each delete, so a touch released during the initial delay deletes
                // nothing from this loop.
                if (!isStartTouch || generation != touchGeneration) break;
                await DALLALIN.RMS.Common.KeyboardHelper.SendDel();
                await Task.Delay(100);
            }
        }

        private Task EndHandleTouch()
        {
            isStartTouch = false;
            return Task.CompletedTask;
        }


        private async Task SendNum1() => await Cores.WindowsKeyboardManager.SendTextToInput("1");
        private async Task SendNum2() => await Cores.WindowsKeyboardManager.SendTextToInput("2");
        private async Task SendNum3() => await Cores.WindowsKeyboardManager.SendTextToInput("3");
        private async Task SendNum4() => await Cores.WindowsKeyboardManager.SendTextToInput("4");
        private async Task SendNum5() => await Cores.WindowsKeyboardManager.SendTextToInput("5");
        private async Task SendNum6() => await Cores.WindowsKeyboardManager.SendTextToInput("6");
        private async Task SendNum7() => await Cores.WindowsKeyboardManager.SendTextToInput("7");
        private async Task SendNum8() => await Cores.WindowsKeyboardManager.SendTextToInput("8");
        private async Task SendNum9() => await Cores.WindowsKeyboardManager.SendTextToInput("9");
        private async Task SendNum0() => await Cores.WindowsKeyboardManager.SendTextToInput("0");
        private async Task SendDel() => await DALLALIN.RMS.Common.KeyboardHelper.SendDel();

        private async Task SendDot() => await Cores.WindowsKeyboardManager.SendTextToInput(".");


        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Whitespace text placed between key elements.
            const string separator = "\r\n    ";
            const string innerSeparator = "\r\n        ";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "keyboard nofocus");
            builder.AddAttribute(2, ScopeAttribute);

            AddKey(builder, 3, "7", SendNum7, KeyClass);
            builder.AddMarkupContent(4, separator);
            AddKey(builder, 5, "8", SendNum8, KeyClass);
            builder.AddMarkupContent(6, separator);
            AddKey(builder, 7, "9", SendNum9, KeyClass);
            builder.AddMarkupContent(8, separator);
            AddKey(builder, 9, "4", SendNum4, KeyClass);
            builder.AddMarkupContent(10, separator);
            AddKey(builder, 11, "5", SendNum5, KeyClass);
            builder.AddMarkupContent(12, separator);
            AddKey(builder, 13, "6", SendNum6, KeyClass);
            builder.AddMarkupContent(14, separator);
            AddKey(builder, 15, "1", SendNum1, KeyClass);
            builder.AddMarkupContent(16, separator);
            AddKey(builder, 17, "2", SendNum2, KeyClass);
            builder.AddMarkupContent(18, separator);
            AddKey(builder, 19, "3", SendNum3, KeyClass);
            builder.AddMarkupContent(20, separator);
            AddKey(builder, 21, "0", SendNum0, KeyClass);

            // The two branches use different sequence numbers, so the diff treats the swapped
            // last-row keys as distinct frames instead of patching one into the other when HideDot
            // changes.
            if (!HideDot)
            {
                AddKey(builder, 22, ".", SendDot, DecimalKeyClass);
                builder.AddMarkupContent(23, innerSeparator);
                AddBackspaceKey(builder, 24);
            }
            else
            {
                AddBackspaceKey(builder, 25);
                builder.AddMarkupContent(26, innerSeparator);
                // Reuses the decimal key's class in the slot that the dot occupies otherwise.
                AddKey(builder, 27, "确定", DALLALIN.RMS.Common.KeyboardHelper.SendEnter, DecimalKeyClass);
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Wraps each key in a region so its inner sequence numbers can restart at 0 on every call;
        /// the caller's sequence fixes the key's place in the outer tree.
        /// </summary>
        private void AddKey(RenderTreeBuilder builder, int sequence, string text, Func<Task> onClick, string cssClass)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(3, ScopeAttribute);
            builder.AddContent(4, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void AddBackspaceKey(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", BackspaceKeyClass);
            // A click deletes once; the touch handlers below add repeated deletes for a held
            // press.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DALLALIN.RMS.Common.KeyboardHelper.SendDel));
            builder.AddAttribute(3, "ontouchstart", EventCallback.Factory.Create<TouchEventArgs>(this, StartHandleTouch));
            builder.AddAttribute(4, "ontouchend", EventCallback.Factory.Create<TouchEventArgs>(this, EndHandleTouch));
            builder.AddAttribute(5, ScopeAttribute);
            builder.AddMarkupContent(6, $"<i class=\"iconfont icon-backspace nofocus\" {ScopeAttribute}></i>");
            builder.CloseElement();
            builder.CloseRegion();
        }


    }
}
