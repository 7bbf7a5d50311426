/*
 * Renders a settings panel for choosing how weighed-item barcodes from an electronic scale are
 * read, and saves that choice. After the first render it loads the cached offline POS config into
 * globalConfig inside a loading wrapper, then forces a redraw. The radio options write
 * BarcodeScaleType directly. When that type is above zero, numeric fields appear and write the
 * flag and precision strings back through ValueChanged callbacks. Save passes the model and the
 * names of those four properties to PosConfigService, then shows a confirmation message.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.Business.Services;
using System.Threading.Tasks;
using DALLALIN.RMS.Business;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public class LocalBarcodeScalePage : BaseComponent
    {
        /// <summary>
        /// The same scope string is added as an attribute on each built element and is also written
        /// literally inside the markup strings below, so a change here has to be made in those
        /// literals too.
        /// </summary>
        private const string CssScope = "b-ymq4vxjzqf";

        /// <summary>
        /// Starts as an empty model so the first render, which runs before LoadData, has values to
        /// read; RefreshGlobalConfig replaces it.
        /// </summary>
        public PosGlobalConfigVModel globalConfig = new PosGlobalConfigVModel();
        public bool ShowIntelligentMenuType;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Data loads only after the first render, so the initial markup comes from the empty
            // model and StateHasChanged redraws it with the loaded values.
            if (firstRender)
            {
                await LoadData();
                StateHasChanged();
            }
        }

        private async Task LoadData()
        {
            await InvokeInLoading(async () =>
            {
                await RefreshGlobalConfig();

            }, "加载中，请稍候...", null, null, 200);
        }

        private async Task RefreshGlobalConfig()
        {
            // The form binds to whatever object this returns, and every edit is made on it
            // directly until Save runs.
            globalConfig = DataCache.Instance.OfflineConfigClone;
            await Task.CompletedTask;
        }

        private async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                PosConfigService posConfigService = new PosConfigService();
                // The four property names go in by nameof, so renaming a model property keeps this
                // field list in step.
                await posConfigService.SavePosConfigAsync(globalConfig, nameof(globalConfig.BarcodeScaleType),
                    nameof(globalConfig.BarcodeScaleFlag),
                    nameof(globalConfig.BarcodeScaleAmountDegree),
                    nameof(globalConfig.BarcodeScaleWeightDegree));
                // Reached only when the save call completes without throwing.
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...", null, null, 200);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "b-setting-panel");
            builder.AddAttribute(2, "data-flag", "LocalBarcodeScalePage");
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "section");
            builder.AddAttribute(5, "class", "b-setting-panel__body");
            builder.AddAttribute(6, CssScope);

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "b-setting-area");
            builder.AddAttribute(9, CssScope);
            builder.AddMarkupContent(10, "<div class=\"b-setting-area__title\" b-ymq4vxjzqf>称重菜条码识别规则</div>");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "part");
            builder.AddAttribute(13, CssScope);

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "b-setting-form b-setting-form--combine");
            builder.AddAttribute(16, CssScope);
            // Sequence numbers 17 to 21 each open a region in AddScaleTypeOption, so the helper's
            // inner numbering can restart at 0 without clashing with this method's numbers.
            AddScaleTypeOption(builder, 17, 0, "无条码");
            AddScaleTypeOption(builder, 18, 1, "2位秤标识+5位菜品条码+5位金额+1位校验码(13位电子秤)");
            AddScaleTypeOption(builder, 19, 2, "2位秤标识+5位菜品条码+5位重量+1位校验码(13位电子秤))");
            AddScaleTypeOption(builder, 20, 3, "2位秤标识+5位菜品条码+5位金额+5位重量+1位校验码(18位电子秤)");
            AddScaleTypeOption(builder, 21, 4, "2位秤标识+5位菜品条码+5位重量+5位金额+1位校验码(18位电子秤)");
            builder.CloseElement();

            // Type 0 means no barcode, so the flag and precision inputs are hidden; their values
            // stay in globalConfig and are still passed to Save.
            if (globalConfig.BarcodeScaleType > 0)
            {
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "fill");
                builder.AddAttribute(24, CssScope);
                // The flag uses the Number type with a length of 2; null min and max leave those
                // parameters off.
                AddNumberInput(builder, 25, "2位秤标识：", DallalinInput.DallalinInputType.Number, 2, null, null,
                    globalConfig.BarcodeScaleFlag, value => globalConfig.BarcodeScaleFlag = value);
                AddNumberInput(builder, 26, "条码金额精度(0到2)：", DallalinInput.DallalinInputType.Int, 2, "0", "2",
                    globalConfig.BarcodeScaleAmountDegree, value => globalConfig.BarcodeScaleAmountDegree = value);
                AddNumberInput(builder, 27, "条码重量精度(0到3)：", DallalinInput.DallalinInputType.Int, 1, "0", "3",
                    globalConfig.BarcodeScaleWeightDegree, value => globalConfig.BarcodeScaleWeightDegree = value);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(28, "section");
            builder.AddAttribute(29, "class", "b-setting-panel__footer");
            builder.AddAttribute(30, CssScope);
            builder.OpenElement(31, "button");
            builder.AddAttribute(32, "class", "w-100 m-btn m-btn--primary-gradient m-btn--lg");
            // Save is wrapped as a Func<Task>, so the callback awaits it before the component
            // re-renders.
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Save)));
            builder.AddAttribute(34, CssScope);
            builder.AddContent(35, "保存");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void AddScaleTypeOption(RenderTreeBuilder builder, int sequence, int scaleType, string title)
        {
            // A region gives each call its own sequence space, so repeated calls reuse inner
            // numbers 0 to 18 and diffing stays stable.
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-setting-form__item");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "b-setting-radio");
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "label");
            builder.AddAttribute(7, "class", "b-setting-radio__label");
            builder.AddAttribute(8, CssScope);

            builder.OpenElement(9, "input");
            builder.AddAttribute(10, "class", "b-setting-radio__input");
            builder.AddAttribute(11, "type", "radio");
            // All options share one name, so the browser lets only one of them be checked at a
            // time.
            builder.AddAttribute(12, "name", "pickupMode");
            builder.AddAttribute(13, "value", scaleType.ToString());
            // The lambda captures this option's scaleType. Picking the third option sets the type
            // to 2, and the re-render then updates the checked state and shows the numeric inputs.
            builder.AddAttribute(14, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => { globalConfig.BarcodeScaleType = scaleType; }));
            // Checked state is recomputed from the model on every render rather than kept by the
            // browser.
            builder.AddAttribute(15, "checked", globalConfig.BarcodeScaleType == scaleType);
            builder.AddAttribute(16, CssScope);
            builder.CloseElement();

            builder.AddMarkupContent(17, "<span class=\"b-setting-radio__radio\" b-ymq4vxjzqf></span>");
            // The title string is concatenated directly into the markup.
            builder.AddMarkupContent(18, "<div class=\"b-setting-radio__content\" b-ymq4vxjzqf><div class=\"b-setting-radio__title\" b-ymq4vxjzqf>" + title + "</div></div>");

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseRegion();
        }

        private void AddNumberInput(RenderTreeBuilder builder, int sequence, string label, DallalinInput.DallalinInputType inputType,
            int maxLength, string min, string max, string value, Action<string> setValue)
        {
            // Opens its own region for the same reason as AddScaleTypeOption, so the three inputs
            // sharing inner numbers 0 to 15 do not collide.
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-setting-form__item");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "b-setting-radio");
            builder.AddAttribute(5, CssScope);
            builder.AddMarkupContent(6, "<label class=\"b-setting-radio__label\" b-ymq4vxjzqf>" + label + "</label>");

            builder.OpenComponent<DallalinInput>(7);
            builder.AddComponentParameter(8, "InputType", inputType);
            builder.AddComponentParameter(9, "MaxLength", maxLength);
            // Min and Max are added only when given, so the flag input receives neither parameter
            // rather than a null value.
            if (min != null)
            {
                builder.AddComponentParameter(10, "Min", min);
            }
            if (max != null)
            {
                builder.AddComponentParameter(11, "Max", max);
            }
            builder.AddComponentParameter(12, "ShowButton", true);
            builder.AddComponentParameter(13, "UseInputEvent", true);
            builder.AddComponentParameter(14, "Value", value);
            // Each change hands the new string to setValue, which assigns it to the matching
            // globalConfig property bound when this helper was called.
            builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            builder.CloseRegion();
        }
    }
}
