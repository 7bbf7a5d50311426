/*
 * Shows and edits the shop's online ordering mode. After the first render, shopConfig is filled
 * from what DeepCloneByEmit returns for the cached OnlineConfig. Three clickable tabs set
 * OrderingMode to 1, 2 or 3, and a description block below follows the current value. Tab clicks
 * change only the shopConfig field, and nothing is sent until Save runs. Save serializes the whole
 * shopConfig, compresses and Base64-encodes it, and hands it to ShopConfigService together with
 * the single property name OrderingMode.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common;
using System;
using System.Text;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public class OnlineOrderModePage:POS.Components.Cores.BaseComponent
    {

        /// <summary>
        /// Page state that the tabs read and write; it starts as a default-constructed model, so
        /// the first render draws that model before LoadData replaces it.
        /// </summary>
        public ShopSystemConfigVModel shopConfig = new();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Loading waits until after the first render; the explicit StateHasChanged then
            // redraws the tabs and description with the loaded OrderingMode, which the first
            // render did not have.
            if (firstRender)
            {
                //注册数据加载
                await LoadData();
                StateHasChanged();
            }
        }

        /// <summary>
        /// 加载并显示页面数据
        /// </summary>
        private async Task LoadData()
        {
            await InvokeInLoading(async () =>
            {
                //获取数据
                await RefreshShopConfig();
               


            }, "加载中，请稍候...", null, null, 200);

        }

        private async Task RefreshShopConfig()
        {
            // The tab handlers write straight into shopConfig, so this assigns the DeepCloneByEmit
            // result rather than the cached OnlineConfig object itself.
            shopConfig = Business.DataCache.Instance.OnlineConfig.DeepCloneByEmit();
            await Task.CompletedTask;
        }



        private async Task Save()
        {
            await InvokeInLoading(async () =>
            {
                //保存并更新缓存
                var service = new Business.Services.Config.ShopConfigService();
                var model = new Models.ViewModels.ShopConfig.ShopConfigViewModel();
                // Payload chain: object to JSON text with Newtonsoft, to UTF-8 bytes, compressed
                // with Zstd, then Base64 so it travels as a string; the whole config is encoded,
                // not just the changed field.
                model.ShopConfig = Convert.ToBase64String(CompressUtil.CompressByZstd(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(shopConfig))));
                // Names the one property this page edits, while ShopConfig above still carries
                // every field of the serialized config.
                model.UpdateProperties = new string[] { "OrderingMode" };
                await service.SaveShopConfigAsync(model);
                // Runs only after SaveShopConfigAsync completes; an exception from the service
                // skips this line.
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "加载中，请稍候...", null, null, 0);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "b-setting-panel");
            builder.AddAttribute(2, "data-flag", "OnlineOrderModePage");

            builder.OpenElement(3, "section");
            builder.AddAttribute(4, "class", "b-setting-panel__body");

            //点餐模式切换
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "tabs-container");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "tabs-container__tab-list");

            builder.OpenElement(9, "div");
            // A tab's class gets "selected" appended only when OrderingMode equals its value; with
            // OrderingMode 2 this tab renders "tabs-container__tab-item " and the next one renders
            // "tabs-container__tab-item selected".
            builder.AddAttribute(10, "class", "tabs-container__tab-item " + (shopConfig.OrderingMode == 1 ? "selected" : ""));
            // The handler only changes OrderingMode; the selected tab and description follow on
            // the component's next render, and nothing is saved here.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { shopConfig.OrderingMode = 1; }));
            builder.AddContent(12, "正餐");
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "tabs-container__tab-item " + (shopConfig.OrderingMode == 2 ? "selected" : ""));
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { shopConfig.OrderingMode = 2; }));
            builder.AddContent(16, "快餐");
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "tabs-container__tab-item " + (shopConfig.OrderingMode == 3 ? "selected" : ""));
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { shopConfig.OrderingMode = 3; }));
            builder.AddContent(20, "正餐+快餐");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            //当前模式说明
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "order-dish-modes");
            // Only 1, 2 and 3 produce a description; any other value, such as a default 0 before
            // loading, leaves the order-dish-modes div empty.
            switch (shopConfig.OrderingMode)
            {
                case 1:
                    BuildModeItem(builder, "正餐点餐", "先下单后结账", "/images/setting/order_mode_1.png");
                    break;
                case 2:
                    BuildModeItem(builder, "快餐点餐", "先结账后下单", "/images/setting/order_mode_2.png");
                    break;
                case 3:
                    BuildModeItem(builder, "正餐+快餐点餐", "支持以上两种点餐模式", "/images/setting/order_mode_3.png");
                    break;
            }
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(23, "section");
            builder.AddAttribute(24, "class", "b-setting-panel__footer");
            builder.OpenElement(25, "button");
            builder.AddAttribute(26, "class", "w-100 m-btn m-btn--primary-gradient m-btn--lg");
            // Save is passed as a method group, so the click awaits the whole save inside
            // InvokeInLoading.
            builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddContent(28, "保存");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Writes one title, description and image block; its sequence numbers 40 to 51 stay clear
        /// of the caller's 0 to 28, and the switch above calls it at most once per render.
        /// </summary>
        private static void BuildModeItem(RenderTreeBuilder builder, string title, string description, string image)
        {
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "order-dish-modes__item");

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "order-dish-modes__title");
            builder.AddContent(44, title);
            builder.CloseElement();

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "order-dish-modes__desc");
            builder.AddContent(47, description);
            builder.CloseElement();

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "order-dish-modes__image");
            builder.OpenElement(50, "img");
            builder.AddAttribute(51, "src", image);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

    }
}
