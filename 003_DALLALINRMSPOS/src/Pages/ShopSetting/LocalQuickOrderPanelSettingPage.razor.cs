/*
 * Settings page for the quick-order panel options of this device. After the first render, it loads
 * the device's local config from the cache, keyed by the device serial number, while a loading
 * indicator is shown. The two dialogs receive that same config object as a parameter, and the
 * page-style dialog's integer result is written back onto it. Save sends the config for the same
 * device together with the names of four properties.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.ShopSetting.Panel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public partial class LocalQuickOrderPanelSettingPage : BaseComponent
    {
        /// <summary>
        /// Starts as an empty model so the page can render before loading; RefreshShopConfig later
        /// replaces this reference.
        /// </summary>
        public PosLocalConfigVModel localConfig = new PosLocalConfigVModel();


        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Loading happens only once, after the first render, so that render shows defaults;
            // StateHasChanged triggers a second render with the loaded values.
            if (firstRender)
            {
                await LoadData();
                StateHasChanged();
            }
        }


        private async Task LoadData()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                await RefreshShopConfig();
            }, "加载中，请稍候...");
        }

        private async Task RefreshShopConfig()
        {
            // Uses the same device serial number key that Save uses.
            localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());

            await Task.CompletedTask;
        }

        private async Task GoOrderPayButtonOrderSortDetail()
        {
            DialogCompOption c = new DialogCompOption
            {
                ComponentParamters = new Dictionary<string, object>
                {
                    ["localConfig"] = localConfig
                }
            };

            await AlertDialog.ShowDialog<OrderPayButtonOrderSortDialog, DialogResult>(c);
        }

        private async Task GoOrderPageStyleDetail()
        {
            DialogCompOption c = new DialogCompOption
            {
                ComponentParamters = new Dictionary<string, object>
                {
                    ["localConfig"] = localConfig
                }
            };

            // The returned style number is applied to the in-memory config only and is persisted
            // when Save runs.
            int result = await AlertDialog.ShowDialog<OrderPageStyleDialog, int>(c);

            localConfig.SnackOrderPageStyle = result;
        }






        #region event


        private async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                PosConfigService s = new PosConfigService();

                // Passes the whole config plus the names of the four properties this page manages.
                await s.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig,
                    nameof(localConfig.IsShowCardInOrderPeople),
                    nameof(localConfig.IsShowMemberDetailInCard),
                    nameof(localConfig.SnackOrderPageStyle),
                    nameof(localConfig.IsSnackShowDishCardImgMode)
                    );

                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...");
        }



        #endregion

    }
}
