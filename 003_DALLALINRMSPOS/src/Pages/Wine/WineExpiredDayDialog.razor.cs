/*
 * Lets the user pick one expiry-day label from DisplayDays and returns a tuple to the caller:
 * whether a new label was created while the dialog was open, and the chosen label. Clicking a day
 * button only moves SelectedDay. SelectedExpiredLab starts as the caller's value and is replaced
 * by SelectedDay only when Submit runs. The inline input appears when the add button is shown and
 * clicked, and it feeds NewDay. AddCustomDay then either reuses a listed label with the same day
 * count or saves a new one through WineService and selects it.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RMS.Business.Services.Wine;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Wine;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Wine;

/// <summary>
/// 选择酒水有效期弹窗
/// </summary>
public class WineExpiredDayDialog : BaseDialog<(bool IsAdding, WineExpiredLabParamModel SelectedLab)>
{
    /// <summary>
    /// Written on every element and inside every markup string the dialog builds, so that styles
    /// scoped with this attribute match the generated markup.
    /// </summary>
    private const string ScopeAttribute = "b-tfke13racc";

    /// <summary>
    /// 是否显示添加按钮
    /// </summary>
    [Parameter]
    public bool CanShowAddButton { get; set; }

    /// <summary>
    /// Labels shown as buttons; AddCustomDay appends newly saved labels to this same list instance,
    /// so a list passed in by the caller grows as well.
    /// </summary>
    [Parameter]
    public List<WineExpiredLabParamModel> DisplayDays { get; set; } = [];
    /// <summary>
    /// Label the dialog opens with; it is copied into SelectedDay at startup and is what Close
    /// reports unless Submit has run first.
    /// </summary>
    [Parameter]
    public WineExpiredLabParamModel SelectedExpiredLab { get; set; } = new WineExpiredLabParamModel();

    /// <summary>
    /// 当前选中的天数
    /// </summary>
    protected WineExpiredLabParamModel SelectedDay { get; set; }

    /// <summary>
    /// 是否显示自定义输入弹窗
    /// </summary>
    protected bool ShowAddInput { get; set; }
    /// <summary>
    /// Set to true once a new label has been saved and never reset, so both Submit and Close report
    /// true afterwards, even when the user then cancels.
    /// </summary>
    protected bool IsAdding { get; set; }
    protected string NewDay;



    /// <summary>
    /// 组件初始化
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        // Seeds the highlight so the caller's label shows as selected on the first render of the
        // grid.
        SelectedDay = SelectedExpiredLab;
        return base.OnInitializedAsync();
    }

    /// <summary>
    /// 选择天数
    /// </summary>
    protected void SelectLab(WineExpiredLabParamModel item)
    {
        // Only the highlighted choice changes here; nothing reaches the caller until Submit.
        SelectedDay = item;
    }

    /// <summary>
    /// 添加自定义天数
    /// </summary>
    protected async Task AddCustomDay()
    {
        // Empty input or the exact text "0" ends without any change and leaves the inline input
        // open.
        if (NewDay.IsNullOrEmpty() || NewDay == "0")
        {
            return;
        }
        var newDay = NewDay.ToInt();

        // A day count already in the list is reused: it is selected and the input closes, with no
        // save and IsAdding left as it was. For example, typing 7 when a 7-day label exists just
        // highlights that button.
        var existDay = DisplayDays.FirstOrDefault(x => x.Day == newDay);
        if (existDay is not null)
        {
            SelectLab(existDay);
            ShowAddInput = false;
            return;
        }

        // The save, the list update and the state changes all run inside the base class loading
        // wrapper with the given waiting message.
        await base.InvokeInLoadingWithLoadingTimer(async () =>
        {
            var saveModel = new WineExpiredLabParamModel { Day = newDay };
            // The label returned by the service, not saveModel, is what gets listed and selected,
            // so any fields the service fills in are carried along.
            var expiredDay = await new WineService().SaveExpiredLabAsync(saveModel);
            DisplayDays.Add(expiredDay);
            SelectLab(expiredDay);
            ShowAddInput = false;
            IsAdding = true;
        }, "加载中，请稍候...", null, null, 200);
    }

    /// <summary>
    /// 提交选择
    /// </summary>
    public override async Task Submit()
    {
        // Commits the highlighted label before closing, so the caller receives (IsAdding, chosen
        // label).
        SelectedExpiredLab = SelectedDay;
        await Close((IsAdding, SelectedExpiredLab));
    }
    /// <summary>
    /// Cancel path: returns the label the dialog was opened with, while IsAdding still reports any
    /// label saved in the meantime.
    /// </summary>
    public override async Task Close()
    {
        await Close((IsAdding, SelectedExpiredLab));
    }

    /// <summary>
    /// 界面布局
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal wine-expired-day-modal");
        builder.AddAttribute(2, "data-flag", "WineExpiredDayDialog");
        builder.AddAttribute(3, ScopeAttribute);

        // 标题栏
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, ScopeAttribute);
        builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {ScopeAttribute}>选择有效期</div>");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(11, ScopeAttribute);
        builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {ScopeAttribute}></i>");
        builder.CloseElement();
        builder.CloseElement();

        // 内容区
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-modal__body wine-expired-day-modal__body");
        builder.AddAttribute(15, ScopeAttribute);

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "days-grid");
        builder.AddAttribute(18, ScopeAttribute);
        foreach (var day in DisplayDays)
        {
            // Matches on Day rather than object identity, so the caller's label is highlighted
            // even when it is a different instance from the list entry with the same day count.
            var isSelected = SelectedDay.Day == day.Day;
            // Every loop pass reuses sequence numbers 19 to 24, which is how Blazor expects
            // repeated content from one source location.
            builder.OpenElement(19, "button");
            // Unselected items get the class text "day-item " with a trailing space, and selected
            // ones get "day-item selected".
            builder.AddAttribute(20, "class", "day-item " + (isSelected ? "selected" : null));
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectLab(day)));
            builder.AddAttribute(22, ScopeAttribute);
            builder.AddContent(23, day.Day);
            builder.AddMarkupContent(24, " 天");
            builder.CloseElement();
        }
        if (CanShowAddButton)
        {
            builder.OpenElement(25, "button");
            builder.AddAttribute(26, "class", "day-item add");
            builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowAddInput = true));
            // The plus button stays in the tree but is hidden while the inline input is shown.
            builder.AddAttribute(28, "hidden", ShowAddInput);
            builder.AddAttribute(29, ScopeAttribute);
            builder.AddMarkupContent(30, $"<i class=\"iconfont icon-tianjiaanniu\" {ScopeAttribute}></i>");
            builder.CloseElement();
        }
        builder.CloseElement();

        // 自定义天数输入
        if (ShowAddInput)
        {
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "add-inline");
            builder.AddAttribute(33, ScopeAttribute);

            builder.OpenComponent<DallalinInput>(34);
            builder.AddComponentParameter(35, "Class", "add-inline__dallalin-stepper");
            builder.AddComponentParameter(36, "InputType", DallalinInput.DallalinInputType.Int);
            // Min and InputType are handed to DallalinInput; AddCustomDay itself only screens out
            // empty text and "0".
            builder.AddComponentParameter(37, "Min", "1");
            builder.AddComponentParameter(38, "ShowKeyBoard", true);
            builder.AddComponentParameter(39, "PlaceHolder", "请输入自定义天数");
            builder.AddComponentParameter(40, "ShowClear", true);
            builder.AddComponentParameter(41, "Value", NewDay);
            // Manual two-way binding: Value pushes NewDay in, and ValueChanged writes the typed
            // text back through this component, which triggers a re-render.
            builder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDay = value));
            builder.CloseComponent();

            builder.AddMarkupContent(43, " ");
            builder.OpenElement(44, "button");
            builder.AddAttribute(45, "class", "m-btn m-btn--xl m-btn--default");
            // Hides the input without clearing NewDay, so reopening it shows the last text
            // entered.
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowAddInput = false));
            builder.AddAttribute(47, ScopeAttribute);
            builder.AddMarkupContent(48, "取消");
            builder.CloseElement();

            builder.AddMarkupContent(49, " ");
            builder.OpenElement(50, "button");
            builder.AddAttribute(51, "class", "m-btn m-btn--xl m-btn--primary-outlined");
            builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCustomDay));
            builder.AddAttribute(53, ScopeAttribute);
            builder.AddMarkupContent(54, "确定");
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();

        // 底部按钮
        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "m-modal__footer");
        builder.AddAttribute(57, ScopeAttribute);
        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(60, ScopeAttribute);

        builder.OpenElement(61, "button");
        builder.AddAttribute(62, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(64, ScopeAttribute);
        builder.AddMarkupContent(65, "取消");
        builder.CloseElement();

        builder.AddMarkupContent(66, " ");
        builder.OpenElement(67, "button");
        builder.AddAttribute(68, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        builder.AddAttribute(70, ScopeAttribute);
        builder.AddMarkupContent(71, "确定");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
