/*
 * Edits the dish card display options of the local POS config in a dialog. It works on a deep copy
 * of the options, and only on Save puts the copy into the shared config and persists that one
 * field.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;
using WindowsHelper = DALLALIN.RMS.Common.Platforms.WindowsHelper;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Panel;

/// <summary>
/// 菜品卡片信息设置（点菜页菜品卡片上显示哪些信息）
/// </summary>
public partial class CustomizaDishCardInformationDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// 本机配置（与设置页同一实例，保存后设置页直接看到修改）
    /// </summary>
    [Parameter]
    public PosLocalConfigVModel localConfig { get; set; } = new PosLocalConfigVModel();

    /// <summary>
    /// 编辑中的副本，取消时不影响配置
    /// </summary>
    private CustomizaDishCardInformationVModel model = new CustomizaDishCardInformationVModel();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // A null section in the config is replaced by a default model before cloning, so the form
        // always has an object to bind.
        model = (localConfig.CustomizaDishCardInformation ?? new CustomizaDishCardInformationVModel()).DeepCloneByEmit();
    }

    private async Task OnCancel()
    {
        await Close(DialogResult.No);
    }

    private async Task Save()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            localConfig.CustomizaDishCardInformation = model;
            //只保存CustomizaDishCardInformation
            var posConfigService = new PosConfigService();
            // The field name limits the save to this one section of the device's config, which is
            // keyed by the device serial number.
            await posConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, "CustomizaDishCardInformation");

            await AlertDialog.ShowInfoMessage("保存成功！");
            await Close(DialogResult.Yes);
        });
    }
}
