/*
 * Renders a modal for one dining table that already has bookings: one card per booking, plus a
 * card for creating a new booking. It reports the user's choice back as the dialog result.
 * Clicking a booking card closes with IsShowBookingSavePage false and that booking's Id. The add
 * card closes with IsShowBookingSavePage true, and both close controls close with an empty
 * BookingTableDetailResult. The render tree is built by hand: each card's content comes from
 * TableInfo.GetBookingTableShowInfo for that booking, and the follower line depends on the online
 * config read in OnInitializedAsync.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Booking;

public class BookingTableDetailDialog : BaseDialog<BookingTableDetailResult>
{
    /// <summary>
    /// Added with no value to every element so the component's isolated styles match it; the same
    /// name is also written literally inside the markup strings below, so both have to change
    /// together.
    /// </summary>
    private const string ScopeAttribute = "b-s9b9xp29fe";

    /// <summary>
    /// Table whose bookings are listed; its BookingOrderItems drive one card per entry, and
    /// AreaName, TableName and HasBanquet are read while rendering without a null check, so it must
    /// be set before the first render.
    /// </summary>
    [Parameter]
    public BookingTableViewModel TableInfo { get; set; } = null!;

    /// <summary>
    /// Text shown as the modal title.
    /// </summary>
    [Parameter]
    public string DateDisplay { get; set; } = null!;

    /// <summary>
    /// Starts as an empty config and is replaced in OnInitializedAsync; the render only reads
    /// ShowReservationTableCardFollower from it.
    /// </summary>
    ShopSystemConfigVModel onlineConfig = new();

    protected override async Task OnInitializedAsync()
    {
        // The cached OnlineConfig is read once here, so a later replacement of
        // DataCache.Instance.OnlineConfig is not picked up by this open dialog.
        onlineConfig = DataCache.Instance.OnlineConfig;

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Asks the caller to open the booking save page for a new booking; OrderId stays at its
    /// default.
    /// </summary>
    private async Task CreateNewBookingOrder()
    {
        await Close(new BookingTableDetailResult()
        {
            IsShowBookingSavePage = true
        });
    }

    /// <summary>
    /// Closes with the chosen booking's Id and IsShowBookingSavePage false, so the caller opens
    /// that existing booking rather than a new one.
    /// </summary>
    private async Task ViewBookingOrder(long bookingOrderId)
    {
        await Close(new BookingTableDetailResult()
        {
            IsShowBookingSavePage = false,
            OrderId = bookingOrderId
        });
    }

    /// <summary>
    /// Plain dismissal used by the header icon and the footer button; the result differs from
    /// ViewBookingOrder only in carrying no OrderId.
    /// </summary>
    public override async Task Close()
    {
        await base.Close(new BookingTableDetailResult());
    }

    /// <summary>
    /// Sequence numbers are fixed per source position, and those inside the foreach repeat for
    /// every booking card; Blazor's diff relies on that, so a new element needs its own literal
    /// number, never a computed one.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal table-booking-modal");
        builder.AddAttribute(2, "data-flag", "BookingTableDetailDialog");
        builder.AddAttribute(3, ScopeAttribute);

        // 标题栏
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, ScopeAttribute);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-modal__title");
        builder.AddAttribute(9, ScopeAttribute);
        builder.AddContent(10, DateDisplay);
        builder.CloseElement();
        builder.AddMarkupContent(11, "\r\n        ");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "m-modal__close-btn");
        // Binds the parameterless Close override, so the mouse event arguments are discarded.
        builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(15, ScopeAttribute);
        builder.AddMarkupContent(16, "<i class=\"iconfont icon-modal-close\" b-s9b9xp29fe></i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(17, "\r\n\r\n    ");

        // 内容
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "m-modal__body");
        builder.AddAttribute(20, ScopeAttribute);

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "tips");
        builder.AddAttribute(23, ScopeAttribute);
        builder.OpenElement(24, "p");
        builder.AddAttribute(25, "class", "tips__tip-item");
        builder.AddAttribute(26, ScopeAttribute);
        builder.AddMarkupContent(27, "<span b-s9b9xp29fe>当前桌台：</span>\r\n                ");
        builder.OpenElement(28, "span");
        builder.AddAttribute(29, "class", "text-strong");
        builder.AddAttribute(30, ScopeAttribute);
        // Area name in brackets followed by the table name, e.g. area "A" and table "8" give 【A】8.
        builder.AddContent(31, "【" + TableInfo.AreaName + "】" + TableInfo.TableName);
        builder.CloseElement();
        builder.AddMarkupContent(32, "\r\n                ");
        builder.AddMarkupContent(33, "<span b-s9b9xp29fe>已存在预订记录</span>");
        builder.CloseElement();
        builder.AddMarkupContent(34, "\r\n            ");
        builder.AddMarkupContent(35, "<p class=\"tips__tip-item\" b-s9b9xp29fe>您可选择查看已预订记录或创建新的预订单</p>");
        builder.CloseElement();
        builder.AddMarkupContent(36, "\r\n\r\n        ");

        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "dining-table");
        builder.AddAttribute(39, ScopeAttribute);
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "dining-table__list");
        builder.AddAttribute(42, ScopeAttribute);

        // One card per booking item; an empty list leaves only the add card below.
        foreach (var booking in TableInfo.BookingOrderItems)
        {
            // Per-booking display data (customer, phone, tags, counts, colour class) is resolved
            // here; the card reads everything from it except the name line, which shows the table
            // name.
            var showInfo = TableInfo.GetBookingTableShowInfo(booking);

            builder.OpenElement(43, "div");
            // TableCardClass is appended as a modifier class, so its value picks the card's status
            // colour.
            builder.AddAttribute(44, "class", "dining-table__item b-booking-dining-table-status-color b-booking-dining-table-status-color--" + showInfo.TableCardClass);
            // The lambda captures this iteration's booking, so each card passes its own Id.
            builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewBookingOrder(booking.Id)));
            builder.AddAttribute(46, ScopeAttribute);

            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "dining-table__name");
            builder.AddAttribute(49, ScopeAttribute);
            builder.AddContent(50, TableInfo.TableName);
            builder.CloseElement();

            if (TableInfo.BookingOrderItems.Count > 0)
            {
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "dining-table__body");
                builder.AddAttribute(53, ScopeAttribute);

                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "dining-table__customer");
                builder.AddAttribute(56, ScopeAttribute);
                builder.OpenElement(57, "span");
                builder.AddAttribute(58, ScopeAttribute);
                builder.AddContent(59, showInfo?.CustomerName);
                builder.CloseElement();
                if (!string.IsNullOrWhiteSpace(showInfo?.Phone))
                {
                    builder.OpenElement(60, "span");
                    builder.AddAttribute(61, ScopeAttribute);
                    builder.AddContent(62, showInfo?.Phone);
                    builder.CloseElement();
                }
                builder.CloseElement();

                // Whether the banquet line appears is decided for the whole table by HasBanquet,
                // while its text is this booking's BanquetDesc.
                if (TableInfo.HasBanquet)
                {
                    builder.OpenElement(63, "div");
                    builder.AddAttribute(64, "class", "dining-table__banquet");
                    builder.AddAttribute(65, ScopeAttribute);
                    builder.AddContent(66, showInfo.BanquetDesc);
                    builder.CloseElement();
                }

                if (!showInfo.Remark.IsNullOrEmpty())
                {
                    builder.OpenElement(67, "div");
                    builder.AddAttribute(68, "class", "dining-table__remark");
                    builder.AddAttribute(69, ScopeAttribute);
                    builder.AddMarkupContent(70, "备:");
                    builder.AddContent(71, showInfo.Remark);
                    builder.CloseElement();
                }

                // The tags row, with the pre-ordered dish, deposit and table-standard tags nested
                // inside it, renders only when BookingTimeDesc is non-empty; without a time
                // description none of those tags show.
                if (!string.IsNullOrEmpty(showInfo.BookingTimeDesc))
                {
                    builder.OpenElement(72, "div");
                    builder.AddAttribute(73, "class", "dining-table__tags");
                    builder.AddAttribute(74, ScopeAttribute);
                    builder.OpenElement(75, "span");
                    builder.AddAttribute(76, "class", "\r\n                                                dining-table__tag \r\n                                                dining-table__tag--time-tag\r\n                                                b-booking-dining-table-tag-color \r\n                                                b-booking-dining-table-tag-color--time-tag\r\n                                            ");
                    builder.AddAttribute(77, ScopeAttribute);
                    builder.AddContent(78, showInfo?.BookingTimeDesc);
                    builder.CloseElement();

                    if (showInfo?.IsOrderDish == true)
                    {
                        builder.AddMarkupContent(79, "<span class=\"dining-table__tag b-booking-dining-table-tag-color b-booking-dining-table-tag-color--dish-tag\" b-s9b9xp29fe>预点菜</span>");
                    }

                    if (showInfo?.IsPayDeposit == true)
                    {
                        builder.AddMarkupContent(80, "<span class=\"dining-table__tag b-booking-dining-table-tag-color b-booking-dining-table-tag-color--pay-deposit-tag\" b-s9b9xp29fe>订金</span>");
                    }

                    // A zero or negative table standard shows no tag; e.g. 800 renders 餐标￥800.
                    if (showInfo != null && showInfo.TableStandardAmount > 0)
                    {
                        builder.OpenElement(81, "div");
                        builder.AddAttribute(82, "class", "dining-table__tag b-booking-dining-table-tag-color b-booking-dining-table-tag-color--pay-deposit-tag");
                        builder.AddAttribute(83, ScopeAttribute);
                        builder.AddMarkupContent(84, "\r\n                                                餐标￥");
                        builder.AddContent(85, showInfo?.TableStandardAmount);
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                }

                builder.CloseElement();

                builder.OpenElement(86, "div");
                builder.AddAttribute(87, "class", "dining-table__footer");
                builder.AddAttribute(88, ScopeAttribute);
                builder.OpenElement(89, "div");
                builder.AddAttribute(90, "class", "dining-table__count");
                builder.AddAttribute(91, ScopeAttribute);
                // Diner count comes from the booking itself, not from the table.
                builder.AddContent(92, showInfo.DinerCount);
                builder.AddMarkupContent(93, " 人");
                builder.CloseElement();

                // NotShow hides the follower line; Creator shows who created the booking, and any
                // other setting shows the account manager.
                if (onlineConfig.ShowReservationTableCardFollower != BookingFollowerShowType.NotShow)
                {
                    builder.OpenElement(94, "div");
                    builder.AddAttribute(95, "class", "dining-table__created-name");
                    builder.AddAttribute(96, ScopeAttribute);
                    if (onlineConfig.ShowReservationTableCardFollower == BookingFollowerShowType.Creator)
                    {
                        builder.AddContent(97, showInfo?.CreatedByName);
                    }
                    else
                    {
                        builder.AddContent(98, showInfo?.AccountManagerName);
                    }
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            else
            {
                if (!TableInfo.IsEmpty)
                {
                    builder.AddMarkupContent(99, "<div class=\"dining-table__status\" b-s9b9xp29fe>用餐中</div>");
                }

                builder.OpenElement(100, "div");
                builder.AddAttribute(101, "class", "dining-table__footer dining-table__footer--empty");
                builder.AddAttribute(102, ScopeAttribute);
                builder.OpenElement(103, "div");
                builder.AddAttribute(104, "class", "dining-table__people-num");
                builder.AddAttribute(105, ScopeAttribute);
                builder.AddContent(106, TableInfo.TablePeopleNum);
                builder.AddMarkupContent(107, " 人");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        // 创建新的预订
        builder.OpenElement(108, "div");
        builder.AddAttribute(109, "class", "dining-table__item add-card");
        // Always appended after the booking cards, so a new booking can be created even though
        // bookings already exist.
        builder.AddAttribute(110, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateNewBookingOrder));
        builder.AddAttribute(111, ScopeAttribute);
        builder.AddMarkupContent(112, "<div class=\"create-btn\" b-s9b9xp29fe><i class=\"iconfont icon-tianjia create-btn__icon\" b-s9b9xp29fe></i>\r\n                        <div class=\"create-btn__text\" b-s9b9xp29fe><span b-s9b9xp29fe>创建新的预订</span></div></div>");
        builder.CloseElement();

        // Closes, in order, the card list, the dining-table wrapper and the modal body opened
        // before the loop.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(113, "\r\n\r\n    ");

        // 底部按钮
        builder.OpenElement(114, "div");
        builder.AddAttribute(115, "class", "m-modal__footer");
        builder.AddAttribute(116, ScopeAttribute);
        builder.OpenElement(117, "div");
        builder.AddAttribute(118, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(119, ScopeAttribute);
        builder.OpenElement(120, "button");
        builder.AddAttribute(121, "class", "m-modal__btn m-modal__btn--default");
        // Footer button closes the same way as the header icon.
        builder.AddAttribute(122, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(123, ScopeAttribute);
        builder.AddMarkupContent(124, "关闭");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
