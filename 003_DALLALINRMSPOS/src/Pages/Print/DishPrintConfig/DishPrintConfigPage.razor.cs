/*
 * Shows a Blazor POS page that lists dishes with the print schemes and printers that apply to
 * each, and opens a dialog to change them for one dish or for a checked batch. InitData reads the
 * shared DataCache and the printer list into the category menus, the dropdown items and
 * allDishVModel. GetDishConfig narrows that list by the active category tab and the search text
 * into dishVModels. GetShowDishViewModel narrows dishVModels again at render time by scheme,
 * printer and set/unset status. After a dialog returns Yes the page rebuilds through InitData and
 * then GetDishConfig, which must run in that order because the second reads what the first builds.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Helpers;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SqlSugar;
using System.Linq;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Models.Entitys;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Print.DishPrintConfig;

public class DishPrintConfigPage : BasePage
{
    /// <summary>
    /// Print schemes from the cache with the Kitchen type removed; InitData also matches each dish
    /// against this list to build its TicketOuts.
    /// </summary>
    private List<TicketOutVModel> ticketOutModels = [];

    /// <summary>
    /// Sub-category menu entries. Empty sub-categories are dropped and an id-0 "all" entry sits
    /// first.
    /// </summary>
    private List<DishTypeViewModel> dishSubTypeVModels = [];

    /// <summary>
    /// Top-level category menu entries, built the same way as the sub-category list with an id-0
    /// "all" entry first.
    /// </summary>
    private List<DishTypeViewModel> dishTypeVModels = [];

   /// <summary>
   /// dishVModels is allDishVModel after the category and text filters; allDishVModel holds every
   /// dish built by InitData and is where checkbox state is read for batch setting.
   /// </summary>
   private List<DishViewModel> dishVModels = [];
   private List<DishViewModel> allDishVModel = [];
   /// <summary>
   /// Category ids 0 mean no category filter. Each tab keeps its own id, so switching tabs does not
   /// reset the other.
   /// </summary>
   private long searchDishSubTypeId;
   private long searchDishTypeId;
   /// <summary>
   /// Status tab: 0 shows all, 1 shows dishes with a print scheme and 2 shows dishes without one,
   /// as GetShowDishViewModel applies them.
   /// </summary>
   private int printSetStatus = 0;
   /// <summary>
   /// 0 selects the sub-category menu, 1 the top-level category menu.
   /// </summary>
   private int dishTypeTab = 0;
   
   private List<SelectedItem> ticketOutList = [];
   private List<SelectedItem> printerSelectedList = [];
   private List<PrinterViewModel> allPrinter = [];
   /// <summary>
   /// -1 matches the "全部" items that InitData puts first in both dropdowns, so no scheme or printer
   /// filter applies at first.
   /// </summary>
   private long searchTicketOutId = -1;
   private long searchPrinterId = -1;
   private string searchText = "";

   /// <summary>
   /// Shared by the scheme and printer dropdowns. It only re-renders, because those two filters are
   /// applied in GetShowDishViewModel while the tree is built, not stored in dishVModels.
   /// </summary>
   private async Task SearchTicketOutIdChange()
   {
       StateHasChanged();
       await Task.CompletedTask;
   }
   
   /// <summary>
   /// The text filter lives in GetDishConfig, so the list has to be rebuilt when searchText
   /// changes.
   /// </summary>
   private async Task OnSearchTextChanged()
   {
       dishVModels = GetDishConfig();
       await Task.CompletedTask;
   }
   
   /// <summary>
   /// Every category click rebuilds dishVModels from allDishVModel, so earlier filters never pile
   /// up.
   /// </summary>
   private void OnDishTypeTabClick(int tab)
   {
       dishTypeTab = tab;
       dishVModels = GetDishConfig();
   }
   private void OnDishSubTypeClick(long dishTypeId)
   {
       searchDishSubTypeId = dishTypeId;
       dishVModels = GetDishConfig();
   }
   
   private void OnDishTypeClick(long dishTypeId)
   {
       searchDishTypeId = dishTypeId;
       dishVModels = GetDishConfig();
   }
   
   private bool isBatch = false;
   
   /// <summary>
   /// Turning batch mode off clears IsChecked on every dish, hidden ones included, so no stale
   /// check remains for OnBatchSetClick to collect.
   /// </summary>
   private void OnBatchClick()
   {
       isBatch = !isBatch;
       if (!isBatch)
       {
           foreach (var t in allDishVModel)
           {
               t.IsChecked = false;
           }   
       }
   }
   
   private async Task OnSetConfigClick(long dishId)
   {
       // Single-dish mode passes "DishId"; OnBatchSetClick opens the same dialog with "DishIdDics"
       // instead.
       var option = new DialogCompOption
       {
           FullScreen = true,
           ModalClass = "m-bs-fullscreen-modal",
           Title = "",
           ComponentParamters = new Dictionary<string, object?>()
           {
               { "DishId", dishId }
           }
       };  
       // When the dialog returns Yes, the page data is rebuilt so the row shows its new printers
       // and schemes.
       var rs = await AlertDialog.ShowDialog<ChoiceDishTicketOutDialog, BootstrapBlazor.Components.DialogResult>(option);
       if (rs == BootstrapBlazor.Components.DialogResult.Yes)
       {
           await InitData();
           dishVModels = GetDishConfig();
           StateHasChanged();
       }
   }

   /// <summary>
   /// The row checkbox ignores the value it reports and flips the flag, so the flag and the box
   /// stay in step only while every change goes through here or MultipleSelectItem.
   /// </summary>
   private void CheckDish(DishViewModel dishVModel)
   {
       dishVModel.IsChecked = !dishVModel.IsChecked;
   }
   
   /// <summary>
   /// InitData must finish first, since GetDishConfig filters the allDishVModel that InitData
   /// fills.
   /// </summary>
   protected override async Task OnInitializedAsync()
   {
       await InitData();
       dishVModels = GetDishConfig();
       await base.OnInitializedAsync();
   }

   /// <summary>
   /// Collects checks from allDishVModel, not the visible rows, so dishes checked and then hidden
   /// by a filter are still sent. ToDictionary throws if two checked dishes share a DishId.
   /// </summary>
   private async Task OnBatchSetClick()
   {
       var dishDics = allDishVModel.Where(x => x.IsChecked).ToDictionary(x => x.DishId, x => x.DishName);
       if (dishDics.Count == 0)
       {
           await AlertDialog.ShowErrorMessage("请选择要关联的商品");
           return;
       }
       var option = new DialogCompOption
       {
           Title = "",
           FullScreen = true,
           ModalClass = "m-bs-fullscreen-modal",
           ComponentParamters = new Dictionary<string, object?>()
           {
               { "DishIdDics", dishDics }
           }
       };  
       var rs = await AlertDialog.ShowDialog<ChoiceDishTicketOutDialog, BootstrapBlazor.Components.DialogResult>(option);
       // On Yes the batch flag is cleared and the data reloaded, the same rebuild as after a
       // single-dish dialog.
       if (rs == BootstrapBlazor.Components.DialogResult.Yes)
       {
           await AlertDialog.ShowInfoMessage("保存成功");
           isBatch = false;
           await InitData();
           dishVModels = GetDishConfig();
           StateHasChanged();
       }
   }
   
   /// <summary>
   /// 多选复选框
   /// </summary>
   private async Task MultipleSelectItem(bool state)
   {
       // Only rows that pass the current status tab and both dropdowns change. Rows hidden by
       // those filters keep their checks, which OnBatchSetClick still reads.
       foreach (var t in GetShowDishViewModel(printSetStatus))
       {
           t.IsChecked = state;
       }
       StateHasChanged();
       await Task.CompletedTask;
   }
   
   /// <summary>
   /// Called on every render, four times: once for each status-tab count and once for the table
   /// rows. Any setStatus other than 1 or 2 gets the plain dropdown filtering.
   /// </summary>
   private List<DishViewModel> GetShowDishViewModel(int setStatus)
   {
       // WhereIF is SqlSugar's conditional filter: it applies the predicate only when its first
       // argument is true, so a -1 dropdown adds no condition.
       var dishVModelList = dishVModels
           .WhereIF(searchTicketOutId > 0, x => x.TicketOuts.Exists(w => w.TicketOutId == searchTicketOutId))
           .WhereIF(searchPrinterId > 0, x => x.PrinterIds.Contains(searchPrinterId))
           .ToList();
       // Status 1 without a chosen scheme keeps dishes that have at least one scheme; with scheme
       // 5 chosen, it keeps only dishes whose TicketOuts include 5.
       if (setStatus == 1)
       {
           dishVModelList = dishVModels.WhereIF(searchTicketOutId > 0, x => x.TicketOuts.Exists(w => w.TicketOutId == searchTicketOutId))
               .WhereIF(searchTicketOutId <=0,x => x.TicketOuts?.Count > 0)
               .WhereIF(searchPrinterId > 0,x => x.PrinterIds.Contains(searchPrinterId))
               .WhereIF(searchPrinterId <= 0,x => !x.PrinterIds.Contains(searchPrinterId))
               .ToList();
       }
       else if (setStatus == 2)
       {
           // Status 2 is the complement per scheme. With scheme 7 chosen, a dish with schemes [5]
           // is shown as unset for 7; with no scheme chosen, only dishes whose TicketOuts is empty
           // or null are kept.
           dishVModelList = dishVModels.WhereIF(searchTicketOutId > 0, x => !x.TicketOuts.Exists(w => w.TicketOutId == searchTicketOutId))
               .WhereIF(searchTicketOutId <=0,x => (x.TicketOuts?.Count ?? 0) == 0)
               .WhereIF(searchPrinterId > 0,x => x.PrinterIds.Contains(searchPrinterId))
               .WhereIF(searchPrinterId <= 0,x => !x.PrinterIds.Contains(searchPrinterId))
               .ToList();
       }
       return dishVModelList;
   }

   /// <summary>
   /// Rebuilds every list the page shows from DataCache and PrintService. Each call replaces the
   /// view models, so it must be followed by GetDishConfig before dishVModels matches the new data.
   /// </summary>
   private async Task InitData()
  {
     // The whole rebuild runs as one delegate passed to the base page's Invoke.
     await Invoke(async () =>
      {
          // Types with a positive ParentId are treated as sub-categories; only dishes with
          // DishProperty 1 are listed.
          var dishSubTypeInfos = DataCache.Instance.DishTypes.Where(x => x.ParentId > 0).ToList();
          var dishInfos = DataCache.Instance.Dishes.Where(x => x.DishProperty == 1).ToList();
          ticketOutModels = DataCache.Instance.TicketOutModels;
          allPrinter = await PrintService.GetAllPrinterList();
          // Where with ToList builds a new list, so the cached list that was first assigned is not
          // changed.
          ticketOutModels = ticketOutModels.Where(x => x.TicketOut.TicketOutType != RomTicketOutType.Kitchen).ToList();
          ticketOutList = [];
          foreach (var item in ticketOutModels)
          {
              ticketOutList.Add(new SelectedItem() { Text = item.TicketOut.TicketOutName, Value = item.TicketOut.TicketOutId.ToString() });
          }
          // The "全部" item's value "-1" is the id the filters treat as no selection.
          ticketOutList.Insert(0, new SelectedItem() { Text = "全部", Value = "-1" });
          
          printerSelectedList = allPrinter.Select(x => new SelectedItem() { Text = x.PrinterName, Value = $"{x.PrinterId}" })
              .ToList();
          printerSelectedList.Insert(0, new SelectedItem() { Text = "全部", Value = "-1" });
          // A sub-category's count is the number of listed dishes whose DishTypeId equals its id.
          dishSubTypeVModels = dishSubTypeInfos.Select(x => new DishTypeViewModel()
          {
              DishTypeId = x.DishTypeId,
              DishTypeName = x.DishTypeName,
              DishCount = dishInfos.Where(w => w.DishTypeId == x.DishTypeId).Count() 
          }).ToList();

          // Empty menus are removed before the "all" entry is added, so its count is the sum over
          // the non-empty ones. Its id 0 is what GetDishConfig reads as no filter.
          dishSubTypeVModels.RemoveAll(x => x.DishCount == 0);
          dishSubTypeVModels.Insert(0, new DishTypeViewModel()
          {
              DishTypeId = 0,
              DishTypeName = "全部",
              DishCount = dishSubTypeVModels.Sum(x => x.DishCount)
          });
          // A top-level count includes only dishes that sit in one of its sub-categories. Parent
          // 10 with subtypes 11 (3 dishes) and 12 (0 dishes) gets 3, and a dish filed directly
          // under 10 is not counted.
          dishTypeVModels = DataCache.Instance.DishTypes.Where(x => x.ParentId == 0).Select(x => new DishTypeViewModel()
          {
              DishTypeId = x.DishTypeId,
              DishTypeName = x.DishTypeName,
              DishCount = dishInfos.Where(t => dishSubTypeInfos.Where(w => x.DishTypeId == w.ParentId).Select(c => c.DishTypeId).Contains(t.DishTypeId)).Count()
          }).ToList();
          
          dishTypeVModels.RemoveAll(x => x.DishCount == 0);
          dishTypeVModels.Insert(0, new DishTypeViewModel()
          {
              DishTypeId = 0,
              DishTypeName = "全部",
              DishCount = dishTypeVModels.Sum(x => x.DishCount)
          });

          var dishRequestMaps = DataCache.Instance.DishRequestMaps;
          List<DishViewModel> dishViewModelList = [];
          if (dishInfos.Count > 0)
          {
              // Each dish's request ids are looked up from DishRequestMaps first, so the scheme
              // match below can test them. DishTypeId falls back to 0 when the dish's type is not
              // a known sub-category. MnemonicCode is lowercased for the search. A scheme applies
              // when its DishMappingType is 0 or a detail's DataId equals the dish id, its type id
              // or one of its request ids. A TicketType 401 config sets the split tag, 400 the
              // total tag, and the Print type the label tag.
              dishViewModelList = dishInfos.Select(x => new
                  {
                      x,
                      dishRequestIds = dishRequestMaps.Where(w => w.DishId == x.DishId).Select(c => c.RequestId)
                  }).Select(c => new DishViewModel()
                  {
                      DishSubTypeId = c.x.DishTypeId,
                      DishTypeId = dishSubTypeInfos.FirstOrDefault(t => t.DishTypeId == c.x.DishTypeId)?.ParentId ?? 0,
                      DishId = c.x.DishId,
                      DishName = c.x.DishName,
                      DishSerial = c.x.DishSerial,
                      MnemonicCode = c.x.MnemonicCode.ToLower(),
                      TicketOuts = ticketOutModels.Where(x => x.TicketOut.DishMappingType == 0
                                                              || x.TicketOutDetails.Exists(t => t.DataId == c.x.DishId)
                                                              || x.TicketOutDetails.Exists(t => t.DataId == c.x.DishTypeId)
                                                              || x.TicketOutDetails.Exists(t =>
                                                                  c.dishRequestIds.Contains(t.DataId))
                      ).Select(x =>
                          new TicketOutVmodel()
                          {
                              TicketOutId = x.TicketOut.TicketOutId,
                              TicketOutName = x.TicketOut.TicketOutName,
                              HaveSplitOrder = x.TicketOut.TicketConfigs.Exists(t => t.TicketType == 401),
                              HaveTotalOrder = x.TicketOut.TicketConfigs.Exists(t => t.TicketType == 400),
                              HaveLabelOrder = x.TicketOut.TicketOutType == RomTicketOutType.Print,
                          }).ToList()
                  }).ToList();
              if (dishViewModelList.Count > 0)
              {
                  // The distinct scheme ids across all dishes give the order in which each dish's
                  // own schemes are walked.
                  var ticketoutids = dishViewModelList.SelectMany(x => x.TicketOuts)
                      .Select(t => t.TicketOutId).Distinct().ToList();
                    foreach (var dishViewModel in dishViewModelList)
                    {
                        var printerList = new List<PrinterViewModel>();
                        // Adds every printer whose TicketOutIdList has one of this dish's schemes.
                        // A printer bound to both schemes 5 and 6 is added twice here, and the
                        // Distinct calls below reduce it to one name and one id.
                        foreach (var ticketOutId in ticketoutids.Where(id => dishViewModel.TicketOuts.Exists(t => t.TicketOutId == id)))
                        {
                            printerList.AddRange(allPrinter
                                .Where(x => x.TicketOutIdList.Contains(ticketOutId)).ToList());
                        }

                        // A dish with no scheme ends with an empty name string and an empty
                        // PrinterIds, which status 2 and the printer filter rely on.
                        var printerNameStrs = printerList.Select(x => x.PrinterName).Distinct().ToList();
                        dishViewModel.PrinterNameStr = string.Join("、", printerNameStrs);
                        dishViewModel.PrinterIds = printerList.Select(x => x.PrinterId).Distinct().ToList();
                    }
                   
              }
              

              // When no dish qualifies, this assignment is skipped and allDishVModel keeps what it
              // held before.
              allDishVModel = dishViewModelList;
          }
      });
  }

  /// <summary>
  /// Applies the category tab and the text filter to allDishVModel. Only the selection
  /// for the active tab is applied. Switching tabs keeps the other tab's id, and it comes back into
  /// effect when that tab is reselected.
  /// </summary>
  private List<DishViewModel> GetDishConfig()
  {
      List<DishViewModel> dishVModelList = [];
      // With no category or text filter, dishVModels ends up as the same list object as
      // allDishVModel, not a copy.
      dishVModelList = allDishVModel;
      if (dishTypeTab == 0)
      {
          var dishSubTypeId = searchDishSubTypeId;
          if (dishSubTypeId > 0)
          {
              dishVModelList = dishVModelList.Where(x => x.DishSubTypeId == dishSubTypeId).ToList();
          }
      }
      else
      {
          var dishTypeId = searchDishTypeId;
          if (dishTypeId > 0)
          {
              dishVModelList = dishVModelList.Where(x => x.DishTypeId == dishTypeId).ToList();
          }
      }
      
      // Name and serial matches are case-sensitive. The mnemonic match is not, because both the
      // stored code and the query are lowercased.
      var queryText = searchText;
      if (!string.IsNullOrWhiteSpace(queryText))
      {
          dishVModelList = dishVModelList.Where(x =>
              x.DishName.Contains(queryText) || x.DishSerial.Contains(queryText) ||
              x.MnemonicCode.Contains(queryText.ToLower())
          ).ToList();
      }
      return dishVModelList;
  }

  /// <summary>
  /// The sequence numbers are fixed per source position, as Blazor's diffing needs, so loop bodies
  /// reuse the same numbers for every item.
  /// </summary>
  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
      builder.OpenElement(0, "section");
      builder.AddAttribute(1, "class", "page print-config-page");
      builder.AddAttribute(2, "data-flag", "DishPrintConfigPage");
      builder.OpenElement(3, "main");
      builder.AddAttribute(4, "class", "page__main");

      builder.OpenElement(5, "div");
      builder.AddAttribute(6, "class", "page__main-left");
      builder.OpenElement(7, "div");
      builder.AddAttribute(8, "class", "type-tab");
      builder.OpenElement(9, "div");
      builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDishTypeTabClick(0)));
      builder.AddAttribute(11, "class", "type-tab__item " + (dishTypeTab == 0 ? "selected" : ""));
      // The tab label counts menu entries, including the "all" entry, not dishes: three non-empty
      // sub-categories show as 小类(4).
      builder.AddContent(12, $"小类({dishSubTypeVModels.Count})");
      builder.CloseElement();
      builder.OpenElement(13, "div");
      builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDishTypeTabClick(1)));
      builder.AddAttribute(15, "class", "type-tab__item " + (dishTypeTab == 1 ? "selected" : ""));
      builder.AddContent(16, $"大类({dishTypeVModels.Count})");
      builder.CloseElement();
      builder.CloseElement();

      builder.OpenElement(17, "div");
      builder.AddAttribute(18, "class", "type-menu");
      // Only the active tab's menu is rendered, and an entry is highlighted when its id equals
      // that tab's stored search id.
      if (dishTypeTab == 0)
      {
          foreach (var item in dishSubTypeVModels)
          {
              builder.OpenElement(19, "div");
              builder.AddAttribute(20, "class", "type-menu__item " + (searchDishSubTypeId == item.DishTypeId ? "selected" : ""));
              builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDishSubTypeClick(item.DishTypeId)));
              builder.OpenElement(22, "span");
              builder.AddContent(23, item.DishTypeName);
              builder.CloseElement();
              builder.OpenElement(24, "span");
              builder.AddAttribute(25, "class", "type-menu__total");
              builder.AddContent(26, $"{item.DishCount}");
              builder.CloseElement();
              builder.CloseElement();
          }
      }
      else
      {
          foreach (var item in dishTypeVModels)
          {
              builder.OpenElement(27, "div");
              builder.AddAttribute(28, "class", "type-menu__item " + (searchDishTypeId == item.DishTypeId ? "selected" : ""));
              builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDishTypeClick(item.DishTypeId)));
              builder.OpenElement(30, "span");
              builder.AddContent(31, item.DishTypeName);
              builder.CloseElement();
              builder.OpenElement(32, "span");
              builder.AddAttribute(33, "class", "type-menu__total");
              builder.AddContent(34, $"{item.DishCount}");
              builder.CloseElement();
              builder.CloseElement();
          }
      }
      builder.CloseElement();
      builder.CloseElement();

      builder.OpenElement(35, "div");
      builder.AddAttribute(36, "class", "page__main-right");
      builder.OpenElement(37, "div");
      builder.AddAttribute(38, "class", "config-container");
      builder.OpenElement(39, "div");
      builder.AddAttribute(40, "class", "config-container__header");

      builder.OpenElement(41, "div");
      builder.AddAttribute(42, "class", "config-form");
      builder.OpenElement(43, "div");
      builder.AddAttribute(44, "class", "config-form__cell");

      builder.OpenElement(45, "div");
      builder.AddAttribute(46, "class", "config-form__item");
      builder.AddMarkupContent(47, "<div class=\"config-form__label\">打印方案</div>");
      builder.OpenElement(48, "div");
      builder.AddAttribute(49, "class", "config-form__control");
      builder.OpenElement(50, "div");
      builder.AddAttribute(51, "class", "config-form__select");
      // The Select is bound by hand through Value, ValueChanged and ValueExpression. The items'
      // string values such as "-1" are matched to the long field.
      builder.OpenComponent<Select<long>>(52);
      builder.AddComponentParameter(53, "Items", ticketOutList);
      builder.AddComponentParameter(54, "Value", searchTicketOutId);
      // Storing the value and then calling the re-render helper is enough here, since the scheme
      // filter is read at render time.
      builder.AddComponentParameter(55, "ValueChanged", EventCallback.Factory.Create<long>(this, async value =>
      {
          searchTicketOutId = value;
          await SearchTicketOutIdChange();
      }));
      builder.AddComponentParameter(56, "ValueExpression", (System.Linq.Expressions.Expression<Func<long>>)(() => searchTicketOutId));
      builder.CloseComponent();
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();

      builder.OpenElement(57, "div");
      builder.AddAttribute(58, "class", "config-form__item");
      builder.AddMarkupContent(59, "<div class=\"config-form__label\">打印机</div>");
      builder.OpenElement(60, "div");
      builder.AddAttribute(61, "class", "config-form__control");
      builder.OpenElement(62, "div");
      builder.AddAttribute(63, "class", "config-form__select");
      builder.OpenComponent<Select<long>>(64);
      builder.AddComponentParameter(65, "Items", printerSelectedList);
      builder.AddComponentParameter(66, "Value", searchPrinterId);
      // The printer dropdown reuses the same re-render helper, because the printer filter is also
      // applied in GetShowDishViewModel.
      builder.AddComponentParameter(67, "ValueChanged", EventCallback.Factory.Create<long>(this, async value =>
      {
          searchPrinterId = value;
          await SearchTicketOutIdChange();
      }));
      builder.AddComponentParameter(68, "ValueExpression", (System.Linq.Expressions.Expression<Func<long>>)(() => searchPrinterId));
      builder.CloseComponent();
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();

      builder.OpenElement(69, "div");
      builder.AddAttribute(70, "class", "config-form__item");
      builder.AddMarkupContent(71, "<div class=\"config-form__label\">搜索</div>");
      builder.OpenElement(72, "div");
      builder.AddAttribute(73, "class", "config-form__control");
      builder.OpenComponent<DallalinInput>(74);
      builder.AddComponentParameter(75, "Class", "config-form__dallalin-input");
      builder.AddComponentParameter(76, "PlaceHolder", "首字母/助记码/菜品名称");
      builder.AddComponentParameter(77, "UseInputEvent", true);
      builder.AddComponentParameter(78, "ShowClear", true);
      builder.AddComponentParameter(79, "IsAutoFocus", true);
      builder.AddComponentParameter(80, "ShowKeyBoard", true);
      builder.AddComponentParameter(81, "Value", searchText);
      // UseInputEvent makes the text filter run on input as the user types.
      builder.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<string>(this, async value =>
      {
          searchText = value;
          await OnSearchTextChanged();
      }));
      builder.CloseComponent();
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();

      builder.AddMarkupContent(83, "<div class=\"config-form__item\"><button class=\"m-btn m-btn--md m-btn--primary\">查询</button></div>");
      builder.CloseElement();

      builder.OpenElement(84, "div");
      builder.AddAttribute(85, "class", "header-row");
      builder.OpenElement(86, "div");
      builder.AddAttribute(87, "class", "search-tab");
      builder.OpenElement(88, "div");
      builder.AddAttribute(89, "class", "search-tab__container");
      builder.OpenElement(90, "div");
      // Assigning printSetStatus inside an EventCallback is enough to re-render, because the
      // callback is created against this component.
      builder.AddAttribute(91, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => printSetStatus = 0));
      builder.AddAttribute(92, "class", "search-tab__item " + (printSetStatus == 0 ? "selected" : ""));
      // Each tab's count runs the full status filter under the current dropdowns, so the counts
      // change with the scheme and printer choices.
      builder.AddContent(93, $"全部({GetShowDishViewModel(0).Count})");
      builder.CloseElement();
      builder.OpenElement(94, "div");
      builder.AddAttribute(95, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => printSetStatus = 1));
      builder.AddAttribute(96, "class", "search-tab__item " + (printSetStatus == 1 ? "selected" : ""));
      builder.AddContent(97, $"已设置打印({GetShowDishViewModel(1).Count})");
      builder.CloseElement();
      builder.OpenElement(98, "div");
      builder.AddAttribute(99, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => printSetStatus = 2));
      builder.AddAttribute(100, "class", "search-tab__item " + (printSetStatus == 2 ? "selected" : ""));
      builder.AddContent(101, $"未设置打印({GetShowDishViewModel(2).Count})");
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();
      builder.OpenElement(102, "div");
      builder.AddAttribute(103, "class", "batch-operate");
      builder.OpenElement(104, "button");
      builder.AddAttribute(105, "class", "m-btn m-btn--md m-btn--primary");
      builder.AddAttribute(106, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnBatchSetClick()));
      builder.AddContent(107, "批量设置打印");
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();

      builder.OpenElement(108, "div");
      builder.AddAttribute(109, "class", "config-container__body");
      builder.OpenElement(110, "div");
      builder.AddAttribute(111, "class", "m-table m-table--h-100 config-table");
      builder.OpenElement(112, "table");
      builder.OpenElement(113, "thead");
      builder.OpenElement(114, "tr");
      builder.OpenElement(115, "th");
      builder.AddAttribute(116, "class", "config-table__check-row");
      builder.OpenElement(117, "div");
      builder.AddAttribute(118, "class", "config-table__checkbox");
      builder.OpenComponent<Checkbox<bool>>(119);
      // The header box has no bound value, so it only pushes its state to the visible rows through
      // MultipleSelectItem.
      builder.AddComponentParameter(120, "OnValueChanged", new Func<bool, Task>(state => MultipleSelectItem(state)));
      builder.AddComponentParameter(121, "Size", BootstrapBlazor.Components.Size.Medium);
      builder.CloseComponent();
      builder.CloseElement();
      builder.CloseElement();
      builder.AddMarkupContent(122, "<th>菜品名称</th>");
      builder.AddMarkupContent(123, "<th>关联打印机</th>");
      builder.AddMarkupContent(124, "<th class=\"config-table__rule\">打印方案</th>");
      builder.AddMarkupContent(125, "<th>操作</th>");
      builder.CloseElement();
      builder.CloseElement();

      builder.OpenElement(126, "tbody");
      // The body is empty when the category and text filters leave no dishes; otherwise the rows
      // come from the current status tab.
      if (dishVModels?.Count > 0)
      {
          foreach (var item in GetShowDishViewModel(printSetStatus))
          {
              builder.OpenElement(127, "tr");
              builder.OpenElement(128, "td");
              builder.AddAttribute(129, "class", "config-table__check-row");
              builder.OpenElement(130, "div");
              builder.AddAttribute(131, "class", "config-table__checkbox");
              builder.OpenComponent<Checkbox<bool>>(132);
              builder.AddComponentParameter(133, "Value", item.IsChecked);
              builder.AddComponentParameter(134, "Size", BootstrapBlazor.Components.Size.Medium);
              // The checkbox's value comes from item.IsChecked on each render, and a change goes
              // back through CheckDish.
              builder.AddComponentParameter(135, "ValueChanged", EventCallback.Factory.Create<bool>(this, () => CheckDish(item)));
              builder.CloseComponent();
              builder.CloseElement();
              builder.CloseElement();

              builder.OpenElement(136, "td");
              builder.AddContent(137, item.DishName);
              builder.CloseElement();

              builder.OpenElement(138, "td");
              builder.AddContent(139, item.PrinterNameStr);
              builder.CloseElement();

              builder.OpenElement(140, "td");
              builder.AddAttribute(141, "class", "config-table__rule");
              builder.OpenElement(142, "div");
              builder.AddAttribute(143, "class", "ticket-out-rule");
              // Each scheme shows its name and then its tags in the order total, split, label,
              // using the flags set in InitData.
              foreach (var ticketOut in item.TicketOuts)
              {
                  builder.OpenElement(144, "div");
                  builder.AddAttribute(145, "class", "ticket-out-rule__item");
                  builder.OpenElement(146, "div");
                  builder.AddContent(147, ticketOut.TicketOutName);
                  builder.CloseElement();
                  if (ticketOut.HaveTotalOrder)
                  {
                      builder.AddMarkupContent(148, "<div class=\"ticket-out-rule__tag\">总单</div>");
                  }
                  if (ticketOut.HaveSplitOrder)
                  {
                      builder.AddMarkupContent(149, "<div class=\"ticket-out-rule__tag\">分单</div>");
                  }
                  if (ticketOut.HaveLabelOrder)
                  {
                      builder.AddMarkupContent(150, "<div class=\"ticket-out-rule__tag\">标签</div>");
                  }
                  builder.CloseElement();
              }
              builder.CloseElement();
              builder.CloseElement();

              builder.OpenElement(151, "td");
              builder.OpenElement(152, "button");
              builder.AddAttribute(153, "class", "m-btn m-btn--xs m-btn--default config-table__setting-btn");
              // The lambda captures this row's item, so each button opens the single-dish dialog
              // for its own DishId.
              builder.AddAttribute(154, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSetConfigClick(item.DishId)));
              builder.AddContent(155, "配置");
              builder.CloseElement();
              builder.CloseElement();
              builder.CloseElement();
          }
      }
      // These closes end, in order, the tbody, the table, the table wrapper, the body, the config
      // container, the right column, the main element and the section.
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();
  }
}
