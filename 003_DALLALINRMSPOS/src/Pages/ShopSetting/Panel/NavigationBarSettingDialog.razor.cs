/*
 * A Blazor dialog where the user sets, for each navigation-bar quick entry, how it is shown on two
 * order pages (table ordering and quick ordering). After the first render it fills the two item
 * lists in localConfig from NavigationBarTableOrderType if either is null or empty. The
 * hand-written render tree then shows two tabs, a preview image for the selected tab and, per
 * item, a RadioList bound to that item's DisplayType. Radio changes write straight into the
 * DragDropItemVModel objects held by localConfig, so Save only persists that object and closes
 * with Yes, while Cancel closes with No.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Panel
{
    public class NavigationBarSettingDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Scoped-CSS attribute added to every element so the component's scoped styles match. The
        /// literal markup strings below repeat the same attribute inline, so changing it means
        /// changing them too.
        /// </summary>
        private const string CssScope = "b-t4ekkun8s2";

        /// <summary>
        /// Selected tab: 0 is table ordering and 1 is quick ordering. Any other value renders
        /// neither preview nor form. Only RenderTab's click handler changes it.
        /// </summary>
        public int IsTabButton { get; set; } = 0;

        /// <summary>
        /// The dialog edits this object in place. Item DisplayType values and the lists created in
        /// RefreshTableCheckoutPageButtonCustomSort land on the caller's instance, even when the
        /// dialog is cancelled.
        /// </summary>
        [Parameter]
        public PosLocalConfigVModel localConfig { get; set; } = new PosLocalConfigVModel();

        /// <summary>
        /// Options shared by every radio list: "0" not shown, "1" dropdown display, "2" navigation
        /// display. RadioList&lt;int&gt; matches these string values against the item's int
        /// DisplayType.
        /// </summary>
        public List<SelectedItem> DemoValues { get; set; } = new List<SelectedItem>()
        {
            new SelectedItem("0", "不显示"),
            new SelectedItem("1", "下拉展示"),
            new SelectedItem("2", "导航展示")
        };

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Loading runs only once. StateHasChanged is needed because OnAfterRenderAsync does
            // not render again by itself, and the form must show the lists LoadData may have just
            // created.
            if (firstRender)
            {
                await LoadData();
                StateHasChanged();
            }
        }

        private async Task LoadData()
        {
            // Runs the list initialisation inside the base dialog's loading helper, with the
            // message "Loading, please wait...".
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                await RefreshTableCheckoutPageButtonCustomSort();
            }, "加载中，请稍候...", null, null, 200);
        }

        /// <summary>
        /// Builds the default items: one per enum member, ordered by numeric value, with SortIndex
        /// counting from 0. For example, members valued 3, 1, 2 become items with Id 1, 2, 3 and
        /// SortIndex 0, 1, 2.
        /// </summary>
        private async Task RefreshTableCheckoutPageButtonCustomSort()
        {
            var dragDropItems = new List<DragDropItemVModel>();

            var enumType = typeof(NavigationBarTableOrderType);
            var enumValues = Enum.GetValues(enumType).Cast<NavigationBarTableOrderType>().OrderBy(e => (int)e).ToList();
            int sortIndex = 0;

            foreach (var enumValue in enumValues)
            {
                var enumId = (int)enumValue;
                // Name comes from the member's description, not its identifier, and is what the
                // form shows as the row label.
                var enumName = enumValue.GetDescription();

                // Reads DisplayType from the member's ProperyAttribute through reflection. A
                // member without the attribute falls back to 0, the "not shown" option.
                int enumDisplayType = enumType.GetMember(enumValue.ToString())
                    .FirstOrDefault()?
                    .GetCustomAttributes(typeof(ProperyAttribute), false)?
                    .Cast<ProperyAttribute>()?
                    .FirstOrDefault()?
                    .DisplayType ?? 0;

                dragDropItems.Add(new DragDropItemVModel()
                {
                    Id = enumId,
                    Name = enumName,
                    DisplayType = enumDisplayType,
                    SortIndex = sortIndex++
                });
            }

            //未配置时，初始化配置
            if (localConfig.NavigationBarTableOrder == null
                || localConfig.NavigationBarTableOrder.DragDropItems.Count == 0)
            {
                // A list is replaced only when it is null or empty. A stored non-empty list is
                // kept unchanged, so enum members missing from it are not added and old SortIndex
                // values stay.
                localConfig.NavigationBarTableOrder = new TableCardInformationVModel();
                localConfig.NavigationBarTableOrder!.DragDropItems = dragDropItems;
            }

            if (localConfig.NavigationBarQuickOrder == null
                || localConfig.NavigationBarQuickOrder.DragDropItems.Count == 0)
            {
                localConfig.NavigationBarQuickOrder = new TableCardInformationVModel();
                // The quick-order list gets fresh copies rather than the same objects. Otherwise,
                // when both lists are created in one call, changing a radio on one tab would
                // change the other tab's item too.
                localConfig.NavigationBarQuickOrder!.DragDropItems = dragDropItems.Select(x => new DragDropItemVModel()
                {
                    Id = x.Id,
                    Name = x.Name,
                    DisplayType = x.DisplayType,
                    SortIndex = x.SortIndex
                }).ToList();
            }

            // Nothing else here awaits; this only completes the async method.
            await Task.CompletedTask;
        }

        private string GetItemWrapperClass(DragDropItemVModel item)
        {
            return $"drop-list__item";
        }

        private async Task OnCancel()
        {
            // Closes with No without undoing radio changes already written into localConfig's
            // items.
            await Close(DialogResult.No);
        }

        private async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var _posConfigService = new PosConfigService();

                // Saves under this device's serial number, passing the whole localConfig together
                // with the names of just the two navigation-bar properties.
                await _posConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, [
                         nameof(PosLocalConfigVModel.NavigationBarTableOrder),
                        nameof(PosLocalConfigVModel.NavigationBarQuickOrder)
                    ]);

                // Shows "Saved successfully!" and waits for it before closing with Yes.
                await AlertDialog.ShowInfoMessage("保存成功！");
      
                await Close(DialogResult.Yes);
            }, "保存中...", null, null, 200);
        }

        /// <summary>
        /// Sequence numbers are fixed literals because Blazor diffs by sequence. The regions around
        /// RenderTab and RenderDisplayRuleForm give those helpers their own numbering space, so
        /// their numbers restarting at 0 cannot clash with these.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal navbar-modal");
            builder.AddAttribute(2, "data-flag", "NavigationBarSettingDialog");
            builder.AddAttribute(3, CssScope);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-t4ekkun8s2>快速入口展示规则设置</div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // The header close icon uses the same OnCancel handler as the footer Cancel button.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-t4ekkun8s2></i>");
            builder.CloseElement();
            builder.CloseElement();

            // 内容
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-modal__body navbar-modal__body");
            builder.AddAttribute(15, CssScope);
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "b-setting-modes-layout");
            builder.AddAttribute(18, CssScope);

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "b-setting-modes-layout__preview");
            builder.AddAttribute(21, CssScope);
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "b-setting-modes-layout__preview__header");
            builder.AddAttribute(24, CssScope);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "b-setting-mode-tabs");
            builder.AddAttribute(27, CssScope);
            builder.OpenRegion(28);
            // Each tab gets its own region, so both RenderTab calls can reuse sequences 0 to 4.
            RenderTab(builder, 0, "桌台点餐快速入口");
            builder.CloseRegion();
            builder.OpenRegion(29);
            RenderTab(builder, 1, "快速点餐快速入口");
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "b-setting-modes-layout__preview__body");
            builder.AddAttribute(32, CssScope);
            // The preview image follows the selected tab: the table-ordering page for 0, the
            // quick-ordering page for 1.
            if (IsTabButton == 0)
            {
                builder.AddMarkupContent(33, "<div class=\"b-setting-mode-preview\" b-t4ekkun8s2><div class=\"b-setting-mode-preview__title\" b-t4ekkun8s2><label b-t4ekkun8s2>配置预览：</label>\r\n                                <span b-t4ekkun8s2>桌台点餐页</span></div>\r\n                            <div class=\"b-setting-mode-preview__content\" b-t4ekkun8s2><img class=\"b-setting-mode-preview__image\" src=\"/images/setting/navbar_quick_entrance_dining_table.png\" b-t4ekkun8s2></div></div>");
            }
            else if (IsTabButton == 1)
            {
                builder.AddMarkupContent(34, "<div class=\"b-setting-mode-preview\" b-t4ekkun8s2><div class=\"b-setting-mode-preview__title\" b-t4ekkun8s2><label b-t4ekkun8s2>配置预览：</label>\r\n                                <span b-t4ekkun8s2>快速点餐页</span></div>\r\n                            <div class=\"b-setting-mode-preview__content\" b-t4ekkun8s2><img class=\"b-setting-mode-preview__image\" src=\"/images/setting/navbar_quick_entrance_order_dish.png\" b-t4ekkun8s2></div></div>");
            }
            builder.CloseElement();
            builder.CloseElement();

            if (IsTabButton == 0)
            {
                builder.OpenRegion(35);
                // The table-ordering form renders its items directly in the form. The
                // quick-ordering form below passes true to wrap them in an extra list element.
                RenderDisplayRuleForm(builder, "桌台点餐-展示规则设置", localConfig.NavigationBarTableOrder.DragDropItems, false);
                builder.CloseRegion();
            }
            else if (IsTabButton == 1)
            {
                builder.OpenRegion(36);
                RenderDisplayRuleForm(builder, "快速点餐-展示规则设置", localConfig.NavigationBarQuickOrder.DragDropItems, true);
                builder.CloseRegion();
            }
            builder.CloseElement();
            builder.CloseElement();

            // 底部按钮
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "m-modal__footer");
            builder.AddAttribute(39, CssScope);
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "m-modal__btns m-modal__btns--end");
            builder.AddAttribute(42, CssScope);
            builder.OpenElement(43, "button");
            builder.AddAttribute(44, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
            builder.AddAttribute(46, CssScope);
            builder.AddContent(47, "取消");
            builder.CloseElement();
            builder.OpenElement(48, "button");
            builder.AddAttribute(49, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(51, CssScope);
            builder.AddContent(52, "保存");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderTab(RenderTreeBuilder builder, int tabIndex, string title)
        {
            builder.OpenElement(0, "div");
            // Only the tab whose index equals IsTabButton gets the "selected" class.
            builder.AddAttribute(1, "class", "b-setting-mode-tabs__item " + (IsTabButton == tabIndex ? "selected" : ""));
            // The lambda captures this call's tabIndex. Because the callback is bound to this
            // component, the click re-renders it, and the preview and form switch with the tab.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { IsTabButton = tabIndex; }));
            builder.AddAttribute(3, CssScope);
            builder.AddContent(4, title);
            builder.CloseElement();
        }

        private void RenderDisplayRuleForm(RenderTreeBuilder builder, string title, List<DragDropItemVModel> items, bool wrapInList)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-setting-modes-layout__form layout-form");
            builder.AddAttribute(2, CssScope);
            // The header shows the given title plus a fixed note saying two exposed entries can be
            // configured. Nothing in this file checks that count.
            builder.AddMarkupContent(3, "<div class=\"b-setting-modes-layout__form__header layout-form__header\" b-t4ekkun8s2><div class=\"b-setting-modes-layout__form__title layout-form__title\" b-t4ekkun8s2>"
                + title
                + "</div>\r\n                        <div class=\"b-setting-modes-layout__form__desc layout-form__desc\" b-t4ekkun8s2>(可配置2个外露入口)</div></div>");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "b-setting-modes-layout__form__body");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "b-setting-mode-form mode-form");
            builder.AddAttribute(9, CssScope);
            // The optional wrapper opened here must be closed by the matching check after the
            // loop, or the element nesting breaks.
            if (wrapInList)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "b-setting-mode-form__list");
                builder.AddAttribute(12, CssScope);
            }

            // Every iteration reuses sequences 13 to 29 and no key is set, so Blazor matches rows
            // to items by position.
            foreach (var item in items)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "b-setting-mode-form__item");
                builder.AddAttribute(15, CssScope);
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "b-setting-mode-form__label");
                builder.AddAttribute(18, CssScope);
                builder.AddContent(19, item.Name);
                builder.CloseElement();
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "b-setting-mode-form__control");
                builder.AddAttribute(22, CssScope);
                builder.OpenComponent<RadioList<int>>(23);
                builder.AddAttribute(24, "class", "mode-form__bs-radio-list");
                builder.AddAttribute(25, "IsButton", true);
                builder.AddAttribute(26, "Items", DemoValues);
                // Value, ValueChanged and ValueExpression form a manual two-way binding.
                // ValueChanged writes the picked int straight into this item, and the lambda
                // captures the current foreach item.
                builder.AddAttribute(27, "Value", item.DisplayType);
                builder.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { item.DisplayType = value; }));
                // ValueExpression tells the RadioList which field it edits. It points at the same
                // item's DisplayType that Value reads.
                builder.AddAttribute(29, "ValueExpression", (Expression<Func<int>>)(() => item.DisplayType));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            if (wrapInList)
            {
                // Closes the list wrapper opened when wrapInList is true.
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
