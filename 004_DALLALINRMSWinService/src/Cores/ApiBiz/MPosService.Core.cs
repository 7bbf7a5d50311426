/*
 * Shared helpers for the order-taking service's endpoints. Request JSON is read with Json.NET,
 * authorization checks turn a non-empty message into an AuthorizationException, and snack orders
 * reject table-level and some dish operations. Dish batch helpers select items by group flag, Guid
 * or Id and then call ConsumptionService to check returns, gift, serve, remind or pack. Trade
 * numbers are cached per idempotency key in a static map swept every 100 adds or when it grows
 * past its limit, and table-order lists are versioned by SHA-256 hashes of their serialized
 * contents, with snapshots kept per global version.
 */
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.MPos;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// 点单系统服务：各接口共用的参数解析、授权、快餐校验、菜品批量操作、桌台版本快照与幂等交易号
    /// </summary>
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// 幂等交易号缓存的条目上限（超出时清理最早的）
        /// </summary>
        private const int IdempotencyTradeNoMapLimit = 10000;

        /// <summary>
        /// 幂等交易号写入次数（每 100 次清理一次过期条目）
        /// </summary>
        private static int IdempotencyTradeNoCleanupCount = 0;

        #region 请求参数

        /// <summary>
        /// 转换订单操作的请求参数（OperationParam 的 json）；参数为空时返回 null
        /// </summary>
        private static T ConvertRequestBody<T>(OrderOperationRequest request) where T : class
        {
            // A blank or whitespace parameter yields null instead of an exception; a JSON literal
            // null also deserializes to null, so callers must check the result.
            if (request == null || StringExtend.IsNullOrWhiteSpace(request.OperationParam))
                return null;

            return JsonConvert.DeserializeObject<T>(request.OperationParam);
        }

        /// <summary>
        /// 转换菜品操作的请求参数（OperationParam 的 json）；参数为空时返回 null，由调用方处理
        /// </summary>
        private static T ParseDishOperationParam<T>(DishOperationRequest request) where T : class
        {
            if (request == null || StringExtend.IsNullOrWhiteSpace(request.OperationParam))
                return null;

            return JsonConvert.DeserializeObject<T>(request.OperationParam);
        }

        /// <summary>
        /// 操作备注：参数为空或备注为空时为空字符串
        /// </summary>
        private static string GetRemark(DishOperationRemarkParam param)
        {
            // A whitespace-only remark comes back as an empty string, not as the whitespace.
            if (param is null || StringExtend.IsNullOrWhiteSpace(param.Remark))
                return "";
            return param.Remark;
        }

        #endregion

        #region 授权

        /// <summary>
        /// 授权人的登录信息：授权人是当前登录用户时用当前登录信息，否则按授权人生成
        /// </summary>
        /// <exception cref="AuthorizationException"></exception>
        private LoginInfo GetAuthorizedLoginInfo()
        {
            // The authorizer is read from the current request; no authorizer means the operation
            // is refused.
            var authStaff = WebApiHelper.GetOperateAuthorizer(_request);
            if (authStaff is null)
                throw new AuthorizationException("授权用户不存在", "授权用户不存在");

            var current = ServiceContext.Current;
            if (current?.User is not null && current.User.StaffId == authStaff.StaffId)
                return current.User;

            // Any other authorizer gets a LoginInfo built by AccountService, so permission checks
            // run against that staff member.
            return new AccountService().GenerateLoginInfo(authStaff);
        }

        /// <summary>
        /// 授权人，格式：25[小刚]
        /// </summary>
        private static string BuildStaffLabel(BiStaffInfo staff)
        {
            if (staff is null)
                return "";
            return staff.StaffSerial + "[" + staff.StaffName + "]";
        }

        /// <summary>
        /// 校验错误信息，不为空则抛出（弹窗）
        /// </summary>
        /// <exception cref="AuthorizationException"></exception>
        private static void ThrowIfAuthorizationFailed(string msg)
        {
            // A null, empty or whitespace message means the check passed; the same text is used
            // for both exception arguments.
            if (StringExtend.IsNullOrWhiteSpace(msg))
                return;

            throw new AuthorizationException(msg, msg);
        }

        /// <summary>
        /// 免单额度校验：授权人当天的免单额度不足时抛出
        /// </summary>
        private void EnsureFreeOrderPermission(long consumptionId, decimal amount, LoginInfo authUser = null)
        {
            // A passed-in authUser skips the authorizer lookup; otherwise GetAuthorizedLoginInfo
            // runs and may throw before the quota is checked.
            var msg = ConsumptionService.CheckFreeOrderSpecialPermission(consumptionId, amount, authUser ?? GetAuthorizedLoginInfo());

            ThrowIfAuthorizationFailed(msg);
        }

        #endregion

        #region 快餐校验

        /// <summary>
        /// 快餐不支持的菜品操作
        /// </summary>
        /// <exception cref="MessageException"></exception>
        private static void ValidateSnackDishOperation(MPosOrderContextType contextType, DishOperationType operationType)
        {
            // Non-snack contexts accept every operation; for snack orders only the listed cases
            // throw and all other types pass.
            if (contextType != MPosOrderContextType.Snack)
                return;

            switch (operationType)
            {
                case DishOperationType.Message:
                case DishOperationType.Remark:
                case DishOperationType.Gift:
                case DishOperationType.有偿退菜:
                case DishOperationType.设为已上:
                case DishOperationType.取消已上:
                case DishOperationType.催菜:
                    throw new MessageException("快餐不支持该菜品操作");
            }
        }

        /// <summary>
        /// 快餐不支持的订单操作（桌台类操作：换台、并台、锁台、联台）
        /// </summary>
        /// <exception cref="MessageException"></exception>
        private static void ValidateSnackOrderOperation(MPosOrderContextType contextType, OrderOperationEventType operationType)
        {
            // Only the table-related cases below throw; other order operations pass for snack
            // orders.
            if (contextType != MPosOrderContextType.Snack)
                return;

            switch (operationType)
            {
                case OrderOperationEventType.ChangeTable:
                case OrderOperationEventType.MergeOrder:
                case OrderOperationEventType.LockTable:
                case OrderOperationEventType.GroupOrder:
                case OrderOperationEventType.CancelGroupOrder:
                case OrderOperationEventType.ChangeGroupOrder:
                    throw new MessageException("快餐不支持该订单操作");
            }
        }

        #endregion

        #region 点餐服务

        /// <summary>
        /// 获取当前终端（客户端标识 + 机台）的快餐单服务（含购物车）：终端购物车所属的未下单快餐单；没有时为 null
        /// </summary>
        private async Task<ConsumptionService> GetDefaultConsumptionServiceAsync()
        {
            // Carts are looked up by client and device so each terminal only finds its own
            // unfinished snack order.
            var (clientId, deviceId) = GetClientAndDeviceIds();
            var db = new CommonBusiness().GetDb();
            // Only active carts that are not on hold, newest first, so the most recent qualifying
            // cart wins.
            var carts = await db.Queryable<PosShopCartInfo>()
                .Where(t => t.DeviceSn == clientId && t.TerminalId == deviceId && t.IsHang == 0 && t.StatusCode == 1)
                .OrderByDescending(t => t.CreatedOn).ToListAsync();
            foreach (var cart in carts)
            {
                long consumptionId = cart.ConsumptionId;
                var consumption = await db.Queryable<PosConsumptionInfo>().InSingleAsync(consumptionId);
                // Skips carts whose consumption is missing, inactive, not a snack order, or
                // already at or past SnackOrdered; one lookup per cart until a match.
                if (consumption == null || consumption.StatusCode != 1
                    || consumption.OrderProperty != (int)OrderPropertyType.Snack
                    || consumption.ConsumptionStatus >= (int)DiningOrderStatus.SnackOrdered) continue;
                return await ConsumptionService.CreateConsumptionServiceFromShopCart(consumptionId);
            }
            return null;
        }

        /// <summary>
        /// MPos 快餐挂单列表（新的在前）
        /// </summary>
        private static async Task<SnackHangOrderListResponse> GetSnackHangOrders()
        {
            // HangOrderCount is simply the number of items returned.
            var items = await new OrderBusiness().GetSnackHangOrderList();
            return new SnackHangOrderListResponse
            {
                HangOrderCount = items.Count,
                Items = items
            };
        }

        #endregion

        #region 菜品批量操作

        /// <summary>
        /// 请求的菜品键（菜品组标识、条目标识或条目Id）对应的已下单、未退菜品：条目Id - 菜品数量（整条退）
        /// </summary>
        private static Dictionary<long, decimal> BuildItemAmountDictionary(ConsumptionLogic logic, List<string> dishKeys)
        {
            // Null keys act as an empty list, so nothing matches.
            var keys = dishKeys ?? new List<string>();
            // An item matches when its group flag, Guid or Id text is among the keys; shop-cart
            // and returned items never match. Grouping by Id keeps ToDictionary from failing on
            // duplicate Ids and takes the first item's ItemNum. A null logic or item list gives an
            // empty dictionary.
            return logic?.OrderItems?
                .Where(x => !x.IsShopCart && x.IsReturn == 0
                    && (keys.Contains(x.GroupUniFlag) || keys.Contains(x.Guid) || keys.Contains(x.Id.ToString())))
                .GroupBy(x => x.Id)
                .ToDictionary(x => x.Key, x => x.First().ItemNum)
            ??
            new();
        }

        /// <summary>
        /// 退菜前核对：授权人须存在；每个退菜条目须在终端加载的订单中，且库中的该条目未退、数量未变（否则数据已变化），
        /// 退菜数量须在条目数量内
        /// </summary>
        private async Task ReturnOrderItemsAsync(long consumptionId, List<OrderItemData> all, Dictionary<long, decimal> returnItems, LoginInfo authUser = null)
        {
            // Checks run in this order: something to return, a valid authorizer, then each item;
            // nothing is changed here, the method only throws or completes.
            if (returnItems.IsNullOrEmpty())
                throw new MessageException("请选择要退的菜品");
            if (authUser == null || authUser.StaffId <= 0)
                throw new AuthorizationException("授权用户不存在", "授权用户不存在");

            // The stored order is loaded once so every requested item can be compared with what
            // the terminal loaded.
            var stored = await ConsumptionService.CreateConsumptionLogicByConsumptionId(consumptionId);
            foreach (var (orderDetailId, back) in returnItems)
            {
                var orderItem = all?.Find(x => x.Id == orderDetailId)
                    ?? throw new MessageException("数据已变化,请重新加载");
                var storedItem = stored.GetOrderItemById(orderDetailId);
                // Example: the terminal loaded 3 of a dish but the stored item now has 2, or was
                // returned in the meantime: the request is rejected as stale.
                if (storedItem == null || storedItem.IsReturn == 1 || storedItem.ItemNum != orderItem.ItemNum)
                    throw new MessageException("数据已变化,请重新加载");
                // With ItemNum 3, any quantity above 0 and up to 3 passes; 0, negatives and 4 are
                // rejected.
                if (back <= 0 || back > orderItem.ItemNum)
                    throw new MessageException($"{orderItem.ItemName}的退菜数量不正确");
            }
        }

        /// <summary>
        /// 赠菜前：校验授权人的赠送额度，撤销被赠送菜品上的单品优惠（赠送后应收为 0，不再参与优惠）
        /// </summary>
        private async Task RevokePresentPromotionsAsync(ConsumptionData consumption, List<ConsumptionPromoData> allPresentPromos, List<OrderItemData> allItems, Dictionary<long, decimal> presentItems, LoginInfo authUser = null)
        {
            // The permission check comes first, so a refused gift leaves the promotion list
            // untouched.
            var msg = await ConsumptionService.CheckPresentItemsSpecialPermission(consumption, allPresentPromos, allItems, presentItems, authUser ?? GetAuthorizedLoginInfo());
            ThrowIfAuthorizationFailed(msg);

            // Gifted items without a group flag add nothing here, so their promotions stay.
            var groupFlags = (allItems ?? new List<OrderItemData>())
                .Where(x => presentItems.ContainsKey(x.Id) && !x.GroupUniFlag.IsNullOrWhiteSpace())
                .Select(x => x.GroupUniFlag)
                .ToHashSet();
            // Removes in place from the caller's list; promotions with a blank item group flag are
            // never removed.
            allPresentPromos?.RemoveAll(p => !p.ItemGroupUniFlag.IsNullOrWhiteSpace() && groupFlags.Contains(p.ItemGroupUniFlag));
        }

        /// <summary>
        /// 重新套用优惠：满减（isDiscount）去掉按规则 8 计算的，其余保留；其他类型的给定优惠全部移除
        /// </summary>
        private async Task ChangePromotionsAsync(long id, List<ConsumptionPromoData> all, List<ConsumptionPromoData> current, PromotionCode presentType, bool isDiscount)
        {
            // The service is loaded by consumption Id even when nothing ends up removed.
            var service = await ConsumptionService.CreateConsumptionServiceByConsumptionId(id);

            // Only promotions whose code equals presentType are removed: all of them when
            // isDiscount is false, only those with RuleCalType 8 when true. Example: with
            // isDiscount true, a matching promotion with RuleCalType 8 is removed and one with
            // RuleCalType 3 is kept.
            var toRemove = (current ?? new List<ConsumptionPromoData>())
                .Where(x => x.PromoCode == presentType && (!isDiscount || x.RuleCalType == 8))
                .Select(x => x.Id)
                .ToList();

            if (toRemove.Count > 0)
                await service.RemoveConsumptionPromos(toRemove);
        }

        /// <summary>
        /// 核对加菜：选中的未退菜品按其赠送原因赠送（无权限时按原价），保存购物车（已加载时）；有提示信息时抛出
        /// </summary>
        private async Task CheckAddedItemsAsync(ConsumptionService service, List<string> dishKeys)
        {
            // Matching here uses the group flag or Guid only, not the Id text that
            // BuildItemAmountDictionary also accepts; returned items are excluded.
            var items = service.OrderLogic.OrderItems
                .Where(x => x.IsReturn == 0 && (dishKeys.Contains(x.GroupUniFlag) || dishKeys.Contains(x.Guid)))
                .ToList();
            if (items.IsNullOrEmpty())
                throw new MessageException("请选择菜品");

            var msg = await CheckAddedItemsAsync(service, items);

            // The cart is saved before any message is thrown, so a non-empty message does not undo
            // the save.
            await service.SaveShopCartAsync();

            if (!msg.IsNullOrWhiteSpace())
                throw new MessageException(msg);
        }

        /// <summary>
        /// 取消菜品已上
        /// </summary>
        private async Task CheckDishesAsync(ConsumptionService service, List<string> dishKeys)
        {
            // Without a current user the staff Id is 0 and the name empty; false marks the dishes
            // as not served before the consumption is refreshed.
            var user = ServiceContext.Current?.User;
            await service.SetItemServed(dishKeys, false, user?.StaffId ?? 0, user?.DisplayName ?? string.Empty);

            await service.ThenRefreshConsumptionAsync();
        }

        /// <summary>
        /// 把菜品设为已上
        /// </summary>
        private static async Task SyncDishesAsync(ConsumptionService service, List<string> dishKeys)
        {
            var user = ServiceContext.Current?.User;
            // Same steps as CheckDishesAsync but with true, so the dishes are marked served.
            await service.SetItemServed(dishKeys, true, user?.StaffId ?? 0, user?.DisplayName ?? string.Empty);

            await service.ThenRefreshConsumptionAsync();
        }

        /// <summary>
        /// 催菜（锁定菜品出品）
        /// </summary>
        private static async Task LockDishesAsync(ConsumptionService service, List<string> dishKeys)
        {
            await service.ReminderOrderItem(dishKeys);

            await service.ThenRefreshConsumptionAsync();
        }

        /// <summary>
        /// 打包：选中的菜品（含子菜、做法、加料）设为外带
        /// </summary>
        private async Task GetPackingBoxChildItems(ConsumptionService service, List<string> dishKeys)
        {
            // Dishes are matched through their first origin item's group flag or Guid; show items
            // without one are skipped, and no match at all throws.
            var items = service.OrderLogic.GetShowItems()
                .Where(x => x.FirstOriginItem != null
                    && (dishKeys.Contains(x.FirstOriginItem.GroupUniFlag) || dishKeys.Contains(x.FirstOriginItem.Guid)))
                .ToList();
            if (items.IsNullOrEmpty())
                throw new MessageException("请选择菜品");

            await ConsumptionService.SetDishTakeout(service, items);
        }

        /// <summary>
        /// 快餐售卖即上菜：加入的菜品（含子菜、做法、加料）记为已上
        /// </summary>
        private static void SellServed(List<OrderItemData> items)
        {
            if (items.IsNullOrEmpty())
                return;

            // Recursive, so nested sub-items are marked as well as direct ones.
            void Mark(OrderItemData item)
            {
                item.IsCrossed = 1;
                foreach (var sub in item.AllSubItems()) Mark(sub);
            }

            // Null entries in the list are skipped.
            foreach (var item in items.Where(x => x != null))
                Mark(item);
        }

        #endregion

        #region 抹零

        /// <summary>
        /// 抹零：先取消已有抹零（重复调用替换而不叠加，金额为 0 时只取消）；正数抹零校验授权人的抹零额度后添加
        /// </summary>
        private async Task SetRoundOffAmountAsync(long consumptionId, decimal roundOffAmount, LoginInfo authUser = null)
        {
            // Existing round-off is always removed first, so calling twice with 1.00 leaves a
            // single round-off of 1.00, not 2.00.
            await ConsumptionService.DelRoundOffPromotionsAsync(consumptionId, authUser);

            if (roundOffAmount == 0)
                return;

            // Only positive amounts are checked against the round-off quota; a negative amount is
            // added without that check.
            if (roundOffAmount > 0)
                await CheckManualRoundOffPermissionAsync(roundOffAmount, authUser, consumptionId);

            var param = ConsumptionRoundOffParam.CreateInstance(roundOffAmount);

            await ConsumptionService.AddRoundOffPromotionsAsync(consumptionId, param, authUser);
        }

        #endregion

        #region 团购券

        /// <summary>
        /// 根据二维码内容判断团购券类型
        /// </summary>
        /// <param name="qrCode">二维码内容</param>
        /// <returns>团购券类型</returns>
        private static ThirdPlatformType DetectThirdPlatformType(string qrCode)
        {
            // 抖音一码多券格式
            if (qrCode.StartsWith("https://v.douyin.com", StringComparison.OrdinalIgnoreCase))
            {
                return ThirdPlatformType.DouYinMulCoupon;
            }

            // 饿了么一码多券格式
            if (qrCode.StartsWith("ELE|", StringComparison.OrdinalIgnoreCase))
            {
                return ThirdPlatformType.ElemeMulCoupon;
            }

            // 美团一码多券格式
            if (qrCode.Contains("p:", StringComparison.OrdinalIgnoreCase))
            {
                // Reached only when neither prefix above matched; the match may be anywhere in the
                // text and ignores case.
                return ThirdPlatformType.MtMultipleCoupon;
            }

            // 默认为单品券
            return ThirdPlatformType.DouYinLifeCoupon;
        }

        #endregion

        #region 幂等交易号

        /// <summary>
        /// 退款交易号：200 + 门店编码 + 雪花Id
        /// </summary>
        private static string CreateOrderCode()
        {
            // The prefix 200 and the shop code are joined directly to the snowflake Id with no
            // separator.
            return $"200{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}";
        }

        /// <summary>
        /// 按幂等键取交易号：24 小时内同一键返回同一交易号，否则由 tradeNoFactory 生成
        /// </summary>
        private static string GetOrCreateIdempotentTradeNo(string idempotencyKey, Func<string> tradeNoFactory)
        {
            DateTime now;
            IdempotencyEntry cacheItem;
            // Loops until this call's entry is stored or a fresh entry is found: if TryAdd loses a
            // race to another caller, the next pass returns that caller's trade number while it is
            // unexpired.
            do
            {
                now = DateTime.UtcNow;
                if (IdempotencyTradeNoMap.TryGetValue(idempotencyKey, out var historyCacheItem))
                {
                    // An expired entry is removed so a new trade number can be added under the
                    // same key.
                    if (now - historyCacheItem.CreatedTime < IdempotencyTradeNoExpireTime)
                    {
                        return historyCacheItem.TradeNo;
                    }

                    IdempotencyTradeNoMap.TryRemove(idempotencyKey, out _);
                }

                // The factory may run more than once under contention; numbers from lost races are
                // discarded.
                cacheItem = new IdempotencyEntry
                {
                    TradeNo = tradeNoFactory(),
                    CreatedTime = now,
                };
            } while (!IdempotencyTradeNoMap.TryAdd(idempotencyKey, cacheItem));

            // Cleanup follows only a successful add, never a cache hit.
            CleanupIdempotencyTradeNos(now);
            return cacheItem.TradeNo;
        }

        /// <summary>
        /// 每 100 次或超过上限时清理过期的交易号，仍超过上限时清理最早的
        /// </summary>
        private static void CleanupIdempotencyTradeNos(DateTime now)
        {
            // Example: the 100th, 200th and so on add always sweeps; any other add sweeps only
            // when the map holds more than 10,000 entries.
            if (Interlocked.Increment(ref IdempotencyTradeNoCleanupCount) % 100 != 0 &&
                IdempotencyTradeNoMap.Count <= IdempotencyTradeNoMapLimit)
            {
                return;
            }

            var expireTime = now.Subtract(IdempotencyTradeNoExpireTime);
            // Removes entries created before now minus the expiry window.
            foreach (var item in IdempotencyTradeNoMap)
            {
                if (item.Value.CreatedTime < expireTime)
                {
                    IdempotencyTradeNoMap.TryRemove(item.Key, out _);
                }
            }

            // Example: 10,005 entries left after the expiry sweep means the 5 oldest by creation
            // time are removed.
            var overflowCount = IdempotencyTradeNoMap.Count - IdempotencyTradeNoMapLimit;
            if (overflowCount <= 0) return;

            foreach (var key in IdempotencyTradeNoMap.OrderBy(s => s.Value.CreatedTime).Take(overflowCount).Select(s => s.Key).ToList())
            {
                IdempotencyTradeNoMap.TryRemove(key, out _);
            }
        }

        #endregion

        #region 优惠券

        /// <summary>
        /// 优惠筛选与取值的委托（券类优惠、优惠对应的券Id）
        /// </summary>
        private sealed class DelegateCache
        {
            /// <summary>
            /// Single shared instance; the class holds no state, so its methods can be passed
            /// around as delegates.
            /// </summary>
            public static readonly DelegateCache Instance = new DelegateCache();

            /// <summary>
            /// 是否券类优惠
            /// </summary>
            public bool IsCouponPromo(ConsumptionPromoData promo)
            {
                return promo != null && promo.PromoType == OrderPromoType.Coupon;
            }

            /// <summary>
            /// 优惠对应的券Id
            /// </summary>
            public long GetPromoCouponId(ConsumptionPromoData promo)
            {
                return promo.CouponId;
            }
        }

        /// <summary>
        /// 扫码用券的上下文：查到的券，及判断会员券是否就是该券
        /// </summary>
        private sealed class CouponContext
        {
            /// <summary>
            /// 按券码查到的券
            /// </summary>
            public BaseCouponVModel coupon;

            /// <summary>
            /// 是否与查到的券为同一张券（券Id相同）
            /// </summary>
            public bool IsSameCoupon(BaseCouponVModel item)
            {
                // False when either coupon is null; the comparison is by CouponId only.
                return item != null && coupon != null && item.CouponId == coupon.CouponId;
            }
        }

        #endregion

        #region 桌台订单版本

        private static FindTableOrderListResult BuildFindTableOrderListResult(bool isFull, string globalVersion,
            List<TableOrderVModel> tableOrders, List<string> deletedKeys)
        {
            // An empty list gives empty Data instead of compressed JSON of an empty array.
            var tableOrderDataJson = JsonConvert.SerializeObject(tableOrders);
            return new FindTableOrderListResult
            {
                IsFull = isFull,
                GlobalVersion = globalVersion,
                Data = tableOrders.Count <= 0 ? string.Empty : CompressUtil.CompressByZstdEncoding(tableOrderDataJson),
                DeletedKeys = deletedKeys,
            };
        }

        /// <summary>
        /// 各桌台订单的版本（桌台订单键 -> 版本号）
        /// </summary>
        private static Dictionary<string, string> BuildTableOrderVersionMap(List<TableOrderVModel> tableOrders)
        {
            // The ordinal comparer keeps keys exact and culture-independent; a repeated key keeps
            // the last order's version.
            var itemSnapshots = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var tableOrder in tableOrders)
            {
                itemSnapshots[BuildTableOrderKey(tableOrder)] = ComputeTableOrderVersion(tableOrder);
            }
            return itemSnapshots;
        }

        private static string ComputeGlobalVersion(Dictionary<string, string> itemSnapshots)
        {
            // Sorting keys in ordinal order makes the hash independent of dictionary order: {b:2,
            // a:1} and {a:1, b:2} both hash the string a:1|b:2.
            var hashPairs = string.Join("|", itemSnapshots
                .OrderBy(s => s.Key, StringComparer.Ordinal)
                .Select(s => $"{s.Key}:{s.Value}"));
            return ComputeSha256Hex(hashPairs);
        }

        private static void SaveTableOrderVersionSnapshot(string globalVersion, Dictionary<string, string> itemSnapshots)
        {
            // No snapshot is stored under a blank version.
            if (globalVersion.IsNullOrWhiteSpace()) return;

            // An existing snapshot keeps its first Versions map; only its time is refreshed, which
            // holds it back from expiring.
            if (!TableOrderVersionSnapshots.TryGetValue(globalVersion, out var snapshot))
            {
                // The versions are copied into a new dictionary, so later changes to the caller's
                // map do not reach the stored snapshot.
                snapshot = new ClientVersionSnapshot
                {
                    Versions = new Dictionary<string, string>(itemSnapshots, StringComparer.Ordinal),
                };
                TableOrderVersionSnapshots[globalVersion] = snapshot;
            }

            snapshot.SnapshotTime = DateTime.Now;
        }

        private static void PruneTableOrderVersionSnapshots()
        {
            // Drops snapshots older than the expiry window, then keeps only the
            // TableOrderVersionHistoryLimit most recent ones by SnapshotTime.
            var expireBefore = DateTime.Now.Subtract(TableOrderVersionSnapshotExpireTime);
            var expiredSnapshotKeys = TableOrderVersionSnapshots
                .Where(s => s.Value.SnapshotTime < expireBefore)
                .Select(s => s.Key)
                .ToList();

            foreach (var snapshotKey in expiredSnapshotKeys)
            {
                TableOrderVersionSnapshots.Remove(snapshotKey);
            }

            // Newest first, so every snapshot after the first TableOrderVersionHistoryLimit
            // entries is removed.
            var overflowSnapshotKeys = TableOrderVersionSnapshots
                .OrderByDescending(s => s.Value.SnapshotTime)
                .Skip(TableOrderVersionHistoryLimit)
                .Select(s => s.Key)
                .ToList();

            foreach (var snapshotKey in overflowSnapshotKeys)
            {
                TableOrderVersionSnapshots.Remove(snapshotKey);
            }
        }

        /// <summary>
        /// 桌台订单键：桌台Id:订单Id:消费单Id
        /// </summary>
        private static string BuildTableOrderKey(TableOrderVModel tableOrder)
        {
            // Example: table 12 and order 345 with no current order give 12:345:0.
            return $"{tableOrder.TableId}:{tableOrder.OrderId}:{tableOrder.CurrentOrder?.ConsumptionId ?? 0}";
        }

        /// <summary>
        /// 桌台订单版本：桌台、订单与金额逻辑（含菜品）的哈希
        /// </summary>
        private static string ComputeTableOrderVersion(TableOrderVModel tableOrder)
        {
            // Any change in these fields, including the serialized amount logic, changes the
            // version; shared orders add only their keys, so a change inside a shared order alone
            // leaves this version as it is.
            var itemJson = JsonConvert.SerializeObject(new
            {
                tableOrder.TableId,
                ConsumptionId = tableOrder.CurrentOrder?.ConsumptionId ?? 0,
                tableOrder.OrderId,
                tableOrder.FloorId,
                tableOrder.TableName,
                tableOrder.SignFlag,
                tableOrder.TablePeopleNum,
                tableOrder.CurrentOrder,
                OrderLogic = tableOrder.OrderLogic == null ? null : ConsumptionLogic.SerializeAmountLogic(tableOrder.OrderLogic),
                ShareOrders = (tableOrder.TableShareOrders ?? new List<TableOrderVModel>()).Select(BuildTableOrderKey).ToList(),
            });
            return ComputeSha256Hex(itemJson);
        }

        private static string ComputeSha256Hex(string str)
        {
            // Null hashes as the empty string; the result is 64 uppercase hex characters.
            var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(str ?? string.Empty));
            return Convert.ToHexString(bytes);
        }

        #endregion
    }
}
