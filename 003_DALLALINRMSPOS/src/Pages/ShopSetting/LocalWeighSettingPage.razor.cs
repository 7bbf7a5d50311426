/*
 * Blazor settings page, built by hand in BuildRenderTree, that edits this device's local weighing
 * configuration: whether an electronic scale is used, its model, serial port and baud rate, and
 * whether the scale bar and its buttons are shown. After the first render, LoadData fills
 * localConfig and the option lists. The render methods then bind switches, selects and a checkbox
 * list straight to localConfig's properties, so every edit changes that one shared object. The
 * test button checks and probes the scale using those in-memory values. The save button passes
 * localConfig, with a list of property names, to PosConfigService.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using System.IO.Ports;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    /// <summary>
    ///  本机称重设置
    /// </summary>
    public class LocalWeighSettingPage : BaseComponent
    {
        /// <summary>
        /// 样式隔离属性
        /// </summary>
        private const string ScopeId = "b-uwuqgcx0o6";

        /// <summary>
        /// 参数__门店设置配置
        /// </summary>
        public PosLocalConfigVModel localConfig = new();

        /// <summary>
        /// 参数__电子秤选择按钮
        /// </summary>
        List<SelectedItem> ScaleButtonItems = new()
        {
            new SelectedItem(){Text="展示【去皮】按钮",Value="1"},

            new SelectedItem(){Text="展示【归零】按钮",Value="2"}
        };

        /// <summary>
        /// 电子称品牌
        /// </summary>
        List<SelectedItem> balanceTypes = new List<SelectedItem>();
        /// <summary>
        /// 电子称端口
        /// </summary>
        List<SelectedItem> serialDeviceList = new List<SelectedItem>();

        /// <summary>
        /// Baud rate options are fixed to one entry, 9600, shown as both text and value;
        /// BalanceBaudRate is stored as this string.
        /// </summary>
        List<SelectedItem> baudRateList = new List<string>() { "9600"}.Select(t => new SelectedItem
        {
            Text = t,
            Value = t
        }).ToList();


        [Parameter]
        public int posPageType { get; set; }



        /// <summary>
        /// Nothing is loaded here; data loading waits for the first render in OnAfterRenderAsync.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Loading runs only once, on the first render; later renders reuse localConfig and the
            // lists built then.
            if (firstRender)
            {
                await LoadData();
                // The first render already drew the initial empty config. This second render is
                // needed to show the loaded values and option lists; without it they appear only
                // after the next event.
                StateHasChanged();
            }
        }

        private async Task LoadData()
        {
            // RefreshShopConfig runs inside the base class's loading wrapper.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                await RefreshShopConfig();
            });
        }

        private async Task RefreshShopConfig()
        {
            // The config is taken from DataCache, keyed by this device's serial, and replaces the
            // field. Every binding below reads and writes this instance.
            localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());

            // Enum.GetNames returns names in enum value order, and Where keeps that order. The
            // list therefore follows the enum, not this array, and contains only the ten names
            // listed that exist in the enum.
            balanceTypes = Enum.GetNames(typeof(SteelyardBrandEnum)).ToList().Where(t =>
         new string[]
         {
                SteelyardBrandEnum.顶尖PS1X.ToString(),
                SteelyardBrandEnum.顶尖PBX.ToString(),
                SteelyardBrandEnum.顶尖OS2.ToString(),
                SteelyardBrandEnum.顶尖PBX一秤主动发.ToString(),
                SteelyardBrandEnum.大华ACS.ToString(),
                SteelyardBrandEnum.大华ACS一A系列.ToString(),
                SteelyardBrandEnum.大华ACS一30Ab.ToString(),
                SteelyardBrandEnum.大华TCS一300Ab.ToString(),
                SteelyardBrandEnum.映拓.ToString(),
                SteelyardBrandEnum.迪宝G系列.ToString(),

         }.Contains(t)).Select(t => new SelectedItem { Text = t, Value = t }).ToList();

            // The placeholder has an empty Value, so choosing it sets BalanceType to empty.
            // OnTestConnect then rejects that through its IsNullOrWhiteSpace check.
            balanceTypes.Insert(0, new SelectedItem { Text = "--请选择--", Value = string.Empty });

            // Port names are read once, at load time. A port added later does not appear until the
            // page loads data again.
            serialDeviceList = SerialPort.GetPortNames().Select(t => new SelectedItem
            {
                Text = t,
                Value = t
            }).ToList();
            // This method has no other await; the line only satisfies its async signature.
            await Task.CompletedTask;
        }
        #region 提交
        //测试电子秤连接
        private async Task OnTestConnect()
        {
            // The checks run in order: model first, then port and baud rate, then the device test.
            // The test uses the unsaved values in localConfig, so a setup can be tried before it
            // is saved.
            await Invoke(async () =>
            {
                ThrowMsgExIF(string.IsNullOrWhiteSpace(localConfig.BalanceType), "请选择电子秤型号");
                await CheckBalance();
                // The last four arguments of SteelyardTest are passed as null; only the dialog,
                // model, port and baud rate are supplied. The call runs under a loading indicator
                // that shows the text given.
                await InvokeInLoading(() => WeightUtils.SteelyardTest(AlertDialog, localConfig.BalanceType, localConfig.BalancePort, localConfig.BalanceBaudRate, null, null, null, null), "测试中...");
            });
        }


        /// <summary>
        /// This does synchronous checks only and returns a completed task so it can be awaited like
        /// the other steps.
        /// </summary>
        private Task CheckBalance()
        {
            ThrowMsgExIF(localConfig.BalancePort.IsNullOrEmpty(), "请选择电子秤端口");
            // The baud rate string goes through ToInt, and values at or below zero are rejected;
            // the only offered value, "9600", gives 9600 and passes.
            ThrowMsgExIF(localConfig.BalanceBaudRate.ToInt() <= 0, "请选择电子秤波特率");
            return Task.CompletedTask;
        }
        #endregion
        #region 采用
        private async Task SaveGlobalConfig()
        {
            // Unlike loading, saving shows its own loading text, and the success message appears
            // only after SavePosConfigAsync finishes.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                PosConfigService posConfigBiz = new PosConfigService();
                // The device serial, the whole localConfig and this list of property names go to
                // the service. The list covers search and packing flags that this page does not
                // render, as well as the scale fields edited here.
                await posConfigBiz.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, new string[]
                {
                    "IsDisplayScaleOperatingButton",
                    "ScaleOperatingButtons",
                    "IsContinuousWeighMode",
                    "IsQuickWeigh",
                    "IsScanWeigh",
                    "WeightedModePages",
                    "IsEntireOrderPack",
                    "IsDishSearchName",
                    "IsDishSearchInitial",
                    "IsDishSearchMnemonicCode",
                    "IsDishSearchAlias",
                    "IsDishSearchPrice",
                    "IsDishSearchSerial",
                    "IsDishSearchReset",
                    "IsCloseStableScaleCalibration",
                    "BalanceBaudRate",
                    "BalancePort",
                    "BalanceType",
                    "EnableElectronicScale"
                });
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...");


        }
        #endregion

        #region 页面布局
        /// <summary>
        /// Each OpenScopedDiv call uses three sequence numbers, so sequences advance by three. For
        /// example, the call at 7 uses 7, 8 and 9, and the title markup takes 10.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "b-setting-panel");
            builder.AddAttribute(2, "data-flag", "LocalWeighSettingPage");
            // ScopeId is added as a valueless attribute on each element so the page's isolated
            // styles match it.
            builder.AddAttribute(3, ScopeId);

            builder.OpenElement(4, "section");
            builder.AddAttribute(5, "class", "b-setting-panel__body");
            builder.AddAttribute(6, ScopeId);

            OpenScopedDiv(builder, 7, "b-setting-area");
            builder.AddMarkupContent(10, $"<div class=\"b-setting-area__title\" {ScopeId}>称重设置</div>");

            OpenScopedDiv(builder, 11, "part");

            Expression<Func<bool>> enableScaleExpression = () => localConfig.EnableElectronicScale;
            // The category is built inside region 14, which gives it its own sequence range. Its
            // scale form is passed only while the switch is on, so turning it off removes the
            // model, port and baud rate controls.
            BuildSettingCategory(builder, 14,
                "称重操作栏展示",
                "启用电子称",
                "开启后，需要设置电子称品牌和型号才能正常使用",
                localConfig.EnableElectronicScale,
                value => localConfig.EnableElectronicScale = value,
                enableScaleExpression,
                localConfig.EnableElectronicScale ? new RenderFragment(BuildScaleExtra) : null);

            // The scale-bar category is rendered only while the scale is enabled. It uses region
            // 15 so its internal sequences 0 to 24 do not clash with those of region 14.
            if (localConfig.EnableElectronicScale)
            {
                Expression<Func<bool>> displayButtonExpression = () => localConfig.IsDisplayScaleOperatingButton;
                BuildSettingCategory(builder, 15,
                    "称重操作栏展示",
                    "电子秤连接后，展示秤读数及操作按钮",
                    "开启后，点单页底部将展示电子秤操作栏",
                    localConfig.IsDisplayScaleOperatingButton,
                    value => localConfig.IsDisplayScaleOperatingButton = value,
                    displayButtonExpression,
                    localConfig.IsDisplayScaleOperatingButton ? new RenderFragment(BuildScaleButtonsExtra) : null);
            }

            // These three close the "part" div, the "b-setting-area" div and the body section, in
            // that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "section");
            builder.AddAttribute(17, "class", "b-setting-panel__footer");
            builder.AddAttribute(18, ScopeId);
            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "class", "w-100 m-btn m-btn--primary-gradient m-btn--lg");
            // EventCallback with this as receiver re-renders the page after the save finishes.
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveGlobalConfig));
            builder.AddAttribute(22, ScopeId);
            builder.AddContent(23, "保存");
            builder.CloseElement();
            builder.CloseElement();

            // This closes the outer section opened at sequence 0.
            builder.CloseElement();
        }

        private static void OpenScopedDiv(RenderTreeBuilder builder, int sequence, string cssClass)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, ScopeId);
        }

        /// <summary>
        /// Six containers are opened here. The switch's container closes right after the Switch,
        /// and the extra fragment goes inside b-setting-control, next to the switch. The five
        /// CloseElement calls at the end close the rest.
        /// </summary>
        private void BuildSettingCategory(RenderTreeBuilder builder, int sequence, string categoryTitle, string controlTitle, string controlDesc,
            bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression, RenderFragment extra)
        {
            builder.OpenRegion(sequence);
            OpenScopedDiv(builder, 0, "b-setting-category");
            builder.AddMarkupContent(3, $"<div class=\"b-setting-category__title\" {ScopeId}>{categoryTitle}</div>");
            OpenScopedDiv(builder, 4, "b-setting-category__content");
            OpenScopedDiv(builder, 7, "b-setting-form");
            OpenScopedDiv(builder, 10, "b-setting-form__item");
            OpenScopedDiv(builder, 13, "b-setting-control");
            builder.AddMarkupContent(16, $"<div class=\"b-setting-control__label\" {ScopeId}><div class=\"b-setting-control__title\" {ScopeId}>{controlTitle}</div><div class=\"b-setting-control__desc\" {ScopeId}>{controlDesc}</div></div>");

            OpenScopedDiv(builder, 17, "b-setting-control__content");
            builder.OpenComponent<Switch>(20);
            builder.AddComponentParameter(21, "Value", value);
            // Toggling the switch runs setValue through an EventCallback on this page, which
            // re-renders it. That re-render is what shows or hides the extra fragment.
            builder.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
            builder.AddComponentParameter(23, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();

            if (extra != null)
            {
                builder.AddContent(24, extra);
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The test button sits inside the form div. The brand-specific tip is placed after that
        /// div closes but still inside the extra container.
        /// </summary>
        private void BuildScaleExtra(RenderTreeBuilder builder)
        {
            OpenScopedDiv(builder, 0, "b-setting-control__extra d-block");
            OpenScopedDiv(builder, 3, "electronic-scale-setting-form");

            Expression<Func<string>> typeExpression = () => localConfig.BalanceType;
            // Each form item is rendered in its own region, numbered 6, 7 and 8, because
            // BuildScaleFormItem reuses the same internal sequences for every call.
            BuildScaleFormItem(builder, 6, "型号：", balanceTypes, localConfig.BalanceType, value => localConfig.BalanceType = value, typeExpression);

            Expression<Func<string>> portExpression = () => localConfig.BalancePort;
            BuildScaleFormItem(builder, 7, "端口：", serialDeviceList, localConfig.BalancePort, value => localConfig.BalancePort = value, portExpression);

            Expression<Func<string>> baudRateExpression = () => localConfig.BalanceBaudRate;
            BuildScaleFormItem(builder, 8, "波特率：", baudRateList, localConfig.BalanceBaudRate, value => localConfig.BalanceBaudRate = value, baudRateExpression);

            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "class", "m-btn m-btn--primary m-btn--sm");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTestConnect));
            builder.AddAttribute(12, ScopeId);
            builder.AddContent(13, "测试");
            builder.CloseElement();
            builder.CloseElement();

            // The setup tip appears only for one specific model value. Because the select writes
            // BalanceType and re-renders, the tip follows the current selection.
            if (localConfig.BalanceType == SteelyardBrandEnum.大华ACS.ToString())
            {
                builder.AddMarkupContent(14,
                    $"<div class=\"electronic-scale-setting-tips\" {ScopeId}>" +
                    $"<p {ScopeId}>提示：调整称串口通讯模式为RS232-2，具体操作如下</p>" +
                    $"<p {ScopeId}>1、按【清除】+【6】 进入通讯设置</p>" +
                    $"<p {ScopeId}>2、按【2】，点击【累计】完成设置</p></div>");
            }

            builder.CloseElement();
        }

        /// <summary>
        /// This opens an item div and a control div, places a Select bound to the given value and
        /// setter inside, and closes both divs and the region.
        /// </summary>
        private void BuildScaleFormItem(RenderTreeBuilder builder, int sequence, string label, List<SelectedItem> items,
            string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            OpenScopedDiv(builder, 0, "electronic-scale-setting-form__item");
            builder.AddMarkupContent(3, $"<div class=\"electronic-scale-setting-form__label\" {ScopeId}>{label}</div>");
            OpenScopedDiv(builder, 4, "electronic-scale-setting-form__control");

            builder.OpenComponent<Select<string>>(7);
            builder.AddComponentParameter(8, "class", "electronic-scale-setting-form__bs-select");
            builder.AddComponentParameter(9, "Items", items);
            builder.AddComponentParameter(10, "Value", value);
            builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(12, "ValueExpression", valueExpression);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The checkbox list is bound to ScaleOperatingButtons, a list of ints, and its options are
        /// the two ScaleButtonItems entries with values "1" and "2".
        /// </summary>
        private void BuildScaleButtonsExtra(RenderTreeBuilder builder)
        {
            OpenScopedDiv(builder, 0, "b-setting-control__extra");

            Expression<Func<List<int>>> buttonsExpression = () => localConfig.ScaleOperatingButtons;
            builder.OpenComponent<CheckboxList<List<int>>>(3);
            builder.AddComponentParameter(4, "Class", "b-setting-bs-checkbox-list");
            builder.AddComponentParameter(5, "Items", ScaleButtonItems);
            builder.AddComponentParameter(6, "Value", localConfig.ScaleOperatingButtons);
            // Each change replaces the whole ScaleOperatingButtons list with the one the component
            // supplies.
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<List<int>>(this, value => localConfig.ScaleOperatingButtons = value));
            builder.AddComponentParameter(8, "ValueExpression", buttonsExpression);
            builder.CloseComponent();

            builder.CloseElement();
        }
        #endregion
    }
}
