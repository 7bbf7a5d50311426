/*
 * Shows one consumption record's details as a read-only dialog, loaded from the member API by
 * consumption id and organisation id. Initialization fetches JSON once, deserializes it into a
 * ConsumptionLogic, and keeps it in a field; every computed property below reads from that field
 * and falls back to empty values while it is null. The render tree is written by hand: a header
 * with a back button, then a placeholder until data arrives, then four panels built by helper
 * methods (header, dishes, order info, payment info). The only state that changes after loading is
 * the mobile-number mask flag and the clipboard copy, both driven by click callbacks that
 * re-render the dialog.
 */
using System.Diagnostics.CodeAnalysis;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Newtonsoft.Json;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Enums.Invoice;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.Member
{
    /// <summary>
    /// 会员消费详情弹窗
    /// </summary>
    public class MemberConsumeDetailDialog : BaseDialog<DialogResult>
    {
        #region 参数

        /// <summary>
        /// Identifies the consumption to load; it is read once, in LoadData, together with OrgId,
        /// so changing it after initialization does not reload the data.
        /// </summary>
        [Parameter]
        public long ConsumptionId { get; set; }

        /// <summary>
        /// Organisation the consumption belongs to, sent with ConsumptionId to the detail API call.
        /// </summary>
        [Parameter]
        public long OrgId { get; set; }
        #endregion

        #region 属性
        /// <summary>
        /// 剪切板功能支持
        /// </summary>
        [Inject]
        [NotNull]
        private ClipboardService? ClipboardService { get; set; }

        /// <summary>
        /// Holds the whole deserialized consumption; it stays null until LoadData succeeds, and
        /// BuildRenderTree uses its null state to choose between the loading placeholder and the
        /// detail panels.
        /// </summary>
        private ConsumptionLogic? _consumptionLogic;

        /// <summary>
        /// Falls back to a fresh empty ConsumptionData instead of null, so code that reads fields
        /// through this property never has to null-check it.
        /// </summary>
        private ConsumptionData ConsumptionData => _consumptionLogic == null ? new ConsumptionData() : _consumptionLogic.Consumption;

        /// <summary>
        /// Order lines passed straight to ShopOrderItemListComp and summed for the dish count;
        /// empty list before loading.
        /// </summary>
        private List<OrderItemData> OrderItemList => _consumptionLogic == null ? [] : _consumptionLogic.OrderItems;

        /// <summary>
        /// Calls GetSettlePromoSummary on every read, so each use of this property in
        /// BuildPayInfoPanel (null check, Count, loop) computes the summary again.
        /// </summary>
        private List<ConsumptionPromoData> OrderPromoList => _consumptionLogic == null ? [] : _consumptionLogic.GetSettlePromoSummary();

        /// <summary>
        /// Pay records with their refunds, walked in BuildPayInfoPanel to build the payment detail
        /// rows.
        /// </summary>
        private List<ConsumptionPayVModel> ConsumptionPayList => _consumptionLogic == null ? [] : _consumptionLogic.Pays;

        /// <summary>
        /// Maps the status to a CSS suffix used in the order-status tag class, e.g. Closed gives
        /// "over" and so "b-order-status-color--over"; any status not listed gives an empty suffix.
        /// </summary>
        private string OrderStatusClass => ConsumptionData == null ? "" : ConsumptionData.ConsumptionStatus switch
        {
            DiningOrderStatus.BeforeConsume => "take",
            DiningOrderStatus.Consume => "bill",
            DiningOrderStatus.Closed => "over",
            DiningOrderStatus.Invalid => "cancel",
            DiningOrderStatus.Returned => "returned",
            DiningOrderStatus.SnackOrdered => "snackordered",
            _ => ""
        };

        /// <summary>
        /// Starts true so the member's mobile is masked on first display; ToggleMemberMobile flips
        /// it.
        /// </summary>
        private bool _isMemberMobileMaskMode = true;
        #endregion

        #region 生命周期
        /// <summary>
        /// Because LoadData awaits a network call, Blazor renders once before it finishes, and that
        /// first render shows the loading placeholder because _consumptionLogic is still null.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Loading runs before the base initialization, so the data is in place before the base
            // class's own initialization continues.
            await LoadData();
            await base.OnInitializedAsync();
        }
        #endregion

        #region 事件
        // 加载数据
        private async Task LoadData()
        {
            // The lambda's bool result reports whether the consumption was loaded and is handed
            // back to InvokeInLoading.
            await InvokeInLoading(async () =>
            {
                // Returns the raw JSON body; it is deserialized here rather than typed by the API
                // call.
                string json = await new MemberApi().GetConsumptionDetail(ConsumptionId, OrgId);
                // If no JSON comes back, _consumptionLogic is left as it was (null on first load),
                // so the page keeps showing the loading placeholder.
                if (json != null)
                {
                    // A JSON literal "null" also deserializes to null, which is why the next line
                    // and the return value use null-aware checks.
                    _consumptionLogic = JsonConvert.DeserializeObject<ConsumptionLogic>(json);
                    // Called on the freshly deserialized logic before any render reads from it.
                    _consumptionLogic?.ClearShopCart();
                }
                // True only when deserialization produced an object.
                return _consumptionLogic != null;
            });
        }

        /// <summary>
        /// Handler for the "查看"/"隐藏" link in the member row; the EventCallback created with this
        /// component re-renders it after the flip, so the mobile text switches between masked and
        /// full.
        /// </summary>
        private void ToggleMemberMobile()
        {
            // Only changes the flag; masking itself happens at render time in BuildOrderInfoPanel.
            _isMemberMobileMaskMode = !_isMemberMobileMaskMode;
        }

        #endregion

        #region 按钮事件
        /// <summary>
        /// 序列号复制点击
        /// </summary>
        /// <returns></returns>
        private async Task OnClipSerialNumber()
        {
            // Copies the serial number shown in the order-number row; the confirmation message
            // below is shown after the copy call completes.
            await ClipboardService.Copy(ConsumptionData?.SerialNumber);
            await AlertDialog.ShowInfoMessage("已复制");
        }

        /// <summary>
        /// 返回
        /// </summary>
        private async Task GoBack()
        {
            // Closes the dialog without setting any result; wired to the back button in the
            // navbar.
            await Close();
        }
        #endregion

        #region 界面
        /// <summary>
        /// Sequence numbers here are fixed literals so Blazor's diff can match elements between
        /// renders; a branch or helper call takes its own numbers, and each helper opens a region
        /// so it may restart its numbering at 0 without clashing with the caller's.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "page m-page shop-order");
            builder.AddAttribute(2, "data-flag", "MemberConsumeDetailDialog");

            // 顶部导航
            builder.OpenElement(3, "header");
            builder.AddAttribute(4, "class", "page__header");
            builder.OpenElement(5, "nav");
            builder.AddAttribute(6, "class", "m-navbar");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-navbar__left");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-navbar__menu");
            // EventCallback bound to this component, so after GoBack runs the component is asked
            // to re-render.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create(this, GoBack));
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-back\"></i><span>返回</span>");
            builder.CloseElement();
            builder.AddMarkupContent(13, "<div class=\"m-navbar__title\">会员消费详情</div>");
            builder.CloseElement();
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-navbar__right");
            // Shared top-bar component rendered with no parameters on the right side of the
            // navbar.
            builder.OpenComponent<TopBarCommonComp>(16);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 主体
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "page__main");
            // Null here means loading has not finished or returned no usable data; the detail
            // panels are only built when the logic exists.
            if (_consumptionLogic == null)
            {
                builder.AddMarkupContent(19, "<div class=\"m-empty\" style=\"padding:40px;\"><span class=\"m-empty__text\">加载中...</span></div>");
            }
            else
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "detail-panel");
                // Header, dish panel, and the right column of order and payment panels are each
                // given one sequence number from this method and number their own content inside a
                // region.
                BuildPanelHeader(builder, 22);
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "detail-panel__body");
                BuildDishPanel(builder, 25);
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "detail-panel__right");
                BuildOrderInfoPanel(builder, 28);
                BuildPayInfoPanel(builder, 29);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 订单头部：桌台/取餐号、人数、标签
        /// </summary>
        private void BuildPanelHeader(RenderTreeBuilder builder, int sequence)
        {
            // Region lets this helper number its frames from 0 regardless of the sequence value
            // passed in.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "detail-panel__header");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "detail-panel__header-left");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "detail-panel__title");
            // Title depends on order property: snack orders show the take number, fast-food orders
            // show "#" plus the flow number (flow 12 becomes "#12"), any other property shows the
            // table names.
            if (ConsumptionData.OrderProperty == OrderPropertyType.Snack)
            {
                builder.AddContent(6, ConsumptionData.SnackTakeNumber);
            }
            else if (ConsumptionData.OrderProperty == OrderPropertyType.FastFood)
            {
                builder.AddContent(7, "#" + ConsumptionData.FlowNo);
            }
            else
            {
                builder.AddContent(8, ConsumptionData.TableNames);
            }
            builder.CloseElement();
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "detail-panel__people-num");
            // Always shows a people count, including 0, followed by the 人 suffix.
            builder.AddContent(11, $"{ConsumptionData.PeopleNum}人");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "detail-panel__header-control");
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", "order-info-tag");
            // Any property other than Dinner is labelled 快餐 here, so snack orders also get that
            // label, followed by the order type's description in parentheses.
            builder.AddContent(16, $"{(ConsumptionData.OrderProperty == OrderPropertyType.Dinner ? "正餐" : "快餐")} ({ConsumptionData.OrderType.GetDescription()})");
            builder.CloseElement();
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "order-info-tag");
            builder.AddContent(19, ConsumptionData.OrderSource.GetDescription());
            builder.CloseElement();
            // A positive member id marks a member consumption and adds the extra tag; zero or
            // negative adds nothing.
            if (ConsumptionData.MemberId > 0)
            {
                builder.AddMarkupContent(20, "<span class=\"order-info-tag\">会员消费</span>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 菜品信息
        /// </summary>
        private void BuildDishPanel(RenderTreeBuilder builder, int sequence)
        {
            // Counts quantities of dish-type lines only, so lines of other item types are
            // excluded; e.g. two dish lines with ItemNum 2 and 1 plus one non-dish line give 3.
            var dishCount = OrderItemList.Where(t => t.ItemType == OrderDishItemType.Dish).Sum(x => x.ItemNum);

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "detail-panel__left");
            builder.OpenElement(2, "section");
            builder.AddAttribute(3, "class", "panel");
            builder.AddMarkupContent(4, "<div class=\"panel__header\"><h3 class=\"panel__title\">菜品信息</h3></div>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "panel__body");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "dish-card");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "dish-card__header");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "dish-card__dish-count");
            // The total is formatted by ToFixDishNum before display.
            builder.AddContent(13, $"菜品总数：{CommonUtil.ToFixDishNum(dishCount)}");
            builder.CloseElement();
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "dish-card__total-amount");
            // Shows the original sale amount of the items to two decimals, not the amount actually
            // paid.
            builder.AddContent(16, $"合计:￥{ConsumptionData.ItemOriginSaleAmount.ToFixed(2)}");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "dish-card__body");
            builder.OpenComponent<ShopOrderItemListComp>(19);
            // The same list instance the count was taken from is passed to the child component for
            // line-by-line display.
            builder.AddComponentParameter(20, "OrderItemList", OrderItemList);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 订单信息
        /// </summary>
        private void BuildOrderInfoPanel(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "panel");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "panel__header");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "panel__header-control");
            builder.AddMarkupContent(6, "<h3 class=\"panel__title\">订单信息</h3>");
            builder.OpenElement(7, "div");
            // The status suffix comes from OrderStatusClass; an unmatched status leaves the class
            // ending in "--".
            builder.AddAttribute(8, "class", "order-status-tag b-order-status-color--" + OrderStatusClass);
            builder.AddContent(9, ConsumptionData.ConsumptionStatus.GetDescription());
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "panel__flow-no");
            builder.AddContent(12, "流水号:" + ConsumptionData.FlowNo);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "panel__body");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "order-info");

            // 订单号
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "order-info__item");
            builder.AddMarkupContent(19, "<div class=\"order-info__label\">订单号</div>");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "order-info__control");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "order-info__value");
            builder.AddContent(24, ConsumptionData.SerialNumber);
            builder.CloseElement();
            builder.OpenElement(25, "button");
            builder.AddAttribute(26, "class", "order-info__copy");
            // Copy button next to the serial number triggers OnClipSerialNumber.
            builder.AddAttribute(27, "onclick", EventCallback.Factory.Create(this, OnClipSerialNumber));
            builder.AddMarkupContent(28, "<i class=\"iconfont icon-order-copy\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Compares by the enum's underlying numeric order, so the business date appears for
            // Closed and for any status whose value is not below Closed's.
            if (ConsumptionData.ConsumptionStatus >= DiningOrderStatus.Closed)
            {
                // BuildOrderInfoItem wraps each row in its own region, so every call needs a
                // distinct sequence number here.
                BuildOrderInfoItem(builder, 29, "营业日期", ConsumptionData.BusinessDate.ToString("yyyy-MM-dd"));
            }
            BuildOrderInfoItem(builder, 30, "下单时间", ConsumptionData.CreatedOn.ToDateTimeStringFilterNullDate());

            // Picks the label and timestamp of the third time row: closed, invalid and returned
            // orders show BillDate under a status-specific label, every other status shows
            // ModifiedOn as the update time.
            var (timeLabel, timeText) = ConsumptionData.ConsumptionStatus switch
            {
                DiningOrderStatus.Closed => ("结账时间", ConsumptionData.BillDate.ToDateTimeStringFilterNullDate()),
                DiningOrderStatus.Invalid => ("作废时间", ConsumptionData.BillDate.ToDateTimeStringFilterNullDate()),
                DiningOrderStatus.Returned => ("退单时间", ConsumptionData.BillDate.ToDateTimeStringFilterNullDate()),
                _ => ("更新时间", ConsumptionData.ModifiedOn.ToDateTimeStringFilterNullDate())
            };
            BuildOrderInfoItem(builder, 31, timeLabel, timeText);

            // Passed as an object, so the amount is rendered with its default string form, without
            // currency sign or fixed decimals.
            BuildOrderInfoItem(builder, 32, "支付合计", ConsumptionData.PaidAmount);
            BuildOrderInfoItem(builder, 33, "桌台号", ConsumptionData.TableNames);
            // The take-number row is added only for snack orders, which also show that number as
            // the panel title.
            if (ConsumptionData.OrderProperty == OrderPropertyType.Snack)
            {
                BuildOrderInfoItem(builder, 34, "取餐号", ConsumptionData.SnackTakeNumber);
            }

            // 会员信息
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "order-info__item");
            builder.AddMarkupContent(37, "<div class=\"order-info__label\">会员信息</div>");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "order-info__value");
            // Member details and the show/hide link appear only for a positive member id;
            // otherwise a static "未登录会员" text is rendered.
            if (ConsumptionData.MemberId > 0)
            {
                // The mask flag decides whether the mobile passes through
                // CommonUtil.MaskPhoneNumber or is shown as stored.
                var mobile = _isMemberMobileMaskMode ? CommonUtil.MaskPhoneNumber(ConsumptionData.MemberMobile) : ConsumptionData.MemberMobile;
                builder.OpenElement(40, "span");
                builder.AddContent(41, $"{ConsumptionData.MemberName}({mobile})");
                builder.CloseElement();
                builder.OpenElement(42, "span");
                builder.AddAttribute(43, "class", "order-info__link");
                builder.AddAttribute(44, "onclick", EventCallback.Factory.Create(this, ToggleMemberMobile));
                // Link text shows the action the next click performs: "查看" while masked, "隐藏"
                // while the full number is shown.
                builder.AddContent(45, _isMemberMobileMaskMode ? "查看" : "隐藏");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(46, "<span class=\"order-info__highlight-text\">未登录会员 &gt;</span>");
            }
            builder.CloseElement();
            builder.CloseElement();

            // Creator name is the last row of the order-info list; it is passed as an object and
            // rendered as given.
            BuildOrderInfoItem(builder, 47, "开单人", ConsumptionData.CreatedName);

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 支付信息
        /// </summary>
        private void BuildPayInfoPanel(RenderTreeBuilder builder, int sequence)
        {
            // Builds payment sections in a fixed order: order amount, promotions, amount due,
            // amount paid, payment details, payment promotions, overpayment, income and invoice.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "panel");
            builder.AddMarkupContent(2, "<div class=\"panel__header\"><h3 class=\"panel__title\">支付信息</h3></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "panel__body");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "pay-info");

            // 订单金额
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "pay-info__item");
            // First row of the amount section is the total original amount, followed by the item
            // original price and one row per order fee.
            BuildPayInfoRow(builder, 9, "pay-info__basic", "订单金额", ConsumptionData.TotalOriginAmount);
            BuildPayInfoRow(builder, 10, "pay-info__detail-item", "菜品原价", ConsumptionData.ItemOriginSaleAmount);
            // Read through the null-conditional operator because this helper reads the logic field
            // directly.
            var orderFees = _consumptionLogic?.OrderFees;
            if (!orderFees.IsNullOrEmpty())
            {
                // Every fee row reuses sequence 11; Blazor accepts repeated sequence numbers for
                // frames produced by a loop.
                foreach (var fee in orderFees!)
                {
                    BuildPayInfoRow(builder, 11, "pay-info__detail-item", fee.FeeTypeName, fee.OriginAmount);
                }
            }
            builder.CloseElement();

            // 优惠金额
            if (OrderPromoList != null && OrderPromoList.Count > 0)
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "pay-info__item");
                // The section header uses TotalPromoAmountExcludeOther, which is a separate field
                // from the sum of the rows listed beneath it.
                BuildPayInfoRow(builder, 14, "pay-info__basic", "优惠金额", ConsumptionData.TotalPromoAmountExcludeOther);
                // Promotions whose total is zero are skipped, so a non-empty summary can still
                // render only the header row.
                foreach (var promo in OrderPromoList.Where(p => p.TotalPromoAmount != 0))
                {
                    BuildPayInfoRow(builder, 15, "pay-info__detail-item", promo.ActivityName, promo.TotalPromoAmount);
                }
                builder.CloseElement();
            }

            // 应付金额
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "pay-info__item");
            // Amount due and amount paid use the highlighted value class by passing it in place of
            // the default.
            BuildPayInfoRow(builder, 18, "pay-info__basic", "应付金额", ConsumptionData.TotalActualAmount, "pay-info__value pay-info__value--highlight");
            builder.CloseElement();

            // 支付合计
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "pay-info__item");
            BuildPayInfoRow(builder, 21, "pay-info__basic", "支付合计", ConsumptionData.PaidAmount, "pay-info__value pay-info__value--highlight");
            builder.CloseElement();

            // 支付明细
            if (ConsumptionPayList != null && ConsumptionPayList.Count > 0)
            {
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "pay-info__item");
                builder.AddMarkupContent(24, "<div class=\"pay-info__basic\"><div class=\"pay-info__label\">支付明细</div></div>");
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "pay-info__pay-details");
                foreach (var item in ConsumptionPayList)
                {
                    // Unpaid, cancelled and in-progress pays are left out, so every row drawn here
                    // is labelled "已支付".
                    if (item.Pay.PayStatus == PayStatus.Unpaid || item.Pay.PayStatus == PayStatus.Cancelled || item.Pay.PayStatus == PayStatus.Paying)
                    {
                        continue;
                    }

                    // Groupon platform pays are flagged once per pay because both the pay amount
                    // and its refund rows depend on it.
                    bool isPlatformPay = IsPlatformPayment(item.Pay.PaymentPatternType);

                    builder.OpenElement(27, "div");
                    builder.AddAttribute(28, "class", "pay-info__pay-detail-item");
                    // Success time is formatted to the minute, e.g. 2:05 pm shows as "14:05" after
                    // the date.
                    BuildPayDetailLeft(builder, 29, item.Pay.PaymentSubName, item.Pay.SuccessTime.ToString("yyyy-MM-dd HH:mm"));
                    builder.AddMarkupContent(30, "<div class=\"pay-info__pay-detail-status\">已支付</div>");
                    builder.OpenElement(31, "div");
                    builder.AddAttribute(32, "class", "pay-info__pay-detail-amount");
                    // Platform pays show PaidAmount as is; other pays add the refund amount back,
                    // e.g. PaidAmount 80 with RefundAmount 20 shows ￥100, and the refund rows then
                    // show the deductions.
                    builder.AddContent(33, $"￥{(isPlatformPay ? item.Pay.PaidAmount : item.Pay.PaidAmount + item.Pay.RefundAmount)}");
                    builder.CloseElement();
                    builder.CloseElement();

                    // A pay without refunds ends here, so only pays with refunds get extra rows
                    // below them.
                    if (item.Refunds.IsNullOrEmpty())
                    {
                        continue;
                    }
                    // Each refund is drawn as its own detail row directly beneath the pay it
                    // belongs to.
                    foreach (var refund in item.Refunds)
                    {
                        builder.OpenElement(34, "div");
                        builder.AddAttribute(35, "class", "pay-info__pay-detail-item");
                        BuildPayDetailLeft(builder, 36, refund.PaymentSubName, refund.CreatedOn.ToString("yyyy-MM-dd HH:mm"));
                        builder.OpenElement(37, "div");
                        builder.AddAttribute(38, "class", "pay-info__pay-detail-status");
                        // Refunding, Failed and Refunded each render a status text; any other
                        // status leaves the status cell empty.
                        switch (refund.RefundStatus)
                        {
                            case RefundStatus.Refunding:
                                builder.AddMarkupContent(39, "<span>退款中</span>");
                                break;
                            case RefundStatus.Failed:
                                builder.OpenElement(40, "span");
                                // Failed refunds append the failure message after the dash, so an
                                // empty message leaves just "退款失败-".
                                builder.AddContent(41, "退款失败-" + refund.FailMsg);
                                builder.CloseElement();
                                break;
                            case RefundStatus.Refunded:
                                builder.AddMarkupContent(42, "<span>已退款</span>");
                                break;
                        }
                        builder.CloseElement();
                        builder.OpenElement(43, "div");
                        builder.AddAttribute(44, "class", "pay-info__pay-detail-amount");
                        // Platform refunds show "/" instead of an amount; other refunds show the
                        // amount with a leading minus, e.g. "-￥20".
                        builder.AddContent(45, isPlatformPay ? "/" : $"-￥{refund.RefundAmount}");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // 支付优惠
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "pay-info__item");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "pay-info__basic");
            builder.AddMarkupContent(50, "<div class=\"pay-info__label\"><span>支付优惠</span> <span class=\"pay-info__label-desc\">(不包含平台优惠)</span></div>");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "pay-info__value");
            // PaidPromoAmount is rendered directly with the ¥ sign rather than through
            // BuildPayInfoRow.
            builder.AddContent(53, $"¥{ConsumptionData.PaidPromoAmount}");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 订单溢收
            var overPaidAmount = ConsumptionData.PaidAmount > ConsumptionData.TotalActualAmount
                ? ConsumptionData.PaidAmount - ConsumptionData.TotalActualAmount
                : 0m;
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "pay-info__item");
            BuildPayInfoRow(builder, 56, "pay-info__basic", "订单溢收", overPaidAmount);
            builder.CloseElement();

            // 订单收入
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "pay-info__item");
            // Income is shown as stored in TotalIncomeAmount, not derived from the amounts above.
            BuildPayInfoRow(builder, 59, "pay-info__basic", "订单收入", ConsumptionData.TotalIncomeAmount);
            builder.CloseElement();

            // 发票信息
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "pay-info__item");
            builder.AddMarkupContent(62, "<div class=\"pay-info__detail-item\"><div class=\"pay-info__label\">发票信息</div></div>");
            // The staff, type and amount rows are added only when InvoiceStatus is neither 0 nor
            // 3; the status row below is always added.
            if (ConsumptionData.InvoiceStatus != 0 && ConsumptionData.InvoiceStatus != 3)
            {
                // prefix is set to empty so text values such as names and descriptions get no
                // currency sign.
                BuildPayInfoRow(builder, 63, "pay-info__detail-item", "开票人", ConsumptionData.OpenInvoiceStaffName, prefix: "");
                // The stored integer is cast to InvoiceType to get its description; an undefined
                // value still casts without an exception.
                BuildPayInfoRow(builder, 64, "pay-info__detail-item", "开票类型", ((InvoiceType)ConsumptionData.InvoiceType).GetDescription(), prefix: "");
                BuildPayInfoRow(builder, 65, "pay-info__detail-item", "开票金额", ConsumptionData.InvoiceMoney, prefix: "");
            }
            // Same integer-to-enum cast as above, here for InvoiceStatus.
            BuildPayInfoRow(builder, 66, "pay-info__detail-item", "开票状态", ((InvoiceStatus)ConsumptionData.InvoiceStatus).GetDescription(), prefix: "");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 订单信息行
        /// </summary>
        private static void BuildOrderInfoItem(RenderTreeBuilder builder, int sequence, string label, object? value)
        {
            // Region scopes the fixed inner sequence numbers 0 to 7, so callers only need a unique
            // outer number per row.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "order-info__item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "order-info__label");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "order-info__value");
            // Value is an object, so numbers, strings or null are all accepted and rendered by
            // AddContent in their default text form.
            builder.AddContent(7, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 支付信息行
        /// </summary>
        private static void BuildPayInfoRow(RenderTreeBuilder builder, int sequence, string rowClass, string? label, object? value, string valueClass = "pay-info__value", string prefix = "¥")
        {
            // Shared row builder: a row div with a label cell and a value cell, the value preceded
            // by a prefix that defaults to ¥.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", rowClass);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "pay-info__label");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", valueClass);
            // Prefix and value are added as two separate content frames, so the sign and amount
            // render side by side, e.g. "¥" then "12.5".
            builder.AddContent(7, prefix);
            builder.AddContent(8, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 支付明细左侧：名称与时间
        /// </summary>
        private static void BuildPayDetailLeft(RenderTreeBuilder builder, int sequence, string? name, string time)
        {
            // Left side of a pay or refund row: a name above a preformatted time string supplied
            // by the caller.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "pay-info__pay-detail-left");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "pay-info__pay-detail-name");
            builder.AddContent(4, name);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "pay-info__pay-detail-time");
            builder.AddContent(7, time);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 平台团购类支付
        /// </summary>
        private static bool IsPlatformPayment(PaymentPatternType patternType)
        {
            // True only for the four groupon pattern types listed; every other pattern type is
            // treated as a non-platform pay when amounts and refunds are rendered.
            return patternType == PaymentPatternType.KoubeiGroupon
                || patternType == PaymentPatternType.MeituanGroupon
                || patternType == PaymentPatternType.DianpingGroupon
                || patternType == PaymentPatternType.DouyinGroupon;
        }
        #endregion
    }
}
