/*
 * A Blazor settings page that lets the user turn launching the application at Windows startup on
 * or off. After the first render it loads this device's local config, keyed by the device serial,
 * and a switch binds to its IsAutoStart flag. Save persists that flag through PosConfigService,
 * then adds or removes a machine-wide Run registry value pointing at the running executable, then
 * shows a success message.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Win32;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ViewModels.Configs;
using System;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public class LocalAutoStartPage : BaseComponent
    {
        /// <summary>
        /// Starts as an empty instance so the first render can bind the switch before LoadData
        /// replaces it.
        /// </summary>
        public PosLocalConfigVModel localConfig = new PosLocalConfigVModel();

        public bool ShowIntelligentMenuType;
        /// <summary>
        /// The same name is used to write and to delete the Run entry, so renaming it leaves
        /// entries written under the old name in place.
        /// </summary>
        private const string KeyName = "DALLALIN_RMSX_POS";
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Loading happens only once, so later re-renders keep the user's unsaved switch
            // changes; StateHasChanged is needed because localConfig was replaced after rendering.
            if (firstRender)
            {
                await LoadData();
                StateHasChanged();
            }
        }
        async Task LoadData()
        {
            await InvokeInLoading(async () =>
            {
                await RefreshGlobalConfig();
            }, "加载中，请稍候...");
        }
        async Task RefreshGlobalConfig()
        {

            localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
            await Task.CompletedTask;
        }
        async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                PosConfigService posConfigService = new PosConfigService();
                // The config is persisted before the registry is touched, so a registry failure
                // still leaves the new setting saved.
                await posConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, nameof(localConfig.IsAutoStart));
                await SetStartupForAllUsers(localConfig.IsAutoStart);
                await AlertDialog.ShowInfoMessage("保存成功！");

            }, "保存中...");
        }
        /// <summary>
        /// Writing under HKEY_LOCAL_MACHINE normally needs elevated rights; any exception,
        /// including a null key when the Run path cannot be opened, is caught and shown instead of
        /// propagating.
        /// </summary>
        public async Task SetStartupForAllUsers(bool enable)
        {
            try
            {
                using RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                if (enable)
                {
                    // SetValue overwrites an existing value, so enabling again just refreshes the
                    // executable path.
                    key.SetValue(KeyName, Application.ExecutablePath);
                }
                else
                {
                    // DeleteValue throws when the value is absent, so it is checked first and
                    // disabling twice stays harmless.
                    if (key.GetValue(KeyName) != null)
                    {
                        key.DeleteValue(KeyName);
                    }
                }
            }
            catch (Exception e)
            {
                await AlertDialog.ShowErrorMessage($"操作失败，请以管理员身份运行此程序。错误信息: {e.Message}");
            }
        }

        /// <summary>
        /// Sequence numbers are fixed constants that Blazor uses to diff renders and must stay
        /// stable.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "b-setting-panel");
            builder.AddAttribute(2, "data-flag", "LocalAutoStartPage");

            builder.OpenElement(3, "section");
            builder.AddAttribute(4, "class", "b-setting-panel__body");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "b-setting-area");
            builder.AddMarkupContent(7, "<div class=\"b-setting-area__title\">开机自动启动</div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "b-setting-row mt-gap");
            builder.AddMarkupContent(10, "<div class=\"b-setting-row__title\">开机自动启动</div>");
            builder.AddMarkupContent(11, "<div class=\"b-setting-row__desc\">开机后自动打开本应用程序</div>");
            builder.OpenComponent<BootstrapBlazor.Components.Switch>(12);
            builder.AddComponentParameter(13, "Value", localConfig.IsAutoStart);
            // The switch only updates the in-memory config; nothing reaches storage or the
            // registry until Save runs.
            builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => localConfig.IsAutoStart = value));
            builder.AddComponentParameter(15, "ValueExpression", (Expression<Func<bool>>)(() => localConfig.IsAutoStart));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "section");
            builder.AddAttribute(17, "class", "b-setting-panel__footer");
            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "class", "w-100 m-btn m-btn--primary-gradient m-btn--lg");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Save));
            builder.AddContent(21, "保存");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
