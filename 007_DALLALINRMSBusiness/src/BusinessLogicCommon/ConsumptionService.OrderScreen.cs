/*
 * Applies order-screen edits to the in-memory OrderLogic and then saves them. Most edit methods
 * change OrderLogic first and then persist through SaveChangesAsync. They pass true only when
 * every touched item is still in the shopping cart, and the weight change saves only the cart.
 * Refresh rebuilds OrderLogic from the database and can carry over cart items, member coupons and
 * card info. The return-limit check and the order-flag writer read and write the database directly
 * through Db, and the credit-card payment goes through CheckPayAmount, NewPayData and
 * SavePayAsync.
 */
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：点单界面对菜品的修改（做法加料、称重、备注、套餐/多吃/拼菜编辑）、计时服务费刷新、必点菜检查标记、重新读取
    /// </summary>
    public partial class ConsumptionService
    {
        #region 做法与加料

        /// <summary>
        /// 给菜品（按菜品组标识）加做法/加料（规则见 ConsumptionLogic.AddOrderItemCookingOrFeeding），
        /// 保存（购物车菜品只保存购物车）；返回加了做法的菜品
        /// </summary>
        public async Task<List<OrderItemData>> AddOrderItemCookingOrFeeding(string groupUniFlag, List<OrderItemData> requestItems, DishMustRequestExtraVModel mustRequestExtraVm)
        {
            // ConsumptionLogic returns the dishes it changed, so an empty list means no matching
            // dish and the method throws before anything is saved.
            var dishes = OrderLogic.AddOrderItemCookingOrFeeding(groupUniFlag, requestItems, mustRequestExtraVm);
            if (dishes.Count == 0) throw new MessageException("菜品不存在");
            // The flag is true only when all changed dishes are unsubmitted cart items; a mix of
            // cart and ordered dishes forces a full save.
            await SaveChangesAsync(dishes.All(t => t.IsShopCart));
            return dishes;
        }

        /// <summary>
        /// 改菜品（按菜品组标识）某个加料的数量（changeType 1 加 1 份，2 减 1 份），保存（购物车菜品只保存购物车）；返回改了加料的菜品
        /// </summary>
        public async Task<List<OrderItemData>> ChangeOrderItemFeedingNum(string groupUniFlag, string feedingGroupUniFlag, int changeType, DishMustRequestExtraVModel mustRequestExtraVm)
        {
            // Unlike adding cooking or feeding, an empty result is not an error here: nothing is
            // saved and the empty list goes back to the caller.
            var dishes = OrderLogic.ChangeOrderItemFeedingNum(groupUniFlag, feedingGroupUniFlag, changeType, mustRequestExtraVm);
            if (dishes.Count > 0)
            {
                await SaveChangesAsync(dishes.All(t => t.IsShopCart));
            }
            return dishes;
        }

        #endregion

        #region 购物车菜品修改

        /// <summary>
        /// 购物车中称重菜品（按菜品组标识）的重量改为称得的数量，保存购物车
        /// </summary>
        public async Task ChangeSharCartWeight(string groupUniFlag, decimal itemNum, decimal orderUnitNum)
        {
            // A zero or negative weight is rejected before OrderLogic is touched, so a bad input
            // leaves the cart unchanged.
            if (itemNum <= 0) throw new MessageException("请输入菜品重量");
            if (!OrderLogic.ChangeSharCartWeight(groupUniFlag, itemNum, orderUnitNum)) throw new MessageException("购物车中没有该菜品");
            await SaveShopCartAsync();
        }

        /// <summary>
        /// 菜品（按菜品组标识、条目标识或条目Id；购物车或已下单）的备注改为 remarks（逗号分隔的多个备注），保存
        /// </summary>
        public async Task SetItemRemarks(List<string> keys, string remarks)
        {
            if (keys == null || keys.Count == 0) throw new MessageException("请选择菜品");
            // Splits on commas, trims, and drops blanks; for example " spicy, ,no onion" becomes
            // ["spicy", "no onion"], and null or empty remarks yield an empty list.
            var list = (remarks ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).Where(t => t.Length > 0).ToList();
            // Each key may be a group flag, an item Guid, or an item Id as text, so callers can
            // mix the three kinds of key.
            var items = OrderLogic.OrderItems.Where(t => keys.Contains(t.GroupUniFlag) || keys.Contains(t.Guid) || keys.Contains(t.Id.ToString())).ToList();
            if (items.Count == 0) throw new MessageException("菜品不存在");
            // Items are addressed by group flag, falling back to Guid when an item has none;
            // Distinct ensures a group reached through several keys is set only once.
            OrderLogic.SetItemRemarks(items.Select(t => string.IsNullOrEmpty(t.GroupUniFlag) ? t.Guid : t.GroupUniFlag).Distinct().ToList(), list);
            await SaveChangesAsync(items.All(t => t.IsShopCart));
        }

        #endregion

        #region 计时服务费与订单标记

        /// <summary>
        /// 计时服务费按现在的时间重算金额（只在内存中，不保存），重算消费单金额；用于点单界面定时刷新显示
        /// </summary>
        public Task RefreshTimeServiceFeeAmount()
        {
            var now = DateTime.Now;
            // Only time-based fees whose amount was not changed by hand (IsChangedAmount == 0) are
            // recomputed, so a manually set fee keeps its amount.
            foreach (var fee in OrderLogic.OrderFees.Where(t => ConsumptionLogic.IsTimeServiceFee(t) && t.IsChangedAmount == 0))
            {
                fee.OriginAmount = fee.ActualAmount = ConsumptionLogic.CalcTimeServiceFee(fee, now);
            }
            // Totals must be recalculated after the fee amounts change, or the displayed
            // consumption amount would lag; nothing here is written to the database.
            OrderLogic.CalcConsumptionAmount();
            return Task.CompletedTask;
        }

        /// <summary>
        /// 标记主订单已检查过必点菜（订单业务扩展信息 HasCheckMustDish），写入订单（保留 business_extra 中的其他信息）
        /// </summary>
        public Task UpdateHasCheckMustDishStatus()
        {
            return SetMainOrderExtraFlagAsync(nameof(BusinessLogicCommon.OrderAmountLogic.ExtraVModels.OrderBusinessExtraVModel.HasCheckMustDish), e => e.HasCheckMustDish = true);
        }

        /// <summary>
        /// 主订单业务扩展信息的一个标记置为 true：内存中的订单与数据库 business_extra（保留其中的其他信息）
        /// </summary>
        private async Task SetMainOrderExtraFlagAsync(string flagName, Action<BusinessLogicCommon.OrderAmountLogic.ExtraVModels.OrderBusinessExtraVModel> set)
        {
            // Throws when no main order is loaded.
            var order = OrderLogic.MainOrder?.Order ?? throw new MessageException("订单不存在");
            // Creates the extra object if it is missing, so the setter never receives null.
            order.BusinessExtraVm ??= new BusinessLogicCommon.OrderAmountLogic.ExtraVModels.OrderBusinessExtraVModel();
            set(order.BusinessExtraVm);
            long orderId = order.Id;
            var db = Db;
            // Reads the stored JSON instead of serializing the in-memory object, so keys already
            // in business_extra survive and only flagName is overwritten.
            var current = await db.Queryable<PosOrderInfo>().Where(t => t.Id == orderId).Select(t => t.BusinessExtra).FirstAsync();
            // When the stored text gives no object, the method starts from an empty JSON object.
            var obj = ParseJObject(current) ?? new JObject();
            obj[flagName] = true;
            string extra = obj.ToString(Formatting.None);
            await db.Updateable<PosOrderInfo>().SetColumns(t => new PosOrderInfo { BusinessExtra = extra }).Where(t => t.Id == orderId).ExecuteCommandAsync();
        }

        #endregion

        #region 重新读取

        /// <summary>
        /// 重新读取消费单：reloadShopCart 为 true 时购物车也从 pos_shop_cart 重新读取，
        /// 为 false 时保留当前（内存中）的购物车菜品
        /// </summary>
        public async Task Refresh(bool reloadShopCart)
        {
            // Does nothing when no consumption is loaded.
            if (OrderLogic?.Consumption == null) return;
            if (reloadShopCart)
            {
                OrderLogic = await CreateConsumptionLogicByConsumptionId(OrderLogic.Consumption.Id);
                // The old cart is discarded before LoadShopCartAsync so the cart comes only from
                // the fresh read.
                ShopCart = null;
                await LoadShopCartAsync();
                return;
            }
            // Cart items, coupons and card info are captured before OrderLogic is replaced,
            // because the freshly built logic would not carry them.
            var cartItems = OrderLogic.GetShopCartItems();
            var memberCoupons = OrderLogic.MemberCoupons;
            var cardInfo = OrderLogic.CardInfo;
            OrderLogic = await CreateConsumptionLogicByConsumptionId(OrderLogic.Consumption.Id);
            OrderLogic.MemberCoupons = memberCoupons;
            // Card info from the reload wins; the previous one is only a fallback when the reload
            // has none.
            OrderLogic.CardInfo ??= cardInfo;
            if (cartItems.Count > 0)
            {
                OrderLogic.AddToShopCart(cartItems);
            }
        }

        #endregion
            #region 退菜授权额度

        /// <summary>
        /// 退菜的授权额度检查：退菜金额 = 各退菜（条目Id→退菜数量）原价 × 数量，键不是菜品条目的直接计为金额；
        /// 授权人超级管理员或没有当天的退菜额度时不限，否则 当天其他消费单由其授权的退菜金额 + 本次金额 不能超过额度。返回空字符串为通过，否则为原因
        /// </summary>
        public static async Task<string> CheckReturnItemsSpecialPermission(long consumptionId, List<OrderItemData> allItems, Dictionary<long, decimal> returnItems, LoginInfo authUser)
        {
            decimal amount = 0;
            foreach (var (key, num) in returnItems ?? new Dictionary<long, decimal>())
            {
                var item = allItems?.FirstOrDefault(t => t.Id == key);
                // Uses the original price, falling back to ItemPrice when it is 0; for example
                // price 12 with original 0 and quantity 2 gives 24. A key with no matching item
                // adds its value directly as an amount.
                amount += item == null ? num : ConsumptionLogic.Round((item.ItemOriginPrice == 0 ? item.ItemPrice : item.ItemOriginPrice) * num);
            }
            if (authUser == null || authUser.StaffId <= 0) return "未获取到授权人信息";
            // A super admin, or a zero or negative total, passes without any database query.
            if (authUser.IsSupperAdmin || amount <= 0) return string.Empty;
            var db = Db;
            // The date is compared as an integer such as 20240131 for 31 January 2024.
            int today = int.Parse(DateTime.Today.ToString("yyyyMMdd"));
            long staffId = authUser.StaffId;
            int permission = (int)AuthorizerPermissionType.Return;
            var limit = await db.Queryable<PosStaffAuthorizerAmountMapInfo>()
                .Where(t => t.StaffId == staffId && t.Date == today && t.PremissionType == permission && t.StatusCode == 1).FirstAsync();
            // A staff member with no active limit row for today is not limited.
            if (limit == null) return string.Empty;
            var start = DateTime.Today;
            var end = start.AddDays(1);
            // Counts this staff member's authorized returns today on other consumptions only, so
            // the current consumption is measured only through amount.
            var returned = await db.Queryable<PosOrderDishInfo>()
                .Where(t => t.ReturnAuthId == staffId && t.IsReturn == 1 && t.ConsumptionId != consumptionId && t.ReturnTime >= start && t.ReturnTime < end)
                .ToListAsync();
            decimal used = returned.Sum(t => ConsumptionLogic.Round(t.ItemOriginPrice * t.ItemNum));
            // For example, limit 100, used 70 and amount 40 give 110 > 100, so the check fails and
            // reports 30 remaining.
            if (used + amount > limit.Amount)
            {
                return $"{authUser.DisplayName}的授权额度不足，剩余额度{Math.Max(0, limit.Amount - used):0.##}元";
            }
            return string.Empty;
        }

        #endregion
            #region 消费单

        /// <summary>
        /// 打印消费单（结算清单）：按消费单（已下单菜品与金额）打印，点单页的打印消费单与结账页的打印押金单都用它
        /// </summary>
        public async Task PrintPrepareAmountBill()
        {
            // Amounts are recalculated first so the printed bill matches the current items and
            // fees.
            OrderLogic.CalcConsumptionAmount();
            var printService = new Print.PrintService();
            await printService.AddTicketPrintTask(CreateConsumptionPrintModel(null, ServiceContext.Current?.User?.DisplayName), PrintTicketType.Consume);
            // Records for the queued print task are saved after it is added.
            await printService.BatchSaveRecord();
        }

        #endregion
            #region 信用卡支付

        /// <summary>
        /// 信用卡支付（线下刷卡，不找零）：支付金额不超过待付金额，记录卡号，保存支付
        /// </summary>
        public async Task CreditCardPay(CreditCardPayParamVModel param, BiPaymentPatternInfo payment = null)
        {
            if (param == null) throw new MessageException("参数错误");
            if (param.CreditCardNo.IsNullOrWhiteSpace()) throw new MessageException("请输入信用卡卡号");
            CheckPayAmount(param.Amount);
            // When no payment pattern is passed in, the credit-card pattern is looked up.
            var pay = NewPayData(payment ?? FindPayment(PaymentPatternType.CreditCard), PaymentPatternType.CreditCard, "信用卡", param.Amount, param.OperatorId, param.OperatorName);
            // The card number is stored both as CardNo and as PayAccount.
            pay.CardNo = param.CreditCardNo;
            pay.PayAccount = param.CreditCardNo;
            pay.Remark = param.Remark;
            await SavePayAsync(pay);
        }

        #endregion
            #region 优惠券与预付

        #endregion
    }
}
