/*
 * Breaks the render loop between the modal container and the order page it hosts. The modal
 * renders only when its shown callback is a new delegate or after it has closed. The dialog inside
 * it renders only outside parameter updates.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;

namespace DALLALIN.RMS.POS.Pages.Components;

/// <summary>
/// 点菜页内嵌对话框（OrderDishDialogComp）的弹窗容器。
/// Modal 每次重绘都把内容交给 BootstrapBlazorRootContent，根出口随之重绘所有弹窗的内容，其中就有承载点菜页的弹窗；
/// 点菜页又重绘它的 OrderDishDialogComp，若本弹窗跟着重绘就会无休止地循环。
/// 所以只在弹窗显示（每次 Show 都给出新的 OnShownAsync）或关闭后重绘。
/// </summary>
public class OrderDishModal : Modal
{
    private Func<Task>? shownAsync;

    private bool isClosed;

    private bool shouldRender;

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Example: the first Show passes a new OnShownAsync, which differs from the stored null,
        // so the modal renders. A root re-render that passes the same delegate gives false. After
        // a close, isClosed forces one render and is then cleared.
        shouldRender = isClosed || OnShownAsync != shownAsync;
        shownAsync = OnShownAsync;
        isClosed = false;
        // 关闭回调先记下已关闭，父组件关闭后的重绘才会画出空的弹窗
        var onCloseAsync = OnCloseAsync;
        OnCloseAsync = async () =>
        {
            isClosed = true;
            if (onCloseAsync != null)
            {
                await onCloseAsync();
            }
        };
    }

    protected override bool ShouldRender() => shouldRender;
}

/// <summary>
/// OrderDishModal 中的对话框：每次 Show 都新建一个（以参数字典为 key），其参数此后不变，
/// 所以根出口重绘弹窗内容时不随之重绘，只有它自身的操作（标题、最大化等）才重绘。
/// </summary>
public class OrderDishModalDialog : ModalDialog
{
    private bool isSettingParameters;

    public override Task SetParametersAsync(ParameterView parameters)
    {
        isSettingParameters = true;
        try
        {
            // The finally runs as soon as the base call hands back its task, so only renders
            // requested during the synchronous part of parameter setting are blocked.
            return base.SetParametersAsync(parameters);
        }
        finally
        {
            isSettingParameters = false;
        }
    }

    protected override bool ShouldRender() => !isSettingParameters;
}
