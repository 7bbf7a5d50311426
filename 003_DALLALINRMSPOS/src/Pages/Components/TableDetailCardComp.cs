/*
 * Renders one dining table as a clickable card, building its markup directly in BuildRenderTree.
 * The card's type class and background color come from the table's state and from colors in the
 * shop's online configuration. That configuration is read in OnInitializedAsync together with the
 * device's local configuration. TableCardInfo switches individual tags on or off through
 * GetTableCardConfig, and when the table holds shared orders several tags are replaced by counts
 * across those orders. The static helpers open elements with the scope attribute at fixed sequence
 * offsets, so each call reserves a block of sequence numbers.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Cores;
using System.Windows.Forms;


namespace DALLALIN.RMS.POS.Pages.Components;
public class TableDetailCardComp : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute to every element this component emits, including each one
    /// opened through OpenScoped, so styles scoped by this attribute match the card's markup.
    /// </summary>
    private const string ScopeAttribute = "b-w5xakgm39a";

    [Parameter]
    public TableOrderVModel Table { get; set; }

    [Parameter]
    public EventCallback<TableOrderVModel> OnTableClick { get; set; }

    [Parameter]
    public EventCallback<TableOrderVModel> OnDbTableClick { get; set; }

    [Parameter]
    public bool IsSelected { get; set; }

    [Parameter]
    public String Style { get; set; }

    /// <summary>
    /// Switches for the optional tags; a null dictionary and a missing key both read as off through
    /// GetTableCardConfig.
    /// </summary>
    [Parameter]
    public Dictionary<OrderTableCardInformationFuncType, bool> TableCardInfo { get; set; } = new Dictionary<OrderTableCardInformationFuncType, bool>();

    /// <summary>
    /// If loading fails in OnInitializedAsync, these fresh instances remain and rendering reads
    /// their default values instead of null.
    /// </summary>
    private ShopSystemConfigVModel onlineConfig = new ShopSystemConfigVModel();
    private PosLocalConfigVModel localConfig = new PosLocalConfigVModel();
    /// <summary>
    /// Reads both configs once per component instance, so later config changes reach an existing
    /// card only when it is recreated. The local config is looked up by this device's serial
    /// number. Any exception is logged and swallowed, so the card still renders with whatever was
    /// assigned before the failure.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        try
        {
            onlineConfig = DataCache.Instance.OnlineConfig;
            localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
        }
        catch (Exception e)
        {
            LogUtil.Error("加载桌台数据错误", e);
        }

    }

    // 获取桌卡配置
    private Boolean GetTableCardConfig(OrderTableCardInformationFuncType type)
    {
        if (TableCardInfo == null)
        {
            return false;
        }

        var isSelect = false;

        // TryGetValue leaves isSelect false when the key is absent, so unconfigured types stay
        // hidden.
        TableCardInfo.TryGetValue(type, out isSelect);

        return isSelect;
    }

    /// <summary>
    /// A single click reports the table whether it is empty or occupied.
    /// </summary>
    Task OnRowClick() => OnTableClick.InvokeAsync(Table);

    /// <summary>
    /// Double clicks are ignored for empty tables and for tables with no current order items; only
    /// an occupied table with items reaches OnDbTableClick.
    /// </summary>
    Task OnDblClick() => Table.IsEmpty || Table.CurrentOrderItems.IsNullOrEmpty() ? Task.CompletedTask : OnDbTableClick.InvokeAsync(Table);

    /// <summary>
    /// Uses three sequence slots: the element at sequence, the class at sequence + 1 (skipped when
    /// cssClass is null) and the scope attribute at sequence + 2. Callers put content at sequence +
    /// 3 and must close the element themselves.
    /// </summary>
    private static void OpenScoped(RenderTreeBuilder builder, int sequence, string element, string cssClass)
    {
        builder.OpenElement(sequence, element);
        if (cssClass != null)
        {
            builder.AddAttribute(sequence + 1, "class", cssClass);
        }
        builder.AddAttribute(sequence + 2, ScopeAttribute);
    }

    private static void AddIcon(RenderTreeBuilder builder, int sequence, string icon)
    {
        // The icon name is appended to the fixed iconfont class, e.g. icon-time gives class
        // "iconfont icon-time".
        OpenScoped(builder, sequence, "i", "iconfont " + icon);
        builder.CloseElement();
    }

    private static void AddSpan(RenderTreeBuilder builder, int sequence, string text)
    {
        OpenScoped(builder, sequence, "span", null);
        builder.AddContent(sequence + 3, text);
        builder.CloseElement();
    }

    /// <summary>
    /// The modifier class is built from kind, e.g. kind "member" ends in
    /// b-dining-table-tag-color--member; the text goes in at sequence + 3.
    /// </summary>
    private static void AddTag(RenderTreeBuilder builder, int sequence, string kind, string text)
    {
        OpenScoped(builder, sequence, "div", "b-dining-table-tag b-dining-table-tag-color b-dining-table-tag-color--" + kind);
        builder.AddContent(sequence + 3, text);
        builder.CloseElement();
    }

    /// <summary>
    /// Reserves ten sequence numbers. Starting at 40, the div takes 40 to 42, the icon 43 to 45 and
    /// the span 46 to 49, which is why the next duration branch starts at 50.
    /// </summary>
    private static void AddDuration(RenderTreeBuilder builder, int sequence, string text)
    {
        OpenScoped(builder, sequence, "div", "dining-table__duration");
        AddIcon(builder, sequence + 3, "icon-time");
        AddSpan(builder, sequence + 6, text);
        builder.CloseElement();
    }

    /// <summary>
    /// Renders nothing when Table is null. Otherwise it builds one root div with these parts in
    /// order: optional QR and booking badges, then a top row with elapsed or remaining time. A
    /// middle section follows with the name, tags, booking details, remark and shared-order dots.
    /// Last come a bottom row with people, payment, booking, idle and amount markers, and a
    /// background div. Sequence numbers are fixed per branch, so Blazor can match each conditional
    /// part to its previous render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (Table != null)
        {
            var tableStatus = LocalBusiness.GetTableStatus(Table);
            // True when at least one payment on the order came from online; a null OrderLogic or
            // Pays gives false.
            var isOnlineHasPay = Table?.OrderLogic?.Pays?.Any(t => t.Pay.IsFromOnline == 1) == true;

            var hasAllShopCart = isOnlineHasPay ? 1 : 0;    // 是否有网购未付款订单
            // Three states drive the blink class. 0 means no online payment and no blink. 1 means
            // an online payment with an amount still owed and gives table-blink-2. 2 means an
            // online payment with nothing owed and gives table-blink-1.
            if (hasAllShopCart == 1 && Table.OrderLogic.TotalObligationAmount <= 0)
            {
                hasAllShopCart = 2;
            }

            var hasShareOrder = this.Table.HasShareOrder;
            var cardType = "Empty";
            var cardColor = string.Empty;

            // The checks below run in order and later matches override earlier ones, so priority
            // rises from free to taken, bill, open and finally checked out. For example, an
            // occupied table without cart items in PrePaid status becomes Bill, but CheckedOut
            // status would end it as CheckedOut. An occupied table always leaves this block as
            // Taken, Bill, HasShopCartItem or CheckedOut.
            cardColor = onlineConfig.TableBackgroupCardCustomColor?.Free ?? ""; //空闲
            if (!Table.IsEmpty)
            {
                if (!Table.HasShopCartItem)//占用
                {
                    cardColor = onlineConfig.TableBackgroupCardCustomColor?.OrderPlace ?? "";
                    cardType = "Taken";
                }
                if (tableStatus == BillTableStatusType.PrePaid)//结账
                {
                    cardColor = onlineConfig.TableBackgroupCardCustomColor?.PrePaid ?? "";
                    cardType = "Bill";
                }
                if (Table.HasShopCartItem || Table.CurrentOrderItems.Count == 0)//开台
                {
                    cardColor = onlineConfig.TableBackgroupCardCustomColor?.NotOrder ?? "";
                    cardType = "HasShopCartItem";
                }
                if (tableStatus == BillTableStatusType.CheckedOut)// 待清台
                {
                    cardColor = onlineConfig.TableBackgroupCardCustomColor?.ClearTable ?? "";
                    cardType = "CheckedOut";
                }
            }
            else if (Table.BookOrders.IsNullOrEmpty() == false)//预定
            {
                // An empty table with bookings gets the Book type but no custom background color.
                cardColor = "";
                cardType = "Book";
            }

            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "data-flag", "TableDetailCardComp");
            // The caller's Style comes first and the background color is appended; an empty
            // cardColor leaves the property without a value.
            __builder.AddAttribute(2, "style", Style + " background-color:" + cardColor);
            __builder.AddAttribute(3, "class", "dining-table " + (IsSelected ? "dining-table--selected" : "") + " dining-table--" + cardType + " " + (hasAllShopCart > 0 ? (hasAllShopCart == 2 ? "table-blink-1" : "table-blink-2") : ""));
            __builder.AddAttribute(4, "onclick", EventCallback.Factory.Create(this, OnRowClick));
            __builder.AddAttribute(5, "ondblclick", EventCallback.Factory.Create(this, OnDblClick));
            __builder.AddAttribute(6, ScopeAttribute);
            // Keys the root element by the table's SignFlag, so Blazor matches this card to the
            // same table across renders rather than by position.
            __builder.SetKey(Table.SignFlag);

            // Marks orders whose channel is ordering by code. The text color is the card color at
            // full opacity, through CSS relative color syntax on the --c custom property set in
            // the same style.
            if (!this.Table.IsEmpty && this.Table.CurrentOrder.ChannelType == BillChannelType.SERVER_OrderCode)
            {
                __builder.OpenElement(10, "div");
                __builder.AddAttribute(11, "class", "dining-table__qr-code-tag b-dining-table-qr-code-tag b-dining-table-qr-code-tag-color b-dining-table-qr-code-tag-color--" + cardType);
                __builder.AddAttribute(12, "style", "color: " + (cardType == "Empty" ? "#fff" : "rgb(from var(--c) r g b / 1)") + "; --c: " + cardColor + ";");
                __builder.AddAttribute(13, ScopeAttribute);
                __builder.AddContent(14, "扫码");
                __builder.CloseElement();
            }
            // Shows how many bookings the table holds, e.g. two bookings give "2单预订"; the same
            // BookStatus switch also drives the booking tag in the bottom row.
            if (GetTableCardConfig(OrderTableCardInformationFuncType.BookStatus) && !this.Table.BookOrders.IsNullOrEmpty())
            {
                OpenScoped(__builder, 20, "span", "dining-table__book-tag");
                __builder.AddContent(23, this.Table.BookOrders.Count + "单预订");
                __builder.CloseElement();
            }

            OpenScoped(__builder, 30, "div", "dining-table__top");
            // The time block appears only while the order is unpaid or prepaid; the top div itself
            // is emitted in every case, possibly empty.
            if (tableStatus == BillTableStatusType.PrePaid || tableStatus == BillTableStatusType.UnPaid)
            {
                //1.时间转化成分钟计算
                if (onlineConfig.MealTimeLimitReminder == 1 && onlineConfig.MealTimeLimitDuration > 0)
                {
                    //订单超时时间
                    var leftMinutes = (int)(onlineConfig.MealTimeLimitDuration - (RMSDateTime.Now - Table.CurrentOrder.CreatedOn).TotalMinutes);
                    // leftMinutes is the limit minus the elapsed minutes, truncated toward zero by
                    // the int cast. With a 120 minute limit and an order created 45.5 minutes ago,
                    // 74.5 truncates to 74. With 119.5 minutes elapsed, it truncates to 0 and
                    // counts as timed out.
                    var text = string.Empty;
                    if (leftMinutes <= 0)
                    {
                        text = "已超时";

                        AddDuration(__builder, 40, text);
                    }
                    else
                    {
                        // 74 minutes splits into 1 hour and 14 minutes, giving "剩余1小时14分钟"; under
                        // an hour only the minutes appear.
                        var hour = leftMinutes / 60;
                        var minutes = leftMinutes % 60;

                        text = hour > 0 ? $"{hour}小时" : "";
                        text += $"{minutes}分钟";

                        AddDuration(__builder, 50, "剩余" + text);
                    }
                }
                else
                {
                    // Without an active time limit, the elapsed time since the order was created
                    // is shown as formatted by CommonUtil.GetTimeSpanDesc; each time branch has
                    // its own sequence base (40, 50, 60).
                    var timeSpan = CommonUtil.GetTimeSpanDesc(this.Table.CurrentOrder.CreatedOn, 999);

                    AddDuration(__builder, 60, timeSpan);
                }

            }
            __builder.CloseElement();

            OpenScoped(__builder, 100, "div", "dining-table__middle");
            OpenScoped(__builder, 103, "div", "dining-table__name");
            OpenScoped(__builder, 106, "div", "table-name");
            __builder.AddContent(109, this.Table.DisplayTableName);
            __builder.CloseElement();
            // Orders in a group show their group serial, with "(主)" added for the main order, e.g.
            // serial 3 as main gives "联3(主)".
            if (!this.Table.IsEmpty && this.Table.CurrentOrder.GroupSerial > 0)
            {
                OpenScoped(__builder, 110, "div", "table-main");
                OpenScoped(__builder, 113, "span", "table-main__label");
                __builder.AddContent(116, "联" + this.Table.CurrentOrder.GroupSerial + (this.Table.CurrentOrder.IsGroupMain == 1 ? "(主)" : ""));
                __builder.CloseElement();
                __builder.CloseElement();
            }
            // Closes the name block; the middle div stays open until after the shared-order dots.
            __builder.CloseElement();

            OpenScoped(__builder, 120, "div", "dining-table__tags");
            // The member level tag needs a card on the order and is hidden when the table has
            // shared orders; CardInfo is cast to CardVModel to read the level name.
            if (!this.Table.IsEmpty && this.Table.CurrentOrder.OrderStatus != DiningOrderStatus.Close && GetTableCardConfig(OrderTableCardInformationFuncType.MemberLevel))//会员
            {
                if (this.Table?.OrderLogic?.Consumption?.CardId > 0 && !hasShareOrder)
                {
                    AddTag(__builder, 125, "member", ((CardVModel)this.Table.OrderLogic.CardInfo).LevelName);
                }
            }
            // Every tag in this block belongs to an open order, so a closed order shows none of
            // them. When the table has shared orders, most tags switch from this order's values to
            // a count of shared orders meeting the same condition.
            if (!this.Table.IsEmpty && this.Table.CurrentOrder.OrderStatus != DiningOrderStatus.Close)
            {
                var showDishNotWeightStatus = GetTableCardConfig(OrderTableCardInformationFuncType.NotWeigh);//未称
                var showDepositAmount = GetTableCardConfig(OrderTableCardInformationFuncType.Deposit);//押金
                var showCallUpDish = GetTableCardConfig(OrderTableCardInformationFuncType.DiningStatus);//等叫
                var showPrePaidOrder = GetTableCardConfig(OrderTableCardInformationFuncType.PrePaid);//已预结
                var showSettleAmount = GetTableCardConfig(OrderTableCardInformationFuncType.PerCapitaAmount);//人均
                var showDepositOrderAmount = GetTableCardConfig(OrderTableCardInformationFuncType.OrderDetail);//订金
                var showReturnTable = GetTableCardConfig(OrderTableCardInformationFuncType.Turntable);//转台
                var showUnCheckOut = GetTableCardConfig(OrderTableCardInformationFuncType.Reverse);//反结账

                var serviceFeeList = this.Table.OrderLogic.OrderFees;

                // The banquet tag has no config switch and appears whenever more than one banquet
                // table is set, e.g. 5 gives "5席".
                if (this.Table!.OrderLogic.Consumption.TableBanquetNum > 1)
                {
                    AddTag(__builder, 130, "banquet", $"{this.Table!.OrderLogic.Consumption.TableBanquetNum}席");
                }

                if (showDishNotWeightStatus)
                {
                    if (!hasShareOrder)
                    {
                        // Weighing is pending if any item already ordered, not still in the cart,
                        // waits for weight confirmation.
                        if (this.Table.OrderLogic.OrderItems.Any(t => !t.IsShopCart && t.ConfirmWeightStatus == OrderDishConfirmWeightType.Waiting))
                        {
                            AddTag(__builder, 135, "noweigh", "未称");
                        }
                    }
                    else
                    {
                        if (this.Table.TableShareOrders.Any(t => t.OrderLogic.OrderItems.Any(m => !m.IsShopCart && m.ConfirmWeightStatus == OrderDishConfirmWeightType.Waiting)))
                        {
                            AddTag(__builder, 140, "noweigh", "未称");
                        }
                    }
                }
                if (showDepositOrderAmount && this.Table.OrderLogic.ConsumptionDeposits.Count > 0)
                {
                    if (!hasShareOrder)
                    {
                        // Sums the original amounts of all deposits on this order.
                        AddTag(__builder, 145, "deposits", "订金￥" + this.Table.OrderLogic.ConsumptionDeposits.Sum(t => t.OriginAmount).ToString("g0"));
                    }
                    else
                    {
                        var count = this.Table.TableShareOrders.Count(t => t.OrderLogic.ConsumptionDeposits.Count > 0);
                        if (count > 0)
                        {
                            AddTag(__builder, 150, "deposits", $"订金×{count}桌");
                        }
                    }
                }

                if (showCallUpDish)
                {
                    if (!hasShareOrder)
                    {
                        if (this.Table.CurrentOrderItems.Any(t => t.IsCallUp == 1))
                        {
                            AddTag(__builder, 155, "wait", "等叫");
                        }
                    }
                    else
                    {
                        if (this.Table.TableShareOrders.Any(t => t.OrderLogic.OrderItems.Any(m => m.IsCallUp == 1)))
                        {
                            AddTag(__builder, 160, "wait", "等叫");
                        }
                    }

                }
                // The prepaid tag needs this table's own current order to be prepaid; in shared
                // mode the count then covers shared orders in that status.
                if (showPrePaidOrder && this.Table.CurrentOrder.OrderStatus == DiningOrderStatus.PrePaid)
                {
                    if (!hasShareOrder)
                    {
                        AddTag(__builder, 165, "pre", "已预结");
                    }
                    else
                    {

                        var count = this.Table.TableShareOrders.Count(t => t.CurrentOrder.OrderStatus == DiningOrderStatus.PrePaid);
                        if (count > 0)
                        {
                            AddTag(__builder, 170, "pre", $"已预结x{count}桌");
                        }
                    }
                }
                // The timer tags have no config switch. A time-based fee counts as stopped if it
                // is marked as changed in amount or its time record is stopped, and one such fee
                // is enough for "计时已停".
                if (!hasShareOrder)
                {
                    if (serviceFeeList.Any(t => t.ServiceFeeType == ServiceFeePlanType.Time))
                    {
                        if (serviceFeeList.Any(t => t.ServiceFeeType == ServiceFeePlanType.Time && (t.IsChangedAmount == 1 || t.ServiceTimeRecord.Status == ServiceFeeTimeStatus.Stoped)))
                        {
                            AddTag(__builder, 175, "time", "计时已停");
                        }
                        else
                        {
                            AddTag(__builder, 180, "time", "计时中");
                        }
                    }
                }
                else
                {
                    var count = this.Table.TableShareOrders.Count(t => t.OrderLogic.OrderFees.Any(m => m.ServiceFeeType == ServiceFeePlanType.Time));
                    if (count > 0)
                    {
                        AddTag(__builder, 185, "time", $"计时×{count}桌");
                    }
                }
                if (showSettleAmount)
                {
                    if (!hasShareOrder)
                    {
                        // Per capita is NeedPayAmount divided by PeopleNum, e.g. 300 for 4 people
                        // gives 75. The check skips the division when no people are recorded, and
                        // no per-capita tag exists for shared orders.
                        if (this.Table.OrderLogic.Consumption.PeopleNum > 0)
                        {
                            AddTag(__builder, 190, "avg", "人均￥" + (this.Table.OrderLogic.NeedPayAmount / this.Table.OrderLogic.Consumption.PeopleNum).ToFixed(2).ToString("g0"));
                        }
                    }
                }

                if (showDepositAmount)
                {
                    if (!hasShareOrder)
                    {
                        // Only fees of the deposit type count, and the tag is hidden when they
                        // total zero.
                        var depositAmount = this.Table.OrderLogic.OrderFees.Where(t => t.FeeType == OrderFeeType.Deposits).Sum(t => t.OriginAmount);//押金
                        if (depositAmount > 0)
                        {
                            AddTag(__builder, 195, "deposit", "押金￥" + depositAmount);
                        }
                    }
                    else
                    {
                        var count = this.Table.TableShareOrders.Count(t => t.OrderLogic.OrderFees.Any(m => m.FeeType == OrderFeeType.Deposits));//押金
                        if (count > 0)
                        {
                            AddTag(__builder, 200, "deposit", $"押金×{count}桌");
                        }
                    }
                }

                if (showReturnTable)
                {
                    // Shows the table the order was moved from, when one is recorded and the table
                    // has no shared orders.
                    if (!string.IsNullOrWhiteSpace(this.Table.CurrentOrder.ChangeTableExtraVm?.OriTableName) && !hasShareOrder)
                    {
                        AddTag(__builder, 205, "returntable", "转自" + this.Table.CurrentOrder.ChangeTableExtraVm?.OriTableName);
                    }
                }

                // Reverse-settle tags need at least one resettlement; a cross-day resettlement
                // gets its own label.
                if (showUnCheckOut && this.Table.OrderLogic.Consumption.ResettleCount > 0)
                {
                    if (!hasShareOrder)
                    {
                        if (this.Table.OrderLogic.Consumption.IsCrossDayResettle == 1)
                        {
                            AddTag(__builder, 210, "uncheckout", "跨天反结账");
                        }
                        else
                        {
                            AddTag(__builder, 215, "uncheckout", "反结账");
                        }

                    }
                    else
                    {
                        var count = this.Table.TableShareOrders.Count(t => t.OrderLogic.Consumption.ResettleCount > 0);
                        if (count > 0)
                        {
                            AddTag(__builder, 220, "uncheckout", $"反结账×{count}桌");
                        }
                    }
                }
            }
            __builder.CloseElement();

            // Booking details appear only on an empty table and describe the earliest booking by
            // BookingTime.
            if (this.Table.IsEmpty && !this.Table.BookOrders.IsNullOrEmpty())
            {
                var order = this.Table.BookOrders.OrderBy(t => t.BookingTime).FirstOrDefault()!;

                // The honorific follows CustomerGender 1 or 2 and stays empty for other values or
                // when no name is given.
                var gender = "";
                if (!order.CustomerName.IsNullOrEmpty())
                {
                    if (order.CustomerGender == 1)
                    {
                        gender = "先生";
                    }
                    if (order.CustomerGender == 2)
                    {
                        gender = "女士";
                    }
                }

                OpenScoped(__builder, 230, "div", "dining-table__book-orders");
                if (!string.IsNullOrWhiteSpace(order.CustomerName))
                {
                    OpenScoped(__builder, 233, "div", "book-info");
                    AddIcon(__builder, 236, "icon-rili");
                    AddSpan(__builder, 239, order.CustomerName ?? "匿名");
                    AddSpan(__builder, 243, gender);
                    __builder.CloseElement();
                }
                if (!string.IsNullOrWhiteSpace(order.CustomerPhone))
                {
                    OpenScoped(__builder, 250, "div", null);
                    // The phone number passes through CommonUtil.HideMiddleByPercentage before
                    // display instead of being shown in full.
                    __builder.AddContent(253, CommonUtil.HideMiddleByPercentage(order.CustomerPhone, 0.6, 0));
                    __builder.CloseElement();
                }
                OpenScoped(__builder, 255, "div", null);
                __builder.AddContent(258, order.BookingTime.ToDateTimeString());
                __builder.CloseElement();
                // Follower settings above 1 add a line with the creator's name for CreatedBy, and
                // the manager's name otherwise.
                if (((int)onlineConfig.ShowReservationTableCardFollower) > 1)
                {
                    OpenScoped(__builder, 260, "div", null);
                    __builder.AddContent(263, onlineConfig.ShowReservationTableCardFollower == BookingFollowerShowType.CreatedBy ? order.CreatedByName : order.ManagerName);
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            if (!this.Table.IsEmpty && this.Table.CurrentOrder.OrderStatus != DiningOrderStatus.Close)
            {
                var showRemark = GetTableCardConfig(OrderTableCardInformationFuncType.TableRemark);//显示备注
                // The remark needs its switch, a non-blank text and a table without shared orders.
                if (showRemark && !this.Table.CurrentOrder.TableRemark.IsNullOrWhiteSpace() && !hasShareOrder)
                {
                    OpenScoped(__builder, 270, "div", "dining-table__remark");
                    __builder.AddContent(273, this.Table.CurrentOrder.TableRemark);
                    __builder.CloseElement();
                }
            }
            if (this.Table.HasShareOrder)
            {
                // At most four status dots are drawn, but the label counts every shared order,
                // e.g. six shared orders give four dots and "拼6桌".
                var list = this.Table.TableShareOrders.Take(4).ToList();
                OpenScoped(__builder, 280, "div", "table-group");
                foreach (var item in list)
                {
                    // Each shared order is classified with the same override order as the main
                    // card but with its own type names. The loop reuses sequence numbers 283 to
                    // 286 for each dot, so Blazor matches dots by position.
                    var itemColor = string.Empty;
                    var itemType = string.Empty;
                    var itemStatus = LocalBusiness.GetTableStatus(item);
                    if (!item.HasShopCartItem)
                    {
                        itemColor = onlineConfig.TableBackgroupCardCustomColor?.OrderPlace ?? "";
                        itemType = "taken";
                    }
                    if (itemStatus == BillTableStatusType.PrePaid)
                    {
                        itemColor = onlineConfig.TableBackgroupCardCustomColor?.PrePaid ?? "";
                        itemType = "bill";
                    }
                    if (item.HasShopCartItem || item.CurrentOrderItems.Count == 0)
                    {
                        itemColor = onlineConfig.TableBackgroupCardCustomColor?.NotOrder ?? "";
                        itemType = "shopcart";
                    }
                    if (itemStatus == BillTableStatusType.CheckedOut)
                    {
                        itemColor = onlineConfig.TableBackgroupCardCustomColor?.ClearTable ?? "";
                        itemType = "dirty";
                    }

                    __builder.OpenElement(283, "div");
                    __builder.AddAttribute(284, "class", "table-group__tag table-group__tag--" + itemType);
                    // A blank color leaves the style empty, so the type class decides the look.
                    __builder.AddAttribute(285, "style", itemColor.IsNullOrWhiteSpace() ? "" : $"background-color:{itemColor}");
                    __builder.AddAttribute(286, ScopeAttribute);
                    __builder.CloseElement();
                }
                OpenScoped(__builder, 290, "div", "table-group__label");
                __builder.AddContent(293, $"拼{this.Table.TableShareOrders.Count}桌");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            // Closes the middle section opened at sequence 100.
            __builder.CloseElement();

            OpenScoped(__builder, 300, "div", "dining-table__bottom");
            // The lock marker shows for a locked current order and is hidden when the table has
            // shared orders.
            if (this.Table?.CurrentOrder?.LockStatus == 1 && !hasShareOrder)
            {
                OpenScoped(__builder, 303, "div", "dining-table__lock");
                OpenScoped(__builder, 306, "div", "dining-table__lock-text");
                AddIcon(__builder, 309, "icon-refresh");
                AddSpan(__builder, 312, "已锁台");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            OpenScoped(__builder, 320, "div", "dining-table__people");
            AddIcon(__builder, 323, "icon-renshu");
            // Empty tables show capacity alone, e.g. "6人桌"; occupied tables show guests over
            // capacity, e.g. "3/6", with 0 when the order has no people count.
            if (this.Table?.IsEmpty ?? true)
            {
                AddSpan(__builder, 326, $"{this.Table?.TablePeopleNum}人桌");
            }
            else
            {
                AddSpan(__builder, 330, $"{(this.Table?.CurrentOrder?.PeopleNum ?? 0)}/{this.Table?.TablePeopleNum}");
            }
            __builder.CloseElement();
            if (!this.Table.IsEmpty && this.Table.CurrentOrder.OrderStatus != DiningOrderStatus.Close)
            {
                var showPay = GetTableCardConfig(OrderTableCardInformationFuncType.PayStatus);//收齐标识
                // The payment tag needs both an amount due and an amount paid. Paid equal to due
                // gives "钱收齐", less gives "部分付" and more gives "溢收"; for example, 120 paid on 100
                // due shows overpayment.
                if (showPay && this.Table.OrderLogic.NeedPayAmount > 0 && this.Table.OrderLogic.Consumption.PaidAmount > 0)
                {
                    if (this.Table.OrderLogic.Consumption.PaidAmount == this.Table.OrderLogic.NeedPayAmount)
                    {
                        AddTag(__builder, 340, "all", "钱收齐");
                    }
                    else if (this.Table.OrderLogic.Consumption.PaidAmount < this.Table.OrderLogic.NeedPayAmount)
                    {
                        AddTag(__builder, 345, "part", "部分付");
                    }
                    else
                    {
                        AddTag(__builder, 350, "overflow", "溢收");
                    }
                }
            }

            var showBook = GetTableCardConfig(OrderTableCardInformationFuncType.BookStatus);//显示预订
            if (showBook && !this.Table.BookOrders.IsNullOrEmpty())
            {
                AddTag(__builder, 355, "book", "有预订" + (this.Table.BookOrders.Count > 1 ? $"({this.Table.BookOrders.Count})" : ""));
            }
            // The idle label for empty tables sits in the same bottom-end slot class used by the
            // amount below.
            if (this.Table.IsEmpty)
            {
                OpenScoped(__builder, 360, "div", "dining-table__bottom-end dining-table__empty");
                __builder.AddContent(363, "空闲中");
                __builder.CloseElement();
            }
            if (tableStatus == BillTableStatusType.PrePaid || tableStatus == BillTableStatusType.UnPaid)
            {
                // The amount needs the local device setting and no shared orders.
                // TableCardAmountFloorShow picks what is shown: 3 gives the order's flow number, 2
                // gives the amount still owed with negatives shown as 0, and any other value gives
                // the consumption's total actual amount.
                if (!hasShareOrder && localConfig.IsShowTableCardOrderAmount)
                {
                    var amount = "0";
                    if (onlineConfig.TableCardAmountFloorShow == 3)
                    {
                        amount = this.Table.CurrentOrder.FlowNo;
                    }
                    else if (onlineConfig.TableCardAmountFloorShow == 2)
                    {
                        amount = this.Table.OrderLogic.TotalObligationAmount >= 0 ? this.Table.OrderLogic.TotalObligationAmount.ToString("g0") : "0";
                    }
                    else { amount = this.Table.OrderLogic.Consumption.TotalActualAmount.ToString("g0"); }
                    OpenScoped(__builder, 370, "div", "dining-table__bottom-end dining-table__amount");
                    __builder.AddContent(373, amount);
                    __builder.CloseElement();
                }
            }
            __builder.CloseElement();

            // An empty div for the background image, always the last child of the root.
            OpenScoped(__builder, 380, "div", "dining-table__bg-img");
            __builder.CloseElement();

            __builder.CloseElement();
        }
    }
}
