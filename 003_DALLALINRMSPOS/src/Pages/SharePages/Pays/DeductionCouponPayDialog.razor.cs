/*
 * Shows a Blazor dialog that lists the deduction coupons valid right now and trial-applies each
 * one to a copy of the order to show whether it can be used and how many times. It then returns
 * the result the operator gets after confirming one coupon. On initialization LoadData clones the
 * order, filters and sorts the cached coupons, and splits them into dish and voucher groups.
 * CheckCouponUseInfo then fills couponTryUseResultMap, and BuildRenderTree draws only coupons that
 * have an entry in that map. Clicking a usable coupon opens UseDeductionCouponDialog with the
 * cloned order, and a non-null result closes this dialog carrying that result's PayCouponResult.
 * Tab clicks change selectedTabIndex, which decides which groups are drawn.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.DeductionCoupon;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using SqlSugar;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays
{
    /// <summary>
    /// Dialog whose result type is DeductionCouponPayDialogResult, returned through Close when a
    /// coupon has been applied.
    /// </summary>
    public class DeductionCouponPayDialog : BaseDialog<DeductionCouponPayDialogResult>
    {

        /// <summary>
        /// 订单
        /// </summary>
        [Parameter]
        public ConsumptionLogic Settle { get; set; }


        /// <summary>
        /// 当前支付方式
        /// </summary>
        [Parameter]
        public BiPaymentPatternInfo CurrentPay { get; set; }

        /// <summary>
        /// Set in LoadData from Settle.DeepClone(). Every trial in CheckCouponUseInfo clones it
        /// again, and it is this object, not Settle, that is handed to UseDeductionCouponDialog.
        /// </summary>
        private ConsumptionLogic copyOrderLogic;

        /// <summary>
        /// Starts as an empty list, which BuildRenderTree treats as the no-coupon case until
        /// LoadData replaces it.
        /// </summary>
        List<DeductionCouponVModel> allDeductionCoupons = new List<DeductionCouponVModel>();
        /// <summary>
        /// Coupons with CouponType 10. Coupons of any type other than 10 or 1 stay in
        /// allDeductionCoupons and are still trialed, but no tab ever draws them.
        /// </summary>
        List<DeductionCouponVModel> dishDeductionCoupons = new List<DeductionCouponVModel>();
        /// <summary>
        /// Coupons with CouponType 1, drawn under the 全部 and 代金券 tabs.
        /// </summary>
        List<DeductionCouponVModel> voucherDeductionCoupons = new List<DeductionCouponVModel>();


        protected override async Task OnInitializedAsync()
        {
            // The base initialization runs first, so LoadData starts only after it has finished.
            await base.OnInitializedAsync();
            await LoadData();
        }

        private async Task LoadData()
        {
            await this.Invoke(() =>
            {
                // The clone must exist before CheckCouponUseInfo runs, because every trial clones
                // this object.
                this.copyOrderLogic = this.Settle.DeepClone();

                // Keeps coupons with CouponStatus 1 whose BeginDate to EndDate window includes the
                // current RMSDateTime.Now; both ends are inclusive, so a coupon whose EndDate
                // equals now is still listed. The result is sorted by SortIndex ascending and
                // capped at the first 100.
                this.allDeductionCoupons = ObjectCopyUtil.DeepCloneByEmit(DataCache.Instance.GetDeductionCoupons())
                .Where(t => t.CouponStatus == 1 && t.BeginDate <= RMSDateTime.Now && t.EndDate >= RMSDateTime.Now)
                .OrderBy(t => t.SortIndex).Take(100).ToList();

                // 菜品券
                this.dishDeductionCoupons = allDeductionCoupons.Where(t => t.CouponType == 10).ToList();
                // 代金券
                this.voucherDeductionCoupons = allDeductionCoupons.Where(t => t.CouponType == 1).ToList();

                // 检查各优惠券适用性
                CheckCouponUseInfo();

                // The delegate must return a Task, and all of its work is synchronous, so it
                // returns an already completed one.
                return Task.CompletedTask;
            });
        }

        //券ID，适用性
        Dictionary<long, ConsumptionPayData> couponTryUseResultMap = new Dictionary<long, ConsumptionPayData>();

        /// <summary>
        /// Rebuilds couponTryUseResultMap from scratch, giving one trial result per coupon in
        /// allDeductionCoupons. BuildRenderTree reads the map to decide availability.
        /// </summary>
        private void CheckCouponUseInfo()
        {
            couponTryUseResultMap?.Clear();

            foreach (var coupon in this.allDeductionCoupons)
            {
                // A new clone is taken for each coupon rather than one shared object, so no trial
                // runs on an object that an earlier trial already used.
                ConsumptionLogic logic = this.copyOrderLogic.DeepClone();

                var result = logic.TryUseDeductionCoupon(coupon, 1000000);// 尝试使用券
                // Dictionary.Add throws if two coupons share a DeductionCouponId, so IDs in the
                // filtered list are expected to be unique.
                couponTryUseResultMap.Add(coupon.DeductionCouponId, result);
            }

        }

        /// <summary>
        /// 标签下标
        /// </summary>
        private int selectedTabIndex = 0;


        /// <summary>
        /// Opens UseDeductionCouponDialog for the clicked coupon, passing copyOrderLogic as its
        /// Settle. Only reached from RenderCouponItem when the coupon is usable.
        /// </summary>
        private async Task UseDeductionCoupon(DeductionCouponVModel coupon)
        {
            var option = new DialogCompOption()
            {
                Title = "使用抵用扣",
                Size = Size.Large,
                ComponentParamters = new Dictionary<String, Object>
                                            {
                                                {nameof(UseDeductionCouponDialog.Settle),copyOrderLogic },
                                                {nameof(UseDeductionCouponDialog.Coupon),coupon },
                                            }
            };

            var ret = await AlertDialog.ShowDialog<UseDeductionCouponDialog, UseDeductionCouponDialogResult>(option);

            // A null result leaves this dialog open, so the operator can pick another coupon or
            // close.
            if (ret != null)
            {
                // Passes on only PayCouponResult from the inner dialog's result as this dialog's
                // result.
                await this.Close(new DeductionCouponPayDialogResult()
                {
                    PayCouponResult = ret.PayCouponResult
                });
            }
        }

        /// <summary>
        /// 样式隔离标识
        /// </summary>
        private const string CssScope = "b-603r294l8c";

        /// <summary>
        /// Builds the markup by hand with fixed sequence numbers. Each helper call is wrapped in
        /// OpenRegion/CloseRegion because a region starts its own sequence numbering, which lets
        /// the helpers reuse numbers from 0 without clashing with this method's numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal dcp-modal");
            builder.AddAttribute(2, "data-flag", "DeductionCouponPayDialog");
            // AddAttribute with a name only renders a bare attribute. The CssScope attribute is
            // repeated on every element so the scoped styles match them.
            builder.AddAttribute(3, CssScope);

            // 标题
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" " + CssScope + ">抵用券支付</div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // Close is called with no result, which is how this dialog is dismissed without using
            // a coupon.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create(this, () => Close()));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" " + CssScope + "></i>");
            builder.CloseElement();
            builder.CloseElement();

            // 内容
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-modal__body dcp-modal__body");
            builder.AddAttribute(15, CssScope);
            // An empty coupon list replaces the whole tab and list area with the 没有抵用券 message.
            if (IEnumerableExtend.IsNullOrEmpty(allDeductionCoupons))
            {
                builder.AddMarkupContent(16, "<div class=\"m-modal__empty\" " + CssScope + "><div class=\"m-modal__empty-text\" " + CssScope + ">没有抵用券</div></div>");
            }
            else
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "modal-content");
                builder.AddAttribute(19, CssScope);

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "modal-content__header");
                builder.AddAttribute(22, CssScope);
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "coupon-type");
                builder.AddAttribute(25, CssScope);
                builder.OpenRegion(26);
                RenderTab(builder, 0, "全部");
                builder.CloseRegion();
                builder.OpenRegion(27);
                RenderTab(builder, 1, "菜品券");
                builder.CloseRegion();
                builder.OpenRegion(28);
                RenderTab(builder, 2, "代金券");
                builder.CloseRegion();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "modal-content__body");
                builder.AddAttribute(31, CssScope);
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "coupon-info");
                builder.AddAttribute(34, CssScope);

                if (!IEnumerableExtend.IsNullOrEmpty(dishDeductionCoupons))
                {
                    // Tab 0 shows both groups and tab 1 shows only dish coupons. For example, with
                    // selectedTabIndex 2 this block is skipped and only vouchers are drawn.
                    if (selectedTabIndex == 0 || selectedTabIndex == 1)
                    {
                        foreach (var coupon in dishDeductionCoupons)
                        {
                            // Coupons with no trial result in the map are skipped rather than
                            // drawn without availability data.
                            if (couponTryUseResultMap.TryGetValue(coupon.DeductionCouponId, out var payData))
                            {
                                // The same region sequence number is used for every loop item; the
                                // region keeps each item's inner numbering separate.
                                builder.OpenRegion(35);
                                RenderCouponItem(builder, coupon, payData, true);
                                builder.CloseRegion();
                            }
                        }
                    }
                }

                if (!IEnumerableExtend.IsNullOrEmpty(voucherDeductionCoupons))
                {
                    // Vouchers are drawn after dish coupons, so under tab 0 the dish group always
                    // comes first.
                    if (selectedTabIndex == 0 || selectedTabIndex == 2)
                    {
                        foreach (var coupon in voucherDeductionCoupons)
                        {
                            if (couponTryUseResultMap.TryGetValue(coupon.DeductionCouponId, out var payData))
                            {
                                builder.OpenRegion(36);
                                RenderCouponItem(builder, coupon, payData, false);
                                builder.CloseRegion();
                            }
                        }
                    }
                }

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // 底部按钮
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "m-modal__footer");
            builder.AddAttribute(39, CssScope);
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "m-modal__btns m-modal__btns--end");
            builder.AddAttribute(42, CssScope);
            builder.OpenElement(43, "button");
            builder.AddAttribute(44, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(45, "onclick", EventCallback.Factory.Create(this, () => Close()));
            builder.AddAttribute(46, CssScope);
            builder.AddMarkupContent(47, "关闭");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// 券类型标签
        /// </summary>
        private void RenderTab(RenderTreeBuilder builder, int tabIndex, string text)
        {
            builder.OpenElement(0, "div");
            // Exactly one tab carries the selected class, the one whose index equals
            // selectedTabIndex.
            builder.AddAttribute(1, "class", "coupon-type__item " + (selectedTabIndex == tabIndex ? "selected" : ""));
            // The callback's receiver is this component, so after the handler sets the index the
            // component re-renders and the coupon list is redrawn for the new tab.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create(this, () => { selectedTabIndex = tabIndex; }));
            builder.AddAttribute(3, CssScope);
            builder.AddContent(4, text);
            builder.CloseElement();
        }

        /// <summary>
        /// 单张券
        /// </summary>
        private void RenderCouponItem(RenderTreeBuilder builder, DeductionCouponVModel coupon, ConsumptionPayData payData, bool isDishCoupon)
        {
            var extra = payData.CouponExtraVm;
            // A coupon counts as usable only when its trial produced no NoDeductionMsg and a
            // positive UsedCouponNum. For example, an empty message with UsedCouponNum 0 gives
            // false, so the item is disabled.
            bool canUsed = StringExtend.IsNullOrWhiteSpace(extra.NoDeductionMsg) && extra.UsedCouponNum > 0;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "coupon-info__item " + (canUsed ? "" : "disabled"));
            // Disabled items still get a click handler, but it returns a completed task and does
            // nothing.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create(this, () => canUsed ? UseDeductionCoupon(coupon) : Task.CompletedTask));
            builder.AddAttribute(3, CssScope);

            // Dish coupons show the use tag before the name, while vouchers show the name first
            // and the use tag after it.
            if (isDishCoupon)
            {
                builder.AddMarkupContent(4, "<div class=\"coupon-info__type-tag coupon-info__type-tag--bg-color-blue\" " + CssScope + ">菜品券</div>");
                builder.OpenRegion(5);
                RenderUseTag(builder, extra, canUsed);
                builder.CloseRegion();
                builder.OpenRegion(6);
                RenderCouponName(builder, coupon);
                builder.CloseRegion();
            }
            else
            {
                builder.AddMarkupContent(7, "<div class=\"coupon-info__type-tag coupon-info__type-tag--bg-color-orange\" " + CssScope + ">代金券</div>");
                builder.OpenRegion(8);
                RenderCouponName(builder, coupon);
                builder.CloseRegion();
                builder.OpenRegion(9);
                RenderUseTag(builder, extra, canUsed);
                builder.CloseRegion();
            }

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "coupon-info__row");
            builder.AddAttribute(12, CssScope);
            builder.OpenRegion(13);
            // FaceValue and CouponCost are rendered inside the money span; the use-rule text is
            // rendered as plain content.
            RenderInfoText(builder, "抵扣面额：", coupon.BasicConfig.FaceValue, true);
            builder.CloseRegion();
            builder.OpenRegion(14);
            RenderInfoText(builder, "实收金额：", coupon.BasicConfig.CouponCost, true);
            builder.CloseRegion();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "coupon-info__row");
            builder.AddAttribute(17, CssScope);
            builder.OpenRegion(18);
            RenderInfoText(builder, "使用规则：", coupon.UseRuleDescription, false);
            builder.CloseRegion();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// 券名称
        /// </summary>
        private void RenderCouponName(RenderTreeBuilder builder, DeductionCouponVModel coupon)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "coupon-info__name");
            builder.AddAttribute(2, CssScope);
            builder.AddContent(3, coupon.CouponName);
            builder.CloseElement();
        }

        /// <summary>
        /// 可用状态
        /// </summary>
        private void RenderUseTag(RenderTreeBuilder builder, CouponPayExtraVModel extra, bool canUsed)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "coupon-info__use-tag " + (canUsed ? "coupon-info__use-tag--can-use" : "coupon-info__use-tag--can-not-use"));
            builder.AddAttribute(2, CssScope);
            // Checks run in order of priority: a trial message wins and is shown with 不可用. Next, a
            // positive count shows 预计可使用 N 张. Otherwise a generic 没有满足使用条件 reason is shown.
            if (!StringExtend.IsNullOrWhiteSpace(extra.NoDeductionMsg))
            {
                builder.OpenElement(3, "span");
                builder.AddAttribute(4, "class", "coupon-info__reason");
                builder.AddAttribute(5, CssScope);
                builder.AddContent(6, extra.NoDeductionMsg);
                builder.CloseElement();
                builder.AddMarkupContent(7, "<span class=\"coupon-info__can-no-use\" " + CssScope + ">不可用</span>");
            }
            else if (extra.UsedCouponNum > 0)
            {
                builder.OpenElement(8, "span");
                builder.AddAttribute(9, CssScope);
                builder.AddContent(10, "预计可使用");
                builder.AddContent(11, extra.UsedCouponNum);
                builder.AddContent(12, "张");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(13, "<span class=\"coupon-info__reason\" " + CssScope + ">没有满足使用条件</span>");
                builder.AddMarkupContent(14, "<span class=\"coupon-info__can-no-use\" " + CssScope + ">不可用</span>");
            }
            builder.CloseElement();
        }

        /// <summary>
        /// 信息项
        /// </summary>
        private void RenderInfoText(RenderTreeBuilder builder, string label, object value, bool isMoney)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "coupon-info__info-text");
            builder.AddAttribute(2, CssScope);
            // The label is put into raw markup, while the value below goes through AddContent,
            // which renders the object as text.
            builder.AddMarkupContent(3, "<div class=\"coupon-info__info-text-label\" " + CssScope + ">" + label + "</div>");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "coupon-info__info-text-value");
            builder.AddAttribute(6, CssScope);
            // Money values get the b-cn-money span for styling; other values are written directly
            // into the value div.
            if (isMoney)
            {
                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class", "b-cn-money");
                builder.AddAttribute(9, CssScope);
                builder.AddContent(10, value);
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(11, value);
            }
            builder.CloseElement();
            builder.CloseElement();
        }

    }

    /// <summary>
    /// Result handed back by DeductionCouponPayDialog when a coupon has been applied. Dismissing
    /// the dialog closes it without creating one.
    /// </summary>
    public class DeductionCouponPayDialogResult
    {
        /// <summary>
        /// Taken directly from UseDeductionCouponDialogResult.PayCouponResult.
        /// </summary>
        public CouponPayExtraVModel PayCouponResult { get; set; }

    }
}
