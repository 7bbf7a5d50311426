/*
 * Lets a cashier terminal manage the barcode scan devices paired with it. After the first render,
 * the page loads a copy of this device's local config, keyed by the device serial number, and
 * makes sure its ScanDevices list is not null. Pairing opens a registration dialog, and removing
 * deletes entries by their VID and PID pair. Both routes end in Save, which persists the
 * ScanDevices member and reloads the cached copy. BuildRenderTree writes the markup by hand,
 * showing either a device list with a footer pair button or an empty state with its own pair
 * button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.ShopSetting.Terminal;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public class LocalScanEquipmentPage : BaseComponent
    {
        /// <summary>
        /// Added with no value to every element and repeated as a literal inside each markup
        /// string, so the component's isolated CSS rules match. Changing it here alone would leave
        /// the markup fragments unstyled.
        /// </summary>
        private const string CssScope = "b-5ozt2yf5ok";

        /// <summary>
        /// Starts as an empty model so BuildRenderTree can run before loading finishes; ScanDevices
        /// may be null at that point, hence the null-safe checks when rendering.
        /// </summary>
        public PosLocalConfigVModel localConfig = new PosLocalConfigVModel();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Loading waits for the first render, so the first paint shows the empty state;
        /// StateHasChanged then redraws with the loaded list.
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
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                await RefreshGlobalConfig();
            }, "加载中，请稍候...", null, null, 200);
        }

        private async Task RefreshGlobalConfig()
        {
            // Edits go to a clone rather than the cached object, so they stay local to this page
            // until Save writes them.
            localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
            // A non-null list lets AddScanEquipment and RemoveDevice call Any, Add and RemoveAll
            // without further checks.
            if (localConfig.ScanDevices == null)
            {
                localConfig.ScanDevices = new List<ScanDeviceVModel>();
            }
            await Task.CompletedTask;
        }

        public async Task OnBindDish()
        {
            await AlertDialog.ShowInfoMessage("暂未启用！");
        }

        private async Task AddScanEquipment()
        {
            var option = new DialogCompOption()
            {
                Title = "注册扫码设备"
            };
            // A null result means the dialog closed without a registration, so nothing is added or
            // saved.
            var result = await AlertDialog.ShowDialog<RegisterScanDeviceDialog, RegisterScanDeviceDialogResult>(option);

            if (result != null)
            {
                // Devices are identified only by the VID and PID pair. Registering a pair that is
                // already listed adds nothing and keeps the first entry's name, yet Save still
                // runs below.
                if (!localConfig.ScanDevices.Any(t => t.VID == result.VID && t.PID == result.PID))
                {
                    localConfig.ScanDevices.Add(new ScanDeviceVModel
                    {
                        PID = result.PID,
                        Name = result.Name,
                        VID = result.VID
                    });
                }
                await Save();
            }
            await Task.CompletedTask;
        }

        private async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var service = new PosConfigService();
                // Only the ScanDevices member name is passed, naming which part of the config this
                // save covers.
                await service.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, new[] { nameof(localConfig.ScanDevices) });
                // Replacing localConfig with a fresh clone makes the page show what the cache
                // holds after saving, not the locally edited list.
                localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());

                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...", null, null, 200);
        }

        private async Task RemoveDevice(ScanDeviceVModel device)
        {
            // Every entry with the clicked device's VID and PID pair is removed, not only that one
            // list item, and the change is saved at once.
            localConfig.ScanDevices.RemoveAll(t => t.VID == device.VID && t.PID == device.PID);
            await Save();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // False both when the list is null and when it is empty; this one value picks the
            // header tips, the body content and the footer.
            var hasDevices = localConfig.ScanDevices?.Any() == true;

            // Sequence numbers are fixed per source position, as Blazor's diffing requires. The
            // conditional parts keep their own numbers (4, 8 to 11), so toggling hasDevices does
            // not shift the others.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "b-setting-panel");
            builder.AddAttribute(2, "data-flag", "LocalScanEquipmentPage");
            builder.AddAttribute(3, CssScope);

            if (hasDevices)
            {
                builder.AddMarkupContent(4,
                    "<section class=\"b-setting-panel__header\" b-5ozt2yf5ok>" +
                    "<div class=\"panel-tips\" b-5ozt2yf5ok>" +
                    "<div class=\"panel-tips__title\" b-5ozt2yf5ok><i class=\"iconfont icon-attention\" b-5ozt2yf5ok></i> " +
                    "<span class=\"tip-text\" b-5ozt2yf5ok>配置说明</span></div> " +
                    "<div class=\"panel-tips__tip\" b-5ozt2yf5ok><span class=\"panel-tips__tip-text\" b-5ozt2yf5ok>请确保扫码设备已连接到收银机设备；</span></div> " +
                    "<div class=\"panel-tips__tip\" b-5ozt2yf5ok><span class=\"panel-tips__tip-text\" b-5ozt2yf5ok>已配对的扫码设备，可实现扫菜品码快速加入购物车、扫票券码验券、扫收款码收款等场景(与手动模糊查询功能不冲突)</span></div>" +
                    "</div></section>");
            }

            builder.OpenElement(5, "section");
            builder.AddAttribute(6, "class", "b-setting-panel__body");
            builder.AddAttribute(7, CssScope);
            if (hasDevices)
            {
                BuildDeviceArea(builder);
            }
            else
            {
                BuildEmptyArea(builder);
            }
            builder.CloseElement();

            if (hasDevices)
            {
                builder.OpenElement(8, "section");
                builder.AddAttribute(9, "class", "b-setting-panel__footer");
                builder.AddAttribute(10, CssScope);
                BuildPairButton(builder, 11, "w-100 m-btn m-btn--primary-gradient m-btn--lg");
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        private void BuildDeviceArea(RenderTreeBuilder builder)
        {
            // OpenRegion starts a new sequence space, so the inner numbers 0 to 20 cannot clash
            // with the caller's numbers.
            builder.OpenRegion(20);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-setting-area");
            builder.AddAttribute(2, CssScope);
            builder.AddMarkupContent(3, "<div class=\"b-setting-area__title\" b-5ozt2yf5ok>扫码设备配置</div> ");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "device-list mt-gap");
            builder.AddAttribute(6, CssScope);
            // Each loop pass reuses sequences 7 to 20; no keys are set, so rows are matched by
            // position when the list changes.
            foreach (var device in localConfig.ScanDevices ?? new List<ScanDeviceVModel>())
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "device-list__item");
                builder.AddAttribute(9, CssScope);

                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "device-list__info");
                builder.AddAttribute(12, CssScope);
                BuildInfoLine(builder, 13, "device-list__name", null, device.Name);
                BuildInfoLine(builder, 14, "device-list__pid", "PID：", device.PID);
                BuildInfoLine(builder, 15, "device-list__vid", "VID：", device.VID);
                builder.CloseElement();

                builder.OpenElement(16, "button");
                builder.AddAttribute(17, "class", "device-list__btn");
                // C# gives each foreach pass its own device variable, so each button's lambda
                // removes the device shown on its row.
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveDevice(device)));
                builder.AddAttribute(19, CssScope);
                builder.AddMarkupContent(20, "移除");
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        private void BuildInfoLine(RenderTreeBuilder builder, int sequence, string cssClass, string label, object value)
        {
            // The label is added as raw markup, while the value goes through AddContent and is
            // rendered as encoded text. A null label, used for the name line, adds no label node.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, CssScope);
            if (label != null)
            {
                builder.AddMarkupContent(3, label);
            }
            builder.AddContent(4, value);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void BuildEmptyArea(RenderTreeBuilder builder)
        {
            // Region 30 keeps the empty state's inner sequences separate from the device area's
            // region 20.
            builder.OpenRegion(30);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "device-empty");
            builder.AddAttribute(2, CssScope);
            builder.AddMarkupContent(3, "<img class=\"device-empty__img\" src=\"/images/common/empty/common_empty.png\" b-5ozt2yf5ok> ");
            builder.AddMarkupContent(4, "<div class=\"device-empty__title\" b-5ozt2yf5ok>未识别到已配对的扫码设备</div> ");
            builder.AddMarkupContent(5, "<div class=\"device-empty__desc\" b-5ozt2yf5ok>点击按钮可进行扫码设备配对</div> ");
            // Uses the same pair button as the footer, with a different CSS class.
            BuildPairButton(builder, 6, "device-empty__btn");
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shared by the footer and the empty state; the caller's sequence opens the region, so
        /// each placement keeps a distinct position and both open the same AddScanEquipment dialog.
        /// </summary>
        private void BuildPairButton(RenderTreeBuilder builder, int sequence, string cssClass)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddScanEquipment));
            builder.AddAttribute(3, CssScope);
            builder.AddMarkupContent(4, "<i class=\"iconfont icon-plus\" b-5ozt2yf5ok></i> ");
            builder.AddMarkupContent(5, "<span b-5ozt2yf5ok>扫码设备配对</span>");
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
