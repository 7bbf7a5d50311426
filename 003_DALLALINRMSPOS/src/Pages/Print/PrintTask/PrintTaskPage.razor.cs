/*
 * Shows print tasks in one of two modes: by order, where a paged and filtered list of consumption
 * records drives an order record pane, or by printer, where a printer list drives a print record
 * pane. OnSelectTypeClick resets the shared selection and paging state, then runs
 * QueryConsumptionList or QueryPrinterList. Each of those loads the left list, selects its first
 * entry and asks the right pane to search. BuildRenderTree renders only the pane for the current
 * mode and captures a reference to it after it renders. A load requested before that is held in
 * pendingRecordLoad and run by OnAfterRenderAsync.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using SqlSugar;
using System.Linq.Expressions;

namespace DALLALIN.RMS.POS.Pages.Print.PrintTask
{
    /// <summary>
    /// Builds its markup by hand in BuildRenderTree and puts CssScope on every element, so that
    /// styles scoped to this page still match.
    /// </summary>
    public class PrintTaskPage : BasePage
    {
        /// <summary>
        /// Added with no value to each element through AddAttribute, and written inline into each
        /// raw markup string, because scoped styles select on this attribute.
        /// </summary>
        private const string CssScope = "b-vpdf42ywnk";

        /// <summary>
        /// 选择打印单类型
        /// 0:按订单
        /// 1:按打印机
        /// </summary>
        [Parameter]
        public int SelectType { get; set; }

        /// <summary>
        /// Type为1的时候如果希望只打印单一类型的话
        /// </summary>
        [Parameter]
        public PrintTicketType PrintTicketType { get; set; }

        #region 订单标签
        /// <summary>
        /// Maps a tab key to its label and is filled in OnInitializedAsync with keys -1 to 3.
        /// QueryConsumptionList switches on the key: -1 adds no extra filter, 0 to 2 each pick a
        /// set of order sources, and 3 filters on the pickup order type.
        /// </summary>
        private Dictionary<int, string> orderTabs = new();

        /// <summary>
        /// Key of the selected order tab. -1 means neither a source filter nor an order type filter
        /// is added.
        /// </summary>
        private int checkedOrderTab = -1;
        #endregion

        #region 打印机
        /// <summary>
        /// Printers shown in printer mode. After QueryPrinterList, index 0 is a synthetic entry
        /// with PrinterId 0, unless the name filter removed it.
        /// </summary>
        private List<PrinterViewModel> printerList = new();
        #endregion

        #region 订单
        /// <summary>
        /// Rows of the current page only, replaced on every query.
        /// </summary>
        private List<PosConsumptionInfo> consumptionList = new();
        /// <summary>
        /// Highlighted row. Its OrderIds value is what orderIds is parsed from.
        /// </summary>
        private PosConsumptionInfo? checkedConsumption;
        /// <summary>
        /// Ids passed to the order record pane. This is an empty list when the selected row has no
        /// OrderIds.
        /// </summary>
        private List<long> orderIds = new List<long>();
        #endregion

        #region 打印机
        /// <summary>
        /// PrinterId of the highlighted printer. 0 matches the synthetic entry and is the value
        /// OnSelectTypeClick resets to.
        /// </summary>
        private long checkedPrinterId = 0;
        #endregion

        #region 订单相关变量
        /// <summary>
        /// Bound to the order search input. It affects results only when a query runs, through the
        /// search button, a tab change or paging.
        /// </summary>
        private string QueryText = string.Empty;
        private int PageSize = 10; // 分页大小
        private int TotalCount; // 总记录数
        private int CurrentPage = 1; // 当前页数
        /// <summary>
        /// Example: TotalCount 21 with PageSize 10 gives Math.Ceiling(2.1) = 3. TotalCount 0 gives
        /// 0.
        /// </summary>
        private int TotalPage => (int)Math.Ceiling(TotalCount * 1.0 / PageSize); // 总页数
        #endregion

        /// <summary>
        /// Captured by AddComponentReferenceCapture in BuildRenderTree. OnSelectTypeClick sets it
        /// to null when the mode changes, because the pane for the old mode stops being rendered.
        /// </summary>
        private PrintOrderRecordPage orderRecordPage;
        /// <summary>
        /// Same capture and reset rules as orderRecordPage, but for the printer-mode pane.
        /// </summary>
        private PrintRecordPage printRecordPage;
        /// <summary>
        /// Holds at most one deferred pane load. A newer request overwrites an older one, and
        /// OnSelectTypeClick discards it on every mode selection.
        /// </summary>
        private Func<Task>? pendingRecordLoad;
        /// <summary>
        /// Bound to the printer search input. OnSelectTypeClick does not clear it, so a printer
        /// name filter stays in effect across mode switches.
        /// </summary>
        private string PrinterName = string.Empty;
        

        /// <summary>
        /// The tabs are added before the first query because the header loop reads them.
        /// Dictionary.Add throws on a repeated key, so this relies on initialization running once
        /// per instance.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            orderTabs.Add(-1, "全部");
            orderTabs.Add(0, "店内");
            orderTabs.Add(1, "第三方外卖");
            orderTabs.Add(2, "自营外卖");
            orderTabs.Add(3, "到店自提");
            // No pane has rendered yet at this point, so the record load triggered here goes into
            // pendingRecordLoad and runs after the first render.
            await OnSelectTypeClick(SelectType);
            await base.OnInitializedAsync();
        }      

        /// <summary>
        /// Runs a record-pane load that was requested before the pane for the current mode rendered.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // A load is run only when the pane matching the current mode has been captured.
            // Otherwise it stays queued for a later render.
            await base.OnAfterRenderAsync(firstRender);
            if (pendingRecordLoad != null && (SelectType == 0 ? orderRecordPage != null : printRecordPage != null))
            {
                // The field is cleared before awaiting. This stops a render raised during the load
                // from running the same load again, and a new request made meanwhile is kept for
                // the next render.
                var load = pendingRecordLoad;
                pendingRecordLoad = null;
                try
                {
                    await load();
                }
                catch (Exception ex)
                {
                    // The error is logged and not rethrown, so a failed pane load does not end the
                    // render cycle.
                    LogUtil.Error($"PrintTaskPage.OnAfterRenderAsync:{ex}");
                }
            }
        }

        /// <summary>
        /// Runs a record-pane load now when its pane has rendered, else leaves it to OnAfterRenderAsync.
        /// </summary>
        private async Task LoadRecordPane(bool paneRendered, Func<Task> load)
        {
            // Example: on the first order-mode load orderRecordPage is still null, so the load is
            // stored. Once the first render captures the pane, OnAfterRenderAsync runs it.
            if (paneRendered)
                await load();
            else
                pendingRecordLoad = load;
        }

        /// <summary>
        /// Builds a filter expression, fetches one page ordered by ModifiedOn descending, selects
        /// the first row and shows its records in the order pane. Exceptions in the whole body are
        /// logged here.
        /// </summary>
        private async Task QueryConsumptionList()
        {
            try
            {
                // Every query starts from StatusCode 1. The other conditions are combined with it
                // through And.
                Expression<Func<PosConsumptionInfo, bool>> filterExp = t => t.StatusCode == 1;

                // All search conditions are joined with OR, so a row matches when any one field
                // contains the text. The amount is compared as text, so "12" also matches an
                // amount such as 112.
                if (!string.IsNullOrEmpty(QueryText))
                {
                    filterExp = filterExp.And(t => t.SerialNumber.Contains(QueryText)
                           || t.TableCardNos.Contains(QueryText) || t.TableNames.Contains(QueryText)
                           || t.MemberMobile.Contains(QueryText) || t.BrandNo.Contains(QueryText)
                           || t.FlowNo.Contains(QueryText) || t.TotalActualAmount.ToString().Contains(QueryText));
                }

                // An empty list means no source condition is added. This is the case for tab -1,
                // tab 3 and any other key.
                List<OrderSourceType> orderSourceTypes = new List<OrderSourceType>();
                // Tab 0 selects the in-store and mini-program dine-in sources, tab 1 the
                // third-party delivery and group-buy sources, and tab 2 the self-run delivery
                // sources.
                switch (checkedOrderTab)
                {
                    case 0:
                        orderSourceTypes.Add(OrderSourceType.Reserved);//门店预约
                        orderSourceTypes.Add(OrderSourceType.Queuing);
                        orderSourceTypes.Add(OrderSourceType.Mini_Reserved);
                        orderSourceTypes.Add(OrderSourceType.SmallProgram_Reserved);
                        orderSourceTypes.Add(OrderSourceType.Mini_Cashier);
                        orderSourceTypes.Add(OrderSourceType.Mini_Self_Pickup);
                        orderSourceTypes.Add(OrderSourceType.Mini_MealOnTable);
                        orderSourceTypes.Add(OrderSourceType.POS_OrderDish);
                        orderSourceTypes.Add(OrderSourceType.PC_OrderDish);
                        break;
                    case 1:
                        orderSourceTypes.Add(OrderSourceType.Meituan);
                        orderSourceTypes.Add(OrderSourceType.MeituanGroupPurchase);
                        orderSourceTypes.Add(OrderSourceType.Ele);
                        orderSourceTypes.Add(OrderSourceType.DouyinGroupBuy);
                        break;
                    case 2:
                        orderSourceTypes.Add(OrderSourceType.Mini_Delivery);
                        orderSourceTypes.Add(OrderSourceType.Group_Delivery);
                        break;
                    case 3:
                        // The pickup tab filters on OrderType instead of on the source, so
                        // orderSourceTypes stays empty for it.
                        filterExp = filterExp.And(x => x.OrderType == (int)OrderType.Pickup);
                        break;
                }

                if (orderSourceTypes.Count > 0)
                {
                    // The enum values are cast to int so they can be compared with the integer
                    // OrderSource column.
                    filterExp = filterExp.And(x => orderSourceTypes.Select(t => (int)t).Contains(x.OrderSource));
                }

                // Newest modified rows come first. The sort direction is passed separately as
                // OrderByType.Desc.
                Expression<Func<PosConsumptionInfo, object?>> orderByExp = t => t.ModifiedOn;

                // The fetch, the row selection and the pane request run inside
                // InvokeInLoadingWithLoadingTimer together with a loading message.
                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    (consumptionList, TotalCount) = await new OrderBusiness().QueryPageListAsync(filterExp, orderByExp, OrderByType.Desc, CurrentPage, PageSize);

                    // The selection resets to the first row of every newly fetched page, or to
                    // null when the page is empty.
                    checkedConsumption = consumptionList.Count > 0 ? consumptionList[0] : null;
                    // Example: "12,34" gives [12, 34], and a null or blank value gives an empty
                    // list. Convert.ToInt64 throws a FormatException on a piece that is not a
                    // number, including an empty piece left by a trailing comma.
                    orderIds = string.IsNullOrWhiteSpace(checkedConsumption?.OrderIds) ? new() : checkedConsumption.OrderIds.Split(",").Select(x =>
                    {
                        return Convert.ToInt64(x);
                    }).ToList();
                    // The lambda reads orderRecordPage and orderIds when it runs, not when it is
                    // created. A deferred run therefore uses the reference captured later and the
                    // latest ids.
                    await LoadRecordPane(orderRecordPage != null, () => orderRecordPage.SearchOrderRecordListByOrderId(orderIds));
                }, "加载中，请稍候...", null, null);
            }
            catch (Exception ex)
            {
                // The error is logged and the method returns normally.
                LogUtil.Error($"PrintTaskPage.QueryConsumptionList:{ex}");
            }
        }

        /// <summary>
        /// Loads all printers, puts a synthetic all-printers entry first, applies the name filter,
        /// then selects the first remaining printer and loads its records.
        /// </summary>
        private async Task QueryPrinterList()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                printerList = await PrintService.GetAllPrinterList();
                // The synthetic entry is inserted before filtering. A name filter therefore keeps
                // it only if its own label contains the filter text.
                printerList.Insert(0, new PrinterViewModel() { PrinterId = 0, PrinterName = "全部打印机" });
                if (!string.IsNullOrWhiteSpace(PrinterName))
                {
                    // Example: with the filter "Bar", only printers whose names contain "Bar"
                    // stay, the synthetic entry is dropped, and the first match becomes selected.
                    printerList = printerList.Where(x => x.PrinterName.Contains(PrinterName)).ToList();
                }
                // When the filter leaves nothing, the print record pane is cleared instead of
                // searched.
                if (printerList.Count == 0)
                {
                    await LoadRecordPane(printRecordPage != null, () => printRecordPage.ClearPrintRecordList());
                }
                else 
                {
                    // The first remaining entry is selected. This is PrinterId 0 when the
                    // synthetic entry survived the filter.
                    checkedPrinterId = printerList[0].PrinterId;
                    var model = new PrintRecordViewModelListParam()
                    {
                        PrinterId = printerList[0].PrinterId,
                    };
                    // PrintTicketType.None means no ticket type restriction. Any other value
                    // limits the records to that one type.
                    if (PrintTicketType != PrintTicketType.None)
                    {
                        model.PrintTicketType = (int)PrintTicketType;
                    }
                    await LoadRecordPane(printRecordPage != null, () => printRecordPage.SearchPrintRecordList(model));
                }
            }, "加载中，请稍候...", null, null);
           
        }

        /// <summary>
        /// Uses the same OrderIds parsing as QueryConsumptionList. It calls the pane directly
        /// because list items are rendered together with the order pane, so the reference exists by
        /// the time an item can be clicked.
        /// </summary>
        private async Task OnConsumptionClick(PosConsumptionInfo consumptionInfo)
        {
            checkedConsumption = consumptionInfo;
            orderIds = string.IsNullOrWhiteSpace(checkedConsumption?.OrderIds)?new(): checkedConsumption.OrderIds.Split(",").Select(x =>
            {
                return Convert.ToInt64(x);
            }).ToList();
            await orderRecordPage.SearchOrderRecordListByOrderId(orderIds);
            await Task.CompletedTask;
        }

        /// <summary>
        /// 大类选择
        /// </summary>
        /// <param name="orderTab"></param>
        /// <returns></returns>
        private async Task OnOrderTypeClick(int orderTab)
        {
            // Changing the tab returns to page 1, because the old page number may be past the end
            // of the new result set.
            checkedOrderTab = orderTab;
            CurrentPage = 1;
            await QueryConsumptionList();
        }

        /// <summary>
        /// 打印机选择
        /// </summary>
        /// <param name="printerId"></param>
        /// <returns></returns>
        private async Task OnPrinterClick(long printerId)
        {
            // Selects the printer and searches its records. The call is direct because printer
            // items are rendered together with the print record pane.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                checkedPrinterId = printerId;
                var model = new PrintRecordViewModelListParam()
                {
                    PrinterId = printerId
                };
                if (PrintTicketType != PrintTicketType.None)
                {
                    model.PrintTicketType = (int)PrintTicketType;
                }
                await printRecordPage.SearchPrintRecordList(model);
            }, "加载中，请稍候...", null, null);
        }

        /// <summary>
        /// References are cleared only on a real mode change. Re-selecting the current mode keeps
        /// the captured pane, so its load runs at once instead of being deferred.
        /// </summary>
        private async Task OnSelectTypeClick(int type)
        {
            if (SelectType != type)
            {
                orderRecordPage = null!;
                printRecordPage = null!;
            }
            // Always cleared, so a load queued for the previous mode never runs against the newly
            // rendered pane.
            pendingRecordLoad = null;
            SelectType = type;
            checkedPrinterId = 0;
            checkedConsumption = null;
            orderIds = new List<long>();
            // Set to 0 for both modes, then overridden to -1 below when entering order mode, so
            // the All tab is selected there.
            checkedOrderTab = 0;
            QueryText = "";
            CurrentPage = 1;
            if (type == 0)
            {
                checkedOrderTab = -1;
                await QueryConsumptionList();
            }
            else
            {
                await QueryPrinterList();
            }
        }

        /// <summary>
        /// Does nothing on page 1. The button is also disabled there.
        /// </summary>
        private async Task OnClickPrePage()
        {
            if (CurrentPage == 1)
            {
                return;
            }

            CurrentPage--;
            await QueryConsumptionList();
        }

        /// <summary>
        /// Example: TotalCount 21 gives TotalPage 3, so a click on page 3 does nothing.
        /// </summary>
        private async Task OnClickNextPage()
        {
            if (CurrentPage == TotalPage)
            {
                return;
            }

            CurrentPage++;
            await QueryConsumptionList();
        }

        /// <summary>
        /// Reloads the printer list using the current PrinterName. The selection moves to the first
        /// match.
        /// </summary>
        private async Task SearchPrinter()
        {
            await QueryPrinterList();
        }

        /// <summary>
        /// Renders a header with tabs and a mode switch, and a body with a left list and a right
        /// record pane, both chosen by SelectType. Sequence numbers are fixed per source position,
        /// so loops reuse the same numbers on every iteration.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "page");
            builder.AddAttribute(2, "data-flag", "PrintTaskPage");
            builder.AddAttribute(3, CssScope);

            // 头部
            builder.OpenElement(4, "header");
            builder.AddAttribute(5, "class", "page__header");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "header-operate");
            builder.AddAttribute(9, CssScope);
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "header-operate__control");
            builder.AddAttribute(12, CssScope);
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "print-type");
            builder.AddAttribute(15, CssScope);
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "print-type__list");
            builder.AddAttribute(18, CssScope);
            // In printer mode the tab row is replaced by one fixed, selected label that has no
            // click handler.
            if (SelectType == 0)
            {
                foreach (var item in orderTabs)
                {
                    builder.OpenElement(19, "div");
                    builder.AddAttribute(20, "class", "print-type__item " + (checkedOrderTab == item.Key ? "selected" : ""));
                    // foreach gives each iteration its own item variable, so every tab's lambda
                    // passes its own key.
                    builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnOrderTypeClick(item.Key)));
                    builder.AddAttribute(22, CssScope);
                    builder.AddContent(23, item.Value);
                    builder.CloseElement();
                }
            }
            else
            {
                builder.AddMarkupContent(24, $"<div class=\"print-type__item selected\" {CssScope}>全部</div>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // AddMarkupContent inserts the string as raw HTML, which is why CssScope is written
            // inline as an attribute here.
            builder.AddMarkupContent(26, $"<div class=\"header-operate__btns\" {CssScope}><button class=\"m-btn m-btn--lg m-btn--default\" {CssScope}><i class=\"iconfont icon-refresh\" {CssScope}></i>刷新</button></div>");

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "header-operate__types");
            builder.AddAttribute(29, CssScope);
            builder.OpenElement(30, "div");
            // The selected class is chosen from SelectType. The two mode buttons call
            // OnSelectTypeClick with 0 and 1.
            builder.AddAttribute(31, "class", "header-operate__types-item " + (SelectType == 0 ? "selected" : ""));
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelectTypeClick(0)));
            builder.AddAttribute(33, CssScope);
            builder.AddMarkupContent(34, "按订单");
            builder.CloseElement();
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "header-operate__types-item " + (SelectType == 1 ? "selected" : ""));
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelectTypeClick(1)));
            builder.AddAttribute(39, CssScope);
            builder.AddMarkupContent(40, "按打印机");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 主体
            builder.OpenElement(42, "main");
            builder.AddAttribute(43, "class", "page__body");
            builder.AddAttribute(44, CssScope);
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "print-task");
            builder.AddAttribute(47, CssScope);
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "print-task__left");
            builder.AddAttribute(50, CssScope);
            if (SelectType == 0)
            {
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "print-search");
                builder.AddAttribute(53, CssScope);
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "print-search__content");
                builder.AddAttribute(56, CssScope);
                builder.AddMarkupContent(57, $"<i class=\"iconfont icon-order-search\" {CssScope}></i>");
                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "print-search__input");
                builder.AddAttribute(60, CssScope);
                builder.OpenComponent<DallalinInput>(61);
                builder.AddComponentParameter(62, "Class", "print-search__pwd-input");
                builder.AddComponentParameter(63, "PlaceHolder", "订单号/桌台号/号牌/流水号/订单金额/会员手机号");
                builder.AddComponentParameter(64, "IsAutoFocus", true);
                builder.AddComponentParameter(65, "MaxLength", 50);
                builder.AddComponentParameter(66, "ShowKeyBoard", true);
                builder.AddComponentParameter(67, "ShowClear", true);
                builder.AddComponentParameter(68, "Value", QueryText);
                // Only stores the text. Nothing is queried until the search button is pressed.
                builder.AddComponentParameter(69, "ValueChanged", EventCallback.Factory.Create<string>(this, value => QueryText = value));
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(71, "button");
                builder.AddAttribute(72, "class", "print-search__btn");
                // The search reruns the query with the current tab and the current page unchanged.
                builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => QueryConsumptionList()));
                builder.AddAttribute(74, CssScope);
                builder.AddMarkupContent(75, "搜索");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(76, "div");
                builder.AddAttribute(77, "class", "order");
                builder.AddAttribute(78, CssScope);
                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "order__content j-mouse-y-scroll j-wheel-y-scroll");
                builder.AddAttribute(81, CssScope);
                if (consumptionList.Count > 0)
                {
                    builder.OpenElement(82, "div");
                    builder.AddAttribute(83, "class", "order-list");
                    builder.AddAttribute(84, CssScope);
                    foreach (var consumption in consumptionList)
                    {
                        builder.OpenComponent<ShopOrderListItemComp>(85);
                        builder.AddComponentParameter(86, "Consumption", consumption);
                        builder.AddComponentParameter(87, "OnConsumptionClick", EventCallback.Factory.Create<PosConsumptionInfo>(this, OnConsumptionClick));
                        // The row is highlighted by comparing Id with the selected row's Id. The
                        // comparison is false for every row when nothing is selected.
                        builder.AddComponentParameter(88, "IsSelected", consumption.Id == checkedConsumption?.Id);
                        builder.CloseComponent();
                    }
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(89, $"<div class=\"m-empty\" {CssScope}><div class=\"m-empty__text\" {CssScope}>暂无数据</div></div>");
                }
                builder.CloseElement();
                builder.CloseElement();

                // Paging controls appear only when there is more than one page. Example:
                // TotalCount 10 gives TotalPage 1, so they are hidden.
                if (TotalPage > 1)
                {
                    builder.OpenElement(90, "div");
                    builder.AddAttribute(91, "class", "print-pagination");
                    builder.AddAttribute(92, CssScope);
                    builder.OpenElement(93, "div");
                    builder.AddAttribute(94, "class", "m-pagination-2");
                    builder.AddAttribute(95, CssScope);
                    builder.OpenElement(96, "button");
                    builder.AddAttribute(97, "class", "m-pagination-2__prev");
                    // A false boolean value leaves the disabled attribute out of the element, so
                    // the button becomes enabled again.
                    builder.AddAttribute(98, "disabled", CurrentPage == 1);
                    builder.AddAttribute(99, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickPrePage));
                    builder.AddAttribute(100, CssScope);
                    builder.AddMarkupContent(101, "上一页");
                    builder.CloseElement();
                    builder.OpenElement(103, "div");
                    builder.AddAttribute(104, "class", "m-pagination-2__page");
                    builder.AddAttribute(105, CssScope);
                    // Shows, for example, "2/3" on the second of three pages.
                    builder.AddContent(106, $"{CurrentPage}/{TotalPage}");
                    builder.CloseElement();
                    builder.OpenElement(108, "button");
                    builder.AddAttribute(109, "class", "m-pagination-2__next");
                    builder.AddAttribute(110, "disabled", CurrentPage == TotalPage);
                    builder.AddAttribute(111, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickNextPage));
                    builder.AddAttribute(112, CssScope);
                    builder.AddMarkupContent(113, "下一页");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else
            {
                builder.OpenElement(114, "div");
                builder.AddAttribute(115, "class", "print-search");
                builder.AddAttribute(116, CssScope);
                builder.OpenElement(117, "div");
                builder.AddAttribute(118, "class", "print-search__content");
                builder.AddAttribute(119, CssScope);
                builder.AddMarkupContent(120, $"<i class=\"iconfont icon-order-search\" {CssScope}></i>");
                builder.OpenElement(121, "div");
                builder.AddAttribute(122, "class", "print-search__input");
                builder.AddAttribute(123, CssScope);
                builder.OpenComponent<DallalinInput>(124);
                builder.AddComponentParameter(125, "Class", "print-search__pwd-input");
                builder.AddComponentParameter(126, "PlaceHolder", "打印机名称");
                builder.AddComponentParameter(127, "IsAutoFocus", true);
                builder.AddComponentParameter(128, "MaxLength", 50);
                builder.AddComponentParameter(129, "ShowKeyBoard", true);
                builder.AddComponentParameter(130, "ShowClear", true);
                builder.AddComponentParameter(131, "Value", PrinterName);
                // Only stores the name. The printer list is filtered again when the search button
                // runs SearchPrinter.
                builder.AddComponentParameter(132, "ValueChanged", EventCallback.Factory.Create<string>(this, value => PrinterName = value));
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(134, "button");
                builder.AddAttribute(135, "class", "print-search__btn");
                builder.AddAttribute(136, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SearchPrinter()));
                builder.AddAttribute(137, CssScope);
                builder.AddMarkupContent(138, "搜索");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(140, "div");
                builder.AddAttribute(141, "class", "order");
                builder.AddAttribute(142, CssScope);
                builder.OpenElement(143, "div");
                builder.AddAttribute(144, "class", "order__content j-mouse-y-scroll j-wheel-y-scroll");
                builder.AddAttribute(145, CssScope);
                foreach (var item in printerList)
                {
                    builder.OpenElement(146, "div");
                    // The highlighted printer is the one whose PrinterId equals checkedPrinterId,
                    // and clicking an entry passes its own PrinterId.
                    builder.AddAttribute(147, "class", "printer " + (checkedPrinterId == item.PrinterId ? "selected" : ""));
                    builder.AddAttribute(148, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPrinterClick(item.PrinterId)));
                    builder.AddAttribute(149, CssScope);
                    builder.OpenElement(150, "div");
                    builder.AddAttribute(151, "class", "printer__img");
                    builder.AddAttribute(152, CssScope);
                    builder.OpenElement(153, "img");
                    // The synthetic entry (PrinterId 0) gets a different image and, below, no
                    // brand or scheme description.
                    builder.AddAttribute(154, "src", item.PrinterId == 0 ? "/images/print/printer_img.png" : "/images/print/printer_connect.png");
                    builder.AddAttribute(155, CssScope);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.OpenElement(157, "div");
                    builder.AddAttribute(158, "class", "printer__info");
                    builder.AddAttribute(159, CssScope);
                    builder.OpenElement(160, "div");
                    builder.AddAttribute(161, "class", "printer__name");
                    builder.AddAttribute(162, CssScope);
                    builder.AddContent(163, item.PrinterName);
                    builder.CloseElement();
                    builder.OpenElement(165, "div");
                    builder.AddAttribute(166, "class", "printer__desc");
                    builder.AddAttribute(167, CssScope);
                    if (item.PrinterId != 0)
                    {
                        builder.OpenElement(168, "span");
                        builder.AddAttribute(169, CssScope);
                        // Shows the description text of the printer's brand enum value.
                        builder.AddContent(170, EnumExtend.GetDescription(item.PrinterBrand));
                        builder.CloseElement();
                        // Shows the ticket-out names when they are set. Otherwise a fixed
                        // placeholder label is shown.
                        if (!string.IsNullOrWhiteSpace(item.TicketOutNameStr))
                        {
                            builder.OpenElement(171, "span");
                            builder.AddAttribute(172, CssScope);
                            builder.AddContent(173, item.TicketOutNameStr);
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.AddMarkupContent(174, $"<span {CssScope}>未配置打印方案</span>");
                        }
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(176, "div");
            builder.AddAttribute(177, "class", "print-task__right");
            builder.AddAttribute(178, CssScope);
            // Only one record pane exists at a time, depending on mode. The reference for the
            // other pane is cleared when the mode changes.
            if (SelectType == 0)
            {
                builder.OpenComponent<PrintOrderRecordPage>(179);
                // The reference is captured only after this component has rendered.
                // Until then, QueryConsumptionList defers its call to OnAfterRenderAsync.
                builder.AddComponentReferenceCapture(180, value => orderRecordPage = (PrintOrderRecordPage)value);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<PrintRecordPage>(181);
                // Same capture rule as the order pane. QueryPrinterList defers its search to
                // OnAfterRenderAsync until this reference is set.
                builder.AddComponentReferenceCapture(182, value => printRecordPage = (PrintRecordPage)value);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
