/*
 * Settings page for the account-switch shortcut, auto-exit duration and the logout/enter-table
 * option on this device. After the first render, it loads the device's local config under a
 * loading indicator. `Save` persists only the three named properties of `localConfig` under the
 * device serial. `AutoExitDurationItems` supplies the duration choices for the UI.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;


namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public partial class LocalSwitchAccountShortcutKeyPage : BaseComponent
    {
        //是否显示诸类型
        public bool ShowIntelligentMenuType = false;

        /// <summary>
        /// Replaced in `RefreshGlobalConfig`; UI edits go to whatever object is stored here at that
        /// time.
        /// </summary>
        public PosLocalConfigVModel localConfig = new PosLocalConfigVModel();

        #region 方法
        protected override async Task OnInitializedAsync()
        {
           
            await base.OnInitializedAsync();
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                // Loading happens after the first render instead of in `OnInitializedAsync`, so
                // the loading indicator can run on a rendered page.
                await LoadData();

                // Needed because the config is replaced after rendering; without it, the page
                // keeps showing the default `localConfig` values.
                StateHasChanged();
            }
        }

        // 加载配置数据
        private async Task LoadData()
        {
            await base.InvokeInLoadingWithLoadingTimer(
             func: async () =>
             {
                 // 刷新配置
                 await RefreshGlobalConfig();
             },
             loadingMsg: "加载中，请稍候...");
        }

        private async Task RefreshGlobalConfig()
        {
            localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
            await Task.CompletedTask;
        }
        /// <summary>
        /// 保存
        /// </summary>
        private async Task Save()
        {
            await base.InvokeInLoadingWithLoadingTimer(
             func: async () =>
             {
                 var service = new PosConfigService();
                 // Only these three property names are saved; any other changes to `localConfig`
                 // are not persisted by this page.
                 await service.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig,
                     [
                       nameof(PosLocalConfigVModel.IsShowSwitchAccountShortcutKey),
                       nameof(PosLocalConfigVModel.AutoExitDuration),
                       nameof(PosLocalConfigVModel.IsShowLoginOutEnterTable)
                     ]);

                 // The message shows only after the save call returns without throwing.
                 await AlertDialog.ShowInfoMessage("保存成功！");
             },
             loadingMsg: "保存中...");
        }

        #endregion

        #region 控件数据
        /// <summary>
        /// 自动退出时长下拉选项
        /// </summary>
        private List<SelectedItem> AutoExitDurationItems = new()
        {
            new() { Text = "不设置", Value = "0" },
            new() { Text = "30秒", Value = "30" },
            new() { Text = "60秒", Value = "60" },
            new() { Text = "2分钟", Value = "120" },
            new() { Text = "5分钟", Value = "300" },
            new() { Text = "10分钟", Value = "600" }
        };
        #endregion
    }
}
