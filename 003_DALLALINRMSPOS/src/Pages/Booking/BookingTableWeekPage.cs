/*
 * Shows, for the selected date and time span, the tables that can be booked, grouped by floor
 * area. Each card shows one scheduled or arrived booking, or whether the table is occupied, and
 * area and state tabs narrow the list. Data flows from DataCache and TableOrderDataManager through
 * SearchTableList into AreaTables, which BuildRenderTree walks. OnParametersSetAsync rebuilds the
 * list on every parameter update, taking tab counts from the unfiltered list before reapplying the
 * remembered area and state. A click on a table either opens a detail dialog for its bookings or
 * toggles it in the selection, and the result goes to the parent through SelectedTablesChanged and
 * OnOrderIdChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.Booking;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.AutoPager;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Booking
{
    /// <summary>
    /// State shared by the methods below: AreaTables holds the area groups currently drawn,
    /// possibly filtered. ChoosedAreaId and SearchType remember the user's filters across parameter
    /// updates. SelectedTableIds mirrors SelectedTables so rendering can test selection by id.
    /// </summary>
    public class BookingTableWeekPage : BasePage
    {
        /// <summary>
        /// 选中日期
        /// </summary>
        [Parameter]
        public DateTime SelectedDate { get; set; } = DateTime.Today;
        /// <summary>
        /// 选中时间段
        /// </summary>
        [Parameter]
        public BiBusinessTimespanInfo SelectedTimespan { get; set; }
        /// <summary>
        /// 显示订单Page
        /// </summary>
        [Parameter]
        public bool IsShowBookingSavePage { get; set; } = false;
        /// <summary>
        /// 预约单列表
        /// </summary>
        /// <value>The booking orders.</value>
        [Parameter]
        public PagedList<BookingOrderLisViewModel>? BookingOrders { get; set; }
        /// <summary>
        /// 选中餐桌
        /// </summary>
        /// <value>The selected tables.</value>
        [Parameter]
        public List<BookingTableItemViewModel>? SelectedTables { get; set; }
        /// <summary>
        /// 是否指定餐桌
        /// </summary>
        /// <value>The is appoint table.</value>
        [Parameter]
        public bool IsAppointTable { get; set; } = false;
        /// <summary>
        /// 选中餐桌改变时回调事件
        /// </summary>
        /// <value>The selected tables changed.</value>
        [Parameter]
        public EventCallback<(List<BookingTableItemViewModel>, bool)> SelectedTablesChanged { get; set; }
        /// <summary>
        /// 当前订单改变时回调事件
        /// </summary>
        /// <value>The order identifier changed.</value>
        [Parameter]
        public EventCallback<(long, bool)> OnOrderIdChanged { get; set; }
        /// <summary>
        /// 选中区域
        /// </summary>
        /// <value>The areas.</value>
        private List<BookingAreaViewModel> Areas { get; set; } = new List<BookingAreaViewModel>();
        /// <summary>
        /// 餐桌列表
        /// </summary>
        /// <value>The area tables.</value>
        private List<BookingAreaTablesViewModel> AreaTables { get; set; } = new List<BookingAreaTablesViewModel>();
        /// <summary>
        /// 选中区域Id
        /// </summary>
        /// <value>The choosed area identifier.</value>
        private long ChoosedAreaId { get; set; }
        /// <summary>
        /// 餐桌搜索类型
        /// </summary>
        /// <value>The type of the search.</value>
        private BookingTableSearchType SearchType { get; set; }
        /// <summary>
        /// 餐桌搜索类型
        /// </summary>
        /// <value>The type of the search.</value>
        private List<BookingTableSearchTypeViewModel> SearchTypeList { get; set; } = new List<BookingTableSearchTypeViewModel>();
        /// <summary>
        /// 选中的餐桌Id集合
        /// </summary>
        /// <value>The selected table identifiers.</value>
        private List<long> SelectedTableIds { get; set; } = new List<long>();
        /// <summary>
        /// 店铺配置
        /// </summary>
        /// <value>The on line config.</value>
        private ShopSystemConfigVModel onlineConfig = new ShopSystemConfigVModel();
        /// <summary>
        /// 视图初始化
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Areas are built only here, from the cached floor list, so an area is a floor and its
            // AreaId is the FloorId; tables whose FloorId matches no floor here are never listed.
            this.Areas = DataCache.Instance.Floors.Select(x => new BookingAreaViewModel
            {
                AreaId = x.FloorId,
                AreaName = x.FloorName,
            }).ToList();

            // The config is read once; BuildTableCard uses its ShowReservationTableCardFollower
            // value to choose which person, if any, appears in each card footer.
            onlineConfig = DataCache.Instance.OnlineConfig;
            await base.OnInitializedAsync();
        }
        /// <summary>
        /// Ons the parameters set asynchronous.
        /// </summary>
        /// <returns>The parameters set asynchronous.</returns>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // Each parameter change first rebuilds the table list with the default arguments: all
            // areas and all search types. The chosen area and state are reapplied below, after the
            // tab counts are taken, so the list matches the highlighted tab.
            SearchTableList();

            // Counts are taken while AreaTables still holds every area with every table, so each
            // tab shows its total regardless of the chosen area or state; SelectArea and
            // SelectSearchType do not recompute them.
            OnInitBookingTableSearchTypeListAsync();

            // With ChoosedAreaId 0 and a SearchType whose underlying value is 0, neither filter
            // applies and this build gives the same list as the first one.
            SearchTableList(this.ChoosedAreaId, this.SearchType);
        }
        /// <summary>
        /// Ons the initialize booking table search type list asynchronous.
        /// </summary>
        private void OnInitBookingTableSearchTypeListAsync()
        {
            // One tab is made for each value that Enum.GetValues returns for
            // BookingTableSearchType, in that order. Each count uses the same predicate that
            // SearchTableList applies for that state, so the two switches must change together or
            // a tab's number will not match its list. Any value missing from both switches counts
            // 0 and gets an empty CSS class.
            this.SearchTypeList = Enum.GetValues(typeof(BookingTableSearchType)).Cast<BookingTableSearchType>().Select(serchType =>
            {
                // TableClass becomes part of the tab icon's CSS classes in BuildRenderTree; for
                // example, Free yields "status-tabs__icon free ...
                // b-booking-status-tabs-icon-color--free".
                return new BookingTableSearchTypeViewModel
                {
                    SearchType = serchType,
                    TableCount = serchType switch
                    {
                        BookingTableSearchType.All => AreaTables.SelectMany(x => x.Tables).Count(),
                        BookingTableSearchType.Free => AreaTables.SelectMany(x => x.Tables).Where(x => x.BookingOrderItems.Count == 0 && x.IsEmpty).Count(),
                        BookingTableSearchType.DuringMeal => AreaTables.SelectMany(x => x.Tables).Where(x => !x.IsEmpty).Count(),
                        BookingTableSearchType.Normal => AreaTables.SelectMany(x => x.Tables).Where(x => x.HasNormal).Count(),
                        BookingTableSearchType.Banquet => AreaTables.SelectMany(x => x.Tables).Where(x => x.HasBanquet).Count(),
                        BookingTableSearchType.Arrived => AreaTables.SelectMany(x => x.Tables).Where(x => x.HasArrived).Count(),
                        BookingTableSearchType.NotOrderDish => AreaTables.SelectMany(x => x.Tables).Where(x => !x.HasOrderDish).Count(),
                        BookingTableSearchType.HasOrderDish => AreaTables.SelectMany(x => x.Tables).Where(x => x.HasOrderDish).Count(),
                        _ => 0
                    },
                    TableClass = serchType switch
                    {
                        BookingTableSearchType.All => "all",
                        BookingTableSearchType.Free => "free",
                        BookingTableSearchType.DuringMeal => "during-meal",
                        BookingTableSearchType.Normal => "normal-booking",
                        BookingTableSearchType.Banquet => "banquet-booking",
                        BookingTableSearchType.Arrived => "arrived",
                        BookingTableSearchType.NotOrderDish => "not-order-dish",
                        BookingTableSearchType.HasOrderDish => "has-order-dish",
                        _ => "",
                    }
                };
            }).ToList();
        }
        /// <summary>
        /// 查询餐桌列表
        /// </summary>
        /// <param name="choosedAreaId">Choosed area identifier.</param>
        /// <param name="searchType">Search type.</param>
        private void SearchTableList(long choosedAreaId = 0, BookingTableSearchType searchType = BookingTableSearchType.All)
        {
            // 所有允许预约的餐桌Id集合
            var canBookingTableIds = DataCache.Instance.Tables.Where(x => x.IsAllowBook == 1 && x.TableStatus == 1 && x.StatusCode == 1).Select(x => x.DiningTableId).ToList();
            // 筛选符合条件的餐桌列表
            var orderTables = TableOrderDataManager.AllTables.Where(t => (!t.IsEmpty && t.CurrentOrder.VirtualTableSerial == 0 || t.IsEmpty) && canBookingTableIds.Contains(t.TableId));
            // 已经选中的餐桌Id集合
            SelectedTableIds = SelectedTables.Select(x => x.TableId).ToList();

            // A table is listed only if it is bookable (IsAllowBook, TableStatus and StatusCode
            // all equal 1) and is either empty or occupied by an order whose VirtualTableSerial is
            // 0. Because && binds tighter than ||, the condition reads (occupied and serial 0) or
            // empty. orderTables is a deferred LINQ query, so it is evaluated again for each area
            // and each IsEmpty lookup. SelectedTableIds is rebuilt from the parent's
            // SelectedTables on every call.
            this.AreaTables.Clear();

            // Groups follow the order of Areas; every area gets an entry here, even one with no
            // tables, until a state filter removes empty ones.
            foreach (var area in this.Areas)
            {
                // BookingOrderItems keeps each order in BookingOrders.Items that is Scheduled or
                // Arrived and whose table config lists this table; a null Items gives an empty
                // list. An order placed on two tables appears on both cards.
                this.AreaTables.Add(new BookingAreaTablesViewModel
                {
                    AreaId = area.AreaId,
                    AreaName = area.AreaName,
                    Tables = orderTables.Where(x => x.FloorId == area.AreaId).Select(x => new BookingTableViewModel
                    {
                        AreaId = area.AreaId,
                        AreaName = area.AreaName,
                        TableId = x.TableId,
                        TableName = x.TableName,
                        TablePeopleNum = x.TablePeopleNum,
                        IsEmpty = orderTables.FirstOrDefault(s => s.TableId == x.TableId)?.IsEmpty ?? true,
                        BookingOrderItems = BookingOrders.Items?.Where(o => o.BookingTableConfigObject?.Any(s => s.TableId == x.TableId) == true && (o.Status == BookingOrderStatus.Scheduled || o.Status == BookingOrderStatus.Arrived)).ToList() ?? new List<BookingOrderLisViewModel>(),
                    }).ToList()
                });

                // 每桌优先取已预约的预约单
                foreach (var table in AreaTables.SelectMany(x => x.Tables).Where(x => x.BookingOrderItems.Count > 0))
                {
                    // Chooses the order a card shows: the first Scheduled order if there is one,
                    // otherwise the first item, which can only be Arrived given the status filter.
                    // Example: [Arrived A, Scheduled B, Scheduled C] gives B; [Arrived A] gives A.
                    // The loop walks every area added so far, so earlier tables are recomputed
                    // with the same result. Tables without items are not assigned a BookingView
                    // here.
                    var bookingOrder = table.BookingOrderItems.Any(x => x.Status == BookingOrderStatus.Scheduled) ? table.BookingOrderItems.Where(x => x.Status == BookingOrderStatus.Scheduled).FirstOrDefault() : table.BookingOrderItems.FirstOrDefault();
                    table.BookingView = table.GetBookingTableShowInfo(bookingOrder);
                }
            }

            // An id of 0 means all areas, matching the "全部" entry in BuildAreaPager; any other id
            // keeps only that area, and an id with no match leaves AreaTables empty.
            if (choosedAreaId > 0)
            {
                this.AreaTables = this.AreaTables.Where(x => x.AreaId == choosedAreaId).ToList();
            }

            // The comparison uses the enum's underlying number, so only a state above 0 filters. A
            // state with value 0 keeps every table and also keeps areas that have none.
            if (searchType > 0)
            {
                foreach (var a in AreaTables)
                {
                    // Free means no scheduled or arrived order and no current order, and
                    // DuringMeal means an order is open. The other states read flags on the table
                    // view model. Each predicate must match its count in
                    // OnInitBookingTableSearchTypeListAsync.
                    a.Tables = searchType switch
                    {
                        BookingTableSearchType.All => a.Tables,
                        BookingTableSearchType.Free => a.Tables.Where(x => x.BookingOrderItems.Count == 0 && x.IsEmpty).ToList(),
                        BookingTableSearchType.DuringMeal => a.Tables.Where(x => !x.IsEmpty).ToList(),
                        BookingTableSearchType.Normal => a.Tables.Where(x => x.HasNormal).ToList(),
                        BookingTableSearchType.Banquet => a.Tables.Where(x => x.HasBanquet).ToList(),
                        BookingTableSearchType.Arrived => a.Tables.Where(x => x.HasArrived).ToList(),
                        BookingTableSearchType.NotOrderDish => a.Tables.Where(x => !x.HasOrderDish).ToList(),
                        BookingTableSearchType.HasOrderDish => a.Tables.Where(x => x.HasOrderDish).ToList(),
                        _ => a.Tables
                    };
                }

                // Areas with no matching tables are dropped, so a state filter never leaves an
                // empty area block.
                this.AreaTables = this.AreaTables.Where(x => x.Tables.Count > 0).ToList();
            }
        }
        /// <summary>
        /// 选中区域
        /// </summary>
        /// <param name="areaId">Area identifier.</param>
        private void SelectArea(long areaId)
        {
            // The area is remembered so OnParametersSetAsync reapplies it, and the list is rebuilt
            // under the current state filter.
            this.ChoosedAreaId = areaId;
            this.SearchTableList(areaId, this.SearchType);
        }
        /// <summary>
        /// 选择类型
        /// </summary>
        /// <param name="searchType">Search type.</param>
        private void SelectSearchType(BookingTableSearchType searchType)
        {
            // The state is remembered for later parameter updates, and the list is rebuilt for the
            // current area; the tab counts are left unchanged.
            this.SearchType = searchType;
            this.SearchTableList(this.ChoosedAreaId, searchType);
        }
        /// <summary>
        /// 选中餐桌
        /// </summary>
        /// <param name="table">餐桌对象</param>
        private async Task OnTableClick(BookingTableViewModel table)
        {
            // 存在预约订单项，点击跳转预约单对话框
            if (table.BookingOrderItems.Count > 0 && !IsShowBookingSavePage)
            {
                // Cards with bookings open the detail dialog unless the page is in booking-save
                // mode, where every click only toggles selection. Title and DateDisplay carry the
                // same text: the table name, the date as MM月dd日, and the time span's display name,
                // or "全天" when none is selected.
                var dialogOption = new DialogCompOption
                {
                    Title = $"{table.TableName}({SelectedDate.ToString("MM月dd日")}|{(SelectedTimespan?.DisplayName ?? "全天")})",
                    IsKeyboard = true,
                    Size = BootstrapBlazor.Components.Size.Large,
                    IsBackdrop = true,
                    ComponentParamters = new Dictionary<string, object>
                    {
                        ["TableInfo"] = table,
                        ["DateDisplay"] = $"{table.TableName}({SelectedDate.ToString("MM月dd日")}|{(SelectedTimespan?.DisplayName ?? "全天")})"
                    }
                };
                // Awaiting the dialog means the parent is notified only after it closes; the
                // result supplies the order id and whether to go on to the save page.
                var dialogResult = await AlertDialog.ShowDialog<BookingTableDetailDialog, BookingTableDetailResult>(dialogOption);

                if (dialogResult.IsShowBookingSavePage)
                {
                    // The table is appended to both SelectedTableIds and SelectedTables, keeping
                    // them in step. SelectedTables is the list the parent passed in, so the
                    // parent's list object changes too, although SelectedTablesChanged is not
                    // raised in this branch.
                    SelectedTableIds.Add(table.TableId);
                    SelectedTables.Add(table);
                }

                // Raised after every dialog, whether or not the save page was requested, with the
                // dialog's OrderId and flag.
                await OnOrderIdChanged.InvokeAsync((dialogResult.OrderId, dialogResult.IsShowBookingSavePage));
            }
            else
            {
                // A click on a selected table removes it from both lists, and a click on any other
                // table adds it. Rendering marks selection from SelectedTableIds, so the card's
                // highlight flips on the next render.
                if (SelectedTableIds.Contains(table.TableId))
                {
                    SelectedTableIds.Remove(table.TableId);
                    // RemoveAll by id drops every entry for this table in the parent's list.
                    SelectedTables.RemoveAll(x => x.TableId == table.TableId);
                }
                else
                {
                    SelectedTableIds.Add(table.TableId);
                    SelectedTables.Add(table);
                }

                // The same SelectedTables instance goes back to the parent together with
                // IsAppointTable, already updated by the toggle above.
                await SelectedTablesChanged.InvokeAsync((SelectedTables, IsAppointTable));

                // In save mode only SelectedTablesChanged is raised; outside it, OnOrderIdChanged
                // follows with -1 and true.
                if (!IsShowBookingSavePage)
                {
                    // 从预约单列表跳转过来的，选中餐桌不弹出预约单保存对话框
                    await OnOrderIdChanged.InvokeAsync((-1, true));
                }
            }
        }
        /// <summary>
        /// 渲染视图
        /// </summary>
        /// <param name="builder">Render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Layout: a section whose header holds the area pager and whose body holds the table
            // list and the state tabs. Sequence numbers are fixed literals so the renderer can
            // match frames between renders. Loops wrap each item in a region so the helper methods
            // can restart their numbering at 0.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "week-section");
            builder.AddAttribute(2, "data-flag", "BookingTableWeekPage");

            // 区域选择
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "week-section__header");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "areas");
            builder.OpenComponent<AutoPagerComp>(7);
            builder.AddComponentParameter(8, "ItemClassName", "areas__item");
            builder.AddComponentParameter(9, "Direction", DirectionType.horizontal);
            // BuildAreaPager is passed as the pager's ChildContent, so it is rendered inside
            // AutoPagerComp with its own numbering.
            builder.AddAttribute(10, "ChildContent", (RenderFragment)BuildAreaPager);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "week-section__body");

            // 餐桌列表
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "dining-table");
            foreach (var areaTables in AreaTables)
            {
                // One region per area lets BuildAreaTables reuse sequence numbers from 0 for every
                // area without clashing.
                builder.OpenRegion(15);
                BuildAreaTables(builder, areaTables);
                builder.CloseRegion();
            }
            builder.CloseElement();

            // 餐桌状态筛选
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "status-tabs");
            foreach (var item in SearchTypeList)
            {
                builder.OpenElement(18, "div");
                // A tab is highlighted when it equals the remembered SearchType, and clicking it
                // re-filters through SelectSearchType. The foreach variable is fresh on each
                // iteration, so each lambda captures its own item.
                builder.AddAttribute(19, "class", "status-tabs__tab " + (SearchType == item.SearchType ? "selected" : ""));
                builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectSearchType(item.SearchType)));
                builder.OpenElement(21, "span");
                builder.AddAttribute(22, "class", $"status-tabs__icon {item.TableClass} b-booking-status-tabs-icon-color b-booking-status-tabs-icon-color--{item.TableClass}");
                builder.CloseElement();
                builder.OpenElement(23, "span");
                builder.AddAttribute(24, "class", "status-tabs__title");
                builder.AddContent(25, item.SearchTypeDesc);
                builder.CloseElement();
                builder.OpenElement(26, "span");
                builder.AddAttribute(27, "class", "status-tabs__count");
                // The count shown is the one computed in OnParametersSetAsync from the unfiltered
                // list, for example "(12)".
                builder.AddContent(28, $"({item.TableCount})");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
        /// <summary>
        /// 渲染区域分页内容
        /// </summary>
        /// <param name="builder">Render tree builder.</param>
        private void BuildAreaPager(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "areas__content");
            builder.OpenElement(2, "div");
            // "全部" is highlighted while ChoosedAreaId is 0, and clicking it clears the area
            // filter.
            builder.AddAttribute(3, "class", "areas__item " + (ChoosedAreaId == 0 ? "selected" : ""));
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectArea(0)));
            builder.AddContent(5, "全部");
            builder.CloseElement();
            builder.OpenComponent<AutoPagerScrollContainerComp>(6);
            builder.AddComponentParameter(7, "ClassName", "areas__list j-mouse-x-scroll");
            // The nested fragment lists every entry in Areas, not only areas with matching tables,
            // so an area can be chosen even when the current state filter leaves it empty.
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(listBuilder =>
            {
                foreach (var area in Areas)
                {
                    listBuilder.OpenElement(9, "div");
                    listBuilder.AddAttribute(10, "class", "areas__item " + (ChoosedAreaId == area.AreaId ? "selected" : ""));
                    listBuilder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectArea(area.AreaId)));
                    listBuilder.OpenElement(12, "span");
                    listBuilder.AddContent(13, area.AreaName);
                    listBuilder.CloseElement();
                    listBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "areas__pagination");
            // The previous and next controls receive only a class name and icon markup as content.
            builder.OpenComponent<AutoPagerPrevComp>(16);
            builder.AddComponentParameter(17, "ClassName", "areas__pagination-prev");
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(19, "<i class=\"iconfont icon-home-pre\"></i>")));
            builder.CloseComponent();
            builder.OpenComponent<AutoPagerNextComp>(20);
            builder.AddComponentParameter(21, "ClassName", "areas__pagination-next");
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(23, "<i class=\"iconfont icon-home-next\"></i>")));
            builder.CloseComponent();
            builder.CloseElement();
        }
        /// <summary>
        /// 渲染区域餐桌
        /// </summary>
        /// <param name="builder">Render tree builder.</param>
        /// <param name="areaTables">区域餐桌</param>
        private void BuildAreaTables(RenderTreeBuilder builder, BookingAreaTablesViewModel areaTables)
        {
            // The heading with date and time span is drawn only when the area has tables; an area
            // kept without a state filter but with no tables still renders an empty list
            // container.
            if (areaTables.Tables?.Count > 0)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "dining-table__area-title");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "dining-table__area-name");
                builder.AddContent(4, areaTables.AreaName);
                builder.CloseElement();
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "dining-table__area-title-control");
                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class", "dining-table__area-date");
                // The date comes from DateTimeExtend.ToDateString, followed by the weekday name
                // from DateTimeUtil.GetCurrentWeekName in parentheses; every area heading repeats
                // the same date and time span.
                builder.AddContent(9, $"{DateTimeExtend.ToDateString(SelectedDate)}({DateTimeUtil.GetCurrentWeekName(SelectedDate, 2)})");
                builder.CloseElement();
                builder.OpenElement(10, "span");
                builder.AddAttribute(11, "class", "dining-table__area-date-time");
                // With no time span selected, the heading shows "全天", the same fallback used in
                // the dialog title.
                builder.AddContent(12, SelectedTimespan?.DisplayName ?? "全天");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "dining-table__list");
            foreach (var table in areaTables.Tables)
            {
                // Each card gets its own region so BuildTableCard can number its frames from 0.
                builder.OpenRegion(15);
                BuildTableCard(builder, table);
                builder.CloseRegion();
            }
            builder.CloseElement();
        }
        /// <summary>
        /// 渲染餐桌卡片
        /// </summary>
        /// <param name="builder">Render tree builder.</param>
        /// <param name="table">餐桌对象</param>
        private void BuildTableCard(RenderTreeBuilder builder, BookingTableViewModel table)
        {
            // 已预约的预约单数量
            var bookingCount = table.BookingOrderItems?.Count(x => x.Status == BookingOrderStatus.Scheduled) ?? 0;
            // bookingCount counts only Scheduled orders, so a table with two Scheduled orders and
            // one Arrived order gets 2. The "单" badge below appears only when this count is above
            // 1.
            var bookingView = table.BookingView;

            builder.OpenElement(0, "div");
            // The colour class ends with BookingView's TableCardClass, or with nothing when the
            // table has no BookingView, and "selected" is added when the id is in
            // SelectedTableIds.
            builder.AddAttribute(1, "class", $"dining-table__item b-booking-dining-table-status-color b-booking-dining-table-status-color--{bookingView?.TableCardClass} {(SelectedTableIds.Contains(table.TableId) ? "selected" : "")}");
            // The click passes this card's view model, the same object that OnTableClick may add
            // to SelectedTables.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTableClick(table)));
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dining-table__name");
            builder.AddContent(5, table.TableName);
            builder.CloseElement();

            // Cards with at least one Scheduled or Arrived order show details from BookingView;
            // all others show occupancy and seat count instead.
            if (!IEnumerableExtend.IsNullOrEmpty(table.BookingOrderItems))
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "dining-table__body");
                if (bookingCount > 1)
                {
                    builder.OpenElement(8, "div");
                    builder.AddAttribute(9, "class", "dining-table__order-count");
                    builder.AddContent(10, bookingCount);
                    builder.AddContent(11, "单");
                    builder.CloseElement();
                }
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "dining-table__customer");
                builder.OpenElement(14, "span");
                builder.AddContent(15, bookingView?.CustomerName);
                builder.CloseElement();
                // The phone span is added only when the phone has non-whitespace text; the name
                // span is always emitted, even when the name is empty.
                if (!string.IsNullOrWhiteSpace(bookingView?.Phone))
                {
                    builder.OpenElement(16, "span");
                    builder.AddContent(17, bookingView?.Phone);
                    builder.CloseElement();
                }
                builder.CloseElement();
                // Whether the banquet line appears depends on the table's HasBanquet flag, but its
                // text comes from the displayed order's BanquetDesc.
                if (table.HasBanquet)
                {
                    builder.OpenElement(18, "div");
                    builder.AddAttribute(19, "class", "dining-table__banquet");
                    builder.AddContent(20, bookingView?.BanquetDesc);
                    builder.CloseElement();
                }
                // The remark line, prefixed with "备:", appears only when
                // StringExtend.IsNullOrEmpty reports text.
                if (!StringExtend.IsNullOrEmpty(bookingView.Remark))
                {
                    builder.OpenElement(21, "div");
                    builder.AddAttribute(22, "class", "dining-table__remark");
                    builder.AddContent(23, "备:");
                    builder.AddContent(24, bookingView.Remark);
                    builder.CloseElement();
                }
                // The time, pre-order dish, deposit and table standard tags all sit inside this
                // block, so a booking without BookingTimeDesc shows none of them.
                if (!string.IsNullOrEmpty(bookingView?.BookingTimeDesc))
                {
                    builder.OpenElement(25, "div");
                    builder.AddAttribute(26, "class", "dining-table__tags");
                    builder.OpenElement(27, "span");
                    builder.AddAttribute(28, "class", "dining-table__tag dining-table__tag--time-tag b-booking-dining-table-tag-color b-booking-dining-table-tag-color--time-tag");
                    builder.AddContent(29, bookingView?.BookingTimeDesc);
                    builder.CloseElement();
                    if (bookingView?.IsOrderDish == true)
                    {
                        builder.AddMarkupContent(30, "<span class=\"dining-table__tag b-booking-dining-table-tag-color b-booking-dining-table-tag-color--dish-tag\">预点菜</span>");
                    }
                    if (bookingView?.IsPayDeposit == true)
                    {
                        builder.AddMarkupContent(31, "<span class=\"dining-table__tag b-booking-dining-table-tag-color b-booking-dining-table-tag-color--pay-deposit-tag\">订金</span>");
                    }
                    // This is a lifted comparison on a nullable value, so a null amount compares
                    // false and the tag is skipped; the tag reuses the deposit tag's colour class.
                    if (bookingView?.TableStandardAmount > 0)
                    {
                        builder.OpenElement(32, "div");
                        builder.AddAttribute(33, "class", "dining-table__tag b-booking-dining-table-tag-color b-booking-dining-table-tag-color--pay-deposit-tag");
                        builder.AddContent(34, "餐标￥");
                        builder.AddContent(35, bookingView?.TableStandardAmount);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "dining-table__footer");
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "dining-table__count");
                // Booked cards show the booking's diner count, while empty cards show the table's
                // seat count.
                builder.AddContent(40, bookingView?.DinerCount);
                builder.AddContent(41, " 人");
                builder.CloseElement();
                // With Hide the follower block is omitted, with CreatedBy it shows the creator's
                // name, and any other setting shows the account manager's name.
                if (onlineConfig.ShowReservationTableCardFollower != BookingFollowerShowType.Hide)
                {
                    builder.OpenElement(42, "div");
                    builder.AddAttribute(43, "class", "dining-table__created-name");
                    if (onlineConfig.ShowReservationTableCardFollower == BookingFollowerShowType.CreatedBy)
                    {
                        builder.AddContent(44, bookingView?.CreatedByName);
                    }
                    else
                    {
                        builder.AddContent(45, bookingView?.AccountManagerName);
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                // A table with no booking but an open order gets the "用餐中" label; an empty table
                // shows only the footer.
                if (!table.IsEmpty)
                {
                    builder.AddMarkupContent(46, "<div class=\"dining-table__status\">用餐中</div>");
                }
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "dining-table__footer dining-table__footer--empty");
                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "class", "dining-table__people-num");
                // The table's seat capacity is followed by " 人", for example "4 人".
                builder.AddContent(51, table.TablePeopleNum);
                builder.AddContent(52, " 人");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
