/*
 * A Blazor dialog that lets the user try out one member coupon on a deep copy of the order's
 * consumption logic, then hands the chosen coupon and its count back through the UseCoupon
 * callback. On init it clones the order logic and checks the coupon. Goods coupons with more than
 * one unit take the times-coupon path, and all others take the single-coupon path. If the check
 * gives no reason against it, one unit is applied at once. Each apply or remove works on the copy,
 * may ask the user about conflicting promotions, and rebuilds usedCouponIds. Submit reads the
 * result from the copy and forwards it.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;

using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Member;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    /// <summary>
    /// 会员优惠券使用显示弹窗
    /// </summary>
    public partial class UseSingleCouponDialog : BaseDialog<int>
    {
        private const int HidePreferentialCouponType = 3001002;

        /// <summary>
        /// Keyed by CouponId and filled only during init. An empty or whitespace reason means the
        /// coupon may be used, and SetCouponUsedNum indexes this map directly, so it relies on init
        /// having written the entry.
        /// </summary>
        private Dictionary<long, string> couponNotUseReasonMap = [];

        /// <summary>
        /// Maximum units per times coupon, keyed by CouponId. Only the goods-coupon branch of init
        /// fills it, and UseTimesCouponPromo reads it without a fallback.
        /// </summary>
        private Dictionary<long, int> timesCouponMaxUseNumMap = [];

        /// <summary>
        /// CouponIds of member-coupon promos on the copy whose TotalPromoAmount is above zero. It
        /// is rebuilt after each successful change.
        /// </summary>
        private HashSet<long> usedCouponIds = [];

        /// <summary>
        /// Trial changes made in this dialog go to this copy rather than Service.OrderLogic.
        /// </summary>
        private ConsumptionLogic copyOrdrLogic;

        [Parameter]
        public BaseCouponVModel Coupon { get; set; }

        [Parameter]
        public Func<UseSingleCouponDialog, UseCouponParamVModel, Task> UseCoupon { get; set; }

        [Parameter]
        public ConsumptionService Service { get; set; }

        private ConsumptionLogic OrderLogic => Service.OrderLogic;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // The clone must exist before the checks below, because both the checks and the
            // automatic first use run against it.
            copyOrdrLogic = OrderLogic.DeepClone();
            await Invoke(async () =>
            {
                var notUseReason = string.Empty;
                if (Coupon is GoodsCouponVModel goodsCoupon && goodsCoupon.TotalNum > 1)
                {
                    // The check fills both the reason and the maximum usable count. The check is
                    // given Id, but the maps are keyed by CouponId.
                    copyOrdrLogic.CheckCanUseTimesCouponPromo(goodsCoupon.Id, out notUseReason, out var maxUseNum);
                    timesCouponMaxUseNumMap[goodsCoupon.CouponId] = maxUseNum;
                    couponNotUseReasonMap[goodsCoupon.CouponId] = notUseReason;
                    if (notUseReason.IsNullOrWhiteSpace())
                    {
                        // Auto-applies one unit with usedType 1 when the check gives no reason.
                        await UseTimesCouponPromo(1, 1);
                    }
                }
                else
                {
                    copyOrdrLogic.CheckCanUseCouponPromo(Coupon.Id, false, out notUseReason);
                    couponNotUseReasonMap[Coupon.CouponId] = notUseReason;
                    if (notUseReason.IsNullOrWhiteSpace())
                    {
                        await SetCouponUsedNum(1, 1);
                    }
                }
            });

        }

        /// <summary>
        /// 设置优惠券使用数量
        /// </summary>
        private async Task SetCouponUsedNum(int num, int usedType)
        {
            await Invoke(async () =>
            {
                // With usedType 1, a coupon already counted as used is left as it is.
                if (usedType == 1 && usedCouponIds.Contains(Coupon.CouponId))
                {
                    return;
                }
                if (num > 0)
                {
                    // If a reason was recorded, nothing is applied, and the code goes on to
                    // rebuild usedCouponIds from the copy unchanged.
                    if (couponNotUseReasonMap[Coupon.CouponId].IsNullOrWhiteSpace())
                    {
                        //普通优惠券最大只能使用1张
                        int canUseNum = 1;
                        // canUseNum is fixed at 1. For num 2 the message is shown and the code
                        // still goes on to apply the single coupon below.
                        if (canUseNum < num)
                        {
                            AlertDialog.ShowErrorMessage($"最多只能使用{canUseNum}张");
                        }

                        // Takes this coupon off the copy first, so the conflict check and the use
                        // below start from a state without it.
                        copyOrdrLogic.TryRemoveUsedCoupons([Coupon]);
                        var useCoupon = (BaseCouponVModel)Coupon;
                        var conflictPromoName = copyOrdrLogic.CheckConflictTryUseCoupon([useCoupon]);
                        if (!conflictPromoName.IsNullOrEmpty())
                        {
                            var confirmResult = await AlertDialog.ShowDialog<OrderPromoConflictMsgDialog, DialogResult>(new DialogCompOption()
                            {
                                Title = "提醒",
                                Size = Size.Large,
                                ComponentParamters = new Dictionary<string, object>
                                {
                                    ["CurrentPromoCode"] = PromotionCode.MemberCoupon,
                                    ["ConflictPromos"] = conflictPromoName
                                }
                            });
                            // Any answer other than Yes returns here. The coupon stays removed
                            // from the copy, and usedCouponIds is not rebuilt.
                            if (confirmResult != DialogResult.Yes)
                            {
                                return;
                            }
                        }
                        copyOrdrLogic.TryUseCoupon([useCoupon]);
                    }
                }
                else
                {
                    copyOrdrLogic.TryRemoveUsedCoupons([Coupon]);
                }
                // Only member-coupon promos that actually discount something count as used. An
                // applied coupon with zero discount is left out.
                usedCouponIds = copyOrdrLogic.ConsumptionPromos.Where(t => t.PromoType == OrderPromoType.MemberCoupon && t.TotalPromoAmount > 0).Select(t => t.CouponId).ToHashSet();
                StateHasChanged();
                await Task.CompletedTask;
            });
        }

        private async Task UseTimesCouponPromo(int num, int usedType)
        {
            await Invoke(async () =>
            {
                var coupon = (BaseCouponVModel)Coupon;
                // Guards against a coupon that is not a multi-unit goods coupon, in which case the
                // timesCouponMaxUseNumMap lookup below would have no entry.
                if (coupon is not GoodsCouponVModel timesCoupon || coupon.TotalNum <= 1)
                {
                    await AlertDialog.ShowErrorMessage("非次卡券");
                    return;
                }
                if (num > 0)
                {
                    int canUseNum = timesCouponMaxUseNumMap[coupon.CouponId];
                    // A maximum of 0 removes the coupon from the copy and returns before
                    // usedCouponIds is rebuilt.
                    if (canUseNum <= 0)
                    {
                        copyOrdrLogic.TryRemoveUsedCoupons([coupon]);
                        await AlertDialog.ShowErrorMessage("没有满足使用条件");
                        return;
                    }
                    // Example: with canUseNum 2 and num 3, maxUseNum is 2, which is less than 3,
                    // so the message shows and nothing is applied.
                    int maxUseNum = Math.Min(canUseNum, num);
                    if (maxUseNum < num)
                    {
                        AlertDialog.ShowErrorMessage($"本单最多只能使用{maxUseNum}份");
                        StateHasChanged();
                        return;
                    }
                    // The conflict check uses the requested num, so conflicts are judged for the
                    // full count about to be applied.
                    var conflictPromoName = copyOrdrLogic.CheckConflictTryUseTimesCoupon(timesCoupon, num);
                    if (!conflictPromoName.IsNullOrEmpty())
                    {
                        var confirmResult = await AlertDialog.ShowDialog<OrderPromoConflictMsgDialog, DialogResult>(new DialogCompOption()
                        {
                            Title = "提醒",
                            Size = Size.Large,
                            ComponentParamters = new Dictionary<string, object>
                            {
                                ["CurrentPromoCode"] = PromotionCode.MemberCoupon,
                                ["ConflictPromos"] = conflictPromoName
                            }
                        });
                        if (confirmResult != DialogResult.Yes)
                        {
                            return;
                        }
                    }
                    copyOrdrLogic.TryUseTimesCoupon(coupon, num);
                    usedCouponIds.Add(coupon.CouponId);
                }
                else
                {
                    copyOrdrLogic.TryRemoveUsedCoupons([coupon]);
                }
                // Replaces the set from the copy's promos, so it reflects what the copy really
                // discounts, including the Add just above.
                usedCouponIds = copyOrdrLogic.ConsumptionPromos.Where(t => t.PromoType == OrderPromoType.MemberCoupon && t.TotalPromoAmount > 0).Select(t => t.CouponId).ToHashSet();
                StateHasChanged();
            });
        }

        public override async Task Submit()
        {
            await Invoke(async () =>
            {
                // Looks up the coupon in the copy by CouponId. If it is not applied there, Submit
                // does nothing and the dialog stays open.
                var useCoupon = copyOrdrLogic.ConsumptionPromos.FirstOrDefault(t => t.PromoType == OrderPromoType.MemberCoupon && t.CouponId == Coupon.CouponId);
                if (useCoupon != null)
                {
                    // Whether a password is needed is decided from the live OrderLogic. A failed
                    // verification returns without calling UseCoupon.
                    if (ConsumptionService.MemberCouponNeedCheckPassword(OrderLogic))
                    {
                        if (!await UIHelper.VerifyMemberAsset(AlertDialog, OrderLogic.CardInfo, false))
                        {
                            return;
                        }

                        await InvokeInLoadingWithLoadingTimer(async () =>
                        {
                            await Service.SetHasMemberChecked();
                        }, showLoadingTimer: 200);
                    }

                    // UsedNum comes from the copy's promo, so it is the count the user settled on
                    // in this dialog.
                    await UseCoupon(this, new UseCouponParamVModel
                    {
                        CouponId = useCoupon.CouponId,
                        UsedNum = useCoupon.CurrentUseNum
                    });
                }
            });
        }

        private async Task TicketDetail()
        {
            // Opens the coupon template's details by TemplateRecordId. The dialog's result is not
            // used.
            var option = new DialogCompOption
            {
                Title = "优惠券详情",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    ["CouponTemplateRecordId"] = Coupon.TemplateRecordId
                }
            };
            await AlertDialog.ShowDialog<CouponTemplateDetailDialog, bool>(option);
        }

        private Task ShowAllCoupons()
        {
            // Closes with result value 1 without calling UseCoupon.
            return Close(1);
        }
    }
}
