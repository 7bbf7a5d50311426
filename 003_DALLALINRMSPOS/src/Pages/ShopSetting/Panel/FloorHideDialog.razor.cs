/*
 * Lets the user pick which floors this POS device hides, showing one checkbox per floor from
 * DataCache.Instance.Floors, with a checkbox ticked when its floor id is in
 * localConfig.HideFloorIds. Ticking or unticking a box edits that list directly on the supplied
 * localConfig object, and cancelling does not undo those edits. Save persists only the
 * HideFloorIds property for this device through PosConfigService. The close icon and the cancel
 * button both close the dialog with DialogResult.No.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using BootstrapColor = BootstrapBlazor.Components.Color;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Panel
{
    public class FloorHideDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Attribute name added to every element below so that the component's scoped stylesheet
        /// rules, which match on it, apply to this markup.
        /// </summary>
        private const string CssScope = "b-0w3fxmag7r";

        /// <summary>
        /// Both the render loop and the toggle handler read HideFloorIds from this object directly,
        /// so the config passed in must carry a non-null list.
        /// </summary>
        [Parameter]
        public PosLocalConfigVModel localConfig { get; set; } = new PosLocalConfigVModel();

        List<SelectedItem> FloorItemList { get; set; } = new List<SelectedItem>();
        List<BiFloorInfo> floors { get; set; } = new List<BiFloorInfo>();

        protected override async Task OnInitializedAsync()
        {
            // Each floor becomes a name/value pair with the floor id as a string, so floor 5 named
            // "A" gives Text "A", Value "5".
            FloorItemList = new List<SelectedItem>();
            floors = DataCache.Instance.Floors;
            foreach (var it in floors)
            {
                FloorItemList.Add(new SelectedItem()
                {
                    Text = it.FloorName,
                    Value = it.FloorId.ToString()
                });
            }
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Keeps HideFloorIds free of duplicates by adding only when absent and removing only when
        /// present. Example: [3], tick 5 gives [3,5]; tick 5 again leaves [3,5]; untick 3 gives
        /// [5].
        /// </summary>
        private void OnFloorCheckedChanged(bool isChecked, long floorId)
        {
            if (isChecked)
            {
                if (!localConfig.HideFloorIds.Contains(floorId))
                    localConfig.HideFloorIds.Add(floorId);
            }
            else
            {
                if (localConfig.HideFloorIds.Contains(floorId))
                    localConfig.HideFloorIds.Remove(floorId);
            }
        }

        private async Task OnCancel()
        {
            await Close(DialogResult.No);
        }

        /// <summary>
        /// Stays open after saving. The nameof expression passes the string "HideFloorIds", so the
        /// service is given just that one property of localConfig to write under this device's
        /// serial number. The success message comes after the awaited save, so an exception from
        /// the save skips it.
        /// </summary>
        private async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var deviceSn = WindowsHelper.GetDeviceSn();
                var posLocalConfigService = new PosConfigService();
                await posLocalConfigService.SavePosConfigAsync(deviceSn, localConfig, nameof(localConfig.HideFloorIds));
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...");

        }

        /// <summary>
        /// Builds a header with a title and close icon, a body with one checkbox per floor, and a
        /// footer with cancel and save buttons.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal dining-table-area-modal");
            builder.AddAttribute(2, "data-flag", "FloorHideDialog");
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-0w3fxmag7r>选择要隐藏的桌台区域</div>\r\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-0w3fxmag7r></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(13, "\r\n    ");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body dining-table-area-modal__body");
            builder.AddAttribute(16, CssScope);
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "dining-table-area-form");
            builder.AddAttribute(19, CssScope);
            // The sequence numbers 20–27 repeat on every pass, which the renderer accepts for loop
            // bodies. Each iteration has its own item, so each ValueChanged lambda captures the id
            // of its own floor.
            foreach (var item in floors)
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "dining-table-area-form__item");
                builder.AddAttribute(22, CssScope);
                builder.OpenComponent<Checkbox<bool>>(23);
                builder.AddComponentParameter(24, "ShowAfterLabel", true);
                builder.AddComponentParameter(25, "DisplayText", item.FloorName);
                // Recomputed on every render, so a checkbox always reflects the current contents
                // of HideFloorIds.
                builder.AddComponentParameter(26, "Value", localConfig.HideFloorIds.Contains(item.FloorId));
                builder.AddComponentParameter(27, "ValueChanged",
                    EventCallback.Factory.Create<bool>(this, value => OnFloorCheckedChanged(value, item.FloorId)));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(28, "\r\n    ");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "m-modal__footer");
            builder.AddAttribute(31, CssScope);
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(34, CssScope);
            builder.OpenElement(35, "button");
            builder.AddAttribute(36, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
            builder.AddAttribute(38, CssScope);
            builder.AddMarkupContent(39, "取消");
            builder.CloseElement();
            builder.AddMarkupContent(40, "\r\n            ");
            builder.OpenElement(41, "button");
            builder.AddAttribute(42, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(44, CssScope);
            builder.AddMarkupContent(45, "保存");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
