/*
 * Lets staff choose how fast-food orders are picked up and, for the meal-card and table modes, how
 * the POS reminds when that number is missing. The online config comes from DataCache after the
 * first render and is then re-rendered, so the first paint shows defaults. MealPickupMode, set by
 * clicking a mode card, decides whether the reminder section appears and which label it shows.
 * Saving serializes the whole config, compresses and encodes it, and sends it with a list of
 * property names.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.Config;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.ViewModels.ShopConfig;
using DALLALIN.RMS.POS.Components.Cores;

using System.Linq.Expressions;
using System.Text;

namespace DALLALIN.RMS.POS.Pages.ShopSetting;

public class OnlineMealPickupModePage : BaseComponent
{
    /// <summary>
    /// 桌台下拉菜单是否打开
    /// </summary>
    public bool IsTableDropdownOpen = false;

    #region 门店配置实体
    /// <summary>
    /// Replaced on first render with the result of ObjectCopyUtil.DeepCloneByEmit over the cached
    /// online config; every handler here writes into this object.
    /// </summary>
    public ShopSystemConfigVModel shopConfig = new();

    /// <summary>
    /// Options for the reminder Select&lt;int&gt;, which is bound to the int NotMealNumberRemind;
    /// each Value holds the string form of 0, 1 or 2.
    /// </summary>
    private IEnumerable<SelectedItem> Items { get; set; } =
    [
        new() { Text = "不提醒", Value = "0" },
        new() { Text = "提醒：可选跳过", Value = "1" },
        new() { Text = "提醒：必填", Value = "2" }
    ];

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

        // Data loads only on the first render, and StateHasChanged forces the render that shows
        // it.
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
    private async Task RefreshShopConfig()
    {
        // 刷新缓存中的门店配置
        shopConfig = ObjectCopyUtil.DeepCloneByEmit(DataCache.Instance.OnlineConfig);

        await Task.CompletedTask;
    }
    #endregion

    #region 保存门店配置
    /// <summary>
    /// The config becomes JSON via Newtonsoft, then UTF-8 bytes, then Zstd compression, then Base64
    /// to fit the string ShopConfig property. The whole object is encoded, and UpdateProperties
    /// names three fields; OrderMultipleNumber has no control on this page, so it is sent with its
    /// loaded value.
    /// </summary>
    private async Task Save()
    {
        await InvokeInLoading(async () =>
        {
            var svc = new ShopConfigService();
            ShopConfigViewModel config = new ShopConfigViewModel();
            config.ShopConfig = Convert.ToBase64String(CompressUtil.CompressByZstd(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(shopConfig))));

            // 指定只更新某些字段
            config.UpdateProperties =
             [
                 "MealPickupMode",
                    "NotMealNumberRemind",
                    "OrderMultipleNumber"
             ];
            await svc.SaveShopConfigAsync(config);
            await AlertDialog.ShowInfoMessage("保存成功！");
        }, "加载中，请稍候...", null, null, 0);
    }
    #endregion

    #endregion

    #region 页面布局
    private const string ScopeAttribute = "b-jwklr1r75h";
    private const string Gap = "\r\n";

    /// <summary>
    /// Helpers take fixed sequence blocks: three for OpenScoped, six for AddPickupMode, five for
    /// AddRemindSelect. For example, AddPickupMode at 17 uses 17–22, so the Gap takes 23 and the
    /// next card starts at 24.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "b-setting-panel");
        builder.AddAttribute(2, "data-flag", "OnlineMealPickupModePage");
        builder.AddAttribute(3, ScopeAttribute);
        OpenScoped(builder, 4, "section", "b-setting-panel__body");

        // 快餐取餐方式
        OpenScoped(builder, 7, "div", "b-setting-category1");
        builder.AddMarkupContent(10, "<div class=\"b-setting-category1__label b-setting-category1__label--vertical\" b-jwklr1r75h><div class=\"b-setting-category1__title\" b-jwklr1r75h>快餐取餐方式</div></div>\r\n");
        OpenScoped(builder, 11, "div", "b-setting-category1__content");
        OpenScoped(builder, 14, "div", "meal-pickup-mode");
        // Each card passes its mode 1, 2 or 3; the card equal to MealPickupMode gets the selected
        // class.
        AddPickupMode(builder, 17, 1,
            "<div class=\"meal-pickup-mode__title\" b-jwklr1r75h>取餐号取餐</div>\r\n",
            "<div class=\"meal-pickup-mode__desc\" b-jwklr1r75h>默认按[流水号]，可更改为顾客手机号或口令方式</div>");
        builder.AddMarkupContent(23, Gap);
        AddPickupMode(builder, 24, 2,
            "<div class=\"meal-pickup-mode__title\" b-jwklr1r75h>餐牌号取餐</div>\r\n",
            "<div class=\"meal-pickup-mode__desc\" b-jwklr1r75h>收银员可手输餐牌号取餐，未输入餐牌号时按流水号取餐</div>");
        builder.AddMarkupContent(30, Gap);
        AddPickupMode(builder, 31, 3,
            "<div class=\"meal-pickup-mode__title\" b-jwklr1r75h>桌台取餐号</div>\r\n",
            "<div class=\"meal-pickup-mode__desc\" b-jwklr1r75h>从门店桌台中选择，未选择桌台号时按流水号取餐</div>");
        // Closes the mode list; the remark stays inside the content, which the next two closes end
        // with the category.
        builder.CloseElement();
        builder.AddMarkupContent(37, Gap);
        builder.AddMarkupContent(38, "<div class=\"b-setting-remark\" b-jwklr1r75h>注：顾客手机号或口令方式，请前往商户后台或管理移动端</div>");
        builder.CloseElement();
        builder.CloseElement();

        // 提醒方式设置
        if (shopConfig.MealPickupMode == 2 || shopConfig.MealPickupMode == 3)
        {
            // Only modes 2 and 3 render this section. Choosing mode 1 hides it, but
            // NotMealNumberRemind keeps its value and is still saved.
            OpenScoped(builder, 39, "div", "b-setting-category1");
            builder.AddMarkupContent(42, "<div class=\"b-setting-category1__label b-setting-category1__label--vertical\" b-jwklr1r75h><div class=\"b-setting-category1__title\" b-jwklr1r75h>提醒方式设置</div></div>\r\n");
            OpenScoped(builder, 43, "div", "b-setting-category1__content");
            OpenScoped(builder, 46, "div", "b-setting-form1");
            // Modes 2 and 3 exclude each other, so only one item appears. Each uses its own
            // sequence range, 49–63 or 64–78, so the diff tells the two apart. Both bind the same
            // NotMealNumberRemind, so switching modes keeps the chosen reminder.
            if (shopConfig.MealPickupMode == 2)
            {
                OpenScoped(builder, 49, "div", "b-setting-form__item");
                OpenScoped(builder, 52, "div", "b-setting-control1");
                builder.AddMarkupContent(55, "<div class=\"b-setting-control1__label\" b-jwklr1r75h><div class=\"b-setting-control1__title\" b-jwklr1r75h>餐牌号未输入时提醒方式</div></div>\r\n");
                OpenScoped(builder, 56, "div", "b-setting-control1__content");
                AddRemindSelect(builder, 59);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            if (shopConfig.MealPickupMode == 3)
            {
                OpenScoped(builder, 64, "div", "b-setting-form__item");
                OpenScoped(builder, 67, "div", "b-setting-control1");
                builder.AddMarkupContent(70, "<div class=\"b-setting-control1__label\" b-jwklr1r75h><div class=\"b-setting-control1__title\" b-jwklr1r75h>桌台号未选择时提醒方式</div></div>\r\n");
                OpenScoped(builder, 71, "div", "b-setting-control1__content");
                AddRemindSelect(builder, 74);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // Closes the form, content and category of this section; the Gap after the body takes
            // 79 whether or not the section was rendered.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        // 关闭页面主体
        builder.CloseElement();
        builder.AddMarkupContent(79, Gap);

        // 底部保存按钮
        OpenScoped(builder, 80, "section", "b-setting-panel__footer");
        builder.OpenElement(83, "button");
        builder.AddAttribute(84, "class", "w-100 m-btn m-btn--primary-gradient m-btn--lg");
        builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
        builder.AddAttribute(86, ScopeAttribute);
        builder.AddMarkupContent(87, "保存");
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
    /// 取餐方式选项（占用6个序号）
    /// </summary>
    private void AddPickupMode(RenderTreeBuilder builder, int sequence, int mode, string titleMarkup, string descMarkup)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "meal-pickup-mode__item " + (shopConfig.MealPickupMode == mode ? "selected" : ""));
        // The lambda captures this card's mode, so a click sets MealPickupMode and the re-render
        // shows or hides the reminder section.
        builder.AddAttribute(sequence + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => shopConfig.MealPickupMode = mode));
        builder.AddAttribute(sequence + 3, ScopeAttribute);
        builder.AddMarkupContent(sequence + 4, titleMarkup);
        builder.AddMarkupContent(sequence + 5, descMarkup);
        builder.CloseElement();
    }

    /// <summary>
    /// 提醒方式下拉框（占用5个序号）
    /// </summary>
    private void AddRemindSelect(RenderTreeBuilder builder, int sequence)
    {
        // Value passes the current setting in and ValueChanged writes the choice back;
        // ValueExpression tells the component which field it is bound to, as Blazor input
        // components expect.
        builder.OpenComponent<Select<int>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Items", Items);
        builder.AddComponentParameter(sequence + 2, "Value", shopConfig.NotMealNumberRemind);
        builder.AddComponentParameter(sequence + 3, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) =>
        {
            shopConfig.NotMealNumberRemind = value;
        }));
        builder.AddComponentParameter(sequence + 4, "ValueExpression", (Expression<Func<int>>)(() => shopConfig.NotMealNumberRemind));
        builder.CloseComponent();
    }
    #endregion
}
