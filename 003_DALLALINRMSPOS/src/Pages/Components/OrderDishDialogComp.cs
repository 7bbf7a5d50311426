/*
 * Hosts one modal dialog at a time for a parent order-dish container, which registers this
 * component on init and unregisters it on dispose. Show stores the option's settings and attribute
 * dictionary, then re-renders. The next OnAfterRenderAsync opens the still-empty modal and calls
 * the JavaScript "initDialog" function with the dialog Id. A semaphore is shared between that
 * opening step and the close callback, so opening and clearing never interleave. Closing runs the
 * caller's handler, clears the parameters and flags, and re-renders, which drops the inner dialog.
 */
#pragma warning disable CA1416 // 验证平台兼容性
using System.Diagnostics.CodeAnalysis;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.Components;

public class OrderDishDialogComp : BootstrapComponentBase, IDisposable
{
    private OrderDishModal? container;

    private bool dialogIsVisible;

    [Parameter]
    public OrderDishInteractive? ParentContainer { get; set; }

    private System.Threading.SemaphoreSlim lockDialogParamer = new(1);

    private Dictionary<string, object>? DialogParameter { get; set; }

    private bool IsKeyboard { get; set; }
    private string? ModalClass { get; set; }
    private bool IsBackdrop { get; set; }
    private int ZIndex { get; set; }
    /// <summary>
    /// Each ZIndex level adds 2 to a base of 1003, so ZIndex 2 gives 1007 and stacked dialogs stay
    /// above lower ones.
    /// </summary>
    private string? Style => $"--bs-modal-zindex: {1003 + ZIndex * 2}";

    /// <summary>
    /// 获得/设置 Modal 最显示完成回调委托
    /// </summary>
    [NotNull]
    private Func<Task>? OnShownAsync { get; set; }

    /// <summary>
    /// 获得/设置 Modal 关闭回调委托
    /// </summary>
    [NotNull]
    private Func<Task>? OnCloseAsync { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        ParentContainer?.RegisterDialog(this);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Opens only when parameters are pending and the modal is not yet shown, so later
        // re-renders do not reopen it.
        if (DialogParameter != null && !dialogIsVisible)
        {
            await lockDialogParamer.WaitAsync();
            try
            {
                // 先显示一个空白的Modal,防止Dialog中一些异步操作卡住导致显示太慢
                await container!.Show();
                dialogIsVisible = true;

                // A missing "Id" entry or a failed JavaScript call lands in the empty catch below,
                // while the finally block still releases the lock.
                await JSRuntime.InvokeVoidAsync("initDialog", DialogParameter["Id"]);
            }
            catch
            {
                
            }
            finally
            {
                lockDialogParamer.Release();
            }
        }
    }

    public Task Show(DALLALIN.RMS.POS.Components.DialogCompOption option)
    {
        OnShownAsync = async () =>
        {
            if (option.OnShownAsync is not null)
            {
                // The caller's shown handler receives a null argument.
                await option.OnShownAsync(null);
            }

            // TrySetResult is used so that a repeated shown callback cannot throw on a task that
            // has already completed.
            option.ShowTask.TrySetResult(true);
        };

        OnCloseAsync = async () =>
        {
            await lockDialogParamer.WaitAsync();
            try
            {
                if (option.OnCloseAsync is not null)
                {
                    await option.OnCloseAsync();
                }

                // Clearing the parameters makes RenderDialog emit nothing on the next render, and
                // the cleared flag lets a later Show open the modal again.
                DialogParameter = null;
                dialogIsVisible = false;
                ZIndex = 0;
            }
            finally
            {
                lockDialogParamer.Release();
            }
            // The re-render is requested only after the lock is released.
            StateHasChanged();
        };
        IsKeyboard = option.IsKeyboard;
        ZIndex = option.ZIndex;
        ModalClass = option.ModalClass;
        DialogParameter = option.ToAttributes();
        // Resets the visibility flag so the render triggered below opens the modal, even if one
        // was already open.
        dialogIsVisible = false;
        
        StateHasChanged();

        return Task.CompletedTask;
    }

    private static RenderFragment RenderDialog(Dictionary<string, object>? parameter) => builder =>
    {
        if (parameter is not null)
        {
            builder.OpenComponent<OrderDishModalDialog>(100);
            builder.AddMultipleAttributes(101, parameter);

            // Keying on the dictionary instance means each new Show replaces the inner dialog
            // component instead of reusing the previous one.
            builder.SetKey(parameter);
            builder.CloseComponent();
        }
    };

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Unregistering lets the parent stop routing dialogs to a disposed component.
            ParentContainer?.UnRegisterDialog(this);
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<OrderDishModal>(0);
        var __value = ModalClass;
        __builder.AddComponentParameter(1, "class", __value);
        var __value1 = Style;
        __builder.AddComponentParameter(2, "style", __value1);
        var __value2 = false;
        __builder.AddComponentParameter(3, "IsFade", (object?)(bool?)__value2);
        var __value3 = IsBackdrop;
        __builder.AddComponentParameter(4, "IsBackdrop", (object?)(bool)__value3);
        var __value4 = IsKeyboard;
        __builder.AddComponentParameter(5, "IsKeyboard", (object?)(bool)__value4);
        var __value5 = OnShownAsync;
        __builder.AddComponentParameter(6, "OnShownAsync", __value5);
        var __value6 = OnCloseAsync;
        __builder.AddComponentParameter(7, "OnCloseAsync", __value6);
        __builder.AddAttribute(8, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddContent(9, OrderDishDialogComp.RenderDialog(DialogParameter));
        }));
        // The captured reference is the modal that OnAfterRenderAsync later shows.
        __builder.AddComponentReferenceCapture(10, (object __value7) =>
        {
            this.container = (OrderDishModal?)__value7;
        });
        __builder.CloseComponent();
    }
}
