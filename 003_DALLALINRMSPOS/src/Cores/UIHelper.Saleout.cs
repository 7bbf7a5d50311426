/*
 * Opens the sold-out settings page as a full-screen dialog with no parameters and waits until it
 * closes. The dialog's result is discarded, so the caller learns nothing from it.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Saleout;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 界面公共方法：沽清设置
    /// </summary>
    public static partial class UIHelper
    {
        /// <summary>
        /// 打开沽清设置（菜品、加料、做法沽清；各页面内按操作校验权限）
        /// </summary>
        /// <param name="alertDialog">弹框服务</param>
        public static async Task OpenSaleoutSetting(AlertDialog alertDialog)
        {
            var option = new DialogCompOption()
            {
                Title = "沽清设置",
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object>()
            };
            // Awaiting here keeps the caller suspended until the operator closes the settings
            // page.
            await alertDialog.ShowDialog<SaleoutSettingIndexDialog, DialogResult>(option);
        }
    }
}
