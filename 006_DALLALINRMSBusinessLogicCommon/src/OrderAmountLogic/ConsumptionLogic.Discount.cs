/*
 * Applies manual promos and activities and works out the invoice amount. Each change follows the
 * same order: validate, remove the promos of the same kind from ConsumptionPromos, recalculate,
 * read each item's remaining amount through ItemRemainAmount, add new ConsumptionPromoData keyed
 * by the item's promo flag, and recalculate again. Item manual promos lower item amounts inside
 * CalcConsumptionAmount; all other promos lower only the bill totals. Rule violations raise
 * MessageException with a user-facing message.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Common.Exceptions;

using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单金额逻辑：单品与整单手动折扣/减免、会员券、可开票金额
/// </summary>
public partial class ConsumptionLogic
{
    #region 会员券

    /// <summary>
    /// 登录会员的可用券（保存券时写入，选券界面按它列出）
    /// </summary>
    [JsonProperty(ItemConverterType = typeof(BaseCouponVModelJsonConverter))]
    public List<BaseCouponVModel> MemberCoupons { get; set; } = new List<BaseCouponVModel>();

    #endregion

    #region 单品手动折扣

    /// <summary>
    /// 单品手动优惠的优惠编码：折扣为单品手动折扣，减免为单品手动券
    /// </summary>
    public static PromotionCode GetItemManualPromoCode(ManualItemDiscountParamVModel.DiscountType type)
    {
        // Any type other than Reduction maps to the item manual discount code.
        return type == ManualItemDiscountParamVModel.DiscountType.Reduction ? PromotionCode.ItemManualCoupon : PromotionCode.ItemManualDiscount;
    }

    /// <summary>
    /// 按菜品键（菜品组标识、条目标识或条目Id）找主菜品（未退、未赠送）
    /// </summary>
    public List<OrderItemData> GetManualDiscountItems(List<string> keys)
    {
        if (keys == null || keys.Count == 0) return new List<OrderItemData>();
        // A key may match the group flag, the Guid or the Id as a string. Returned and gifted
        // items are never chosen.
        return OrderItems
            .Where(t => t.IsReturn == 0 && t.FreeType == 0)
            .Where(t => keys.Contains(t.GroupUniFlag) || keys.Contains(t.Guid) || keys.Contains(t.Id.ToString()))
            .ToList();
    }

    /// <summary>
    /// 菜品的优惠分组标识（菜品组标识，没有时为条目标识）
    /// </summary>
    private static string ItemPromoFlag(OrderItemData item) => string.IsNullOrEmpty(item.GroupUniFlag) ? item.Guid : item.GroupUniFlag;

    /// <summary>
    /// 是否落在菜品上的优惠（单品手动折扣、单品手动减免）
    /// </summary>
    public static bool IsItemManualPromo(PromotionCode promoCode) => promoCode == PromotionCode.ItemManualDiscount || promoCode == PromotionCode.ItemManualCoupon;

    /// <summary>
    /// 菜品扣除已有优惠（不含指定编码）后的应收（实收加回已扣的菜品优惠再扣各优惠）
    /// </summary>
    private decimal ItemRemainAmount(OrderItemData item, params PromotionCode[] excludeCodes)
    {
        // Sums every promo on the item's flag except the excluded codes.
        string flag = ItemPromoFlag(item);
        decimal promo = (ConsumptionPromos ?? new List<ConsumptionPromoData>())
            .Where(t => t.ItemGroupUniFlag == flag && !excludeCodes.Contains(t.PromoCode))
            .Sum(t => t.TotalPromoAmount);
        // The item manual promo is added back because CalcConsumptionAmount already took it out of
        // TotalActualAmount, and the promo sum takes it out again. For example, actual 80 after a
        // 20 manual promo, with promos of 20 and 10 on the flag, gives 80 + 20 - 30 = 70.
        return Math.Max(0, item.TotalActualAmount + item.ItemPromoAmount - promo);
    }

    /// <summary>
    /// 单品手动折扣/减免：选中的每个菜品替换原有的单品手动折扣与减免；
    /// 折扣按折扣率（0 到 10，8 为八折）计算优惠，减免为每个菜品减同一金额（不超过菜品应收）；重算金额
    /// </summary>
    public void SetItemManualDiscount(ManualItemDiscountParamVModel param)
    {
        if (param == null) throw new MessageException("参数错误");
        bool isReduce = param.Type == ManualItemDiscountParamVModel.DiscountType.Reduction;
        // A discount rate may be 0 (free) but must stay below 10. A reduction must be positive.
        if (!isReduce && (param.DiscountOrAmount < 0 || param.DiscountOrAmount >= 10)) throw new MessageException("折扣范围在0到10之间");
        if (isReduce && param.DiscountOrAmount <= 0) throw new MessageException("减免金额必需大于0");
        // Recalculates first so TotalActualAmount and ItemPromoAmount are current before the
        // remaining amounts are read.
        CalcConsumptionAmount();
        var items = GetManualDiscountItems(param.GroupUniFlags);
        if (items.Count == 0) throw new MessageException("请选择要优惠的菜品");
        var promoCode = GetItemManualPromoCode(param.Type);
        ConsumptionPromos ??= new List<ConsumptionPromoData>();
        foreach (var item in items)
        {
            string flag = ItemPromoFlag(item);
            // Both item manual codes are removed, so switching between discount and reduction
            // replaces the earlier promo instead of stacking on it.
            ConsumptionPromos.RemoveAll(t => t.ItemGroupUniFlag == flag && (t.PromoCode == PromotionCode.ItemManualDiscount || t.PromoCode == PromotionCode.ItemManualCoupon));
            // The old manual promo is already removed from the list, but ItemPromoAmount from the
            // last recalculation still adds it back. So an item at 90 after an old 10 discount
            // gives a remain of 100.
            decimal remain = ItemRemainAmount(item);
            // For example, remain 100 at rate 8 gives 20 off. A reduction of 30 on a remain of 25
            // is capped at 25.
            decimal amount = isReduce ? Math.Min(param.DiscountOrAmount, remain) : Round(remain * (10 - param.DiscountOrAmount) / 10m);
            // Zero amounts, such as a rate near 10 or a remain of 0, add no promo row.
            if (amount <= 0) continue;
            ConsumptionPromos.Add(new ConsumptionPromoData
            {
                PromoCode = promoCode,
                PromoType = OrderPromoType.Manual,
                ActivityName = GetPromoName(promoCode),
                ItemGroupUniFlag = flag,
                GroupTag = flag,
                TotalPromoAmount = amount,
                Quantity = item.ItemNum,
                AuthId = param.AuthId,
                AuthName = param.AuthName,
                AuthStaffId = param.AuthId > 0 ? param.AuthId : param.OperatorId,
                ReasonId = param.ReasonId,
                Reason = param.ReasonName
            });
        }
        CalcConsumptionAmount();
    }

    /// <summary>
    /// 取消菜品的单品手动优惠（指定编码），返回取消的条数；重算金额
    /// </summary>
    public int CancelItemManualPromo(List<string> keys, PromotionCode promoCode)
    {
        // Flags come from the matched items and also from the raw keys. This lets rows for items
        // that no longer match, such as returned ones, still be removed by their flag.
        var flags = GetManualDiscountItems(keys).Select(ItemPromoFlag).ToList();
        if (keys != null) flags.AddRange(keys);
        int removed = (ConsumptionPromos ?? new List<ConsumptionPromoData>()).RemoveAll(t => t.PromoCode == promoCode && flags.Contains(t.ItemGroupUniFlag));
        CalcConsumptionAmount();
        return removed;
    }

    #endregion

    #region 整单手动折扣

    /// <summary>
    /// 去掉已有的整单手动折扣与减免并重算，返回整单手动折扣参与的菜品（未退、未赠送且允许手动打折，强制时不限）
    /// 及其扣除其他优惠（抹零除外）后的应收
    /// </summary>
    private List<(OrderItemData item, decimal remain)> RemoveOrderManualDiscountAndGetItems(bool isForce)
    {
        // Removing the old order discounts and recalculating first keeps them out of the remaining
        // amounts used for the new one.
        ConsumptionPromos ??= new List<ConsumptionPromoData>();
        ConsumptionPromos.RemoveAll(t => t.PromoCode == PromotionCode.ManualOrderDiscountRate || t.PromoCode == PromotionCode.ManualOrderDiscountAmount);
        CalcConsumptionAmount();
        // Items with empty DishExtra count as allowed. Only items with config must have
        // IsManualDiscount set, unless isForce is on.
        return OrderItems
            .Where(t => t.IsReturn == 0 && t.FreeType == 0)
            .Where(t => isForce || string.IsNullOrWhiteSpace(t.DishExtra) || t.DishConfig.IsManualDiscount)
            .Select(t => (item: t, remain: ItemRemainAmount(t, PromotionCode.PresentMaling)))
            .ToList();
    }

    /// <summary>
    /// 整单手动折扣/减免：替换原有的整单手动折扣与减免。参与的菜品为未退、未赠送且允许手动打折的菜品
    /// （强制时不限）；折扣按折扣率（0 到 10）对各菜品扣除已有优惠后的应收计算，
    /// 减免金额按各菜品应收比例分摊（最后一个菜品取余数），不超过合计应收。
    /// validateAuthPermission 为 true 时须有授权人（没有时以操作人为授权人）。重算金额
    /// </summary>
    public void SetOrderManualDiscount(ManualOrderDiscountParamVModel param, bool validateAuthPermission = true)
    {
        if (param == null) throw new MessageException("参数错误");
        bool isRate = param.Type == ManualOrderDiscountParamVModel.DiscountType.Rate;
        // Unlike the item discount, a rate of 0 is rejected here.
        if (isRate && (param.DiscountOrAmount <= 0 || param.DiscountOrAmount >= 10)) throw new MessageException("折扣范围在0到10之间");
        if (!isRate && param.DiscountOrAmount <= 0) throw new MessageException("减免金额必需大于0");
        if (validateAuthPermission)
        {
            // When no authorizer is given, the operator becomes the authorizer, and the param
            // object itself is changed.
            if (param.AuthId <= 0 && param.OperatorId > 0)
            {
                param.AuthId = param.OperatorId;
                param.AuthName = param.OperatorName;
            }
            if (param.AuthId <= 0) throw new MessageException("整单折扣需要授权");
        }

        // Items with nothing left are dropped, so they get no share of the reduction.
        var items = RemoveOrderManualDiscountAndGetItems(param.IsForce).Where(t => t.remain > 0).ToList();
        decimal total = items.Sum(t => t.remain);
        if (total <= 0) throw new MessageException("没有可以打折的菜品");
        var promoCode = isRate ? PromotionCode.ManualOrderDiscountRate : PromotionCode.ManualOrderDiscountAmount;
        // For example, a total of 200 at rate 9 gives 20 off. A fixed reduction is capped at the
        // total.
        decimal reduce = isRate ? Round(total * (10 - param.DiscountOrAmount) / 10m) : Math.Min(param.DiscountOrAmount, total);
        decimal left = reduce;
        for (int i = 0; i < items.Count && left > 0; i++)
        {
            var (item, remain) = items[i];
            // Shares are proportional to remain, and the last item takes what is left, so any
            // rounding difference lands there. For example, 30 over remains of 100, 50 and 50
            // gives 15, 7.5 and 7.5. The Min stops an early share from going past what is left.
            decimal amount = i == items.Count - 1 ? left : Math.Min(left, Round(reduce * remain / total));
            if (amount <= 0) continue;
            left -= amount;
            string flag = ItemPromoFlag(item);
            ConsumptionPromos.Add(new ConsumptionPromoData
            {
                PromoCode = promoCode,
                PromoType = OrderPromoType.Manual,
                ActivityName = GetPromoName(promoCode),
                ItemGroupUniFlag = flag,
                GroupTag = flag,
                TotalPromoAmount = amount,
                Quantity = item.ItemNum,
                AuthId = param.AuthId,
                AuthName = param.AuthName,
                AuthStaffId = param.AuthId > 0 ? param.AuthId : param.OperatorId,
                ReasonId = param.ReasonId,
                Reason = param.ReasonName
            });
        }
        CalcConsumptionAmount();
    }

    #endregion

    #region 手动使用营销活动

    /// <summary>
    /// 营销活动的优惠设置（取自活动商品映射的 config_json，整单类活动取自活动的 reward_config）：
    /// Discount 折扣率（0 到 10），Price 特价，FullAmount 满额门槛，ReduceAmount 满减金额
    /// </summary>
    private class ActivityRewardValue
    {
        /// <summary>
        /// Newtonsoft matches JSON keys to these names without regard to case.
        /// </summary>
        public decimal Discount { get; set; }
        public decimal Price { get; set; }
        public decimal FullAmount { get; set; }
        public decimal ReduceAmount { get; set; }

        public static ActivityRewardValue Parse(string json)
        {
            // Blank text, a JSON null or malformed JSON all give a zero value, which callers treat
            // as no reward instead of an error. Only JsonException is caught.
            if (string.IsNullOrWhiteSpace(json)) return new ActivityRewardValue();
            try
            {
                return JsonConvert.DeserializeObject<ActivityRewardValue>(json) ?? new ActivityRewardValue();
            }
            catch (JsonException)
            {
                return new ActivityRewardValue();
            }
        }
    }

    /// <summary>
    /// 手动使用营销活动：检查活动可参与，替换该活动原有的优惠，按活动类型给参与的菜品计算优惠并重算金额。
    /// 折扣类（折扣、类别折、会员日）按映射的折扣率；特价类（单菜特价、指定促销价、会员价）按映射的特价；
    /// 整单满减满足门槛时按满减金额按菜品应收比例分摊；整单满折满足门槛时按折扣率。返回优惠合计
    /// </summary>
    /// <param name="activity">活动</param>
    /// <param name="equitiesCardId">使用的权益卡（权益卡活动须与活动所属的权益卡一致）</param>
    public decimal ApplyManualPromoActivity(PromoBaseActivityDataVModel activity, long equitiesCardId = 0)
    {
        if (activity == null) throw new MessageException("促销活动不存在");
        // The card is compared only when both the activity and the caller give a nonzero card.
        if (activity.EquitiesCardId > 0 && equitiesCardId > 0 && activity.EquitiesCardId != equitiesCardId) throw new MessageException("权益卡与活动不匹配");
        ConsumptionPromos ??= new List<ConsumptionPromoData>();
        // Rows are removed by ActivityId, so applying the activity again replaces its earlier
        // promos.
        ConsumptionPromos.RemoveAll(t => t.ActivityId == activity.Id);
        CalcConsumptionAmount();
        // Eligibility is checked after the old rows are removed and the totals are recalculated,
        // and the returned reason becomes the error message.
        if (!CheckCanUseActivityPromo(this, activity, out var reason)) throw new MessageException(reason);

        // Gifted items are skipped. Remain leaves out round-off, and items with nothing left are
        // dropped.
        var items = GetActivityItems(activity)
            .Where(t => t.FreeType == 0)
            .Select(t => (item: t, remain: ItemRemainAmount(t, PromotionCode.PresentMaling)))
            .Where(t => t.remain > 0)
            .ToList();
        ActivityRewardValue ItemValue(OrderItemData item)
        {
            // A dish mapping wins over a category mapping. A dish mapping with SpecId of 0 or less
            // fits any spec.
            var map = activity.DishConfigs.FirstOrDefault(m => m.DataType == (int)DataType.Dish && m.DataId == item.ItemId && (m.SpecId <= 0 || m.SpecId == item.SpecId))
                ?? activity.DishConfigs.FirstOrDefault(m => m.DataType == (int)DataType.Category && m.DataId == item.ItemTypeId);
            var value = ActivityRewardValue.Parse(map?.ConfigJson);
            // If the mapping gives neither a discount nor a price, the activity-level reward
            // config is used instead.
            return value.Discount > 0 || value.Price > 0 ? value : ActivityRewardValue.Parse(activity.Activity?.RewardConfig);
        }

        var amounts = new List<(OrderItemData item, decimal amount)>();
        var orderValue = ActivityRewardValue.Parse(activity.Activity?.RewardConfig);
        // The sum of remains is the base for thresholds and for proportional splits.
        decimal total = items.Sum(t => t.remain);
        switch (activity)
        {
            case PromoActivityFullReduceVModel:
                // For example, with a threshold of 100 and 20 off, a total of 150 qualifies, and
                // the 20 is split by remain as in the order discount, with the last item taking
                // the rest.
                if (orderValue.ReduceAmount <= 0 || total < orderValue.FullAmount) throw new MessageException($"未满{orderValue.FullAmount:0.##}元，不能参与活动");
                decimal reduce = Math.Min(orderValue.ReduceAmount, total), left = reduce;
                for (int i = 0; i < items.Count && left > 0; i++)
                {
                    // Zero shares are kept here and filtered out later with the rest.
                    decimal amount = i == items.Count - 1 ? left : Math.Min(left, Round(reduce * items[i].remain / total));
                    left -= amount;
                    amounts.Add((items[i].item, amount));
                }
                break;
            case PromoActivityOrderDiscountVModel:
                // An invalid rate and a missed threshold both raise the same threshold message.
                if (orderValue.Discount <= 0 || orderValue.Discount >= 10 || total < orderValue.FullAmount) throw new MessageException($"未满{orderValue.FullAmount:0.##}元，不能参与活动");
                // For example, remain 50 at rate 8.5 gives 7.5 off.
                amounts.AddRange(items.Select(t => (t.item, Round(t.remain * (10 - orderValue.Discount) / 10m))));
                break;
            case PromoActivitySpecialVModel:
                foreach (var (item, remain) in items)
                {
                    var value = ItemValue(item);
                    // The special price must be positive and below the list price. For example,
                    // price 30, special 25 and quantity 2 give 10 off, capped at remain.
                    if (value.Price <= 0 || value.Price >= item.ItemPrice) continue;
                    amounts.Add((item, Math.Min(remain, Round((item.ItemPrice - value.Price) * item.ItemNum))));
                }
                break;
            default:
                foreach (var (item, remain) in items)
                {
                    var value = ItemValue(item);
                    // When a mapping has both values, the special price is used before the
                    // discount rate.
                    if (value.Price > 0 && value.Price < item.ItemPrice)
                    {
                        amounts.Add((item, Math.Min(remain, Round((item.ItemPrice - value.Price) * item.ItemNum))));
                    }
                    else if (value.Discount > 0 && value.Discount < 10)
                    {
                        amounts.Add((item, Round(remain * (10 - value.Discount) / 10m)));
                    }
                }
                break;
        }
        // Items with zero amounts get no promo rows. If none are left, an error is raised.
        amounts = amounts.Where(t => t.amount > 0).ToList();
        if (amounts.Count == 0) throw new MessageException("没有可以优惠的商品");
        foreach (var (item, amount) in amounts)
        {
            string flag = ItemPromoFlag(item);
            ConsumptionPromos.Add(new ConsumptionPromoData
            {
                ActivityId = activity.Id,
                PromoId = activity.Id,
                ActivityName = activity.Name,
                PromoCode = activity.PromoCode,
                PromoType = OrderPromoType.PromoActivity,
                ItemGroupUniFlag = flag,
                GroupTag = flag,
                TotalPromoAmount = amount,
                Quantity = item.ItemNum,
                EquitiesCardId = activity.EquitiesCardId
            });
        }
        CalcConsumptionAmount();
        // The return value is the sum of the rows just added, not the bill's total promos.
        return amounts.Sum(t => t.amount);
    }

    #endregion

    #region 开票

    /// <summary>
    /// 可开票金额：成功支付的实收（减去已退）合计，不超过应收；
    /// isExclude 为 true 时不计指定支付方式的支付（如一卡平台支付的金额由平台开票）
    /// </summary>
    /// <param name="paymentPatternType">支付方式</param>
    /// <param name="isExclude">是否排除该支付方式</param>
    public decimal GetInvoiceAmount(PaymentPatternType paymentPatternType, bool isExclude = false)
    {
        // Recalculates so NeedPayAmount reflects the current items and promos.
        CalcConsumptionAmount();
        decimal amount = (Pays ?? new List<ConsumptionPayVModel>())
            .Where(t => t.Pay != null && t.Pay.IsSuccessPay)
            .Where(t => !isExclude || t.Pay.PaymentPatternType != paymentPatternType)
            .Sum(t => Math.Max(0, t.Pay.PaidIncomeAmount - t.Pay.RefundAmount));
        // The result never goes above the amount due and never below 0.
        return Math.Max(0, Math.Min(amount, NeedPayAmount));
    }

    #endregion
}
