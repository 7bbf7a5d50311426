/*
 * Settings page for the smart tray ("智盘") feature in this device's local config. A switch turns
 * the mode on or off, and while it is on, a list of tray models appears; the selected model gets a
 * button that opens the dish-binding dialog. After the first render, the config is read by device
 * serial and a missing IntelligentSetting is filled with a new one, so that SetParamStr can build
 * display strings from it. Flipping the switch or picking a model saves that one property at once
 * through SavePropertyAsync. GoIntelligentMenuTypeDetail replaces the whole config with whatever
 * its dialog returns.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.ShopSetting;

public class LocalIntelligentMenuPage : BaseComponent
{
    /// <summary>
    /// Marker attribute added to the elements built here and repeated in the markup literals, so
    /// that style rules scoped to this component match them.
    /// </summary>
    private const string ScopeAttribute = "b-6ijapu9vym";

    public PosLocalConfigVModel localConfig = new PosLocalConfigVModel();

    public bool ShowIntelligentMenuType;

    /// <summary>
    /// Each Value is the enum member's integer written as text. The render loop compares it with
    /// the stored IntelligentMenuType, and OnSelectType parses it back.
    /// </summary>
    private IEnumerable<SelectedItem> IntelligentMenuTypeItems { get; set; } = new SelectedItem[]
          {
          new(){ Text = "蓝凯350L",Value=((int)IntelligentMenuType.lk350L).ToString() },
          new(){Text = "易创达-103",Value=((int)IntelligentMenuType.ycd103).ToString()}
          };
      
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Loading waits for the first render, and StateHasChanged is needed afterwards because work
    /// done in OnAfterRenderAsync does not render again by itself.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            await LoadData();
            StateHasChanged();
        }
    }

    /// <summary>
    /// Display strings that SetParamStr derives from IntelligentSetting. They keep their last
    /// computed values until the next call.
    /// </summary>
    public string intelligentModel = "";
    public string settingParam = "";
    private async Task LoadData()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            await RefreshGlobalConfig();
        });
    }

    private async Task RefreshGlobalConfig()
    {
        // Config read for this device's serial. A null IntelligentSetting is replaced with a new
        // instance so that SetParamStr can read its fields without failing.
        localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
        if (localConfig.IntelligentSetting == null)
        {
            localConfig.IntelligentSetting = new IntelligentSettingVModel();
        }
        await SetParamStr();
        await Task.CompletedTask;
    }

    private async Task SetParamStr()
    {
        // DeviceModel values 0, 1 and 2 map to model labels. Any other value leaves
        // intelligentModel unchanged, which is "" on first load.
        switch (localConfig.IntelligentSetting.DeviceModel)
        {
            case 0:
                intelligentModel = "EM13A/EM23";
                break;
            case 1:
                intelligentModel = "EM13";
                break;
            case 2:
                intelligentModel = "EM18";
                break;
            default:
                break;
        }

        // Connection model 0 means a serial port; for example, OCMSerial 3 gives "COM3连接". Any
        // other value shows IpAddress and IpPort joined by a colon.
        if (localConfig.IntelligentSetting.IntelligentConnectionModel == 0)
        {
            settingParam = "COM" + localConfig.IntelligentSetting.OCMSerial + "连接";
        }
        else
        {
            settingParam = localConfig.IntelligentSetting.IpAddress + ":" + localConfig.IntelligentSetting.IpPort;
        }
        await Task.CompletedTask;
    }

    private async Task GoIntelligentMenuTypeDetail()
    {
        // The current config goes to the dialog as a component parameter named "localConfig", and
        // that name must match the parameter the dialog declares.
        DialogCompOption compOption = new DialogCompOption
        {
            ComponentParamters = new Dictionary<string, object?>
            {
                {
                    "localConfig",
                    localConfig
                }
            }
        };
        var result = await AlertDialog.ShowDialog<Terminal.IntelligentMenuTypeDialog, PosLocalConfigVModel>(compOption);
        // A null result means the dialog closed without returning a config, so the page keeps its
        // current config and strings.
        if (result == null)
        {
            return;
        }
        // The returned config replaces localConfig and the display strings are rebuilt from it.
        // Nothing is saved at this point.
        localConfig = result;
        await SetParamStr();
        this.StateHasChanged();
        await Task.CompletedTask;
    }

    public async Task OnBindDish()
    {
        // Shows a notice only; no binding takes place.
        await AlertDialog.ShowInfoMessage("暂未启用！");
    }

    private async Task OnToggleEnabled(bool enabled)
    {
        // The flag is set before saving so that the saved config carries the new value. The
        // following re-render shows or hides the device section that depends on it.
        localConfig.IsShowIntelligentMenuMode = enabled;

        await SavePropertyAsync(nameof(localConfig.IsShowIntelligentMenuMode));
        StateHasChanged();
    }

    private async Task OnSelectType(string typeValue)
    {
        // Non-numeric text, or a number that isn't a member of IntelligentMenuType, is ignored:
        // nothing changes and nothing is saved.
        if (int.TryParse(typeValue, out var value) && Enum.IsDefined(typeof(IntelligentMenuType), value))
        {
            localConfig.IntelligentMenuType = (IntelligentMenuType)value;
            await SavePropertyAsync(nameof(localConfig.IntelligentMenuType));
            StateHasChanged();
        }
    }

    private async Task SavePropertyAsync(string propertyName)
    {
        // Sends the device serial and the whole config with only the given property named, while a
        // loading indicator shows "保存中...".
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            PosConfigService svc = new PosConfigService();
            await svc.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, new string[] { propertyName });
        }, "保存中...");
    }

    private async Task Save()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            PosConfigService svc = new PosConfigService();
            // Names both the mode flag and the device type in one call, then shows a confirmation
            // after the call returns.
            await svc.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, new string[] { nameof(localConfig.IsShowIntelligentMenuMode), nameof(localConfig.IntelligentMenuType) });
            await AlertDialog.ShowInfoMessage("保存成功！");
        }, "保存中...");
    }

    public async Task BindLKDish()
    {
        // Opens the dish-binding dialog full screen with the extra-extra-large size and a
        // fullscreen modal class.
        DialogCompOption compOption = new DialogCompOption()
        {
            Title = "智盘绑定菜品",
            FullScreen =true,
            Size = Size.ExtraExtraLarge,
            ModalClass = "m-bs-fullscreen-modal"
        };
        // The dialog's result is not read, so the page's config stays as it was after the dialog
        // closes.
        await AlertDialog.ShowDialog<Terminal.BindZhiPanDialog, DialogResult>(compOption);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "b-setting-panel");
        builder.AddAttribute(2, "data-flag", "LocalIntelligentMenuPage");
        builder.AddAttribute(3, ScopeAttribute);

        builder.OpenElement(4, "section");
        builder.AddAttribute(5, "class", "b-setting-panel__body");
        builder.AddAttribute(6, ScopeAttribute);

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "b-setting-area");
        builder.AddAttribute(9, ScopeAttribute);
        builder.AddMarkupContent(10, "<div class=\"b-setting-area__title\" b-6ijapu9vym><span b-6ijapu9vym>启用智盘</span></div>\r\n            ");
        builder.AddMarkupContent(11, "<div class=\"b-setting-area__desc\" b-6ijapu9vym><span b-6ijapu9vym>开启后，点餐可通过智盘识别菜品</span></div>\r\n            ");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "b-setting-form b-setting-form--combine mt-gap");
        builder.AddAttribute(14, ScopeAttribute);
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "b-setting-form__item");
        builder.AddAttribute(17, ScopeAttribute);
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "b-setting-control");
        builder.AddAttribute(20, ScopeAttribute);
        builder.AddMarkupContent(21, "<div class=\"b-setting-control__label b-setting-control__label--inline\" b-6ijapu9vym><div class=\"b-setting-control__title\" b-6ijapu9vym>启用智盘模式</div></div>\r\n                        ");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "b-setting-control__content");
        builder.AddAttribute(24, ScopeAttribute);

        // The Switch receives its value, a change callback, and an expression pointing at the
        // bound field. Changes go to OnToggleEnabled, which stores the flag and also saves it.
        builder.OpenComponent<Switch>(25);
        builder.AddComponentParameter(26, "Value", localConfig.IsShowIntelligentMenuMode);
        builder.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnToggleEnabled));
        builder.AddComponentParameter(28, "ValueExpression", (Expression<Func<bool>>)(() => localConfig.IsShowIntelligentMenuMode));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The device list is built only while the mode is on, so switching the mode off removes
        // the section on the next render.
        if (localConfig.IsShowIntelligentMenuMode)
        {
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "b-setting-area");
            builder.AddAttribute(31, ScopeAttribute);
            builder.AddMarkupContent(32, "<div class=\"b-setting-area__title\" b-6ijapu9vym><span b-6ijapu9vym>智盘设备</span></div>\r\n                ");
            builder.AddMarkupContent(33, "<div class=\"b-setting-area__desc\" b-6ijapu9vym><span b-6ijapu9vym>请选择需要使用的智盘设备：</span></div>\r\n                ");

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "device-options mt-gap");
            builder.AddAttribute(36, ScopeAttribute);
            foreach (var item in IntelligentMenuTypeItems)
            {
                // The comparison is done on text; for example, a stored member whose integer is 1
                // matches the item whose Value is "1".
                bool isSelected = ((int)localConfig.IntelligentMenuType).ToString() == item.Value;
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "device-options__item " + (isSelected ? "selected" : ""));
                builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelectType(item.Value)));
                builder.AddAttribute(40, ScopeAttribute);

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "device-options__title");
                builder.AddAttribute(43, ScopeAttribute);
                builder.AddContent(44, item.Text);
                builder.CloseElement();

                // Only the selected model shows the bind button.
                if (isSelected)
                {
                    builder.OpenElement(45, "button");
                    builder.AddAttribute(46, "class", "m-btn m-btn--primary m-btn--sm device-options__btn");
                    // Stops the button's click from bubbling up to the card's onclick. Without
                    // this, pressing "绑定菜品" would also run OnSelectType and save the type again
                    // before the dialog opens.
                    builder.AddEventStopPropagationAttribute(47, "onclick", true);
                    builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BindLKDish));
                    builder.AddAttribute(49, ScopeAttribute);
                    builder.AddMarkupContent(50, "\r\n                                    绑定菜品\r\n                                ");
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        // Closes the panel body and then the outer section. This page has no footer save button.
        builder.CloseElement();
        builder.CloseElement();
    }
}
