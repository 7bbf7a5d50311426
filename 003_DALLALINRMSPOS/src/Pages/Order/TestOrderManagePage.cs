/*
 * Lists paid orders in two modes, non-test (Mode 1) and test (Mode 2), and lets the user pick
 * orders on the visible page and mark or unmark them as test orders in bulk. OnInitializedAsync
 * runs Init to set the default date range and build the filter options, then loads page 1 through
 * QueryConsumptionList. Every mode switch, query, page change and bulk action goes back through
 * QueryConsumptionList. That method replaces ConsumptionList and TotalCount, fills the display
 * strings and clears SelectedConsumptionIds, so the selection only ever holds ids from the current
 * page. BuildRenderTree draws the page by hand from this state, and the checkboxes, the footer
 * totals and OnTest all read the same selection list.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ViewModels.Order;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using Newtonsoft.Json;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.POS.Pages.Order;

/// <summary>
/// 批量管理测试单
/// </summary>
[Route("/order-test-manage")]
public class TestOrderManagePage : BasePage
{
    /// <summary>
    /// 模式：1-非测试单，2-测试单
    /// </summary>
    private int Mode = 1;

    /// <summary>
    /// Business-date range sent to the order query; Init sets it to one month back through the
    /// current business date, and the picker writes changes back.
    /// </summary>
    private DateTimeRangeValue DateRange = new();

    /// <summary>
    /// Read once when the page object is created, so it does not follow a business-date change made
    /// while the page stays open; it caps the picker and sets its 30-day floor.
    /// </summary>
    private DateTime MaxDate = DataCache.Instance.CurrentBusinessDate;

    /// <summary>
    /// Option values are the enum's integer values as strings, so the query can turn them back into
    /// ints.
    /// </summary>
    private List<SelectedItem> OrderSourceItemList = [];
    /// <summary>
    /// Chosen source values; the query converts them with ToInt, drops values of 0 or below and
    /// duplicates, and an empty list is sent as an empty filter.
    /// </summary>
    private List<string> SelectedOrderSources = [];

    /// <summary>
    /// Option values are payment pattern ids as strings, taken from the cached payment types.
    /// </summary>
    private List<SelectedItem> PaymentItemList = [];
    /// <summary>
    /// Chosen payment ids; the query converts them with ToLong and keeps only distinct positive
    /// ids.
    /// </summary>
    private List<string> SelectedPayments = [];

    /// <summary>
    /// Order-number search text, held until the query button is pressed and passed to the service
    /// unchanged.
    /// </summary>
    private string queryText = string.Empty;

    /// <summary>
    /// Rows of the current page only; each query replaces the whole list with the service result.
    /// </summary>
    private List<TestOrderListViewModel>  ConsumptionList = [];


    /// <summary>
    /// 选择的消费单
    /// </summary>
    private List<long> SelectedConsumptionIds = [];

    /// <summary>
    /// 页大小
    /// </summary>
    private int PageSize = 6;

    /// <summary>
    /// Number of matching orders across all pages, returned by the service together with the page
    /// rows.
    /// </summary>
    private int TotalCount = 0;

    /// <summary>
    /// Ceiling division over PageSize: 13 rows give 2 + 1 = 3 pages, 12 rows give 2, and 0 rows
    /// give 0.
    /// </summary>
    private int TotalPageNum => TotalCount / PageSize + (TotalCount % PageSize > 0 ? 1 : 0);
    /// <summary>
    /// Page numbers are 1-based; every filter, mode or bulk change resets this to 1 before
    /// reloading.
    /// </summary>
    private int CurrentPageNum = 1;


    /// <summary>
    /// 是否全选
    /// </summary>
    private bool IsAllSelected => ConsumptionList.Count > 0 && SelectedConsumptionIds.Count == ConsumptionList.Count;

    /// <summary>
    /// 选择的消费单总金额
    /// </summary>
    private decimal SelectedConsumptionAmount => ConsumptionList.FindAll(x => SelectedConsumptionIds.Contains(x.ConsumptionId)).Sum(x => x.ConsumptionAmount);


    /// <summary>
    /// Init must run before the first query, because the query reads DateRange, which Init fills.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        Init();

        await QueryConsumptionList();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        // Default range: one month before the current business date through the business date
        // itself.
        DateRange.Start = DataCache.Instance.CurrentBusinessDate.AddMonths(-1);
        DateRange.End = DataCache.Instance.CurrentBusinessDate;
        // One option per enum member, with the enum description as its text; a member whose value
        // is 0 or below adds no filter, because the query drops such values.
        OrderSourceItemList = Enum.GetValues<OrderSourceType>().Select(t => new SelectedItem { Text = t.GetDescription(), Value = ((int)t).ToStr() }).ToList();
        // Appends rather than replaces, so it relies on Init running once, from
        // OnInitializedAsync.
        DataCache.Instance.PaymentTypes.ForEach(t =>
        {
            PaymentItemList.Add(new SelectedItem { Text = t.PaymentPatternName, Value = t.PaymentPatternId.ToString() });
        });
    }

    /// <summary>
    /// Switching between non-test and test orders reloads from page 1 with the filters
    /// kept.
    /// </summary>
    private async Task OnSwitchMode(int mode)
    {
        // Mode 2 is sent to the service as the "test orders" flag (Mode == 2); any other value
        // queries non-test orders.
        Mode = mode;
        CurrentPageNum = 1;
        await QueryConsumptionList();
    }

    /// <summary>
    /// Starts again from page 1, because new filters can change the total so that the old page
    /// number no longer exists.
    /// </summary>
    private async Task OnQuery()
    {
        CurrentPageNum = 1;
        await QueryConsumptionList();
    }

    /// <summary>
    /// 查询订单列表
    /// </summary>
    private async Task QueryConsumptionList()
    {
        // Runs inside the loading wrapper. It asks the service for one page using the current page
        // number, page size, mode flag, date bounds, the distinct positive source and payment ids,
        // and the search text.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            (ConsumptionList, TotalCount) = await OrderService.QueryMakingTestList(CurrentPageNum, PageSize, Mode == 2, DateRange.Start, DateRange.End,
                SelectedOrderSources.Select(t => t.ToInt()).Where(t => t > 0).Distinct().ToList(),
                SelectedPayments.Select(t => t.ToLong()).Where(t => t > 0).Distinct().ToList(),
                queryText);

            // Fills the display-only fields on each returned row before rendering.
            ConsumptionList.ForEach(u =>
            {
                // Casts the stored integer source to the enum to get its description text.
                u.OrderSourceStr = ((OrderSourceType)u.OrderSource).GetDescription();

                // PaidDesc holds a JSON array of paid entries; their names are joined with commas
                // and duplicates removed, so two cash entries and one card entry give "Cash,Card"
                // (names in first-seen order).
                var paidDescs = JsonConvert.DeserializeObject<List<ConsumptionPaidDescVModel>>(u.PaidDesc);
                u.PaymentNames = string.Join(",", paidDescs.Select(t => t.Name).Distinct());
            });

            // Selection is cleared after every load so the footer count and amount always refer to
            // rows that are shown.
            SelectedConsumptionIds.Clear();

            // Requests a render, because the lists were replaced inside the wrapped callback.
            StateHasChanged();
        });
    }

    /// <summary>
    /// 切换分页
    /// </summary>
    private async Task OnPageChange(int num)
    {
        // Loads the chosen page with the filters kept; the selection is cleared by the reload.
        CurrentPageNum = num;
        await QueryConsumptionList();
    }

    /// <summary>
    /// Toggles one id in or out. Because an id is added only when it is absent, the list never
    /// holds duplicates.
    /// </summary>
    private void OnSelectConsumption(long consumptionId)
    {
        if (SelectedConsumptionIds.Contains(consumptionId))
        {
            SelectedConsumptionIds.Remove(consumptionId);
        }
        else
        {
            SelectedConsumptionIds.Add(consumptionId);
        }
    }

    /// <summary>
    /// Compares counts, not contents. That works because the selection holds only distinct ids from
    /// the visible page: with 6 rows, 6 selected clears everything, and 4 selected selects all 6.
    /// </summary>
    private void OnAllSelect()
    {
        if (SelectedConsumptionIds.Count == ConsumptionList.Count)
        {
            SelectedConsumptionIds.Clear();
        }
        else
        {
            // Replaces the list with a new one that holds every id on the current page.
            SelectedConsumptionIds = ConsumptionList.Select(x => x.ConsumptionId).ToList();
        }
    }

  /// <summary>
  /// 查看订单详情
  /// </summary>
  /// <param name="order"></param>
  private void OnClickDetail(TestOrderListViewModel order)
  {
      // Ignores a missing row or a non-positive id, so no navigation happens.
      if (order == null || order.ConsumptionId <= 0)
      {
          return;
      }

      // Opens the order page by the order's serial number, not by its consumption id.
      NavigateToPage($"order-index/1/{order.SerialNumber}");
  }

  /// <summary>
  /// isTest true marks the selected orders as test orders; false removes the mark.
  /// </summary>
  private async Task OnTest(bool isTest)
  {

      // Shows an error and makes no service calls when nothing is selected.
      if (SelectedConsumptionIds.Count <= 0)
      {
          await AlertDialog.ShowErrorMessage($"请选择消费单!");
          return;
      }

      await InvokeInLoadingWithLoadingTimer(async () =>
      {
          // Updates run one at a time in selection order. If one call throws, the loop stops, and
          // orders handled before it stay changed.
          foreach (var consumptionId in SelectedConsumptionIds)
          {
            await OrderService.MakingTest(consumptionId, isTest);
          }

          // Reloads from page 1, which also clears the selection, because the rows and the total
          // may have changed after the update.
          CurrentPageNum = 1;
          await QueryConsumptionList();
      });
  }

    /// <summary>
    /// Builds the markup by hand: a header with a back link, a notice, mode tabs, a search bar,
    /// then either the table with pagination or an empty placeholder, and a footer with the totals
    /// and one action button. Each frame has a fixed sequence number, so any new frame needs its
    /// own unique number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page");
        builder.AddAttribute(2, "data-flag", "TestOrderManagePage");

        // 顶部导航
        builder.OpenElement(3, "header");
        builder.AddAttribute(4, "class", "page__header");
        builder.OpenElement(5, "nav");
        builder.AddAttribute(6, "class", "m-navbar");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-navbar__left");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "m-navbar__menu");
        // Back returns to the order index page without keeping this page's filters.
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToPage("order-index")));
        builder.AddMarkupContent(12, "<i class=\"iconfont icon-back\"></i>");
        builder.AddMarkupContent(13, "<span>返回</span>");
        builder.CloseElement();
        builder.AddMarkupContent(14, "<div class=\"m-navbar__title\">批量管理测试单</div>");
        builder.CloseElement();
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "m-navbar__right");
        builder.OpenComponent<DALLALIN.RMS.POS.Pages.Components.TopBarCommonComp>(17);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(18, "main");
        builder.AddAttribute(19, "class", "page__main");
        // Static notice only; this page applies none of the filtering it describes, which is left
        // to the query service.
        builder.AddMarkupContent(20, "<section class=\"m-alert\"><div class=\"m-alert__item\"><span class=\"m-alert__text\">\r\n                    已开发票订单，使用会员卡/礼品卡/团购券、挂账、订金支付订单不支持设置测试单，列表数据已过滤该类订单\r\n                </span></div></section>");

        // 模式切换
        builder.OpenElement(21, "section");
        builder.AddAttribute(22, "class", "order-tabs");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "order-tabs__nav");
        builder.OpenElement(25, "div");
        // Highlights the tab that matches Mode; clicking a tab calls OnSwitchMode, which reloads
        // the list.
        builder.AddAttribute(26, "class", "order-tabs__tab " + (Mode == 1 ? "selected" : ""));
        builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSwitchMode(1)));
        builder.AddContent(28, "非测试单");
        builder.CloseElement();
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "order-tabs__tab " + (Mode == 2 ? "selected" : ""));
        builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSwitchMode(2)));
        builder.AddContent(32, "测试单");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "order-tabs__content");
        builder.OpenElement(35, "section");
        builder.AddAttribute(36, "class", "m-table-layout");

        // 查询条件
        builder.OpenElement(37, "section");
        builder.AddAttribute(38, "class", "m-table-layout__search-bar m-search-bar");

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "m-search-bar__item");
        builder.AddMarkupContent(41, "<div class=\"m-search-bar__label\">营业日期</div>");
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "m-search-bar__control");
        // Range picker limited to 30 days before MaxDate through MaxDate; a business date of the
        // 31st gives a floor of the 1st of that month.
        builder.OpenComponent<DateTimeRange>(44);
        builder.AddComponentParameter(45, "Class", "m-search-bar__bs-datetime-range");
        builder.AddComponentParameter(46, "ShowSidebar", true);
        builder.AddComponentParameter(47, "AutoCloseClickSideBar", true);
        builder.AddComponentParameter(48, "ViewMode", DatePickerViewMode.Date);
        builder.AddComponentParameter(49, "DateFormat", "yyyy-MM-dd");
        builder.AddComponentParameter(50, "MaxValue", MaxDate);
        builder.AddComponentParameter(51, "MinValue", MaxDate.AddDays(-30));
        builder.AddComponentParameter(52, "RenderMode", DateTimeRangeRenderMode.Double);
        builder.AddComponentParameter(53, "ShowClearButton", false);
        builder.AddComponentParameter(54, "Value", DateRange);
        // Only stores the new range; the list reloads when the query button is pressed.
        builder.AddComponentParameter(55, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => DateRange = value));
        builder.AddComponentParameter(56, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => DateRange));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "m-search-bar__item");
        builder.AddMarkupContent(59, "<div class=\"m-search-bar__label\">订单来源</div>");
        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "m-search-bar__control");
        // Multi-select bound to the source options; the selection is stored as strings and
        // converted during the query.
        builder.OpenComponent<MultiSelect<List<string>>>(62);
        builder.AddComponentParameter(63, "Class", "m-search-bar__bs-multi-select");
        builder.AddComponentParameter(64, "PlaceHolder", "请选择订单来源");
        builder.AddComponentParameter(65, "Items", OrderSourceItemList);
        builder.AddComponentParameter(66, "Value", SelectedOrderSources);
        builder.AddComponentParameter(67, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => SelectedOrderSources = value));
        builder.AddComponentParameter(68, "ValueExpression", (Expression<Func<List<string>>>)(() => SelectedOrderSources));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "m-search-bar__item");
        builder.AddMarkupContent(71, "<div class=\"m-search-bar__label\">支付方式</div>");
        builder.OpenElement(72, "div");
        builder.AddAttribute(73, "class", "m-search-bar__control");
        builder.OpenComponent<MultiSelect<List<string>>>(74);
        builder.AddComponentParameter(75, "Class", "m-search-bar__bs-multi-select");
        builder.AddComponentParameter(76, "PlaceHolder", "请选择支付方式");
        builder.AddComponentParameter(77, "Items", PaymentItemList);
        builder.AddComponentParameter(78, "Value", SelectedPayments);
        builder.AddComponentParameter(79, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => SelectedPayments = value));
        builder.AddComponentParameter(80, "ValueExpression", (Expression<Func<List<string>>>)(() => SelectedPayments));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "m-search-bar__item");
        builder.AddMarkupContent(83, "<div class=\"m-search-bar__label\">搜索订单</div>");
        builder.OpenElement(84, "div");
        builder.AddAttribute(85, "class", "m-search-bar__control");
        // Input with an on-screen keyboard and a 50-character limit; the value is stored in
        // queryText only.
        builder.OpenComponent<DALLALIN.RMS.POS.Components.DallalinInput>(86);
        builder.AddComponentParameter(87, "Class", "m-search-bar__bs-input");
        builder.AddComponentParameter(88, "PlaceHolder", "请输入订单号");
        builder.AddComponentParameter(89, "ShowKeyBoard", true);
        builder.AddComponentParameter(90, "ShowClear", true);
        builder.AddComponentParameter(91, "MaxLength", 50);
        builder.AddComponentParameter(92, "Value", queryText);
        builder.AddComponentParameter(93, "ValueChanged", EventCallback.Factory.Create<string>(this, value => queryText = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(94, "div");
        builder.AddAttribute(95, "class", "m-search-bar__item");
        builder.OpenElement(96, "button");
        builder.AddAttribute(97, "class", "m-search-bar__btn m-search-bar__btn--submit");
        // Runs OnQuery, which applies all current filters from page 1.
        builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnQuery));
        builder.AddContent(99, "查询");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // 订单列表
        builder.OpenElement(100, "section");
        builder.AddAttribute(101, "class", "m-table-layout__table-section");
        // With no rows, only the empty placeholder is drawn, and no pagination appears.
        if (ConsumptionList != null && ConsumptionList.Count > 0)
        {
            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "m-table m-table-layout__table");
            builder.OpenElement(104, "table");
            builder.OpenElement(105, "thead");
            builder.OpenElement(106, "tr");
            builder.OpenElement(107, "th");
            // The header checkbox ignores the value passed in and calls the OnAllSelect toggle;
            // its shown state comes from IsAllSelected.
            builder.OpenComponent<Checkbox<bool>>(108);
            builder.AddComponentParameter(109, "Size", Size.Medium);
            builder.AddComponentParameter(110, "ValueChanged", EventCallback.Factory.Create<bool>(this, () => OnAllSelect()));
            builder.AddComponentParameter(111, "ShowAfterLabel", true);
            builder.AddComponentParameter(112, "Value", IsAllSelected);
            builder.AddAttribute(113, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddMarkupContent(114, "<div class=\"choice-item__content\"><div class=\"choice-item__title\">全选</div></div>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(115, "<th>订单号</th>");
            builder.AddMarkupContent(116, "<th>订单金额</th>");
            builder.AddMarkupContent(117, "<th>桌台/取餐号</th>");
            builder.AddMarkupContent(118, "<th>订单来源</th>");
            builder.AddMarkupContent(119, "<th>支付方式</th>");
            builder.AddMarkupContent(120, "<th>操作</th>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(121, "tbody");
            // Each loop iteration has its own item variable, so every row's checkbox and detail
            // button capture that row.
            foreach (var item in ConsumptionList)
            {
                builder.OpenElement(122, "tr");
                builder.OpenElement(123, "td");
                builder.OpenComponent<Checkbox<bool>>(124);
                builder.AddComponentParameter(125, "Size", Size.Medium);
                // The row checkbox toggles its id whatever bool it reports; its shown state is
                // read from the selection list.
                builder.AddComponentParameter(126, "ValueChanged", EventCallback.Factory.Create<bool>(this, () => OnSelectConsumption(item.ConsumptionId)));
                builder.AddComponentParameter(127, "Value", SelectedConsumptionIds.Contains(item.ConsumptionId));
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(128, "td");
                builder.AddContent(129, item.SerialNumber);
                builder.CloseElement();
                builder.OpenElement(130, "td");
                // Shows the raw decimal amount with no extra formatting.
                builder.AddContent(131, item.ConsumptionAmount);
                builder.CloseElement();
                builder.OpenElement(132, "td");
                builder.AddContent(133, item.TableName);
                builder.CloseElement();
                builder.OpenElement(134, "td");
                builder.AddContent(135, item.OrderSourceStr);
                builder.CloseElement();
                builder.OpenElement(136, "td");
                builder.AddContent(137, item.PaymentNames);
                builder.CloseElement();
                builder.OpenElement(138, "td");
                builder.OpenElement(139, "button");
                builder.AddAttribute(140, "class", "m-btn m-btn--default m-btn--sm");
                builder.AddAttribute(141, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickDetail(item)));
                builder.AddContent(142, "查看订单");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Page count comes from TotalPageNum and the current index from CurrentPageNum; a link
            // click loads that page.
            builder.OpenComponent<Pagination>(143);
            builder.AddComponentParameter(144, "Class", "m-table-layout__bs-pagination");
            builder.AddComponentParameter(145, "PageCount", TotalPageNum);
            builder.AddComponentParameter(146, "OnPageLinkClick", new Func<int, Task>(OnPageChange));
            builder.AddComponentParameter(173, "PageIndex", CurrentPageNum);
            builder.CloseComponent();
        }
        else
        {
            builder.AddMarkupContent(147, "<div class=\"m-empty\"><span class=\"e-empty__text\">暂无数据</span></div>");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // 底部汇总与操作
        builder.OpenElement(148, "footer");
        builder.AddAttribute(149, "class", "page__footer");
        builder.OpenElement(150, "div");
        builder.AddAttribute(151, "class", "page__footer-left");
        builder.OpenElement(152, "div");
        builder.AddAttribute(153, "class", "order-total");
        builder.AddMarkupContent(154, "\r\n                已选 ");
        builder.OpenElement(155, "span");
        builder.AddAttribute(156, "class", "order-total__count");
        // Number of selected orders, all of them on the current page.
        builder.AddContent(157, SelectedConsumptionIds.Count);
        builder.CloseElement();
        builder.AddMarkupContent(158, " 个订单，\r\n                总金额：");
        builder.OpenElement(159, "span");
        builder.AddAttribute(160, "class", "order-total__amount");
        // Sum of the amounts of the selected rows on this page: selecting 12.50 and 30 shows
        // 42.50.
        builder.AddContent(161, SelectedConsumptionAmount);
        builder.CloseElement();
        builder.AddMarkupContent(162, " 元\r\n            ");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(163, "div");
        builder.AddAttribute(164, "class", "page__footer-right");
        // Mode 1 offers only "mark as test"; any other mode offers only "cancel test".
        if (Mode == 1)
        {
            builder.OpenElement(165, "button");
            builder.AddAttribute(166, "class", "m-btn m-btn--primary-gradient m-btn--lg");
            builder.AddAttribute(167, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTest(true)));
            builder.AddContent(168, "标记测试单");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(169, "button");
            builder.AddAttribute(170, "class", "m-btn m-btn--default m-btn--lg");
            builder.AddAttribute(171, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTest(false)));
            builder.AddContent(172, "取消测试单");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
