/*
 * A Blazor dialog that shows a list of ChoiceListViewModel rows as checkboxes, optionally under a
 * select-all header with a count of checked rows. It closes with the checked rows on save, or
 * calls Close with null on cancel or the close icon. ListViewModels stores the list it is given
 * and changes no copy, so each toggle flips IsChecked on the same objects the caller passed in.
 * isCheckedAll is kept in step with the rows: it is computed from them on init, recomputed after
 * each row toggle, and pushed onto every row by CheckAll. The markup is built by hand in
 * BuildRenderTree with fixed sequence numbers.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.CommonDialog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.CommonDialog
{
    /// <summary>
    /// Result type is the list of checked rows handed to Close.
    /// </summary>
    public class ChoiceListDialog : BaseDialog<List<ChoiceListViewModel>>
    {
        private string title = "";
        [Parameter]
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        private List<ChoiceListViewModel> viewModels = new List<ChoiceListViewModel>();
        [Parameter]
        public List<ChoiceListViewModel> ListViewModels
        {
            get { return viewModels; }
            set { viewModels = value; }
        }

        /// <summary>
        /// Decides whether the header with the select-all box and the checked count is rendered.
        /// </summary>
        private bool isShowAllChecked = false;
        [Parameter]
        public bool IsShowAllChecked
        {
            get { return isShowAllChecked; }
            set { isShowAllChecked = value; }
        }
        /// <summary>
        /// 是否全选
        /// </summary>
        private bool isCheckedAll = false;

        protected override Task OnInitializedAsync()
        {
            // True when no row is unchecked, so an empty list starts as all checked; with rows
            // [checked, unchecked] Exists finds the second one and the flag is false.
            isCheckedAll = !viewModels.Exists(x => !x.IsChecked);
            return base.OnInitializedAsync();
        }
        /// <summary>
        /// 保存按钮点击事件
        /// </summary>
        private async void SaveClick()
        {
            // Keeps list order; with nothing checked Close gets an empty list, not null, which
            // keeps saving apart from cancelling.
            var checkedViewModels = viewModels.Where(x => x.IsChecked).ToList();
            await Close(checkedViewModels);
        }
        /// <summary>
        /// 当选中状态发生变化时
        /// </summary>
        /// <param name="choiceListView"></param>
        private void CheckChanged(ChoiceListViewModel choiceListView)
        {
            // Toggles the model instead of reading the checkbox's new value, because the
            // ValueChanged callback is built from a parameterless lambda and the bool is never
            // passed in.
            choiceListView.IsChecked = !choiceListView.IsChecked;
            // Example: with three rows and two checked, checking the third makes isCheckedAll
            // true, and the header box shows it on the next render.
            isCheckedAll = !viewModels.Exists(x => !x.IsChecked);
        }

        /// <summary>
        /// 全选点击事件
        /// </summary>
        private void CheckAll()
        {
            // Flips the flag and copies it to every row, so the header works as a toggle: from all
            // checked a click clears every row, and from any mix a click checks them all.
            isCheckedAll = !isCheckedAll;
            foreach (var item in viewModels)
            {
                item.IsChecked = isCheckedAll;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal choice-list-modal");
            builder.AddAttribute(2, "data-flag", "ChoiceListDialog");

            // 标题栏
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-modal__header");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-modal__title");
            builder.AddContent(7, Title);
            builder.CloseElement();
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(null)));
            builder.AddMarkupContent(11, "<i class=\"iconfont icon-modal-close\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            // 内容
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "m-modal__body choice-list-modal__body");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "choice-contaienr");
            if (isShowAllChecked)
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "choice-contaienr__header");
                builder.OpenComponent<Checkbox<bool>>(18);
                builder.AddComponentParameter(19, "class", "choice-contaienr__bs-checkbox");
                // CheckAll also ignores the bool the checkbox reports and relies on its own flag.
                builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<bool>(this, CheckAll));
                builder.AddComponentParameter(21, "Value", isCheckedAll);
                builder.AddComponentParameter(22, "ShowAfterLabel", true);
                builder.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
                    content.AddMarkupContent(24, "<div class=\"choice-checkbox\"><div class=\"choice-checkbox__title\">全选</div></div>")));
                builder.CloseComponent();
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "choice-contaienr__total");
                builder.AddMarkupContent(27, "已选");
                // Recounted on each render from IsChecked; with 2 of 5 rows checked it shows 2
                // between the two labels.
                builder.AddContent(28, viewModels.Count(x => x.IsChecked));
                builder.AddMarkupContent(29, "项");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "choice-contaienr__body");
            foreach (var item in viewModels)
            {
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "choice-contaienr__item");
                builder.OpenComponent<Checkbox<bool>>(34);
                builder.AddComponentParameter(35, "class", "choice-contaienr__bs-checkbox");
                // Each iteration captures its own item, so a row's checkbox toggles only its own
                // model.
                builder.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<bool>(this, () => CheckChanged(item)));
                builder.AddComponentParameter(37, "ShowAfterLabel", true);
                builder.AddComponentParameter(38, "Value", item.IsChecked);
                builder.AddAttribute(39, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(40, "div");
                    content.AddAttribute(41, "class", "choice-checkbox");
                    content.OpenElement(42, "div");
                    content.AddAttribute(43, "class", "choice-checkbox__title");
                    content.AddContent(44, item.Name);
                    content.CloseElement();
                    // A null Descriptions makes the comparison false and skips the block; blank
                    // entries are skipped one by one, so a list holding only blanks still renders
                    // an empty description div.
                    if (item.Descriptions?.Count > 0)
                    {
                        content.OpenElement(45, "div");
                        content.AddAttribute(46, "class", "choice-checkbox__desc");
                        foreach (var description in item.Descriptions)
                        {
                            if (string.IsNullOrWhiteSpace(description))
                            {
                                continue;
                            }
                            content.OpenElement(47, "span");
                            content.AddContent(48, description);
                            content.CloseElement();
                        }
                        content.CloseElement();
                    }
                    content.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 底部按钮
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "m-modal__footer");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "m-modal__btns m-modal__btns--avg");
            builder.OpenElement(53, "button");
            builder.AddAttribute(54, "class", "m-modal__btn m-modal__btn--default");
            // Cancel matches the header close icon and calls Close with null, leaving any toggles
            // already made on the row objects in place.
            builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(null)));
            builder.AddContent(56, "取消");
            builder.CloseElement();
            builder.OpenElement(57, "button");
            builder.AddAttribute(58, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveClick));
            builder.AddContent(60, "保存");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }

    /// <summary>
    /// One selectable row: Name is the checkbox label, Descriptions are optional lines shown under
    /// it, and IsChecked is the state the dialog reads and writes in place.
    /// </summary>
    public class ChoiceListViewModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public bool IsChecked { get; set; }

        public List<string> Descriptions { get; set; }
    }
}
