/*
 * Renders the shift handover detail dialog of a point-of-sale client as a hand-built Blazor render
 * tree. It loads one handover record by HandoverId and asks HandoverService for the computed
 * result. It then shows basic info, warnings, amount totals and seven statistics tabs for one
 * selected business-day entry. All rendering reads shared state set during loading (handoverInfo,
 * HandoverResult, BusinessDayPayData, CurrentBusinessDate) plus selection fields changed by click
 * lambdas. Handlers can reload, toggle whether some payment types count as business income,
 * reprint, or close the shift, which recomputes, saves, closes the dialog, logs out and goes to
 * /login. Static helpers emit both builder frames and raw markup strings, each stamped with the
 * CssScope attribute.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Handover;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.GeneralPager;
using DALLALIN.RMS.POS.Cores;
using static DALLALIN.RMS.POS.Cores.LocalBusiness;
using DALLALIN.RMS.POS.Pages.Order;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DialogResult = BootstrapBlazor.Components.DialogResult;
using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;
using Size = BootstrapBlazor.Components.Size;

namespace DALLALIN.RMS.POS.Pages.Handover
{
    /// <summary>
    /// Dialog component whose whole UI is produced in BuildRenderTree. Sequence numbers are fixed
    /// per source location, and every helper uses a block of offsets above its base, so
    /// neighbouring calls must leave gaps wider than the largest offset a helper uses.
    /// </summary>
    public class HandoverDetailDialog : POS.Components.Cores.BaseDialog<DialogResult>
    {
        /// <summary>
        /// Attribute name, added with no value, that OpenTag puts on every element and the string
        /// helpers write into their markup, so styles scoped to this attribute reach both kinds of
        /// output.
        /// </summary>
        private const string CssScope = "b-rso5nzp2q3";

        /// <summary>
        /// Class list for the scrollable tables passed to AddTable in the business, dish, takeout,
        /// group-coupon and credit tabs.
        /// </summary>
        private const string ScrollTable = "m-table m-table--h-100 j-mouse-x-scroll j-mouse-y-scroll";

        /// <summary>
        /// Wrapper for the height-limited lists: order sources, promotions, sensitive operations,
        /// deposits and the returned and given dish summaries.
        /// </summary>
        private const string MaxHeightContent = "statistics-info__content statistics-info__content--max-height";

        /// <summary>
        /// Body class shared by every div-based field table: promotion, sensitive-operation,
        /// deposit and dish-summary lists.
        /// </summary>
        private const string FieldBody = "field-table__tbody j-mouse-y-scroll j-wheel-y-scroll";

        /// <summary>
        /// Warning-coloured text class; the excluded-pay amount appends b-cn-money to it.
        /// </summary>
        private const string WarningText = "warning-info__text warning-info__text--color-warning";

        /// <summary>
        /// Left-hand tab labels. Index i is shown as tabId i + 1, so the order here must match the
        /// tabId checks in RenderCategory.
        /// </summary>
        private static readonly string[] CategoryTabNames = { "收款统计", "营业统计", "菜品统计", "会员统计", "外卖统计", "团购统计", "挂账统计" };

        /// <summary>
        /// Dish sub-tab labels whose index is the dishType value. RenderDishTab maps 1 to 4 to
        /// specific lists and sends anything else to the big-type summary, so reordering this array
        /// also needs the switch changed.
        /// </summary>
        private static readonly string[] DishTypeNames = { "菜品大类统计", "菜品小类统计", "出品部门统计", "菜品统计", "菜品统计(按规格)" };

        /// <summary>
        /// Group-coupon sub-tabs as (payment account type id, label). The id is stored in
        /// groupCoupon and compared with each coupon's PaymentAccountType. Display order follows
        /// the array, not the ids.
        /// </summary>
        private static readonly (int Id, string Name)[] GroupCouponTabs = { (100, "美团团购"), (101, "抖音团购"), (103, "淘宝闪购团购"), (102, "京东团购") };

        /// <summary>
        /// Id of the handover to show. It is used both to load the record and as the parameter of
        /// the reserve-fee dialog.
        /// </summary>
        [Parameter]
        public long HandoverId { get; set; }

        /// <summary>
        /// Starts as an empty object because Blazor can render while OnInitializedAsync is still
        /// awaiting, and the render methods read IsClose and the times without null checks.
        /// LoadDataAsync replaces it.
        /// </summary>
        private PosHandoverInfo handoverInfo = new PosHandoverInfo();

        /// <summary>
        /// Display name of the user doing the handover; LoadDataAsync rebuilds it from the current
        /// user on every load.
        /// </summary>
        private string staffName = string.Empty;

        /// <summary>
        /// Computed figures for the whole shift: the per-date list BusinessDayPayDatas together
        /// with the offline flag, order counts, reserve fee, total handover fee and excluded
        /// payment types.
        /// </summary>
        private HandoverResultViewModel HandoverResult = new HandoverResultViewModel();

        /// <summary>
        /// Reserve-fee change history parsed from the JSON string on handoverInfo and sorted newest
        /// first. Each read deserializes again, so the list is rebuilt on every render that checks
        /// it and when the log dialog opens. A null record or an empty string gives an empty list.
        /// </summary>
        private List<ReserveFeeLogViewModel> ReserveFeeLogList
        {
            get
            {
                if (handoverInfo == null || string.IsNullOrEmpty(handoverInfo.ReserveFeeLog))
                {
                    return new List<ReserveFeeLogViewModel>();
                }

                return JsonConvert.DeserializeObject<List<ReserveFeeLogViewModel>>(handoverInfo.ReserveFeeLog)
                                    .OrderByDescending(x => x.OperationTime)
                                    .ToList();
            }
        }

        /// <summary>
        /// Tag shown beside the start time. It stays 昨天 for a one-day gap, and LoadDataAsync
        /// changes it for gaps of zero or more than one day.
        /// </summary>
        private string yesterdayStr = "昨天";

        /// <summary>
        /// Selected left tab, 1 to 7, matching CategoryTabNames; it starts on the payment
        /// statistics tab.
        /// </summary>
        public int tabId = 1;

        /// <summary>
        /// Selected take-type sub-tab inside the business metrics. A single value is shared by all
        /// metric types and starts at 0.
        /// </summary>
        private int metricsTakeTypeId = 0;

        /// <summary>
        /// Selected business metrics type id. It starts at 1, so the first render highlights
        /// whichever type carries id 1, if any.
        /// </summary>
        private int metricsTypeId = 1;

        /// <summary>
        /// Selected group-coupon payment type; it starts on the first entry of GroupCouponTabs.
        /// </summary>
        private int groupCoupon = 100;

        /// <summary>
        /// Selected dish sub-tab index into DishTypeNames; 0 falls to the switch default, the
        /// big-type summary.
        /// </summary>
        private int dishType = 0;

        /// <summary>
        /// Date of the business-day entry being shown. Before loading it is DateTime.MaxValue, the
        /// same date the date selector labels as the overall handover entry. LoadDataAsync sets it
        /// to the first entry's date.
        /// </summary>
        private DateTime CurrentBusinessDate = DateTime.MaxValue;

        /// <summary>
        /// Entry of HandoverResult.BusinessDayPayDatas whose figures the amount area and all tabs
        /// display. It must be kept in step with CurrentBusinessDate.
        /// </summary>
        private BusinessDateDataViewModel BusinessDayPayData = new BusinessDateDataViewModel();

        /// <summary>
        /// Instance used for loading and reprinting; the toggle and confirm handlers create their
        /// own HandoverService.
        /// </summary>
        private HandoverService service = new HandoverService();

        /// <summary>
        /// Turns off the base dialog's escape-to-close switch for this dialog.
        /// </summary>
        protected override bool EnabledEscToClose => false;

        /// <summary>
        /// Loads the data before calling the base. A render during the await still sees the default
        /// empty objects set by the field initializers.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadDataAsync();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Fetches the handover, recomputes its result and resets the selected date, its data and
        /// the day labels, all inside the base class's loading wrapper. It is called on init, after
        /// a confirmed reserve-fee change, and when OnConfirmAsync sees changed totals. Each call
        /// replaces handoverInfo with a freshly fetched record, so the temporary close time below
        /// is set again on every load.
        /// </summary>
        private async Task LoadDataAsync()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Reset from the current user on each load so that repeated loads do not append
                // the on-behalf suffix twice.
                staffName = ServiceContext.Current.User.UserName;
                // The fetched record replaces the default one; every later check of IsClose and of
                // the times reads this object.
                handoverInfo = await service.FindHandoverByIdAsync(HandoverId.ToLong());
                // A shift still open is handed over now: its 交班时间
                if (handoverInfo.IsClose == 0)
                {
                    handoverInfo.CloseHandoverTime = RMSDateTime.Now;
                }

                // When the logged-in staff member is not the one who opened the shift, the name
                // reads as a handover on behalf of the opener. For example, user A closing B's
                // shift shows A(代B)交班.
                if (ServiceContext.Current.User.StaffId != handoverInfo.OpenHandoverOperatorId)
                {
                    staffName += "(代" + handoverInfo.OpenHandoverOperatorName + ")交班";
                }

                // Passes the current network state and true, as every recompute in this class
                // does. The result's IsOffline flag later drives the network alert in
                // BuildRenderTree.
                HandoverResult = await service.GetResultViewByHandoverAsync(handoverInfo, LocalData.IsNetOk, true);
                // With no business-day entries, the date stays as it was and an empty view model
                // is shown, so the render methods still have an object to read.
                if (HandoverResult.BusinessDayPayDatas.Count > 0)
                {
                    // The first entry is selected by default: its date for highlighting in the
                    // date selector, and its data for the panels.
                    CurrentBusinessDate = HandoverResult.BusinessDayPayDatas.First().DataDate;
                    BusinessDayPayData = HandoverResult.BusinessDayPayDatas.First();
                }
                else
                {
                    BusinessDayPayData = new BusinessDateDataViewModel();
                }

                // Whole calendar days between the open date and the close date, ignoring the time
                // of day. A shift opened at 23:50 and closed at 00:10 the next day gives 1.
                var diffDays = (handoverInfo.CloseHandoverTime.Date - handoverInfo.OpenHandoverTime.Date).Days;
                // Example: opened on the 3rd and closed on the 6th gives 3, shown as 3天前. A gap of
                // exactly 1 keeps the default 昨天.
                if (diffDays > 1)
                {
                    yesterdayStr = $"{diffDays}天前";
                }

                // Same-day shifts show 今天.
                if (diffDays == 0)
                {
                    yesterdayStr = "今天";
                }
            });
        }

        /// <summary>
        /// Click handler from the date selector that switches every panel to that entry. Both
        /// fields change together because the selector highlights by date while the panels read
        /// BusinessDayPayData.
        /// </summary>
        private void OnSelectBusiness(BusinessDateDataViewModel businessDateData)
        {
            CurrentBusinessDate = businessDateData.DataDate;
            BusinessDayPayData = businessDateData;
        }

        /// <summary>
        /// Flips whether one excluded payment type counts toward business income, then recomputes
        /// the result. The flag is changed on the cached online config object, and the recompute
        /// below takes no argument for it.
        /// </summary>
        private async Task OnSwitchExcludeBusinessPay(OnlinePaymentAccountType paymentPatternType)
        {
            var onlineConfig = DataCache.Instance.OnlineConfig;

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                switch (paymentPatternType)
                {
                    case OnlinePaymentAccountType.储值支付:

                        // The flags are 0/1 ints: 1 becomes 0, and any other value becomes 1.
                        onlineConfig.IsHandoverCardPayInCludeBusinessPay = onlineConfig.IsHandoverCardPayInCludeBusinessPay == 1 ? 0 : 1;
                        break;
                    case OnlinePaymentAccountType.挂账消费:

                        onlineConfig.IsHandoverCreditPayInCludeBusinessPay = onlineConfig.IsHandoverCreditPayInCludeBusinessPay == 1 ? 0 : 1;
                        break;
                    case OnlinePaymentAccountType.订金支付:

                        onlineConfig.IsHandoverDepositPayInCludeBusinessPay = onlineConfig.IsHandoverDepositPayInCludeBusinessPay == 1 ? 0 : 1;
                        break;
                    case OnlinePaymentAccountType.礼品卡支付:

                        onlineConfig.IsHandoverGiftCardPayInCludeBusinessPay = onlineConfig.IsHandoverGiftCardPayInCludeBusinessPay == 1 ? 0 : 1;
                        break;
                    // Other payment types change no flag but still go through the recompute below.
                    default:
                        break;
                }

                // 刷新详情
                HandoverResult = await new HandoverService().GetResultViewByHandoverAsync(handoverInfo, LocalData.IsNetOk, true);
                // Keeps the same business date selected after the recompute by matching on
                // DataDate.
                BusinessDayPayData = HandoverResult.BusinessDayPayDatas.FirstOrDefault(x => x.DataDate == CurrentBusinessDate);
            });
        }

        /// <summary>
        /// Opens the reserve-fee editor for this handover. Only a Yes result triggers a full
        /// reload, which brings in the new reserve fee and the updated log JSON.
        /// </summary>
        private async Task OnModifyReserveFeeAsync()
        {
            var dialogCompOption = new DialogCompOption()
            {
                Title = "修改备用金",
                IsKeyboard = false,
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>
                                {
                                  { "HandoverId",HandoverId.ToLong() }
                                }
            };

            var result = await AlertDialog.ShowDialog<ModifyReserveFeeDialog, DialogResult>(dialogCompOption);

            if (result == DialogResult.Yes)
            {
                await LoadDataAsync();
            }
        }

        /// <summary>
        /// Leaves the handover to settle open orders. It closes the dialog first, then sets the
        /// order page's static InitFilterOrderStatus to 1 before navigating to the order list
        /// route.
        /// </summary>
        private async Task GoSettle()
        {
            await Close();

            ShopOrderPage.InitFilterOrderStatus = 1;

            NavigateToPage("/order-index/1");
        }

        /// <summary>
        /// Back arrow in the header; closes the dialog without saving anything.
        /// </summary>
        private async Task OnNavigaBack()
        {
            await Close();
        }

        /// <summary>
        /// Opens the cash drawer only if the user passes the permission check for the given operate
        /// type. A refusal returns here with no message from this method.
        /// </summary>
        private async Task OnOpenCashBox()
        {
            var canOpenCash = await RightVerifyPower(DALLALIN.RMS.BusinessLogicCommon.Enums.Role.PosOperateType.M_ZhangKai);
            if (!canOpenCash)
            {
                return;
            }

            // The drawer command goes through the print module, which is why the same message as
            // printing follows.
            await LocalBusiness.Print.OpenCashBox();
            await AlertDialog.ShowInfoMessage("已发送打印指令！");
        }

        /// <summary>
        /// Reprints the stored handover with the figures currently on screen; the footer offers
        /// this only for a closed handover.
        /// </summary>
        private async Task OnPrint()
        {
            await service.Print(handoverInfo, HandoverResult);
            await AlertDialog.ShowInfoMessage("已发送打印指令！");
        }

        /// <summary>
        /// Shows the reserve-fee history in its own dialog. The list is passed as a parameter,
        /// already sorted newest first, and the dialog's result is not used.
        /// </summary>
        private async Task OnShowReserveFeeLog()
        {

            var dialogCompOption = new DialogCompOption()
            {
                Title = "备用金修改记录",
                IsKeyboard = false,
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>
                                {
                                  { "ReserveFeeLogList", ReserveFeeLogList }
                                }
            };

            var result = await AlertDialog.ShowDialog<ReserveFeeLogDialog, DialogResult>(dialogCompOption);
        }

        /// <summary>
        /// Closes the shift after a yes/no confirm. Inside the loading wrapper it recomputes the
        /// result; if TotalHandoverFee differs from what is on screen, it shows a notice and
        /// reloads. It then stops with MessageException for an already closed handover, and
        /// otherwise saves with CloseHandoverAsync.
        /// </summary>
        private async Task OnConfirmAsync()
        {
            var result = await AlertDialog.ShowConfirm("是否确定交班？", "操作提示");
            if (result != BootstrapBlazor.Components.DialogResult.Yes)
            {
                return;
            }

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // This local service shadows the field for the rest of this operation.
                var service = new HandoverService();

                // 重新计算一次
                var result = await service.GetResultViewByHandoverAsync(handoverInfo, LocalData.IsNetOk, true);

                //  是否发生了变化
                if (result.TotalHandoverFee != HandoverResult.TotalHandoverFee)
                {
                    // After the notice the view reloads, and the steps below still run, closing
                    // with the freshly computed result.
                    await AlertDialog.ShowConfirm("交班数据发生变化！", "操作提示", false);
                    await LoadDataAsync();
                }

                // 是否已经交班
                if (handoverInfo.IsClose == 1)
                {
                    // After a reload, handoverInfo is the refetched record, so IsClose reflects
                    // the stored state. Without a reload, it is the value read when the dialog
                    // loaded.
                    throw new MessageException("已经交班!");
                }

                // Saves the close with the result computed moments ago, not the one shown on
                // screen.
                await service.CloseHandoverAsync(handoverInfo, result);

                // Order matters: the dialog closes first, then the user is logged out and sent to
                // the login page.
                await Close();

                // 退出当前登录
                await Logout();

                // 返回登录页面
                NavigateToPage("/login");
            });
        }

        /// <summary>
        /// Page layout: a header, then main holding an optional offline alert, the handover
        /// container with info, warnings, amounts and tabs, and finally the footer after main.
        /// Every OpenTag or OpenPanel needs a matching CloseElement or ClosePanel in the same
        /// order, or the frames nest wrongly.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenTag(builder, 0, "section", "page");
            // Uses sequence 3 because OpenTag at 0 takes 0 to 2 for the element, class and scope.
            builder.AddAttribute(3, "data-flag", "HandoverDetailDialog");
            RenderHeader(builder);
            OpenTag(builder, 10, "main", "page__main");
            // Shown when the result was computed offline; the figures below are still rendered.
            if (HandoverResult.IsOffline)
            {
                builder.AddMarkupContent(13, $"<section class=\"m-alert\" {CssScope}><div class=\"m-alert__item\" {CssScope}><i class=\"m-alert__icon iconfont icon-attention\" {CssScope}></i> "
                    + MarkupTag("label", "m-alert__label", "当前网络异常") + " "
                    + MarkupTag("span", "m-alert__text", "无法查询到会员储值等业务收入和菜品销售数据，建议网络恢复正常后再进行交班")
                    + "</div></section>");
            }

            OpenTag(builder, 14, "section", "handover-container");
            RenderBasicInfo(builder);
            RenderWarningInfo(builder);
            RenderAmountStatistics(builder);
            RenderCategory(builder);
            // Closes handover-container and then main, so the footer sits outside main.
            builder.CloseElement();
            builder.CloseElement();
            RenderFooter(builder);
            builder.CloseElement();
        }

        /// <summary>
        /// Header bar with a back control. OpenTag uses base, base+1 and base+2, so nested tags
        /// step by 3, and the click attribute takes the next free number.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder)
        {
            OpenTag(builder, 100, "header", "page__header");
            OpenTag(builder, 103, "div", "m-navbar");
            OpenTag(builder, 106, "div", "m-navbar__left");
            OpenTag(builder, 109, "div", "m-navbar__menu");
            builder.AddAttribute(112, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNavigaBack));
            builder.AddMarkupContent(113, $"<i class=\"iconfont icon-back\" {CssScope}></i> " + MarkupTag("span", null, "返回"));
            builder.CloseElement();
            builder.AddMarkupContent(114, " " + MarkupTag("div", "m-navbar__title", "交班详情"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Four fixed info items 20 sequence numbers apart, because AddBasicInfoItem uses offsets
        /// up to +12.
        /// </summary>
        private void RenderBasicInfo(RenderTreeBuilder builder)
        {
            OpenTag(builder, 200, "section", "handover-info");
            OpenTag(builder, 203, "div", "basic-info");
            AddBasicInfoItem(builder, 210, null, "交班人", staffName);
            AddBasicInfoItem(builder, 230, null, "已结订单", HandoverResult.SettledOrderNum, "单");
            // The start time is tagged with yesterdayStr, the day gap to the close; the close time
            // is always tagged 今天.
            AddBasicInfoItem(builder, 250, yesterdayStr, "开始时间", DateTimeExtend.ToDateTimeStringFilterNullDate(handoverInfo.OpenHandoverTime));
            AddBasicInfoItem(builder, 270, "今天", "交班时间", DateTimeExtend.ToDateTimeStringFilterNullDate(handoverInfo.CloseHandoverTime));
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The left block holds warnings for unsettled orders and for shifts spanning several
        /// business days, plus a settle button while the shift is open. The right block has one row
        /// per payment type the selected date reports outside business income, each with a toggle
        /// while open. The outer section is rendered even when both blocks are absent.
        /// </summary>
        private void RenderWarningInfo(RenderTreeBuilder builder)
        {
            OpenTag(builder, 300, "section", "warning-info");
            // Entered when there are unsettled orders or more than two business-day entries; the
            // inner checks decide which rows appear.
            if (HandoverResult.NotSettledOrderNum > 0 || HandoverResult.BusinessDayPayDatas.Count > 2 || HandoverResult.NotSettledOrderNum > 0 && handoverInfo.IsClose == 0)
            {
                OpenTag(builder, 303, "div", "warning-info__left");
                builder.AddMarkupContent(306, $"<div class=\"warning-info__icon\" {CssScope}><i class=\"iconfont icon-attention\" {CssScope}></i></div> ");
                OpenTag(builder, 307, "div", "warning-info__control");
                if (HandoverResult.NotSettledOrderNum > 0)
                {
                    OpenTag(builder, 310, "div", "warning-info__row");
                    builder.AddMarkupContent(313, MarkupTag("span", "warning-info__text", "统计范围内共") + " ");
                    AddTextTag(builder, 314, "span", WarningText, HandoverResult.NotSettledOrderNum);
                    builder.AddMarkupContent(318, " " + MarkupTag("span", "warning-info__text", "笔订单未结账，建议先核实确认！"));
                    builder.CloseElement();
                }

                // The count shown is entries minus one: with 3 entries the row reads 已跨 2 个营业日,
                // and with 2 entries no row appears.
                if (HandoverResult.BusinessDayPayDatas.Count > 2)
                {
                    OpenTag(builder, 320, "div", "warning-info__row");
                    builder.AddMarkupContent(323, MarkupTag("span", "warning-info__text", "当前班次") + " " + MarkupTag("span", WarningText, "已跨") + " ");
                    AddTextTag(builder, 324, "span", WarningText, HandoverResult.BusinessDayPayDatas.Count - 1);
                    builder.AddMarkupContent(328, " " + MarkupTag("span", WarningText, "个营业日") + " " + MarkupTag("span", "warning-info__text", "，建议先核实确认！"));
                    builder.CloseElement();
                }

                builder.CloseElement();
                // Settling is offered only for an open shift; GoSettle closes this dialog before
                // navigating.
                if (HandoverResult.NotSettledOrderNum > 0 && handoverInfo.IsClose == 0)
                {
                    OpenTag(builder, 330, "div", "warning-info__btns");
                    AddButton(builder, 333, "m-btn m-btn--md m-btn--default warning-info__btn", "去结账", GoSettle);
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            // The keys are the payment types reported for the selected business date, so switching
            // dates can change which rows appear.
            if (BusinessDayPayData.PayData.ExcludeBusinessPayPaymentAmounts.Keys.Count > 0)
            {
                OpenTag(builder, 340, "div", "warning-info__right");
                builder.AddMarkupContent(343, $"<div class=\"warning-info__icon\" {CssScope}><i class=\"iconfont icon-jiru\" {CssScope}></i></div> ");
                OpenTag(builder, 344, "div", "warning-info__control");
                foreach (var paymentPatternType in BusinessDayPayData.PayData.ExcludeBusinessPayPaymentAmounts.Keys)
                {
                    // A type counts toward business income unless its id is in the result's
                    // ExcludePayAccountType list; the enum is cast to long for that comparison.
                    var included = !HandoverResult.ExcludePayAccountType.Contains((long)paymentPatternType);
                    OpenTag(builder, 347, "div", "warning-info__row");
                    // Types without a name from GetExcludePayName get no text, but the row and its
                    // toggle button are still rendered.
                    var payName = GetExcludePayName(paymentPatternType);
                    if (payName != null)
                    {
                        builder.AddMarkupContent(350, MarkupTag("span", "warning-info__text", payName) + " ");
                        AddTextTag(builder, 351, "span", WarningText + " b-cn-money", BusinessDayPayData.PayData.ExcludeBusinessPayPaymentAmounts[paymentPatternType]);
                        builder.AddMarkupContent(355, " ");
                        // Green text with 已计入 when counted, error-coloured 未计入 when not; the
                        // button below offers the opposite.
                        AddTextTag(builder, 356, "span", "warning-info__text warning-info__text--color-" + (included ? "success" : "err"), included ? "已计入" : "未计入");
                        builder.AddMarkupContent(360, " " + MarkupTag("span", "warning-info__text", "营业收款"));
                    }

                    if (handoverInfo.IsClose == 0)
                    {
                        OpenTag(builder, 361, "button", "m-btn m-btn--xs m-btn--default warning-info__row-btn");
                        // The foreach variable is a fresh copy on each pass, so each button
                        // toggles its own payment type.
                        builder.AddAttribute(364, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSwitchExcludeBusinessPay(paymentPatternType)));
                        AddTextTag(builder, 365, "span", null, included ? "改为不计入" : "改为计入");
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Shows the date pager when there is more than one entry. Then comes the summary equation,
        /// this shift's total = cashier collections + non-cashier collections, and the cash to hand
        /// in = reserve fee + cash taken on the selected date.
        /// </summary>
        private void RenderAmountStatistics(RenderTreeBuilder builder)
        {
            OpenTag(builder, 400, "section", "amount-statistics");
            if (HandoverResult.BusinessDayPayDatas.Count > 1)
            {
                builder.OpenComponent<GeneralPagerComp>(403);
                builder.AddComponentParameter(404, "Direction", DirectionType.horizontal);
                // The method group becomes the pager's ChildContent, so RenderDateSelector runs
                // when the pager renders, with its own builder.
                builder.AddAttribute(405, "ChildContent", (RenderFragment)RenderDateSelector);
                builder.CloseComponent();
            }

            OpenTag(builder, 406, "div", "amount-area");
            OpenTag(builder, 409, "div", "amount-area__left");
            OpenTag(builder, 412, "div", "summary");
            // The three summary fields sit 11 apart, with operator markup in between, because
            // AddSummaryField reaches +7.
            AddSummaryField(builder, 415, BusinessDayPayData.PayData.TotalPay.BusinessFee, "本班次收款总额");
            builder.AddMarkupContent(425, MarkupTag("div", "summary__operator", "="));
            AddSummaryField(builder, 426, BusinessDayPayData.PayData.TotalPay.TotalOperatorFee, "班次收银员收款金额");
            builder.AddMarkupContent(436, MarkupTag("div", "summary__operator", "+"));
            AddSummaryField(builder, 437, BusinessDayPayData.PayData.TotalPay.TotalNotOperatorFee, "非收银员收款金额");
            builder.CloseElement();
            builder.CloseElement();

            OpenTag(builder, 450, "div", "amount-area__right");
            OpenTag(builder, 453, "div", "amount-area__right-control");
            OpenTag(builder, 456, "div", "receivable-amount");
            builder.AddMarkupContent(459, $"<div class=\"receivable-amount__row\" {CssScope}>" + MarkupTag("span", "receivable-amount__text", "其中应缴现金：") + "</div>");
            OpenTag(builder, 460, "div", "receivable-amount__row");
            builder.AddMarkupContent(463, MarkupTag("span", "receivable-amount__text", "备用金") + " ");
            // The reserve fee comes from the whole-shift result, while the cash amount next to it
            // follows the selected date.
            AddTextTag(builder, 464, "span", "receivable-amount__amount b-cn-money", HandoverResult.ReserveFee);
            builder.AddMarkupContent(468, " " + MarkupTag("span", "receivable-amount__text", "+ 人民币") + " ");
            AddTextTag(builder, 469, "span", "receivable-amount__amount b-cn-money", BusinessDayPayData.PayData.TotalPay.TotalCashFee);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            OpenTag(builder, 480, "div", "amount-area__btns");
            // The reserve fee can be changed only while the shift is open; the log button shows
            // whenever history exists, open or closed.
            if (handoverInfo.IsClose == 0)
            {
                AddButton(builder, 483, "m-btn m-btn--md m-btn--default", "修改备用金", OnModifyReserveFeeAsync);
            }

            // Reading ReserveFeeLogList deserializes the log JSON again on each render.
            if (ReserveFeeLogList?.Count > 0)
            {
                AddButton(builder, 490, "m-btn m-btn--md m-btn--default", "修改日志", OnShowReserveFeeLog);
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs as the pager's child content with its own builder, so sequence numbers start again
        /// at 0. Each business-day entry becomes a clickable item, marked selected when its date
        /// equals CurrentBusinessDate.
        /// </summary>
        private void RenderDateSelector(RenderTreeBuilder builder)
        {
            OpenTag(builder, 0, "section", "date-selector");
            builder.OpenComponent<GeneralPagerScrollContainerComp>(3);
            builder.AddComponentParameter(4, "ClassName", "date-selector__list j-mouse-x-scroll j-wheel-x-scroll");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(dateBuilder =>
            {
                foreach (var businessDate in HandoverResult.BusinessDayPayDatas)
                {
                    OpenTag(dateBuilder, 6, "div", "date-selector__item " + (CurrentBusinessDate == businessDate.DataDate ? "selected" : ""));
                    // Each item captures its own entry, so clicking switches both the date and the
                    // data in OnSelectBusiness.
                    dateBuilder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelectBusiness(businessDate)));
                    // An entry dated DateTime.MaxValue is labelled as the overall handover sheet;
                    // other entries show their date.
                    dateBuilder.AddContent(10, businessDate.DataDate.Date == DateTime.MaxValue.Date ? "交班单(总)" : DateTimeExtend.ToDateString(businessDate.DataDate));
                    dateBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
            OpenTag(builder, 11, "div", "date-selector-pagination");
            // Previous and next pager buttons 3 apart, because AddPagerButton uses offsets up to
            // +2.
            AddPagerButton<GeneralPagerPrevComp>(builder, 14, "date-selector-pagination__btn date-selector-pagination__pre", "icon-home-pre");
            AddPagerButton<GeneralPagerNextComp>(builder, 17, "date-selector-pagination__btn date-selector-pagination__next", "icon-home-next");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a left column of seven tabs and a right column holding only the tab whose number
        /// equals tabId; any other value leaves the right column empty.
        /// </summary>
        private void RenderCategory(RenderTreeBuilder builder)
        {
            OpenTag(builder, 500, "section", "category");
            OpenTag(builder, 503, "section", "category__left");
            OpenTag(builder, 506, "div", "tab-list");
            for (var i = 0; i < CategoryTabNames.Length; i++)
            {
                // The index is copied before the lambda captures it. Capturing i would make every
                // tab set tabId to 8 after the loop, which no tab matches.
                var id = i + 1;
                AddSelectableItem(builder, 509, "tab-list__item", CategoryTabNames[i], tabId == id, () => { tabId = id; });
            }

            builder.CloseElement();
            builder.CloseElement();

            OpenTag(builder, 520, "section", "category__right");
            if (tabId == 1)
            {
                RenderPayTab(builder);
            }

            if (tabId == 2)
            {
                RenderBusinessTab(builder);
            }

            if (tabId == 3)
            {
                RenderDishTab(builder);
            }

            if (tabId == 4)
            {
                RenderMemberTab(builder);
            }

            if (tabId == 5)
            {
                RenderTakeoutTab(builder);
            }

            if (tabId == 6)
            {
                RenderGroupCouponTab(builder);
            }

            if (tabId == 7)
            {
                RenderCreditTab(builder);
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Five payment panels for the selected business date. Each row array must have as many
        /// cells as the header has leaf columns: five for SimpleHead here, and for GroupHead one
        /// name plus two cells (笔数, 金额) per group.
        /// </summary>
        private void RenderPayTab(RenderTreeBuilder builder)
        {
            var payData = BusinessDayPayData.PayData;
            // Shared by the summary and the non-cashier tables, which show the same five fields.
            var payRecordHead = SimpleHead("结算方式名称", "笔数/张数", "收款金额", "优惠金额", "实收金额");

            OpenPanel(builder, 600, "section", PanelHeader("收款汇总统计", "(含会员卡支付、礼品卡支付、订金消费支付的收款金额)"));
            // The two summary lists are checked only by Count, while the scene and member lists
            // are checked only for null. An empty non-null scene or member list renders a header
            // with no rows.
            if (payData.PayRecordSummarys.Count > 0)
            {
                AddTable(builder, 610, "m-table", payRecordHead,
                    payData.PayRecordSummarys.Select(x => new object[] { x.PaymentAccountTypeName, x.OrderCount, x.OriginAmount, x.PromoAmount, x.IncomeAmount }));
            }
            else
            {
                AddPanelEmpty(builder, 630);
            }

            ClosePanel(builder);

            OpenPanel(builder, 640, "section", PanelHeader("收款场景统计"));
            if (payData.PaySceneStatistics != null)
            {
                // Five groups give 1 + 5 × 2 = 11 columns, matching the 11 values per row below.
                AddTable(builder, 650, "m-table", GroupHead("结算方式名称", "营业收款", "会员收款", "挂账还款收款", "订金收款", "礼品卡收款"),
                    payData.PaySceneStatistics.Select(x => new object[]
                    {
                        x.PaymentAccountTypeName,
                        x.BusinessPay.OrderCount, x.BusinessPay.IncomeAmount,
                        x.MemberPay.OrderCount, x.MemberPay.IncomeAmount,
                        x.CreditRepayment.OrderCount, x.CreditRepayment.IncomeAmount,
                        x.DepositPay.OrderCount, x.DepositPay.IncomeAmount,
                        x.GiftCardPay.OrderCount, x.GiftCardPay.IncomeAmount
                    }));
            }
            else
            {
                AddPanelEmpty(builder, 670);
            }

            ClosePanel(builder);

            OpenPanel(builder, 680, "section", PanelHeader("会员收款组成"));
            if (payData.MemberPayComposes != null)
            {
                // Three groups give 1 + 3 × 2 = 7 columns, matching the seven values per row.
                AddTable(builder, 690, "m-table", GroupHead("结算方式名称", "充值收款", "付费权益卡收款", "付费券包收款"),
                    payData.MemberPayComposes.Select(x => new object[]
                    {
                        x.PaymentAccountTypeName,
                        x.MemberRecharge.OrderCount, x.MemberRecharge.IncomeAmount,
                        x.EquitiesCard.OrderCount, x.EquitiesCard.IncomeAmount,
                        x.CouponPackage.OrderCount, x.CouponPackage.IncomeAmount
                    }));
            }
            else
            {
                AddPanelEmpty(builder, 710);
            }

            ClosePanel(builder);

            OpenPanel(builder, 720, "section", PanelHeader("非收银员收款汇总"));
            if (payData.NotOperatorRecordSummarys.Count > 0)
            {
                AddTable(builder, 730, "m-table", payRecordHead,
                    payData.NotOperatorRecordSummarys.Select(x => new object[] { x.PaymentAccountTypeName, x.OrderCount, x.OriginAmount, x.PromoAmount, x.IncomeAmount }));
            }
            else
            {
                AddPanelEmpty(builder, 750);
            }

            ClosePanel(builder);

            OpenPanel(builder, 760, "section", PanelHeader("未计入收款的的结算方式"));
            if (payData.ExcludePayRecordSummarys.Count > 0)
            {
                // Also three groups with seven cells per row; the business type fills the first
                // column.
                AddTable(builder, 770, "m-table", GroupHead("业务类型", "会员收款", "挂账收款", "订金消费"),
                    payData.ExcludePayRecordSummarys.Select(x => new object[]
                    {
                        x.BusinessType,
                        x.MemberPay.OrderCount, x.MemberPay.IncomeAmount,
                        x.CreditPay.OrderCount, x.CreditPay.IncomeAmount,
                        x.DepositPay.OrderCount, x.DepositPay.IncomeAmount
                    }));
            }
            else
            {
                AddPanelEmpty(builder, 790);
            }

            ClosePanel(builder);
        }

        /// <summary>
        /// Business tab: an income overview (income = turnover − discounts), order-source and
        /// discount lists side by side, key metrics with two levels of sub-tabs, then sensitive
        /// operations and deposits side by side. The long runs of CloseElement must mirror the
        /// OpenTag calls above them exactly.
        /// </summary>
        private void RenderBusinessTab(RenderTreeBuilder builder)
        {
            var businessData = BusinessDayPayData.BusinessData;

            OpenPanel(builder, 1000, "div", PanelHeader("营业统计", "(店内堂食、外卖及外带等营业收入)"));

            OpenTag(builder, 1008, "div", "statistics-info");
            builder.AddMarkupContent(1011, InfoTitle("营业收入概览") + " ");
            OpenTag(builder, 1012, "div", "statistics-info__content");
            OpenTag(builder, 1015, "div", "statistics-amount-area");
            OpenTag(builder, 1018, "div", "statistics-amount-area__left");
            OpenTag(builder, 1021, "div", "summary");
            AddSummaryField(builder, 1024, businessData.Summary.IncomeAmount, "营业收入(元)");
            builder.AddMarkupContent(1034, MarkupTag("div", "summary__operator", "="));
            AddSummaryField(builder, 1035, businessData.Summary.OriginAmount, "营业额(元)");
            builder.AddMarkupContent(1045, MarkupTag("div", "summary__operator", "-"));
            AddSummaryField(builder, 1046, businessData.Summary.PromoAmount, "优惠金额(元)");
            builder.CloseElement();
            builder.CloseElement();
            OpenTag(builder, 1060, "div", "statistics-amount-area__right");
            OpenTag(builder, 1063, "div", "other-info");
            OpenTag(builder, 1066, "div", "other-info__row");
            builder.AddMarkupContent(1069, MarkupTag("div", "other-info__text", "订单数") + " ");
            AddTextTag(builder, 1070, "div", "other-info__amount", businessData.Summary.OrderCount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            OpenTag(builder, 1080, "div", "layout-grid-column layout-grid-column--col-auto");
            OpenTag(builder, 1083, "div", "layout-grid-column__item");
            OpenTag(builder, 1086, "div", "statistics-info");
            // An empty string, unlike null, still adds an empty description span to the title.
            builder.AddMarkupContent(1089, InfoTitle("订单来源营业统计", string.Empty) + " ");
            OpenTag(builder, 1090, "div", MaxHeightContent);
            // A null or empty list shows the empty-state image instead of the table.
            if (businessData.OrderSourceStatistics?.Count > 0)
            {
                AddTable(builder, 1093, ScrollTable, SimpleHead("销售渠道", "单数", "营业收入", "营业额", "优惠金额"),
                    businessData.OrderSourceStatistics.Select(x => new object[] { EnumExtend.GetDescription(x.OrderSource), x.OrderCount, x.IncomeAmount, x.OriginAmount, x.PromoAmount }));
            }
            else
            {
                AddContainerEmpty(builder, 1113);
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            OpenTag(builder, 1120, "div", "layout-grid-column__item");
            OpenTag(builder, 1123, "div", "statistics-info");
            OpenTag(builder, 1126, "div", "statistics-info__title");
            builder.AddMarkupContent(1129, MarkupTag("span", "statistics-info__title-text", "营业优惠统计") + " ");
            OpenTag(builder, 1130, "div", "business-discount-total");
            builder.AddMarkupContent(1133, MarkupTag("span", "business-discount-total__text", "优惠总额") + " ");
            // The discount total sits in the section title and is shown even when the list below
            // is empty.
            AddTextTag(builder, 1134, "span", "business-discount-total__amount b-cn-money", businessData.BusinessPromo.TotalPromoAmount);
            builder.CloseElement();
            builder.CloseElement();
            OpenTag(builder, 1140, "div", MaxHeightContent);
            OpenTag(builder, 1143, "div", "business-discount");
            OpenTag(builder, 1146, "div", "business-discount__content");
            // Each promotion type becomes one field table: its name and total in the head, then
            // each group row followed by its detail rows, which carry the tree class.
            if (businessData.BusinessPromo.PromoTypeList?.Count > 0)
            {
                OpenTag(builder, 1149, "div", "layout-grid-column layout-grid-column--col-auto");
                foreach (var promoType in businessData.BusinessPromo.PromoTypeList)
                {
                    OpenTag(builder, 1152, "div", "field-table field-table--col-auto");
                    OpenTag(builder, 1155, "div", "field-table__thead");
                    OpenTag(builder, 1158, "div", "field-table__tr");
                    AddTextTag(builder, 1161, "div", "field-table__th", promoType.PromoTypeName);
                    OpenTag(builder, 1165, "div", "field-table__th");
                    AddTextTag(builder, 1168, "span", "b-cn-money", promoType.PromoTypeAmount);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    OpenTag(builder, 1172, "div", FieldBody);
                    foreach (var group in promoType.GroupList)
                    {
                        // Group rows and detail rows use bases 20 apart, because AddPromoRow
                        // reaches +16.
                        AddPromoRow(builder, 1175, "field-table__td", group.GroupName, group.GroupAmount);
                        foreach (var detail in group.Details)
                        {
                            AddPromoRow(builder, 1195, "field-table__td tree", detail.PromoName, detail.PromoAmount);
                        }
                    }

                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            else
            {
                AddContainerEmpty(builder, 1215);
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            OpenTag(builder, 1220, "div", "statistics-info");
            builder.AddMarkupContent(1223, InfoTitle("营业关键指标") + " ");
            OpenTag(builder, 1224, "div", "statistics-info__content");
            OpenTag(builder, 1227, "div", "horizontal-tab");
            // First row: one tab per metrics type, marked selected by metricsTypeId.
            foreach (var item in businessData.BusinessMetricsTypes)
            {
                AddSelectableItem(builder, 1230, "horizontal-tab__item", item.MetricsTypeName, item.MetricsTypeId == metricsTypeId, () => { metricsTypeId = item.MetricsTypeId; });
            }

            builder.CloseElement();
            OpenTag(builder, 1240, "div", "horizontal-tab");
            foreach (var metricsType in businessData.BusinessMetricsTypes)
            {
                // The second row appears only for the selected type when it has no direct details
                // but has take types. A type with its own details shows them without a take-type
                // row.
                if (metricsType.MetricsTypeId == metricsTypeId && metricsType.Detials.Count <= 0 && metricsType.TakeTypeList?.Count > 0)
                {
                    foreach (var takeType in metricsType.TakeTypeList)
                    {
                        AddSelectableItem(builder, 1243, "horizontal-tab__item", takeType.MetricsTakeTypeName, takeType.MetricsTakeTypeId == metricsTakeTypeId, () => { metricsTakeTypeId = takeType.MetricsTakeTypeId; });
                    }
                }
            }

            builder.CloseElement();
            OpenTag(builder, 1250, "div", "field-show field-show--col-5");
            // Fields for the selected type: its own details wrapped in spans, or else the details
            // of the take type whose id equals metricsTakeTypeId. Because that id is shared and
            // starts at 0, a take type's fields appear only once its id matches, for example after
            // clicking it.
            foreach (var metricsType in businessData.BusinessMetricsTypes)
            {
                if (metricsType.MetricsTypeId != metricsTypeId)
                {
                    continue;
                }

                if (metricsType.Detials.Count > 0)
                {
                    foreach (var detail in metricsType.Detials)
                    {
                        // Direct details and take-type details use bases 1253 and 1280, because
                        // AddMetricsItem reaches +21.
                        AddMetricsItem(builder, 1253, detail, true);
                    }

                    continue;
                }

                if (metricsType.TakeTypeList?.Count > 0)
                {
                    foreach (var takeType in metricsType.TakeTypeList)
                    {
                        if (takeType.MetricsTakeTypeId == metricsTakeTypeId && takeType.Detials?.Count > 0)
                        {
                            foreach (var detail in takeType.Detials)
                            {
                                AddMetricsItem(builder, 1280, detail, false);
                            }
                        }
                    }
                }
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            OpenTag(builder, 1310, "div", "layout-grid-column layout-grid-column--col-auto");
            OpenTag(builder, 1313, "div", "layout-grid-column__item");
            OpenTag(builder, 1316, "div", "statistics-info");
            builder.AddMarkupContent(1319, InfoTitle("敏感操作"));
            // Flattens the details of all exception groups into one sequence; it is enumerated
            // once for Count and again for the rows.
            var exceptionDetails = businessData.BusinessExceptions.SelectMany(x => x.Details);
            if (exceptionDetails.Count() > 0)
            {
                OpenTag(builder, 1320, "div", MaxHeightContent);
                OpenTag(builder, 1323, "div", "field-table");
                builder.AddMarkupContent(1326, FieldHead("操作类型", "数量", "金额") + " ");
                OpenTag(builder, 1327, "div", FieldBody);
                foreach (var detail in exceptionDetails)
                {
                    AddFieldRow(builder, 1330, detail.ExceptionTypeName, detail.Count, detail.Amount);
                }

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                AddContainerEmpty(builder, 1340);
            }

            builder.CloseElement();
            builder.CloseElement();

            OpenTag(builder, 1350, "div", "layout-grid-column__item");
            OpenTag(builder, 1353, "div", "statistics-info");
            builder.AddMarkupContent(1356, InfoTitle("订金/押金统计") + " ");
            OpenTag(builder, 1357, "div", MaxHeightContent);
            if (businessData.DepositStatistics?.Count > 0)
            {
                OpenTag(builder, 1360, "div", "field-table");
                builder.AddMarkupContent(1363, FieldHead("统计类型", "笔数", "金额") + " ");
                OpenTag(builder, 1364, "div", FieldBody);
                foreach (var deposit in businessData.DepositStatistics)
                {
                    // Deposit operation types are shown by their enum description.
                    AddFieldRow(builder, 1367, EnumExtend.GetDescription(deposit.DepositOperationType), deposit.OrderCount, deposit.Amount);
                }

                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                AddContainerEmpty(builder, 1380);
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            ClosePanel(builder);
        }

        /// <summary>
        /// Dish tab: a sub-tab row picks one of five lists by dishType, followed by returned and
        /// given dish summaries with totals.
        /// </summary>
        private void RenderDishTab(RenderTreeBuilder builder)
        {
            var saleDishData = BusinessDayPayData.SaleDishData;

            OpenPanel(builder, 1400, "div", PanelHeader("菜品统计"));
            OpenTag(builder, 1408, "div", "statistics-info");
            builder.AddMarkupContent(1411, InfoTitle("菜品统计") + " ");
            OpenTag(builder, 1412, "div", "statistics-info__content");
            OpenTag(builder, 1415, "div", "horizontal-tab");
            for (var i = 0; i < DishTypeNames.Length; i++)
            {
                // Copied per pass for the same reason as in RenderCategory. Capturing i would
                // select index 5, which the switch sends to the default.
                var type = i;
                AddSelectableItem(builder, 1418, "horizontal-tab__item", DishTypeNames[i], dishType == type, () => { dishType = type; });
            }

            builder.CloseElement();

            List<HandoverDishStatisticsViewModel> dishStatistics;
            // A value of 0, or any value outside 1 to 4, shows the big-type summary.
            switch (dishType)
            {
                case 1:
                    dishStatistics = saleDishData.DishTypeSummary;
                    break;
                case 2:
                    dishStatistics = saleDishData.DepartmentSummary;
                    break;
                case 3:
                    dishStatistics = saleDishData.DishSummary;
                    break;
                case 4:
                    dishStatistics = saleDishData.DishSpecSummary;
                    break;
                default:
                    dishStatistics = saleDishData.DishBigTypeSummary;
                    break;
            }

            if (dishStatistics?.Count > 0)
            {
                AddTable(builder, 1425, ScrollTable, SimpleHead("名称", "销售数量", "销售金额", "优惠金额", "实收金额"),
                    dishStatistics.Select(x => new object[] { x.Name, x.SaleNum, x.SaleAmount, x.PromoAmount, x.SaleIncome }));
            }
            else
            {
                AddContainerEmpty(builder, 1445);
            }

            builder.CloseElement();
            builder.CloseElement();

            OpenTag(builder, 1450, "div", "layout-grid-column layout-grid-column--col-auto");
            // The return and give lists are projected to (name, number, amount) tuples. A null
            // source list stays null, and AddDishSummary then shows its empty state.
            AddDishSummary(builder, 1453, "退菜统计", "退菜数量", "退菜金额",
                saleDishData.DishReturnSummary?.Select(x => (x.DishName, x.ReturnNum, x.ReturnAmount)).ToList());
            AddDishSummary(builder, 1500, "赠菜统计", "赠菜数量", "赠菜金额",
                saleDishData.DishGiveSummary?.Select(x => (x.DishName, x.GiveNum, x.GiveAmount)).ToList());
            builder.CloseElement();
            ClosePanel(builder);
        }

        /// <summary>
        /// Member tab: five summary fields, then four category blocks. Counts are shown plain, and
        /// money values get the b-cn-money span.
        /// </summary>
        private void RenderMemberTab(RenderTreeBuilder builder)
        {
            var memberData = BusinessDayPayData.MemberData;

            OpenPanel(builder, 1600, "div", PanelHeader("会员统计", "(截至当前交班统计范围“结束时间”所统计的数据)"));
            OpenTag(builder, 1608, "div", "statistics-info");
            builder.AddMarkupContent(1611, InfoTitle("会员数据概要") + " ");
            OpenTag(builder, 1612, "div", "statistics-info__content");
            OpenTag(builder, 1615, "div", "field-show field-show--col-auto");
            AddFieldShowItem(builder, 1618, "新增会员数", memberData.MemberSummary.NewMemberCount, true);
            AddFieldShowItem(builder, 1632, "累计会员数", memberData.MemberSummary.MemberCount, true);
            AddFieldShowItem(builder, 1646, "充值总额(本金+赠送)", memberData.MemberSummary.RechargeAmount, true, "b-cn-money");
            AddFieldShowItem(builder, 1660, "卡余额消费总额(元)", memberData.MemberSummary.ConsumptionAmount, true, "b-cn-money");
            AddFieldShowItem(builder, 1674, "门店剩余卡余额(元)", memberData.MemberSummary.RechargeBalance, true, "b-cn-money");
            builder.CloseElement();

            OpenTag(builder, 1690, "div", "member-statistics");
            // isMoney false renders the counts as plain content; the other three blocks wrap
            // amounts in money spans.
            AddMemberCategory(builder, 1693, "会员数统计", false,
                ("累计会员数", memberData.MemberCount.TotalMemberCount),
                ("新增会员数", memberData.MemberCount.NewMemberCount),
                ("累计充值会员数", memberData.MemberCount.TotalRechargeMemberCount),
                ("新增充值会员数", memberData.MemberCount.NewRechargeMemberCount));
            AddMemberCategory(builder, 1720, "充值数据统计", true,
                ("充值总额", memberData.MemberRecharge.RechargeAmount),
                ("充值本金", memberData.MemberRecharge.SelfAmount),
                ("充值赠送", memberData.MemberRecharge.GiveAmount));
            AddMemberCategory(builder, 1750, "卡余额消费统计", true,
                ("消费总额", memberData.MemberConsumption.RechargeAmount),
                ("消费本金", memberData.MemberConsumption.SelfAmount),
                ("消费赠送", memberData.MemberConsumption.GiveAmount));
            AddMemberCategory(builder, 1780, "门店剩余卡余额统计", true,
                ("剩余总额", memberData.MemberBalance.RechargeAmount),
                ("剩余本金", memberData.MemberBalance.SelfAmount),
                ("剩余赠送", memberData.MemberBalance.GiveAmount));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            ClosePanel(builder);
        }

        /// <summary>
        /// Third-party takeout table for the selected date. Each row's twelve values line up with
        /// the twelve leaf columns of TakeoutHead.
        /// </summary>
        private void RenderTakeoutTab(RenderTreeBuilder builder)
        {
            OpenPanel(builder, 1800, "div", PanelHeader("外卖统计"));
            OpenTag(builder, 1808, "div", "statistics-info");
            builder.AddMarkupContent(1811, InfoTitle("第三方外卖统计", "（商家实收=顾客实付金额-配送费-平台服务费-商家活动优惠）") + " ");
            OpenTag(builder, 1812, "div", "statistics-info__content");
            if (BusinessDayPayData.ThirdTakeoutOrderDatas?.Count > 0)
            {
                AddTable(builder, 1815, ScrollTable, TakeoutHead(),
                    BusinessDayPayData.ThirdTakeoutOrderDatas.Select(x => new object[]
                    {
                        EnumExtend.GetDescription(x.OrderSource),
                        x.OrderCount,
                        x.DishAmount,
                        x.PlatformActivityPromoAmount,
                        x.MerchantDeliveryPromoAmount,
                        x.MerchantOtherPromoAmount,
                        x.TotalPromoAmount,
                        x.DeliveryFeeAmount,
                        x.TotalAmount,
                        x.PlatformCommissionAmount,
                        x.MerchantActivityPromoAmount,
                        x.MerchantIncomeAmount
                    }));
            }
            else
            {
                AddContainerEmpty(builder, 1835);
            }

            builder.CloseElement();
            builder.CloseElement();
            ClosePanel(builder);
        }

        /// <summary>
        /// Group-coupon tab: sub-tabs by payment account type, then a table of the coupons whose
        /// PaymentAccountType equals groupCoupon.
        /// </summary>
        private void RenderGroupCouponTab(RenderTreeBuilder builder)
        {
            OpenPanel(builder, 1900, "div", PanelHeader("团购统计"));
            OpenTag(builder, 1908, "div", "statistics-info");
            builder.AddMarkupContent(1911, InfoTitle("团购统计") + " ");
            OpenTag(builder, 1912, "div", "statistics-info__content");
            OpenTag(builder, 1915, "div", "horizontal-tab");
            foreach (var couponTab in GroupCouponTabs)
            {
                AddSelectableItem(builder, 1918, "horizontal-tab__item", couponTab.Name, groupCoupon == couponTab.Id, () => { groupCoupon = couponTab.Id; });
            }

            builder.CloseElement();

            // ToList never returns null, so the check below only tests for an empty filter result.
            var coupons = BusinessDayPayData.GroupCouponDatas.Where(x => x.PaymentAccountType == groupCoupon).ToList();
            if (coupons?.Count > 0)
            {
                AddTable(builder, 1925, ScrollTable, SimpleHead("团购项目", "消费单数", "核销张数", "核销金额", "优惠金额", "实收金额"),
                    coupons.Select(x => new object[] { x.CouponName, x.OrderCount, x.PayCount, x.OriginAmount, x.PromoAmount, x.IncomeAmount }));
            }
            else
            {
                AddContainerEmpty(builder, 1945);
            }

            builder.CloseElement();
            builder.CloseElement();
            ClosePanel(builder);
        }

        /// <summary>
        /// Credit tab: four summary fields (customer counts plain, amounts as money) and a
        /// per-customer table.
        /// </summary>
        private void RenderCreditTab(RenderTreeBuilder builder)
        {
            var creditData = BusinessDayPayData.CreditData;

            OpenPanel(builder, 2000, "div", PanelHeader("挂账统计"));
            OpenTag(builder, 2008, "div", "statistics-info");
            builder.AddMarkupContent(2011, InfoTitle("挂账数据概要") + " ");
            OpenTag(builder, 2012, "div", "statistics-info__content");
            OpenTag(builder, 2015, "div", "field-show field-show--col-auto");
            AddFieldShowItem(builder, 2018, "本店新增客户数", creditData.CreditSummaryData.NewCreditCustomerCount, false);
            AddFieldShowItem(builder, 2032, "本店累计客户数", creditData.CreditSummaryData.CreditCustomerCount, false);
            AddFieldShowItem(builder, 2046, "挂账消费金额", creditData.CreditSummaryData.CreditAmount, true, "b-cn-money");
            AddFieldShowItem(builder, 2060, "挂账还款金额", creditData.CreditSummaryData.CreditRepaymentAmount, true, "b-cn-money");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            OpenTag(builder, 2080, "div", "statistics-info");
            builder.AddMarkupContent(2083, InfoTitle("客户挂账与还款统计") + " ");
            OpenTag(builder, 2084, "div", "statistics-info__content");
            if (creditData.CreditOrderDataList?.Count > 0)
            {
                // The customer-source column is always the fixed text 门店.
                AddTable(builder, 2087, ScrollTable, SimpleHead("客户名称", "消费单数", "挂账金额", "还款金额", "剩余可挂账金额", "客户来源"),
                    creditData.CreditOrderDataList.Select(x => new object[] { x.CreditCustomerName, x.OrderCount, x.CreditAmount, x.CreditRepaymentAmount, x.RemainingCreditAmount, "门店" }));
            }
            else
            {
                AddContainerEmpty(builder, 2107);
            }

            builder.CloseElement();
            builder.CloseElement();
            ClosePanel(builder);
        }

        /// <summary>
        /// A closed handover offers reprint only; an open one offers opening the cash drawer and
        /// confirming the handover.
        /// </summary>
        private void RenderFooter(RenderTreeBuilder builder)
        {
            OpenTag(builder, 2200, "footer", "page__footer");
            if (handoverInfo.IsClose == 1)
            {
                AddButton(builder, 2203, "m-btn m-btn--primary m-btn--lg", "补打", OnPrint);
            }
            else
            {
                // Bases 2210, then markup at 2215 and 2216, because AddButton reaches +4.
                AddButton(builder, 2210, "m-btn m-btn--default m-btn--lg", "打开钱箱", OnOpenCashBox);
                builder.AddMarkupContent(2215, " ");
                AddButton(builder, 2216, "m-btn m-btn--primary m-btn--lg", "确定交班", OnConfirmAsync);
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Button whose click runs an async handler; it uses offsets +0 to +4.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, string cssClass, string text, Func<Task> onClick)
        {
            OpenTag(builder, sequence, "button", cssClass);
            builder.AddAttribute(sequence + 3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddContent(sequence + 4, text);
            builder.CloseElement();
        }

        /// <summary>
        /// Clickable div used for every tab row, with selected appended when chosen. The Action
        /// only changes a selection field; the new tab appears when the component renders again
        /// after the click.
        /// </summary>
        private void AddSelectableItem(RenderTreeBuilder builder, int sequence, string cssClass, string text, bool selected, Action onSelect)
        {
            OpenTag(builder, sequence, "div", cssClass + " " + (selected ? "selected" : ""));
            builder.AddAttribute(sequence + 3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onSelect));
            builder.AddContent(sequence + 4, text);
            builder.CloseElement();
        }

        /// <summary>
        /// Display names for the four payment types that can be kept out of business income. Any
        /// other type gets null, which RenderWarningInfo leaves unlabelled.
        /// </summary>
        private static string GetExcludePayName(OnlinePaymentAccountType paymentPatternType)
        {
            switch (paymentPatternType)
            {
                case OnlinePaymentAccountType.储值支付:
                    return "会员储值消费";
                case OnlinePaymentAccountType.挂账消费:
                    return "挂账消费";
                case OnlinePaymentAccountType.订金支付:
                    return "订金消费";
                case OnlinePaymentAccountType.礼品卡支付:
                    return "礼品卡消费";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Opens an element at sequence, adds the class at +1 when given and the scope attribute at
        /// +2, so callers place children from +3 on. The element is left open, and the caller must
        /// close it.
        /// </summary>
        private static void OpenTag(RenderTreeBuilder builder, int sequence, string tag, string cssClass = null)
        {
            builder.OpenElement(sequence, tag);
            if (cssClass != null)
            {
                builder.AddAttribute(sequence + 1, "class", cssClass);
            }

            // Added as a name-only attribute, so every element opened here carries the scope
            // marker.
            builder.AddAttribute(sequence + 2, CssScope);
        }

        /// <summary>
        /// Element with one content value at +3, closed here; it uses offsets up to +3.
        /// </summary>
        private static void AddTextTag(RenderTreeBuilder builder, int sequence, string tag, string cssClass, object content)
        {
            OpenTag(builder, sequence, tag, cssClass);
            builder.AddContent(sequence + 3, content);
            builder.CloseElement();
        }

        /// <summary>
        /// Builds a complete tag as a string for AddMarkupContent. The text goes in unencoded;
        /// callers here pass fixed labels, and data values go through AddContent instead.
        /// </summary>
        private static string MarkupTag(string tag, string cssClass, string text)
        {
            return cssClass == null
                ? $"<{tag} {CssScope}>{text}</{tag}>"
                : $"<{tag} class=\"{cssClass}\" {CssScope}>{text}</{tag}>";
        }

        /// <summary>
        /// Panel header markup; the description div is added only when desc is not null.
        /// </summary>
        private static string PanelHeader(string title, string desc = null)
        {
            return $"<div class=\"panel__header\" {CssScope}>"
                + MarkupTag("div", "panel__title", title)
                + (desc == null ? string.Empty : " " + MarkupTag("div", "panel__desc", desc))
                + "</div>";
        }

        private static string InfoTitle(string title, string desc = null)
        {
            return $"<div class=\"statistics-info__title\" {CssScope}>"
                + MarkupTag("span", "statistics-info__title-text", title)
                + (desc == null ? string.Empty : " " + MarkupTag("span", "statistics-info__title-desc", desc))
                + "</div>";
        }

        /// <summary>
        /// One header row with a th for each title.
        /// </summary>
        private static string SimpleHead(params string[] titles)
        {
            return $"<thead {CssScope}><tr {CssScope}>" + string.Concat(titles.Select(x => MarkupTag("th", null, x))) + "</tr></thead>";
        }

        /// <summary>
        /// Two-row header: the first title spans both rows, each group title spans two columns, and
        /// the second row holds 笔数 and 金额 under each group. With n groups the table has 1 + 2n leaf
        /// columns.
        /// </summary>
        private static string GroupHead(string firstTitle, params string[] groupTitles)
        {
            var top = $"<th rowspan=\"2\" colspan=\"1\" {CssScope}>{firstTitle}</th>"
                + string.Concat(groupTitles.Select(x => $"<th rowspan=\"1\" colspan=\"2\" class=\"m-table__th--border-bottom\" {CssScope}>{x}</th>"));
            var sub = string.Concat(groupTitles.Select(_ => MarkupTag("th", null, "笔数") + MarkupTag("th", null, "金额")));
            return $"<thead {CssScope}><tr {CssScope}>{top}</tr><tr {CssScope}>{sub}</tr></thead>";
        }

        /// <summary>
        /// Twelve leaf columns: three single columns, a four-column discount group, five more
        /// single columns, and the group's four sub-heads in the second row.
        /// </summary>
        private static string TakeoutHead()
        {
            string RowSpan(string text) => $"<th rowspan=\"2\" colspan=\"1\" {CssScope}>{text}</th>";

            return $"<thead {CssScope}><tr {CssScope}>"
                + RowSpan("第三方外卖平台名称") + RowSpan("有效单数") + RowSpan("商品金额")
                + $"<th rowspan=\"1\" colspan=\"4\" class=\"m-table__th--border-bottom\" {CssScope}>优惠金额</th>"
                + RowSpan("配送费") + RowSpan("顾客实付金额") + RowSpan("平台服务费") + RowSpan("商家活动优惠") + RowSpan("商家实收金额")
                + $"</tr><tr {CssScope}>"
                + MarkupTag("th", null, "平台补贴") + MarkupTag("th", null, "配送费支出") + MarkupTag("th", null, "其他优惠")
                + MarkupTag("th", "m-table__th--border-right", "合计优惠")
                + "</tr></thead>";
        }

        /// <summary>
        /// Head row for the div-based field tables, one th-styled div per title.
        /// </summary>
        private static string FieldHead(params string[] titles)
        {
            return $"<div class=\"field-table__thead\" {CssScope}><div class=\"field-table__tr\" {CssScope}>"
                + string.Concat(titles.Select(x => MarkupTag("div", "field-table__th", x)))
                + "</div></div>";
        }

        /// <summary>
        /// Opens the panel and its content div and leaves both open for ClosePanel. Offsets reach
        /// +6, so the first child starts at +7 or above (600 then 610).
        /// </summary>
        private static void OpenPanel(RenderTreeBuilder builder, int sequence, string tag, string header)
        {
            OpenTag(builder, sequence, tag, "panel");
            builder.AddMarkupContent(sequence + 3, header + " ");
            OpenTag(builder, sequence + 4, "div", "panel__content");
        }

        /// <summary>
        /// Closes panel__content and then the panel that OpenPanel opened.
        /// </summary>
        private static void ClosePanel(RenderTreeBuilder builder)
        {
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Empty-state block with a fixed image and the 暂无数据 text; the image and text class names
        /// are built from itemPrefix.
        /// </summary>
        private static void AddEmpty(RenderTreeBuilder builder, int sequence, string containerClass, string itemPrefix)
        {
            builder.AddMarkupContent(sequence,
                $"<div class=\"{containerClass}\" {CssScope}><img class=\"{itemPrefix}-img\" src=\"/images/common/empty/common_empty.png\" {CssScope}> "
                + MarkupTag("p", itemPrefix + "-text", "暂无数据")
                + "</div>");
        }

        private static void AddPanelEmpty(RenderTreeBuilder builder, int sequence)
        {
            AddEmpty(builder, sequence, "panel__empty", "panel__empty");
        }

        private static void AddContainerEmpty(RenderTreeBuilder builder, int sequence)
        {
            AddEmpty(builder, sequence, "empty-container", "empty-container__empty");
        }

        /// <summary>
        /// Renders a table wrapper, the table, the raw header markup and a body with one tr per row
        /// and one td per cell. All rows and cells reuse the same sequence numbers, as Blazor
        /// expects inside loops. Offsets reach +16 through AddTextTag, so the next call needs a
        /// base at least 17 higher.
        /// </summary>
        private static void AddTable(RenderTreeBuilder builder, int sequence, string tableClass, string head, IEnumerable<object[]> rows)
        {
            OpenTag(builder, sequence, "div", tableClass);
            OpenTag(builder, sequence + 3, "table");
            builder.AddMarkupContent(sequence + 6, head + " ");
            OpenTag(builder, sequence + 7, "tbody");
            foreach (var cells in rows)
            {
                OpenTag(builder, sequence + 10, "tr");
                foreach (var cell in cells)
                {
                    // Cells are objects; AddContent renders them as text, so numbers appear in
                    // their default string form.
                    AddTextTag(builder, sequence + 13, "td", null, cell);
                }

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// One field-table row with a td-styled div per cell; all cells share the sequence +3.
        /// </summary>
        private static void AddFieldRow(RenderTreeBuilder builder, int sequence, params object[] cells)
        {
            OpenTag(builder, sequence, "div", "field-table__tr");
            foreach (var cell in cells)
            {
                AddTextTag(builder, sequence + 3, "div", "field-table__td", cell);
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Name cell with a nested div whose class picks plain or tree, and a money-styled amount
        /// cell; offsets reach +16.
        /// </summary>
        private static void AddPromoRow(RenderTreeBuilder builder, int sequence, string nameClass, string name, object amount)
        {
            OpenTag(builder, sequence, "div", "field-table__tr");
            OpenTag(builder, sequence + 3, "div", nameClass);
            AddTextTag(builder, sequence + 6, "div", null, name);
            builder.CloseElement();
            OpenTag(builder, sequence + 10, "div", "field-table__td");
            AddTextTag(builder, sequence + 13, "span", "b-cn-money", amount);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Amount over label; offsets reach +7.
        /// </summary>
        private static void AddSummaryField(RenderTreeBuilder builder, int sequence, object amount, string label)
        {
            OpenTag(builder, sequence, "div", "summary__field");
            AddTextTag(builder, sequence + 3, "div", "summary__amount b-cn-money", amount);
            builder.AddMarkupContent(sequence + 7, " " + MarkupTag("div", "summary__label", label));
            builder.CloseElement();
        }

        /// <summary>
        /// Optional tag, then label and value, with optional unit text added as raw markup; offsets
        /// reach +12.
        /// </summary>
        private static void AddBasicInfoItem(RenderTreeBuilder builder, int sequence, string tag, string label, object value, string unit = null)
        {
            OpenTag(builder, sequence, "div", "basic-info__item");
            if (tag != null)
            {
                AddTextTag(builder, sequence + 3, "div", "basic-info__tag", tag);
            }

            builder.AddMarkupContent(sequence + 7, MarkupTag("div", "basic-info__label", label) + " ");
            OpenTag(builder, sequence + 8, "div", "basic-info__value");
            builder.AddContent(sequence + 11, value);
            if (unit != null)
            {
                builder.AddMarkupContent(sequence + 12, unit);
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Label and value. wrapValue puts the value in a span with the given class at +7 to +10;
        /// otherwise it is added directly at +11. Callers space items 14 apart.
        /// </summary>
        private static void AddFieldShowItem(RenderTreeBuilder builder, int sequence, string label, object value, bool wrapValue, string spanClass = null)
        {
            OpenTag(builder, sequence, "div", "field-show-item");
            builder.AddMarkupContent(sequence + 3, MarkupTag("div", "field-show-item__label", label) + " ");
            OpenTag(builder, sequence + 4, "div", "field-show-item__value");
            if (wrapValue)
            {
                AddTextTag(builder, sequence + 7, "span", spanClass, value);
            }
            else
            {
                builder.AddContent(sequence + 11, value);
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Metric name, with a Popover showing MetricsDesc when that is not blank, then the value,
        /// wrapped in a span or added directly. Offsets reach +21, so callers space bases at least
        /// 22 apart.
        /// </summary>
        private static void AddMetricsItem(RenderTreeBuilder builder, int sequence, HandoverBusinessMetricsDetial detail, bool wrapValue)
        {
            OpenTag(builder, sequence, "div", "field-show-item");
            OpenTag(builder, sequence + 3, "div", "field-show-item__label");
            AddTextTag(builder, sequence + 6, "span", null, detail.MetricsName);
            if (!string.IsNullOrWhiteSpace(detail.MetricsDesc))
            {
                builder.OpenComponent<Popover>(sequence + 10);
                builder.AddComponentParameter(sequence + 11, "Placement", Placement.Right);
                builder.AddComponentParameter(sequence + 12, "Content", detail.MetricsDesc);
                // The popover trigger icon is its own fragment with its own builder, so it starts
                // at sequence 0.
                builder.AddAttribute(sequence + 13, "ChildContent", (RenderFragment)(popoverBuilder =>
                    popoverBuilder.AddMarkupContent(0, $"<i class=\"iconfont icon-question popover-trigger\" {CssScope}></i>")));
                builder.CloseComponent();
            }

            builder.CloseElement();
            OpenTag(builder, sequence + 14, "div", "field-show-item__value");
            if (wrapValue)
            {
                AddTextTag(builder, sequence + 17, "span", null, detail.MetricsData);
            }
            else
            {
                builder.AddContent(sequence + 21, detail.MetricsData);
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Titled block of label/value pairs; isMoney picks a money span over plain content.
        /// Offsets reach +18, and callers space bases 27 or 30 apart.
        /// </summary>
        private static void AddMemberCategory(RenderTreeBuilder builder, int sequence, string title, bool isMoney, params (string Label, object Value)[] items)
        {
            OpenTag(builder, sequence, "div", "member-category");
            builder.AddMarkupContent(sequence + 3, MarkupTag("div", "member-category__title", title) + " ");
            OpenTag(builder, sequence + 4, "div", "member-category__content");
            foreach (var item in items)
            {
                OpenTag(builder, sequence + 7, "div", "member-category__item");
                builder.AddMarkupContent(sequence + 10, MarkupTag("div", "member-category__label", item.Label) + " ");
                OpenTag(builder, sequence + 11, "div", "member-category__value");
                if (isMoney)
                {
                    AddTextTag(builder, sequence + 14, "span", "b-cn-money", item.Value);
                }
                else
                {
                    builder.AddContent(sequence + 18, item.Value);
                }

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Field table of (name, number, amount) rows ending with a 合计 row that sums both columns;
        /// for example, numbers 2 and 1.5 give 3.5. Null or empty rows show the empty state.
        /// Offsets reach +43, so callers use bases 47 apart.
        /// </summary>
        private static void AddDishSummary(RenderTreeBuilder builder, int sequence, string title, string numTitle, string amountTitle, List<(string Name, decimal Num, decimal Amount)> rows)
        {
            OpenTag(builder, sequence, "div", "layout-grid-column__item");
            OpenTag(builder, sequence + 3, "div", "statistics-info");
            builder.AddMarkupContent(sequence + 6, InfoTitle(title) + " ");
            OpenTag(builder, sequence + 7, "div", MaxHeightContent);
            if (rows?.Count > 0)
            {
                OpenTag(builder, sequence + 10, "div", "field-table");
                builder.AddMarkupContent(sequence + 13, FieldHead("菜品名称", numTitle, amountTitle) + " ");
                OpenTag(builder, sequence + 14, "div", FieldBody);
                foreach (var row in rows)
                {
                    AddFieldRow(builder, sequence + 17, row.Name, row.Num, row.Amount);
                }

                OpenTag(builder, sequence + 25, "div", "field-table__tr");
                builder.AddMarkupContent(sequence + 28, MarkupTag("div", "field-table__td", "合计") + " ");
                OpenTag(builder, sequence + 29, "div", "field-table__td");
                // The sums come from the rows passed in, not from a total supplied by the service.
                AddTextTag(builder, sequence + 32, "span", null, rows.Sum(x => x.Num));
                builder.CloseElement();
                OpenTag(builder, sequence + 36, "div", "field-table__td");
                AddTextTag(builder, sequence + 39, "span", "b-cn-money", rows.Sum(x => x.Amount));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                AddContainerEmpty(builder, sequence + 43);
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Pager component with a class and an icon as child content; offsets reach +2, and the
        /// icon fragment starts its own numbering at 0.
        /// </summary>
        private static void AddPagerButton<TComponent>(RenderTreeBuilder builder, int sequence, string className, string icon)
            where TComponent : Microsoft.AspNetCore.Components.IComponent
        {
            builder.OpenComponent<TComponent>(sequence);
            builder.AddComponentParameter(sequence + 1, "ClassName", className);
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(iconBuilder =>
                iconBuilder.AddMarkupContent(0, $"<i class=\"iconfont {icon}\" {CssScope}></i>")));
            builder.CloseComponent();
        }
    }
}
