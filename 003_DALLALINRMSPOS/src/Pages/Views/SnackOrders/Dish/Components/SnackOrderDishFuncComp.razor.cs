/*
 * Renders the order-dish function buttons in one of two layouts chosen by
 * localConfig.OrderPayButtonOrderSortMode: mode 1 pages every visible button vertically through
 * the AutoPager components, and any other mode lays buttons in a fixed row with overflow moved
 * into a "more" popover. During initialization InitFuncSelfSetting loads this device's local
 * config, merges new enum values into the saved button order and splits the list, then
 * GetFuncDisplayInfo asks the parent for each button's name and enabled state. In mode 0 the fit
 * count is only known after the first render, so OnAfterRenderAsync measures the container in
 * JavaScript, splits the list again and re-renders. Button clicks go back to the parent through
 * OnFuncClick, and Refresh re-queries display info.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.AutoPager;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.POS.Components.DallalinPopover;
using DALLALIN.RMS.BusinessLogicCommon;

namespace DALLALIN.RMS.POS.Pages.Views.SnackOrders.Dish.Components;

/// <summary>
/// 小吃订单点餐功能按钮面板【组件】
/// </summary>
public class SnackOrderDishFuncComp : BaseComponent, IDisposable
{
    /// <summary>
    /// Starts as every enum value but the placeholder; InitFuncSelfSetting replaces it with the
    /// configured visible order.
    /// </summary>
    private List<SnackOrderDishFuncType> allFuncTypeItems = Enum.GetValues<SnackOrderDishFuncType>().Where(t => t != SnackOrderDishFuncType.未用_占位容错).ToList();


    [Parameter]
    public EventCallback<SnackOrderDishFuncType> OnFuncClick { get; set; }

    /// <summary>
    /// Invoked without a null check in OnInitializedAsync and Refresh, so a parent must supply it.
    /// </summary>
    [Parameter]
    public Func<List<SnackOrderDishFuncType>, Dictionary<SnackOrderDishFuncType, OrderDishFuncDisplayVModel>> GetFuncDisplayInfo { get; set; }

    /// <summary>
    /// 挂单（0表示无挂单或不需要挂单）
    /// </summary>
    [Parameter]
    public int HangOrderCount { get; set; } = 0;

    /// <summary>
    /// 功能按钮显示信息
    /// </summary>
    Dictionary<SnackOrderDishFuncType, OrderDishFuncDisplayVModel> funcDisplayMap = new();

    /// <summary>
    /// 客户端定制的可见的按钮
    /// </summary>
    List<SnackOrderDishFuncType> showFuncTypeItems = new();
    /// <summary>
    /// 客户端定制的可见的更多按钮
    /// </summary>
    List<SnackOrderDishFuncType> moreFuncTypeItems = new();

    /// <summary>
    /// Assigned in InitFuncSelfSetting; OnAfterRenderAsync and BuildRenderTree read its mode
    /// without a null check.
    /// </summary>
    private PosLocalConfigVModel localConfig;

    /// <summary>
    /// 浏览器视口最多可见范围
    /// </summary>
    int mostShowCount = 0;

    /// <summary>
    /// 当前组件的Id
    /// </summary>
    string Id = RMS.Common.CommonUtil.ConvertTo62(RMS.Common.SnowFlake.SnowFlakeUtil.GetId());

    private DallalinPopover moreFuncComp;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // mostShowCount is still 0 before this measurement, so Take(0) shows no fixed buttons
            // and Skip(0) puts every button into "more" until the re-render below.
            if (localConfig.OrderPayButtonOrderSortMode == 0)
            {
                // Example: a result of 6.8 truncates to 6, and the decrement leaves 5 fixed
                // buttons; a result below 1 gives 0 or -1, and Take/Skip with a non-positive count
                // send every button into "more".
                float len = await JSRuntime.InvokeAsync<float>("getVisibleItemCount", $"func-fixed-{Id}", 2.5f, 0.375f); //固定模式下须去重掉更多功能按钮区域（2.5格宽度 + 0.375格 gap 间距）
                mostShowCount = (int)len;
                mostShowCount--; //减掉更多功能按钮

                InitFuncSelfSetting();
                // Needed because OnAfterRenderAsync does not schedule a render of its own.
                StateHasChanged();
            }
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await Invoke(() =>
        {
            InitFuncSelfSetting();

            // Runs after InitFuncSelfSetting so the map is keyed by the configured list; a button
            // with no entry is skipped in BuildFuncItems.
            funcDisplayMap = GetFuncDisplayInfo(allFuncTypeItems); //【按钮】键显示行为信息
            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// 初始化功能项
    /// </summary>
    private void InitFuncSelfSetting()
    {
        //自定义显示功能项
        localConfig = DataCache.Instance.GetLocalConfig(RMS.Common.Platforms.WindowsHelper.GetDeviceSn());
        var allFuncTypeEnums = Enum.GetValues<SnackOrderDishFuncType>().Where(t => t != SnackOrderDishFuncType.未用_占位容错).Cast<Enum>().ToList();
        //如果配置文件还没有这个功能枚举项，就 拼接到配置文件里（导区正好可以先后追加此枚举，且旧的不删除，用以兼容旧点餐功能项的配置）
        var jsonConfig = PosLocalConfigVModel.InitLocalConfig(localConfig.OrderPayButtonOrderSort, allFuncTypeEnums);
        // Stores the merged order on localConfig so later reads of OrderPayButtonOrderSort see the
        // appended items.
        localConfig.OrderPayButtonOrderSort = jsonConfig;

        //【按钮】
        allFuncTypeItems = jsonConfig.DragDropItems?.Where(x => x.IsShow).OrderBy(x => x.SortIndex).Select(x => (SnackOrderDishFuncType)x.Id).ToList() ?? [];

        //定制顺序-滚动时，需要显示的功能按钮
        if (localConfig.OrderPayButtonOrderSortMode == 0)
        {
            // Example: 8 buttons with mostShowCount 5 gives 5 fixed buttons and 3 in "more".
            showFuncTypeItems = allFuncTypeItems.Take(mostShowCount).ToList();
            moreFuncTypeItems = allFuncTypeItems.Skip(mostShowCount).ToList();
        }
        else
        {
            // Scroll mode shares the same list instance and leaves moreFuncTypeItems unchanged.
            showFuncTypeItems = allFuncTypeItems;
        }
    }

    internal void Refresh()
    {
        // Lets the parent push changed names or enabled states without rebuilding the button
        // order.
        funcDisplayMap = GetFuncDisplayInfo(allFuncTypeItems); //【按钮】键显示行为信息
        StateHasChanged();
    }

    public void Dispose()
    {
    }

    private async Task MoreFuncClick(SnackOrderDishFuncType funcType)
    {
        await Invoke(async () =>
        {
            // Hides the popover first so the list closes before the parent reacts to the click.
            await moreFuncComp?.OnDisplay(false);
            await OnFuncClick.InvokeAsync(funcType);
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "func-comp");
        builder.AddAttribute(2, "data-flag", "SnackOrderDishFuncComp");
        // Only 1 selects scrolling; a mode other than 0 or 1 takes the fixed layout with the full
        // list from InitFuncSelfSetting's else branch and is never measured.
        if (localConfig.OrderPayButtonOrderSortMode == 1)
        {
            //滚动模式：上下翻页显示全部功能按钮
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "func-scroll");
            // The pager is created only when there is at least one button to page.
            if (!showFuncTypeItems.IsNullOrEmpty())
            {
                builder.OpenComponent<AutoPagerComp>(5);
                builder.AddComponentParameter(6, "ItemClassName", "shortcut__item");
                builder.AddComponentParameter(7, "Direction", DirectionType.vertical);
                builder.AddAttribute(8, "ChildContent", new RenderFragment(BuildScrollContent));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
        else
        {
            //固定模式：放不下的功能按钮收进「更多」
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "func-fixed");
            // The per-instance Id keeps the JavaScript measurement on this panel when several are
            // on the page.
            builder.AddAttribute(11, "id", $"func-fixed-{Id}");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "b-shortcut shortcut");
            BuildFuncItems(builder, 14, showFuncTypeItems, funcType => OnFuncClick.InvokeAsync(funcType));
            builder.CloseElement();
            // The popover exists only when there is overflow, which includes the first mode-0
            // render.
            if (!moreFuncTypeItems.IsNullOrEmpty())
            {
                builder.OpenComponent<DallalinPopover>(15);
                builder.AddComponentParameter(16, "HideParentNode", true);
                builder.AddAttribute(17, "ChildContent", new RenderFragment(BuildMoreContent));
                // The captured reference lets MoreFuncClick close the popover.
                builder.AddComponentReferenceCapture(18, value => moreFuncComp = (DallalinPopover)value);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// 滚动模式的翻页内容
    /// </summary>
    private void BuildScrollContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AutoPagerScrollContainerComp>(0);
        builder.AddComponentParameter(1, "ClassName", "b-shortcut shortcut j-mouse-y-scroll");
        builder.AddAttribute(2, "ChildContent", new RenderFragment(b => BuildFuncItems(b, 0, showFuncTypeItems, funcType => OnFuncClick.InvokeAsync(funcType))));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "func-pagination");
        builder.OpenComponent<AutoPagerPrevComp>(5);
        builder.AddComponentParameter(6, "ClassName", "func-pagination__prev");
        builder.AddAttribute(7, "ChildContent", new RenderFragment(b => b.AddMarkupContent(0, "<i class=\"iconfont icon-d-arrow-up\"></i>")));
        builder.CloseComponent();
        builder.OpenComponent<AutoPagerNextComp>(8);
        builder.AddComponentParameter(9, "ClassName", "func-pagination__next");
        builder.AddAttribute(10, "ChildContent", new RenderFragment(b => b.AddMarkupContent(0, "<i class=\"iconfont icon-d-arrow-down\"></i>")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// 「更多」弹出层内容
    /// </summary>
    private void BuildMoreContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DallalinPopoverTag>(0);
        builder.AddComponentParameter(1, "ClassName", "func-more");
        // The "more" tag itself raises OnFuncClick with the placeholder value, so the parent also
        // sees a click on it.
        builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create(this, () => OnFuncClick.InvokeAsync(SnackOrderDishFuncType.未用_占位容错)));
        builder.AddAttribute(3, "ChildContent", new RenderFragment(b => b.AddMarkupContent(0, "<span>更多</span>\r\n                        <i class=\"iconfont icon-d-arrow-down\"></i>")));
        builder.CloseComponent();

        builder.OpenComponent<DallalinPopoverContent>(4);
        builder.AddComponentParameter(5, "ClassName", "func-more-popover");
        builder.AddAttribute(6, "ChildContent", new RenderFragment(b =>
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "func-more-popover__content");
            b.OpenElement(2, "div");
            b.AddAttribute(3, "class", "b-shortcut shortcut");
            // Popover buttons route through MoreFuncClick so the popover closes before the click
            // is forwarded.
            BuildFuncItems(b, 4, moreFuncTypeItems, MoreFuncClick);
            b.CloseElement();
            b.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// 功能按钮列表（不可用的按钮不响应点击，挂单按钮显示挂单数）
    /// </summary>
    private void BuildFuncItems(RenderTreeBuilder builder, int sequence, List<SnackOrderDishFuncType> funcTypeItems, Func<SnackOrderDishFuncType, Task> onClick)
    {
        // The region gives the loop its own sequence space, so the fixed numbers 0 to 6 inside
        // cannot clash with the caller's sequence numbers.
        builder.OpenRegion(sequence);
        foreach (var funcItem in funcTypeItems)
        {
            // A missing key leaves funcDisplay null; such buttons and blank-named ones are
            // skipped.
            funcDisplayMap.TryGetValue(funcItem, out var funcDisplay);
            if (funcDisplay == null || funcDisplay.Name.IsNullOrWhiteSpace())
            {
                continue;
            }

            builder.OpenElement(0, "div");
            // A disabled button gets the extra class and no onclick attribute, so clicking it does
            // nothing.
            if (funcDisplay.Enabled)
            {
                builder.AddAttribute(1, "class", "b-shortcut__item shortcut__item");
                // Each iteration has its own foreach variable, so every button sends its own
                // function type.
                builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => onClick(funcItem)));
            }
            else
            {
                builder.AddAttribute(3, "class", "b-shortcut__item shortcut__item disabled");
            }
            builder.AddContent(4, funcDisplay.Name);
            // The hang-bill button always shows the count, including 0.
            if (funcItem == SnackOrderDishFuncType.HangBill)
            {
                builder.OpenElement(5, "span");
                builder.AddContent(6, HangOrderCount);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseRegion();
    }
}
