using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Components;

/// <summary>
/// 组合弹窗选项
/// </summary>
public class DialogCompOption
{
    /// <summary>
    /// 获得/设置  z-index 控制窗口
    /// </summary>
    public int ZIndex { get; set; }

    /// <summary>
    /// 获得/设置  弹窗的CLASS样式
    /// </summary>
    public string? Class { get; set; }

    /// <summary>
    /// 获得/设置  键盘按钮控制开关
    /// </summary>
    public bool IsKeyboard { get; set; }

    /// <summary>
    /// 获得/设置 弹窗主体以外是否显示遮罩 
    /// </summary>
    public bool IsBackdrop { get; set; }

    /// <summary>
    /// 弹窗完全显示之后的回调
    /// </summary>
    public Func<BaseDialog,Task>? OnShownAsync { get; set; }

    /// <summary>
    /// 关闭弹窗之前的回调
    /// </summary>
    public Func<Task>? OnCloseAsync { get; set; }

    /// <summary>
    /// 组合组件参数
    /// </summary>
    public Dictionary<string,object?>? ComponentParamters { get; set; }

    /// <summary>
    /// 组合组件模版
    /// </summary>
    public RenderFragment? BodyTemplate { get; set; }

    /// <summary>
    /// 头部模板
    /// </summary>
    public RenderFragment? HeaderToolbarTemplate { get; set; }

    /// <summary>
    /// 显示服务对象
    /// </summary>
    public TaskCompletionSource<bool> ShowTask = new TaskCompletionSource<bool>();

    /// <summary>
    /// 获得/设置 弹窗标题
    /// </summary>
    public string Title { get; set; } = string.Empty;


    /// <summary>
    /// 获得/设置  模态弹窗的CSS类样式
    /// </summary>
    public string ModalClass { get; set; } = "m-bs-custom-modal";

    /// <summary>
    /// 获得/设置  弹窗的尺寸
    /// </summary>
    public Size Size { get; set; } = Size.ExtraExtraLarge;

    /// <summary>
    /// 获得/设置  头部栏显示开关
    /// </summary>
    public bool ShowHeader { get; set; } = true;

    /// <summary>
    /// 获得/设置 Header 部分关闭按钮显示开关
    /// </summary>
    public bool ShowHeaderCloseButton { get; set; } = true;

    /// <summary>
    /// 获得/设置  是否为全屏样式的弹窗  默认 false 否
    /// </summary>
    public bool FullScreen { get; set; }


    /// <summary>
    /// Builds the ModalDialog parameters. Header, footer, maximize and header close button are
    /// always off, and the dialog is always centered, whatever the option holds.
    /// </summary>
    public Dictionary<string, object?> ToAttributes()
    {
        // A new Id is built on every call, so calling it twice gives two different dialog ids.
        return new()
        {
            [nameof(Class)] = Class,
            [nameof(Title)] = Title,
            [nameof(Size)] = Size,
            ["IsCentered"] = true,
            [nameof(ShowHeader)] = false,
            ["ShowFooter"] = false,
            ["ShowMaximizeButton"] = false,
            [nameof(ShowHeaderCloseButton)] = false,
            [nameof(FullScreenSize)] = FullScreen ? FullScreenSize.Always:FullScreenSize.None,
            [nameof(BodyTemplate)] = BodyTemplate,
            [nameof(HeaderToolbarTemplate)] = HeaderToolbarTemplate,
            ["Id"] = $"m-modal-dialog-{CommonUtil.ConvertTo62(CommonUtil.GuidToLongID())}"
        };
    }
}
