/*
 * A dish picker dialog that lets the user choose dish-and-spec pairs from cached menu data, narrow
 * them by a two-level category tree and a keyword, and return at most 50 choices through
 * OnConfirm. InitData runs once on initialization: it builds the category maps, keeps only the
 * dishes that can be sold alone, expands each into one row per spec, and pre-selects keys from
 * ExistingDishes. Every selection is a "dishId_specId" string in selectedKeys. Each category click
 * or search keystroke changes activeCategoryId or searchKeyword and then calls ApplyFilter, which
 * rebuilds filteredRows. HandleConfirm turns the keys back into items by looking them up again in
 * the cache.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.ShopSetting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public class EMenuDishSelectDialog : BaseComponent
    {
        /// <summary>
        /// Read only inside InitData, so it only sets the starting selection; later changes to this
        /// parameter are not applied to selectedKeys.
        /// </summary>
        [Parameter]
        public List<EMenuDishItemInfo> ExistingDishes { get; set; }

        /// <summary>
        /// Receives the list built in HandleConfirm, which is cut to MAX_SHOW_DISH_COUNT entries.
        /// </summary>
        [Parameter]
        public EventCallback<List<EMenuDishItemInfo>> OnConfirm { get; set; }

        [Parameter]
        public EventCallback OnCancel { get; set; }

        /// <summary>
        /// Added as a bare attribute to every element, and written by hand into the markup strings,
        /// so the component's scoped style rules match. Change it in those strings too if it
        /// changes here.
        /// </summary>
        private const string ScopeId = "b-2wk3yuw8vd";

        // 分类
        private List<BiDishTypeInfo> largeTypes = new();
        /// <summary>
        /// Keyed only by top-level type ids (ParentId 0), each holding its direct children sorted
        /// by SortIndex then name. Deeper levels are never collected.
        /// </summary>
        private Dictionary<long, List<BiDishTypeInfo>> smallTypeMap = new();
        /// <summary>
        /// Top-level type ids whose children are shown in the category panel. Expansion is separate
        /// from activeCategoryId.
        /// </summary>
        private HashSet<long> expandedCategories = new();

        // 菜品
        private List<DishSpecRow> allRows = new();
        /// <summary>
        /// The rows shown in the list, capped at 500 by ApplyFilter. It must be rebuilt through
        /// ApplyFilter after any change to the category or the keyword.
        /// </summary>
        private List<DishSpecRow> filteredRows = new();
        private string searchKeyword = "";
        /// <summary>
        /// The cap on selectedKeys for single toggles and for select-all, and the cap on the
        /// confirmed list. The alert texts repeat the number 50, so they must be kept in step.
        /// </summary>
        private const int MAX_SHOW_DISH_COUNT = 50;
        /// <summary>
        /// Keys have the form "dishId_specId". A key can stay selected while its row is filtered
        /// out, and a pre-selected key may match no row at all.
        /// </summary>
        private HashSet<string> selectedKeys = new();
        /// <summary>
        /// Holds only dishes that are not feeding dishes and allow being sold alone, one entry per
        /// dish id. The first entry returned for a dish wins.
        /// </summary>
        private Dictionary<long, DishPriceModel> dishPriceMap = new();
        private Dictionary<long, string> dishTypeNameMap = new();
        /// <summary>
        /// Null means no category filter, so all dishes are shown.
        /// </summary>
        private long? activeCategoryId = null;

        private int SelectedCount => selectedKeys.Count;
        private int FilteredCount => filteredRows.Count;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await InitData();
        }

        private async Task InitData()
        {
            // 缓存取分类
            var dishTypes = DataCache.Instance.DishTypes ?? new List<BiDishTypeInfo>();
            // ToDictionary throws if the cache holds two types with the same DishTypeId, which
            // would stop initialization.
            dishTypeNameMap = dishTypes.ToDictionary(t => t.DishTypeId, t => t.DishTypeName ?? "");
            largeTypes = dishTypes.Where(t => t.ParentId == 0).OrderBy(t => t.SortIndex).ThenBy(t => t.DishTypeName).ToList();
            smallTypeMap = new Dictionary<long, List<BiDishTypeInfo>>();
            foreach (var lt in largeTypes)
            {
                // Only direct children of each top-level type are gathered. A type nested two
                // levels down appears in neither list.
                var children = dishTypes.Where(t => t.ParentId == lt.DishTypeId).OrderBy(t => t.SortIndex).ThenBy(t => t.DishTypeName).ToList();
                smallTypeMap[lt.DishTypeId] = children;
            }

            // 缓存取菜品&规格
            var dishPrices = BusinessLogicBiz.FindDishPriceViewList();
            if (dishPrices == null) dishPrices = new List<DishPriceModel>();

            dishPriceMap = new Dictionary<long, DishPriceModel>();
            foreach (var item in dishPrices)
            {
                // Assumes item.Dish and its Config are non-null. ContainsKey keeps the first price
                // entry when a dish id repeats.
                if (item.Dish.IsFeedingDish != 1 && item.Dish.Config.IsAllowAloneSale != 0 && !dishPriceMap.ContainsKey(item.Dish.DishId))
                {
                    dishPriceMap[item.Dish.DishId] = item;
                }
            }

            // A dish gets rows only if it is enabled, present in dishPriceMap, and has at least
            // one spec. A dish with no specs is never listed.
            var dishes = (DataCache.Instance.Dishes ?? new List<BiDishInfo>()).Where(d => d.IsEnable == 1).ToList();
            allRows = new List<DishSpecRow>();
            foreach (var dish in dishes)
            {
                if (dishPriceMap.TryGetValue(dish.DishId, out var dishPrice))
                {
                    if (dishPrice.Specs?.Count > 0)
                    {
                        foreach (var spec in dishPrice.Specs)
                        {
                            // Builds one row per spec, for example dish 12 with specs 3 and 4
                            // gives keys "12_3" and "12_4". The key format must match the one
                            // parsed in HandleConfirm.
                            allRows.Add(new DishSpecRow
                            {
                                DishId = dish.DishId,
                                SpecId = spec.SpecId,
                                DishName = dish.DishName ?? "",
                                DishSerial = dish.DishSerial ?? "",
                                ImageUrl = dish.ImageUrl ?? "",
                                DishTypeId = dish.DishTypeId,
                                SpecName = spec.SpecName ?? "",
                                Price = spec.OriginPrice,
                                MnemonicCode = dish.MnemonicCode ?? "",
                                Key = $"{dish.DishId}_{spec.SpecId}"
                            });
                        }
                    }
                }
            }

            // 回显
            if (ExistingDishes?.Count > 0)
            {
                foreach (var item in ExistingDishes)
                {
                    // A SpecId of 0 or less becomes "_0". For example, an existing dish 12 with
                    // SpecId 0 gives "12_0". That key matches a row only if some spec really has
                    // id 0, but it still counts toward SelectedCount and is returned on confirm.
                    var key = item.SpecId > 0 ? $"{item.DishId}_{item.SpecId}" : $"{item.DishId}_0";
                    selectedKeys.Add(key);
                }
            }

            // Expands the first top-level category so the tree opens showing its children, while
            // the list still shows all dishes because no filter is set.
            activeCategoryId = null;
            if (largeTypes.Count > 0)
            {
                expandedCategories.Add(largeTypes[0].DishTypeId);
            }
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            // Applies filters in order (category, then keyword), then sorts and caps the result.
            // The query stays lazy until ToList.
            IEnumerable<DishSpecRow> query = allRows;
            if (activeCategoryId != null)
            {
                // 是否大类
                var typeIds = new HashSet<long> { activeCategoryId.Value };
                // When the active id is a top-level type, its direct children are added to the
                // match set. A small type has no entry in smallTypeMap, so only its own id
                // matches.
                if (smallTypeMap.TryGetValue(activeCategoryId.Value, out var smallTypes))
                {
                    foreach (var child in smallTypes)
                    {
                        typeIds.Add(child.DishTypeId);
                    }
                }

                query = query.Where(r => typeIds.Contains(r.DishTypeId));
            }
            if (!string.IsNullOrWhiteSpace(searchKeyword))
            {
                // The keyword is trimmed and lowercased once. A row matches if the keyword is a
                // substring of its name, serial or mnemonic code, so "gb" matches a mnemonic of
                // "GBJD".
                var kw = searchKeyword.Trim().ToLower();
                query = query.Where(r =>
                    (r.DishName?.ToLower().Contains(kw) ?? false) ||
                    (r.DishSerial?.ToLower().Contains(kw) ?? false) ||
                    (r.MnemonicCode?.ToLower().Contains(kw) ?? false));
            }
            // Sorts by serial, then name, using the default string comparer, and keeps the first
            // 500. FilteredCount therefore never shows more than 500 even when more rows match.
            filteredRows = query.OrderBy(r => r.DishSerial).ThenBy(r => r.DishName).Take(500).ToList();
        }

        /// <summary>
        /// Bound to oninput, so the list is refiltered on every keystroke. A null value counts as
        /// an empty keyword.
        /// </summary>
        private void OnSearchChanged(ChangeEventArgs e) { searchKeyword = e.Value?.ToString() ?? ""; ApplyFilter(); }

        private bool IsRowSelected(DishSpecRow row) => selectedKeys.Contains(row.Key);

        /// <summary>
        /// Removing a key is always allowed. Adding is refused with an alert once 50 keys are
        /// selected, and the key set stays unchanged.
        /// </summary>
        private void OnRowToggle(DishSpecRow row)
        {
            if (selectedKeys.Contains(row.Key))
            {
                selectedKeys.Remove(row.Key);
            }
            else
            {
                if (selectedKeys.Count >= MAX_SHOW_DISH_COUNT)
                {
                    AlertDialog.ShowErrorMessage("最多只能选择50个菜品");
                    return;
                }
                selectedKeys.Add(row.Key);
            }
        }

        /// <summary>
        /// Adds the visible rows in order until the cap is reached, then alerts and stops. For
        /// example, with 49 selected and three unselected rows, the first row makes 50 and the next
        /// loop step alerts. The check runs before each row, including rows already selected, so a
        /// full set alerts even when nothing new would be added.
        /// </summary>
        private void OnSelectAllFiltered()
        {
            foreach (var row in filteredRows)
            {
                if (selectedKeys.Count >= MAX_SHOW_DISH_COUNT)
                {
                    AlertDialog.ShowErrorMessage("最多只能选择50个菜品");
                    return;
                }
                selectedKeys.Add(row.Key);
            }
        }

        /// <summary>
        /// Removes only the keys of rows currently shown. Selections hidden by the filter, or with
        /// no row, stay selected.
        /// </summary>
        private void OnDeselectAllFiltered() { foreach (var row in filteredRows) selectedKeys.Remove(row.Key); }

        // 分类
        private void OnCategoryClick(long typeId)
        {
            if (!expandedCategories.Contains(typeId))
            {
                expandedCategories.Add(typeId);
            }
            else
            {
                expandedCategories.Remove(typeId);
            }
            activeCategoryId = typeId;
            ApplyFilter();
        }

        /// <summary>
        /// Selecting a child filters by that child alone and keeps its parent expanded, so the
        /// active child stays visible.
        /// </summary>
        private void OnSmallCategoryClick(long typeId, long parentId)
        {
            activeCategoryId = typeId;
            expandedCategories.Add(parentId);
            ApplyFilter();
        }

        /// <summary>
        /// Clears only the category. The search keyword stays in effect.
        /// </summary>
        private void OnShowAllClick()
        {
            activeCategoryId = null;
            ApplyFilter();
        }

        private bool IsCategoryActive(long typeId) => activeCategoryId == typeId;
        private bool IsCategoryExpanded(long typeId) => expandedCategories.Contains(typeId);
        private bool HasSmallCategories(long typeId) => smallTypeMap.TryGetValue(typeId, out var list) && list.Count > 0;

        /// <summary>
        /// Rebuilds each item from the dish cache instead of from allRows, so pre-selected keys
        /// with no row are still returned. Items follow the set's enumeration order.
        /// </summary>
        private async Task HandleConfirm()
        {
            var dishes = DataCache.Instance.Dishes ?? new List<BiDishInfo>();
            var result = new List<EMenuDishItemInfo>();
            foreach (var key in selectedKeys)
            {
                // Keys come only from the "dishId_specId" format built in InitData, so both parts
                // parse as long. Keys whose dish is no longer in the cache are dropped.
                var parts = key.Split('_');
                if (parts.Length == 2)
                {
                    long dishId = long.Parse(parts[0]);
                    long specId = long.Parse(parts[1]);
                    var dish = dishes.FirstOrDefault(d => d.DishId == dishId);
                    if (dish != null)
                    {
                        var info = new EMenuDishItemInfo
                        {
                            DishId = dish.DishId,
                            DishName = dish.DishName ?? "",
                            DishSerial = dish.DishSerial ?? "",
                            ImageUrl = dish.ImageUrl ?? "",
                            DishTypeName = dishTypeNameMap.GetValueOrDefault(dish.DishTypeId, ""),
                            SpecId = specId
                        };
                        // Spec name and price are filled only for dishes in dishPriceMap.
                        // Otherwise they keep their default values.
                        if (dishPriceMap.TryGetValue(dishId, out var dp))
                        {
                            if (dp.Specs?.Count > 0)
                            {
                                // An unknown spec id, such as 0 from a pre-selected key, falls
                                // back to the dish's first spec. SpecId keeps the id from the key,
                                // though.
                                var spec = dp.Specs.FirstOrDefault(s => s.SpecId == specId) ?? dp.Specs.FirstOrDefault();
                                if (spec != null) { info.SpecName = spec.SpecName ?? ""; info.Price = spec.OriginPrice; }
                            }
                        }
                        result.Add(info);
                    }
                }
            }

            // The cap is applied again here because pre-selected keys were added without the limit
            // check in InitData.
            await OnConfirm.InvokeAsync(result.Take(MAX_SHOW_DISH_COUNT).ToList());
        }

        private async Task HandleCancel() => await OnCancel.InvokeAsync();

        /// <summary>
        /// Draws the overlay, the header, a body with the dish list and the category panel, and a
        /// footer. The sequence numbers are fixed per source position, and the same number is
        /// reused for each element built in a loop.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "emenu-dialog-overlay");
            // A click on the dark overlay counts as cancel.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
            builder.AddAttribute(3, ScopeId);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "emenu-dialog emenu-dish-dialog");
            // Stops clicks inside the dialog from bubbling up to the overlay, which would
            // otherwise cancel the dialog.
            builder.AddEventStopPropagationAttribute(6, "onclick", true);
            builder.AddAttribute(7, ScopeId);

            // 标题
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "emenu-dialog__header");
            builder.AddAttribute(10, ScopeId);
            builder.AddMarkupContent(11, "<span b-2wk3yuw8vd>选择菜品</span>\n            ");
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "emenu-dialog__close");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
            builder.AddAttribute(15, ScopeId);
            builder.AddMarkupContent(16, "×");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(17, "\n        ");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "emenu-dialog__body emenu-dish-dialog__body");
            builder.AddAttribute(20, ScopeId);

            // 菜品
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "dish-panel");
            builder.AddAttribute(23, ScopeId);

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "dish-panel__header");
            builder.AddAttribute(26, ScopeId);
            builder.OpenElement(27, "span");
            builder.AddAttribute(28, "class", "dish-panel__title");
            builder.AddAttribute(29, ScopeId);
            // The title depends only on the category. A keyword filter with no category still
            // shows the all-dishes title.
            builder.AddContent(30, activeCategoryId == null ? "全部菜品" : "筛选结果");
            builder.AddMarkupContent(31, "\n                        ");
            builder.OpenElement(32, "span");
            builder.AddAttribute(33, "class", "dish-panel__count");
            builder.AddAttribute(34, ScopeId);
            builder.AddMarkupContent(35, "共 ");
            // The count of shown rows, at most 500 because of the cap in ApplyFilter.
            builder.AddContent(36, FilteredCount);
            builder.AddMarkupContent(37, " 个");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(38, "\n                    ");
            builder.OpenElement(39, "span");
            builder.AddAttribute(40, "class", "dish-panel__selected");
            builder.AddAttribute(41, ScopeId);
            builder.AddMarkupContent(42, "已选 ");
            builder.AddContent(43, SelectedCount);
            builder.AddMarkupContent(44, " 个");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(45, "\n                ");

            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "dish-panel__actions");
            builder.AddAttribute(48, ScopeId);
            builder.OpenElement(49, "input");
            builder.AddAttribute(50, "type", "text");
            builder.AddAttribute(51, "class", "dish-search-input");
            builder.AddAttribute(52, "placeholder", "搜索菜品名称/编号/助记码");
            builder.AddAttribute(53, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSearchChanged));
            builder.AddAttribute(54, ScopeId);
            builder.CloseElement();
            builder.AddMarkupContent(55, "\n                    ");
            // Select-all and deselect-all act only on filteredRows, not on every dish.
            builder.OpenElement(56, "button");
            builder.AddAttribute(57, "class", "m-btn m-btn--outline m-btn--xs");
            builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSelectAllFiltered));
            builder.AddAttribute(59, ScopeId);
            builder.AddMarkupContent(60, "全选");
            builder.CloseElement();
            builder.AddMarkupContent(61, "\n                    ");
            builder.OpenElement(62, "button");
            builder.AddAttribute(63, "class", "m-btn m-btn--outline m-btn--xs");
            builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeselectAllFiltered));
            builder.AddAttribute(65, ScopeId);
            builder.AddMarkupContent(66, "取消");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(67, "\n                ");

            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "dish-panel__list");
            builder.AddAttribute(70, ScopeId);
            // The same empty message appears whether the category or the keyword removed every
            // row.
            if (filteredRows.Count == 0)
            {
                builder.AddMarkupContent(71, "<div class=\"dish-panel__empty\" b-2wk3yuw8vd>该分类下暂无菜品</div>");
            }
            else
            {
                // Virtualize renders only the rows in view plus 20 on each side. ItemSize is the
                // assumed row height in pixels used for its scroll estimates, so it should match
                // the styled row height.
                builder.OpenComponent<Virtualize<DishSpecRow>>(72);
                builder.AddAttribute(73, "Items", filteredRows);
                builder.AddAttribute(74, "ItemSize", 42f);
                builder.AddAttribute(75, "OverscanCount", 20);
                builder.AddAttribute(76, "ChildContent", (RenderFragment<DishSpecRow>)(row => itemBuilder =>
                {
                    itemBuilder.OpenElement(77, "div");
                    itemBuilder.AddAttribute(78, "class", "dish-item " + (IsRowSelected(row) ? "dish-item--checked" : ""));
                    // Clicking anywhere on the row toggles it, and the click is stopped at the
                    // row.
                    itemBuilder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRowToggle(row)));
                    itemBuilder.AddEventStopPropagationAttribute(80, "onclick", true);
                    itemBuilder.AddAttribute(81, ScopeId);
                    itemBuilder.OpenElement(82, "input");
                    itemBuilder.AddAttribute(83, "type", "checkbox");
                    itemBuilder.AddAttribute(84, "checked", IsRowSelected(row));
                    // The checkbox toggles through onchange, and its click is stopped so the row's
                    // onclick does not fire as well and undo the toggle.
                    itemBuilder.AddAttribute(85, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => OnRowToggle(row)));
                    itemBuilder.AddEventStopPropagationAttribute(86, "onclick", true);
                    itemBuilder.AddAttribute(87, ScopeId);
                    itemBuilder.CloseElement();
                    itemBuilder.AddMarkupContent(88, "\n                                ");
                    itemBuilder.OpenElement(89, "span");
                    itemBuilder.AddAttribute(90, "class", "dish-item__name");
                    itemBuilder.AddAttribute(91, ScopeId);
                    itemBuilder.AddContent(92, row.DisplayText);
                    itemBuilder.CloseElement();
                    itemBuilder.AddMarkupContent(93, "\n                                ");
                    itemBuilder.OpenElement(94, "span");
                    itemBuilder.AddAttribute(95, "class", "dish-item__price");
                    itemBuilder.AddAttribute(96, ScopeId);
                    itemBuilder.AddContent(97, row.PriceText);
                    itemBuilder.CloseElement();
                    itemBuilder.AddMarkupContent(98, "\n                                ");
                    itemBuilder.OpenElement(99, "span");
                    itemBuilder.AddAttribute(100, "class", "dish-item__serial");
                    itemBuilder.AddAttribute(101, ScopeId);
                    itemBuilder.AddContent(102, row.DishSerial);
                    itemBuilder.CloseElement();
                    itemBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(103, "\n\n            ");

            // 分类
            builder.OpenElement(104, "div");
            builder.AddAttribute(105, "class", "category-panel");
            builder.AddAttribute(106, ScopeId);
            builder.AddMarkupContent(107, "<div class=\"category-panel__header\" b-2wk3yuw8vd>菜品分类</div>\n                ");
            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "class", "category-panel__list");
            builder.AddAttribute(110, ScopeId);

            builder.OpenElement(111, "div");
            // Marked active only while no category filter is set.
            builder.AddAttribute(112, "class", "category-item category-item--all " + (activeCategoryId == null ? "category-item--active" : ""));
            builder.AddAttribute(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnShowAllClick));
            builder.AddAttribute(114, ScopeId);
            builder.AddMarkupContent(115, "<span class=\"category-item__name\" b-2wk3yuw8vd>全部菜品</span>");
            builder.CloseElement();

            foreach (var lt in largeTypes)
            {
                var isActive = IsCategoryActive(lt.DishTypeId);
                var isExpanded = IsCategoryExpanded(lt.DishTypeId);
                var hasChildren = HasSmallCategories(lt.DishTypeId);

                builder.OpenElement(116, "div");
                builder.AddAttribute(117, "class", "category-item category-item--large " + (isActive ? "category-item--active" : ""));
                // The lambda captures this iteration's type, so each item toggles and filters its
                // own category.
                builder.AddAttribute(118, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCategoryClick(lt.DishTypeId)));
                builder.AddAttribute(119, ScopeId);
                builder.OpenElement(120, "span");
                builder.AddAttribute(121, "class", "category-item__arrow " + (isExpanded ? "category-item__arrow--open" : ""));
                builder.AddAttribute(122, ScopeId);
                builder.AddMarkupContent(123, "▶");
                builder.CloseElement();
                builder.AddMarkupContent(124, "\n                            ");
                builder.OpenElement(125, "span");
                builder.AddAttribute(126, "class", "category-item__name");
                builder.AddAttribute(127, ScopeId);
                builder.AddContent(128, lt.DishTypeName);
                builder.CloseElement();
                builder.CloseElement();

                // Child rows are rendered only for expanded types that have children. They are
                // siblings after the parent item, not nested inside it.
                if (isExpanded && hasChildren)
                {
                    foreach (var child in smallTypeMap[lt.DishTypeId])
                    {
                        var isChildActive = IsCategoryActive(child.DishTypeId);
                        builder.OpenElement(129, "div");
                        builder.AddAttribute(130, "class", "category-item category-item--small " + (isChildActive ? "category-item--active" : ""));
                        // Passes the parent id so OnSmallCategoryClick can keep the parent
                        // expanded.
                        builder.AddAttribute(131, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSmallCategoryClick(child.DishTypeId, lt.DishTypeId)));
                        builder.AddEventStopPropagationAttribute(132, "onclick", true);
                        builder.AddAttribute(133, ScopeId);
                        builder.OpenElement(134, "span");
                        builder.AddAttribute(135, "class", "category-item__name");
                        builder.AddAttribute(136, ScopeId);
                        builder.AddContent(137, child.DishTypeName);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(138, "\n        ");

            // 底部
            builder.OpenElement(139, "div");
            builder.AddAttribute(140, "class", "emenu-dialog__footer");
            builder.AddAttribute(141, ScopeId);
            builder.OpenElement(142, "span");
            builder.AddAttribute(143, "class", "emenu-dialog__footer-count");
            builder.AddAttribute(144, ScopeId);
            builder.AddMarkupContent(145, "已选择 ");
            // Counts every selected key, including ones hidden by the filter or matching no row,
            // so it can differ from the number of ticked rows shown.
            builder.AddContent(146, SelectedCount);
            builder.AddMarkupContent(147, " 个菜品");
            builder.CloseElement();
            builder.AddMarkupContent(148, "\n            ");
            builder.OpenElement(149, "button");
            builder.AddAttribute(150, "class", "m-btn m-btn--outline m-btn--sm");
            builder.AddAttribute(151, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
            builder.AddAttribute(152, ScopeId);
            builder.AddMarkupContent(153, "取消");
            builder.CloseElement();
            builder.AddMarkupContent(154, "\n            ");
            builder.OpenElement(155, "button");
            builder.AddAttribute(156, "class", "m-btn m-btn--primary-gradient m-btn--sm");
            // Confirm builds and sends the result. Closing the dialog is left to the OnConfirm
            // handler.
            builder.AddAttribute(157, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleConfirm));
            builder.AddAttribute(158, ScopeId);
            builder.AddMarkupContent(159, "确定");
            builder.CloseElement();
            builder.CloseElement();

            // Closes the dialog box and then the overlay opened at the start.
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
