/*
 * Shows a modal dialog for picking tables grouped by category, and returns the picked tables per
 * category. On initialization a combined first category is inserted and selected. It holds the
 * tables of every category, and because ChoiceData is a class it shares the same objects, so a
 * toggle anywhere shows in both the table's own category and the combined one. Click handlers flip
 * IsChecked on those shared objects and recompute the two select-all flags, and BuildRenderTree
 * redraws everything from the fields. Save trims each category's list to its checked tables and
 * closes with the real categories, while the close icon and cancel close with null.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.CommonDialog
{
    /// <summary>
    /// 选桌窗口
    /// </summary>
    public class ChoiceTableDialog : BaseDialog<List<ChoiceTableViewModel>>
    {
        /// <summary>
        /// 样式隔离标识
        /// </summary>
        private const string CssScope = "b-cz3t46zcr3";

        /// <summary>
        /// 标题
        /// </summary>
        [Parameter] public string Title { get => _title; set => _title = value; }

        /// <summary>
        /// 餐桌类型列表的数据对象
        /// </summary>
        [Parameter]
        public List<ChoiceTableViewModel> ViewModels
        {
            get => _viewModels;
            set => _viewModels = value;
        }
        /// <summary>
        /// Category whose tables are listed on the right. OnTypeClick changes it, and
        /// OnSearchTextChanged filters from its full ChoiceDatas, so it stays the unfiltered source
        /// while _choiceDatas may be a filtered copy.
        /// </summary>
        private ChoiceTableViewModel checkedViewModel { get; set; } = new ChoiceTableViewModel();
        /// <summary>
        /// 展示的餐桌类型列表
        /// </summary>
        private List<ChoiceTableViewModel> _viewModels = [];
        /// <summary>
        /// 展示的餐桌列表
        /// </summary>
        private List<ChoiceTableViewModel.ChoiceData> _choiceDatas = [];
        /// <summary>
        /// 展示的标题
        /// </summary>
        private string _title = "";
        /// <summary>
        /// 是否展示搜索
        /// </summary>
        private bool isShowSerach = false;
        /// <summary>
        /// 是否展示搜索
        /// </summary>
        [Parameter]
        public bool IsShowSerach
        {
            get => isShowSerach;
            set => isShowSerach = value;
        }
        /// <summary>
        /// 搜索
        /// </summary>
        private string searchText = "";
        /// <summary>
        /// 是否选中全部
        /// </summary>
        private bool isCheckedAll = false;
        /// <summary>
        /// 是否选中当前餐桌类型里全部
        /// </summary>
        private bool isCheckedTypeAll = false;

        protected override Task OnInitializedAsync()
        {
            // With no categories nothing is inserted and both flags keep their false defaults, so
            // the dialog shows only the two unchecked select-all boxes and an empty table area.
            if (_viewModels?.Count > 0)
            {
                // The combined entry gets Id 0 so SaveClick can drop it by keeping only Id > 0.
                // Its list holds the same ChoiceData objects as the real categories, so its
                // TotalCount is their sum: categories with 3 and 4 tables give it 7.
                _viewModels.Insert(0, new ChoiceTableViewModel()
                {
                    ChoiceDatas = _viewModels.SelectMany(x => x.ChoiceDatas).ToList(),
                    IsChecked = true,
                    Name = "全部",
                    Id = 0,
                });
                this.checkedViewModel = _viewModels[0];
                this.checkedViewModel.IsChecked = true;
                _choiceDatas = checkedViewModel.ChoiceDatas ?? [];
                // True only when no table in any category is unchecked, and lists with no tables
                // count as fully checked. Example: table A checked and table B unchecked make
                // Exists find B, so the flag is false.
                isCheckedAll = !_viewModels.Exists(x => x.ChoiceDatas.Exists(c => !c.IsChecked));
                isCheckedTypeAll = !_choiceDatas.Exists(x => !x.IsChecked);
            }
            return base.OnInitializedAsync();
        }

        /// <summary>
        /// 餐桌类别的点击事件
        /// </summary>
        /// <param name="viewModel"></param>
        private void OnTypeClick(ChoiceTableViewModel viewModel)
        {
            // Only one category is highlighted at a time, because every flag is cleared before the
            // clicked one is set.
            foreach (ChoiceTableViewModel item in _viewModels)
            {
                item.IsChecked = false;
            }
            this.checkedViewModel = viewModel;
            // The shown list becomes the category's own list, not a copy and not filtered by
            // searchText, so a category switch shows all its tables until the search text changes
            // again.
            this._choiceDatas = checkedViewModel.ChoiceDatas;
            viewModel.IsChecked = true;
            // Both flags are recomputed because the new category may be fully checked while the
            // previous one was not.
            isCheckedAll = !_viewModels.Exists(x => x.ChoiceDatas.Exists(c => !c.IsChecked));
            isCheckedTypeAll = !_choiceDatas.Exists(x => !x.IsChecked);
        }
        /// <summary>
        /// 选择餐桌保存
        /// </summary>
        private async void SaveClick()
        {
            // Each category's list is replaced in place by only its checked tables, so the objects
            // handed to Close carry just the picks. The combined entry is trimmed too but then
            // dropped.
            foreach (ChoiceTableViewModel item in _viewModels)
            {
                // A null list becomes empty so that Where has a source to enumerate.
                item.ChoiceDatas ??= [];
                // Distinct uses the default comparer, and ChoiceData here has no Equals override,
                // so it removes only repeated references to the same object within one category.
                item.ChoiceDatas = [.. item.ChoiceDatas.Where(x => x.IsChecked).Distinct()];
            }
            // Any category with Id 0 or less is dropped, which removes the combined entry. Real
            // categories with nothing checked are still returned with an empty list: picks only in
            // category 1 of categories 1 and 2 give two entries, the second empty.
            await this.Close([.. _viewModels.Where(x => x.Id > 0)]);
        }
        /// <summary>
        /// 选择或取消选择判断
        /// </summary>
        /// <param name="choiceData"></param>
        private void OnCheckedClick(ChoiceTableViewModel.ChoiceData choiceData)
        {
            // The object is shared with the combined entry, so one toggle changes the counts shown
            // for both its own category and the combined one.
            choiceData.IsChecked = !choiceData.IsChecked;
            isCheckedAll = !_viewModels.Exists(x => x.ChoiceDatas.Exists(c => !c.IsChecked));
            isCheckedTypeAll = !_choiceDatas.Exists(x => !x.IsChecked);
        }
        /// <summary>
        /// 选择当前餐桌类型里的全部
        /// </summary>
        private void OnCheckTypeAllClick()
        {
            // Checkbox supplies a new value, but this handler ignores it and flips its own flag.
            // It then applies the flag to the shown tables only, so with a search active the
            // category's hidden tables keep their state.
            isCheckedTypeAll = !isCheckedTypeAll;
            foreach (ChoiceTableViewModel.ChoiceData item in _choiceDatas)
            {
                item.IsChecked = isCheckedTypeAll;
            }
            isCheckedAll = !_viewModels.Exists(x => x.ChoiceDatas.Exists(c => !c.IsChecked));
            // Recomputing from the list settles the flipped flag. With an empty shown list it ends
            // true again, since no unchecked table exists.
            isCheckedTypeAll = !_choiceDatas.Exists(x => !x.IsChecked);
        }
        /// <summary>
        /// 选择全部
        /// </summary>
        private void OnCheckAllClick()
        {
            // The whole-set flag is flipped and written to every table of every category. The
            // combined entry repeats the same objects, so each one is simply set twice to the same
            // value.
            isCheckedAll = !isCheckedAll;
            foreach (ChoiceTableViewModel itemType in _viewModels)
            {
                foreach (ChoiceTableViewModel.ChoiceData item in itemType.ChoiceDatas)
                {
                    item.IsChecked = isCheckedAll;
                }
            }
            // The shown tables now all equal the new value, so this matches isCheckedAll unless
            // the shown list is empty, in which case it is true.
            isCheckedTypeAll = !_choiceDatas.Exists(x => !x.IsChecked);
        }
        /// <summary>
        /// 搜索改变
        /// </summary>
        /// <returns></returns>
        private async Task OnSearchTextChanged()
        {
            // Filtering always starts from the full list of checkedViewModel, so shortening the
            // text widens the result again. string.Contains is ordinal and case-sensitive: "A1"
            // matches "A1" and "A10" but not "a1".
            if (!searchText.IsNullOrWhiteSpace())
            {
                _choiceDatas = [.. checkedViewModel.ChoiceDatas.Where(x => x.Name.Contains(searchText))];
                isCheckedTypeAll = !_choiceDatas.Exists(x => !x.IsChecked);
            }
            else
            {
                // A blank search restores a copy of the full list, so later filtering never alters
                // the category's own list.
                _choiceDatas = [.. checkedViewModel.ChoiceDatas];
                isCheckedTypeAll = !_choiceDatas.Exists(x => !x.IsChecked);
            }
            // Completes synchronously; the Task return type lets the input's ValueChanged handler
            // await it.
            await Task.CompletedTask;
        }

        /// <summary>
        /// 界面
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Every element gets the CssScope attribute, valueless and so rendered as present, so
            // that scoped style rules match. Sequence numbers are constant per call site, which
            // lets the renderer match frames across renders.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal choice-table-modal");
            builder.AddAttribute(2, "data-flag", "ChoiceTableDialog");
            builder.AddAttribute(3, CssScope);

            // 头部
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-modal__title");
            builder.AddAttribute(9, CssScope);
            builder.AddContent(10, Title);
            builder.CloseElement();
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "m-modal__close-btn");
            // Closing from the header passes null as the result, the same as the cancel button,
            // unlike SaveClick, which passes a list.
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(null)));
            builder.AddAttribute(15, CssScope);
            // The builder does not add the scope attribute to raw markup, so it is written into
            // the string itself.
            builder.AddMarkupContent(16, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
            builder.CloseElement();
            builder.CloseElement();

            // 内容
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "m-modal__body choice-table-modal__body");
            builder.AddAttribute(20, CssScope);
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "table-container");
            builder.AddAttribute(23, CssScope);

            // 餐桌类型
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "table-container__types");
            builder.AddAttribute(26, CssScope);
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "table-types");
            builder.AddAttribute(29, CssScope);
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "table-types__item");
            builder.AddAttribute(32, CssScope);
            builder.OpenComponent<Checkbox<bool>>(33);
            builder.AddComponentParameter(34, "class", "table-container__bs-checkbox");
            builder.AddComponentParameter(35, "Size", BootstrapBlazor.Components.Size.Small);
            // The callback wraps a parameterless handler, so the box's new value is discarded and
            // the handler flips isCheckedAll itself. The box then shows that value on the next
            // render.
            builder.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnCheckAllClick));
            builder.AddComponentParameter(37, "Value", isCheckedAll);
            builder.AddComponentParameter(38, "ShowAfterLabel", true);
            builder.AddAttribute(39, "ChildContent", (RenderFragment)(content => content.AddContent(40, "选择全部")));
            builder.CloseComponent();
            builder.CloseElement();
            // The list starts with the combined entry, so it renders as a category too. Items
            // carry no key, so they are matched by position when re-rendered.
            foreach (ChoiceTableViewModel item in _viewModels)
            {
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "table-types__item " + (item.IsChecked ? "selected" : ""));
                builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTypeClick(item)));
                builder.AddAttribute(44, CssScope);
                builder.AddContent(45, item.Name);
                builder.AddMarkupContent(46, " ");
                // Counts are computed on each render from the live flags; 2 of 5 tables checked
                // shows (2/5).
                builder.AddContent(47, $"({item.CheckedCount}/{item.TotalCount})");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // 餐桌
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "table-container__tables");
            builder.AddAttribute(51, CssScope);
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "table-container__filter");
            builder.AddAttribute(54, CssScope);
            builder.OpenComponent<Checkbox<bool>>(55);
            builder.AddComponentParameter(56, "class", "table-container__bs-checkbox");
            builder.AddComponentParameter(57, "Size", BootstrapBlazor.Components.Size.Small);
            builder.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnCheckTypeAllClick));
            builder.AddComponentParameter(59, "Value", isCheckedTypeAll);
            builder.AddComponentParameter(60, "ShowAfterLabel", true);
            builder.AddAttribute(61, "ChildContent", (RenderFragment)(content => content.AddContent(62, "全选")));
            builder.CloseComponent();
            // The search box appears only when IsShowSerach was set. Without it, _choiceDatas
            // always holds a category's full list.
            if (isShowSerach)
            {
                builder.OpenComponent<DallalinInput>(63);
                builder.AddComponentParameter(64, "Class", "table-container__dallalin-input");
                builder.AddComponentParameter(65, "PlaceHolder", "输入菜品名称");
                builder.AddComponentParameter(66, "UseInputEvent", true);
                builder.AddComponentParameter(67, "IsAutoFocus", true);
                builder.AddComponentParameter(68, "ShowKeyBoard", true);
                builder.AddComponentParameter(69, "ShowClear", true);
                builder.AddComponentParameter(70, "Value", searchText);
                // searchText is stored before filtering, because OnSearchTextChanged reads the
                // field rather than taking the value.
                builder.AddComponentParameter(71, "ValueChanged", EventCallback.Factory.Create<string>(this, async value =>
                {
                    searchText = value;
                    await OnSearchTextChanged();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "choice-tables");
            builder.AddAttribute(75, CssScope);
            // Each tile's lambda captures its own ChoiceData, so a click toggles that object even
            // after filtering rebuilds the list.
            foreach (ChoiceTableViewModel.ChoiceData choiceData in _choiceDatas)
            {
                builder.OpenElement(76, "div");
                builder.AddAttribute(77, "class", "choice-tables__item " + (choiceData.IsChecked ? "selected" : ""));
                builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCheckedClick(choiceData)));
                builder.AddAttribute(79, CssScope);
                builder.OpenElement(80, "div");
                builder.AddAttribute(81, "class", "choice-tables__name");
                builder.AddAttribute(82, CssScope);
                builder.AddContent(83, choiceData.Name);
                builder.CloseElement();
                // The description line is left out when blank, so tiles without notes show only
                // the name.
                if (!string.IsNullOrWhiteSpace(choiceData.Description))
                {
                    builder.OpenElement(84, "div");
                    builder.AddAttribute(85, "class", "choice-tables__desc");
                    builder.AddAttribute(86, CssScope);
                    builder.AddContent(87, choiceData.Description);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            // These four closes end, in order, the table grid, the tables pane, the table
            // container and the body opened above.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 底部按钮
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "m-modal__footer");
            builder.AddAttribute(91, CssScope);
            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(94, CssScope);
            builder.OpenElement(95, "button");
            builder.AddAttribute(96, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(97, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(null)));
            builder.AddAttribute(98, CssScope);
            builder.AddContent(99, "取消");
            builder.CloseElement();
            builder.OpenElement(101, "button");
            builder.AddAttribute(102, "class", "m-modal__btn m-modal__btn--primary");
            // SaveClick is async void, so this callback completes when SaveClick reaches its first
            // await, not when the dialog has closed.
            builder.AddAttribute(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveClick));
            builder.AddAttribute(104, CssScope);
            builder.AddContent(105, "保存");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }

    /// <summary>
    /// 餐桌弹框的视图模型
    /// </summary>
    public class ChoiceTableViewModel
    {
        /// <summary>
        /// 分类编号
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get; set; }
        /// <summary>
        /// 选中列表数量
        /// </summary>
        public long CheckedCount => ChoiceDatas.Where(x => x.IsChecked).Count();
        /// <summary>
        /// 展示的分类名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 总共列表数量
        /// </summary>
        public long TotalCount => ChoiceDatas.Count;
        /// <summary>
        /// 当前分类下的数据列表
        /// </summary>
        public List<ChoiceData> ChoiceDatas { get; set; } = [];
        /// <summary>
        /// 餐桌弹框的数据对象
        /// </summary>
        public class ChoiceData
        {
            /// <summary>
            /// 桌台编号
            /// </summary>
            public long Id { get; set; }
            /// <summary>
            /// 展示的桌台名称
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// 是否选中
            /// </summary>
            public bool IsChecked { get; set; }
            /// <summary>
            /// 餐桌的备注等信息
            /// </summary>
            public string Description { get; set; }
        }
    }
}
