/*
 * Holds the store's base data in a process-wide singleton that loads lazily. Each cached member
 * calls GetCache with a key, a loader that runs against a fresh database client, and the entity
 * types it reads. The result stays cached until ClearAll, or RemoveCache for one of those types,
 * drops it. Composite entries such as dish views and packages read other cached members inside
 * their loaders, so they also list those members' source types. Change notices arrive through
 * AddClearCacheTimes; once StartCacheMonitor is running, they are merged into at most one ClearAll
 * per interval. HotReLoad clears everything and pre-warms the common lists.
 */
using System.Collections.Concurrent;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.Models.ViewModels.PreOrderMenu;
using SqlSugar;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 门店基础数据缓存：首次读取时从数据库加载，收到清缓存通知后重新加载
    /// </summary>
    public partial class DataCache
    {
        #region 单例

        /// <summary>
        /// Lazy's default mode builds the instance only once, even when several threads touch it
        /// first at the same time.
        /// </summary>
        private static readonly Lazy<DataCache> _instance = new Lazy<DataCache>(() => new DataCache());

        /// <summary>
        /// 缓存实例
        /// </summary>
        public static DataCache Instance => _instance.Value;

        private DataCache()
        {
        }

        #endregion

        #region 缓存容器

        /// <summary>
        /// 正常数据状态
        /// </summary>
        private const int StatusNormal = 1;

        /// <summary>
        /// 缓存项：键 -> 数据
        /// </summary>
        private readonly ConcurrentDictionary<string, Lazy<object>> _caches = new ConcurrentDictionary<string, Lazy<object>>();

        /// <summary>
        /// 缓存项：键 -> 数据来源的实体类型（RemoveCache&lt;T&gt; 按实体类型清除）
        /// </summary>
        private readonly ConcurrentDictionary<string, Type[]> _cacheSources = new ConcurrentDictionary<string, Type[]>();

        /// <summary>
        /// 缓存项：键 -> 重新加载方法
        /// </summary>
        private readonly ConcurrentDictionary<string, Action> _cacheReloaders = new ConcurrentDictionary<string, Action>();

        /// <summary>
        /// 读取缓存，不存在时调用 loader 从数据库加载（同一键并发读取只加载一次）
        /// </summary>
        private T GetCache<T>(string key, Func<ISqlSugarClient, T> loader, params Type[] sources) where T : class
        {
            // The sources and the reloader are recorded on every read, so even a hit keeps them
            // current. A reloader re-enters GetCache and runs the loader only if the entry is
            // absent at that moment.
            _cacheSources[key] = sources;
            _cacheReloaders[key] = () => GetCache(key, loader, sources);
            // Lazy in ExecutionAndPublication mode makes concurrent first readers of one key run
            // the loader once and share the result. Each load gets a new client from
            // QuerierInstance. A loader that returns null caches null, which is handed back as is.
            var lazy = _caches.GetOrAdd(key, _ => new Lazy<object>(() => loader(QuerierInstance), LazyThreadSafetyMode.ExecutionAndPublication));
            try
            {
                // The cast relies on each key always being used with the same T; keys are fixed
                // per member, for example nameof(Floors).
                return (T)lazy.Value;
            }
            catch (Exception ex)
            {
                // 加载失败的项不保留，下次读取时重试
                _caches.TryRemove(new KeyValuePair<string, Lazy<object>>(key, lazy));
                // In this mode Lazy keeps a thrown exception, so without the removal above every
                // later read would rethrow it. The two-argument TryRemove drops the entry only
                // while it still holds this same Lazy, so a newer entry added meanwhile stays.
                LogUtil.Error($"加载缓存[{key}]失败", ex);
                // The caller still sees the failure, and because the entry is gone the next read
                // runs the loader again.
                throw;
            }
        }

        /// <summary>
        /// 读取实体表中正常状态的数据
        /// </summary>
        private List<T> GetEntityList<T>(string key, Func<ISugarQueryable<T>, ISugarQueryable<T>> query = null) where T : class, new()
        {
            // Wraps a plain table read: the optional query adds filters and ordering, and the
            // entry depends only on T. A null from ToList becomes an empty list, so callers can
            // always enumerate the result.
            return GetCache(key, db =>
            {
                var queryable = db.Queryable<T>();
                if (query != null)
                {
                    queryable = query(queryable);
                }
                return queryable.ToList() ?? new List<T>();
            }, typeof(T));
        }

        /// <summary>
        /// 数据库查询客户端（临时查询用）
        /// </summary>
        public ISqlSugarClient QuerierInstance => new CommonBusiness().GetDb();

        /// <summary>
        /// 清除全部缓存，下次读取时重新加载
        /// </summary>
        public void ClearAll()
        {
            // Only the data is dropped; sources and reloaders stay, so a later RemoveCache can
            // still find and rebuild keys. Resetting the settlement check time makes the next
            // business-date read query the database again.
            _caches.Clear();
            _lastDaySettlementCheckTime = DateTime.MinValue;
        }

        /// <summary>
        /// 清除来源于实体 T 的缓存
        /// </summary>
        /// <param name="reload">是否立即重新加载；否则在下次读取时加载</param>
        public void RemoveCache<T>(bool reload = true)
        {
            // Keys are chosen by their recorded source types, so only entries read at least once
            // are found. A composite such as PackageView is dropped when any one of its four
            // sources changes.
            var keys = _cacheSources.Where(s => s.Value != null && s.Value.Contains(typeof(T))).Select(s => s.Key).ToList();
            foreach (var key in keys)
            {
                _caches.TryRemove(key, out _);
            }
            // The day-settlement date is not a GetCache entry, so its own timer has to be reset
            // here.
            if (typeof(T) == typeof(PosDaySettlementInfo))
            {
                _lastDaySettlementCheckTime = DateTime.MinValue;
            }
            // With reload on, entries are rebuilt immediately in key order. A composite rebuilt
            // before one of its dropped dependencies loads that dependency itself, through the
            // member its loader reads.
            if (reload)
            {
                foreach (var key in keys)
                {
                    ReloadByKey(key);
                }
            }
        }

        /// <summary>
        /// 按键重新加载，加载失败时记录日志（下次读取时重试）
        /// </summary>
        private void ReloadByKey(string key)
        {
            // Reload failures are only logged, so one failing table does not stop the remaining
            // keys from reloading.
            if (_cacheReloaders.TryGetValue(key, out var reload))
            {
                try
                {
                    reload();
                }
                catch (Exception ex)
                {
                    LogUtil.Error($"重新加载缓存[{key}]失败", ex);
                }
            }
        }

        #endregion

        #region 清缓存监控

        /// <summary>
        /// 待处理的清缓存次数
        /// </summary>
        private int _clearCacheTimes;

        /// <summary>
        /// 监控任务是否已启动
        /// </summary>
        private int _monitorStarted;

        /// <summary>
        /// 清缓存检查间隔
        /// </summary>
        public TimeSpan CacheMonitorInterval { get; set; } = TimeSpan.FromSeconds(1);

        /// <summary>
        /// 增加一次清缓存请求（基础数据变化通知）。监控已启动时由监控合并处理，否则立即清除
        /// </summary>
        public void AddClearCacheTimes()
        {
            // Before the monitor starts, each notice clears at once. After it starts, notices only
            // raise a counter that the monitor loop reads, so a burst of changes costs a single
            // clear.
            if (Volatile.Read(ref _monitorStarted) == 1)
            {
                Interlocked.Increment(ref _clearCacheTimes);
            }
            else
            {
                ClearAll();
            }
        }

        /// <summary>
        /// 启动清缓存监控：按间隔检查清缓存请求，有请求时清除全部缓存（多次通知只清一次）
        /// </summary>
        public void StartCacheMonitor()
        {
            // The exchange makes starting idempotent: only the first caller launches the loop, and
            // later calls return at once.
            if (Interlocked.Exchange(ref _monitorStarted, 1) == 1)
            {
                return;
            }
            // The loop runs for the life of the process on the thread pool. An error in one pass
            // is logged, and the next pass goes on.
            Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        // The interval is read on each pass, so a change to CacheMonitorInterval
                        // takes effect after the current delay.
                        await Task.Delay(CacheMonitorInterval);
                        // Reading and zeroing the counter in one step means a notice that arrives
                        // during ClearAll counts toward the next pass and is not lost. For
                        // example, five notices within one second lead to one clear.
                        if (Interlocked.Exchange(ref _clearCacheTimes, 0) > 0)
                        {
                            ClearAll();
                            LogUtil.Info("基础数据缓存已清除");
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error("缓存监控异常", ex);
                    }
                }
            });
        }

        /// <summary>
        /// 热加载：清除全部缓存并重新加载常用基础数据
        /// </summary>
        public async Task HotReLoad()
        {
            // Clears synchronously before the background load starts, so no reader after this call
            // gets the old lists.
            ClearAll();
            // Reading each member runs its loader, and dependencies such as AllDishViewMap, Dishes
            // and Cookings load through the members that use them. On the first failure the error
            // is logged and the remaining members are skipped; they load on their next read.
            await Task.Run(() =>
            {
                try
                {
                    _ = DishTypes;
                    _ = DishViewList;
                    _ = PackageView;
                    _ = DishRequestMaps;
                    _ = DishRequestTypeMaps;
                    _ = Floors;
                    _ = Tables;
                    _ = PaymentTypes;
                    _ = Staffs;
                    _ = BusinessTimespans;
                    _ = OnlineConfig;
                    _ = OfflineConfig;
                }
                catch (Exception ex)
                {
                    LogUtil.Error("热加载基础数据失败", ex);
                }
            });
        }

        #endregion

        #region 菜品

        /// <summary>
        /// 菜品分类
        /// </summary>
        public List<BiDishTypeInfo> DishTypes => GetCache(nameof(DishTypes), db => FillDishTypeParentPath(db.Queryable<BiDishTypeInfo>().Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.SortIndex).ToList()), typeof(BiDishTypeInfo));

        /// <summary>
        /// 菜品（含停售）
        /// </summary>
        public List<BiDishInfo> Dishes => GetEntityList<BiDishInfo>(nameof(Dishes), q => q.Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.SortIndex));

        /// <summary>
        /// 菜品规格
        /// </summary>
        public List<BiDishSpecMapInfo> DishSpecMaps => GetEntityList<BiDishSpecMapInfo>(nameof(DishSpecMaps), q => q.Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.SortIndex));

        /// <summary>
        /// 规格
        /// </summary>
        public List<BiSpecInfo> Specs => GetEntityList<BiSpecInfo>(nameof(Specs), q => q.Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.SortIndex));

        /// <summary>
        /// 单位
        /// </summary>
        public List<BiUnitInfo> Units => GetEntityList<BiUnitInfo>(nameof(Units), q => q.Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.SortIndex));

        /// <summary>
        /// 部门
        /// </summary>
        public List<BiDepartmentInfo> Departments => GetEntityList<BiDepartmentInfo>(nameof(Departments), q => q.Where(t => t.StatusCode == StatusNormal));

        /// <summary>
        /// 做法/加料
        /// </summary>
        public List<BiRequestInfo> Cookings => GetEntityList<BiRequestInfo>(nameof(Cookings));

        /// <summary>
        /// 做法分类
        /// </summary>
        public List<BiRequestTypeInfo> RequestTypes => GetEntityList<BiRequestTypeInfo>(nameof(RequestTypes));

        /// <summary>
        /// 菜品做法关系（带做法信息）
        /// </summary>
        public List<BiDishRequestMapInfo> DishRequestMaps => GetCache(nameof(DishRequestMaps), db =>
        {
            // Requests are indexed by RequestId, keeping the first of any duplicates, and a map
            // whose request is missing gets a null Request. The cached map objects are changed in
            // place, so every reader shares them and sees the same Request.
            var cookings = Cookings.GroupBy(t => t.RequestId).ToDictionary(t => t.Key, t => t.First());
            var maps = db.Queryable<BiDishRequestMapInfo>().Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.SortIndex).ToList();
            foreach (var map in maps)
            {
                map.Request = cookings.TryGetValue(map.RequestId, out var request) ? request : null;
            }
            return maps;
        }, typeof(BiDishRequestMapInfo), typeof(BiRequestInfo));

        /// <summary>
        /// 当前菜品做法关系
        /// </summary>
        public List<BiDishRequestMapInfo> CurrentDishRequestMapList => DishRequestMaps;

        /// <summary>
        /// 菜品做法分类关系（带做法分类信息）
        /// </summary>
        public List<BiDishRequestTypeMapInfo> DishRequestTypeMaps => GetCache(nameof(DishRequestTypeMaps), db =>
        {
            // Same pattern as DishRequestMaps: the first request type per Id is used, and the
            // reference is null when no type matches.
            var types = RequestTypes.GroupBy(t => t.RequestTypeId).ToDictionary(t => t.Key, t => t.First());
            var maps = db.Queryable<BiDishRequestTypeMapInfo>().Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.SortIndex).ToList();
            foreach (var map in maps)
            {
                map.RequestType = types.TryGetValue(map.RequestTypeId, out var type) ? type : null;
            }
            return maps;
        }, typeof(BiDishRequestTypeMapInfo), typeof(BiRequestTypeInfo));

        /// <summary>
        /// 多拼菜品关系
        /// </summary>
        public List<BiDishMultiMapInfo> DishMultiMaps => GetEntityList<BiDishMultiMapInfo>(nameof(DishMultiMaps), q => q.Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.SortIndex));

        /// <summary>
        /// 全部菜品视图（含停售菜品，套餐子菜查找用），按菜品ID索引
        /// </summary>
        private Dictionary<long, DishViewModel> AllDishViewMap => GetCache(nameof(AllDishViewMap), db =>
        {
            // Built from all normal-status dishes, including ones not on sale, with each dish's
            // specs grouped in SortIndex order; a dish without specs gets an empty spec list. If
            // two dishes share a DishId, the later one overwrites the earlier.
            var specs = DishSpecMaps.GroupBy(t => t.DishId).ToDictionary(t => t.Key, t => t.ToList());
            var map = new Dictionary<long, DishViewModel>();
            foreach (var dish in Dishes)
            {
                map[dish.DishId] = new DishViewModel
                {
                    Dish = new DishModel
                    {
                        DishId = dish.DishId,
                        DishTypeId = dish.DishTypeId,
                        DishSerial = dish.DishSerial,
                        DishName = dish.DishName,
                        DishAlias = dish.DishAlias,
                        MnemonicCode = dish.MnemonicCode,
                        ImageUrl = dish.ImageUrl,
                        DishDescription = dish.DishDescription,
                        IsConfirmWeight = dish.IsConfirmWeight,
                        ShelfLife = dish.ShelfLife,
                        DishProperty = (DishPropertyType)dish.DishProperty,
                    },
                    Specs = specs.TryGetValue(dish.DishId, out var dishSpecs)
                        ? dishSpecs.Select(s => new DishSpecViewModel { Id = s.Id, SpecId = s.SpecId, DishPrice = s.DishPrice, Barcode = s.Barcode }).ToList()
                        : new List<DishSpecViewModel>(),
                };
            }
            return map;
        }, typeof(BiDishInfo), typeof(BiDishSpecMapInfo));

        /// <summary>
        /// 在售菜品视图
        /// </summary>
        public List<DishViewModel> DishViewList => GetCache(nameof(DishViewList), db =>
        {
            var views = AllDishViewMap;
            // Keeps the SortIndex order of Dishes and returns the same DishViewModel objects held
            // in AllDishViewMap, restricted to IsEnable == 1.
            return Dishes.Where(t => t.IsEnable == 1 && views.ContainsKey(t.DishId)).Select(t => views[t.DishId]).ToList();
        }, typeof(BiDishInfo), typeof(BiDishSpecMapInfo));

        /// <summary>
        /// 按ID取在售菜品视图，没有时返回 null
        /// </summary>
        public DishViewModel GetDishViewById(long dishId)
        {
            // A linear scan over dishes on sale only, so a disabled dish returns null here even
            // though FindPackageSubDishViewList can find it.
            return DishViewList.Find(t => t.Dish.DishId == dishId);
        }

        /// <summary>
        /// 按ID取套餐子菜视图（子菜可以是停售菜品），没有时返回 null
        /// </summary>
        public DishPriceModel FindPackageSubDishViewList(long dishId)
        {
            // Uses the full map, so package sub dishes that are not on sale still resolve; the
            // result is converted through ToDishPriceModel.
            return AllDishViewMap.TryGetValue(dishId, out var view) ? view.ToDishPriceModel() : null;
        }

        /// <summary>
        /// 按ID取菜品，没有时返回 null
        /// </summary>
        public BiDishInfo GetBaseDishById(long dishId)
        {
            // Searches all normal-status dishes, whether on sale or not.
            return Dishes.Find(t => t.DishId == dishId);
        }

        /// <summary>
        /// 套餐：主菜 + 必选子菜、可选子菜、分组子菜
        /// </summary>
        public List<PackageView> PackageView => GetCache(nameof(PackageView), db =>
        {
            // Package rows and groups are each loaded in full, then matched in memory by
            // MainDishId.
            var packageDishes = db.Queryable<BiDishPackageInfo>().Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.SortIndex).ToList();
            var groups = db.Queryable<BiDishPackageGroupInfo>().Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.SortIndex).ToList();
            var views = AllDishViewMap;
            var result = new List<PackageView>();
            foreach (var mainDish in packageDishes.GroupBy(t => t.MainDishId))
            {
                // A package whose main dish has no normal-status dish row is skipped entirely.
                if (!views.TryGetValue(mainDish.Key, out var mainView))
                {
                    continue;
                }
                var package = new PackageView { Dish = mainView };
                // Rows with PackageGroupId 0 are ungrouped sub dishes; IsMust == 1 sorts them into
                // the required list and anything else into the optional list.
                foreach (var item in mainDish.Where(t => t.PackageGroupId == 0))
                {
                    var subView = ToPackageDishView(item, views);
                    if (subView == null) continue;
                    if (item.IsMust == 1)
                        package.MustPackageDishList.Add(subView);
                    else
                        package.NotMustPackageDishList.Add(subView);
                }
                // Every group of the main dish is added, in SortIndex order, even when none of its
                // sub dishes resolve, which leaves that group empty.
                foreach (var group in groups.Where(t => t.MainDishId == mainDish.Key))
                {
                    var groupView = new PackageGroupDishView { PackageGroup = group };
                    foreach (var item in mainDish.Where(t => t.PackageGroupId == group.DishPackageGroupId))
                    {
                        var subView = ToPackageDishView(item, views);
                        if (subView == null) continue;
                        if (item.IsMust == 1)
                            groupView.PackageGroupMustDishList.Add(subView);
                        else
                            groupView.PackageGroupNotMustDishList.Add(subView);
                    }
                    package.PackageGroupList.Add(groupView);
                }
                result.Add(package);
            }
            return result;
        }, typeof(BiDishPackageInfo), typeof(BiDishPackageGroupInfo), typeof(BiDishInfo), typeof(BiDishSpecMapInfo));

        /// <summary>
        /// 套餐明细转子菜视图（子菜不存在时返回 null）
        /// </summary>
        private static PackageDishView ToPackageDishView(BiDishPackageInfo item, Dictionary<long, DishViewModel> views)
        {
            // A sub dish with no view, such as one without a normal-status dish row, is dropped
            // rather than shown with empty data.
            if (!views.TryGetValue(item.SubDishId, out var subView))
            {
                return null;
            }
            return new PackageDishView { Dish = subView, PackageDish = item };
        }

        /// <summary>
        /// 菜品展示方案（方案 -> 展示分类 -> 菜品）
        /// </summary>
        public List<DishShowPlanVModel> DishShowPlanModels => GetCache(nameof(DishShowPlanModels), db =>
        {
            // Plans are filtered by status, but details and dish maps are loaded in full and
            // matched by PlanId. Each show type keeps SortIndex order and holds its dish Ids as a
            // set for quick membership checks.
            var plans = db.Queryable<BmDishShowPlanInfo>().Where(t => t.StatusCode == StatusNormal).ToList();
            var details = db.Queryable<BmDishShowPlanDetailInfo>().OrderBy(t => t.SortIndex).ToList();
            var maps = db.Queryable<BmDishShowPlanDetailMapInfo>().OrderBy(t => t.SortIndex).ToList();
            return plans.Select(p => new DishShowPlanVModel
            {
                PlanId = p.PlanId,
                PlanName = p.PlanName,
                ShowTypes = details.Where(d => d.PlanId == p.PlanId).Select(d => new DishShowTypeVModel
                {
                    ShowTypeId = d.DishShowTypeId,
                    ShowTypeName = d.DishShowTypeName,
                    ParentId = d.ParentId,
                    Sort = d.SortIndex,
                    DishIds = maps.Where(m => m.PlanId == p.PlanId && m.DishShowTypeId == d.DishShowTypeId).Select(m => m.DishId).ToHashSet(),
                }).ToList(),
            }).ToList();
        }, typeof(BmDishShowPlanInfo), typeof(BmDishShowPlanDetailInfo), typeof(BmDishShowPlanDetailMapInfo));

        /// <summary>
        /// 菜品标签分类（标签 -> 菜品），点菜页按标签筛选用
        /// </summary>
        internal List<DishShowTypeVModel> OrderLabelDishTypes => GetCache(nameof(OrderLabelDishTypes), db =>
        {
            // Labels are reshaped into show types with no ParentId, and each label's DishIds holds
            // the dishes tagged through normal-status maps.
            var labels = db.Queryable<BiDishLabelInfo>().Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.SortIndex).ToList();
            var maps = db.Queryable<BiDishLabelMapInfo>().Where(t => t.StatusCode == StatusNormal).ToList();
            return labels.Select(l => new DishShowTypeVModel
            {
                ShowTypeId = l.LabelId,
                ShowTypeName = l.LabelName,
                Sort = l.SortIndex,
                DishIds = maps.Where(m => m.LabelId == l.LabelId).Select(m => m.DishId).ToHashSet(),
            }).ToList();
        }, typeof(BiDishLabelInfo), typeof(BiDishLabelMapInfo));

        #endregion

        #region 出品、打印

        /// <summary>
        /// 出品单
        /// </summary>
        public List<BiTicketOutInfo> TicketOuts => GetEntityList<BiTicketOutInfo>(nameof(TicketOuts), q => q.Where(t => t.StatusCode == StatusNormal));

        /// <summary>
        /// 出品单（带出品明细）
        /// </summary>
        public List<TicketOutVModel> TicketOutModels => GetCache(nameof(TicketOutModels), db =>
        {
            // Details for all ticket outs are loaded and grouped by TicketOutId. Only DataId and
            // DataType are kept per detail, and a ticket out without details gets an empty list.
            var details = db.Queryable<BiTicketOutDetailInfo>().ToList().GroupBy(t => t.TicketOutId).ToDictionary(t => t.Key, t => t.ToList());
            return TicketOuts.Select(t => new TicketOutVModel
            {
                TicketOut = t,
                TicketOutDetails = details.TryGetValue(t.TicketOutId, out var list)
                    ? list.Select(d => new TicketOutDetailsModel { DataId = d.DataId, DataType = d.DataType }).ToList()
                    : new List<TicketOutDetailsModel>(),
            }).ToList();
        }, typeof(BiTicketOutInfo), typeof(BiTicketOutDetailInfo));

        /// <summary>
        /// 打印机
        /// </summary>
        public List<BiPrinterInfo> PrinterInfos => GetEntityList<BiPrinterInfo>(nameof(PrinterInfos), q => q.Where(t => t.StatusCode == StatusNormal));

        /// <summary>
        /// 打印机与出品单关系
        /// </summary>
        public List<BiPrinterTicketOutMapInfo> PrinterTicketOutMaps => GetEntityList<BiPrinterTicketOutMapInfo>(nameof(PrinterTicketOutMaps));

        /// <summary>
        /// 小票样式
        /// </summary>
        public List<BmTicketStyleInfo> TicketStyles => GetEntityList<BmTicketStyleInfo>(nameof(TicketStyles), q => q.Where(t => t.StatusCode == StatusNormal));

        /// <summary>
        /// 终端
        /// </summary>
        public List<BiTerminalInfo> Terminals => GetEntityList<BiTerminalInfo>(nameof(Terminals));

        /// <summary>
        /// 终端绑定的菜品分类
        /// </summary>
        private List<BiTerminalDishTypeMapInfo> TerminalDishTypeMaps => GetEntityList<BiTerminalDishTypeMapInfo>(nameof(TerminalDishTypeMaps), q => q.Where(t => t.StatusCode == StatusNormal));

        /// <summary>
        /// 按终端唯一码查终端绑定的菜品分类，有绑定时返回 true
        /// </summary>
        /// <param name="serial">终端唯一码</param>
        /// <param name="dishTypeIds">绑定的菜品分类ID，没有绑定时为空列表</param>
        public bool FindBinderDishTypeIdsBySerial(string serial, out List<long> dishTypeIds)
        {
            // dishTypeIds is set before any return, so callers always receive a list and never
            // null.
            dishTypeIds = new List<long>();
            if (string.IsNullOrWhiteSpace(serial))
            {
                return false;
            }
            // The unique code is matched exactly and case-sensitively. If several terminals share
            // a code, their bindings are merged and de-duplicated.
            var terminalIds = Terminals.Where(t => t.UniqueCode == serial).Select(t => t.TerminalId).ToList();
            if (terminalIds.Count == 0)
            {
                return false;
            }
            dishTypeIds = TerminalDishTypeMaps.Where(t => terminalIds.Contains(t.TerminalId)).Select(t => t.DishTypeId).Distinct().ToList();
            // Returns false when the terminal exists but has no normal-status bindings.
            return dishTypeIds.Count > 0;
        }

        #endregion

        #region 区域、桌台

        /// <summary>
        /// 区域
        /// </summary>
        public List<BiFloorInfo> Floors => GetEntityList<BiFloorInfo>(nameof(Floors), q => q.Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.SortIndex));

        /// <summary>
        /// 按ID取区域，没有时返回 null
        /// </summary>
        public BiFloorInfo GetFloorById(long floorId)
        {
            // A linear search in the cached normal-status floors, so a deleted floor returns null.
            return Floors.Find(t => t.FloorId == floorId);
        }

        /// <summary>
        /// 桌台（全部状态，调用方按状态筛选）
        /// </summary>
        public List<BiDiningTableInfo> Tables => GetEntityList<BiDiningTableInfo>(nameof(Tables), q => q.OrderBy(t => t.SortIndex));

        /// <summary>
        /// 按ID取桌台，没有时返回 null
        /// </summary>
        public BiDiningTableInfo GetTableById(long tableId)
        {
            // Tables are cached whatever their status, so this also returns tables that are
            // disabled or not in normal status.
            return Tables.Find(t => t.DiningTableId == tableId);
        }

        #endregion

        #region 员工

        /// <summary>
        /// 员工（未删除）
        /// </summary>
        public List<BiStaffInfo> Staffs => GetEntityList<BiStaffInfo>(nameof(Staffs), q => q.Where(t => t.StatusCode == StatusNormal));

        /// <summary>
        /// 按ID取员工，没有时返回 null
        /// </summary>
        public BiStaffInfo GetStaffById(long staffId)
        {
            return Staffs.Find(t => t.StaffId == staffId);
        }

        /// <summary>
        /// 按工号取员工（不区分大小写），没有时返回 null
        /// </summary>
        public BiStaffInfo GetStaffBySerial(string staffSerial)
        {
            if (string.IsNullOrWhiteSpace(staffSerial))
            {
                return null;
            }
            // Both sides are trimmed and compared ignoring case, so " a01 " matches a stored
            // "A01". Blank input returns null without scanning.
            return Staffs.Find(t => string.Equals(t.StaffSerial?.Trim(), staffSerial.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 按员工卡号取员工，没有时返回 null
        /// </summary>
        public BiStaffInfo GetStaffByCardId(string cardId)
        {
            if (string.IsNullOrWhiteSpace(cardId))
            {
                return null;
            }
            // Card numbers are compared after trimming but with case kept; staff without a card
            // are never matched.
            return Staffs.Find(t => !string.IsNullOrWhiteSpace(t.StaffCard) && t.StaffCard.Trim() == cardId.Trim());
        }

        /// <summary>
        /// 员工显示名（工号[姓名]），员工不存在时为空字符串
        /// </summary>
        public string GetStaffDisplayNameById(long staffId)
        {
            // Falls back to an empty string, so labels can show it directly.
            return GetStaffById(staffId)?.StaffDisplayName ?? string.Empty;
        }

        /// <summary>
        /// 员工提成方案
        /// </summary>
        private List<BmStaffCommissionPlanInfo> StaffCommissionPlans => GetEntityList<BmStaffCommissionPlanInfo>(nameof(StaffCommissionPlans), q => q.Where(t => t.StatusCode == StatusNormal && t.IsEnable == 1));

        /// <summary>
        /// 可选为消费业绩归属人的员工：有当前有效的提成方案时为启用的员工，否则为空
        /// </summary>
        public List<BiStaffInfo> GetConsumptionCommissionSaffs()
        {
            var today = Common.RMSDateTime.Now.Date;
            // A plan counts when it covers all dates, or when today falls within its inclusive
            // date range, compared by date only.
            var hasPlan = StaffCommissionPlans.Any(t => t.IsAllDate == 1 || (t.ValidBeginDate.Date <= today && t.ValidEndDate.Date >= today));
            if (!hasPlan)
            {
                return new List<BiStaffInfo>();
            }
            // The result does not depend on which plan applies: any current plan makes every
            // enabled staff member selectable.
            return Staffs.Where(t => t.IsEnable == 1).ToList();
        }

        #endregion

        #region 支付方式

        /// <summary>
        /// 支付方式
        /// </summary>
        public List<BiPaymentPatternInfo> PaymentTypes => GetEntityList<BiPaymentPatternInfo>(nameof(PaymentTypes), q => q.Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.SortIndex));

        /// <summary>
        /// 按ID取支付方式，没有时返回 null
        /// </summary>
        public BiPaymentPatternInfo GetPaymentTypById(long paymentPatternId)
        {
            return PaymentTypes.Find(t => t.PaymentPatternId == paymentPatternId);
        }

        #endregion

        #region 其他基础数据

        /// <summary>
        /// 市别（启用）
        /// </summary>
        public List<BiBusinessTimespanInfo> BusinessTimespans => GetEntityList<BiBusinessTimespanInfo>(nameof(BusinessTimespans), q => q.Where(t => t.StatusCode == StatusNormal && t.IsEnabled == 1).OrderBy(t => t.StartTime));

        /// <summary>
        /// 班次
        /// </summary>
        public List<BiHandoverShiftInfo> HandoverShifts => GetEntityList<BiHandoverShiftInfo>(nameof(HandoverShifts), q => q.Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.BeginTime));

        /// <summary>
        /// 组织机构
        /// </summary>
        public List<BiOrganizationInfo> Organizations => GetEntityList<BiOrganizationInfo>(nameof(Organizations), q => q.Where(t => t.StatusCode == StatusNormal));

        /// <summary>
        /// 原因
        /// </summary>
        public List<BiReasonInfo> Reasons => GetEntityList<BiReasonInfo>(nameof(Reasons), q => q.Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.SortIndex));

        /// <summary>
        /// 宴会类型
        /// </summary>
        public List<BoBookingBanquetTypeInfo> BookingBanquetTypes => GetEntityList<BoBookingBanquetTypeInfo>(nameof(BookingBanquetTypes), q => q.Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.Sort));

        /// <summary>
        /// 会员卡等级
        /// </summary>
        public List<MemCardLevelInfo> CardLevels => GetEntityList<MemCardLevelInfo>(nameof(CardLevels), q => q.Where(t => t.StatusCode == StatusNormal).OrderBy(t => t.CardLevelSort));

        /// <summary>
        /// 券模板
        /// </summary>
        public List<MemCouponTemplateRecordInfo> CouponTemplateRecord => GetEntityList<MemCouponTemplateRecordInfo>(nameof(CouponTemplateRecord), q => q.Where(t => t.StatusCode == StatusNormal));

        /// <summary>
        /// 券模板的适用条件（菜品、出品、菜品分类）
        /// </summary>
        public static List<MemCouponTemplateDishMapInfo> GetCouponDishMapsByTemplateRecordIds(params long[] couponTemplateRecordIds)
        {
            // Null or empty input returns an empty list without querying the database.
            if (couponTemplateRecordIds == null || couponTemplateRecordIds.Length == 0)
            {
                return new List<MemCouponTemplateDishMapInfo>();
            }
            var ids = couponTemplateRecordIds.ToList();
            // Not cached: each call runs its own query through a fresh client, so results always
            // reflect the current table.
            return Instance.QuerierInstance.Queryable<MemCouponTemplateDishMapInfo>().Where(t => ids.Contains(t.CouponTemplateRecordId)).ToList();
        }

        /// <summary>
        /// 预点菜单（排菜单随时被各终端修改，每次读取都查数据库；有效的菜单，最近修改的在前）
        /// </summary>
        public List<PreOrderMenuVModel> PreOrderMenus
        {
            get
            {
                // Queried on every read with the newest modification first, and each entity is
                // copied field by field into its view model.
                return QuerierInstance.Queryable<PosPreorderMenuInfo>().Where(t => t.StatusCode == StatusNormal).OrderByDescending(t => t.ModifiedOn).ToList()
                    .Select(t => new PreOrderMenuVModel
                    {
                        Id = t.Id,
                        MenuName = t.MenuName,
                        CreatedOn = t.CreatedOn,
                        ModifiedOn = t.ModifiedOn,
                        MenuRemark = t.MenuRemark,
                        IsTemplate = t.IsTemplate,
                        MenuStatus = t.MenuStatus,
                        MenuType = t.MenuType,
                        TotalAmount = t.TotalAmount,
                        TotalItemNum = t.TotalItemNum,
                    }).ToList();
            }
        }

        #endregion
    }
}
