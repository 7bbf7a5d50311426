/*
 * Lets the user choose and order up to MAX_DISH_COUNT frequently ordered dishes for one order
 * type, then saves their ids into the device's POS configuration. OnInitializedAsync loads the
 * sellable dishes and the child categories that contain them, seeds selectedDishes from the stored
 * id list, and then builds the dish grid and the per-category counts. The left panel filters by
 * category, the middle grid toggles dishes, and the right panel lists the selected dishes in
 * SortIndex order with drag, move-to-top and remove actions. Every change to the selection re-runs
 * BindDishTypes so the checked/total counts stay current, and every filter change re-runs
 * SearchDish to rebuild displayDishes.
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
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.SharePages {
  public class SetOftenOrderDishDialog: BaseDialog<DialogResult> {

    /// <summary>
    /// 1 selects the SnackOftenDishIds list and its dialog title. Any other value selects
    /// StandardOftenDishIds.
    /// </summary>
    [Parameter]
    public int OrderType { get; set; }

    /// <summary>
    /// One row of the category panel, rendered as name plus "(checked/total)". Both counts start at
    /// 0 and are filled only by BindDishTypes.
    /// </summary>
    class DisplaySmallDishTypeVModel {
      public BiDishTypeInfo DishType { get; set; }

      public int TotalDishCount { get; set; }

      public int CheckedDishCount { get; set; }
    }

    /// <summary>
    /// SortIndex alone decides the order of the right-hand list and of the ids that Submit saves.
    /// The position of an entry in selectedDishes does not.
    /// </summary>
    class DisplaySelectedDishVModel {
      public DishViewModel Dish { get; set; }
      public int SortIndex { get; set; }
    }

    /// <summary>
    /// RootSelector matches the dish-drop__list div that the SortableList ChildContent renders.
    /// Handle matches the class on each selected item's name div.
    /// </summary>
    private readonly SortableOption _option = new() {
      RootSelector = ".dish-drop__list",
      Handle = ".drag-handle",
      Clone = false,
      Putback = true
    };

    private List<DisplaySmallDishTypeVModel> smallTypes = new();
    private List<DishViewModel> allDishes = new List<DishViewModel>();
    /// <summary>
    /// The filtered grid. BuildRenderTree renders each inner list as one dish-list row.
    /// </summary>
    private List<List<DishViewModel>> displayDishes = new List<List<DishViewModel>>();
    List<DisplaySelectedDishVModel> selectedDishes = new List<DisplaySelectedDishVModel>();
    /// <summary>
    /// Stays null until the user types. SearchDish treats null and whitespace alike as "no
    /// keyword".
    /// </summary>
    private string keyword;
    /// <summary>
    /// 0 means the synthetic "all categories" row, whose DishTypeId is left at its default. Any
    /// positive id filters the grid to that category.
    /// </summary>
    private long selectedSmallTypeId;
    readonly int cols = 7;
    /// <summary>
    /// The cap is checked only when adding in SelectDish and OnSelectedAllChanged. Ids loaded from
    /// the stored config are not limited.
    /// </summary>
    private const int MAX_DISH_COUNT = 50;

    /// <summary>
    /// True when every dish in the current grid is already selected. All returns true on an empty
    /// sequence, so an empty grid shows the switch as on. The selected-id projection is rebuilt for
    /// every grid dish.
    /// </summary>
    private bool isSelectedAll { get => displayDishes.SelectMany(t => t).All(t => selectedDishes.Select(d => d.Dish.Dish.DishId).Contains(t.Dish.DishId)); }

    protected override async Task OnInitializedAsync() {
      await Invoke(() => {
        // Only child categories (ParentId > 0) are listed.
        smallTypes = DataCache.Instance.DishTypes.Where(t => t.ParentId > 0).Select(t => new DisplaySmallDishTypeVModel() {
          CheckedDishCount = 0,
          TotalDishCount = 0,
          DishType = t.DeepCloneByEmit()
        }).ToList();

        var dishes = BusinessLogicBiz.FindDishPriceViewList();
        // Keeps enabled dishes that are not feeding dishes. Dishes of the 实物菜 property also need
        // IsAllowAloneSale == 1; every other property passes without that check.
        dishes = dishes.Where(o => o.Dish.IsEnable == 1 && ((o.Dish.DishProperty == DishPropertyType.实物菜 && o.Dish.Config.IsAllowAloneSale == 1) || o.Dish.DishProperty != DishPropertyType.实物菜) && o.Dish.IsFeedingDish == 0).ToList();
        var dishIds = dishes.Select(t => t.Dish.DishId).ToHashSet();
        var dishTypeIds = dishes.Select(t => t.Dish.DishTypeId).Distinct().ToHashSet();

        // The view models come from DishViewList. The price list is used only to decide which dish
        // ids survive the filter.
        allDishes = DataCache.Instance.DishViewList.Where(t => dishIds.Contains(t.Dish.DishId)).ToList();
        // Categories left with no surviving dish are dropped, so no row shows a total of 0.
        smallTypes.RemoveAll(t => !dishTypeIds.Contains(t.DishType.DishTypeId));
        // The "all" row goes first. Its DishTypeId is never set, which is what BindDishTypes and
        // SearchDish test against 0.
        smallTypes.Insert(0, new DisplaySmallDishTypeVModel() {
          CheckedDishCount = 0,
          TotalDishCount = 0,
          DishType = new BiDishTypeInfo() {
            DishTypeName = "全部类别",
          }
        });
        
        // The stored ids are read from the local config keyed by this device's serial number.
        List<long> dishIdList = new List<long>();
        if (OrderType == 1) {
          dishIdList = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).SnackOftenDishIds;
        } else {
          dishIdList = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).StandardOftenDishIds;
        }

        // A config that has never saved this list yields null. It is treated as an empty
        // selection.
        if (dishIdList == null) {
          dishIdList = new List<long>();
        }

        // Stored ids that are no longer in allDishes are skipped, and index advances only for kept
        // dishes. Example: stored [5, 9, 7] where 9 is gone gives 5→0 and 7→1, with no gap.
        int index = 0;
        foreach (var dishId in dishIdList) {
          var dish = allDishes.FirstOrDefault(t => t.Dish.DishId == dishId);
          if (dish != null) {
            selectedDishes.Add(new DisplaySelectedDishVModel() { Dish = dish, SortIndex = index++ });
          }
        }
        // These two calls must come after allDishes and selectedDishes are filled, because both
        // read those lists.
        SearchDish();
        BindDishTypes();
        return Task.CompletedTask;
      });
      await base.OnInitializedAsync();

    }

    /// <summary>
    /// Recomputes both counts for every row from scratch. The row whose id is 0 counts everything.
    /// Example: 120 dishes with 8 selected shows (8/120) on the "all" row, and a category with 15
    /// dishes and 2 selected shows (2/15).
    /// </summary>
    private void BindDishTypes() {
      foreach (var type in smallTypes) {
        if (type.DishType.DishTypeId == 0) {
          type.TotalDishCount = allDishes.Count;
          type.CheckedDishCount = selectedDishes.Count;
        } else {
          type.TotalDishCount = allDishes.Where(d => d.Dish.DishTypeId == type.DishType.DishTypeId).Count();
          type.CheckedDishCount = selectedDishes.Where(d => d.Dish.Dish.DishTypeId == type.DishType.DishTypeId).Count();
        }
      }
    }

    /// <summary>
    /// OldIndex and NewIndex are positions in the rendered list, which is drawn in SortIndex order.
    /// They are applied to selectedDishes by list position, so this relies on the list order
    /// matching the rendered order. Example: [A, B, C] with old 0 and new 2 becomes [B, C, A],
    /// renumbered 1, 2, 3.
    /// </summary>
    Task OnSortChanged(SortableEvent ev) {
      var oldIndex = ev.OldIndex;
      var newIndex = ev.NewIndex;

      var old = selectedDishes[oldIndex];
      selectedDishes.RemoveAt(oldIndex);
      selectedDishes.Insert(newIndex, old);

      var indexx = 1;
      foreach (var d in selectedDishes) {
        d.SortIndex = indexx;
        indexx++;
      }

      return Task.CompletedTask;
    }

    /// <summary>
    /// Clicking the already highlighted category does nothing. While a keyword is present,
    /// SearchDish ignores the category, so a new choice changes only the highlight.
    /// </summary>
    private void SelectDishType(DisplaySmallDishTypeVModel type) {
      if (this.selectedSmallTypeId == type.DishType.DishTypeId) {
        return;
      }
      this.selectedSmallTypeId = type.DishType.DishTypeId;
      SearchDish();
    }

    /// <summary>
    /// Toggles one dish. An already selected dish is removed and any other dish is appended while
    /// fewer than MAX_DISH_COUNT are selected. The same handler serves both the dish grid and the
    /// delete button in the selected list.
    /// </summary>
    private void SelectDish(DishViewModel dish) {
      // Matching is by DishId, not by reference, so the delete button in the selected list and the
      // grid cell reach the same entry.
      if (selectedDishes.Any(t => t.Dish.Dish.DishId == dish.Dish.DishId)) {
        selectedDishes.RemoveAll(t => t.Dish.Dish.DishId == dish.Dish.DishId);
      } else if (selectedDishes.Count >= MAX_DISH_COUNT) {
        // The selection is left unchanged, and BindDishTypes still runs.
        AlertDialog.ShowErrorMessage($"最多只能设置{MAX_DISH_COUNT}个菜品");
      } else {
        // The new entry sits last in selectedDishes and takes the current highest SortIndex. The
        // stable OrderBy in the render then keeps it after existing entries with that value.
        selectedDishes.Add(new DisplaySelectedDishVModel() { Dish = dish, SortIndex = selectedDishes.IsNullOrEmpty() ? 1 : selectedDishes.Max(t => t.SortIndex) });
      }

      BindDishTypes();
    }

    /// <summary>
    /// Does nothing if the dish is not selected. Otherwise it moves the entry to the front and
    /// renumbers the whole list from 0, so list order and SortIndex agree again.
    /// </summary>
    private void TopDish(DishViewModel dish) {
      var findDish = selectedDishes.FirstOrDefault(t => t.Dish.Dish.DishId == dish.Dish.DishId);
      if (findDish == null) {
        return;
      }

      selectedDishes.Remove(findDish);
      selectedDishes.Insert(0, findDish);

      var index = 0;
      foreach (var d in selectedDishes) {
        d.SortIndex = index;
        index++;
      }

      BindDishTypes();
    }

    /// <summary>
    /// Removes every selection, including those outside the current filter. The counts are then
    /// reset through BindDishTypes.
    /// </summary>
    private void ClearAllSelect() {
      selectedDishes.Clear();
      BindDishTypes();
    }

    private void OnKeywordChanged() {
      SearchDish();
    }

    /// <summary>
    /// Acts only on the dishes in the current grid, so the active keyword or category limits its
    /// reach. Turning it off leaves selections that are outside the filter untouched.
    /// </summary>
    private Task OnSelectedAllChanged(bool v) {
      if (v) {
        bool isShowError = false;
        foreach (var dish in displayDishes.SelectMany(t => t)) {
          // The cap check runs before every visible dish, including ones already selected.
          // Example: 48 selected and 5 unselected visible dishes adds 2, then stops and shows the
          // error.
          if (selectedDishes.Count >= MAX_DISH_COUNT) {
            isShowError = true;
            break;
          }
          if (!selectedDishes.Any(t => t.Dish.Dish.DishId == dish.Dish.DishId)) {
            selectedDishes.Add(new DisplaySelectedDishVModel() { Dish = dish, SortIndex = selectedDishes.IsNullOrEmpty() ? 1 : selectedDishes.Max(t => t.SortIndex) });
          }
        }

        if (isShowError) {
          AlertDialog.ShowErrorMessage($"已超出最大可选{MAX_DISH_COUNT}个菜品，可能部分菜品添加失败");
        }
      } else {
        foreach (var dish in displayDishes.SelectMany(t => t)) {
          selectedDishes.RemoveAll(t => t.Dish.Dish.DishId == dish.Dish.DishId);
        }
      }

      BindDishTypes();
      // Needed because the Switch callback is passed as a plain Func rather than an EventCallback,
      // so no re-render is triggered automatically.
      StateHasChanged();
      return Task.CompletedTask;
    }

    /// <summary>
    /// A keyword takes precedence over the category. With a keyword, all dishes are searched
    /// regardless of selectedSmallTypeId.
    /// </summary>
    private void SearchDish() {
      IEnumerable<DishViewModel> list = allDishes.AsEnumerable();
      if (!keyword.IsNullOrWhiteSpace()) {
        // Trimming writes back to keyword, so the bound input receives the trimmed text on the
        // next render.
        keyword = keyword.Trim();
        // A dish matches if the keyword appears, ignoring case, in its name, alias, serial,
        // mnemonic code, or the CommonUtil.ToFirstChineseSpell form of its name.
        list = list.Where(d => d.Dish.DishName.Contains(keyword, StringComparison.OrdinalIgnoreCase) || d.Dish.DishAlias.Contains(keyword, StringComparison.OrdinalIgnoreCase) || d.Dish.DishSerial.Contains(keyword, StringComparison.OrdinalIgnoreCase) || CommonUtil.ToFirstChineseSpell(d.Dish.DishName).Contains(keyword, StringComparison.CurrentCultureIgnoreCase) || d.Dish.MnemonicCode.Contains(keyword, StringComparison.OrdinalIgnoreCase));
      } else if (this.selectedSmallTypeId > 0) {
        list = list.Where(d => d.Dish.DishTypeId == this.selectedSmallTypeId);
      }

      // cols (7) is passed as the block size. The rows replace displayDishes wholesale, so the
      // grid always reflects the latest filter.
      displayDishes = list.ToList().GetBlockList(cols);
    }

    /// <summary>
    /// Saves the ids in SortIndex order into a clone of the device's local config. Only the named
    /// property is passed to SavePosConfigAsync. The dialog closes only after the save and the info
    /// message complete.
    /// </summary>
    public async override Task Submit() {

      await InvokeInLoadingWithLoadingTimer(async () => {
        var dishIds = selectedDishes.OrderBy(t => t.SortIndex).Select(t => t.Dish.Dish.DishId).ToList();
        if (OrderType == 1) {
          var config = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
          config.SnackOftenDishIds = dishIds;
          await new PosConfigService().SavePosConfigAsync(WindowsHelper.GetDeviceSn(), config, nameof(config.SnackOftenDishIds));
        } else {
          var config = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
          config.StandardOftenDishIds = dishIds;
          await new PosConfigService().SavePosConfigAsync(WindowsHelper.GetDeviceSn(), config, nameof(config.StandardOftenDishIds));
        }

        await AlertDialog.ShowInfoMessage("保存成功！");
        await Close(DialogResult.Close);
      }, "加载中，请稍候...");
    }

    /// <summary>
    /// Sequence numbers are fixed per source position, as Blazor's diffing expects. New elements
    /// need their own unique numbers rather than reusing existing ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
      __builder.OpenElement(0, "div");
      __builder.AddAttribute(1, "class", "m-modal set-often-order-dish-modal");
      __builder.AddAttribute(2, "data-flag", "SetOftenOrderDishDialog");
      __builder.AddAttribute(3, "b-hh3hbm2vse");
      __builder.OpenElement(4, "div");
      __builder.AddAttribute(5, "class", "m-modal__header");
      __builder.AddAttribute(6, "b-hh3hbm2vse");
      __builder.OpenElement(7, "div");
      __builder.AddAttribute(8, "class", "m-modal__title");
      __builder.AddAttribute(9, "b-hh3hbm2vse");
      // The title follows OrderType, matching the list that Submit writes.
      __builder.AddContent(10, OrderType == 1 ? "设置快餐常点菜" : "设置正餐常点菜");
      __builder.CloseElement();
      __builder.AddMarkupContent(11, "\r\n\r\n        ");
      __builder.OpenElement(12, "div");
      __builder.AddAttribute(13, "class", "set-often-order-dish-modal__search");
      __builder.AddAttribute(14, "b-hh3hbm2vse");
      __builder.OpenElement(15, "div");
      __builder.AddAttribute(16, "class", "m-modal-search");
      __builder.AddAttribute(17, "b-hh3hbm2vse");
      __builder.AddMarkupContent(18, "<div class=\"m-modal-search__prefix\" b-hh3hbm2vse><i class=\"iconfont icon-search\" b-hh3hbm2vse></i></div>\r\n                ");
      __builder.OpenElement(19, "div");
      __builder.AddAttribute(20, "class", "m-modal-search__content");
      __builder.AddAttribute(21, "b-hh3hbm2vse");
      __builder.OpenComponent<DallalinInput>(22);
      __builder.AddComponentParameter(23, "Class", "m-modal-search__dallalin-input");
      __builder.AddComponentParameter(24, "ForceDisabledAutoKeybord", true);
      __builder.AddComponentParameter(25, "MaxLength", 30);
      __builder.AddComponentParameter(26, "PlaceHolder", "菜品名称、编码、助记码");
      __builder.AddComponentParameter(27, "UseInputEvent", true);
      __builder.AddComponentParameter(28, "ShowKeyBoard", true);
      __builder.AddComponentParameter(29, "ShowClear", true);
      __builder.AddComponentParameter(30, "KeyBoardType", KeyBoardType.字母);
      __builder.AddComponentParameter(31, "KeyboardPosition", KeyboardPosition.ScreenBottomCenter);
      // Two-way binding: ValueChanged stores the new text in keyword and immediately re-filters
      // the grid.
      __builder.AddComponentParameter(32, "Value", keyword);
      __builder.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => {
        keyword = value;
        OnKeywordChanged();
      }));
      __builder.CloseComponent();
      __builder.CloseElement();
      __builder.AddMarkupContent(34, "\r\n                ");
      __builder.OpenElement(35, "button");
      __builder.AddAttribute(36, "class", "m-modal-search__btn");
      // Re-runs SearchDish with the current keyword without changing it.
      __builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnKeywordChanged));
      __builder.AddAttribute(38, "b-hh3hbm2vse");
      __builder.AddMarkupContent(39, "查询");
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.AddMarkupContent(40, "\r\n\r\n        ");
      __builder.OpenElement(41, "div");
      __builder.AddAttribute(42, "class", "m-modal__close-btn");
      // Closes without saving. The footer cancel button does the same.
      __builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
      __builder.AddAttribute(44, "b-hh3hbm2vse");
      __builder.AddMarkupContent(45, "<i class=\"iconfont icon-modal-close\" b-hh3hbm2vse></i>");
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.AddMarkupContent(46, "\r\n\r\n    ");
      __builder.OpenElement(47, "div");
      __builder.AddAttribute(48, "class", "m-modal__body set-often-order-dish-modal__body");
      __builder.AddAttribute(49, "b-hh3hbm2vse");
      __builder.OpenElement(50, "div");
      __builder.AddAttribute(51, "class", "grid-layout");
      __builder.AddAttribute(52, "b-hh3hbm2vse");
      __builder.OpenElement(53, "div");
      __builder.AddAttribute(54, "class", "grid-layout__item");
      __builder.AddAttribute(55, "b-hh3hbm2vse");
      __builder.OpenElement(56, "div");
      __builder.AddAttribute(57, "class", "panel");
      __builder.AddAttribute(58, "b-hh3hbm2vse");
      __builder.AddMarkupContent(59, "<div class=\"panel__header\" b-hh3hbm2vse><div class=\"panel__title-row\" b-hh3hbm2vse><div class=\"panel__title\" b-hh3hbm2vse>菜品分类</div></div></div>\r\n                    ");
      __builder.OpenElement(60, "div");
      __builder.AddAttribute(61, "class", "panel__body");
      __builder.AddAttribute(62, "b-hh3hbm2vse");
      __builder.OpenElement(63, "div");
      __builder.AddAttribute(64, "class", "category");
      __builder.AddAttribute(65, "b-hh3hbm2vse");
      // Highlights the row whose id equals selectedSmallTypeId. At start that is the "all" row,
      // because both values are 0.
      foreach (var dishType in smallTypes) {
        __builder.OpenElement(66, "div");
        __builder.AddAttribute(67, "class", "category__item " + (selectedSmallTypeId == dishType.DishType.DishTypeId ? "selected" : ""));
        __builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectDishType(dishType)));
        __builder.AddAttribute(69, "b-hh3hbm2vse");
        __builder.OpenElement(70, "span");
        __builder.AddAttribute(71, "b-hh3hbm2vse");
        __builder.AddContent(72, dishType.DishType.DishTypeName);
        __builder.CloseElement();
        __builder.AddMarkupContent(73, "\r\n                                    ");
        __builder.OpenElement(74, "span");
        __builder.AddAttribute(75, "b-hh3hbm2vse");
        __builder.AddContent(76, "(");
        // Shows the counts last computed by BindDishTypes, not live values.
        __builder.AddContent(77, dishType.CheckedDishCount);
        __builder.AddContent(78, "/");
        __builder.AddContent(79, dishType.TotalDishCount);
        __builder.AddContent(80, ")");
        __builder.CloseElement();
        __builder.CloseElement();
      }
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.AddMarkupContent(81, "\r\n\r\n            ");
      __builder.OpenElement(82, "div");
      __builder.AddAttribute(83, "class", "grid-layout__item");
      __builder.AddAttribute(84, "b-hh3hbm2vse");
      __builder.OpenElement(85, "div");
      __builder.AddAttribute(86, "class", "panel");
      __builder.AddAttribute(87, "b-hh3hbm2vse");
      __builder.OpenElement(88, "div");
      __builder.AddAttribute(89, "class", "panel__header");
      __builder.AddAttribute(90, "b-hh3hbm2vse");
      __builder.OpenElement(91, "div");
      __builder.AddAttribute(92, "class", "panel__title-row");
      __builder.AddAttribute(93, "b-hh3hbm2vse");
      __builder.OpenElement(94, "div");
      __builder.AddAttribute(95, "class", "panel__title-row-control");
      __builder.AddAttribute(96, "b-hh3hbm2vse");
      __builder.AddMarkupContent(97, "<span class=\"panel__title\" b-hh3hbm2vse>选择菜品</span>\r\n                                ");
      __builder.OpenElement(98, "span");
      __builder.AddAttribute(99, "class", "panel__desc");
      __builder.AddAttribute(100, "b-hh3hbm2vse");
      __builder.AddMarkupContent(101, "说明：最多只能设置");
      __builder.AddContent(102, MAX_DISH_COUNT);
      __builder.AddMarkupContent(103, "个菜品，已设置");
      __builder.AddContent(104, selectedDishes.Count);
      __builder.AddMarkupContent(105, "个");
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.AddMarkupContent(106, "\r\n                            ");
      __builder.OpenElement(107, "div");
      __builder.AddAttribute(108, "class", "panel__enable");
      __builder.AddAttribute(109, "b-hh3hbm2vse");
      __builder.AddMarkupContent(110, "<span b-hh3hbm2vse>全选</span>\r\n                                ");
      __builder.OpenComponent<Switch>(111);
      // Evaluated on every render, so the switch follows any selection change made elsewhere.
      __builder.AddComponentParameter(112, "Value", isSelectedAll);
      __builder.AddComponentParameter(113, "OnValueChanged", new Func<bool, Task>(v => OnSelectedAllChanged(v)));
      __builder.CloseComponent();
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.AddMarkupContent(114, "\r\n\r\n                    ");
      __builder.OpenElement(115, "div");
      __builder.AddAttribute(116, "class", "panel__body panel__body--padding");
      __builder.AddAttribute(117, "b-hh3hbm2vse");
      // Built once per render so that each grid cell's selected check is a set lookup.
      var selectedDishHashSet = selectedDishes.Select(t => t.Dish.Dish.DishId).ToHashSet();
      // The region isolates the nested loop's sequence numbers from the surrounding markup.
      __builder.OpenRegion(118);
      foreach (var rowItems in displayDishes) {
        __builder.OpenElement(121, "div");
        __builder.AddAttribute(122, "class", "dish-list");
        __builder.AddAttribute(123, "b-hh3hbm2vse");
        foreach (var item in rowItems) {
          __builder.OpenElement(124, "div");
          __builder.AddAttribute(125, "class", "dish-list__item " + (selectedDishHashSet.Contains(item.Dish.DishId) ? "selected" : ""));
          // Each cell toggles its dish through SelectDish. The cap and the removal logic therefore
          // apply here too.
          __builder.AddAttribute(126, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectDish(item)));
          __builder.AddAttribute(127, "b-hh3hbm2vse");
          __builder.OpenElement(128, "div");
          __builder.AddAttribute(129, "class", "dish-list__item-name");
          __builder.AddAttribute(130, "b-hh3hbm2vse");
          __builder.AddContent(131, item.Dish.DishName);
          __builder.CloseElement();
          __builder.CloseElement();
        }
        __builder.CloseElement();
      }
      __builder.CloseRegion();
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.AddMarkupContent(132, "\r\n\r\n            ");
      __builder.OpenElement(133, "div");
      __builder.AddAttribute(134, "class", "grid-layout__item");
      __builder.AddAttribute(135, "b-hh3hbm2vse");
      __builder.OpenElement(136, "div");
      __builder.AddAttribute(137, "class", "panel");
      __builder.AddAttribute(138, "b-hh3hbm2vse");
      __builder.OpenElement(139, "div");
      __builder.AddAttribute(140, "class", "panel__header");
      __builder.AddAttribute(141, "b-hh3hbm2vse");
      __builder.OpenElement(142, "div");
      __builder.AddAttribute(143, "class", "panel__title-row");
      __builder.AddAttribute(144, "b-hh3hbm2vse");
      __builder.OpenElement(145, "div");
      __builder.AddAttribute(146, "class", "panel__title-row-control");
      __builder.AddAttribute(147, "b-hh3hbm2vse");
      __builder.OpenElement(148, "span");
      __builder.AddAttribute(149, "class", "panel__title");
      __builder.AddAttribute(150, "b-hh3hbm2vse");
      __builder.AddMarkupContent(151, "已选菜品(");
      __builder.AddContent(152, selectedDishes?.Count);
      __builder.AddContent(153, ")");
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.AddMarkupContent(154, "\r\n                            ");
      __builder.OpenElement(155, "button");
      __builder.AddAttribute(156, "class", "m-btn m-btn--xs m-btn--default");
      __builder.AddAttribute(157, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearAllSelect));
      __builder.AddAttribute(158, "b-hh3hbm2vse");
      __builder.AddMarkupContent(159, "清空已选");
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.AddMarkupContent(160, "\r\n\r\n                    ");
      __builder.OpenElement(161, "div");
      __builder.AddAttribute(162, "class", "panel__body");
      __builder.AddAttribute(163, "b-hh3hbm2vse");
      __builder.OpenComponent<SortableList>(164);
      __builder.AddComponentParameter(165, "class", "dish-drop j-mouse-y-scroll");
      __builder.AddComponentParameter(166, "Option", _option);
      __builder.AddComponentParameter(167, "OnUpdate", new Func<SortableEvent, Task>(OnSortChanged));
      __builder.AddAttribute(168, "ChildContent", (RenderFragment)((__builder2) => {
        __builder2.OpenElement(169, "div");
        __builder2.AddAttribute(170, "class", "dish-drop__list");
        __builder2.AddAttribute(171, "b-hh3hbm2vse");
        int index = 0;
        // Renders in SortIndex order. index counts render positions and is used only to hide the
        // top button on the first item.
        foreach (var item in selectedDishes.OrderBy(t => t.SortIndex)) {
          __builder2.OpenElement(172, "div");
          __builder2.AddAttribute(173, "class", "dish-drop__item");
          __builder2.AddAttribute(174, "b-hh3hbm2vse");
          // The key combines the dish id and SortIndex. After any renumbering, the affected items
          // get new keys and are rebuilt instead of reused.
          __builder2.SetKey($"{item.Dish.Dish.DishId}_{item.SortIndex}");
          __builder2.OpenElement(175, "div");
          __builder2.AddAttribute(176, "class", "dish-drop__control");
          __builder2.AddAttribute(177, "b-hh3hbm2vse");
          __builder2.OpenElement(178, "div");
          __builder2.AddAttribute(179, "class", "dish-drop__name drag-handle");
          __builder2.AddAttribute(180, "b-hh3hbm2vse");
          __builder2.AddMarkupContent(181, "<i class=\"dish-drop__icon iconfont icon-drop\" b-hh3hbm2vse></i>\r\n                                                    ");
          __builder2.OpenElement(182, "span");
          __builder2.AddAttribute(183, "b-hh3hbm2vse");
          __builder2.AddContent(184, item.Dish.Dish.DishName);
          __builder2.CloseElement();
          __builder2.CloseElement();
          __builder2.CloseElement();
          __builder2.AddMarkupContent(185, "\r\n\r\n                                            ");
          __builder2.OpenElement(186, "div");
          __builder2.AddAttribute(187, "class", "dish-drop__btns");
          __builder2.AddAttribute(188, "b-hh3hbm2vse");
          // The first item is already on top, so it gets no move-to-top button.
          if (index > 0) {
            __builder2.OpenElement(189, "button");
            __builder2.AddAttribute(190, "class", "dish-drop__btn");
            __builder2.AddAttribute(191, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TopDish(item.Dish)));
            __builder2.AddAttribute(192, "b-hh3hbm2vse");
            __builder2.AddMarkupContent(193, "<i class=\"iconfont icon-top dish-drop__icon\" b-hh3hbm2vse></i>");
            __builder2.CloseElement();
          }
          __builder2.OpenElement(194, "button");
          __builder2.AddAttribute(195, "class", "dish-drop__btn");
          // The dish is selected here, so SelectDish takes its removal branch.
          __builder2.AddAttribute(196, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectDish(item.Dish)));
          __builder2.AddAttribute(197, "b-hh3hbm2vse");
          __builder2.AddMarkupContent(198, "<i class=\"iconfont icon-shanchu dish-drop__icon\" b-hh3hbm2vse></i>");
          __builder2.CloseElement();
          __builder2.CloseElement();
          __builder2.CloseElement();
          index++;
        }
        __builder2.CloseElement();
      }));
      __builder.CloseComponent();
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.AddMarkupContent(199, "\r\n    ");
      __builder.OpenElement(200, "div");
      __builder.AddAttribute(201, "class", "m-modal__footer");
      __builder.AddAttribute(202, "b-hh3hbm2vse");
      __builder.OpenElement(203, "div");
      __builder.AddAttribute(204, "class", "m-modal__btns m-modal__btns--avg");
      __builder.AddAttribute(205, "b-hh3hbm2vse");
      __builder.OpenElement(206, "button");
      __builder.AddAttribute(207, "class", "m-modal__btn m-modal__btn--default");
      __builder.AddAttribute(208, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
      __builder.AddAttribute(209, "b-hh3hbm2vse");
      __builder.AddMarkupContent(210, "取消");
      __builder.CloseElement();
      __builder.AddMarkupContent(211, "\r\n            ");
      __builder.OpenElement(212, "button");
      __builder.AddAttribute(213, "class", "m-modal__btn m-modal__btn--primary");
      // Saving runs Submit, which also closes the dialog on success.
      __builder.AddAttribute(214, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
      __builder.AddAttribute(215, "b-hh3hbm2vse");
      __builder.AddMarkupContent(216, "保存");
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.CloseElement();
      __builder.CloseElement();
    }
  }
}
