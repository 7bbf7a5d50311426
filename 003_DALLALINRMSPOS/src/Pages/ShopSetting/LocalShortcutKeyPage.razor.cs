/*
 * Lets the user assign keyboard shortcuts to POS actions on this device and save them. On
 * initialisation it loads the device's local configuration and the cached payment types, making
 * sure a shortcut setting object exists. Each key press on an item turns the key and modifier into
 * a shortcut string. That string is rejected if another item in any of the five groups (Checkout,
 * Order, Preferential, Table, Other) already holds it. Save writes the edited configuration back
 * under the same device serial number.
 */
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public partial class LocalShortcutKeyPage : BaseComponent
    {
        #region 属性

        /// <summary>
        /// Config edited in place by OnKeyDown and written out by Save; replaced during initial
        /// loading.
        /// </summary>
        public PosLocalConfigVModel localConfig = new();

        /// <summary>
        /// Payment types taken from the shared cache at load time.
        /// </summary>
        public List<BiPaymentPatternInfo> paymentPatterns = new();

        #endregion 属性

        #region 生命周期

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await LoadInitialData();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }

        #endregion 生命周期

        #region 方法

        private async Task LoadInitialData()
        {
            await InvokeInLoading(async () =>
            {
                // The config is looked up by this device's serial number, the same key Save uses
                // to write it back.
                localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
                paymentPatterns = DataCache.Instance.PaymentTypes;

                // Guarantees OnKeyDown can read the five shortcut groups without first checking
                // the setting for null.
                if (localConfig.ShortcutKeySetting == null)
                    localConfig.ShortcutKeySetting = new ShortcutKeySettingVModel();

                // The loading lambda does no awaited work, so it returns an already completed
                // task.
                await Task.CompletedTask;
            }, "加载中，请稍候...", null, null, 200);
        }

        private async Task OnKeyDown(KeyboardEventArgs ev, ShortcutKeyItemVModel item, int type)
        {
            //按下删除键
            if (ev?.Key?.Equals("backspace", StringComparison.OrdinalIgnoreCase) == true || string.Equals(ev.Key, "delete", StringComparison.OrdinalIgnoreCase))
            {
                // Backspace or Delete clears the binding and skips the duplicate check, so several
                // items may be left empty at once.
                item.ShortcutKey = string.Empty;
                StateHasChanged();

                return;
            }

            // Only the first held modifier is used, in the order Ctrl, Alt, Shift, so Ctrl+Shift
            // with a key is stored as "Ctrl+" plus the key.
            if (!ev.CtrlKey && !ev.AltKey && !ev.ShiftKey)
                item.ShortcutKey = ev.Key;

            else if (ev.CtrlKey)
                item.ShortcutKey = "Ctrl+" + ev.Key;

            else if (ev.AltKey)
                item.ShortcutKey = "Alt+" + ev.Key;

            else if (ev.ShiftKey)
                item.ShortcutKey = "Shift+" + ev.Key;

            #region 验证是否存在

            // The duplicate check looks across all groups, whatever the type, and skips
            // the item itself by reference (Ids repeat across groups) so re-pressing its own key is allowed.
            var shortcutKeyItem = localConfig.ShortcutKeySetting.Checkout
                                .Concat(localConfig.ShortcutKeySetting.Order)
                                .Concat(localConfig.ShortcutKeySetting.Preferential)
                                .Concat(localConfig.ShortcutKeySetting.Table)
                                .Concat(localConfig.ShortcutKeySetting.Other)
                                .Where(x => x.ShortcutKey == item.ShortcutKey && x != item)
                                .FirstOrDefault();

            if (shortcutKeyItem != null)
            {
                // The message names the item that already holds the key, and the new key is then
                // dropped.
                await AlertDialog.ShowInfoMessage(item.ShortcutKey + "已被\"" + shortcutKeyItem.Name + "\"占用，请重新设置");
                item.ShortcutKey = string.Empty;
                return;
            }

            #endregion

            // Type 1 to 5 selects Checkout, Order, Preferential, Table or Other, and the entry in
            // that group with the item's Id receives the new key.
            switch (type)
            {
                case 1:
                    localConfig.ShortcutKeySetting.Checkout.Where(x => x.Id == item.Id).FirstOrDefault().ShortcutKey = item.ShortcutKey ?? "";
                    break;
                case 2:
                    localConfig.ShortcutKeySetting.Order.Where(x => x.Id == item.Id).FirstOrDefault().ShortcutKey = item.ShortcutKey ?? "";
                    break;
                case 3:
                    localConfig.ShortcutKeySetting.Preferential.Where(x => x.Id == item.Id).FirstOrDefault().ShortcutKey = item.ShortcutKey ?? "";
                    break;
                case 4:
                    localConfig.ShortcutKeySetting.Table.Where(x => x.Id == item.Id).FirstOrDefault().ShortcutKey = item.ShortcutKey ?? "";
                    break;
                case 5:
                    localConfig.ShortcutKeySetting.Other.Where(x => x.Id == item.Id).FirstOrDefault().ShortcutKey = item.ShortcutKey ?? "";
                    break;
            }

            StateHasChanged();

            await Task.CompletedTask;
        }

        private async Task Save()
        {
            await InvokeInLoading(async () =>
            {
                var _posConfigService = new PosConfigService();
                // Passes the whole config along with the name ShortcutKeySetting as the property
                // list.
                await _posConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, ["ShortcutKeySetting"]);
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "加载中，请稍候...", null, null, 0);
        }

        #endregion 方法
    }
}
