/*
 * Lets the order-amount logic try coupons and coupon-like payments on itself, and handles
 * order-screen edits: cart weights, price changes, remarks, package swaps, item returns and fee
 * refreshes. Member coupon trials first decide eligibility from item amounts left after existing
 * promos, then record coupon promos per item in ConsumptionPromos. Deduction and group-buy coupons
 * are instead added to Pays as successful in-memory payments. Nearly every change ends by calling
 * CalcConsumptionAmount, so that totals such as TotalObligationAmount, which later steps read, are
 * current.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.DeductionCoupon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Common.Exceptions;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单金额逻辑：选券界面的试用优惠券（在金额逻辑的副本上试算）、抵扣券与团购券的试用
/// </summary>
public partial class ConsumptionLogic
{
    #region 会员券试用

    /// <summary>
    /// 按券Id（或券记录Id）在会员可用券中找券
    /// </summary>
    private BaseCouponVModel FindMemberCoupon(long couponId)
    {
        // Looks up by the coupon record Id first and only then by CouponId, so a record Id wins if
        // both could match.
        var coupons = MemberCoupons ?? new List<BaseCouponVModel>();
        return coupons.FirstOrDefault(t => t.Id == couponId) ?? coupons.FirstOrDefault(t => t.CouponId == couponId);
    }

    private static bool IsCouponPromo(ConsumptionPromoData promo)
    {
        return promo.PromoType == OrderPromoType.Coupon || promo.PromoType == OrderPromoType.MemberCoupon;
    }

    private static bool IsSameCoupon(ConsumptionPromoData promo, BaseCouponVModel coupon)
    {
        // A zero coupon Id never matches by PromoId, so only CouponId can link such a coupon to a
        // promo.
        return IsCouponPromo(promo) && (promo.CouponId == coupon.CouponId || (coupon.Id != 0 && promo.PromoId == coupon.Id));
    }

    /// <summary>
    /// 可用券的菜品（已下单、未退、未赠送）及其扣除已有优惠后的应收
    /// </summary>
    private List<(OrderItemData item, decimal remain)> GetCouponItems()
    {
        var promos = ConsumptionPromos ?? new List<ConsumptionPromoData>();
        return OrderItems
            .Where(t => t.IsReturn == 0 && t.FreeType == 0 && !t.IsShopCart)
            .Select(t =>
            {
                // Group flag, falling back to Guid, is the item key; AddCouponPromo writes this
                // same key into ItemGroupUniFlag, so coupon promos are found here again.
                string flag = string.IsNullOrEmpty(t.GroupUniFlag) ? t.Guid : t.GroupUniFlag;
                // Sums every promo already on this item, coupon promos included, so a second
                // coupon only sees what earlier ones left.
                decimal promo = promos.Where(p => p.ItemGroupUniFlag == flag).Sum(p => p.TotalPromoAmount);
                // Example: actual 80, ItemPromoAmount 20, existing promos 30 gives 70 left; a
                // negative result is clamped to 0 and the item is then dropped.
                return (item: t, remain: Math.Max(0, t.TotalActualAmount + t.ItemPromoAmount - promo));
            })
            .Where(t => t.remain > 0)
            .ToList();
    }

    /// <summary>
    /// 券在本单的不可用原因（不检查冲突），可用时为空；次卡券另给出本单最多可用份数
    /// </summary>
    private string GetCouponNotUseReason(BaseCouponVModel coupon, out int maxUseNum)
    {
        // Stays 0 on every failure path; only a usable coupon sets it.
        maxUseNum = 0;
        if (coupon == null)
        {
            return "优惠券不存在";
        }
        // A default EndTime is treated as having no expiry.
        if (coupon.EndTime != default && coupon.EndTime < DateTime.Now)
        {
            return "优惠券已过期";
        }
        // TotalNum 0 means no use limit, so UnusedNum is only checked when a total is set.
        if (coupon.TotalNum > 0 && coupon.UnusedNum <= 0)
        {
            return "优惠券已用完";
        }
        // Eligible items exclude returned, gifted and cart lines, so the total is what is still
        // payable on placed items.
        var items = GetCouponItems();
        decimal total = items.Sum(t => t.remain);
        if (total <= 0)
        {
            return "没有可以使用优惠券的菜品";
        }
        // The threshold check compares against the total left after existing promos, not the
        // original item amounts.
        switch (coupon)
        {
            case VoucherCouponVModel voucher:
                if (voucher.PromoRuleVm == null) return "代金券规则错误";
                if (voucher.PromoRuleVm.SatisfyAmount > 0 && total < voucher.PromoRuleVm.SatisfyAmount) return $"消费满{voucher.PromoRuleVm.SatisfyAmount:0.##}元可用";
                maxUseNum = 1;
                return string.Empty;
            case DiscountCouponVModel discount:
                // The discount must lie strictly between 0 and 10; for example 8 means the guest
                // pays 8/10 of the amount.
                if (discount.PromoRuleVm == null || discount.PromoRuleVm.PreferentialDiscount <= 0 || discount.PromoRuleVm.PreferentialDiscount >= 10) return "折扣券规则错误";
                if (discount.PromoRuleVm.SatisfyAmount > 0 && total < discount.PromoRuleVm.SatisfyAmount) return $"消费满{discount.PromoRuleVm.SatisfyAmount:0.##}元可用";
                maxUseNum = 1;
                return string.Empty;
            case GoodsCouponVModel goods:
                {
                    var rule = goods.PromoRuleVm;
                    if (rule != null && rule.SatisfyAmount > 0 && total < rule.SatisfyAmount) return $"消费满{rule.SatisfyAmount:0.##}元可用";
                    // 每份菜品券抵一份菜品：可用份数不超过菜品份数、券剩余次数与可核销次数
                    int units = (int)Math.Floor(items.Sum(t => t.item.ItemNum));
                    int max = units;
                    // Limited coupons are also capped by their remaining uses.
                    if (coupon.TotalNum > 0) max = Math.Min(max, coupon.UnusedNum);
                    if (rule != null && rule.IsVerifyNum) max = Math.Min(max, rule.VerifyNum);
                    if (rule != null && rule.SatisfyAmount > 0 && rule.PreferentialType == CouponPreferentialType.EverySatisfyAmount)
                    {
                        // One use per full threshold: a total of 250 with threshold 100 allows at
                        // most 2.
                        max = Math.Min(max, (int)Math.Floor(total / rule.SatisfyAmount));
                    }
                    // Any cap reaching 0, such as a zero VerifyNum, makes the coupon unusable
                    // here.
                    if (max <= 0) return "没有满足使用条件";
                    maxUseNum = max;
                    return string.Empty;
                }
            // Coupon kinds other than voucher, discount and goods are always rejected by this
            // path.
            default:
                return "该券种须按适用菜品使用，本单不能直接使用";
        }
    }

    /// <summary>
    /// 使用券会与哪些已用优惠冲突：已参与的、设置为不与优惠券同享的营销活动，返回其名称；没有冲突时为空列表
    /// </summary>
    private List<string> GetCouponConflictPromos()
    {
        var promos = ConsumptionPromos ?? new List<ConsumptionPromoData>();
        // Only activity promos whose activity shares nothing with coupons count; names fall back
        // to the promo code name and are de-duplicated.
        return promos.Where(t => t.PromoType == OrderPromoType.PromoActivity && IsCouponNotSharedActivity(t.ActivityId))
            .Select(t => string.IsNullOrWhiteSpace(t.ActivityName) ? GetPromoName(t.PromoCode) : t.ActivityName)
            .Distinct()
            .ToList();
    }

    private bool IsCouponNotSharedActivity(long activityId)
    {
        // Activities not found or not of this model type never count as a conflict.
        return GetActivityById(activityId) is PromoBaseActivityDataVModel activity
            && activity.RewardConfig?.CouponShareType == ShareExcludeType.NotShare;
    }

    /// <summary>
    /// 优惠券（按券Id）在本单是否可用；不可用时 reason 为原因。checkConflict 为 true 时与已用优惠冲突也算不可用
    /// </summary>
    public bool CheckCanUseCouponPromo(long couponId, bool checkConflict, out string reason)
    {
        // An unknown Id gives a null coupon, which the next call turns into the "does not exist"
        // reason.
        var coupon = FindMemberCoupon(couponId);
        reason = GetCouponNotUseReason(coupon, out _);
        // Conflicts are only looked at when the coupon is otherwise usable, so the first failing
        // reason wins.
        if (string.IsNullOrEmpty(reason) && checkConflict)
        {
            var conflicts = GetCouponConflictPromos();
            if (conflicts.Count > 0)
            {
                reason = $"不可与{string.Join("、", conflicts)}同享";
            }
        }
        return string.IsNullOrEmpty(reason);
    }

    /// <summary>
    /// 次卡券（按券Id）在本单是否可用；maxUseNum 为本单最多可用份数，不可用时 reason 为原因
    /// </summary>
    public bool CheckCanUseTimesCouponPromo(long couponId, out string reason, out int maxUseNum)
    {
        var coupon = FindMemberCoupon(couponId);
        reason = GetCouponNotUseReason(coupon, out maxUseNum);
        if (!string.IsNullOrEmpty(reason))
        {
            // Guarantees the caller sees 0 uses whenever a reason is returned.
            maxUseNum = 0;
        }
        return string.IsNullOrEmpty(reason);
    }

    /// <summary>
    /// 会员可用券中是否有本单可用（且未使用）的券
    /// </summary>
    public bool HasCanUseCouponPromo()
    {
        var promos = ConsumptionPromos ?? new List<ConsumptionPromoData>();
        // Coupons already applied as promos are skipped; the remaining ones are tested without the
        // conflict check.
        return (MemberCoupons ?? new List<BaseCouponVModel>())
            .Where(t => !promos.Any(p => IsSameCoupon(p, t)))
            .Any(t => string.IsNullOrEmpty(GetCouponNotUseReason(t, out _)));
    }

    /// <summary>
    /// 使用这些券会冲突的已用优惠名称（见 TryUseCoupon：使用时这些优惠会被取消）
    /// </summary>
    public List<string> CheckConflictTryUseCoupon(List<BaseCouponVModel> coupons)
    {
        // With no coupons there is nothing to conflict; otherwise the list is the same whichever
        // coupons are passed.
        if (coupons == null || coupons.Count == 0)
        {
            return new List<string>();
        }
        return GetCouponConflictPromos();
    }

    /// <summary>
    /// 使用次卡券 num 份会冲突的已用优惠名称
    /// </summary>
    public List<string> CheckConflictTryUseTimesCoupon(GoodsCouponVModel coupon, int num)
    {
        // A null coupon or non-positive count reports no conflicts; otherwise the same order-wide
        // list is returned.
        if (coupon == null || num <= 0)
        {
            return new List<string>();
        }
        return GetCouponConflictPromos();
    }

    /// <summary>
    /// 试用优惠券（每张用 1 次）：先取消这些券原有的券优惠与不与券同享的营销活动，再按券种计算优惠分摊到菜品。
    /// 不可用的券：throwIfCannotUse 为 true 时抛出原因，否则记一条金额为 0、带不可用原因的券优惠
    /// </summary>
    public void TryUseCoupon(List<BaseCouponVModel> coupons, bool throwIfCannotUse = true)
    {
        // Coupons are applied in list order, each for one use, and each sees item amounts already
        // reduced by earlier ones.
        foreach (var coupon in coupons ?? new List<BaseCouponVModel>())
        {
            TryUseCouponCore(coupon, 1, throwIfCannotUse);
        }
        // One final recalculation after all coupons, on top of the ones done inside each step.
        CalcConsumptionAmount();
    }

    /// <summary>
    /// 试用次卡券 num 份（替换该券原有的使用份数），规则同 TryUseCoupon
    /// </summary>
    public void TryUseTimesCoupon(BaseCouponVModel coupon, int num, bool throwIfCannotUse = true)
    {
        // Passing num 0 only clears this coupon's existing promos and the conflicting activities.
        TryUseCouponCore(coupon, num, throwIfCannotUse);
        CalcConsumptionAmount();
    }

    /// <summary>
    /// 取消这些券的券优惠，重算金额
    /// </summary>
    public void TryRemoveUsedCoupons(List<BaseCouponVModel> coupons)
    {
        foreach (var coupon in coupons ?? new List<BaseCouponVModel>())
        {
            // Matches by IsSameCoupon, so every per-item line of the coupon goes, including
            // zero-amount failure records.
            ConsumptionPromos.RemoveAll(t => IsSameCoupon(t, coupon));
        }
        CalcConsumptionAmount();
    }

    private void TryUseCouponCore(BaseCouponVModel coupon, int num, bool throwIfCannotUse)
    {
        if (coupon == null)
        {
            return;
        }
        // Created here so the removals and adds below always have a list to work on.
        ConsumptionPromos ??= new List<ConsumptionPromoData>();
        // Removing the coupon's earlier lines first makes a repeat trial replace, not add to, the
        // old use count.
        ConsumptionPromos.RemoveAll(t => IsSameCoupon(t, coupon));
        // Activities that do not share with coupons are cancelled before checking; this happens
        // even if the coupon then turns out unusable.
        ConsumptionPromos.RemoveAll(t => t.PromoType == OrderPromoType.PromoActivity && IsCouponNotSharedActivity(t.ActivityId));
        // Recalculates after the removals and before the checks below read item amounts.
        CalcConsumptionAmount();
        if (num <= 0)
        {
            return;
        }
        // Eligibility is judged after the removals above, so released amounts count toward
        // thresholds.
        var reason = GetCouponNotUseReason(coupon, out int maxUseNum);
        // For vouchers and discount coupons maxUseNum is 1, so any num above 1 fails here.
        if (string.IsNullOrEmpty(reason) && num > maxUseNum)
        {
            reason = $"本单最多只能使用{maxUseNum}份";
        }
        if (!string.IsNullOrEmpty(reason))
        {
            if (throwIfCannotUse)
            {
                throw new MessageException(reason);
            }
            // With no item, the failure record has no item flag and zero amount, and carries the
            // reason in its extra data.
            AddCouponPromo(coupon, null, 0, num, reason);
            return;
        }
        var items = GetCouponItems();
        decimal total = items.Sum(t => t.remain);
        switch (coupon)
        {
            case VoucherCouponVModel voucher:
                {
                    // Face amount times uses, capped at the eligible total: face 50 with only 30
                    // left takes 30.
                    decimal reduce = Math.Min(voucher.PromoRuleVm.PreferentialAmount * num, total);
                    decimal left = reduce;
                    for (int i = 0; i < items.Count && left > 0; i++)
                    {
                        var (item, remain) = items[i];
                        // Shares follow each item's remain; with reduce 30 over remains 60 and 40,
                        // the first gets Round(18) and the last gets the leftover 12, so rounding
                        // never changes the sum.
                        decimal amount = i == items.Count - 1 ? left : Math.Min(left, Round(reduce * remain / total));
                        if (amount <= 0) continue;
                        left -= amount;
                        AddCouponPromo(coupon, item, amount, num, null);
                    }
                    break;
                }
            case DiscountCouponVModel discount:
                foreach (var (item, remain) in items)
                {
                    // Saves (10 - discount)/10 of each item's remain: remain 100 at 8 saves 20;
                    // there is no cap beyond the item amounts.
                    decimal amount = Round(remain * (10 - discount.PromoRuleVm.PreferentialDiscount) / 10m);
                    if (amount > 0) AddCouponPromo(coupon, item, amount, num, null);
                }
                break;
            case GoodsCouponVModel:
                {
                    // 每份抵一份菜品的单价，从单价高的菜品抵起
                    int left = num;
                    // Highest unit amount first (remain divided by ItemNum); items with zero
                    // quantity sort last.
                    foreach (var (item, remain) in items.OrderByDescending(t => t.item.ItemNum > 0 ? t.remain / t.item.ItemNum : 0))
                    {
                        if (left <= 0) break;
                        // Takes whole units per item, never more than uses left; a 0.5 weight item
                        // gives 0 and is skipped.
                        int units = Math.Min(left, (int)Math.Floor(item.ItemNum));
                        if (units <= 0) continue;
                        // Example: remain 90 over 3 units, 2 used, gives 60, never more than the
                        // item's remain.
                        decimal amount = Math.Min(remain, Round(remain / item.ItemNum * units));
                        left -= units;
                        // The unit count is stored as this line's use count, so lines of one
                        // coupon add up to num when enough units exist.
                        if (amount > 0) AddCouponPromo(coupon, item, amount, units, null);
                    }
                    break;
                }
        }
    }

    private void AddCouponPromo(BaseCouponVModel coupon, OrderItemData item, decimal amount, int num, string notUseReason)
    {
        // A null item leaves both flags null, so the promo is order level and not tied to any
        // dish.
        string flag = item == null ? null : string.IsNullOrEmpty(item.GroupUniFlag) ? item.Guid : item.GroupUniFlag;
        // A coupon with a member gets the member coupon type and code; otherwise the plain coupon
        // ones.
        var promoType = coupon.MemberId > 0 ? OrderPromoType.MemberCoupon : OrderPromoType.Coupon;
        var promoCode = coupon.MemberId > 0 ? PromotionCode.MemberCoupon : PromotionCode.Coupon;
        var promo = new ConsumptionPromoData
        {
            Id = GetSnowFlakeId(),
            PromoCode = promoCode,
            PromoType = promoType,
            ActivityName = string.IsNullOrWhiteSpace(coupon.CouponName) ? GetPromoName(promoCode) : coupon.CouponName,
            PromoId = coupon.Id,
            CouponId = coupon.CouponId,
            CouponNo = coupon.CouponNo,
            CouponType = (int)coupon.CouponType,
            CurrentUseNum = num,
            ItemGroupUniFlag = flag,
            GroupTag = flag,
            TotalPromoAmount = amount,
            Quantity = item?.ItemNum ?? 0
        };
        // The coupon group and the not-usable reason travel in the promo's extra data; the reason
        // is null for successful lines.
        promo.RefreshExtra(new ConsumptionPromoExtraVModel
        {
            CouponGroupId = coupon.GroupId,
            PromoInfoVm = new PromoInfoVModel { NotUseReason = notUseReason }
        });
        // Promos are only added here; callers remove old lines of the same coupon beforehand.
        ConsumptionPromos.Add(promo);
    }

    #endregion

    #region 抵扣券与团购券试用

    /// <summary>
    /// 试用抵扣券 num 张：本单最多用到抵满待付金额的张数，抵扣金额为面额×张数（不超过待付金额）；
    /// 记一笔成功的抵扣券支付到本逻辑（不写数据库），返回这笔支付（CouponExtraVm.UsedCouponNum 为实际可用张数）
    /// </summary>
    public ConsumptionPayData TryUseDeductionCoupon(DeductionCouponVModel coupon, int num)
    {
        if (coupon == null) throw new MessageException("请选择抵扣券");
        // Recalculates first so TotalObligationAmount reflects all earlier changes.
        CalcConsumptionAmount();
        decimal faceValue = coupon.BasicConfig?.FaceValue ?? 0;
        decimal cost = coupon.BasicConfig?.CouponCost ?? 0;
        decimal obligation = TotalObligationAmount;
        // Negative counts become 0.
        int usedNum = Math.Max(0, num);
        if (faceValue > 0)
        {
            // Uses only as many coupons as needed to cover the amount due, rounding up: due 120 at
            // face 50 allows 3.
            usedNum = Math.Min(usedNum, (int)Math.Ceiling(obligation / faceValue));
        }
        else if (obligation <= 0)
        {
            usedNum = 0;
        }
        // Paid never exceeds what is due: 3 × 50 = 150 against 120 pays 120; a zero face pays 0.
        decimal paid = Math.Min(faceValue * usedNum, obligation);
        var pay = NewTryPay(PaymentPatternType.DeductionCouponPay, "抵扣券", paid);
        // Income is cost price times count, capped at the amount paid, and principal equals it.
        pay.PaidIncomeAmount = Math.Min(cost * usedNum, paid);
        pay.PrincipalPaidAmount = pay.PaidIncomeAmount;
        pay.CouponId = coupon.DeductionCouponId;
        pay.CouponName = coupon.CouponName;
        pay.CouponType = coupon.CouponType;
        pay.CouponCounts = usedNum;
        // Face and cost totals use the count actually used, not the one requested.
        pay.CouponFaceAmount = faceValue * usedNum;
        pay.CouponCostPrice = cost;
        pay.CouponCostAmount = cost * usedNum;
        pay.CouponExtraVm = new CouponPayExtraVModel { CouponInfo = coupon, UsedCouponNum = usedNum };
        // Each call adds a new payment; earlier trial payments stay in Pays.
        Pays.Add(new ConsumptionPayVModel { Pay = pay });
        // Recalculates again so the amount due drops by this payment.
        CalcConsumptionAmount();
        return pay;
    }

    /// <summary>
    /// 试用团购券 num 张：限定菜品时只抵这些菜品的应收，每单限用张数时不超过限用数，最多用到抵满的张数；
    /// 抵扣金额为面额×张数（不超过可抵金额）。记一笔成功的团购券支付到本逻辑（不写数据库），返回这笔支付
    /// （ThirdCouponExtraVm.UsedCouponNum 为实际可用张数，为 0 时 NoDeductionMsg 为原因）
    /// </summary>
    public ConsumptionPayData TryUseThirdGroupCoupon(ThirdCouponTemplateVModel template, PaymentPatternType paymentPatternType, int num)
    {
        if (template == null) throw new MessageException("请选择团购券");
        // Recalculates first so the amount due is current before it caps the deduction.
        CalcConsumptionAmount();
        decimal canDeduct = TotalObligationAmount;
        var maps = template.DishMapInfos ?? new List<DALLALIN.RMS.Models.Entitys.MemCouponTemplateDishMapInfo>();
        if (maps.Count > 0)
        {
            // A dish rule matches item and, when its SpecId is positive, the spec; a category rule
            // matches the item type.
            bool IsMapped(OrderItemData item) => maps.Any(m =>
                (m.DataType == (int)DataType.Dish && m.DataId == item.ItemId && (m.SpecId <= 0 || m.SpecId == item.SpecId))
                || (m.DataType == (int)DataType.Category && m.DataId == item.ItemTypeId));
            // With dish rules, only the actual amount of non-returned, non-gifted matched items
            // can be covered, and never more than is due.
            canDeduct = Math.Min(canDeduct, OrderItems.Where(t => t.IsReturn == 0 && t.FreeType == 0 && IsMapped(t)).Sum(t => t.TotalActualAmount));
        }
        int usedNum = Math.Max(0, num);
        string msg = null;
        var limit = template.PreferentialConfig;
        // A per-order limit applies only when both its type and number are positive.
        if (limit != null && limit.PreOrderLimitType > 0 && limit.PreOrderLimitNum > 0)
        {
            usedNum = Math.Min(usedNum, limit.PreOrderLimitNum);
        }
        if (template.FaceAmount > 0)
        {
            // Count needed to cover the deductible amount, rounding up: 150 at face 100 allows 2.
            usedNum = Math.Min(usedNum, (int)Math.Ceiling(canDeduct / template.FaceAmount));
        }
        // Nothing to deduct forces the count to 0, with a message depending on whether the
        // template restricts dishes.
        if (canDeduct <= 0)
        {
            usedNum = 0;
            msg = maps.Count > 0 ? "没有可抵扣的菜品" : "订单已付清，不需要再用券";
        }
        // Paid is face times count, capped at the deductible amount.
        decimal paid = Math.Min(template.FaceAmount * usedNum, canDeduct);
        var pay = NewTryPay(paymentPatternType, "团购券", paid);
        pay.CouponCounts = usedNum;
        pay.CouponFaceAmount = template.FaceAmount * usedNum;
        pay.CouponBuyAmount = template.SalePrice * usedNum;
        // Income is the sale price times count, capped at paid: face 100, price 80, one coupon
        // gives income 80.
        pay.PaidIncomeAmount = Math.Min(template.SalePrice * usedNum, paid);
        pay.PrincipalPaidAmount = pay.PaidIncomeAmount;
        // The platform part is face minus income, 20 in that example.
        pay.CouponPlatformAmount = pay.CouponFaceAmount - pay.PaidIncomeAmount;
        // AvailableNum keeps the requested count; UsedCouponNum is the count actually used.
        pay.ThirdCouponExtraVm = new ThirdGroupCouponPayExtraVModel { CouponInfo = template, AvailableNum = num, UsedCouponNum = usedNum, NoDeductionMsg = msg };
        Pays.Add(new ConsumptionPayVModel { Pay = pay });
        CalcConsumptionAmount();
        return pay;
    }

    /// <summary>
    /// Builds a successful payment in memory only, with rate 1 and every paid field equal to
    /// amount; callers then overwrite the income fields.
    /// </summary>
    private ConsumptionPayData NewTryPay(PaymentPatternType type, string name, decimal amount)
    {
        var consumption = Consumption ?? new ConsumptionData();
        var now = DateTime.Now;
        // Ensures Pays exists, since both callers add to it right after this returns.
        Pays ??= new List<ConsumptionPayVModel>();
        // A missing consumption leaves the order and shop fields at their defaults.
        return new ConsumptionPayData
        {
            Id = GetSnowFlakeId(),
            StatusCode = 1,
            BrandId = consumption.BrandId,
            OrgId = consumption.OrgId,
            ShopCode = consumption.ShopCode,
            ShopName = consumption.ShopName,
            ConsumptionId = consumption.Id,
            ConsumptionSerialNumber = consumption.SerialNumber,
            BusinessDate = consumption.BusinessDate,
            PaymentPatternType = type,
            PaymentName = name,
            ExchangeRate = 1,
            TotalPaidAmount = amount,
            PaidAmount = amount,
            PaidIncomeAmount = amount,
            PrincipalPaidAmount = amount,
            PayStatus = PayStatus.Success,
            SuccessTime = now,
            CreatedOn = now,
            ModifiedOn = now
        };
    }

    #endregion
    #region 点单界面

    /// <summary>
    /// 主订单Id
    /// </summary>
    [JsonIgnore]
    public long OrderId => MainOrder?.Order?.Id ?? 0;

    /// <summary>
    /// 会员Id：登录的会员卡的会员，没有时为消费单的会员
    /// </summary>
    [JsonIgnore]
    public long MemberId => CardInfo != null && CardInfo.MemberId > 0 ? CardInfo.MemberId : Consumption?.MemberId ?? 0;

    /// <summary>
    /// 购物车菜品的营销员（提成员工）Id：第一个设置了营销员的购物车菜品的营销员，没有时为 0
    /// </summary>
    [JsonIgnore]
    public long ShopCartCommissStaffId => GetShopCartItems().FirstOrDefault(t => t.WaiterId > 0)?.WaiterId ?? 0;

    /// <summary>
    /// 购物车菜品的营销员（提成员工）名称
    /// </summary>
    [JsonIgnore]
    public string ShopCartCommissStaffName => GetShopCartItems().FirstOrDefault(t => t.WaiterId > 0)?.WaiterName;

    /// <summary>
    /// 可退的押金金额：未退的押金（押金、预付款费用）金额，不超过已收金额
    /// </summary>
    [JsonIgnore]
    public decimal AllowRefundDepositAmount => Math.Max(0, Math.Min(RefundableDepositFees.Sum(t => t.ActualAmount), ReceivedAmount));

    /// <summary>
    /// 未退的押金费用（押金、预付款）
    /// </summary>
    [JsonIgnore]
    public List<OrderFeeData> RefundableDepositFees => OrderFees.Where(t => (t.FeeType == OrderFeeType.Deposit || t.FeeType == OrderFeeType.PrepareAmount) && t.IsPrepareAmountRefund == 0).ToList();

    /// <summary>
    /// 是否可以结账：消费单未结束（未结账、未离台、未取消），且有已下单（未退）的菜品
    /// </summary>
    public bool CanCheckOut()
    {
        // Relies on enum order: every status from ClearPaid upward counts as finished.
        var status = Consumption?.ConsumptionStatus ?? DiningOrderStatus.None;
        if (status >= DiningOrderStatus.ClearPaid)
        {
            return false;
        }
        // Cart lines and returned items do not count toward being able to check out.
        return OrderItems.Any(t => !t.IsShopCart && t.IsReturn == 0);
    }

    /// <summary>
    /// 按菜品组标识（或条目标识、条目Id）找菜品（含套餐子菜）
    /// </summary>
    private List<OrderItemData> FindItemsByKey(string key)
    {
        // An empty key always finds nothing instead of matching lines with empty flags.
        if (string.IsNullOrEmpty(key))
        {
            return new List<OrderItemData>();
        }
        // Searches top-level items and their sub items, matching group flag, Guid or Id as text.
        return OrderItems
            .SelectMany(t => OrderModel.GetItemAllSubItems(t, true, false))
            .Where(t => t.GroupUniFlag == key || t.Guid == key || t.Id.ToString() == key)
            .ToList();
    }

    /// <summary>
    /// 购物车中称重菜品（按菜品组标识）的重量：数量改为称得的数量（不是增减），点菜单位数量大于 0 时一并改，
    /// 标记为已确认重量，重算金额。返回是否找到
    /// </summary>
    public bool ChangeSharCartWeight(string groupUniFlag, decimal itemNum, decimal orderUnitNum)
    {
        // Only cart lines are changed; placed items with the same key are left as they are.
        var items = FindItemsByKey(groupUniFlag).Where(t => t.IsShopCart).ToList();
        foreach (var item in items)
        {
            // Quantity, count and weight all take the weighed value, replacing the old one.
            item.ItemNum = itemNum;
            item.Quantity = itemNum;
            item.Weight = itemNum;
            if (orderUnitNum > 0)
            {
                item.OrderUnitNum = orderUnitNum;
            }
            item.ConfirmWeightStatus = OrderDishConfirmWeightType.Confirmed;
        }
        // Recalculates even when nothing was found; the return value tells the caller.
        CalcConsumptionAmount();
        return items.Count > 0;
    }

    /// <summary>
    /// 菜品（按菜品组标识，购物车或已下单）改价：售价与原价改为 changePrice.LastPrice，保留改价记录（原价取第一次改价前的价格），重算金额；
    /// 已退或已赠送的菜品不能改价
    /// </summary>
    public void ChangeItemPrice(string groupUniFlag, ChangePriceExtraVModel changePrice)
    {
        // Zero is an allowed price; only a missing value or a negative price is rejected.
        if (changePrice == null || changePrice.LastPrice < 0) throw new MessageException("价格不正确");
        var items = FindItemsByKey(groupUniFlag);
        if (items.Count == 0) throw new MessageException("菜品不存在");
        foreach (var item in items)
        {
            if (item.IsReturn == 1 || item.FreeType != 0) throw new MessageException("已退或已赠送的菜品不能改价");
            // A JSON round-trip gives each item its own copy instead of sharing the caller's
            // object.
            var extra = JsonConvert.DeserializeObject<ChangePriceExtraVModel>(JsonConvert.SerializeObject(changePrice));
            // Keeps the first original price across repeated changes: an earlier record's
            // OriginalPrice wins over the current origin price.
            if (extra.OriginalPrice == 0) extra.OriginalPrice = item.ChangePriceExtraVm?.OriginalPrice ?? item.ItemOriginPrice;
            // A change time not supplied by the caller is set to now.
            if (extra.LastChangeTime == default) extra.LastChangeTime = DateTime.Now;
            item.RefreshChangePriceExtra(extra);
        }
        CalcConsumptionAmount();
    }

    /// <summary>
    /// 菜品（按菜品组标识）的备注改为 remarks（备注文字以逗号连接），金额不变
    /// </summary>
    public void SetItemRemarks(List<string> groupUniFlags, List<string> remarks)
    {
        foreach (var key in groupUniFlags ?? new List<string>())
        {
            foreach (var item in FindItemsByKey(key))
            {
                // Copies the list so items do not share it with the caller or with each other.
                item.RemakList = remarks == null ? new List<string>() : new List<string>(remarks);
                // Blank remarks are left out of the joined text; amounts are not recalculated.
                item.Remark = string.Join(",", item.RemakList.Where(t => !string.IsNullOrWhiteSpace(t)));
            }
        }
    }

    /// <summary>
    /// 整单备注（主订单）改为 remarks，金额不变
    /// </summary>
    public void SetOrderRemarks(List<string> remarks)
    {
        var order = MainOrder?.Order;
        if (order == null)
        {
            return;
        }
        // Null remarks clear the order remark.
        order.RemakList = remarks == null ? new List<string>() : new List<string>(remarks);
        order.OrderRemark = string.Join(",", order.RemakList.Where(t => !string.IsNullOrWhiteSpace(t)));
    }

    /// <summary>
    /// 购物车中的套餐（按菜品组标识）换成编辑后的套餐行（主菜与子菜），规则见 ReplaceShopCartGroup。返回是否找到
    /// </summary>
    public bool ChangeShopCartPackageInfo(string groupUniFlag, List<OrderItemData> packageItems)
    {
        // The main dish is the first line flagged as a package; if none, ReplaceShopCartGroup uses
        // the first line.
        var main = packageItems?.FirstOrDefault(t => t.PackageFlag == OrderDishPackageFlag.Package);
        return ReplaceShopCartGroup(groupUniFlag, packageItems, main);
    }

    /// <summary>
    /// 购物车中的菜品组（套餐、一品多吃、拼菜）换成编辑后的行：items 中 main 为主菜（为 null 时取第一行），其余为子菜。
    /// 主菜在原位置替换，保留原菜品组标识（及未设置时的原条目Id、标识）；原主菜的子菜挂在 ChildItems 下时新子菜也挂在主菜下，
    /// 否则与原来一样平铺在购物车中（原平铺的子菜一并换掉），子菜的父项改为新主菜；重算金额。返回是否找到
    /// </summary>
    private bool ReplaceShopCartGroup(string groupUniFlag, List<OrderItemData> items, OrderItemData main)
    {
        // Empty input leaves the cart untouched and reports not found.
        if (items == null || items.Count == 0)
        {
            return false;
        }
        foreach (var order in Orders ?? new List<OrderModel>())
        {
            var list = order.OrderItems ?? new List<OrderItemData>();
            // Removed lines are skipped; the key can be a group flag, Guid or Id as text.
            var old = list.FirstOrDefault(t => t.IsShopCart && !t.IsRemoved && (t.GroupUniFlag == groupUniFlag || t.Guid == groupUniFlag || t.Id.ToString() == groupUniFlag));
            if (old == null)
            {
                continue;
            }
            main ??= items[0];
            // Whether the old group kept its children nested decides how the new children are
            // stored.
            bool nested = (old.ChildItems?.Count ?? 0) > 0;
            // Flat children of the old main line are removed by parent Id; nested ones go away
            // with the old line itself.
            list.RemoveAll(t => t.IsShopCart && t != old && t.ParentItemId == old.Id);
            // The position is taken before removal so the new rows land where the old main line
            // was.
            int index = list.IndexOf(old);
            list.Remove(old);
            // Keeping the old group flag keeps promos and other references keyed by it pointing at
            // the group.
            main.GroupUniFlag = old.GroupUniFlag;
            // Id and Guid are only inherited when the new main line has none of its own.
            if (main.Id == 0) main.Id = old.Id;
            if (string.IsNullOrEmpty(main.Guid)) main.Guid = old.Guid;
            var children = items.Where(t => t != main).ToList();
            foreach (var child in children)
            {
                // Children are re-parented after the main Id is settled, so they point at the
                // final Id.
                child.ParentItemId = main.Id;
                child.PrincipalChildUniFlag = main.GroupUniFlag;
            }
            var inserts = new List<OrderItemData> { main };
            // Nested children go under the main line; flat ones are inserted right after it.
            if (nested)
            {
                main.ChildItems = children;
            }
            else
            {
                inserts.AddRange(children);
            }
            foreach (var item in inserts)
            {
                PrepareShopCartItem(item, order);
            }
            // Inserts the prepared rows at the old position; only the first order holding the key
            // is changed.
            list.InsertRange(Math.Max(0, index), inserts);
            order.OrderItems = list;
            CalcConsumptionAmount();
            return true;
        }
        return false;
    }

    /// <summary>
    /// 菜品部分的优惠汇总（分摊到菜品的优惠，同一优惠合并金额），用于点单界面显示
    /// </summary>
    public List<ConsumptionPromoData> GetOrderDishPromoSummary()
    {
        // Keeps only summary entries with at least one item-level promo of the same code, activity
        // and coupon.
        return GetSettlePromoSummary()
            .Where(t => (ConsumptionPromos ?? new List<ConsumptionPromoData>()).Any(p => p.PromoCode == t.PromoCode && p.ActivityId == t.ActivityId && p.CouponId == t.CouponId && !string.IsNullOrWhiteSpace(p.ItemGroupUniFlag)))
            .ToList();
    }

    /// <summary>
    /// 可选的手动抹零：抹角（去掉角和分）、抹分（去掉分），金额为待付金额中被抹去的部分，返回（名称，金额）；
    /// 已有抹零时按抹零前的待付金额计算
    /// </summary>
    public List<(string name, decimal amount)> GetManualAllowRoundoffAmounts()
    {
        // Existing roundoff is added back so the options are based on the amount due before any
        // roundoff.
        decimal roundOff = (ConsumptionPromos ?? new List<ConsumptionPromoData>()).Where(t => t.PromoCode == PromotionCode.PresentMaling).Sum(t => t.TotalPromoAmount);
        // Example: 12.34 due gives 0.04 for the first option and 0.34 for the second.
        decimal amount = TotalObligationAmount + roundOff;
        return new List<(string name, decimal amount)>
        {
            ("抹分", amount - Math.Floor(amount * 10) / 10),
            ("抹角", amount - Math.Floor(amount)),
        };
    }

    /// <summary>
    /// 使用单品手动折扣/减免会失效的优惠：所选菜品上已有的单品手动优惠（会被替换），返回其名称
    /// </summary>
    public List<string> CheckManualItemDiscountPromoConflict(ManualItemDiscountParamVModel param)
    {
        // Items to discount come from GetManualDiscountItems; their keys use the group flag,
        // falling back to Guid.
        var flags = GetManualDiscountItems(param?.GroupUniFlags ?? new List<string>())
            .Select(t => string.IsNullOrEmpty(t.GroupUniFlag) ? t.Guid : t.GroupUniFlag).ToHashSet();
        return PromoNames((ConsumptionPromos ?? new List<ConsumptionPromoData>())
            .Where(t => flags.Contains(t.ItemGroupUniFlag) && (t.PromoCode == PromotionCode.ItemManualDiscount || t.PromoCode == PromotionCode.ItemManualCoupon)));
    }

    /// <summary>
    /// 免单会失效的优惠：已有的免单优惠（会被替换），返回其名称
    /// </summary>
    public List<string> CheckManualFreeOrderPromoConflict(FreeOrderParamVModel param)
    {
        return PromoNames((ConsumptionPromos ?? new List<ConsumptionPromoData>())
            .Where(t => t.PromoCode == PromotionCode.ManualFreeOrderAmountPromo));
    }

    private static List<string> PromoNames(IEnumerable<ConsumptionPromoData> promos)
    {
        // Names fall back to the promo code's name and are de-duplicated.
        return promos.Select(t => string.IsNullOrWhiteSpace(t.ActivityName) ? GetPromoName(t.PromoCode) : t.ActivityName).Distinct().ToList();
    }

    /// <summary>
    /// 已结账订单的退菜（在金额逻辑上）：按条目Id退指定数量，退全部时标记为退菜，退部分时拆出退菜的一行；
    /// 重算金额。已退的菜品与超出数量的退菜不允许
    /// </summary>
    public void ReturnOrderItem(ReturnOrderItemParamVModel param)
    {
        // Nothing is changed unless the request holds at least one item.
        if (param == null || param.ItemIdNumMaps == null || param.ItemIdNumMaps.Count == 0) throw new MessageException("请选择要退的菜品");
        foreach (var (itemId, num) in param.ItemIdNumMaps)
        {
            // Checks run item by item, so items handled before a failing one are already returned.
            var item = GetOrderItemById(itemId) ?? throw new MessageException("菜品不存在");
            if (item.IsReturn == 1) throw new MessageException($"{item.ItemName}已退");
            if (num <= 0 || num > item.ItemNum) throw new MessageException($"{item.ItemName}的退菜数量不正确");
            // A full return marks the line and all its sub items.
            if (num == item.ItemNum)
            {
                MarkReturn(item);
                continue;
            }
            // Found before the split so the returned copy can go right after the original.
            var list = FindContainingList(item);
            // A JSON round-trip gives a deep copy, sub items included.
            var returned = JsonConvert.DeserializeObject<OrderItemData>(JsonConvert.SerializeObject(item));
            // The copy gets fresh Ids so it is a separate line and its own group.
            ResetReturnCopyIds(returned, 0);
            // Example: 1 of 3 gives a rate of 1/3; the copy becomes 1 and the original 2, before
            // rounding.
            decimal rate = num / item.ItemNum;
            ScaleNum(returned, rate);
            ScaleNum(item, 1 - rate);
            MarkReturn(returned);
            // If no list holds the item, the copy is not inserted and only the original shrinks.
            if (list != null)
            {
                list.Insert(list.IndexOf(item) + 1, returned);
            }
        }
        CalcConsumptionAmount();

        // Recurses so every sub item is marked returned with its parent.
        void MarkReturn(OrderItemData data)
        {
            data.IsReturn = 1;
            foreach (var sub in data.AllSubItems()) MarkReturn(sub);
        }

        // Sub items are scaled by the same rate; Quantity follows ItemNum.
        void ScaleNum(OrderItemData data, decimal rate)
        {
            data.ItemNum = Round(data.ItemNum * rate);
            data.Quantity = data.ItemNum;
            foreach (var sub in data.AllSubItems()) ScaleNum(sub, rate);
        }
    }

    /// <summary>
    /// 菜品所在的列表：订单的菜品列表，或上级菜品的子菜、做法、加料、餐盒列表
    /// </summary>
    private List<OrderItemData> FindContainingList(OrderItemData item)
    {
        // Checks each order's top-level list first, then the child, cook, feed and box lists of
        // every item and sub item.
        foreach (var order in Orders ?? new List<OrderModel>())
        {
            if (order.OrderItems == null) continue;
            if (order.OrderItems.Contains(item)) return order.OrderItems;
            foreach (var parent in order.OrderItems.SelectMany(t => OrderModel.GetItemAllSubItems(t, true, false)))
            {
                foreach (var list in new[] { parent.ChildItems, parent.CookItems, parent.FeedItems, parent.BoxItems })
                {
                    if (list != null && list.Contains(item)) return list;
                }
            }
        }
        return null;
    }

    private static void ResetReturnCopyIds(OrderItemData item, long parentId)
    {
        // New snowflake Id, a 32-digit Guid without hyphens, and a group flag equal to that Guid.
        item.Id = GetSnowFlakeId();
        item.Guid = System.Guid.NewGuid().ToString("N");
        item.GroupUniFlag = item.Guid;
        item.OrderDetailID = 0;
        // The top-level copy keeps its ParentItemId; sub items are pointed at their copied parent.
        if (parentId != 0) item.ParentItemId = parentId;
        foreach (var sub in item.AllSubItems()) ResetReturnCopyIds(sub, item.Id);
    }

    #endregion
    #region 金额重算

    /// <summary>
    /// 重算金额，可先刷新费用与清理优惠：refreshServiceFee 按服务费方案重算非计时服务费（改过金额的不算），
    /// refreshTimeServiceFee 计时服务费重算到现在，removeInvalidItemPromos 去掉所属菜品已不在（或已退）的菜品优惠，
    /// removeZeroPromos 去掉金额为 0 的优惠；都为 false 时与 CalcConsumptionAmount() 相同
    /// </summary>
    public void CalcConsumptionAmount(bool refreshServiceFee, bool refreshTimeServiceFee, bool removeInvalidItemPromos, bool removeZeroPromos)
    {
        var now = DateTime.Now;
        // Fees with a manually changed amount, or without a service fee plan, are never
        // recalculated.
        foreach (var fee in OrderFees.Where(t => t.IsChangedAmount == 0 && t.FeeRuleVm?.ServiceFeePlan != null))
        {
            // Timed fees refresh only on their own flag; other fees only on refreshServiceFee.
            if (IsTimeServiceFee(fee))
            {
                if (refreshTimeServiceFee)
                {
                    // Origin and actual amounts are both set to the newly calculated fee.
                    fee.OriginAmount = fee.ActualAmount = CalcTimeServiceFee(fee, now);
                }
            }
            else if (refreshServiceFee)
            {
                fee.OriginAmount = fee.ActualAmount = CalcServiceFee(fee.OrderId, fee.FeeRuleVm);
            }
        }
        if (removeInvalidItemPromos && ConsumptionPromos != null)
        {
            // Sub items are included, and only returned items are left out.
            var flags = OrderItems.Where(t => t.IsReturn == 0)
                .SelectMany(t => OrderModel.GetItemAllSubItems(t, true, false))
                .Select(t => string.IsNullOrEmpty(t.GroupUniFlag) ? t.Guid : t.GroupUniFlag)
                .ToHashSet();
            // Promos with no item flag are order level and always kept.
            ConsumptionPromos.RemoveAll(t => !string.IsNullOrWhiteSpace(t.ItemGroupUniFlag) && !flags.Contains(t.ItemGroupUniFlag));
        }
        if (removeZeroPromos && ConsumptionPromos != null)
        {
            // Runs after the invalid-item cleanup, so zero-amount failure records from coupon
            // trials go too.
            ConsumptionPromos.RemoveAll(t => t.TotalPromoAmount == 0);
        }
        // Always ends with the plain recalculation, whichever flags are set.
        CalcConsumptionAmount();
    }

    #endregion
}
