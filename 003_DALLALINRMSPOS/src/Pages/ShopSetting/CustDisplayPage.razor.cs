/*
 * Renders the shop-setting panel for the serial customer display and edits a local POS config
 * object in place. On initialization the serial port names become select items. After the first
 * render, the config for this device's serial number is loaded and the page is redrawn so the
 * controls show it. The switch and the two selects write straight into localConfig. The port, baud
 * rate and test controls are emitted only while the display is enabled. The test button drives
 * each display light with a sample value, and Save sends the three display fields to
 * PosConfigService.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.CustDisplay;
using SerialPort = DALLALIN.RMS.POS.Cores.CustDisplay.SerialPort;

namespace DALLALIN.RMS.POS.Pages.ShopSetting;

public class CustDisplayPage : BaseComponent
{
    /// <summary>
    /// Scope attribute added to each element so scoped CSS rules match this page, and it must equal
    /// the attribute written inside the AddMarkupContent fragments.
    /// </summary>
    private const string CssScope = "b-drf13tyo3g";

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Port names are read only here, so the list stays as it was when the page was created.
        await Invoke(() =>
        {
            serialDeviceList = SerialPort.GetPortNames().Select(t => new SelectedItem { Text = t, Value = t }).ToList();
            return Task.CompletedTask;
        }, null);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // The first render draws with the default localConfig. StateHasChanged is needed so the
        // page redraws with the loaded values, since OnAfterRenderAsync does not trigger a render
        // by itself.
        if (firstRender)
        {
            await LoadData();
            StateHasChanged();
        }
    }

    private async Task OnCustDisplayTest()
    {
        await InvokeInLoading(async () =>
        {
            await CheckCustDisplay();
            string msg = string.Empty;
            // Every CustDisplayLight value is sent in turn with 88.88 as the sample number. With
            // three lights, for example, that is three sends and 1.2 s of delay in total.
            var dotList = Enum.GetValues<CustDisplayLight>();
            foreach (var item in dotList)
            {
                var ret = CustDisplayManager.Test(new CustDisplayQueueData
                {
                    BautRate = localConfig.CustDisplayBautRate,
                    Data = 88.88M,
                    DisplayType = item,
                    Port = localConfig.CustDisplayPort
                }, out msg);
                // The first failure shows the message from Test and ends the loop, so the
                // remaining lights are not tried.
                if (!ret)
                {
                    await AlertDialog.ShowErrorMessage(msg);
                    break;
                }
                // Keeps each light showing for 400 ms before the next one is sent.
                await Task.Delay(400);
            }
        }, "正在测试客显...");
    }

    /// <summary>
    /// Checks run only while the display is enabled, and a disabled config passes with no check. An
    /// empty port, or a baud rate of zero or below, goes to ThrowMsgExIF with the matching prompt.
    /// </summary>
    private Task CheckCustDisplay()
    {
        if (localConfig.CustDisplayEnable)
        {
            ThrowMsgExIF(localConfig.CustDisplayPort.IsNullOrEmpty(), "请选择客显端口");
            ThrowMsgExIF(localConfig.CustDisplayBautRate <= 0, "请选择客显波特率");
        }
        return Task.CompletedTask;
    }

    private async Task LoadData()
    {
        await InvokeInLoading(async () =>
        {
            await RefreshGlobalConfig();
        }, "加载中，请稍候...", showLoadingTimer: 200);
    }

    /// <summary>
    /// Starts as an empty model so the first render has values to bind to before LoadData replaces
    /// it with the config for this device.
    /// </summary>
    public PosLocalConfigVModel localConfig = new PosLocalConfigVModel();
    private async Task RefreshGlobalConfig()
    {
        // Keyed by the device serial number, so each POS machine reads its own settings.
        localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
        await Task.CompletedTask;
    }

    /// <summary>
    /// Fixed choices from 2400 to 38400, with Text and Value holding the same string.
    /// </summary>
    private List<SelectedItem> baudRateList = new List<string> { "2400", "4800", "9600", "19200", "38400" }
    .Select(t => new SelectedItem { Text = t, Value = t }).ToList();

    /// <summary>
    /// 保存
    /// </summary>
    private async Task Save()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            PosConfigService posConfigService = new();
            // Only the enable flag, baud rate and port property names are passed. These name the
            // fields of localConfig that this page edits.
            await posConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, new string[] { nameof(PosLocalConfigVModel.CustDisplayEnable), nameof(PosLocalConfigVModel.CustDisplayBautRate), nameof(PosLocalConfigVModel.CustDisplayPort) });

            // Reached only after SavePosConfigAsync completes without throwing.
            await AlertDialog.ShowInfoMessage("保存成功！");
        }, "保存中...", showLoadingTimer: 200);


    }

    /// <summary>
    /// Filled in OnInitializedAsync, and left empty when no serial ports are found, which leaves
    /// the port select with no options.
    /// </summary>
    private List<SelectedItem> serialDeviceList = new List<SelectedItem>();

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can diff frames. The conditional block
    /// owns 31 to 65, which keeps the numbering stable whether or not it is emitted. Every Open
    /// call must be matched by a Close in the same nesting order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "b-setting-panel");
        builder.AddAttribute(2, "data-flag", "CustDisplayPage");
        builder.AddAttribute(3, CssScope);

        builder.OpenElement(4, "section");
        builder.AddAttribute(5, "class", "b-setting-panel__body");
        builder.AddAttribute(6, CssScope);

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "b-setting-category1");
        builder.AddAttribute(9, CssScope);
        builder.AddMarkupContent(10, "<div class=\"b-setting-category1__label b-setting-category1__label--vertical\" b-drf13tyo3g><div class=\"b-setting-category1__title\" b-drf13tyo3g>客显</div></div>\r\n            ");

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "b-setting-category1__content");
        builder.AddAttribute(13, CssScope);

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "b-setting-form1");
        builder.AddAttribute(16, CssScope);

        // 启用客显
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "b-setting-form1__item");
        builder.AddAttribute(19, CssScope);
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "b-setting-control1");
        builder.AddAttribute(22, CssScope);
        builder.AddMarkupContent(23, "<div class=\"b-setting-control1__label\" b-drf13tyo3g><div class=\"b-setting-control1__title\" b-drf13tyo3g>启用客显(仅支持串口)</div></div>\r\n                            ");
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "b-setting-control1__content");
        builder.AddAttribute(26, CssScope);
        builder.OpenComponent<Switch>(27);
        builder.AddComponentParameter(28, "Value", localConfig.CustDisplayEnable);
        // Value, ValueChanged and ValueExpression together form a two-way binding. The callback is
        // created with this page as receiver, so the page re-renders after a toggle, which shows
        // or hides the fields below.
        builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => localConfig.CustDisplayEnable = value));
        builder.AddComponentParameter(30, "ValueExpression", (Expression<Func<bool>>)(() => localConfig.CustDisplayEnable));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Hiding these controls does not clear their values in localConfig, and Save still sends
        // them.
        if (localConfig.CustDisplayEnable)
        {
            // 端口
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "b-setting-form1__item");
            builder.AddAttribute(33, CssScope);
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "b-setting-control1");
            builder.AddAttribute(36, CssScope);
            builder.AddMarkupContent(37, "<div class=\"b-setting-control1__label\" b-drf13tyo3g><div class=\"b-setting-control1__title\" b-drf13tyo3g>端口</div></div>\r\n                                ");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "b-setting-control1__content");
            builder.AddAttribute(40, CssScope);
            // Items come from serialDeviceList, and the chosen port name is stored as the plain
            // string.
            builder.OpenComponent<Select<string>>(41);
            builder.AddComponentParameter(42, "Items", serialDeviceList);
            builder.AddComponentParameter(43, "Value", localConfig.CustDisplayPort);
            builder.AddComponentParameter(44, "ValueChanged", EventCallback.Factory.Create<string>(this, value => localConfig.CustDisplayPort = value));
            builder.AddComponentParameter(45, "ValueExpression", (Expression<Func<string>>)(() => localConfig.CustDisplayPort));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 波特率
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "b-setting-form1__item");
            builder.AddAttribute(48, CssScope);
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "b-setting-control1");
            builder.AddAttribute(51, CssScope);
            builder.AddMarkupContent(52, "<div class=\"b-setting-control1__label\" b-drf13tyo3g><div class=\"b-setting-control1__title\" b-drf13tyo3g>波特率</div></div>\r\n                                ");
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "b-setting-control1__content");
            builder.AddAttribute(55, CssScope);
            builder.OpenComponent<Select<int>>(56);
            builder.AddComponentParameter(57, "Items", baudRateList);
            builder.AddComponentParameter(58, "Value", localConfig.CustDisplayBautRate);
            builder.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<int>(this, value => localConfig.CustDisplayBautRate = value));
            builder.AddComponentParameter(60, "ValueExpression", (Expression<Func<int>>)(() => localConfig.CustDisplayBautRate));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 测试
            builder.OpenElement(61, "button");
            builder.AddAttribute(62, "class", "m-btn m-btn--primary-outlined m-btn--xs");
            // The test uses the values currently in localConfig, which need not have been saved
            // yet.
            builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCustDisplayTest));
            builder.AddAttribute(64, CssScope);
            builder.AddMarkupContent(65, "测试");
            builder.CloseElement();
        }

        // Closes, in order, the form, the category content, the category and the panel body opened
        // above.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(66, "\r\n\r\n    ");

        builder.OpenElement(67, "section");
        builder.AddAttribute(68, "class", "b-setting-panel__footer");
        builder.AddAttribute(69, CssScope);
        builder.OpenElement(70, "button");
        builder.AddAttribute(71, "class", "w-100 m-btn m-btn--primary-gradient m-btn--lg");
        // Save does not run CheckCustDisplay, so the values are sent as they are.
        builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
        builder.AddAttribute(73, CssScope);
        builder.AddMarkupContent(74, "保存");
        builder.CloseElement();
        builder.CloseElement();

        // Closes the outer panel section opened first.
        builder.CloseElement();
    }
}
