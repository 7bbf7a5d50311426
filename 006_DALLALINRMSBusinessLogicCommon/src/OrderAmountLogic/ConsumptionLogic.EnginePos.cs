using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;
using DALLALIN.RMS.BusinessLogicCommon.Models;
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
        var coupons = MemberCoupons ?? new List<BaseCouponVModel>();
        return coupons.FirstOrDefault(t => t.Id == couponId) ?? coupons.FirstOrDefault(t => t.CouponId == couponId);
    }

    private static bool IsCouponPromo(ConsumptionPromoData promo)
    {
        return promo.PromoType == OrderPromoType.Coupon || promo.PromoType == OrderPromoType.MemberCoupon;
    }

    private static bool IsSameCoupon(ConsumptionPromoData promo, BaseCouponVModel coupon)
    {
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
                string flag = string.IsNullOrEmpty(t.GroupUniFlag) ? t.Guid : t.GroupUniFlag;
                decimal promo = promos.Where(p => p.ItemGroupUniFlag == flag).Sum(p => p.TotalPromoAmount);
                return (item: t, remain: Math.Max(0, t.TotalActualAmount - promo));
            })
            .Where(t => t.remain > 0)
            .ToList();
    }

    /// <summary>
    /// 券在本单的不可用原因（不检查冲突），可用时为空；次卡券另给出本单最多可用份数
    /// </summary>
    private string GetCouponNotUseReason(BaseCouponVModel coupon, out int maxUseNum)
    {
        maxUseNum = 0;
        if (coupon == null)
        {
            return "优惠券不存在";
        }
        if (coupon.EndTime != default && coupon.EndTime < DateTime.Now)
        {
            return "优惠券已过期";
        }
        if (coupon.TotalNum > 0 && coupon.UnusedNum <= 0)
        {
            return "优惠券已用完";
        }
        var items = GetCouponItems();
        decimal total = items.Sum(t => t.remain);
        if (total <= 0)
        {
            return "没有可以使用优惠券的菜品";
        }
        switch (coupon)
        {
            case VoucherCouponVModel voucher:
                if (voucher.PromoRuleVm == null) return "代金券规则错误";
                if (voucher.PromoRuleVm.SatisfyAmount > 0 && total < voucher.PromoRuleVm.SatisfyAmount) return $"消费满{voucher.PromoRuleVm.SatisfyAmount:0.##}元可用";
                maxUseNum = 1;
                return string.Empty;
            case DiscountCouponVModel discount:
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
                    if (coupon.TotalNum > 0) max = Math.Min(max, coupon.UnusedNum);
                    if (rule != null && rule.IsVerifyNum) max = Math.Min(max, rule.VerifyNum);
                    if (rule != null && rule.SatisfyAmount > 0 && rule.PreferentialType == CouponPreferentialType.EverySatisfyAmount)
                    {
                        max = Math.Min(max, (int)Math.Floor(total / rule.SatisfyAmount));
                    }
                    if (max <= 0) return "没有满足使用条件";
                    maxUseNum = max;
                    return string.Empty;
                }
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
        return promos.Where(t => t.PromoType == OrderPromoType.PromoActivity && IsCouponNotSharedActivity(t.ActivityId))
            .Select(t => string.IsNullOrWhiteSpace(t.ActivityName) ? GetPromoName(t.PromoCode) : t.ActivityName)
            .Distinct()
            .ToList();
    }

    private bool IsCouponNotSharedActivity(long activityId)
    {
        return GetActivityById(activityId) is PromoBaseActivityDataVModel activity
            && activity.RewardConfig?.CouponShareType == ShareExcludeType.NotShare;
    }

    /// <summary>
    /// 优惠券（按券Id）在本单是否可用；不可用时 reason 为原因。checkConflict 为 true 时与已用优惠冲突也算不可用
    /// </summary>
    public bool CheckCanUseCouponPromo(long couponId, bool checkConflict, out string reason)
    {
        var coupon = FindMemberCoupon(couponId);
        reason = GetCouponNotUseReason(coupon, out _);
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
        return (MemberCoupons ?? new List<BaseCouponVModel>())
            .Where(t => !promos.Any(p => IsSameCoupon(p, t)))
            .Any(t => string.IsNullOrEmpty(GetCouponNotUseReason(t, out _)));
    }

    /// <summary>
    /// 使用这些券会冲突的已用优惠名称（见 TryUseCoupon：使用时这些优惠会被取消）
    /// </summary>
    public List<string> CheckConflictTryUseCoupon(List<BaseCouponVModel> coupons)
    {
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
        foreach (var coupon in coupons ?? new List<BaseCouponVModel>())
        {
            TryUseCouponCore(coupon, 1, throwIfCannotUse);
        }
        CalcConsumptionAmount();
    }

    /// <summary>
    /// 试用次卡券 num 份（替换该券原有的使用份数），规则同 TryUseCoupon
    /// </summary>
    public void TryUseTimesCoupon(BaseCouponVModel coupon, int num, bool throwIfCannotUse = true)
    {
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
        ConsumptionPromos ??= new List<ConsumptionPromoData>();
        ConsumptionPromos.RemoveAll(t => IsSameCoupon(t, coupon));
        ConsumptionPromos.RemoveAll(t => t.PromoType == OrderPromoType.PromoActivity && IsCouponNotSharedActivity(t.ActivityId));
        CalcConsumptionAmount();
        if (num <= 0)
        {
            return;
        }
        var reason = GetCouponNotUseReason(coupon, out int maxUseNum);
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
            AddCouponPromo(coupon, null, 0, num, reason);
            return;
        }
        var items = GetCouponItems();
        decimal total = items.Sum(t => t.remain);
        switch (coupon)
        {
            case VoucherCouponVModel voucher:
                {
                    decimal reduce = Math.Min(voucher.PromoRuleVm.PreferentialAmount * num, total);
                    decimal left = reduce;
                    for (int i = 0; i < items.Count && left > 0; i++)
                    {
                        var (item, remain) = items[i];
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
                    decimal amount = Round(remain * (10 - discount.PromoRuleVm.PreferentialDiscount) / 10m);
                    if (amount > 0) AddCouponPromo(coupon, item, amount, num, null);
                }
                break;
            case GoodsCouponVModel:
                {
                    // 每份抵一份菜品的单价，从单价高的菜品抵起
                    int left = num;
                    foreach (var (item, remain) in items.OrderByDescending(t => t.item.ItemNum > 0 ? t.remain / t.item.ItemNum : 0))
                    {
                        if (left <= 0) break;
                        int units = Math.Min(left, (int)Math.Floor(item.ItemNum));
                        if (units <= 0) continue;
                        decimal amount = Math.Min(remain, Round(remain / item.ItemNum * units));
                        left -= units;
                        if (amount > 0) AddCouponPromo(coupon, item, amount, units, null);
                    }
                    break;
                }
        }
    }

    private void AddCouponPromo(BaseCouponVModel coupon, OrderItemData item, decimal amount, int num, string notUseReason)
    {
        string flag = item == null ? null : string.IsNullOrEmpty(item.GroupUniFlag) ? item.Guid : item.GroupUniFlag;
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
            CouponType = (int)coupon.CouponType,
            CurrentUseNum = num,
            ItemGroupUniFlag = flag,
            GroupTag = flag,
            TotalPromoAmount = amount,
            Quantity = item?.ItemNum ?? 0
        };
        promo.RefreshExtra(new ConsumptionPromoExtraVModel
        {
            CouponGroupId = coupon.GroupId.ToString(),
            PromoInfoVm = new PromoInfoVModel { NotUseReason = notUseReason }
        });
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
        CalcConsumptionAmount();
        JObject config = null;
        if (!string.IsNullOrWhiteSpace(coupon.BasicConfig))
        {
            try { config = JToken.Parse(coupon.BasicConfig) as JObject; } catch (JsonException) { config = null; }
        }
        decimal faceValue = config?["FaceValue"]?.ToObject<decimal?>() ?? 0;
        decimal cost = config?["CouponCost"]?.ToObject<decimal?>() ?? 0;
        decimal obligation = TotalObligationAmount;
        int usedNum = Math.Max(0, num);
        if (faceValue > 0)
        {
            usedNum = Math.Min(usedNum, (int)Math.Ceiling(obligation / faceValue));
        }
        else if (obligation <= 0)
        {
            usedNum = 0;
        }
        decimal paid = Math.Min(faceValue * usedNum, obligation);
        var pay = NewTryPay(PaymentPatternType.DeductionCouponPay, "抵扣券", paid);
        pay.PaidIncomeAmount = Math.Min(cost * usedNum, paid);
        pay.PrincipalPaidAmount = pay.PaidIncomeAmount;
        pay.CouponId = coupon.DeductionCouponId;
        pay.CouponName = coupon.CouponName;
        pay.CouponType = coupon.CouponType;
        pay.CouponCounts = usedNum;
        pay.CouponFaceAmount = faceValue * usedNum;
        pay.CouponCostPrice = cost;
        pay.CouponCostAmount = cost * usedNum;
        pay.CouponExtraVm = new CouponPayExtraVModel { CouponInfo = coupon, UsedCouponNum = usedNum };
        Pays.Add(new ConsumptionPayVModel { Pay = pay });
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
        CalcConsumptionAmount();
        decimal canDeduct = TotalObligationAmount;
        var maps = template.DishMapInfos ?? new List<DALLALIN.RMS.Models.Entitys.MemCouponTemplateDishMapInfo>();
        if (maps.Count > 0)
        {
            bool IsMapped(OrderItemData item) => maps.Any(m =>
                (m.DataType == (int)DataType.Dish && m.DataId == item.ItemId && (m.SpecId <= 0 || m.SpecId == item.SpecId))
                || (m.DataType == (int)DataType.Category && m.DataId == item.ItemTypeId));
            canDeduct = Math.Min(canDeduct, OrderItems.Where(t => t.IsReturn == 0 && t.FreeType == 0 && IsMapped(t)).Sum(t => t.TotalActualAmount));
        }
        int usedNum = Math.Max(0, num);
        string msg = null;
        var limit = template.PreferentialConfig;
        if (limit != null && limit.PreOrderLimitType > 0 && limit.PreOrderLimitNum > 0)
        {
            usedNum = Math.Min(usedNum, limit.PreOrderLimitNum);
        }
        if (template.FaceAmount > 0)
        {
            usedNum = Math.Min(usedNum, (int)Math.Ceiling(canDeduct / template.FaceAmount));
        }
        if (canDeduct <= 0)
        {
            usedNum = 0;
            msg = maps.Count > 0 ? "没有可抵扣的菜品" : "订单已付清，不需要再用券";
        }
        decimal paid = Math.Min(template.FaceAmount * usedNum, canDeduct);
        var pay = NewTryPay(paymentPatternType, "团购券", paid);
        pay.CouponCounts = usedNum;
        pay.CouponFaceAmount = template.FaceAmount * usedNum;
        pay.CouponBuyAmount = template.SalePrice * usedNum;
        pay.PaidIncomeAmount = Math.Min(template.SalePrice * usedNum, paid);
        pay.PrincipalPaidAmount = pay.PaidIncomeAmount;
        pay.CouponPlatformAmount = pay.CouponFaceAmount - pay.PaidIncomeAmount;
        pay.ThirdCouponExtraVm = new ThirdGroupCouponPayExtraVModel { CouponInfo = template, AvailableNum = num, UsedCouponNum = usedNum, NoDeductionMsg = msg };
        Pays.Add(new ConsumptionPayVModel { Pay = pay });
        CalcConsumptionAmount();
        return pay;
    }

    private ConsumptionPayData NewTryPay(PaymentPatternType type, string name, decimal amount)
    {
        var consumption = Consumption ?? new ConsumptionData();
        var now = DateTime.Now;
        Pays ??= new List<ConsumptionPayVModel>();
        return new ConsumptionPayData
        {
            Id = GetSnowFlakeId(),
            BrandId = consumption.BrandId,
            OrgId = consumption.OrgId,
            ShopCode = consumption.ShopCode,
            ShopName = consumption.ShopName,
            ConsumptionId = consumption.Id,
            ConsumptionSerialNumber = consumption.SerialNumber,
            BusinessDate = consumption.BusinessDate,
            PaymentPatternType = (int)type,
            PaymentName = name,
            ExchangeRate = 1,
            TotalPaidAmount = amount,
            PaidAmount = amount,
            PaidIncomeAmount = amount,
            PrincipalPaidAmount = amount,
            PayStatus = (int)PayStatus.Success,
            SuccessTime = now,
            CreatedOn = now,
            ModifiedOn = now
        };
    }

    #endregion
}
