/*
 * Lets the operator choose which card reader models this device uses and saves that choice as the
 * ReadCardMachineList of the device's local config. After the first render, the config is read by
 * device serial. Each fixed reader model is drawn as a card, marked selected when the list holds
 * an entry with that ReaderType. Clicking a card adds or removes the matching entry in memory
 * only, so several readers can be selected at once. The footer's Save button passes the list to
 * the config service with ReadCardMachineList as the only property named.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.Models.ViewModels.Configs;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Models.Enums;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public class LocalReadCard : BaseComponent
    {
        /// <summary>
        /// Marker attribute added to the elements built here and repeated in the markup literals,
        /// so that style rules scoped to this component match them.
        /// </summary>
        private const string ScopeAttribute = "b-9lzm6hubih";

        /// <summary>
        /// Config for this device. It starts empty and is replaced in LoadData after the first
        /// render.
        /// </summary>
        public PosLocalConfigVModel localConfig = new PosLocalConfigVModel();

        /// <summary>
        /// Each item's Value becomes the ReaderType of a saved entry and is what selection and
        /// removal match on. Its Text becomes the entry's ReaderName.
        /// </summary>
        private List<SelectedItem> ReadCardTypeItems = new List<SelectedItem>{
            new SelectedItem(){Text = "明华 RF-EYE-U010",Value = "RF-EYE-U010"},
            new SelectedItem(){Text = "明泰 URF-R330",Value = "URF-R330"},
            new SelectedItem(){Text = "明华 MRF-35",Value = "MRF-35"},
            new SelectedItem(){Text = "明泰 URD-R310",Value = "URD-R310"}
        };

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Loading waits for the first render, and StateHasChanged is needed afterwards because
        /// work done in OnAfterRenderAsync does not render again by itself.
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
                await RefreshGlobalConfig();
            });
        }

        private async Task RefreshGlobalConfig()
        {
            localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
            await Task.CompletedTask;
        }

        private async Task SetReadCardMachineList(SelectedItem item)
        {
            // Matching uses ReaderType alone, so a saved entry with a different ReaderName still
            // counts as this model. Only the first matching entry is removed.
            ReadCardMachine model = localConfig.ReadCardMachineList.Where(x => x.ReaderType == item.Value).FirstOrDefault();
            if (model != null)
            {
                localConfig.ReadCardMachineList.Remove(model);
            }
            else
            {
                // Entries added here always get ReadCardType.USB, whatever the model.
                localConfig.ReadCardMachineList.Add(new ReadCardMachine { ReaderName = item.Text, ReaderType = item.Value, ReadCardType = ReadCardType.USB });
            }
            // Re-renders so that the selected count and the card marks reflect the change
            // immediately.
            StateHasChanged();
            await Task.CompletedTask;
        }

        private async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                PosConfigService svc = new PosConfigService();
                // Only ReadCardMachineList is named in the property list sent with the device
                // serial and the whole config.
                await svc.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, new string[] { "ReadCardMachineList" });
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "b-setting-panel");
            builder.AddAttribute(2, "data-flag", "LocalReadCard");
            builder.AddAttribute(3, ScopeAttribute);

            builder.OpenElement(4, "section");
            builder.AddAttribute(5, "class", "b-setting-panel__body");
            builder.AddAttribute(6, ScopeAttribute);

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "b-setting-area");
            builder.AddAttribute(9, ScopeAttribute);
            builder.AddMarkupContent(10, "<div class=\"b-setting-area__title\" b-9lzm6hubih><span b-9lzm6hubih>读卡器设备</span></div>\r\n            ");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "b-setting-area__desc");
            builder.AddAttribute(13, ScopeAttribute);
            builder.AddMarkupContent(14, "<span b-9lzm6hubih>请选择需要使用的读卡器设备：</span>\r\n                ");
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", "tip-text");
            builder.AddAttribute(17, ScopeAttribute);
            builder.AddMarkupContent(18, "已选");
            // Number of selected readers, shown as 0 when the list is null.
            builder.AddContent(19, localConfig.ReadCardMachineList?.Count ?? 0);
            builder.AddMarkupContent(20, "项");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(21, "\r\n\r\n            ");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "device-options mt-gap");
            builder.AddAttribute(24, ScopeAttribute);
            foreach (var item in ReadCardTypeItems)
            {
                // A card counts as selected when any entry's ReaderType equals its Value, matching
                // the rule SetReadCardMachineList uses.
                bool isSelected = localConfig.ReadCardMachineList.Select(x => x.ReaderType).Contains(item.Value);
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "device-options__item " + (isSelected ? "selected" : ""));
                // The foreach variable is fresh on each pass, so each card's click lambda toggles
                // its own model.
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetReadCardMachineList(item)));
                builder.AddAttribute(28, ScopeAttribute);

                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "device-options__title");
                builder.AddAttribute(31, ScopeAttribute);
                builder.AddContent(32, item.Text);
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            // Closes the settings area and then the panel body, which makes the footer below a
            // sibling of the body inside the outer section.
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(33, "\r\n    ");
            builder.OpenElement(34, "section");
            builder.AddAttribute(35, "class", "b-setting-panel__footer");
            builder.AddAttribute(36, ScopeAttribute);
            builder.OpenElement(37, "button");
            builder.AddAttribute(38, "class", "w-100 m-btn m-btn--primary-gradient m-btn--lg");
            builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(40, ScopeAttribute);
            builder.AddMarkupContent(41, "保存");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
