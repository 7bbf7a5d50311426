/*
 * Settings panel for the dine-in ordering and checkout screens. It renders first with empty
 * default objects, then after the first render loads a per-device clone of the local config and a
 * deep clone of the online shop config from DataCache, and re-renders. Switches and the two
 * default-page tiles write straight into localConfig, and two rows open button-order dialogs that
 * receive the same localConfig instance. Save writes four named local properties through
 * PosConfigService, then sends the whole shop config as compressed Base64 to ShopConfigService,
 * naming TableCardAmountFloorShow as the one property to update. Until Save runs, edits touch only
 * the clones, not the cache.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Config;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.Models.ViewModels.ShopConfig;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Linq.Expressions;
using System.Text;
using Color = BootstrapBlazor.Components.Color;
namespace DALLALIN.RMS.POS.Pages.ShopSetting.Panel
{

    public class LocalStandartOrderAndSettleSettingPage : BaseComponent
    {
        private const string CssScope = "b-wxnvl5bt51";

        /// <summary>
        /// Starts as an empty instance so that the first render, which runs before any data is
        /// loaded, can read its properties. RefreshConfig replaces it.
        /// </summary>
        public PosLocalConfigVModel localConfig = new PosLocalConfigVModel();
        /// <summary>
        /// Placeholder until RefreshConfig swaps in a deep clone of
        /// DataCache.Instance.OnlineConfig.
        /// </summary>
        public ShopSystemConfigVModel shopConfig = new ShopSystemConfigVModel();
        public List<BiFloorInfo> floors = new List<BiFloorInfo>();
        /// <summary>
        /// Value "0" is the order page and "1" is the checkout page, the same numbers the
        /// default-page tiles assign to OrderedTableDefaultPage.
        /// </summary>
        private List<SelectedItem> OrderedTableDefaultPageItems = new List<SelectedItem>()
        {
            new SelectedItem()
            {
                Text = "点单页",
                Value = "0"
            },
            new SelectedItem()
            {
                Text = "结账页",
                Value = "1"
            },
        };

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Loading happens only on the first render. Later renders leave localConfig alone, so
        /// unsaved edits survive re-rendering. StateHasChanged is needed because the first render
        /// showed the placeholder objects, and without it the loaded values would not appear until
        /// some other event re-rendered the page.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                await LoadData();

                StateHasChanged();
            }
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <returns></returns>
        private async Task LoadData()
        {
            await InvokeInLoading(async () =>
            {
                await RefreshConfig();
            }, $"加载中，请稍候...");
        }

        /// <summary>
        /// Completes synchronously, with the trailing await only satisfying the async signature.
        /// Cloning the online config keeps switch changes from altering the cached object before
        /// Save.
        /// </summary>
        private async Task RefreshConfig()
        {
            localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
            shopConfig = ObjectCopyUtil.DeepCloneByEmit(DataCache.Instance.OnlineConfig);
            floors = DataCache.Instance.Floors;
            await Task.CompletedTask;
        }

        /// <summary>
        /// 点餐页-自定义按钮显示/排序详情
        /// </summary>
        /// <returns></returns>
        private async Task GoOrderPageButtonCustomSortDetail()
        {
            // The key "localConfig" must match the dialog's parameter name. The dialog gets this
            // page's instance, not a copy, so its changes are visible here.
            var option = new DialogCompOption()
            {
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["localConfig"] = localConfig,
                },
            };
            await AlertDialog.ShowDialog<OrderPageButtonCustomSortDialog, DialogResult>(option);
        }

        /// <summary>
        /// 结账页-自定义按钮显示/排序详情
        /// </summary>
        /// <returns></returns>
        private async Task GoCheckoutPageButtonCustomSortDetail()
        {
            var option = new DialogCompOption()
            {
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["localConfig"] = localConfig,
                },
            };
            await AlertDialog.ShowDialog<CheckoutPageButtonCustomSortDialog, DialogResult>(option);
        }

        /// <summary>
        /// Runs the two saves in order: the local device config first, then the shop config. An
        /// exception in the first save stops the second, and the success message appears only after
        /// both complete.
        /// </summary>
        private async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var deviceSn = WindowsHelper.GetDeviceSn();
                var posLocalConfigService = new PosConfigService();
                // Only these four property names go to the service, so every other localConfig
                // property is not listed for saving by this call.
                await posLocalConfigService.SavePosConfigAsync(deviceSn, localConfig,
                    nameof(localConfig.OrderedTableDefaultPage),
                    nameof(localConfig.IsStayInOrderPageAfterOrder),
                    nameof(localConfig.IsShowMemberDetailsPopupAfterLoginInCart),
                    nameof(localConfig.IsNormalDishCardShowProductImg));

                var shopConfigSaveViewModel = new ShopConfigViewModel();
                // Serialises the whole shop config to JSON with Newtonsoft, encodes it as UTF-8,
                // compresses it with Zstd and Base64-encodes the result into a string field.
                shopConfigSaveViewModel.ShopConfig = Convert.ToBase64String(RMS.Common.CompressUtil.CompressByZstd(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(shopConfig))));

                // Although the full object is sent, this list names TableCardAmountFloorShow as
                // the single property the update targets.
                shopConfigSaveViewModel.UpdateProperties = new string[]
                {
                    nameof(shopConfig.TableCardAmountFloorShow)
                };

                var onlineService = new ShopConfigService();
                await onlineService.SaveShopConfigAsync(shopConfigSaveViewModel);

                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...");
        }

        /// <summary>
        /// Layout: a button-settings area with two dialog rows, a dish-image switch, a default-page
        /// choice with two more switches, and a footer save button.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "b-setting-panel");
            builder.AddAttribute(2, "data-flag", "LocalOrderPanelSettingPage");
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "section");
            builder.AddAttribute(5, "class", "b-setting-panel__body");
            builder.AddAttribute(6, CssScope);

            // 功能按钮设置
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "b-setting-area");
            builder.AddAttribute(9, CssScope);
            builder.AddMarkupContent(10, "<div class=\"b-setting-area__title\" b-wxnvl5bt51>正餐点餐/结算功能按钮设置</div>\r\n\r\n            ");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "grid-column-2 mt-gap");
            builder.AddAttribute(13, CssScope);
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "b-setting-row");
            // Clicking the whole row opens the order-page button dialog. The row beneath does the
            // same for the checkout page.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoOrderPageButtonCustomSortDetail));
            builder.AddAttribute(17, CssScope);
            builder.AddMarkupContent(18, "<div class=\"b-setting-row__title\" b-wxnvl5bt51>正餐点餐功能按钮显示/排序自定义</div>\r\n                    <i class=\"b-setting-row__arrow iconfont icon-arrow-right\" b-wxnvl5bt51></i>");
            builder.CloseElement();
            builder.AddMarkupContent(19, "\r\n                ");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "b-setting-row");
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoCheckoutPageButtonCustomSortDetail));
            builder.AddAttribute(23, CssScope);
            builder.AddMarkupContent(24, "<div class=\"b-setting-row__title\" b-wxnvl5bt51>正餐结账功能按钮显示/排序自定义</div>\r\n                    <i class=\"b-setting-row__arrow iconfont icon-arrow-right\" b-wxnvl5bt51></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 显示菜品图片
            builder.AddMarkupContent(25, "\r\n\r\n        ");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "b-setting-area");
            builder.AddAttribute(28, CssScope);
            builder.AddMarkupContent(29, "<div class=\"b-setting-area__title\" b-wxnvl5bt51>显示菜品图片</div>\r\n\r\n            ");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "grid-column-2 mt-gap");
            builder.AddAttribute(32, CssScope);
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "b-setting-row");
            builder.AddAttribute(35, CssScope);
            builder.AddMarkupContent(36, "<div class=\"b-setting-row__title\" b-wxnvl5bt51>正餐点餐界面显示菜品图片</div>\r\n                    ");
            // Value, ValueChanged and ValueExpression together give the same two-way binding that
            // @bind-Value would, with ValueExpression telling the Switch which property it is
            // bound to.
            builder.OpenComponent<Switch>(37);
            builder.AddComponentParameter(38, "Value", localConfig.IsNormalDishCardShowProductImg);
            builder.AddComponentParameter(39, "ValueChanged",
                EventCallback.Factory.Create<bool>(this, value => localConfig.IsNormalDishCardShowProductImg = value));
            builder.AddComponentParameter(40, "ValueExpression",
                (Expression<Func<bool>>)(() => localConfig.IsNormalDishCardShowProductImg));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 其他设置
            builder.AddMarkupContent(41, "\r\n\r\n        ");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "b-setting-area");
            builder.AddAttribute(44, CssScope);
            builder.AddMarkupContent(45, "<div class=\"b-setting-area__title\" b-wxnvl5bt51>其他设置</div>\r\n\r\n            ");
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "default-page");
            builder.AddAttribute(48, CssScope);
            builder.OpenElement(49, "div");
            // Adds "selected" when the stored page is 0. Clicking sets it to 0, and the
            // EventCallback bound to this component re-renders it, so the highlight moves at once.
            builder.AddAttribute(50, "class", "default-page__item " + (localConfig.OrderedTableDefaultPage == 0 ? "selected" : ""));
            builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { localConfig.OrderedTableDefaultPage = 0; }));
            builder.AddAttribute(52, CssScope);
            builder.AddMarkupContent(53, "<div class=\"default-page__title\" b-wxnvl5bt51>点餐页面</div>\r\n                    ");
            builder.AddMarkupContent(54, "<div class=\"default-page__desc\" b-wxnvl5bt51>已下单状态桌台,默认进入的页面</div>");
            builder.CloseElement();
            builder.AddMarkupContent(55, "\r\n\r\n                ");
            builder.OpenElement(56, "div");
            // Same pattern for value 1. Because only these two tiles set the value, it stays 0 or
            // 1 unless loaded otherwise, and any other loaded value leaves neither tile
            // highlighted.
            builder.AddAttribute(57, "class", "default-page__item " + (localConfig.OrderedTableDefaultPage == 1 ? "selected" : ""));
            builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { localConfig.OrderedTableDefaultPage = 1; }));
            builder.AddAttribute(59, CssScope);
            builder.AddMarkupContent(60, "<div class=\"default-page__title\" b-wxnvl5bt51>结账页面</div>\r\n                    ");
            builder.AddMarkupContent(61, "<div class=\"default-page__desc\" b-wxnvl5bt51>已下单状态桌台,默认进入的页面</div>");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(62, "\r\n\r\n        ");
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "grid-column-2 mt-gap");
            builder.AddAttribute(65, CssScope);
            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "b-setting-row ");
            builder.AddAttribute(68, CssScope);
            builder.AddMarkupContent(69, "<div class=\"b-setting-row__title\" b-wxnvl5bt51>本设备下单后停留在购物车</div>\r\n                    ");
            // Bound to IsStayInOrderPageAfterOrder, one of the four properties Save writes.
            builder.OpenComponent<Switch>(70);
            builder.AddComponentParameter(71, "Value", localConfig.IsStayInOrderPageAfterOrder);
            builder.AddComponentParameter(72, "ValueChanged",
                EventCallback.Factory.Create<bool>(this, value => localConfig.IsStayInOrderPageAfterOrder = value));
            builder.AddComponentParameter(73, "ValueExpression",
                (Expression<Func<bool>>)(() => localConfig.IsStayInOrderPageAfterOrder));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(74, "\r\n\r\n                ");
            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "b-setting-row");
            builder.AddAttribute(77, CssScope);
            builder.AddMarkupContent(78, "<div class=\"b-setting-row__title\" b-wxnvl5bt51>登录会员后自动弹出会员详情</div>\r\n                    ");
            // Bound to IsShowMemberDetailsPopupAfterLoginInCart, also listed in Save.
            builder.OpenComponent<Switch>(79);
            builder.AddComponentParameter(80, "Value", localConfig.IsShowMemberDetailsPopupAfterLoginInCart);
            builder.AddComponentParameter(81, "ValueChanged",
                EventCallback.Factory.Create<bool>(this, value => localConfig.IsShowMemberDetailsPopupAfterLoginInCart = value));
            builder.AddComponentParameter(82, "ValueExpression",
                (Expression<Func<bool>>)(() => localConfig.IsShowMemberDetailsPopupAfterLoginInCart));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(83, "\r\n    ");
            builder.OpenElement(84, "section");
            builder.AddAttribute(85, "class", "b-setting-panel__footer");
            builder.AddAttribute(86, CssScope);
            builder.OpenElement(87, "button");
            builder.AddAttribute(88, "class", "w-100 m-btn m-btn--primary-gradient m-btn--lg");
            // Nothing is persisted until this button runs Save. Leaving the page without it
            // discards the cloned edits.
            builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(90, CssScope);
            builder.AddMarkupContent(91, "保存");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
