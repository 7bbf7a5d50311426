/*
 * Lets a user view and edit per-device POS panel settings held in localConfig. On first render the
 * page loads the config for this device's serial number from DataCache, then redraws. Each
 * Go…Detail method opens a dialog and passes it the page's localConfig under the key
 * "localConfig". Save and RestoreDefaults write named fields of that object back through
 * PosConfigService, also keyed by the device serial. GetNavigationBarSettingRemark builds a
 * summary string from the two navigation bar item lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.ShopSetting.Panel;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public partial class LocalPanelSettingPage
    {
        /// <summary>
        /// 本地个性化设置类
        /// </summary>
        public PosLocalConfigVModel localConfig = new PosLocalConfigVModel();


        /// <summary>
        /// Card-size choices for a select control; the values are the strings "1" to "4", and each
        /// label gives the card size and its column count.
        /// </summary>
        IEnumerable<SelectedItem> Items { get; set; } = new[]
       {
            new SelectedItem { Text = "大卡片(4列)", Value = "1" },
            new SelectedItem { Text = "中卡片(5列)", Value = "2" },
            new SelectedItem { Text = "中小卡片(6列)", Value = "3" },
            new SelectedItem { Text = "小卡片(8列)", Value = "4" },
        };

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Loading happens after the first render, so the first render shows the
            // default-constructed localConfig. StateHasChanged is then needed to redraw with the
            // loaded values.
            if (firstRender)
            {
                await LoadData();
                StateHasChanged();//刷新UI
            }
        }


        /// <summary>
        /// 加载数据
        /// </summary>
        /// <returns></returns>
        private async Task LoadData()
        {
            // Runs the refresh inside the shared loading wrapper, which shows the given "loading"
            // text while it runs.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                //获取店铺个性化配置信息
                await RefreshShopConfig();

            }, "加载中，请稍候...");
        }

        /// <summary>
        /// 加载店铺个性化配置
        /// </summary>
        /// <returns></returns>
        private async Task RefreshShopConfig()
        {
            // 从 DataCache 获取本地配置
            localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
            // The lookup itself is synchronous; this await only keeps the method's Task signature.
            await Task.CompletedTask;
        }

        /// <summary>
        /// 菜品卡片信息自定义打开编辑页
        /// </summary>
        /// <returns></returns>
        private async Task GoDishCardInfomationDetail()
        {
            var option = new DialogCompOption();
            option.ComponentParamters = new Dictionary<string, object>();
            // Passes the page's localConfig object itself, so the dialog works with the same
            // instance the page later saves.
            option.ComponentParamters["localConfig"] = localConfig;

            await AlertDialog.ShowDialog<CustomizaDishCardInformationDialog, BootstrapBlazor.Components.DialogResult>(option);

        }

        /// <summary>
        /// 菜品卡片大小打开编辑页
        /// </summary>
        /// <returns></returns>
        private async Task GoDishCardSizeDetail()
        {
            var option = new DialogCompOption();
            option.ComponentParamters = new Dictionary<string, object>();
            option.ComponentParamters["localConfig"] = localConfig;

            // Whatever int the dialog returns is written to DishCardSize, with no check on how the
            // dialog was closed.
            int dialogSaveResult = await AlertDialog.ShowDialog<DishCardSizeDialog, int>(option);

            //刷新菜品卡片显示
            localConfig.DishCardSize = dialogSaveResult;
        }

        /// <summary>
        /// 导航栏设置 打开编辑页
        /// </summary>
        /// <returns></returns>
        private async Task GoNavigationBarSettingDetail()
        {
            var option = new DialogCompOption();
            option.ComponentParamters = new Dictionary<string, object>();
            option.ComponentParamters["localConfig"] = localConfig;

            await AlertDialog.ShowDialog<NavigationBarSettingDialog, BootstrapBlazor.Components.DialogResult>(option);

        }


        /// <summary>
        /// 首页菜单设置 打开编辑页
        /// </summary>
        /// <returns></returns>
        private async Task GoLocalHomeApplicationDialogDetail()
        {
            var option = new DialogCompOption();
            option.ComponentParamters = new Dictionary<string, object>();
            option.ComponentParamters["localConfig"] = localConfig;

            await AlertDialog.ShowDialog<LocalHomeApplicationDialog, BootstrapBlazor.Components.DialogResult>(option);

        }


        /// <summary>
        /// 导航栏设置Remark备注
        /// </summary>
        /// <returns></returns>
        private string GetNavigationBarSettingRemark()
        {

            int notDisplayNumber1 = 0;
            int dropDownNumber1 = 0;
            int exposedNumber1 = 0;

            int notDisplayNumber2 = 0;
            int dropDownNumber2 = 0;
            int exposedNumber2 = 0;


            // Requires NavigationBarTableOrder and its DragDropItems to be non-null. Items are
            // counted by DisplayType: 0, 1 and 2. Items with any other DisplayType are not
            // counted.
            notDisplayNumber1 = localConfig.NavigationBarTableOrder.DragDropItems.Where(d => d.DisplayType == 0).Count();
            dropDownNumber1 = localConfig.NavigationBarTableOrder.DragDropItems.Where(d => d.DisplayType == 1).Count();
            exposedNumber1 = localConfig.NavigationBarTableOrder.DragDropItems.Where(d => d.DisplayType == 2).Count();

            // A category with a zero count is left out, so three hidden and two exposed items give
            // "桌台点餐(3个不展示,2个外露)". An empty list gives "桌台点餐()".
            List<string> listStr1 = new List<string>();
            if (notDisplayNumber1 > 0)
            {
                listStr1.Add($"{notDisplayNumber1}个不展示");
            }
            if (dropDownNumber1 > 0)
            {
                listStr1.Add($"{dropDownNumber1}个下拉");
            }
            if (exposedNumber1 > 0)
            {
                listStr1.Add($"{exposedNumber1}个外露");
            }
            string result1 = $"桌台点餐({string.Join(",", listStr1)})";

            // Counts the quick-order list the same way as the table-order list and has the same
            // non-null requirement.
            notDisplayNumber2 = localConfig.NavigationBarQuickOrder.DragDropItems.Where(d => d.DisplayType == 0).Count();
            dropDownNumber2 = localConfig.NavigationBarQuickOrder.DragDropItems.Where(d => d.DisplayType == 1).Count();
            exposedNumber2 = localConfig.NavigationBarQuickOrder.DragDropItems.Where(d => d.DisplayType == 2).Count();

            List<string> listStr2 = new List<string>();
            if (notDisplayNumber2 > 0)
            {
                listStr2.Add($"{notDisplayNumber2}个不展示");
            }
            if (dropDownNumber2 > 0)
            {
                listStr2.Add($"{dropDownNumber2}个下拉");
            }
            if (exposedNumber2 > 0)
            {
                listStr2.Add($"{exposedNumber2}个外露");
            }
            string result2 = $"快速点餐({string.Join(",", listStr2)})";




            // Joins the two summaries with a semicolon, table order first and quick order second.
            return result1 + ";" + result2;
        }


        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        private async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                //更新数据
                var posConfigService = new PosConfigService();

                // Only the three named properties are passed as fields to save. Other edited
                // fields, such as NavigationBarTableOrder, are not listed in this call.
                await posConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, "DishCardSize","NavigationBarQuickOrder", "IsPopupKeyboard");

                //提示
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...");
        }

        /// <summary>
        /// 恢复菜品卡片信息设置默认值
        /// </summary>
        /// <returns></returns>
        private async Task RestoreDefaults()
        {
            // Replaces the card-information settings with a freshly constructed default object
            // before saving. The page's localConfig keeps the new defaults even if the save that
            // follows throws.
            localConfig.CustomizaDishCardInformation = new CustomizaDishCardInformationVModel();

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                //更新数据
                var posConfigService = new PosConfigService();

                // Saves only the CustomizaDishCardInformation field, so other unsaved edits in
                // localConfig are not written by this call.
                await posConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, "CustomizaDishCardInformation");

                //提示
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...");
        }


    }
}
