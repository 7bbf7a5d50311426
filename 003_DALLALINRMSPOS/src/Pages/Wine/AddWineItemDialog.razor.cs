/*
 * Builds a two-panel picker for the wine items to be stored. The right panel loads dish rows from
 * the wine dish API, groups them into type tabs and filters them; the left panel shows and edits
 * WineSaveDishItems, the already chosen rows given as a parameter. Clicking a dish card or a
 * chosen row opens a quantity dialog, and OnDishClick merges the returned item into
 * WineSaveDishItems according to its whole-bottle or opened-bottle state. SearchWineDishList fills
 * the data that SwitchDishTypeType filters, so initialisation starts with it and it reapplies the
 * current tab itself. Confirm closes the dialog with only the rows that have a positive quantity,
 * while the back button calls Close without a list.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Wine;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components.GeneralPager;
using DALLALIN.RMS.POS.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Wine
{
    public partial class AddWineItemDialog : BaseDialog<List<WineSaveDishItemViewModel>>
    {
        /// <summary>
        /// Full result of the latest search, and the source for both the type tabs and the filtered
        /// grid.
        /// </summary>
        private List<WineSaveDishItemViewModel> WineDishItems { get; set; }

        /// <summary>
        /// One tab entry per distinct DishTypeId in WineDishItems, with the id kept as a string in
        /// Value and turned back into a long with Convert.ToInt64 when a tab is rendered or
        /// clicked.
        /// </summary>
        private List<SelectedItem> DishTypeItems { get; set; }

        /// <summary>
        /// Sent with every search request and copied onto each item the quantity dialog returns.
        /// Its description also appears in the left panel header.
        /// </summary>
        [Parameter]
        public WineDishScene UseScenario { get; set; }

        /// <summary>
        /// 不再重新添加的 已选的Items，由外面传入进来
        /// </summary>
        [Parameter]
        public List<WineSaveDishItemViewModel> WineSaveDishItems { get; set; }

        /// <summary>
        /// Rows shown in the grid: WineDishItems itself when no type is selected, otherwise a new
        /// list holding only that type's rows.
        /// </summary>
        private List<WineSaveDishItemViewModel> FilterWineDishItems { get; set; }
        /// <summary>
        /// Zero stands for the "全部" tab, meaning no type filter; it is also the starting value.
        /// </summary>
        private long SelectedDishTypeId { get; set; }

        /// <summary>
        /// Written by the search box's change binder and sent as KeyWord on the next search; it is
        /// null on first load.
        /// </summary>
        private string SearchKeyWord { get; set; }

        /// <summary>
        /// The first search runs with no keyword and type 0, so the grid opens on every dish
        /// returned for this scenario.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await SearchWineDishList();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Requests only page 1 with a page size of 1000, passing the scenario and the current
        /// keyword. When data arrives, the tabs and the filtered grid are rebuilt together from the
        /// same result.
        /// </summary>
        private async Task SearchWineDishList()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                //低于200ms不显示Loading
                var res = await _wineDishMenuApi.GetPagedWineSaveDishList(new GetPagedWineSaveDishListRequest()
                {
                    PageIndex = 1,
                    PageSize = 1000,
                    UseScenario = this.UseScenario,
                    KeyWord = SearchKeyWord
                });
                // A null response leaves the previous list, tabs and filter as they were.
                if (res == null) return;
                WineDishItems = res.Data;
                // DistinctBy on the id string keeps the first row's type name for each id, so the
                // tabs follow the order in which types first appear in the result.
                DishTypeItems = WineDishItems.Select(x => new SelectedItem() { Text = x.DishTypeName, Value = x.DishTypeId.ToString() })
                    .DistinctBy(x => x.Value).ToList();
                // Reapplies the tab that was active before the search. If that type is absent from
                // the new result, the grid is empty and no tab shows as selected until another tab
                // is picked.
                SwitchDishTypeType(SelectedDishTypeId);
            });
        }

        /// <summary>
        /// 切换分类
        /// </summary>
        private void SwitchDishTypeType(long dishTypeId)
        {
            // Stored before filtering so the tab highlighting in BuildRenderTree matches the list
            // being shown.
            SelectedDishTypeId = dishTypeId;

            // Type 0 reuses the WineDishItems list without copying; any other id builds a new
            // list, for example id 5 keeps only rows whose DishTypeId is 5.
            FilterWineDishItems = dishTypeId == 0 ? WineDishItems
                : WineDishItems.Where(x => x.DishTypeId == dishTypeId).ToList();
        }

        /// <summary>
        /// 菜品点击
        /// </summary>
        private async Task OnDishClick(WineSaveDishItemViewModel dish, bool isAdd)
        {
            // Builds the title suffix: a spec name of "Large" gives a title like "Name(Large)",
            // and a null or empty spec name leaves just the dish name.
            var specName = dish.SpecName.IsNullOrEmpty() ? "" : $"({dish.SpecName})";

            // Opens the quantity dialog with the clicked row as its Dish parameter and waits for
            // it to close with an edited item.
            var updateRes = await AlertDialog.ShowDialog<WineDishQuantityInputDialog, WineSaveDishItemViewModel>(new DialogCompOption()
            {
                Title = $"{dish.DishName}{specName}",
                IsKeyboard = true,
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>()
                {
                    [nameof(WineDishQuantityInputDialog.Dish)] =dish
                }
            });
            var resDish = updateRes;
            //Close(返回)会是为null
            if(resDish is null)
                return;
            // The returned item is stamped with this dialog's scenario before it is merged or
            // added.
            resDish.UseScenario = UseScenario;
            //IsSaleAsOpeningBottle：0 整瓶，1 开瓶
            WineSaveDishItemViewModel? oldDish;
            // Adding from the grid looks for an existing whole-bottle row with the same dish and
            // spec. Editing from the left panel looks up the row by its Id.
            if (isAdd)
            {
                //找到历史售卖旧的，影响判断
                oldDish = WineSaveDishItems.FirstOrDefault(x => x.DishId == resDish.DishId && x.SpecId == resDish.SpecId && x.IsSaleAsOpeningBottle == 0);
            }
            else
            {
                // Editing depends on the returned item carrying the Id of the clicked row; if no
                // row has that Id, oldDish is null and the item is added as a new row.
                oldDish = WineSaveDishItems.FirstOrDefault(x => x.Id == resDish.Id);
            }

            //1、没有元素(取消菜品更新不加入)， 加新的
            if (oldDish is null || (oldDish.Id != resDish.Id && oldDish.IsSaleAsOpeningBottle == 0 && resDish.IsSaleAsOpeningBottle == 1))
            {
                // A new row is added when nothing matched, or when a whole-bottle match with a
                // different Id meets a returned opened-bottle item. This keeps whole and opened
                // rows of one dish apart.
                WineSaveDishItems.Add(resDish);
            }
            else
            {
                //2、没开瓶缓存
                if (isAdd && oldDish is not null && resDish.IsSaleAsOpeningBottle == 0)
                {
                    // Adding more whole bottles of a dish already chosen accumulates: an existing
                    // quantity of 2 plus a returned 3 leaves one row with 5.
                    oldDish.SaveQuantity += resDish.SaveQuantity;
                    oldDish.IsSaleAsOpeningBottle = resDish.IsSaleAsOpeningBottle;
                    oldDish.QuantityRateDesc = resDish.QuantityRateDesc;
                }
                //3、开瓶更新
                else if (!isAdd && oldDish.IsSaleAsOpeningBottle == 1 && resDish.IsSaleAsOpeningBottle == 0)
                {
                    // Turning an opened row back into whole looks for any whole row with the same
                    // DishId; only DishId and the bottle state are compared here, not SpecId.
                    var wholeDish = WineSaveDishItems.FirstOrDefault(x => x.DishId == resDish.DishId && x.IsSaleAsOpeningBottle == 0);
                    //有整瓶，合并
                    if (wholeDish is not null)
                    {
                        // The edited quantity is merged into the whole row, and the opened row is
                        // removed so the dish is not listed twice. If no whole row exists, the
                        // opened row itself is changed to whole.
                        wholeDish.SaveQuantity += resDish.SaveQuantity;
                        // With a whole row of 4 and the opened row returned as whole with 2, the
                        // whole row ends at 6 and the opened row leaves the list.
                        WineSaveDishItems.Remove(oldDish);
                    }
                    else
                    {
                        // With no whole row to merge into, the opened row takes on the returned
                        // state, quantity and description in place.
                        oldDish.IsSaleAsOpeningBottle = resDish.IsSaleAsOpeningBottle;
                        oldDish.SaveQuantity = resDish.SaveQuantity;
                        oldDish.QuantityRateDesc = resDish.QuantityRateDesc;
                    }
                }
                else
                {
                    //4、已售-已售，已售-未售状态
                    oldDish.IsSaleAsOpeningBottle = resDish.IsSaleAsOpeningBottle;//适配开瓶->整瓶
                    // Every other combination, such as editing a whole row or keeping an opened
                    // row opened, overwrites the matched row's quantity and description with the
                    // returned values instead of adding to them.
                    oldDish.SaveQuantity = resDish.SaveQuantity;
                    oldDish.QuantityRateDesc = resDish.QuantityRateDesc;
                }
            }

        }

        /// <summary>
        /// 录入外部菜品
        /// </summary>
        private async Task AddOutsideDish()
        {
            // Opens the dialog for a dish that is not in the loaded list. A non-null result is
            // appended as its own row, with no merging into existing rows.
            var updateRes = await AlertDialog.ShowDialog<WineDishOutsideInputDialog, WineSaveDishItemViewModel>(new DialogCompOption()
            {
                Title = $"",
                IsKeyboard = true,
                Size = Size.ExtraLarge
            });
            if (updateRes is not null)
            {
                WineSaveDishItems.Add(updateRes);
            }
        }

        /// <summary>
        /// 移除当前菜品
        /// </summary>
        private void Remove(WineSaveDishItemViewModel item)
        {
            // Removes the row whose delete button was clicked; the next render drops it and
            // recomputes the header counts.
            WineSaveDishItems.Remove(item);
        }

        /// <summary>
        /// 清空
        /// </summary>
        private void ClearAll()
        {
            // Empties the chosen list in place; Confirm then refuses to close until something is
            // added again.
            WineSaveDishItems.Clear();
        }

        /// <summary>
        /// Checks the chosen list and closes the dialog with the rows worth returning.
        /// </summary>
        private async Task Confirm()
        {
            // An empty list shows an error and keeps the dialog open.
            if (!WineSaveDishItems.Any())
            {
                await AlertDialog.ShowErrorMessage("请先选择商品");
                return;
            }
            // Rows with a quantity of zero or below are left out of the result. For example, rows
            // with quantities 2, 0 and 1 close the dialog with two rows, and the zero row stays in
            // WineSaveDishItems.
            var items = WineSaveDishItems.Where(x => x.SaveQuantity > 0).ToList();
            await Close(items);
        }

        /// <summary>
        /// Builds the markup by hand: a header with back button and search box, a left panel of
        /// chosen rows, and a right panel of type tabs and dish cards. Sequence numbers are fixed
        /// per source position, and loops reuse the same numbers on each iteration, so the renderer
        /// can match elements between renders; changing or reordering them affects that matching.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "page m-page");
            builder.AddAttribute(2, "data-flag", "AddWineItemDialog");

            //顶部导航
            builder.OpenElement(3, "header");
            builder.AddAttribute(4, "class", "page__header");
            builder.OpenElement(5, "nav");
            builder.AddAttribute(6, "class", "m-navbar");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-navbar__left");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-navbar__menu");
            // Back calls Close without a result list, unlike Confirm.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-back\"></i><span>返回</span>");
            builder.CloseElement();
            builder.AddMarkupContent(13, "<div class=\"m-navbar__title\">存酒</div>");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-navbar-search m-navbar__search");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "m-navbar-search__content");
            builder.OpenElement(18, "input");
            builder.AddAttribute(19, "class", "m-navbar-search__input");
            builder.AddAttribute(20, "type", "text");
            builder.AddAttribute(21, "maxlength", "30");
            builder.AddAttribute(22, "placeholder", "菜品名称/助记码");
            // Leaving the search box runs a new search with the current SearchKeyWord; typing
            // alone does not search.
            builder.AddAttribute(23, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, SearchWineDishList));
            builder.AddAttribute(24, "value", BindConverter.FormatValue(SearchKeyWord));
            // The change binder writes the typed text into SearchKeyWord, and
            // SetUpdatesAttributeName below marks the input's value attribute as updated by this
            // binding.
            builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, value => SearchKeyWord = value, SearchKeyWord));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(26, "main");
            builder.AddAttribute(27, "class", "page__body");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "dialog-main");

            //左侧：已选商品
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "left-panel");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "left-panel__header");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "left-panel__item left-panel__item--title");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "left-panel__col");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "left-panel__name");
            builder.AddMarkupContent(40, "已选");
            // The header text combines the fixed labels with the scenario's description.
            builder.AddContent(41, UseScenario.GetDescription());
            builder.AddMarkupContent(42, "商品");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "left-panel__col");
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "left-panel__descs");
            builder.OpenElement(47, "div");
            builder.AddMarkupContent(48, "<span>整瓶商品</span>");
            builder.OpenElement(49, "span");
            builder.AddAttribute(50, "class", "isnumber");
            // Whole-bottle kinds are counted by distinct DishName, so two specs of one dish count
            // once. The quantity beside it sums every whole row.
            builder.AddContent(51, WineSaveDishItems.Where(x => x.IsSaleAsOpeningBottle == 0).DistinctBy(x => x.DishName).Count());
            builder.CloseElement();
            builder.OpenElement(52, "span");
            builder.AddMarkupContent(53, "种(数量");
            builder.AddContent(54, WineSaveDishItems.Where(x => x.IsSaleAsOpeningBottle == 0).Sum(x => x.SaveQuantity));
            builder.AddContent(55, ")");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(56, "div");
            builder.AddMarkupContent(57, "<span>开瓶商品</span>");
            builder.OpenElement(58, "span");
            builder.AddAttribute(59, "class", "isnumber");
            // Opened kinds are also counted by distinct name, and no quantity total is shown for
            // them.
            builder.AddContent(60, WineSaveDishItems.Where(x => x.IsSaleAsOpeningBottle == 1).DistinctBy(x => x.DishName).Count());
            builder.CloseElement();
            builder.AddMarkupContent(61, "种");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "left-panel__col");
            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "left-panel__col-btns");
            builder.OpenElement(66, "button");
            builder.AddAttribute(67, "class", "m-btn m-btn--xs m-btn--default");
            builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearAll));
            builder.AddMarkupContent(69, "清空");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "left-panel__body");
            if (WineSaveDishItems?.Any() == true)
            {
                foreach (var item in WineSaveDishItems)
                {
                    builder.OpenElement(72, "div");
                    builder.AddAttribute(73, "class", "left-panel__item");
                    // Clicking a chosen row opens the quantity dialog in edit mode.
                    builder.AddAttribute(74, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDishClick(item, false)));

                    builder.OpenElement(75, "div");
                    builder.AddAttribute(76, "class", "left-panel__col");
                    builder.OpenElement(77, "div");
                    builder.AddAttribute(78, "class", "left-panel__name");
                    builder.AddContent(79, item.DishNameDesc);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(80, "div");
                    builder.AddAttribute(81, "class", "left-panel__col");
                    builder.OpenElement(82, "div");
                    builder.AddAttribute(83, "class", "left-panel__fill");
                    // Stopping propagation here keeps taps on the quantity input from also firing
                    // the row's edit click.
                    builder.AddEventStopPropagationAttribute(84, "onclick", true);
                    // Whole rows get an editable stepper with a minimum of 1 and a step of 1;
                    // opened rows only display QuantityRateDesc read-only.
                    if (item.IsSaleAsOpeningBottle == 0)
                    {
                        builder.OpenComponent<DallalinInput>(85);
                        builder.AddComponentParameter(86, "Class", "left-panel__dallalin-stepper");
                        builder.AddComponentParameter(87, "InputType", DallalinInput.DallalinInputType.Decimal);
                        builder.AddComponentParameter(88, "ShowButton", true);
                        builder.AddComponentParameter(89, "Min", "1");
                        builder.AddComponentParameter(90, "Step", "1");
                        builder.AddComponentParameter(91, "KeyBoardType", KeyBoardType.数字);
                        builder.AddComponentParameter(92, "UseInputEvent", true);
                        builder.AddComponentParameter(93, "Value", item.SaveQuantityStr);
                        // The stepper writes into SaveQuantityStr on the item itself, so the
                        // chosen row changes directly without going through the quantity dialog.
                        builder.AddComponentParameter(94, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { item.SaveQuantityStr = value; }));
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.OpenComponent<DallalinInput>(95);
                        builder.AddComponentParameter(96, "Class", "left-panel__dallalin-input");
                        builder.AddComponentParameter(97, "InputType", DallalinInput.DallalinInputType.Text);
                        builder.AddComponentParameter(98, "Readonly", true);
                        builder.AddComponentParameter(99, "Value", item.QuantityRateDesc);
                        builder.AddComponentParameter(100, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { item.QuantityRateDesc = value; }));
                        builder.CloseComponent();
                    }
                    builder.OpenElement(101, "div");
                    builder.AddAttribute(102, "class", "left-panel__unit");
                    builder.AddContent(103, item.UnitName);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(104, "div");
                    builder.AddAttribute(105, "class", "left-panel__col");
                    builder.OpenElement(106, "div");
                    builder.AddAttribute(107, "class", "left-panel__col-btns");
                    builder.OpenElement(108, "button");
                    builder.AddAttribute(109, "class", "left-panel__col-btn");
                    builder.AddAttribute(110, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove(item)));
                    // Delete also stops propagation, so removing a row does not open it for
                    // editing.
                    builder.AddEventStopPropagationAttribute(111, "onclick", true);
                    builder.AddMarkupContent(112, "<i class=\"iconfont icon-shanchu\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.OpenElement(113, "div");
            builder.AddAttribute(114, "class", "left-panel__footer");
            builder.OpenElement(115, "div");
            builder.AddAttribute(116, "class", "left-panel__footer-btns");
            builder.OpenElement(117, "button");
            builder.AddAttribute(118, "class", "m-btn m-btn--lg m-btn--default left-panel__footer-btn");
            // Opens the outside-item dialog; its result goes straight into the chosen list.
            builder.AddAttribute(119, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddOutsideDish()));
            builder.AddMarkupContent(120, "录入外部商品");
            builder.CloseElement();
            builder.OpenElement(121, "button");
            builder.AddAttribute(122, "class", "m-btn m-btn--lg m-btn--primary left-panel__footer-btn");
            // Confirm decides whether the dialog closes, based on the chosen rows.
            builder.AddAttribute(123, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            builder.AddMarkupContent(124, "确定添加");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //右侧：菜品列表
            builder.OpenElement(125, "div");
            builder.AddAttribute(126, "class", "right-panel");
            builder.OpenElement(127, "div");
            builder.AddAttribute(128, "class", "dish-panel");
            builder.OpenElement(129, "div");
            builder.AddAttribute(130, "class", "dish-panel__header");
            builder.OpenElement(131, "div");
            builder.AddAttribute(132, "class", "tabs");
            builder.OpenElement(133, "div");
            // The "全部" tab is selected while SelectedDishTypeId is 0, and clicking it clears the
            // filter.
            builder.AddAttribute(134, "class", "tabs__item " + (SelectedDishTypeId == 0 ? "selected" : null));
            builder.AddAttribute(135, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SwitchDishTypeType(0)));
            builder.AddMarkupContent(136, "全部");
            builder.CloseElement();
            // Type tabs sit in a horizontal pager with a scroll container and previous and next
            // buttons, rendered through nested child content builders.
            builder.OpenComponent<GeneralPagerComp>(137);
            builder.AddComponentParameter(138, "Direction", DALLALIN.RMS.POS.Components.DirectionType.horizontal);
            builder.AddAttribute(139, "ChildContent", (RenderFragment)(pagerBuilder =>
            {
                pagerBuilder.OpenElement(140, "div");
                pagerBuilder.AddAttribute(141, "class", "tabs__list-wrapper");
                pagerBuilder.OpenComponent<GeneralPagerScrollContainerComp>(142);
                pagerBuilder.AddComponentParameter(143, "ClassName", "tabs__list j-mouse-x-scroll j-wheel-x-scroll");
                pagerBuilder.AddAttribute(144, "ChildContent", (RenderFragment)(tabBuilder =>
                {
                    // A null tab list, as before the first successful search, renders no type
                    // tabs.
                    foreach (var item in DishTypeItems ?? new List<SelectedItem>())
                    {
                        tabBuilder.OpenElement(145, "div");
                        tabBuilder.AddAttribute(146, "class", "tabs__item  " + (SelectedDishTypeId == Convert.ToInt64(item.Value) ? "selected" : null));
                        // Each tab converts its string Value back to the long id, both for the
                        // selected check and for the click.
                        tabBuilder.AddAttribute(147, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SwitchDishTypeType(Convert.ToInt64(item.Value))));
                        tabBuilder.AddContent(148, item.Text);
                        tabBuilder.CloseElement();
                    }
                }));
                pagerBuilder.CloseComponent();
                pagerBuilder.OpenElement(149, "div");
                pagerBuilder.AddAttribute(150, "class", "tabs__pagination");
                pagerBuilder.OpenComponent<GeneralPagerPrevComp>(151);
                pagerBuilder.AddComponentParameter(152, "ClassName", "tabs__pagination-btn tabs__pagination-pre");
                pagerBuilder.AddAttribute(153, "ChildContent", (RenderFragment)(prevBuilder =>
                {
                    prevBuilder.AddMarkupContent(154, "<i class=\"iconfont icon-home-pre\"></i>");
                }));
                pagerBuilder.CloseComponent();
                pagerBuilder.OpenComponent<GeneralPagerNextComp>(155);
                pagerBuilder.AddComponentParameter(156, "ClassName", "tabs__pagination-btn tabs__pagination-next");
                pagerBuilder.AddAttribute(157, "ChildContent", (RenderFragment)(nextBuilder =>
                {
                    nextBuilder.AddMarkupContent(158, "<i class=\"iconfont icon-home-next\"></i>");
                }));
                pagerBuilder.CloseComponent();
                pagerBuilder.CloseElement();
                pagerBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(159, "div");
            builder.AddAttribute(160, "class", "meta");
            builder.AddMarkupContent(161, "菜品数量 ");
            // Count of rows in the current filter, rendered blank while the list is still null.
            builder.AddContent(162, FilterWineDishItems?.Count);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(163, "div");
            builder.AddAttribute(164, "class", "dish-panel__body");
            builder.OpenElement(165, "div");
            builder.AddAttribute(166, "class", "dish-grid j-mouse-y-scroll j-wheel-y-scroll");
            // Grid of filtered dishes; clicking a card opens the quantity dialog in add mode.
            foreach (var item in FilterWineDishItems ?? new List<WineSaveDishItemViewModel>())
            {
                builder.OpenElement(167, "div");
                builder.AddAttribute(168, "class", "dish-card");
                builder.AddAttribute(169, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDishClick(item, true)));
                builder.OpenElement(170, "div");
                builder.AddAttribute(171, "class", "dish-card__name");
                builder.AddContent(172, item.DishNameDesc);
                builder.CloseElement();
                builder.OpenElement(173, "div");
                builder.AddAttribute(174, "class", "dish-card__unit");
                builder.AddContent(175, item.UnitName);
                builder.CloseElement();
                // The tag follows IsOpeningBottle on the listed dish, a different field from the
                // IsSaleAsOpeningBottle used for chosen rows.
                if (item.IsOpeningBottle == 1)
                {
                    builder.AddMarkupContent(176, "<div class=\"dish-card__tag\">开瓶</div>");
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
