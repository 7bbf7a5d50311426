/*
 * Shows the preset item remarks as toggle buttons, plus one free-text custom remark, for a single
 * dish. On init it reads the current remarks through the GetItemRemarks callback. It builds a
 * distinct list of preset names from cached reasons of the item-remark type. The first current
 * remark that matches no preset is treated as the custom one. Every toggle or custom save sends
 * the whole list through SetItemRemarks and then reads it back through GetItemRemarks, so the
 * caller's stored list drives what is shown. Opening the custom input waits for the isRender flag,
 * which OnAfterRenderAsync sets, before focusing the input.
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
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    public class ItemRemarkDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
    {
        #region 参数

        /// <summary>
        /// 设置单品备注的事件
        /// </summary>
        [Parameter]
        public Func<List<string>, Task>? SetItemRemarks { get; set; }

        /// <summary>
        /// 获取已设置备注
        /// </summary>
        [Parameter]
        public Func<List<string>>? GetItemRemarks { get; set; }

        #endregion

        #region 属性

        /// <summary>
        /// Scope attribute added to every element, including those built from markup strings, so
        /// the component's scoped styles apply to them.
        /// </summary>
        private const string CssScope = "b-vfxh9qjdhw";

        /// <summary>
        /// Preset remark names. Any entry in hasSetRemarks that is not in this list counts as the
        /// custom remark.
        /// </summary>
        List<string> remarkList = new List<string>();

        /// <summary>
        /// Text bound two-way to the custom input. On init it is seeded from the existing custom
        /// remark.
        /// </summary>
        string customRemark = "";

        /// <summary>
        /// 已经选择的备注
        /// </summary>
        List<string> hasSetRemarks = new List<string>();

        /// <summary>
        /// 已经设置过的自定义备注
        /// </summary>
        string hasSetCustomRemark = "";

        /// <summary>
        /// 自定义备注框是否展示 true输入框
        /// </summary>
        bool customerRemarkVisible = false;

        /// <summary>
        /// Set true after every render. SetCustomRemark clears it, then polls it to learn that the
        /// input it just requested has been rendered.
        /// </summary>
        bool isRender = false;

        DallalinInput inputComp;

        #endregion

        #region 方法

        /// <summary>
        /// 组件初始化以后
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            #region 获取单品备注集合

            // The returned list becomes the working copy that IsSelected checks. SetRemark later
            // replaces it with a fresh read.
            hasSetRemarks = GetItemRemarks.Invoke();

            // Distinct collapses reasons that share a name, so each name appears as one option.
            remarkList = DataCache.Instance.Reasons
                .Where(t => t.ReasonType == (int)EmReasonType.item_remark)
                .Select(t => t.ReasonName).Distinct().ToList();

            if (!hasSetRemarks.IsNullOrEmpty())
            {
                // Picks the first remark that is not a preset. For example, set ["Less salt", "No
                // onions"] with presets ["Less salt"] gives "No onions".
                hasSetCustomRemark = hasSetRemarks
                    .FirstOrDefault(t => !remarkList.Exists(r => t.Equals(r)));

                customRemark = hasSetCustomRemark;
            }
            #endregion
        }

        /// <summary>
        /// 组件渲染完成以后执行
        /// </summary>
        /// <returns></returns>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            isRender = true;
        }

        /// <summary>
        /// 自定义备注保存
        /// </summary>
        /// <returns></returns>
        private Task OnCustomRemarkOk() => Invoke(async () =>
        {
            // A custom text equal to a preset name is rejected, because it would then count as
            // that preset rather than as a custom remark.
            if (remarkList.Contains(customRemark))
            {
                await AlertDialog.ShowErrorMessage("存在相同备注，请修改后重试");
                return;
            }

            // Blank or whitespace text removes the previously stored custom remark instead of
            // adding an empty one.
            if (customRemark.IsNullOrWhiteSpace())
            {
                await SetRemark(hasSetCustomRemark, 1);
            }
            else
            {
                // Drops every non-preset remark before adding the new text, so saving replaces the
                // custom remark rather than adding a second one.
                hasSetRemarks.RemoveAll(t => !remarkList.Exists(r => t.Equals(r)));
                await SetRemark(customRemark, 2);
            }
            // Returns to display mode, where the saved text or the placeholder is shown.
            customerRemarkVisible = false;
        });

        /// <summary>
        /// 备注是否被选中
        /// </summary>
        private bool IsSelected(string remark)
        {
            return hasSetRemarks.Contains(remark);
        }

        /// <summary>
        /// 设置或清除备注
        /// </summary>
        private async Task SetRemark(string remark, int type)
        {
            // Type 1 removes the remark and any other value adds it. Remove deletes only the first
            // matching occurrence. The collection expression passes the callback a new list built
            // from the current entries.
            if (type == 1)
            {
                hasSetRemarks.Remove(remark);
                await SetItemRemarks.Invoke([.. hasSetRemarks]);
            }
            else
            {
                hasSetRemarks.Add(remark);
                await SetItemRemarks.Invoke([.. hasSetRemarks]);
            }
            // Reads the list back, so selection state reflects what the caller actually stored.
            hasSetRemarks = GetItemRemarks.Invoke();

            // When the returned list is null or empty, hasSetCustomRemark keeps its previous
            // value.
            if (!hasSetRemarks.IsNullOrEmpty())
            {
                hasSetCustomRemark = hasSetRemarks
                    .FirstOrDefault(t => !remarkList.Exists(r => t.Equals(r)));
            }
        }

        private async Task SetCustomRemark()
        {
            // Toggles between the input and the display text.
            customerRemarkVisible = !customerRemarkVisible;

            // The flag is cleared before requesting a render, so WaitIf waits for the render this
            // call triggers rather than an earlier one.
            isRender = false;
            StateHasChanged();
            await WaitIf(() => isRender, 3);
            // inputComp is assigned by the reference capture when the input is rendered. Focus
            // opens the input's keyboard state at once.
            if (inputComp != null)
            {
                await inputComp.FocusAsync();
            }
        }
        #endregion

        #region 渲染

        /// <summary>
        /// Builds the dialog by hand: a header with a close button, a grid of preset options,
        /// either the custom input or its display, and a footer with a close button.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal b-order-dish-modal");
            builder.AddAttribute(2, "data-flag", "ItemRemarkDialog");
            builder.AddAttribute(3, CssScope);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>单品备注</div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
            builder.CloseElement();
            builder.CloseElement();

            // 内容
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body");
            builder.AddAttribute(16, CssScope);

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "b-reason-options");
            builder.AddAttribute(19, CssScope);
            foreach (var remark in remarkList)
            {
                // isSelected is captured per option, so a click on a selected option removes it
                // (type 1) and a click on an unselected one adds it (type 2).
                var isSelected = IsSelected(remark);
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "b-reason-options__item " + (isSelected ? "selected" : ""));
                builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetRemark(remark, isSelected ? 1 : 2)));
                builder.AddAttribute(23, CssScope);
                builder.OpenElement(24, "span");
                builder.AddAttribute(25, "class", "b-reason-options__text");
                builder.AddAttribute(26, CssScope);
                builder.AddContent(27, remark);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Edit mode shows a pinyin-keyboard input limited to 50 characters. ValueChanged
            // writes back into customRemark, and the reference is kept for focusing.
            if (customerRemarkVisible)
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "b-reason-input");
                builder.AddAttribute(30, CssScope);
                builder.OpenComponent<DallalinInput>(31);
                builder.AddComponentParameter(32, "Class", "b-reason-input__dallalin-input");
                builder.AddComponentParameter(33, "KeyBoardType", KeyBoardType.拼音);
                builder.AddComponentParameter(34, "ShowKeyBoard", true);
                builder.AddComponentParameter(35, "MaxLength", 50);
                builder.AddComponentParameter(36, "Value", customRemark);
                builder.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, value => customRemark = value));
                builder.AddComponentReferenceCapture(38, value => inputComp = (DallalinInput)value);
                builder.CloseComponent();
                builder.OpenElement(40, "button");
                builder.AddAttribute(41, "class", "b-reason-input__btn");
                builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCustomRemarkOk));
                builder.AddAttribute(43, CssScope);
                builder.AddContent(44, "确定");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Display mode shows the custom text, or the placeholder when the text is blank.
                // Clicking it switches to edit mode.
                var hasCustomRemark = !string.IsNullOrWhiteSpace(customRemark);
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "b-reason-input");
                builder.AddAttribute(47, CssScope);
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", hasCustomRemark ? "b-reason-input__value" : "b-reason-input__placeholder");
                builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetCustomRemark));
                builder.AddAttribute(51, CssScope);
                builder.OpenElement(52, "span");
                builder.AddAttribute(53, CssScope);
                builder.AddContent(54, hasCustomRemark ? customRemark : "自定义备注");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // 底部按钮
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "m-modal__footer");
            builder.AddAttribute(58, CssScope);
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(61, CssScope);
            builder.OpenElement(62, "button");
            builder.AddAttribute(63, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(65, CssScope);
            builder.AddContent(66, "关闭");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        #endregion
    }
}
