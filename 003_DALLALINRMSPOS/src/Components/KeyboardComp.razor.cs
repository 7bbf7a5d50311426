/*
 * Implements a Blazor on-screen keyboard that tracks whether it is open and which layout is
 * showing. The layout methods only change CurrentKeyboardType. The key methods pass fixed text, or
 * a space, enter or delete action, to KeyboardHelper, which decides where the input goes. Closing
 * resets the open flag and then broadcasts a message through EventsManager. OnInitializedAsync
 * assigns the Id, and the IsOpened setter re-renders the component on every write.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.Enums;
using EventsManager = DALLALIN.RMS.Common.EventsManager;

namespace DALLALIN.RMS.POS.Components;

/// <summary>
/// ZH-CN: 全局键盘组件。用于显示自定义键盘界面，支持大写/小写/数字/符号输入，适用于需要虚拟键盘输入的场景。
/// EN: Global keyboard component. Displays a custom keyboard UI with uppercase/lowercase/number/symbol input, suitable for scenarios that require a virtual keyboard.
/// TW: 全局鍵盤組件。顯示自訂鍵盤介面，支援大寫/小寫/數字/符號輸入，適用於需要虛擬鍵盤輸入的場景。
/// JA: グローバルキーボードコンポーネント。カスタムキーボード画面を表示し、大文字/小文字/数字/記号入力に対応。バーチャルキーボード入力が必要な場面に適しています。
/// </summary>
public partial class KeyboardComp : BaseComponent
{
    /// <summary>
    /// Backing field for IsOpened; writing it directly skips the StateHasChanged call in the
    /// property setter.
    /// </summary>
    private bool _isOpened;

    /// <summary>
    /// ZH-CN: 键盘组件的唯一标识符（自动生成）。
    /// EN: Unique identifier for the keyboard component (auto-generated).
    /// TW: 鍵盤組件的唯一標識符（自動生成）。
    /// JA: キーボードコンポーネントの一意識別子（自動生成）。
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Starts on the uppercase layout; the Change methods overwrite it, and because it is a plain
    /// auto-property the UI shows the new layout only on the component's next render.
    /// </summary>
    private KeyboardType CurrentKeyboardType { get; set; } = KeyboardType.Upper;

    /// <summary>
    /// Clears the open flag through the property, so a render is queued, and then sends the close
    /// message with payload true to whatever listens on MsgEvent.
    /// </summary>
    private async Task DoClose()
    {
        IsOpened = false;
        await EventsManager.MsgEvent.Send("FULL_KEYBOARD_CLOSE_EVENT",
            true);
    }

    /// <summary>
    /// Returns Task.CompletedTask, so the switch finishes synchronously while still matching the
    /// Task-returning shape of the other handlers.
    /// </summary>
    private Task ChangeToSpecChar()
    {
        CurrentKeyboardType = KeyboardType.SpecChar;
        return Task.CompletedTask;
    }

    private Task ChangeToNumberChar()
    {
        CurrentKeyboardType = KeyboardType.NumberChar;
        return Task.CompletedTask;
    }


    private Task ChangeUpperChar()
    {
        CurrentKeyboardType = KeyboardType.Upper;
        return Task.CompletedTask;
    }

    private Task ChangeLowerChar()
    {
        CurrentKeyboardType = KeyboardType.Lower;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Space, enter and delete are passed on unchanged; KeyboardHelper alone decides what they do
    /// to the target input.
    /// </summary>
    private Task SendSpace()
    {
        return KeyboardHelper.SendSpace();
    }

    private Task SendEnter()
    {
        return KeyboardHelper.SendEnter();
    }

    private Task SendDel()
    {
        return KeyboardHelper.SendDel();
    }

    /// <summary>
    /// Each letter key passes exactly one literal character, and the methods follow QWERTY row
    /// order (Q–P, A–L, Z–M); the case sent is fixed by which method is called, not by
    /// CurrentKeyboardType.
    /// </summary>
    private Task SendQ()
    {
        return KeyboardHelper.SetString("Q");
    }

    private Task SendW()
    {
        return KeyboardHelper.SetString("W");
    }

    private Task SendE()
    {
        return KeyboardHelper.SetString("E");
    }

    private Task SendR()
    {
        return KeyboardHelper.SetString("R");
    }

    private Task SendT()
    {
        return KeyboardHelper.SetString("T");
    }

    private Task SendY()
    {
        return KeyboardHelper.SetString("Y");
    }

    private Task SendU()
    {
        return KeyboardHelper.SetString("U");
    }

    private Task SendI()
    {
        return KeyboardHelper.SetString("I");
    }

    private Task SendO()
    {
        return KeyboardHelper.SetString("O");
    }

    private Task SendP()
    {
        return KeyboardHelper.SetString("P");
    }

    private Task SendA()
    {
        return KeyboardHelper.SetString("A");
    }

    private Task SendS()
    {
        return KeyboardHelper.SetString("S");
    }

    private Task SendD()
    {
        return KeyboardHelper.SetString("D");
    }

    private Task SendF()
    {
        return KeyboardHelper.SetString("F");
    }

    private Task SendG()
    {
        return KeyboardHelper.SetString("G");
    }

    private Task SendH()
    {
        return KeyboardHelper.SetString("H");
    }

    private Task SendJ()
    {
        return KeyboardHelper.SetString("J");
    }

    private Task SendK()
    {
        return KeyboardHelper.SetString("K");
    }

    private Task SendL()
    {
        return KeyboardHelper.SetString("L");
    }

    private Task SendZ()
    {
        return KeyboardHelper.SetString("Z");
    }

    private Task SendX()
    {
        return KeyboardHelper.SetString("X");
    }

    private Task SendC()
    {
        return KeyboardHelper.SetString("C");
    }

    private Task SendV()
    {
        return KeyboardHelper.SetString("V");
    }

    private Task SendB()
    {
        return KeyboardHelper.SetString("B");
    }

    private Task SendN()
    {
        return KeyboardHelper.SetString("N");
    }

    private Task SendM()
    {
        return KeyboardHelper.SetString("M");
    }

    /// <summary>
    /// Lowercase counterparts of the keys above, in the same row order, each sending one lowercase
    /// letter.
    /// </summary>
    private Task Sendq()
    {
        return KeyboardHelper.SetString("q");
    }

    private Task Sendw()
    {
        return KeyboardHelper.SetString("w");
    }

    private Task Sende()
    {
        return KeyboardHelper.SetString("e");
    }

    private Task Sendr()
    {
        return KeyboardHelper.SetString("r");
    }

    private Task Sendt()
    {
        return KeyboardHelper.SetString("t");
    }

    private Task Sendy()
    {
        return KeyboardHelper.SetString("y");
    }

    private Task Sendu()
    {
        return KeyboardHelper.SetString("u");
    }

    private Task Sendi()
    {
        return KeyboardHelper.SetString("i");
    }

    private Task Sendo()
    {
        return KeyboardHelper.SetString("o");
    }

    private Task Sendp()
    {
        return KeyboardHelper.SetString("p");
    }

    private Task Senda()
    {
        return KeyboardHelper.SetString("a");
    }

    private Task Sends()
    {
        return KeyboardHelper.SetString("s");
    }

    private Task Sendd()
    {
        return KeyboardHelper.SetString("d");
    }

    private Task Sendf()
    {
        return KeyboardHelper.SetString("f");
    }

    private Task Sendg()
    {
        return KeyboardHelper.SetString("g");
    }

    private Task Sendh()
    {
        return KeyboardHelper.SetString("h");
    }

    private Task Sendj()
    {
        return KeyboardHelper.SetString("j");
    }

    private Task Sendk()
    {
        return KeyboardHelper.SetString("k");
    }

    private Task Sendl()
    {
        return KeyboardHelper.SetString("l");
    }

    private Task Sendz()
    {
        return KeyboardHelper.SetString("z");
    }

    private Task Sendx()
    {
        return KeyboardHelper.SetString("x");
    }

    private Task Sendc()
    {
        return KeyboardHelper.SetString("c");
    }

    private Task Sendv()
    {
        return KeyboardHelper.SetString("v");
    }

    private Task Sendb()
    {
        return KeyboardHelper.SetString("b");
    }

    private Task Sendn()
    {
        return KeyboardHelper.SetString("n");
    }

    private Task Sendm()
    {
        return KeyboardHelper.SetString("m");
    }


    /// <summary>
    /// Formats a new GUID with "N", giving 32 hex digits without hyphens, and replaces any Id
    /// assigned before initialization.
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        Id = Guid.NewGuid().ToString("N");

        return base.OnInitializedAsync();
    }

    /// <summary>
    /// ZH-CN: 获取或设置键盘是否已打开。设置后会刷新界面。
    /// EN: Get or set whether the keyboard is opened. Setting this will refresh the UI.
    /// TW: 獲取或設定鍵盤是否已打開。設定後會重新整理介面。
    /// JA: キーボードが開いているかを取得または設定します。設定後、UIが更新されます。
    /// </summary>
    public bool IsOpened
    {
        // Reads the field with no side effects.
        get => _isOpened;
        set
        {
            // Stores the value even when it is unchanged, so every assignment causes a re-render.
            _isOpened = value;

            // StateHasChanged has to run on the component's dispatcher, so a caller on another
            // thread should wrap the IsOpened assignment in InvokeAsync.
            StateHasChanged();
        }
    }


    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs only after the first render; later renders skip this branch, so the extra render
        // cannot repeat in a loop.
        if (firstRender)
        {
            // Queues one more render through the dispatcher, so state changed during the first
            // render pass shows without waiting for another trigger.
            await InvokeAsync(StateHasChanged);
        }

        // Calls the base after the extra render has been queued, so BaseComponent's after-render
        // logic still runs on every render.
        await base.OnAfterRenderAsync(firstRender);
    }
}
