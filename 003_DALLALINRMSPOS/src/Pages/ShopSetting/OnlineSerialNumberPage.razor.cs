/*
 * Renders a settings page for how online orders get serial numbers, and saves those settings.
 * After the first render, the cached online configuration is passed through DeepCloneByEmit and
 * stored in shopConfig, with a loading indicator shown meanwhile. The hand-built render tree binds
 * the type cards, the two range inputs and the takeout switch straight to shopConfig fields, so
 * user edits change only that object. Save serializes the whole of shopConfig to JSON, compresses
 * it with Zstd and Base64-encodes it. It sends the result with a list of the four properties this
 * page edits, then shows a confirmation message.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.Config;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.ViewModels.ShopConfig;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public class OnlineSerialNumberPage : POS.Components.Cores.BaseComponent
    {
        /// <summary>
        /// The same literal attribute is also written inline in every AddMarkupContent string
        /// below, so changing this constant alone leaves the static markup with the old attribute.
        /// </summary>
        private const string ScopeAttribute = "b-piu7npr66w";

        private const string LoadingText = "加载中，请稍候...";

        /// <summary>
        /// Values match the SerialNumberType numbers the cards below set: "1" for the fixed start
        /// and "0" for the random start.
        /// </summary>
        private IEnumerable<SelectedItem> Items { get; set; } = new[]
       {
            new SelectedItem() { Text = "固定初始号", Value = "1"},
            new SelectedItem() { Text = "随机初始号", Value = "0"}
        };


        public bool IsTableDropdownOpen = false;

        /// <summary>
        /// Starts as an empty model so the first render, which happens before LoadData runs, has
        /// non-null fields to bind to; RefreshShopConfig later replaces it.
        /// </summary>
        public ShopSystemConfigVModel shopConfig = new();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Data loads only once, after the first render, so the page first paints with the
            // defaults of a new ShopSystemConfigVModel.
            if (firstRender)
            {
                await LoadData();
                // Changes made in OnAfterRenderAsync do not re-render on their own, so without
                // this call the loaded values would not show until the next user event.
                StateHasChanged();
            }
        }

        //加载数据
        private async Task LoadData()
        {
            await InvokeInLoading(async () =>
            {
                await RefreshShopConfig();
            }, LoadingText, null, null, 200);
        }

        private async Task RefreshShopConfig()
        {
            // Binding targets the object returned by DeepCloneByEmit, not
            // DataCache.Instance.OnlineConfig itself, so edits land on that returned object.
            shopConfig = ObjectCopyUtil.DeepCloneByEmit<ShopSystemConfigVModel>(DataCache.Instance.OnlineConfig);
            await Task.CompletedTask;
        }

        private async Task Save()
        {
            await InvokeInLoading(async () =>
            {
                ShopConfigService shopCofigRepo = new();
                ShopConfigViewModel shopConfigVModel = new ShopConfigViewModel();
                // Pipeline: shopConfig is turned into a JSON string, then into UTF-8 bytes, then
                // compressed with Zstd, then Base64-encoded into the string field. Every property
                // is serialized, not only the four named below.
                shopConfigVModel.ShopConfig = Convert.ToBase64String(CompressUtil.CompressByZstd(System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(shopConfig))));
                // These names match the three fields bound in BuildRenderTree plus
                // SerialNumberType, which the cards set; a new bound field needs its name added
                // here to be listed.
                shopConfigVModel.UpdateProperties = new string[]
                {
                    "SerialNumberType",
                    "SerialNumberRangeMin",
                    "SerialNumberRangeMax",
                    "IsTakeoutGenerateSerialNumber"
                };
                await shopCofigRepo.SaveShopConfigAsync(shopConfigVModel);
                // Runs only after SaveShopConfigAsync completes; if that call throws, this line is
                // skipped.
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, LoadingText, null, null, 0);
        }

        /// <summary>
        /// Sequence numbers are fixed literals per call site so the renderer can diff frames; gaps
        /// such as 23 and 30 are harmless, but reusing one number at two sites within the same
        /// region breaks diffing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "b-setting-panel");
            builder.AddAttribute(2, "data-flag", "OnlineSerialNumberPage");
            builder.AddAttribute(3, ScopeAttribute);

            builder.OpenElement(4, "section");
            builder.AddAttribute(5, "class", "b-setting-panel__body");
            builder.AddAttribute(6, ScopeAttribute);

            // 流水号类型
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "b-setting-category1");
            builder.AddAttribute(9, ScopeAttribute);
            builder.AddMarkupContent(10, "<div class=\"b-setting-category1__label b-setting-category1__label--vertical\" b-piu7npr66w><div class=\"b-setting-category1__title\" b-piu7npr66w>流水号类型</div></div>");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "b-setting-category1__content");
            builder.AddAttribute(13, ScopeAttribute);
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "serial-number-type");
            builder.AddAttribute(16, ScopeAttribute);

            builder.OpenElement(17, "div");
            // Yields "serial-number-type__item selected" when SerialNumberType is 1, or the class
            // with a trailing space otherwise.
            builder.AddAttribute(18, "class", "serial-number-type__item " + (shopConfig.SerialNumberType == 1 ? "selected" : ""));
            // An EventCallback created with this re-renders this component after the handler runs,
            // so setting the field is enough to move the "selected" class.
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { shopConfig.SerialNumberType = 1; }));
            builder.AddAttribute(20, ScopeAttribute);
            builder.AddMarkupContent(21, "<div class=\"serial-number-type__type-name\" b-piu7npr66w>固定</div>");
            builder.AddMarkupContent(22, "<div class=\"serial-number-type__type-desc\" b-piu7npr66w><p b-piu7npr66w>初始的号码按自然序号递增，</p>\r\n                            <p b-piu7npr66w>例如：0001、0002、0003...</p></div>");
            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "serial-number-type__item " + (shopConfig.SerialNumberType == 0 ? "selected" : ""));
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { shopConfig.SerialNumberType = 0; }));
            builder.AddAttribute(27, ScopeAttribute);
            builder.AddMarkupContent(28, "<div class=\"serial-number-type__type-name  selected\" b-piu7npr66w>随机</div>");
            builder.AddMarkupContent(29, "<div class=\"serial-number-type__type-desc\" b-piu7npr66w><p b-piu7npr66w>初始的号码按随机生成，</p>\r\n                            <p b-piu7npr66w>例如：3899、5598、1299...</p></div>");
            builder.CloseElement();

            // These three closes end, in reverse order, the type container, the content div and
            // the category div opened at sequences 14, 11 and 7.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 流水号位数与范围
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "b-setting-category1");
            builder.AddAttribute(33, ScopeAttribute);
            builder.AddMarkupContent(34, "<div class=\"b-setting-category1__label b-setting-category1__label--vertical\" b-piu7npr66w><div class=\"b-setting-category1__title\" b-piu7npr66w>流水号位数与范围</div></div>");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "b-setting-category1__content");
            builder.AddAttribute(37, ScopeAttribute);
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "b-setting-form1");
            builder.AddAttribute(40, ScopeAttribute);
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "b-setting-form__item");
            builder.AddAttribute(43, ScopeAttribute);
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "b-setting-grid-columns b-setting-grid-columns--column2");
            builder.AddAttribute(46, ScopeAttribute);
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "b-setting-grid-columns__item");
            builder.AddAttribute(49, ScopeAttribute);
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "b-setting-control1");
            builder.AddAttribute(52, ScopeAttribute);
            builder.AddMarkupContent(53, "<div class=\"b-setting-control1__label\" b-piu7npr66w><div class=\"b-setting-control1__title\" b-piu7npr66w>流水号范围</div></div>");
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "b-setting-control1__content");
            builder.AddAttribute(56, ScopeAttribute);
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "serial-range-number");
            builder.AddAttribute(59, ScopeAttribute);
            // The lower end accepts 1 to 99998 and the upper end 2 to 99999, given as strings. No
            // code here checks that the minimum stays below the maximum.
            BuildRangeInput(builder, 60, "1", "99998", shopConfig.SerialNumberRangeMin,
                value => { shopConfig.SerialNumberRangeMin = value; },
                () => shopConfig.SerialNumberRangeMin);
            // Sequences 61 to 66 stay unused because the region in BuildRangeInput numbers its own
            // frames from 0.
            builder.AddMarkupContent(67, "\r\n");
            builder.AddMarkupContent(68, "<span class=\"serial-range-number__separator\" b-piu7npr66w>至</span>\r\n");
            BuildRangeInput(builder, 69, "2", "99999", shopConfig.SerialNumberRangeMax,
                value => { shopConfig.SerialNumberRangeMax = value; },
                () => shopConfig.SerialNumberRangeMax);
            // Nine closes match the nine elements opened from sequence 31 to 57; a missing or
            // extra close shifts every later element into the wrong parent.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 外卖单流水号
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "b-setting-category1");
            builder.AddAttribute(79, ScopeAttribute);
            // The highlighted description warns against changing this switch during business
            // hours, because doing so leaves serial numbers displayed inconsistently.
            builder.AddMarkupContent(80, "<div class=\"b-setting-category1__label b-setting-category1__label--horizontal\" b-piu7npr66w><div class=\"b-setting-category1__title\" b-piu7npr66w>外卖单流水号</div>\r\n                <div class=\"b-setting-category1__desc b-setting-category1__desc--highlight\" b-piu7npr66w>请勿在营业时段修改此开关，否则将导致流水号显示混乱\r\n                </div></div>");
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "b-setting-category1__content");
            builder.AddAttribute(83, ScopeAttribute);
            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "class", "b-setting-form1");
            builder.AddAttribute(86, ScopeAttribute);
            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "class", "b-setting-form__item");
            builder.AddAttribute(89, ScopeAttribute);
            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "b-setting-control1");
            builder.AddAttribute(92, ScopeAttribute);
            builder.AddMarkupContent(93, "<div class=\"b-setting-control1__label\" b-piu7npr66w><div class=\"b-setting-control1__title\" b-piu7npr66w>外卖单与其他订单的流水号共用本页面流水号的设置规则</div></div>");
            builder.OpenElement(94, "div");
            builder.AddAttribute(95, "class", "b-setting-control1__content");
            builder.AddAttribute(96, ScopeAttribute);
            builder.OpenComponent<Switch>(97);
            // Value, ValueChanged and ValueExpression together form the two-way binding that
            // @bind-Value would generate; ValueExpression identifies the bound field for the
            // component.
            builder.AddComponentParameter(98, "Value", shopConfig.IsTakeoutGenerateSerialNumber);
            builder.AddComponentParameter(99, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { shopConfig.IsTakeoutGenerateSerialNumber = value; }));
            builder.AddComponentParameter(100, "ValueExpression", (Expression<Func<bool>>)(() => shopConfig.IsTakeoutGenerateSerialNumber));
            builder.CloseComponent();
            // These six closes end, in reverse order, the elements opened at sequences 94, 90, 87,
            // 84, 81 and 77.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Closes the body section opened at sequence 4, so the footer below becomes a sibling
            // of the body rather than a child.
            builder.CloseElement();

            builder.OpenElement(102, "section");
            builder.AddAttribute(103, "class", "b-setting-panel__footer");
            builder.AddAttribute(104, ScopeAttribute);
            builder.OpenElement(105, "button");
            builder.AddAttribute(106, "class", "w-100 m-btn m-btn--primary-gradient m-btn--lg");
            // Each click of the button starts a full save of the current shopConfig through Save.
            builder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(108, ScopeAttribute);
            builder.AddMarkupContent(109, "保存");
            builder.CloseElement();
            builder.CloseElement();

            // Closes the outer panel section opened at sequence 0.
            builder.CloseElement();
        }

        /// <summary>
        /// Renders one bound numeric input for a range end: value supplies the shown number,
        /// setValue writes user changes back to shopConfig, and valueExpression names the bound
        /// field.
        /// </summary>
        private void BuildRangeInput(RenderTreeBuilder builder, int sequence, string min, string max, int value, Action<int> setValue, Expression<Func<int>> valueExpression)
        {
            // The region gives the inner frames their own sequence space starting at 0, so both
            // call sites can reuse 0 to 6 while the caller's sequence (60 or 69) tells them apart.
            builder.OpenRegion(sequence);
            builder.OpenComponent<BootstrapInputNumber<int>>(0);
            builder.AddComponentParameter(1, "class", "serial-range-number__bs-input");
            builder.AddComponentParameter(2, "Min", min);
            builder.AddComponentParameter(3, "Max", max);
            builder.AddComponentParameter(4, "Value", value);
            // Wrapping setValue in an EventCallback tied to this triggers a re-render of the page
            // after each change, so the lambdas only need to assign the field.
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<int>(this, setValue));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
