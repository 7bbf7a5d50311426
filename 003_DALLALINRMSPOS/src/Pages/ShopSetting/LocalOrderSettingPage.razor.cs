/*
 * Renders and saves this device's local ordering options: which fields dish search matches,
 * whether search results clear after a dish is added, and whether fast-food orders default to
 * whole-order takeaway. The config is fetched by device serial after the first render and then
 * re-rendered, so the first paint shows the defaults of a new PosLocalConfigVModel. Each option's
 * click handler writes straight into localConfig, and the event callback re-renders so the
 * selected and active classes follow. Nothing is persisted until the save button sends the config
 * under the same device serial.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.ShopSetting;

/// <summary>
/// 本机堂食点餐基础设置-堂食|外卖|快餐-页面
/// </summary>
public class LocalOrderSettingPage : BaseComponent
{
    #region POS入口类型
    /// <summary>
    /// POS入口类型
    /// </summary>
    [Parameter]
    public int posPageType { get; set; } = 0;
    #endregion
    #region 堂食|外卖|快餐-设置实体
    /// <summary>
    /// Starts as a new instance so BuildRenderTree has something to read before LoadData replaces
    /// it.
    /// </summary>
    public PosLocalConfigVModel localConfig = new();
    #endregion

    #region 页面初始化方法
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }
    #endregion

    #region 页面渲染完后
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Loading runs only on the first render; StateHasChanged is needed afterwards because
        // replacing localConfig here is not an event handler and does not itself trigger a render.
        if (firstRender)
        {
            await LoadData();
            this.StateHasChanged();
        }
    }

    #region 加载数据
    private async Task LoadData()
    {
        await InvokeInLoading(async () =>
        {
            await RefreshShopConfig();
        }, "加载中，请稍候...", null, null, 200);
    }
    #endregion
    #region 刷新店铺配置
    /// <summary>
    /// Replaces localConfig with the cached entry for this device's serial; the null-forgiving
    /// operator means a missing entry is not checked. Null list fields become empty lists, so the
    /// config this page holds and saves carries no null lists. Nothing is awaited, so
    /// Task.CompletedTask only satisfies the async signature.
    /// </summary>
    private async Task RefreshShopConfig()
    {
        // 刷新缓存中的门店配置
        localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn())!;
        // 刷新称重模式操作按钮下拉列表
        if (localConfig.ScaleOperatingButtons == null)
        {
            localConfig.ScaleOperatingButtons = new List<int>();
        }
        // 刷新称重模式页面下拉列表
        if (localConfig.WeightedModePages == null)
        {
            localConfig.WeightedModePages = new List<int>();
        }

        await Task.CompletedTask;
    }
    #endregion

    #region 保存门店配置
    /// <summary>
    /// Sends the whole localConfig with the device serial and an array of property names. The names
    /// are plain strings, so renaming a property on PosLocalConfigVModel will not update them. The
    /// array also lists scale and weighing settings this page does not render. The success message
    /// runs only after the save call returns.
    /// </summary>
    private async Task SaveGlobalConfig()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            PosConfigService obb = new PosConfigService();
            await obb.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig,
            new string[] {                "IsDisplayScaleOperatingButton",
                "ScaleOperatingButtons",
                "IsContinuousWeighMode",
                "IsQuickWeigh",
                "IsScanWeigh",
                "WeightedModePages",
                "IsEntireOrderPack",
                "IsDishSearchName",
                "IsDishSearchInitial",
                "IsDishSearchMnemonicCode",
                "IsDishSearchAlias",
                "IsDishSearchPrice",
                "IsDishSearchSerial",
                "IsDishSearchReset"
            });
            await AlertDialog.ShowInfoMessage("保存成功！");
        }, "保存中...", null, null, 200);
    }
    #endregion
    #endregion

    #region 页面布局
    /// <summary>
    /// Added to every element built here and written by hand into the raw markup strings, since
    /// AddMarkupContent emits HTML as-is and would otherwise lack the attribute the isolated styles
    /// match on.
    /// </summary>
    private const string ScopeAttribute = "b-sw1yd8qso8";
    private const string Gap = "\r\n";

    /// <summary>
    /// Sequence numbers are fixed per call site so the diff can match frames between renders.
    /// OpenScoped takes three numbers and AddOption five, so the next literal skips ahead:
    /// OpenScoped at 4 uses 4–6 and the next starts at 7; AddOption at 18 uses 18–22 and the Gap is
    /// 23. Every open must be matched by one CloseElement.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "b-setting-panel");
        builder.AddAttribute(2, "data-flag", "LocalOrderSettingPage");
        builder.AddAttribute(3, ScopeAttribute);
        OpenScoped(builder, 4, "section", "b-setting-panel__body");

        // 菜品搜索设置
        OpenScoped(builder, 7, "div", "b-setting-category1");
        builder.AddMarkupContent(10, "<div class=\"b-setting-category1__label b-setting-category1__label--vertical\" b-sw1yd8qso8><div class=\"b-setting-category1__title\" b-sw1yd8qso8>菜品搜索设置</div>\r\n<div class=\"b-setting-category1__desc\" b-sw1yd8qso8>使用[菜品搜索]功能时，支持以下勾选方式进行搜索</div></div>\r\n");
        OpenScoped(builder, 11, "div", "b-setting-category1__content");
        OpenScoped(builder, 14, "div", "panel-search mt-gap");
        // Dish-name search is shown as fixed, selected and disabled, with no click handler, so
        // this page never changes IsDishSearchName; it is saved as loaded.
        builder.AddMarkupContent(17, "<div class=\"panel-search__item selected disabled\" b-sw1yd8qso8>菜品名称</div>\r\n");
        // The class is the base plus "selected" when the flag is true, otherwise a trailing space;
        // the click flips the flag and the re-render updates the class.
        AddOption(builder, 18, "panel-search__item " + (localConfig.IsDishSearchInitial ? "selected" : ""),
            () => localConfig.IsDishSearchInitial = !localConfig.IsDishSearchInitial, "首字母");
        builder.AddMarkupContent(23, Gap);
        AddOption(builder, 24, "panel-search__item " + (localConfig.IsDishSearchMnemonicCode ? "selected" : ""),
            () => localConfig.IsDishSearchMnemonicCode = !localConfig.IsDishSearchMnemonicCode, "助记码");
        builder.AddMarkupContent(29, Gap);
        AddOption(builder, 30, "panel-search__item " + (localConfig.IsDishSearchAlias ? "selected" : ""),
            () => localConfig.IsDishSearchAlias = !localConfig.IsDishSearchAlias, "菜品别名");
        builder.AddMarkupContent(35, Gap);
        AddOption(builder, 36, "panel-search__item " + (localConfig.IsDishSearchPrice ? "selected" : ""),
            () => localConfig.IsDishSearchPrice = !localConfig.IsDishSearchPrice, "菜品价格");
        builder.AddMarkupContent(41, Gap);
        AddOption(builder, 42, "panel-search__item " + (localConfig.IsDishSearchSerial ? "selected" : ""),
            () => localConfig.IsDishSearchSerial = !localConfig.IsDishSearchSerial, "菜品编码");
        // Closes panel-search, the content and the category, the three elements this section
        // opened.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(47, Gap);

        // 菜品搜索结果显示设置
        OpenScoped(builder, 48, "div", "b-setting-category1");
        builder.AddMarkupContent(51, "<div class=\"b-setting-category1__label b-setting-category1__label--vertical\" b-sw1yd8qso8><div class=\"b-setting-category1__title\" b-sw1yd8qso8>菜品搜索结果显示设置</div></div>\r\n");
        OpenScoped(builder, 52, "div", "b-setting-category1__content");
        OpenScoped(builder, 55, "div", "b-setting-form1");
        OpenScoped(builder, 58, "div", "b-setting-form1__item");
        OpenScoped(builder, 61, "div", "b-setting-control1");
        builder.AddMarkupContent(64, "<div class=\"b-setting-control1__label\" b-sw1yd8qso8><div class=\"b-setting-control1__title\" b-sw1yd8qso8>菜品加购后</div></div>\r\n");
        OpenScoped(builder, 65, "div", "b-setting-control1__content");
        OpenScoped(builder, 68, "div", "b-setting-box-select");
        // IsDishSearchReset is an int: 1 marks "clear" active and 2 marks "keep"; any other value,
        // such as 0, shows neither until one is clicked.
        AddOption(builder, 71, "b-setting-box-select__item  " + (localConfig.IsDishSearchReset == 1 ? "active" : ""),
            () => localConfig.IsDishSearchReset = 1, "清空搜索结果");
        builder.AddMarkupContent(76, Gap);
        AddOption(builder, 77, "b-setting-box-select__item  " + (localConfig.IsDishSearchReset == 2 ? "active" : ""),
            () => localConfig.IsDishSearchReset = 2, "保留搜索结果");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(82, Gap);

        // 快餐整单外带选择设置
        OpenScoped(builder, 83, "div", "b-setting-category1");
        builder.AddMarkupContent(86, "<div class=\"b-setting-category1__label b-setting-category1__label--vertical\" b-sw1yd8qso8><div class=\"b-setting-category1__title\" b-sw1yd8qso8>快餐整单外带选择设置</div></div>\r\n");
        OpenScoped(builder, 87, "div", "b-setting-category1__content");
        OpenScoped(builder, 90, "div", "b-setting-form1");
        OpenScoped(builder, 93, "div", "b-setting-form1__item");
        OpenScoped(builder, 96, "div", "b-setting-control1");
        builder.AddMarkupContent(99, "<div class=\"b-setting-control1__label\" b-sw1yd8qso8><div class=\"b-setting-control1__title\" b-sw1yd8qso8>整单外带</div></div>\r\n");
        OpenScoped(builder, 100, "div", "b-setting-control1__content");
        OpenScoped(builder, 103, "div", "b-setting-box-select");
        // Both options act on one bool, so exactly one is active; clicks set the value instead of
        // toggling it.
        AddOption(builder, 106, "b-setting-box-select__item  " + (localConfig.IsEntireOrderPack ? "active" : ""),
            () => localConfig.IsEntireOrderPack = true, "默认选择");
        builder.AddMarkupContent(111, Gap);
        AddOption(builder, 112, "b-setting-box-select__item  " + (!localConfig.IsEntireOrderPack ? "active" : ""),
            () => localConfig.IsEntireOrderPack = false, "默认不选择");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        // 关闭页面主体
        builder.CloseElement();
        // The close just above ends the panel body, so this break and the footer are siblings of
        // the body inside the outer section.
        builder.AddMarkupContent(117, Gap);

        // 底部保存按钮
        OpenScoped(builder, 118, "section", "b-setting-panel__footer");
        builder.OpenElement(121, "button");
        builder.AddAttribute(122, "class", "w-100 m-btn m-btn--primary-gradient m-btn--lg");
        // The method group is awaited by the callback, which re-renders once the save finishes.
        builder.AddAttribute(123, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveGlobalConfig));
        builder.AddAttribute(124, ScopeAttribute);
        builder.AddMarkupContent(125, "保存");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 打开带样式隔离属性的元素（占用3个序号）
    /// </summary>
    private static void OpenScoped(RenderTreeBuilder builder, int sequence, string element, string cssClass)
    {
        builder.OpenElement(sequence, element);
        builder.AddAttribute(sequence + 1, "class", cssClass);
        builder.AddAttribute(sequence + 2, ScopeAttribute);
    }

    /// <summary>
    /// 可点击的选项（占用5个序号）
    /// </summary>
    private void AddOption(RenderTreeBuilder builder, int sequence, string cssClass, Action onClick, string text)
    {
        // Binding the Action to this component makes the click re-render the page after it runs.
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", cssClass);
        builder.AddAttribute(sequence + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(sequence + 3, ScopeAttribute);
        builder.AddMarkupContent(sequence + 4, text);
        builder.CloseElement();
    }
    #endregion
}
