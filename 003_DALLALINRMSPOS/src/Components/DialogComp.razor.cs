using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DALLALIN.RMS.POS.Components;

/// <summary>
/// Hosts one modal at a time for the AlertDialog service, registering itself on initialization and
/// unregistering on dispose. Show stores the options and a parameter dictionary, then triggers a
/// render. OnAfterRenderAsync then sees parameters that are not yet visible, opens the captured
/// Modal and calls the initDialog script with the generated Id. The Modal's shown callback
/// completes the option's ShowTask; its close callback clears state, re-renders to remove the body,
/// passes CurrentDialog to onClosed and then clears it. A one-slot semaphore keeps the opening and
/// closing state changes from interleaving.
/// </summary>
public class DialogComp : BootstrapComponentBase, IDisposable
{
    #region Fields

    private Modal container;

    private bool dialogIsVisible = false;

    private bool isClosed;

    private SemaphoreSlim lockDialogParamer = new SemaphoreSlim(1);

    #endregion

    #region Properites

    /// <summary>
    /// 获得/设置  弹窗服务
    /// </summary>
    [Inject]
    private AlertDialog AlertDialog { get; set; }


    /// <summary>
    /// 获得/设置  模态弹窗默认参数
    /// </summary>
    private Dictionary<string, object?> DialogParameter { get; set; }

    /// <summary>
    /// 获得/设置  键盘按钮控制开关
    /// </summary>
    private bool IsKeyboard { get; set; }

    public string ModalClass { get; private set; }

    /// <summary>
    /// 获得/设置 弹窗主体以外是否显示遮罩
    /// </summary>
    private bool IsBackdrop { get; set; }

    /// <summary>
    /// 获得/设置 z-index 控制窗口
    /// </summary>
    private int ZIndex { get; set; }

    /// <summary>
    /// Each ZIndex step raises the modal's z-index by two; for example, ZIndex 2 gives 1053 + 4 =
    /// 1057, and zero leaves the base 1053.
    /// </summary>
    private string Style => $"--bs-modal-zindex: {1053 + (ZIndex * 2)}";

    /// <summary>
    /// 获得/设置  OnShownAsync 属性
    /// </summary>
    [NotNull]
    private Func<Task>? OnShownAsync { get; set; }

    /// <summary>
    /// 获得/设置  OnCloseAsync 属性
    /// </summary>
    [NotNull]
    private Func<Task>? OnCloseAsync { get; set; }

    /// <summary>
    /// 当前打开的弹窗，弹窗关闭后将设置为null
    /// </summary>
    public BaseDialog CurrentDialog {  get; set; }

    #endregion

    #region Method
    
    /// <summary>
    /// OnInitializedAsync 方法
    /// </summary>
    /// <returns></returns>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        AlertDialog.RegisterDialog(this);
    }


    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // The visibility flag stops every later render from calling Show again while the same
        // dialog stays open.
        if (DialogParameter != null && !dialogIsVisible)
        {
            await lockDialogParamer.WaitAsync();
            try
            {
                await container.Show();
                dialogIsVisible = true;
                await JSRuntime.InvokeVoidAsync("initDialog", DialogParameter["Id"]);
            }
            catch { }
            finally
            {
                // Releasing in finally frees the semaphore even when showing the modal or the
                // script call throws.
                lockDialogParamer.Release();
            }
        }
    }

    /// <summary>
    /// 显示弹窗的方法
    /// </summary>
    public Task Show(DialogCompOption option,Func<BaseDialog,Task> onClosed)
    {
        // Both delegates capture this call's option and onClosed, so each Show replaces the
        // previous dialog's callbacks.
        OnShownAsync = async () =>
        {
            isClosed = false;
            if (option.OnShownAsync != null)
            {
                await option.OnShownAsync(CurrentDialog);
            }
            // TrySetResult rather than SetResult avoids an exception if the shown callback fires
            // again for the same option.
            option.ShowTask.TrySetResult(true);
        };

        OnCloseAsync = async () =>
        {
            //避免重复关闭执行以下逻辑
            if (isClosed)
            {
                return;
            }
            await lockDialogParamer.WaitAsync();
            try
            {
                if (option.OnCloseAsync != null)
                {
                    await option.OnCloseAsync();
                }
                // Clearing the parameters both empties the rendered body and stops
                // OnAfterRenderAsync from reopening the modal.
                DialogParameter = null;
                dialogIsVisible = false;
                ZIndex = 0;
            }
            finally
            {
                lockDialogParamer.Release();
            }

            StateHasChanged();
            // This flag is set only after the state reset and re-render; OnShownAsync sets it back
            // to false when the next dialog appears.
            isClosed = true;
            if (onClosed != null)
            {
                await onClosed(CurrentDialog);
            }
            CurrentDialog = null;
        };

        IsKeyboard = option.IsKeyboard;
        IsBackdrop = option.IsBackdrop;
        ZIndex = option.ZIndex;
        ModalClass = option.ModalClass;
        DialogParameter = option.ToAttributes();
        // Resetting the flag makes the next OnAfterRenderAsync treat these new parameters as not
        // yet shown and open the modal.
        dialogIsVisible = false;
        StateHasChanged();
        return Task.CompletedTask;
    }
       
    #endregion


    /// <summary>
    /// 渲染弹窗
    /// </summary>
    /// <param name="parameter"></param>
    /// <returns></returns>
    private static RenderFragment RenderDialog(Dictionary<string,object?> parameter)
    {
        return builder =>
        {
            if (parameter != null)
            {
                builder.OpenComponent<ModalDialog>(100);
                builder.AddMultipleAttributes(101, parameter);
                // Keying on the dictionary instance, which ToAttributes creates fresh for each
                // Show, makes every shown dialog a new ModalDialog rather than a reused one.
                builder.SetKey(parameter);
                builder.CloseComponent();
            }
        };
    }


    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            AlertDialog.UnRegisterDialog(this);
        }
    }

    public void Dispose()
    {
        // The current dialog is cleared before the component unregisters from AlertDialog.
        CurrentDialog = null;
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Modal>(0);
        builder.AddComponentParameter(1, "class", ModalClass);
        builder.AddComponentParameter(2, "style", Style);
        builder.AddComponentParameter(3, "IsFade", false);
        builder.AddComponentParameter(4, "IsBackdrop", IsBackdrop);
        builder.AddComponentParameter(5, "IsKeyboard", IsKeyboard);
        builder.AddComponentParameter(6, "OnShownAsync", OnShownAsync);
        builder.AddComponentParameter(7, "OnCloseAsync", OnCloseAsync);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, RenderDialog(DialogParameter))));
        // Stores the rendered Modal so OnAfterRenderAsync can call Show on it; the reference
        // exists only after a render.
        builder.AddComponentReferenceCapture(10, value => container = (Modal)value);
        builder.CloseComponent();
    }
}
