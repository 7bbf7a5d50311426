/*
 * Renders the booking order panel for one selected date and optional business timespan: a header
 * with counts, a row of status tabs, order cards split into a pending group and a lapsed group,
 * and print and create buttons. The orders and tab counts come in as parameters. The page never
 * filters BookingOrders itself; each change of conditions is sent out through OnSearchParamChanged
 * as a new query starting at page 1. The fields isOrderDish and selectedStatus keep the current
 * conditions, so tab clicks and the filter dialog each carry over what the other set. Card clicks
 * and the create button report through OnOrderIdChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using static DALLALIN.RMS.Models.ViewModels.Booking.BookingOrderListSummaryResponseModel;

namespace DALLALIN.RMS.POS.Pages.Booking
{
    /// <summary>
    /// 预订单列表页
    /// </summary>
    public class BookingOrderListPage : BasePage
    {
        /// <summary>
        /// Blazor scoped-CSS attribute. It is added as a value-less attribute to every element the
        /// page opens, and it is repeated inside the literal markup strings, so the page's isolated
        /// style rules match all of its elements.
        /// </summary>
        private const string ScopeId = "b-gy7c70na6i";

        /// <summary>
        /// Current "pre-ordered dish" condition. -1 means no condition and 1 means orders with
        /// pre-ordered dishes (ApplyFilters labels 1 as 已预点餐 and any other value as 未预点餐). It is
        /// sent with every query, so a tab click keeps the dialog's choice.
        /// </summary>
        private int isOrderDish = -1;
        /// <summary>
        /// Status condition sent in queries. It also decides which tab gets the "selected" class,
        /// by equality with each StatusCountItem.Status.
        /// </summary>
        private BookingOrderStatus selectedStatus = BookingOrderStatus.全部;
        /// <summary>
        /// Labels for the conditions picked in the filter dialog. ApplyFilters rebuilds them and
        /// ClearAllFilters empties them.
        /// </summary>
        private List<string> ActiveFilterLabels = new List<string>();
        /// <summary>
        /// Raised with a complete query model each time the status tab, the dialog filter or the
        /// cleared filters change.
        /// </summary>
        [Parameter] public EventCallback<BookingOrderListParamModel> OnSearchParamChanged { get; set; }
        /// <summary>
        /// Id of the order whose card gets the "active" class. It is compared with each order's Id
        /// in BuildOrderCard.
        /// </summary>
        [Parameter] public long SelectedOrderId { get; set; }
        [Parameter] public DateTime SelectedDate { get; set; }
        /// <summary>
        /// When null, the header and the print title fall back to "全天".
        /// </summary>
        [Parameter] public BiBusinessTimespanInfo? SelectedTimespan { get; set; }
        /// <summary>
        /// Null Items is treated as an empty list: the counts show 0 and the empty-state block is
        /// rendered.
        /// </summary>
        [Parameter] public PagedList<BookingOrderLisViewModel>? BookingOrders { get; set; }
        /// <summary>
        /// One tab is rendered per entry, in list order.
        /// </summary>
        [Parameter] public List<BookingOrderStatusCountItem> StatusCountList { get; set; }
        /// <summary>
        /// Tuple of an order id and an add flag. The create button sends (0, true), and a card
        /// click sends (the card's id, false).
        /// </summary>
        [Parameter] public EventCallback<(long orderId, bool isAdd)> OnOrderIdChanged { get; set; }

        /// <summary>
        /// Evaluated once from the operator's permission when the page initialises.
        /// </summary>
        private bool IsShowCompletePhone { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // The flag is true only when VerifyPower returns 有权限. Any other status leaves it
            // false.
            IsShowCompletePhone = VerifyPower(PosOperateType.基础管理_预订单_显示完整手机号) == VerifyPowerStatus.有权限;
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 显示筛选弹窗
        /// </summary>
        private async Task ShowFilterDialog()
        {
            DialogCompOption option = new DialogCompOption
            {
                Title = "",
                IsKeyboard = true,
                Size = BootstrapBlazor.Components.Size.Medium
            };

            // Opens the filter dialog and awaits the model it returns. That model becomes the
            // outgoing query after its paging is reset.
            BookingOrderListParamModel filter = await AlertDialog.ShowDialog<BookingOrderFilterDialog, BookingOrderListParamModel>(option);
            // A result with neither condition set (IsOrderDish -1 and Status 全部) is ignored. In
            // that case the fields, labels and current list all stay as they were, and clearing is
            // left to ClearAllFilters.
            if (filter.IsOrderDish != -1 || filter.Status != BookingOrderStatus.全部)
            {
                // Paging restarts at page 1 with the largest possible page size, so a single page
                // can hold every matching order. The header counts are then taken from that one
                // page's Items.
                filter.PageNum = 1;
                filter.PageSize = int.MaxValue;
                // The dialog's choices replace both stored conditions before the query goes out.
                // Later tab clicks then reuse this IsOrderDish, and the tab row highlights this
                // Status.
                isOrderDish = filter.IsOrderDish;
                selectedStatus = filter.Status;
                ApplyFilters(filter);
                await OnSearchParamChanged.InvokeAsync(filter);
            }
        }

        /// <summary>
        /// Handles a status tab click. It reuses the stored isOrderDish, so the dish condition from
        /// the dialog survives switching tabs.
        /// </summary>
        private async Task OnStatusChange(BookingOrderStatus status)
        {
            selectedStatus = status;
            // A tab click sends the status together with the current IsOrderDish condition, and
            // ActiveFilterLabels are left as they were.
            await OnSearchParamChanged.InvokeAsync(new BookingOrderListParamModel
            {
                PageNum = 1,
                PageSize = int.MaxValue,
                IsOrderDish = isOrderDish,
                Status = selectedStatus
            });
        }

        /// <summary>
        /// Handles the create button. Today and later dates raise OnOrderIdChanged with id 0 and
        /// isAdd true; earlier dates are rejected.
        /// </summary>
        private async Task OnBookingOrderSave()
        {
            // Both sides are compared at midnight precision via DateTime.Now.Date, so any date
            // before today fails and today itself passes.
            if (SelectedDate < DateTime.Now.Date)
            {
                await AlertDialog.ShowErrorMessage("历史时间不可创建预订单,请切换日期");
                // Returns after the error so no add request is raised for a past date.
                return;
            }
            await OnOrderIdChanged.InvokeAsync((0, true));
        }

        /// <summary>
        /// 应用筛选条件
        /// </summary>
        private void ApplyFilters(BookingOrderListParamModel filter)
        {
            // The list is cleared first, so repeated dialog results replace the labels rather than
            // piling them up.
            ActiveFilterLabels.Clear();
            if (filter.IsOrderDish != -1)
            {
                // Example: IsOrderDish 1 adds "已预点餐", and IsOrderDish 0 adds "未预点餐". At -1 the
                // check above skips this step.
                ActiveFilterLabels.Add(filter.IsOrderDish == 1 ? "已预点餐" : "未预点餐");
            }

            // Compares the enum by its underlying value, so only statuses ordered above 全部 add
            // their description as a label.
            if (filter.Status > BookingOrderStatus.全部)
            {
                ActiveFilterLabels.Add(filter.Status.GetDescription());
            }
        }

        /// <summary>
        /// Resets both stored conditions and the labels to their defaults. It then requests page 1
        /// of the unfiltered list with IsOrderDish -1 and Status 全部.
        /// </summary>
        private async Task ClearAllFilters()
        {
            ActiveFilterLabels.Clear();
            isOrderDish = -1;
            selectedStatus = BookingOrderStatus.全部;
            await OnSearchParamChanged.InvokeAsync(new BookingOrderListParamModel { PageNum = 1, PageSize = int.MaxValue, IsOrderDish = isOrderDish, Status = selectedStatus });
        }

        /// <summary>
        /// 显示打印弹窗
        /// </summary>
        private async Task ShowPrintDialog()
        {
            // Builds the print dialog. The title uses the "MM月dd日" format, which pads both parts
            // (month 3, day 5 gives "03月05日"). It is followed by the timespan's
            // BusinessTimespanName, or "全天" when no timespan is selected.
            DialogCompOption option = new DialogCompOption
            {
                Title = $"确定打印内容({SelectedDate.ToString("MM月dd日")} {SelectedTimespan?.BusinessTimespanName ?? "全天"})",
                IsKeyboard = true,
                Size = BootstrapBlazor.Components.Size.Medium,
                ComponentParamters = new Dictionary<string, object?>()
                {
                    ["BookingOrders"] = BookingOrders?.Items ?? new List<BookingOrderLisViewModel>(),
                    ["SelectedDate"] = SelectedDate
                }
            };
            // The dialog's returned model is not used here, so printing is handled entirely inside
            // the dialog.
            await AlertDialog.ShowDialog<PrintBookingOrderListDialog, PrintBookingOrderListParamModel>(option);
        }

        /// <summary>
        /// 获取状态对应的CSS类
        /// </summary>
        private string GetStatusClass(BookingOrderStatus status)
        {
            // Maps a status to the suffix of the status-colour class. Example: 已到店 gives
            // "arrived", so the tag class ends in "b-booking-order-status-color--arrived". A
            // status with no mapping gives "", leaving the class ending in "--".
            return status switch
            {
                BookingOrderStatus.未到店 => "not-arrived",
                BookingOrderStatus.已到店 => "arrived",
                BookingOrderStatus.预订过期 => "overdue",
                BookingOrderStatus.取消预订 => "cancel",
                _ => ""
            };
        }

        /// <summary>
        /// Handles a card click, reporting the card's id with isAdd false.
        /// </summary>
        private async Task OnOrderDetailClickAsync(long orderId)
        {
            await OnOrderIdChanged.InvokeAsync((orderId, false));
        }

        /// <summary>
        /// Builds the markup by hand. Sequence numbers are fixed constants in source order so
        /// Blazor's diffing can match nodes between renders. Inside loops the same numbers repeat
        /// on every pass.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Items is read once. Every count and group below works from this same list, and a
            // null list makes the counts show 0.
            List<BookingOrderLisViewModel>? items = BookingOrders?.Items;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "booking-order");
            builder.AddAttribute(2, "data-flag", "BookingOrderListPage");
            // Each OpenElement is followed by AddAttribute(n, ScopeId), which adds the scoped-CSS
            // attribute with no value.
            builder.AddAttribute(3, ScopeId);

            // 头部信息
            builder.OpenElement(4, "header");
            builder.AddAttribute(5, "class", "booking-order__header");
            builder.AddAttribute(6, ScopeId);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "order-info");
            builder.AddAttribute(9, ScopeId);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "order-info__left");
            builder.AddAttribute(12, ScopeId);
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "order-info__title");
            builder.AddAttribute(15, ScopeId);
            builder.AddMarkupContent(16, " 预订单（");
            builder.AddContent(17, SelectedTimespan?.DisplayName ?? "全天");
            builder.AddMarkupContent(18, "） ");
            builder.CloseElement();
            // Whitespace-only markup nodes keep the spacing between elements.
            builder.AddMarkupContent(19, " ");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "order-info__stats");
            builder.AddAttribute(22, ScopeId);
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "order-info__stat-item");
            builder.AddAttribute(25, ScopeId);
            builder.OpenElement(26, "span");
            builder.AddAttribute(27, ScopeId);
            builder.AddMarkupContent(28, "预订单数：");
            builder.AddContent(29, items?.Count ?? 0);
            builder.CloseElement();
            builder.AddMarkupContent(30, " ");
            builder.OpenElement(31, "span");
            builder.AddAttribute(32, ScopeId);
            builder.AddMarkupContent(33, " (未到店");
            // Shows how many of the loaded orders are in status 未到店. Example: 5 orders with 3 of
            // them 未到店 show 预订单数：5 and (未到店3笔).
            builder.AddContent(34, items?.Count(s => s.Status == BookingOrderStatus.未到店) ?? 0);
            builder.AddMarkupContent(35, "笔) ");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(36, " ");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "order-info__stat-item");
            builder.AddAttribute(39, ScopeId);
            builder.AddMarkupContent(40, " 预订桌数：");
            // Total tables is the sum of BookingTableCount over the loaded orders, not the number
            // of orders.
            builder.AddContent(41, items?.Sum(s => s.BookingTableCount) ?? 0);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(42, " ");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "order-info__right");
            builder.AddAttribute(45, ScopeId);
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "order-info__date");
            builder.AddAttribute(48, ScopeId);
            // The header date uses "M月dd日", so only the day is padded (month 3, day 5 gives
            // "3月05日"). The print title pads both.
            builder.AddContent(49, SelectedDate.ToString("M月dd日"));
            builder.CloseElement();
            builder.AddMarkupContent(50, " ");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "order-info__lunar-calendar-date");
            builder.AddAttribute(53, ScopeId);
            builder.AddContent(54, "(");
            // Shown in parentheses beside the calendar date, as produced by
            // DateTimeUtil.GetChinaDay for the selected date.
            builder.AddContent(55, DateTimeUtil.GetChinaDay(SelectedDate));
            builder.AddContent(56, ")");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 主体
            builder.AddMarkupContent(57, " ");
            builder.OpenElement(58, "main");
            builder.AddAttribute(59, "class", "booking-order__body");
            builder.AddAttribute(60, ScopeId);
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "order-layout");
            builder.AddAttribute(63, ScopeId);
            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "order-layout__header");
            builder.AddAttribute(66, ScopeId);
            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "status-tabs");
            builder.AddAttribute(69, ScopeId);
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "status-tabs__list j-mouse-x-scroll j-wheel-x-scroll");
            builder.AddAttribute(72, ScopeId);
            // One clickable tab per status count item. Each lambda captures its own loop item, so
            // a click sends that tab's Status.
            foreach (BookingOrderStatusCountItem item in StatusCountList)
            {
                builder.OpenElement(73, "div");
                // The trailing space after the base class is left in place when the tab is not
                // selected.
                builder.AddAttribute(74, "class", "status-tabs__tab-item " + (selectedStatus == item.Status ? "selected" : ""));
                builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnStatusChange(item.Status)));
                builder.AddAttribute(76, ScopeId);
                builder.OpenElement(77, "span");
                builder.AddAttribute(78, ScopeId);
                builder.AddContent(79, item.DisplayName);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(80, " ");
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "order-layout__body");
            builder.AddAttribute(83, ScopeId);
            // The card groups render only when at least one order is loaded. Otherwise the 暂无记录
            // block is rendered.
            if (items?.Any() == true)
            {
                builder.OpenElement(84, "div");
                builder.AddAttribute(85, "class", "order-group");
                builder.AddAttribute(86, ScopeId);
                builder.OpenElement(87, "div");
                builder.AddAttribute(88, "class", "order-group__list");
                builder.AddAttribute(89, ScopeId);
                // First group: orders in status 未到店, latest BookingShowTime first. ToList takes a
                // snapshot before the cards are built.
                foreach (BookingOrderLisViewModel order in items.Where(x => x.Status == BookingOrderStatus.未到店).OrderByDescending(x => x.BookingShowTime).ToList())
                {
                    // The region gives BuildOrderCard its own sequence-number space. That lets the
                    // card reuse numbers from 0 without clashing with this method's numbers, and
                    // each loop pass gets the same numbering.
                    builder.OpenRegion(90);
                    BuildOrderCard(builder, order);
                    builder.CloseRegion();
                }
                builder.CloseElement();
                builder.CloseElement();

                // The second group and its 以下是已失效预订单 title appear only if some order has any
                // status other than 未到店.
                if (items.Any(x => x.Status != BookingOrderStatus.未到店))
                {
                    builder.OpenElement(91, "div");
                    builder.AddAttribute(92, "class", "order-group");
                    builder.AddAttribute(93, ScopeId);
                    builder.AddMarkupContent(94, "<div class=\"order-group__title\" b-gy7c70na6i>以下是已失效预订单</div> ");
                    builder.OpenElement(95, "div");
                    builder.AddAttribute(96, "class", "order-group__list");
                    builder.AddAttribute(97, ScopeId);
                    // Every status except 未到店 lands here, also sorted by BookingShowTime
                    // descending. Together the two groups show each loaded order exactly once.
                    foreach (BookingOrderLisViewModel order in items.Where(x => x.Status != BookingOrderStatus.未到店).OrderByDescending(x => x.BookingShowTime).ToList())
                    {
                        builder.OpenRegion(98);
                        BuildOrderCard(builder, order);
                        builder.CloseRegion();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else
            {
                builder.AddMarkupContent(99, "<div class=\"m-empty\" b-gy7c70na6i><div class=\"m-empty__text\" b-gy7c70na6i>暂无记录</div></div>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 底部操作
            builder.AddMarkupContent(100, " ");
            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "booking-order__footer");
            builder.AddAttribute(103, ScopeId);
            builder.OpenElement(104, "div");
            builder.AddAttribute(105, "class", "order-actions");
            builder.AddAttribute(106, ScopeId);
            builder.OpenElement(107, "button");
            builder.AddAttribute(108, "class", "m-btn m-btn--lg m-btn--default order-actions__print-btn");
            // Both footer buttons are always rendered, whatever the list holds. The print handler
            // uses the loaded orders and the create handler checks the selected date.
            builder.AddAttribute(109, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPrintDialog));
            builder.AddAttribute(110, ScopeId);
            builder.AddMarkupContent(111, "打印预订列表");
            builder.CloseElement();
            builder.AddMarkupContent(112, " ");
            builder.OpenElement(113, "button");
            builder.AddAttribute(114, "class", "m-btn m-btn--lg m-btn--primary order-actions__create-btn");
            builder.AddAttribute(115, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBookingOrderSave));
            builder.AddAttribute(116, ScopeId);
            builder.AddMarkupContent(117, "新增预订单");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Closes the outer booking-order div opened at the top.
            builder.CloseElement();
        }

        /// <summary>
        /// 预订单卡片
        /// </summary>
        private void BuildOrderCard(RenderTreeBuilder builder, BookingOrderLisViewModel order)
        {
            // Renders one order card. It runs inside a region opened by the caller, so its
            // sequence numbers start again from 0.
            builder.OpenElement(0, "div");
            // The whole card is the click target. The 详情 button further down has no handler of its
            // own, so a click on it bubbles up to this onclick.
            builder.AddAttribute(1, "class", "order-card " + (order.Id == SelectedOrderId ? "active" : ""));
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnOrderDetailClickAsync(order.Id)));
            builder.AddAttribute(3, ScopeId);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "order-card__top");
            builder.AddAttribute(6, ScopeId);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "order-card__content");
            builder.AddAttribute(9, ScopeId);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "order-card__customer");
            builder.AddAttribute(12, ScopeId);
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "order-card__customer-name");
            builder.AddAttribute(15, ScopeId);
            builder.AddContent(16, order.ShowName);
            builder.CloseElement();
            builder.AddMarkupContent(17, " ");
            builder.OpenElement(18, "span");
            // Combines fixed colour classes with the suffix from GetStatusClass. The tag text is
            // the status description.
            builder.AddAttribute(19, "class", "order-card__status-tag  b-booking-order-status-color b-booking-order-status-color--" + GetStatusClass(order.Status));
            builder.AddAttribute(20, ScopeId);
            builder.AddContent(21, order.Status.GetDescription());
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(22, " ");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "order-card__details");
            builder.AddAttribute(25, ScopeId);
            // The two type checks are independent. 普通预定 shows a fixed label, 宴会预定 shows the
            // banquet name, and any other type shows neither before the diner count.
            if (order.Type == BookingOrderType.普通预定)
            {
                builder.AddMarkupContent(26, "<span class=\"order-card__field\" b-gy7c70na6i>普通预定</span>");
            }
            if (order.Type == BookingOrderType.宴会预定)
            {
                builder.OpenElement(27, "span");
                builder.AddAttribute(28, "class", "order-card__field");
                builder.AddAttribute(29, ScopeId);
                builder.AddContent(30, order.GetBanquetName());
                builder.CloseElement();
            }
            builder.OpenElement(31, "span");
            builder.AddAttribute(32, "class", "order-card__field");
            builder.AddAttribute(33, ScopeId);
            builder.AddContent(34, order.DinerCount);
            builder.AddMarkupContent(35, " 人");
            builder.CloseElement();
            builder.AddMarkupContent(36, " ");
            builder.OpenElement(37, "span");
            builder.AddAttribute(38, "class", "order-card__field");
            builder.AddAttribute(39, ScopeId);
            builder.AddContent(40, order.BookingTableCount);
            builder.AddMarkupContent(41, " 桌");
            // Table names appear in parentheses only when BookingTableNameItems is non-empty.
            // Example: 2 tables named "A1,A2" give "2 桌(A1,A2)", and with no names just "2 桌".
            builder.AddContent(42, order.BookingTableNameItems.IsNullOrEmpty() ? "" : "(" + order.BookingTableNameItems + ")");
            builder.CloseElement();
            builder.CloseElement();

            // The remark line is left out entirely when the remark is null or empty.
            if (!order.Remark.IsNullOrEmpty())
            {
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "order-card__remark");
                builder.AddAttribute(45, ScopeId);
                builder.AddMarkupContent(46, "备注:");
                builder.AddContent(47, order.Remark);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(48, " ");
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "order-card__right");
            builder.AddAttribute(51, ScopeId);
            builder.OpenElement(52, "span");
            builder.AddAttribute(53, "class", "order-card__time-tag");
            builder.AddAttribute(54, ScopeId);
            // The time tag text comes from the order's GetShowTime.
            builder.AddContent(55, order.GetShowTime());
            builder.CloseElement();
            builder.AddMarkupContent(56, " ");
            builder.AddMarkupContent(57, "<button class=\"order-card__detail-btn\" b-gy7c70na6i><span b-gy7c70na6i>详情</span>\r\n                                                <i class=\"iconfont icon-arrow-right\" b-gy7c70na6i></i></button>");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(58, " ");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "order-card__bottom");
            builder.AddAttribute(61, ScopeId);
            // The tag container is rendered only when at least one tag applies, so cards without
            // tags get an empty bottom div.
            if (order.IsOrderDish == 1 || order.DepositRemainAmount > 0 || order.TableStandardAmount > 0)
            {
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "order-card__tags");
                builder.AddAttribute(64, ScopeId);
                // Only IsOrderDish equal to 1 shows the 预点菜 tag, matching how the filter reads
                // that value.
                if (order.IsOrderDish == 1)
                {
                    builder.AddMarkupContent(65, "<div class=\"order-card__tag b-booking-dining-table-tag-color b-booking-dining-table-tag-color--dish-tag\" b-gy7c70na6i>预点菜</div>");
                }
                // The deposit and table-standard tags each show only for amounts above zero. Both
                // use the same colour class, and each prints its amount after the ￥ sign.
                if (order.DepositRemainAmount > 0)
                {
                    builder.OpenElement(66, "div");
                    builder.AddAttribute(67, "class", "order-card__tag b-booking-dining-table-tag-color b-booking-dining-table-tag-color--pay-deposit-tag");
                    builder.AddAttribute(68, ScopeId);
                    builder.AddMarkupContent(69, " 订金￥");
                    builder.AddContent(70, order.DepositRemainAmount);
                    builder.CloseElement();
                }
                if (order.TableStandardAmount > 0)
                {
                    builder.OpenElement(71, "div");
                    builder.AddAttribute(72, "class", "order-card__tag b-booking-dining-table-tag-color b-booking-dining-table-tag-color--pay-deposit-tag");
                    builder.AddAttribute(73, ScopeId);
                    builder.AddMarkupContent(74, " 餐标￥");
                    builder.AddContent(75, order.TableStandardAmount);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
