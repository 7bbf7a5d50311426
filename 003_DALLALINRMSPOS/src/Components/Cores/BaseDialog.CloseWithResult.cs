/*
 * Base classes for dialogs, where the generic form hands a result of type T back through the
 * ReturnTask completion source that the opener supplies. On first render the dialog turns on
 * shortcut keys, maps Enter to Submit and Escape to a guarded close. Close(T) then undoes that
 * setup in turn. It completes CloseTask, runs the cascaded OnClickClose, drops the keyboard and
 * focus hooks, sets ReturnTask, removes the dialog from the AlertDialog service and stops further
 * rendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Platforms;
using System.Diagnostics.CodeAnalysis;

namespace DALLALIN.RMS.POS.Components.Cores;

public class BaseDialog : BaseModuleComp
{
    public virtual Task Close()
    {
        return Task.CompletedTask;
    }

    public virtual async Task CloseChildDialog()
    {
        await WindowsHelper.ServiceProvider.GetRequiredService<AlertDialog>()
                           .CloseChildDialog(this);
    }
}

public class BaseDialog<T> : BaseDialog
{
    /// <summary>
    /// Set only at the end of Close(T) and tested only by the parameterless Close, so Close(T)
    /// itself runs its full teardown on every call.
    /// </summary>
    private bool hasClosed = false;

    [CascadingParameter]
    public Func<Task>? OnClickClose { get; set; }

    [Parameter]
    [NotNull]
    public TaskCompletionSource<T>? ReturnTask { get; set; }

    protected virtual bool AllowEscClose => true;
    /// <summary>
    /// IsShouldRender starts true and is set false by Close(T), so a closed dialog stops
    /// re-rendering.
    /// </summary>
    protected override bool ShouldRender()
    {
        return IsShouldRender;
    }
    protected override void OnInitialized()
    {
        // Registered here and removed by UnRegisterKeyInputCallback in Close(T).
        KeyService.RegisterKeyInputCallback(this, keys =>
        {
            return Task.CompletedTask;
        });
        KeyService.BeginFoucsMonitoring(NeedConfirmInputFoucs);
        base.OnInitialized();
    }
    /// <summary>
    /// Escape is ignored unless AllowEscClose is true, this dialog is the last one in AlertDialog
    /// and no loading state is shown, so with stacked dialogs only the topmost closes.
    /// </summary>
    private async Task EscClose()
    {
        if (!AllowEscClose) return;
        if (!AlertDialog.IsLastDialog(this))
            return;
        if (AlertDialog.IsLoading)
            return;
        await Close();
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Shortcut setup runs once, on first render, under EnabledShortcutKey, the same flag
        // Close(T) checks before calling CloseShortcutKey.
        if (firstRender && EnabledShortcutKey)
        {
            KeyService.OpenShortcutKey(this);
            if (RegisterEnterShortcutKey)
            {
                RegisterShortcutKey();
            }
            if (EnabledEscToClose)
            {
                AddShortcutKey(KeyboardHelper.VirtualKeyCode.Escape, EscClose);
            }
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    protected virtual bool EnabledShortcutKey => true;
    protected virtual bool EnabledEscToClose => true;
    protected virtual bool NeedConfirmInputFoucs => false;

    protected virtual void RegisterShortcutKey()
    {
        // StateHasChanged follows Submit so that changes Submit makes to the dialog appear after
        // the Enter key.
        AddEnterKey(async () =>
        {
            await Submit();
            StateHasChanged();
        });
    }

    public virtual Task Submit()
    {
        return Task.CompletedTask;
    }

    public TaskCompletionSource CloseTask { get; set; } = new TaskCompletionSource();
    protected virtual bool RegisterEnterShortcutKey { get; set; } = true;
    protected bool IsShouldRender = true;
    protected virtual bool CanClosed { get; set; } = true;
    /// <summary>
    /// Only the first call closes, passing default(T), which is null for a reference T or 0 for
    /// int, as the result the opener receives.
    /// </summary>
    public override async Task Close()
    {
        if (!hasClosed)
        {
            await Close(default);
        }
    }
    public virtual async Task Close(T result)
    {
        // TrySetResult is used for both completion sources, so a second completion is ignored
        // instead of throwing.
        CloseTask.TrySetResult();
        if (OnClickClose != null)
            await OnClickClose();
        if (EnabledShortcutKey)
        {
            KeyService.CloseShortcutKey(this);
        }
        KeyService.UnRegisterKeyInputCallback(this);
        KeyService.EndFoucsMonitoring();
        try
        {
            ReturnTask?.TrySetResult(result);
        }
        catch { }
        // The dialog leaves AlertDialog only after the opener's ReturnTask holds the result.
        WindowsHelper.ServiceProvider.GetRequiredService<AlertDialog>().RemoveShowDialog(this);
        hasClosed = true;
        IsShouldRender = false;
    }
}
