/*
 * Manages member coupons on the consumption and deduction-coupon payments. SaveCoupons keeps the
 * member's usable coupons in OrderLogic and in the BusinessExtra JSON column.
 * GetMemberCouponsAsync reloads them from that column when memory is empty. UseCoupons turns each
 * chosen coupon into per-item ConsumptionPromoData entries through AddCouponPromos, then persists
 * the whole logic with SaveLogicAsync; RefundCoupons removes those promos again.
 * DeductionCouponPay records a payment through NewPayData and SavePayAsync instead of adding a
 * promo.
 */
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：会员优惠券（保存可用券、使用与取消使用）与抵扣券支付
    /// </summary>
    public partial class ConsumptionService
    {
        /// <summary>
        /// 会员可用券在消费单 BusinessExtra json 中的键
        /// </summary>
        private const string MemberCouponsKey = "MemberCoupons";

        /// <summary>
        /// Used for both writing and reading the coupon list, so BaseCouponVModelJsonConverter is
        /// applied in both directions; null properties are left out of the stored JSON.
        /// </summary>
        private static readonly JsonSerializer CouponSerializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new BaseCouponVModelJsonConverter() }
        });

        #region 会员优惠券

        /// <summary>
        /// 保存登录会员的可用券：写入订单（选券界面按它列出），并存入消费单 BusinessExtra（保留其中其他信息）
        /// </summary>
        public async Task SaveCoupons(List<BaseCouponVModel> coupons)
        {
            // A null list is stored as empty, so later reads find an empty array rather than a
            // missing key.
            OrderLogic.MemberCoupons = coupons ?? new List<BaseCouponVModel>();
            long cid = OrderLogic.Consumption.Id;
            var db = Db;
            // The stored BusinessExtra is read back and only its MemberCoupons key is replaced, so
            // the other keys in the JSON are kept.
            var current = await db.Queryable<PosConsumptionInfo>().Where(t => t.Id == cid).Select(t => t.BusinessExtra).FirstAsync();
            // Empty text, malformed text, or JSON that is not an object starts a fresh object.
            var obj = ParseJObject(current) ?? new JObject();
            obj[MemberCouponsKey] = JArray.FromObject(OrderLogic.MemberCoupons, CouponSerializer);
            string extra = obj.ToString(Formatting.None);
            await db.Updateable<PosConsumptionInfo>().SetColumns(t => new PosConsumptionInfo { BusinessExtra = extra }).Where(t => t.Id == cid).ExecuteCommandAsync();
        }

        /// <summary>
        /// 会员可用券：订单中没有时从消费单 BusinessExtra 读出
        /// </summary>
        private async Task<List<BaseCouponVModel>> GetMemberCouponsAsync()
        {
            // An empty in-memory list counts as absent, so every call with no coupons queries the
            // database again.
            if (OrderLogic.MemberCoupons != null && OrderLogic.MemberCoupons.Count > 0)
            {
                return OrderLogic.MemberCoupons;
            }
            long cid = OrderLogic.Consumption.Id;
            var current = await Db.Queryable<PosConsumptionInfo>().Where(t => t.Id == cid).Select(t => t.BusinessExtra).FirstAsync();
            var token = ParseJObject(current)?[MemberCouponsKey];
            // A missing key, a non-array value or a null deserialization result all produce an
            // empty list, which is then cached in OrderLogic.
            OrderLogic.MemberCoupons = token is JArray array
                ? array.ToObject<List<BaseCouponVModel>>(CouponSerializer) ?? new List<BaseCouponVModel>()
                : new List<BaseCouponVModel>();
            return OrderLogic.MemberCoupons;
        }

        private static JObject ParseJObject(string json)
        {
            // Returns null for blank input, for malformed JSON and for valid JSON whose root is
            // not an object (e.g. an array), so callers only need a null check.
            if (json.IsNullOrWhiteSpace()) return null;
            try
            {
                return JToken.Parse(json) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// 使用优惠券：每张券替换其原有的券优惠，使用张数为 0 时取消使用；
        /// 代金券按面额×张数（每满额可用时不超过满足的份数）按菜品应收比例分摊，折扣券按折扣对各菜品应收计算，须达到门槛金额；
        /// 重算并保存消费单
        /// </summary>
        public async Task UseCoupons(List<UseCouponParamVModel> coupons)
        {
            if (coupons == null || coupons.Count == 0) throw new MessageException("请选择优惠券");
            var memberCoupons = await GetMemberCouponsAsync();
            foreach (var param in coupons)
            {
                // Coupons are matched by CouponId first and then by Id, so the caller may pass
                // either identifier.
                var coupon = memberCoupons.FirstOrDefault(t => t.CouponId == param.CouponId)
                    ?? memberCoupons.FirstOrDefault(t => t.Id == param.CouponId)
                    ?? throw new MessageException("优惠券不存在，请重新查询会员券");
                // This coupon's existing promos are removed and amounts recalculated before new
                // ones are added. CouponItemRemain therefore sees each item without the coupon's
                // earlier discount, and a UsedNum of 0 simply cancels the coupon.
                OrderLogic.ConsumptionPromos.RemoveAll(t => IsCouponPromo(t) && t.CouponId == coupon.CouponId);
                OrderLogic.CalcConsumptionAmount();
                if (param.UsedNum <= 0)
                {
                    continue;
                }
                // A default EndTime skips the expiry check, and a TotalNum of 0 skips the
                // remaining-uses check.
                if (coupon.EndTime != default && coupon.EndTime < DateTime.Now) throw new MessageException("优惠券已过期");
                if (coupon.TotalNum > 0 && param.UsedNum > coupon.UnusedNum) throw new MessageException($"优惠券可用次数不足，剩余{coupon.UnusedNum}次");
                AddCouponPromos(coupon, param.UsedNum);
            }
            // One final recalculation and a single save cover every coupon in the list.
            OrderLogic.CalcConsumptionAmount();
            await SaveLogicAsync("使用优惠券失败");
        }

        /// <summary>
        /// 退回（取消使用）订单上的全部优惠券，重算并保存消费单
        /// </summary>
        public async Task RefundCoupons()
        {
            // Amounts are always recalculated, but nothing is saved when no coupon promo was
            // present.
            int removed = OrderLogic.ConsumptionPromos.RemoveAll(IsCouponPromo);
            OrderLogic.CalcConsumptionAmount();
            if (removed > 0)
            {
                await SaveLogicAsync("退回优惠券失败");
            }
        }

        private static bool IsCouponPromo(ConsumptionPromoData promo)
        {
            // Both plain and member coupon promos count, matching the two types that
            // AddCouponPromo can create.
            return promo.PromoType == OrderPromoType.Coupon || promo.PromoType == OrderPromoType.MemberCoupon;
        }

        /// <summary>
        /// 按券种计算券优惠，分摊到菜品加入优惠
        /// </summary>
        private void AddCouponPromos(BaseCouponVModel coupon, int usedNum)
        {
            // Only items that are not returned, not free, not still in the shopping cart and have
            // a positive remaining receivable take part.
            var items = OrderLogic.OrderItems
                .Where(t => t.IsReturn == 0 && t.FreeType == 0 && !t.IsShopCart)
                .Select(t => (item: t, remain: CouponItemRemain(t)))
                .Where(t => t.remain > 0)
                .ToList();
            // total serves both as the threshold base and as the denominator for proportional
            // sharing.
            decimal total = items.Sum(t => t.remain);
            if (total <= 0) throw new MessageException("没有可以使用优惠券的菜品");

            switch (coupon)
            {
                case VoucherCouponVModel voucher:
                    {
                        var rule = voucher.PromoRuleVm ?? throw new MessageException("代金券规则错误");
                        int num = usedNum;
                        // Threshold example with SatisfyAmount 100 and total 250: a coupon usable
                        // once per threshold allows at most 2 uses, while the SatisfyAmount type
                        // is capped at 1. A total below 100 throws.
                        if (rule.SatisfyAmount > 0)
                        {
                            if (total < rule.SatisfyAmount) throw new MessageException($"消费满{rule.SatisfyAmount:0.##}元可用");
                            if (rule.PreferentialType == CouponPreferentialType.SatisfyAmount) num = Math.Min(num, 1);
                            else num = Math.Min(num, (int)Math.Floor(total / rule.SatisfyAmount));
                        }
                        // The reduction is capped at total, so the coupon never discounts more
                        // than the items' combined remaining receivable.
                        decimal reduce = Math.Min(rule.PreferentialAmount * num, total);
                        decimal left = reduce;
                        for (int i = 0; i < items.Count && left > 0; i++)
                        {
                            var (item, remain) = items[i];
                            // Each item gets a rounded proportional share, and the last item takes
                            // whatever is left, so the parts add up exactly to reduce. Example:
                            // reduce 30 over items of 60 and 40 (total 100) gives 18, then 12.
                            decimal amount = i == items.Count - 1 ? left : Math.Min(left, ConsumptionLogic.Round(reduce * remain / total));
                            if (amount <= 0) continue;
                            left -= amount;
                            AddCouponPromo(coupon, item, amount, num);
                        }
                        break;
                    }
                case DiscountCouponVModel discount:
                    {
                        var rule = discount.PromoRuleVm ?? throw new MessageException("折扣券规则错误");
                        // PreferentialDiscount is on a scale of 0 to 10, where 8 means paying 80%.
                        // An item with 50 remaining therefore gets a promo of 50 × (10 − 8) / 10 =
                        // 10.
                        if (rule.PreferentialDiscount <= 0 || rule.PreferentialDiscount >= 10) throw new MessageException("折扣券折扣错误");
                        if (rule.SatisfyAmount > 0 && total < rule.SatisfyAmount) throw new MessageException($"消费满{rule.SatisfyAmount:0.##}元可用");
                        foreach (var (item, remain) in items)
                        {
                            decimal amount = ConsumptionLogic.Round(remain * (10 - rule.PreferentialDiscount) / 10m);
                            // Discount-coupon promos always record a use count of 1 per item.
                            if (amount > 0) AddCouponPromo(coupon, item, amount, 1);
                        }
                        break;
                    }
                default:
                    // Any coupon that is neither a voucher nor a discount coupon is rejected here.
                    throw new MessageException("该券种须按适用菜品使用，本单不能直接使用");
            }
        }

        private void AddCouponPromo(BaseCouponVModel coupon, OrderItemData item, decimal amount, int num)
        {
            // The item's group flag, or its Guid when the flag is empty, keys the promo to the
            // item; CouponItemRemain looks promos up by the same key.
            string flag = string.IsNullOrEmpty(item.GroupUniFlag) ? item.Guid : item.GroupUniFlag;
            // A coupon with a MemberId greater than 0 is recorded as a member coupon; otherwise it
            // is recorded as a plain coupon.
            var promoType = coupon.MemberId > 0 ? OrderPromoType.MemberCoupon : OrderPromoType.Coupon;
            var promoCode = coupon.MemberId > 0 ? PromotionCode.MemberCoupon : PromotionCode.Coupon;
            var user = ServiceContext.Current?.User;
            OrderLogic.ConsumptionPromos.Add(new ConsumptionPromoData
            {
                PromoCode = promoCode,
                PromoType = promoType,
                ActivityName = ConsumptionLogic.GetPromoName(promoCode),
                PromoId = coupon.Id,
                CouponId = coupon.CouponId,
                CouponNo = coupon.CouponNo,
                CouponType = (int)coupon.CouponType,
                CurrentUseNum = num,
                ItemGroupUniFlag = flag,
                GroupTag = flag,
                TotalPromoAmount = amount,
                Quantity = item.ItemNum,
                AuthStaffId = user?.StaffId ?? 0
            });
        }

        /// <summary>
        /// 菜品扣除已有优惠后的应收
        /// </summary>
        private decimal CouponItemRemain(OrderItemData item)
        {
            string flag = string.IsNullOrEmpty(item.GroupUniFlag) ? item.Guid : item.GroupUniFlag;
            decimal promo = OrderLogic.ConsumptionPromos.Where(t => t.ItemGroupUniFlag == flag).Sum(t => t.TotalPromoAmount);
            // Adds ItemPromoAmount back to TotalActualAmount, subtracts every promo keyed to the
            // item and floors the result at 0; e.g. actual 40, item promo 10 and existing promos
            // 15 give 35.
            return Math.Max(0, item.TotalActualAmount + item.ItemPromoAmount - promo);
        }

        /// <summary>
        /// 金额逻辑写回数据库（消费单、订单、菜品、费用、优惠）
        /// </summary>
        private async Task SaveLogicAsync(string failMessage)
        {
            var user = ServiceContext.Current?.User;
            var db = Db;
            var result = await db.UseTranAsync(async () => await ConsumptionDbMapper.SaveAsync(db, OrderLogic, user?.StaffId ?? 0, user?.DisplayName));
            if (!result.IsSuccess)
            {
                // The caller has already changed the in-memory promos, and
                // ThenRefreshConsumptionAsync is awaited before the failure message and database
                // error are thrown.
                await ThenRefreshConsumptionAsync();
                throw new MessageException(failMessage + "：" + result.ErrorMessage);
            }
        }

        #endregion

        #region 抵扣券支付

        /// <summary>
        /// 抵扣券支付：抵扣金额为券面额×使用张数（不超过待付金额），券的实收金额×张数计入收入；
        /// 券须启用且在有效期内；支付记录保存券信息与使用张数
        /// </summary>
        public async Task DeductionCouponPay(DeductionCouponPayParamVModel param, BiPaymentPatternInfo payment = null)
        {
            var coupon = param?.CouponInfo ?? throw new MessageException("请选择抵扣券");
            if (param.UsedCouponNum <= 0) throw new MessageException("请选择使用券数量");
            if (coupon.CouponStatus != 1) throw new MessageException("抵扣券未启用");
            var now = DateTime.Now;
            // The end date is inclusive: a coupon stays valid until midnight after its EndDate. A
            // default BeginDate or EndDate skips that bound.
            if ((coupon.BeginDate != default && coupon.BeginDate > now) || (coupon.EndDate != default && coupon.EndDate.Date.AddDays(1) <= now))
            {
                throw new MessageException("抵扣券不在有效期内");
            }
            decimal faceValue = coupon.BasicConfig?.FaceValue ?? 0;
            decimal cost = coupon.BasicConfig?.CouponCost ?? 0;
            // A positive Amount from the caller overrides the face value, so a coupon without a
            // face value is accepted only when Amount is given.
            if (faceValue <= 0 && param.Amount <= 0) throw new MessageException("抵扣券面额错误");
            OrderLogic.CalcConsumptionAmount();
            if (OrderLogic.TotalObligationAmount <= 0) throw new MessageException("订单已付清，不需要再用券");

            // Example: face 50, cost 30, 2 coupons and 80 owed give deduct 100, paid 80 and income
            // min(60, 80) = 60.
            decimal deduct = param.Amount > 0 ? param.Amount : faceValue * param.UsedCouponNum;
            decimal paid = Math.Min(deduct, OrderLogic.TotalObligationAmount);
            decimal income = Math.Min(cost * param.UsedCouponNum, paid);
            var pay = NewPayData(payment ?? FindPayment(PaymentPatternType.DeductionCouponPay), PaymentPatternType.DeductionCouponPay, "抵扣券", paid, param.OperatorId, param.OperatorName);
            // Income and principal are overwritten with the coupon cost rather than the deducted
            // amount, so the difference is not counted as income.
            pay.PaidIncomeAmount = income;
            pay.PrincipalPaidAmount = income;
            pay.CouponId = coupon.DeductionCouponId;
            pay.CouponName = coupon.CouponName;
            pay.CouponType = coupon.CouponType;
            pay.CouponCounts = param.UsedCouponNum;
            pay.CouponFaceAmount = faceValue * param.UsedCouponNum;
            pay.CouponCostPrice = cost;
            pay.CouponCostAmount = cost * param.UsedCouponNum;
            pay.AuthId = param.AuthId;
            pay.AuthName = param.AuthName;
            pay.CouponExtraVm = new CouponPayExtraVModel { CouponInfo = coupon, UsedCouponNum = param.UsedCouponNum };
            await SavePayAsync(pay);
        }

        #endregion
    }
}
