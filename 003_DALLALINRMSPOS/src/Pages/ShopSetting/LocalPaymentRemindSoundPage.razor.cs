/*
 * Backs a settings page for this device's payment sounds and order, expiry, print and offline
 * reminders. After the first render it loads the device's local config, looked up by device serial
 * number, under a loading indicator and then re-renders. Two dialogs receive that config object
 * and write their int result back into the expiry-reminder content fields. Save sends the config
 * and a list of property names to PosConfigService for the same serial number, then shows a
 * success message.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;

using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.ShopSetting.CashRegister;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public partial class LocalPaymentRemindSoundPage : BaseComponent
    {
        /// <summary>
        /// Starts as an empty model so the page has something to bind before the first-render load
        /// replaces it.
        /// </summary>
        public DALLALIN.RMS.Models.ViewModels.Configs.PosLocalConfigVModel localConfig = new Models.ViewModels.Configs.PosLocalConfigVModel();

        /// <summary>
        /// Options for the payment types that can play a sound, with string Values from "1" to "4".
        /// </summary>
        List<SelectedItem> RemindSoundRowItems = new List<SelectedItem>
        {
            new SelectedItem{ Text="扫码支付(微信/支付宝/云闪付)", Value="1" },
            new SelectedItem{ Text="收款码", Value="2" },
            new SelectedItem{ Text="现金", Value="3" },
            new SelectedItem{ Text="会员卡", Value="4" },
        };

        /// <summary>
        /// Two choices for the expired reminder: Value "0" closes it after five seconds, and "1"
        /// keeps it open until it is closed by hand.
        /// </summary>
        List<SelectedItem> IsShowExpiredRemindVanishTimeItems = new List<SelectedItem>
        {
            new SelectedItem{ Text="5秒后自动消失", Value="0" },
            new SelectedItem{ Text="不自动消失，需手动关闭", Value="1" },
        };

        public bool ShowIntelligentMenuType = false;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Data loads only on the first render, so later re-renders do not discard unsaved
            // edits.
            if (firstRender)
            {
                await LoadData();
                // The config arrives after the render has already happened, so without this call
                // the page would keep showing the empty model until something else triggered a
                // render.
                StateHasChanged();
            }
        }

        async Task LoadData()
        {
            await InvokeInLoading(async () =>
            {
                await RefreshGlobalConfig();
            });
        }

        async Task RefreshGlobalConfig()
        {
            // Replaces the bound object wholesale with the one kept for this device's serial
            // number.
            localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
            await Task.CompletedTask;
        }

        async Task GoExpiryRemindExpiringSoonContentDetail()
        {
            var option = new DialogCompOption
            {
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["localConfig"] = localConfig
                }
            };
            var curValue = await AlertDialog.ShowDialog<ExpiryRemindExpiringSoonContentDialog, int>(option);
            // The dialog's int result is assigned with no check, so whatever value the dialog
            // returns becomes the setting.
            localConfig.ExpiryRemindExpiringSoonContent = curValue;
        }

        async Task GoExpiryRemindExpiredContentDetail()
        {
            var option = new DialogCompOption
            {
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["localConfig"] = localConfig
                }
            };
            var curValue = await AlertDialog.ShowDialog<ExpiryRemindExpiredContentDialog, int>(option);
            localConfig.ExpiryRemindExpiredContent = curValue;
        }

        async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {

                var posConfigService = new PosConfigService();
                // Only the properties named here are saved for the device, so a setting added to
                // the page but missing from this list will not persist.
                await posConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, nameof(localConfig.IsShowPaymentRemindSound),
                    nameof(localConfig.RemindSoundIds),
                    nameof(localConfig.IsShowTablePaymentRemindSound),
                    nameof(localConfig.IsShowOrderBillPaymentRemindSound),
                    nameof(localConfig.IsShowOrderScanRemindSound),
                    nameof(localConfig.IsShowTableNameRemindSound),
                    nameof(localConfig.IsShowTakeoutRemindSound),
                    nameof(localConfig.IsShowTakeoutRefundRemindSound),
                    nameof(localConfig.IsShowTakeoutDeliveryRemindSound),
                    nameof(localConfig.IsShowExpiryRemindExpiringSoon),
                    nameof(localConfig.ExpiryRemindExpiringSoonContent),
                    nameof(localConfig.IsShowExpiryRemindExpired),
                    nameof(localConfig.ExpiryRemindExpiredContent),
                    nameof(localConfig.IsShowAcceptOrderRemind),
                    nameof(localConfig.IsShowRefundOrderRemind),
                    nameof(localConfig.IsShowTakeoutRefundOrderRemind),
                    nameof(localConfig.IsShowPrintFailRemind),
                    nameof(localConfig.IsShowRepeatPayRemind),
                    nameof(localConfig.IsShowRefundExpiredRemind),
                    nameof(localConfig.IsShowExpiredRemind),
                    nameof(localConfig.IsShowExpiredRemindVanishTime),
                    nameof(localConfig.IsShowOfflineReminderForMainCashier)
                );
                // Runs only after the save call has completed without throwing.
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...");
        }
    }
}
