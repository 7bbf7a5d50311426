/*
 * Loads this device's local POS configuration after the page first renders and saves its
 * cashier-order setting back. Loading runs inside a loading-indicator wrapper and then forces a
 * re-render. Save sends the device serial number, the whole config and the IsCashierOrder property
 * name to PosConfigService, then shows a confirmation message.
 */
using System.Threading.Tasks;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public partial class LocalCashierOrderPage : BaseComponent
    {
        public PosLocalConfigVModel localConfig = new ();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Loading only on the first render keeps later re-renders from replacing the user's
            // unsaved edits in localConfig with a fresh copy.
            if (firstRender)
            {
                await LoadData();
                // The load finishes after the first render has already run, so without this the
                // page would keep showing the default empty config.
                StateHasChanged();
            }
        }

        private async Task LoadData()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>  
            {
                await RefreshGlobalConfig();
            });
        }

        private async Task RefreshGlobalConfig()
        {
            // Keyed by this machine's serial number, the same key Save writes under.
            localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
            await Task.CompletedTask;
        }

        private async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () => 
            {
                var posConfigService = new PosConfigService();
                // Only IsCashierOrder is named, matching the single setting this page edits.
                await posConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig,
                    nameof(localConfig.IsCashierOrder));
                
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...");
        }
    }
}
