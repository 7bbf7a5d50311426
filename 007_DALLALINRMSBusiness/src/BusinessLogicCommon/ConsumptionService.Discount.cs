/*
 * Applies and removes manual item-level and whole-order discounts or reductions, applies promotion
 * activities by hand (including member price and member day), and cancels round-off, member price
 * and member day promos, all on the in-memory OrderLogic of the current consumption. Each public
 * method first changes OrderLogic, either through its set, cancel or apply calls or by removing
 * entries from ConsumptionPromos and calling CalcConsumptionAmount. It then passes to
 * SavePromoChangeAsync. That method always saves the shop cart. Unless the change touched only
 * shop-cart items, it also saves the consumption and writes an operation log in one transaction.
 * Log text is built from item and activity names taken around the change.
 */
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：单品与整单手动折扣/减免、手动使用营销活动（含会员价、会员日）、取消优惠（抹零、会员价、会员日）
    /// </summary>
    public partial class ConsumptionService
    {
        #region 单品手动折扣

        /// <summary>
        /// 单品手动折扣/减免：选中菜品替换原有的单品手动优惠，重算后保存（只有购物车菜品时只保存购物车），记录操作日志
        /// </summary>
        public async Task SetItemManualDiscount(ManualItemDiscountParamVModel param)
        {
            if (param == null) throw new MessageException("参数错误");
            // The selected items are fetched before the discount is applied; their names go into
            // the log text and their IsShopCart flags decide whether only the cart is saved.
            var items = OrderLogic.GetManualDiscountItems(param.GroupUniFlags);
            OrderLogic.SetItemManualDiscount(param);
            bool isReduce = param.Type == ManualItemDiscountParamVModel.DiscountType.Reduction;
            // Item names are joined with "、", so two items A and B become "A、B".
            string names = string.Join("、", items.Select(t => t.ItemName));
            // The 0.## format drops trailing zeros, e.g. 8.50 prints as 8.5 and 9.00 as 9; a
            // reduction is logged as yuan per portion, any other type as a 折 rate.
            string content = isReduce
                ? $"单品减免：{names}，每份减{param.DiscountOrAmount:0.##}元，原因：{param.ReasonName}"
                : $"单品折扣：{names}，{param.DiscountOrAmount:0.##}折，原因：{param.ReasonName}";
            // All returns true on an empty list, so when no selected item is found only the cart
            // is saved and no log is written.
            await SavePromoChangeAsync(items.All(t => t.IsShopCart), isReduce ? LogOperationType.SingleItemReduce : LogOperationType.SingleItemDiscount, isReduce ? "单品减免" : "单品折扣", content, param);
        }

        /// <summary>
        /// 取消单品手动折扣
        /// </summary>
        /// <param name="keys">菜品键（菜品组标识、条目标识或条目Id）</param>
        public async Task CancelManualItemDiscount(List<string> keys)
        {
            await CancelItemManualPromoAsync(keys, PromotionCode.ItemManualDiscount, "取消单品折扣");
        }

        /// <summary>
        /// 取消一个菜品的单品手动折扣
        /// </summary>
        /// <param name="key">菜品键（菜品组标识、条目标识或条目Id）</param>
        public async Task CancelManualItemDiscount(string key)
        {
            // A single key is wrapped in a list so it follows the same validation and save path as
            // a batch.
            await CancelManualItemDiscount(new List<string> { key });
        }

        /// <summary>
        /// 取消单品手动减免
        /// </summary>
        /// <param name="keys">菜品键（菜品组标识、条目标识或条目Id）</param>
        public async Task CancelManualItemReduce(List<string> keys)
        {
            await CancelItemManualPromoAsync(keys, PromotionCode.ItemManualCoupon, "取消单品减免");
        }

        /// <summary>
        /// 取消一个菜品的单品手动减免
        /// </summary>
        /// <param name="key">菜品键（菜品组标识、条目标识或条目Id）</param>
        public async Task CancelManualItemReduce(string key)
        {
            await CancelManualItemReduce(new List<string> { key });
        }

        /// <summary>
        /// Shared by both cancel paths; promoCode selects which manual item promo is removed and
        /// which log type is used.
        /// </summary>
        private async Task CancelItemManualPromoAsync(List<string> keys, PromotionCode promoCode, string operationName)
        {
            // An empty selection is rejected before OrderLogic is touched.
            if (keys == null || keys.Count == 0) throw new MessageException("请选择菜品");
            var items = OrderLogic.GetManualDiscountItems(keys);
            // When nothing was removed, the error names the promo through GetPromoName, and
            // nothing is saved.
            int removed = OrderLogic.CancelItemManualPromo(keys, promoCode);
            if (removed == 0) throw new MessageException($"菜品没有{ConsumptionLogic.GetPromoName(promoCode)}");
            // Unlike SetItemManualDiscount, this checks items.Count > 0, so if no item is found
            // the consumption is saved and logged. Any code other than ItemManualDiscount is
            // logged as CancelSingleItemReduce.
            await SavePromoChangeAsync(items.Count > 0 && items.All(t => t.IsShopCart), promoCode == PromotionCode.ItemManualDiscount ? LogOperationType.CancelSingleItemDiscount : LogOperationType.CancelSingleItemReduce, operationName,
                $"{operationName}：{string.Join("、", items.Select(t => t.ItemName))}", null);
        }

        #endregion

        #region 整单手动折扣

        /// <summary>
        /// 整单手动折扣/减免：替换原有的整单手动优惠，重算后保存消费单，记录操作日志
        /// </summary>
        public async Task SetOrderManualDiscount(ManualOrderDiscountParamVModel param)
        {
            if (param == null) throw new MessageException("参数错误");
            OrderLogic.SetOrderManualDiscount(param);
            // Any type other than Rate is logged as a yuan reduction.
            bool isRate = param.Type == ManualOrderDiscountParamVModel.DiscountType.Rate;
            string content = isRate
                ? $"整单折扣：{param.DiscountOrAmount:0.##}折，原因：{param.ReasonName}"
                : $"整单减免：{param.DiscountOrAmount:0.##}元，原因：{param.ReasonName}";
            // Whole-order changes always pass false, so the consumption is always saved and
            // logged.
            await SavePromoChangeAsync(false, isRate ? LogOperationType.WholeOrderDiscount : LogOperationType.WholeOrderReduce, isRate ? "整单折扣" : "整单减免", content, param);
        }

        /// <summary>
        /// 取消整单手动折扣与减免并保存
        /// </summary>
        public async Task CancelWholeOrderManualDiscount()
        {
            // Rate and amount whole-order promos are removed in one pass; the error is raised only
            // when neither existed.
            int removed = OrderLogic.ConsumptionPromos.RemoveAll(t => t.PromoCode == PromotionCode.ManualOrderDiscountRate || t.PromoCode == PromotionCode.ManualOrderDiscountAmount);
            if (removed == 0) throw new MessageException("订单没有整单折扣");
            // The amounts are recalculated before saving so the stored totals no longer include
            // the removed promos.
            OrderLogic.CalcConsumptionAmount();
            await SavePromoChangeAsync(false, LogOperationType.CancelWholeOrderDiscount, "取消整单折扣", "取消整单折扣", null);
        }

        #endregion

        #region 取消优惠

        /// <summary>
        /// 取消抹零优惠并保存
        /// </summary>
        public async Task ClearAutoRoundOffPromo()
        {
            await ClearPromoByCodeAsync(PromotionCode.PresentMaling, LogOperationType.ManualRoundOff, "取消抹零");
        }

        /// <summary>
        /// 取消会员日优惠并保存
        /// </summary>
        public async Task ClearMemberDayActivity()
        {
            // Member day and member price cancellations share the ClearMemberActivity log type and
            // differ only in operationName.
            await ClearPromoByCodeAsync(PromotionCode.MemberDay, LogOperationType.ClearMemberActivity, "取消会员日");
        }

        /// <summary>
        /// 取消会员价优惠并保存
        /// </summary>
        public async Task ClearMemberPriceActivity()
        {
            await ClearPromoByCodeAsync(PromotionCode.MemberPrice, LogOperationType.ClearMemberActivity, "取消会员价");
        }

        /// <summary>
        /// Unlike the cancel methods above, this returns quietly without saving when the order has
        /// no promo with this code.
        /// </summary>
        private async Task ClearPromoByCodeAsync(PromotionCode promoCode, LogOperationType operationType, string operationName)
        {
            int removed = OrderLogic.ConsumptionPromos.RemoveAll(t => t.PromoCode == promoCode);
            if (removed == 0) return;
            OrderLogic.CalcConsumptionAmount();
            await SavePromoChangeAsync(false, operationType, operationName, operationName, null);
        }

        #endregion

        #region 手动使用营销活动

        /// <summary>
        /// 手动使用营销活动（权益卡活动传使用的权益卡）：替换该活动原有的优惠，重算后保存消费单并记录操作日志
        /// </summary>
        public async Task ManualUsePromoActivity(long activityId, MemberEquitiesCardVModel equitiesCard = null)
        {
            // A null activity list, an unknown id, or an entry that is not a
            // PromoBaseActivityDataVModel all end in the same "does not exist" error.
            var activity = OrderLogic.TotalPromoActivites?.FirstOrDefault(t => t.Id == activityId) as PromoBaseActivityDataVModel;
            if (activity == null) throw new MessageException("促销活动不存在");
            // An activity tied to an equities card needs either the card passed in or a member
            // already logged in on the order.
            if (activity.EquitiesCardId > 0 && equitiesCard == null && OrderLogic.CardInfo == null) throw new MessageException("请先登录会员");
            // When no card is passed, 0 is sent as the card id. The returned discount amount is
            // only used in the log text.
            decimal amount = OrderLogic.ApplyManualPromoActivity(activity, equitiesCard?.EquitiesCardId ?? 0);
            string content = $"使用活动：{activity.Name}，优惠{amount:0.##}元" + (equitiesCard == null ? string.Empty : $"，权益卡：{equitiesCard.EquitiesName}");
            await SavePromoChangeAsync(false, LogOperationType.AddPromotionActivity, "使用活动", content, null);
        }

        /// <summary>
        /// 手动使用会员日活动（活动Id为 0 时取第一个可参与的会员日活动），需登录会员
        /// </summary>
        public async Task ManualUseMemberDayActivity(long activityId)
        {
            await ManualUseMemberActivityAsync(activityId, PromotionCode.MemberDay);
        }

        /// <summary>
        /// 手动使用会员价活动（活动Id为 0 时取第一个可参与的会员价活动），需登录会员
        /// </summary>
        public async Task ManualUseMemberPriceActivity(long activityId)
        {
            await ManualUseMemberActivityAsync(activityId, PromotionCode.MemberPrice);
        }

        private async Task ManualUseMemberActivityAsync(long activityId, PromotionCode promoCode)
        {
            // The promo name is used in every error and log message.
            string name = ConsumptionLogic.GetPromoName(promoCode);
            if (OrderLogic.CardInfo == null) throw new MessageException($"请先登录会员再使用{name}");
            // An activityId of 0 or less matches every activity with this promo code.
            var activities = (OrderLogic.TotalPromoActivites ?? new List<PromoBaseVModel>())
                .Where(t => t.PromoCode == promoCode && (activityId <= 0 || t.Id == activityId))
                .OfType<PromoBaseActivityDataVModel>()
                .ToList();
            // The first activity that passes CheckCanUseActivityPromo is preferred. If none
            // passes, the first match is applied anyway. E.g. with two member-day activities where
            // only the second passes the check, the second is used.
            var activity = activities.FirstOrDefault(t => ConsumptionLogic.CheckCanUseActivityPromo(OrderLogic, t, out _)) ?? activities.FirstOrDefault();
            if (activity == null) throw new MessageException($"没有{name}活动");
            decimal amount = OrderLogic.ApplyManualPromoActivity(activity);
            await SavePromoChangeAsync(false, LogOperationType.AddPromotionActivity, "使用" + name, $"使用{name}：{activity.Name}，优惠{amount:0.##}元", null);
        }

        #endregion

        #region 保存

        /// <summary>
        /// 保存优惠的修改：只涉及购物车菜品时只保存购物车；否则保存消费单并记录操作日志（操作人、授权人取自参数，没有时操作人为当前登录人）
        /// </summary>
        private async Task SavePromoChangeAsync(bool onlyShopCart, LogOperationType operationType, string operationName, string content, OrderOperateParamVModel param)
        {
            // The cart is saved on every path, before any consumption save.
            await SaveShopCartAsync();
            if (onlyShopCart) return;
            // The operator comes from param only when OperatorId > 0. Otherwise the current user's
            // StaffId is used, or 0 when there is no context. The name follows the same test, so
            // the id and name always come from the same source.
            long operatorId = param?.OperatorId > 0 ? param.OperatorId : ServiceContext.Current?.User?.StaffId ?? 0;
            string operatorName = param?.OperatorId > 0 ? param.OperatorName : ServiceContext.Current?.User?.DisplayName;
            var db = Db;
            // Saving the consumption and writing the log share one transaction, so either both are
            // stored or neither is.
            var result = await db.UseTranAsync(async () =>
            {
                await ConsumptionDbMapper.SaveAsync(db, OrderLogic, operatorId, operatorName);
                await AddOperationLogAsync(db, OrderLogic.Consumption, operationType, operationName, content,
                    operatorId, operatorName, param?.AuthId ?? 0, param?.AuthName);
            });
            // A failed transaction surfaces as a MessageException prefixed with operationName.
            if (!result.IsSuccess) throw new MessageException(operationName + "失败：" + result.ErrorMessage);
        }

        #endregion
    }
}
