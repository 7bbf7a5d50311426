/*
 * Lists the temporary cooking methods from the cached offline POS config and lets the user delete
 * one of them. Clicking a grid item stores its Id in selectedId, which drives the highlight and
 * enables the delete button. Submit removes every entry with that Id from the config returned by
 * OfflineConfigClone. It saves the config through PosConfigService, passing the TempCookingList
 * property name, inside a loading wrapper. It then resets the selection. Rendering reads
 * OfflineConfig and shows an empty-state message when there are no entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Business.Services;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    /// <summary>
    /// 管理临时做法弹窗
    /// </summary>
    public class ManageTempCookingDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
    {
        #region 字段

        /// <summary>
        /// Scope attribute added to every element, including those built from markup strings, so
        /// the component's scoped styles apply to them.
        /// </summary>
        private const string CssScope = "b-4mwwlh8fzo";

        /// <summary>
        /// 选中的临时做法ID
        /// </summary>
        private long selectedId = 0;

        #endregion

        #region 方法

        /// <summary>
        /// 删除选中的临时做法
        /// </summary>
        public override async Task Submit()
        {
            // Zero means nothing is selected, and a non-positive Id never triggers a delete.
            if (selectedId <= 0)
                return;

            // The removal and save run inside the base loading wrapper, with the given message and
            // a showLoadingTimer of 200.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var config = DataCache.Instance.OfflineConfigClone;

                // RemoveAll drops every entry with the selected Id, so entries that share an Id
                // are removed together.
                config.TempCookingList.RemoveAll(t => t.Id == selectedId);

                // The property name passed in marks TempCookingList as the part of the config
                // being saved.
                await new PosConfigService().SavePosConfigAsync(config, nameof(PosGlobalConfigVModel.TempCookingList));

                // Resetting to 0 clears the highlight and disables the delete button again.
                selectedId = 0;

            }, loadingMsg: "加载中，请稍候...", showLoadingTimer: 200);
        }
        #endregion

        #region 渲染

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal temp-cooking-modal");
            builder.AddAttribute(2, "data-flag", "ManageTempCookingDialog");
            builder.AddAttribute(3, CssScope);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>临时做法管理</div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
            builder.CloseElement();
            builder.CloseElement();

            // 内容
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body temp-cooking-modal__body");
            builder.AddAttribute(16, CssScope);

            // A null list is treated as empty, which renders the empty-state block instead of the
            // grid.
            var tempCookings = DataCache.Instance.OfflineConfig.TempCookingList ?? new List<TempCookingVModel>();
            if (tempCookings.Count > 0)
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "temp-cooking-opertaion");
                builder.AddAttribute(19, CssScope);
                builder.AddMarkupContent(20, $"<div class=\"temp-cooking-opertaion__title\" {CssScope}>选择需要删除的做法</div>");
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "temp-cooking-opertaion__content");
                builder.AddAttribute(23, CssScope);
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "temp-cooking-grid");
                builder.AddAttribute(26, CssScope);

                foreach (var cooking in tempCookings)
                {
                    // Clicking an item sets selectedId. The event callback re-renders the dialog,
                    // so the highlight and the button state update.
                    var isSelected = selectedId == cooking.Id;
                    builder.OpenElement(27, "div");
                    builder.AddAttribute(28, "class", "temp-cooking-grid__item " + (isSelected ? "selected" : ""));
                    builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { selectedId = cooking.Id; }));
                    builder.AddAttribute(30, CssScope);

                    builder.OpenElement(31, "div");
                    builder.AddAttribute(32, "class", "temp-cooking-grid__item-name");
                    builder.AddAttribute(33, CssScope);
                    builder.AddContent(34, cooking.Name);
                    builder.CloseElement();

                    builder.OpenElement(36, "div");
                    builder.AddAttribute(37, "class", "temp-cooking-grid__item-price");
                    builder.AddAttribute(38, CssScope);
                    // The price is shown only when IsAddPrice is true and Price has a value,
                    // formatted with the "g0" numeric format.
                    if (cooking.IsAddPrice && cooking.Price.HasValue)
                    {
                        builder.OpenElement(39, "span");
                        builder.AddAttribute(40, CssScope);
                        builder.AddContent(41, "+￥");
                        builder.AddContent(42, cooking.Price.Value.ToString("g0"));
                        builder.CloseElement();
                    }
                    builder.CloseElement();

                    // The print plan line appears only for a positive TicketOutId. Its name is
                    // looked up in the cached ticket outputs, with "--" when no match is found.
                    if (cooking.TicketOutId > 0)
                    {
                        builder.OpenElement(43, "div");
                        builder.AddAttribute(44, "class", "temp-cooking-grid__item-ticket");
                        builder.AddAttribute(45, CssScope);
                        builder.AddContent(46, "打印方案:");
                        builder.AddContent(47, DataCache.Instance.TicketOuts
                            .FirstOrDefault(t => t.TicketOutId == cooking.TicketOutId)?.TicketOutName ?? "--");
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(48, $"<div class=\"m-empty\" {CssScope}><div class=\"m-empty__text\" {CssScope}>暂无临时做法</div></div>");
            }
            builder.CloseElement();

            // 底部按钮
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "m-modal__footer");
            builder.AddAttribute(52, CssScope);
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(55, CssScope);
            builder.OpenElement(56, "button");
            builder.AddAttribute(57, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(59, CssScope);
            builder.AddContent(60, "关闭");
            builder.CloseElement();
            // Delete button. Its OnClick calls Submit, which does nothing while selectedId is 0 or
            // less.
            builder.OpenComponent<BootstrapBlazor.Components.Button>(62);
            builder.AddComponentParameter(63, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            // The button is disabled until an item is clicked, because selectedId starts at 0 and
            // is reset to 0 after each delete.
            builder.AddComponentParameter(65, "IsDisabled", selectedId == 0);
            builder.AddComponentParameter(66, "ChildContent", (RenderFragment)(content => content.AddContent(67, "删除")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        #endregion
    }
}
