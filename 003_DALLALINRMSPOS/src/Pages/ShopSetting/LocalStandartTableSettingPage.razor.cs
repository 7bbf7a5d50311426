/*
 * Code-behind for a POS settings page that edits table-display options, split between a per-device
 * local config and the shop-wide online config. After the first render it fills both from
 * DataCache, then opens dialogs that each receive one of the two config objects as a parameter.
 * Save writes a fixed list of local-config properties for the current device and then the shop
 * config, limited to one updatable property. The dialogs and Save all use the same localConfig and
 * shopConfig instances that RefreshConfig last assigned.
 */
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Config;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.ShopSetting.Panel;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public partial class LocalStandartTableSettingPage: BaseComponent
    {
        /// <summary>
        /// Per-device config for the machine identified by WindowsHelper.GetDeviceSn(); it is
        /// replaced by RefreshConfig and partly persisted by Save.
        /// </summary>
        public PosLocalConfigVModel localConfig = new PosLocalConfigVModel();

        /// <summary>
        /// 门店配置参数，直接保存到数据库
        /// </summary>
        public ShopSystemConfigVModel shopConfig =new ShopSystemConfigVModel ();

        /// <summary>
        /// Floor list taken from DataCache; this page neither edits nor saves it.
        /// </summary>
        public List<BiFloorInfo> floors= new List<BiFloorInfo> ();
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        #region // 生命周期

        /// <summary>
        /// Loading runs here, not in OnInitializedAsync, and only when firstRender is true, so it
        /// happens once per page instance.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                await LoadData();
                // Changing fields inside OnAfterRenderAsync does not re-render the component on
                // its own, so StateHasChanged is needed to show the loaded values.
                StateHasChanged();
            }
        }

        #endregion

        #region // 事件和方法

        private async Task LoadData()
        {
            await InvokeInLoading(async () =>
            {
                await RefreshConfig();
            });
        }
       

        private async Task RefreshConfig()
        {
            // Fetched by device serial number, so each terminal edits its own local settings.
            localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
            // The dialogs and Save work on a deep-cloned copy of the cached online config, not on
            // DataCache.Instance.OnlineConfig itself.
            shopConfig = DALLALIN.RMS.BusinessLogicCommon.ObjectCopyUtil.DeepCloneByEmit(DataCache.Instance.OnlineConfig);
            floors = DataCache.Instance.Floors;

            // Nothing here is asynchronous; this await only keeps the async signature.
            await Task.CompletedTask;
        }

        private async Task GoOrderPanelTableCardInformationDetail()
        {
            // The dictionary key is the literal "localConfig" and the value is this page's current
            // localConfig reference.
            DialogCompOption option = new DialogCompOption()
            {
                ComponentParamters = new Dictionary<string, object>()
                {
                    { nameof(localConfig), localConfig}
                }
            };
            await AlertDialog.ShowDialog<OrderPanelTableCardInformationDialog>(option);
        }

        private async Task GoTableCardSizeDetail()
        {
            DialogCompOption option = new DialogCompOption()
            {
                ComponentParamters = new Dictionary<string, object>()
                {
                    { nameof(localConfig), localConfig}
                }
            };
            // The int the dialog returns is written to TableCardSize with no check, whatever value
            // comes back.
            int result = await AlertDialog.ShowDialog<TableCardSizeDialog,int>(option);
            localConfig.TableCardSize = result;
        }
        private async Task TableOrderDetailFuncSetting()
        {
            DialogCompOption option = new DialogCompOption()
            {
                ComponentParamters = new Dictionary<string, object>()
                {
                    { nameof(localConfig), localConfig}
                }
            };
            await AlertDialog.ShowDialog<TableOrderDetailFuncSettingDialog>(option);
        }
        private async Task GoTableBackgroupCardCustomColorDetail()
        {
            // The only dialog here that receives shopConfig rather than localConfig.
            DialogCompOption option = new DialogCompOption()
            {
                ComponentParamters = new Dictionary<string, object>()
                {
                    { nameof(shopConfig), shopConfig}
                }
            };
            await AlertDialog.ShowDialog<TableBackgroupCardCustomColorDialog>(option);
        }

        private async Task GoTableFilterCustomizeRowDetail()
        {
            DialogCompOption option = new DialogCompOption()
            {
                ComponentParamters = new Dictionary<string, object>()
                {
                    { nameof(localConfig), localConfig}
                }
            };
            await AlertDialog.ShowDialog<TableFilterCustomizeRowDialog>(option);
        }

        /// <summary>
        /// 选择需要隐藏的桌台区域
        /// </summary>
        /// <returns></returns>
        private async Task GoFloorHideDetail()
        {
            DialogCompOption option = new DialogCompOption()
            {
                ComponentParamters = new Dictionary<string, object>()
                {
                    { nameof(localConfig), localConfig}
                }
            };
            await AlertDialog.ShowDialog<FloorHideDialog>(option);
        }

        private async Task Save()
        {
            // Both saves and the success message run inside one loading wrapper, in this order.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                PosConfigService posConfigService = new PosConfigService();
                // Only these seven property names are passed with the device serial, so other
                // localConfig fields are not named in this save.
                await posConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig,
                    new string[] {
                        nameof(localConfig.TableCardSize),
                        nameof(localConfig.IsShowTableCardOrderAmount),
                        nameof(localConfig.IsHidePartFloor) ,
                        nameof(localConfig.IsShowTableByFloor),
                        nameof(localConfig.HideTablePageDetailStatus),
                        nameof(localConfig.TablePageDetailShowMode),
                        nameof(localConfig.TableOrderDetailFuncSetting),
                    });

          

                ShopConfigService shopConfigService = new ShopConfigService();
                var model = new DALLALIN.RMS.Models.ViewModels.ShopConfig.ShopConfigViewModel();
                // The whole shop config is sent as JSON, then UTF-8, then Zstd, then Base64, but
                // UpdateProperties limits the update to TableCardAmountFloorShow. Colours edited
                // through the background colour dialog change shopConfig yet are not in that list:
                // that dialog's own 保存 saves them (its TableBackgroupCardCustomColor section).
                model.ShopConfig = Convert.ToBase64String(CompressUtil.CompressByZstd(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(shopConfig))));

                model.UpdateProperties = new string[] { "TableCardAmountFloorShow" };
                await shopConfigService.SaveShopConfigAsync(model);


                // Reached only after both awaited saves return; if either throws, this message is
                // skipped.
                await AlertDialog.ShowInfoMessage("保存成功！");
            });
        }
        #endregion
    }
}
