/*
 * Shows the printers attached to the running terminal and lets the operator pick one as the cash
 * box's linked printer, then saves that choice into this device's local config. Loading waits for
 * the first render. The config is read for the device serial, then the printer list is filtered
 * and the linked printer's name is resolved from it. Clicking a printer card toggles the link in
 * memory only. Nothing is written until the Save button runs, and that call names just
 * CashBoxRelatePrinterId in its property list.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Models.ViewModels.Configs;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public class LocalCashBox : BaseComponent
    {
        /// <summary>
        /// Marker attribute added to the elements built here and repeated inside the markup
        /// literals, so that style rules scoped to this component match them.
        /// </summary>
        private const string ScopeAttribute = "b-c6rt0zlqb8";

        /// <summary>
        /// Config for this device. It starts empty and is replaced in LoadData, so the first render
        /// shows no printers and no link until loading finishes.
        /// </summary>
        public PosLocalConfigVModel localConfig = new PosLocalConfigVModel();

        private List<PrinterViewModel> PrinterItems = new List<PrinterViewModel>();
        /// <summary>
        /// Label for the currently linked printer. LoadData sets it and SetCashBoxClick keeps it in
        /// step, so rendering never has to search the list for the name.
        /// </summary>
        private String RelatePrinterName = "";

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Data loads only after the first render. The explicit StateHasChanged is needed because
        /// finishing work in OnAfterRenderAsync does not render again by itself; without it the
        /// empty list would stay on screen.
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

        private async Task LoadData()
        {
            await InvokeInLoading(async () =>
            {
                // Must run before the name lookup below, because that lookup reads
                // CashBoxRelatePrinterId from the config loaded here.
                await RefreshGlobalConfig();
                List<PrinterViewModel> printerList = await PrintService.GetAllPrinterList();
                // Keeps only printers whose type isn't Gongdan and whose TerminalId equals the
                // running terminal's, so printers of other terminals can't be linked from this
                // page.
                PrinterItems = printerList.Where(x => x.PrinterType != PrinterType.Gongdan && x.TerminalId == ServiceContext.CurrentRunTerminalInfo.TerminalId).ToList();
                // If the stored id is 0, or names a printer that was filtered out or no longer
                // exists, no item matches and the label falls back to "未关联".
                RelatePrinterName = PrinterItems.FirstOrDefault(x => x.PrinterId == localConfig.CashBoxRelatePrinterId)?.PrinterName ?? "未关联";
            });
        }

        private async Task RefreshGlobalConfig()
        {
            localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
            await Task.CompletedTask;
        }

        private async Task SetCashBoxClick(PrinterViewModel printer)
        {
            // Clicking the printer that is already linked unlinks it by storing 0. Clicking any
            // other printer replaces the link, so at most one printer is linked at a time.
            if (localConfig.CashBoxRelatePrinterId == printer.PrinterId)
            {
                localConfig.CashBoxRelatePrinterId = 0;
                RelatePrinterName = "未关联";
            }
            else
            {
                localConfig.CashBoxRelatePrinterId = printer.PrinterId;
                RelatePrinterName = printer.PrinterName;
            }
            await Task.CompletedTask;
        }

        private async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                PosConfigService svc = new PosConfigService();
                // The service gets the device serial, the whole edited config, and a property list
                // naming only CashBoxRelatePrinterId. The confirmation appears after the call
                // returns.
                await svc.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, new string[] { "CashBoxRelatePrinterId" });
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "b-setting-panel");
            builder.AddAttribute(2, "data-flag", "LocalCashBox");
            builder.AddAttribute(3, ScopeAttribute);

            builder.OpenElement(4, "section");
            builder.AddAttribute(5, "class", "b-setting-panel__body");
            builder.AddAttribute(6, ScopeAttribute);
            builder.AddMarkupContent(7, "<div class=\"panel-tips\" b-c6rt0zlqb8><div class=\"panel-tips__title\" b-c6rt0zlqb8><i class=\"iconfont icon-attention\" b-c6rt0zlqb8></i>\r\n                <span class=\"tip-text\" b-c6rt0zlqb8>配置说明</span></div>\r\n            <div class=\"panel-tips__tip\" b-c6rt0zlqb8><span class=\"panel-tips__tip-text\" b-c6rt0zlqb8>请先确保钱箱设备已与对应打印机或收银设备已正连接；</span></div>\r\n            <div class=\"panel-tips__tip\" b-c6rt0zlqb8><span class=\"panel-tips__tip-text\" b-c6rt0zlqb8>部分收银机设备可直接连接钱箱，无需在此页面选择关联的打印机；</span></div></div>\r\n\r\n        ");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "b-setting-area info");
            builder.AddAttribute(10, ScopeAttribute);

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "b-setting-area__title info__title");
            builder.AddAttribute(13, ScopeAttribute);
            builder.AddMarkupContent(14, "<span b-c6rt0zlqb8>设置关联打印机</span>\r\n                ");
            builder.OpenElement(15, "button");
            builder.AddAttribute(16, "class", "m-btn m-btn--primary-outlined m-btn--xs info__btn");
            // The test button only shows a notice and does not talk to any device.
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AlertDialog.ShowInfoMessage("暂时无法测试")));
            builder.AddAttribute(18, ScopeAttribute);
            builder.AddMarkupContent(19, "测试钱箱");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(20, "\r\n            ");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "b-setting-area__desc");
            builder.AddAttribute(23, ScopeAttribute);
            builder.AddMarkupContent(24, "<span b-c6rt0zlqb8>当前已关联打印机：</span>\r\n                ");
            builder.OpenElement(25, "span");
            builder.AddAttribute(26, "class", "tip-text");
            builder.AddAttribute(27, ScopeAttribute);
            builder.AddContent(28, RelatePrinterName);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(29, "\r\n\r\n            ");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "device-options mt-gap");
            builder.AddAttribute(32, ScopeAttribute);
            // Sequence numbers inside the loop repeat for each printer, which is allowed because
            // they mark a position in the code rather than an element. The foreach variable is
            // fresh on each pass, so every click lambda keeps its own printer.
            foreach (var item in PrinterItems)
            {
                // The "selected" class marks the card whose PrinterId equals the stored link id.
                // With an id of 0, no card is marked unless some printer itself carries id 0.
                var selectedClass = localConfig.CashBoxRelatePrinterId == item.PrinterId ? "selected" : "";
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "device-options__item " + selectedClass);
                builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetCashBoxClick(item)));
                builder.AddAttribute(36, ScopeAttribute);

                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "device-options__title");
                builder.AddAttribute(39, ScopeAttribute);
                builder.AddContent(40, item.PrinterName);
                builder.CloseElement();

                builder.AddMarkupContent(41, "\r\n                        ");
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "device-options__tag");
                builder.AddAttribute(44, ScopeAttribute);
                // The tag text comes from the GetDescription extension applied to the printer's
                // connection type.
                builder.AddContent(45, item.ConnectType.GetDescription());
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            // These two closes end the settings area and then the panel body, which makes the
            // footer below a sibling of the body inside the outer section.
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(46, "\r\n    ");
            builder.OpenElement(47, "section");
            builder.AddAttribute(48, "class", "b-setting-panel__footer");
            builder.AddAttribute(49, ScopeAttribute);
            builder.OpenElement(50, "button");
            builder.AddAttribute(51, "class", "w-100 m-btn m-btn--primary-gradient m-btn--lg");
            builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(53, ScopeAttribute);
            builder.AddMarkupContent(54, "保存");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
