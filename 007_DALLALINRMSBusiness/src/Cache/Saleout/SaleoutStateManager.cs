/*
 * Tracks how many of each dish and spec can still be ordered while the ordering page is open.
 * BeginAsync installs a new shared instance as Current and loads sale-out records through the
 * supplied loader. Recalculate is called whenever the cart changes, and
 * SetTemporaryItems/ClearTemporaryItems add or withdraw dialog picks that may replace cart lines.
 * CheckDish combines a record's remaining quantity from GetLeftNum with the quantity held by the
 * cart and dialog picks. After End clears Current, the static entry points do nothing or return
 * empty results.
 */
using System.Collections.Concurrent;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout
{
    /// <summary>
    /// 售罄状态的使用场景
    /// </summary>
    public enum SaleoutContextScope
    {
        /// <summary>
        /// 全部（正餐点菜）
        /// </summary>
        All = 0,

        /// <summary>
        /// 快餐点菜
        /// </summary>
        SnackOrder = 1,
    }

    /// <summary>
    /// 售罄检查结果
    /// </summary>
    public class SaleoutCheckResult
    {
        /// <summary>
        /// 没有售罄设置（不限量）
        /// </summary>
        public static SaleoutCheckResult Empty => new SaleoutCheckResult { IsSaleout = false, LeftNum = -1 };

        /// <summary>
        /// 是否售罄
        /// </summary>
        public bool IsSaleout { get; set; }

        /// <summary>
        /// 剩余可售数量，-1 为不限量
        /// </summary>
        public decimal LeftNum { get; set; } = -1;

        /// <summary>
        /// 对应的售罄设置，没有时为 null
        /// </summary>
        public SaleOutVModel Saleout { get; set; }
    }

    /// <summary>
    /// 点菜页的售罄状态：进入点菜页时加载售罄数据，按购物车及弹窗中临时选择的菜品扣减剩余数量
    /// </summary>
    public partial class SaleoutStateManager
    {
        #region 当前状态

        /// <summary>
        /// One lock shared by all instances and the static Current setter; it guards _saleouts,
        /// _cartUsed and _cartItems, which are always replaced as whole objects rather than edited
        /// in place.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// 当前售罄状态，未开始时为 null
        /// </summary>
        public static SaleoutStateManager Current { get; private set; }

        /// <summary>
        /// 使用场景
        /// </summary>
        public SaleoutContextScope Scope { get; }

        /// <summary>
        /// 售罄数据加载方法
        /// </summary>
        private readonly Func<Task<List<SaleOutVModel>>> _loader;

        /// <summary>
        /// 售罄数据
        /// </summary>
        private List<SaleOutVModel> _saleouts = new List<SaleOutVModel>();

        /// <summary>
        /// 购物车占用数量（菜品ID+规格ID）
        /// </summary>
        private Dictionary<(long dishId, long specId), decimal> _cartUsed = new Dictionary<(long, long), decimal>();

        /// <summary>
        /// 购物车明细（按组合标识），临时选择替换购物车明细时从占用中扣除
        /// </summary>
        private List<OrderItemData> _cartItems = new List<OrderItemData>();

        /// <summary>
        /// 弹窗中临时选择的菜品：键 -> (菜品, 被替换的购物车明细组合标识)
        /// </summary>
        private readonly ConcurrentDictionary<string, (List<OrderItemData> items, List<string> replacedGroupUniFlags)> _temporaryItems = new ConcurrentDictionary<string, (List<OrderItemData>, List<string>)>();

        /// <summary>
        /// Private, so instances come only from BeginAsync; the loader is kept so RefreshAsync
        /// reloads from the same source.
        /// </summary>
        private SaleoutStateManager(SaleoutContextScope scope, Func<Task<List<SaleOutVModel>>> loader)
        {
            Scope = scope;
            _loader = loader;
        }

        #endregion

        #region 开始、结束、刷新

        /// <summary>
        /// 开始售罄状态（替换之前的状态）并加载售罄数据
        /// </summary>
        public static async Task BeginAsync(SaleoutContextScope scope, Func<Task<List<SaleOutVModel>>> loader)
        {
            var manager = new SaleoutStateManager(scope, loader);
            lock (_lock)
            {
                // Current is published before loading finishes, so checks made during the load see
                // an empty list and report every dish as unlimited.
                Current = manager;
            }
            await manager.LoadAsync();
        }

        /// <summary>
        /// 结束售罄状态
        /// </summary>
        public static void End()
        {
            lock (_lock)
            {
                Current = null;
            }
        }

        /// <summary>
        /// 重新加载售罄数据（未开始时不处理）
        /// </summary>
        public static async Task RefreshAsync()
        {
            var manager = Current;
            if (manager != null)
            {
                await manager.LoadAsync();
            }
        }

        /// <summary>
        /// 加载售罄数据，加载失败时保留原数据
        /// </summary>
        private async Task LoadAsync()
        {
            try
            {
                // A null loader and a loader returning null both end as an empty list, never null,
                // so later LINQ calls on _saleouts are safe from null.
                var list = _loader == null ? null : await _loader();
                lock (_lock)
                {
                    _saleouts = list ?? new List<SaleOutVModel>();
                }
            }
            catch (Exception ex)
            {
                // On an exception _saleouts keeps its previous contents, so a failed refresh
                // leaves the last loaded limits in force.
                LogUtil.Error("加载售罄数据失败", ex);
            }
        }

        /// <summary>
        /// 当前售罄数据，未开始时为空列表
        /// </summary>
        public static List<SaleOutVModel> GetCurrentSaleouts()
        {
            // Current is read once into a local so a concurrent End cannot turn it null between
            // the check and the use.
            var manager = Current;
            if (manager == null)
            {
                return new List<SaleOutVModel>();
            }
            lock (_lock)
            {
                // Returns a copy so callers can enumerate it while LoadAsync swaps in a new list.
                return manager._saleouts.ToList();
            }
        }

        #endregion

        #region 占用数量

        /// <summary>
        /// 按购物车重新计算占用数量（未下单的菜品也占用剩余数量）
        /// </summary>
        public static void Recalculate(List<OrderItemData> cartItems)
        {
            var manager = Current;
            if (manager == null)
            {
                return;
            }
            // Null entries are dropped and a null cart counts as empty, which clears all cart
            // usage.
            var items = cartItems?.Where(t => t != null).ToList() ?? new List<OrderItemData>();
            var used = new Dictionary<(long, long), decimal>();
            // Totals are built outside the lock and both fields are assigned together under it, so
            // GetUsedNum never pairs new items with old totals.
            AddUsed(used, items);
            lock (_lock)
            {
                manager._cartItems = items;
                // Each cart's items list is replaced wholesale; GetUsedNum relies on _cartItems
                // matching _cartUsed when it subtracts replaced lines.
                manager._cartUsed = used;
            }
            // 售出缓存保存购物车明细的副本，不与弹窗中的明细共用对象
            DataCache.Instance.CurSaleOutCaches = items.Select(t => t.DeepCloneByEmit()).ToList();
        }

        /// <summary>
        /// 设置弹窗中临时选择的菜品（被替换的购物车明细不再计入占用）
        /// </summary>
        public static void SetTemporaryItems(string key, List<OrderItemData> items, List<string> replacedGroupUniFlags)
        {
            var manager = Current;
            if (manager == null || key == null)
            {
                return;
            }
            // Setting an existing key replaces that dialog's picks instead of adding to them; both
            // lists are copied, so later changes to the caller's lists do not alter the stored
            // usage.
            manager._temporaryItems[key] = (items?.Where(t => t != null).ToList() ?? new List<OrderItemData>(), replacedGroupUniFlags?.ToList() ?? new List<string>());
        }

        /// <summary>
        /// 清除弹窗中临时选择的菜品
        /// </summary>
        public static void ClearTemporaryItems(string key)
        {
            var manager = Current;
            if (manager == null || key == null)
            {
                return;
            }
            // Removing a key that was never set does nothing.
            manager._temporaryItems.TryRemove(key, out _);
        }

        /// <summary>
        /// 累加明细（含套餐子菜、加料）占用的数量，退菜不占用
        /// </summary>
        private static void AddUsed(Dictionary<(long, long), decimal> used, IEnumerable<OrderItemData> items, decimal sign = 1)
        {
            foreach (var item in items)
            {
                // Returned lines are skipped together with their set-meal children and add-ons,
                // because the recursion below is never reached for them.
                if (item.IsReturn == 1)
                {
                    continue;
                }
                var key = (item.ItemId, item.SpecId);
                // Quantities for the same dish and spec accumulate across lines: two lines of 2
                // and 3 give 5, and with sign -1 the same lines take 5 away.
                used[key] = (used.TryGetValue(key, out var num) ? num : 0) + sign * item.ItemNum;
                // Set-meal children and add-ons count against their own dish and spec, so a dish
                // sold alone and inside a set draws on one limit.
                AddUsed(used, item.ChildItems ?? new List<OrderItemData>(), sign);
                AddUsed(used, item.FeedItems ?? new List<OrderItemData>(), sign);
            }
        }

        /// <summary>
        /// 菜品规格当前被占用的数量（购物车 + 临时选择 - 被替换的购物车明细）
        /// </summary>
        private decimal GetUsedNum(long dishId, long specId)
        {
            // Works on a fresh copy so temporary picks never leak into _cartUsed.
            var used = new Dictionary<(long, long), decimal>();
            lock (_lock)
            {
                foreach (var pair in _cartUsed)
                {
                    used[pair.Key] = pair.Value;
                }
                foreach (var temp in _temporaryItems.Values)
                {
                    // Every open dialog's picks are added, not only the one that is asking.
                    AddUsed(used, temp.items);
                    if (temp.replacedGroupUniFlags.Count > 0)
                    {
                        // Cart lines whose GroupUniFlag is listed as replaced are subtracted; e.g.
                        // a cart line of 3 replaced in a dialog by 4 gives 3 + 4 - 3 = 4.
                        AddUsed(used, _cartItems.Where(t => temp.replacedGroupUniFlags.Contains(t.GroupUniFlag)), -1);
                    }
                }
            }
            // Returns 0 when nothing holds this dish and spec.
            return used.TryGetValue((dishId, specId), out var num) ? num : 0;
        }

        #endregion

        #region 检查

        /// <summary>
        /// 检查菜品规格是否售罄（扣除已占用数量；addNum 为将要再加的数量）
        /// </summary>
        public SaleoutCheckResult CheckDish(long dishId, long specId, decimal addNum = 0)
        {
            SaleOutVModel saleout;
            lock (_lock)
            {
                // A record for the exact spec wins; otherwise a record with SpecId 0 applies to
                // the dish. RequestId 0 excludes cooking-method records, which CheckCooking
                // handles.
                saleout = _saleouts.FirstOrDefault(t => t.RequestId == 0 && t.DishId == dishId && t.SpecId == specId)
                    ?? _saleouts.FirstOrDefault(t => t.RequestId == 0 && t.DishId == dishId && t.SpecId == 0);
            }
            if (saleout == null)
            {
                return SaleoutCheckResult.Empty;
            }
            var leftNum = GetLeftNum(saleout, RMSDateTime.Now);
            if (leftNum == -1)
            {
                // The unlimited record is still returned so callers can read its settings.
                return new SaleoutCheckResult { IsSaleout = false, LeftNum = -1, Saleout = saleout };
            }
            // Example: 10 left and 7 held gives available 3; with addNum 5, IsSaleout is true
            // because 3 < 5, while addNum 0 leaves it orderable.
            var available = Math.Max(0, leftNum - GetUsedNum(dishId, specId));
            return new SaleoutCheckResult
            {
                IsSaleout = available <= 0 || available < addNum,
                LeftNum = available,
                Saleout = saleout,
            };
        }

        /// <summary>
        /// 做法是否售罄
        /// </summary>
        public bool CheckCooking(long requestId)
        {
            lock (_lock)
            {
                // Only records for this non-zero method with exactly 0 left count; unlimited (-1)
                // and positive amounts do not.
                return _saleouts.Any(t => t.RequestId == requestId && requestId != 0 && GetLeftNum(t, RMSDateTime.Now) == 0);
            }
        }

        /// <summary>
        /// 检查加料（加料菜品规格）是否售罄
        /// </summary>
        public SaleoutCheckResult CheckFeeding(long feedingDishId, long feedingSpecId)
        {
            // Add-on usage is included because AddUsed recurses into FeedItems.
            return CheckDish(feedingDishId, feedingSpecId);
        }

        /// <summary>
        /// 售罄设置在指定时间的剩余数量：长期沽清、今日沽清为 0；按总数为可售总数；
        /// 按周期为本周期可售数减已售数（按餐段时取当前餐段的剩余数，不在任何餐段时为 0）。-1 为不限量
        /// </summary>
        public static decimal GetLeftNum(SaleOutVModel saleout, DateTime now)
        {
            switch (saleout.SaleOutType)
            {
                case DishSaleOutType.Permanent:
                case DishSaleOutType.EndDay:
                    return 0;
                case DishSaleOutType.LimitedForTotal:
                    // Negative totals are clamped to 0 so they read as sold out rather than as the
                    // -1 that means unlimited.
                    return Math.Max(0, saleout.TotalSaleNum);
                case DishSaleOutType.LimitedForDay:
                    if (saleout.CycleMode == DishSaleoutCycleMode.Timespan)
                    {
                        // The first time span containing now is used; outside every span nothing
                        // can be sold.
                        var current = saleout.SaleoutCycleModeTimespanConfig?.FirstOrDefault(t => IsInTimespan(t, now));
                        return current == null ? 0 : Math.Max(0, current.LeftNum);
                    }
                    // Example: a cycle of 20 with 25 already sold today gives Max(0, -5) = 0.
                    return Math.Max(0, saleout.CycleSaleNum - saleout.TodaySaleNum);
                default:
                    // Any other sale-out type is treated as unlimited.
                    return -1;
            }
        }

        /// <summary>
        /// 时刻是否在餐段内（只比较时分秒，支持跨零点）
        /// </summary>
        private static bool IsInTimespan(SaleOutCycleModeTimespanVModel timespan, DateTime now)
        {
            var begin = timespan.BeginTime;
            var end = timespan.EndTime;
            var time = now.TimeOfDay;
            // Example: 22:00 to 02:00 wraps past midnight, so 23:30 and 01:00 are inside and 12:00
            // is not. When begin equals end the first branch applies and no time is inside.
            return begin <= end ? time >= begin && time < end : time >= begin || time < end;
        }

        #endregion
    }
}
