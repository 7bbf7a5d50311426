/*
 * Adds configuration and time-based business rules to the DataCache singleton. JSON settings from
 * system_config, the member setting and the second-screen plan all go through GetCache: each is
 * loaded once and dropped when its source entity type is cleared, and the clone members give
 * editable copies. The business date and business timespan come from RMSDateTime.Now, the
 * configured day start time, the enabled timespans and a separately timed last-settlement date.
 * Service fee plans are filtered by floor, date, weekday, day of month and timespan. Group-buy
 * payment types map to third-party platforms, and SaleoutConfig gathers these values into one DTO
 * on each read.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MemberSetting;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.DTOs.SaleOutGetConfig;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using Newtonsoft.Json;
using SqlSugar;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 数据缓存：配置、营业日期、服务费、团购支付等计算项
    /// </summary>
    public partial class DataCache
    {
        #region 配置

        /// <summary>
        /// 门店系统配置在 system_config 表中的键
        /// </summary>
        public const string ShopSystemConfigKey = "ShopSystemConfig";

        /// <summary>
        /// POS全局配置在 system_config 表中的键
        /// </summary>
        public const string PosGlobalConfigKey = "PosGlobalConfig";

        /// <summary>
        /// 展示配置在 system_config 表中的键
        /// </summary>
        public const string PosShowConfigKey = "PosShowConfig";

        /// <summary>
        /// 会员业务设置在 mem_member_setting 表中的设置类型
        /// </summary>
        public const int MemberBusinessSettingType = 1;

        /// <summary>
        /// 读取 system_config 表中以JSON保存的配置，没有时返回新对象
        /// </summary>
        private T GetJsonConfig<T>(string configKey) where T : class, new()
        {
            // Each config key gets its own cache entry, "Config_" plus the key, and all of them
            // are tied to SystemConfigInfo, so RemoveCache<SystemConfigInfo> drops every one. A
            // missing row, a blank value or a JSON null all yield a new T, so callers never see
            // null. Malformed JSON throws, and GetCache does not keep the failed entry.
            return GetCache("Config_" + configKey, db =>
            {
                var row = db.Queryable<SystemConfigInfo>().Where(t => t.Key == configKey).First();
                if (row == null || row.Value.IsNullOrWhiteSpace())
                {
                    return new T();
                }
                return JsonConvert.DeserializeObject<T>(row.Value) ?? new T();
            }, typeof(SystemConfigInfo));
        }

        /// <summary>
        /// 应用配置（云端接口地址、MQTT 服务器）
        /// </summary>
        public LocalAppConfigVModel AppConfig => ShopConfig.Instance.AppConfig;

        /// <summary>
        /// 门店系统配置（线上配置）
        /// </summary>
        public ShopSystemConfigVModel OnlineConfig => GetJsonConfig<ShopSystemConfigVModel>(ShopSystemConfigKey);

        /// <summary>
        /// POS全局配置（离线配置）
        /// </summary>
        public PosGlobalConfigVModel OfflineConfig => GetJsonConfig<PosGlobalConfigVModel>(PosGlobalConfigKey);

        /// <summary>
        /// POS全局配置副本（修改后保存用，不影响缓存）
        /// </summary>
        public PosGlobalConfigVModel OfflineConfigClone => OfflineConfig.DeepCloneByEmit();

        /// <summary>
        /// 展示配置
        /// </summary>
        public PosShowConfigVModel ShowConfig => GetJsonConfig<PosShowConfigVModel>(PosShowConfigKey);

        /// <summary>
        /// 会员业务设置，没有设置时为 null
        /// </summary>
        public BusinessSettingConfig MemberConfig => GetCache(nameof(MemberConfig), db =>
        {
            // Takes the first normal-status row of setting type 1. The query has no OrderBy, so
            // with several such rows the pick follows the database's order. A null result is
            // cached like any other value until MemMemberSettingInfo is cleared.
            var setting = db.Queryable<MemMemberSettingInfo>().Where(t => t.SettingType == MemberBusinessSettingType && t.StatusCode == StatusNormal).First();
            if (setting == null || setting.SettingConfig.IsNullOrWhiteSpace())
            {
                return null;
            }
            return JsonConvert.DeserializeObject<BusinessSettingConfig>(setting.SettingConfig);
        }, typeof(MemMemberSettingInfo));

        /// <summary>
        /// 当前副屏配置（正常状态的副屏方案），没有时为 null
        /// </summary>
        public SecondScreenConfig CurrentSecondScreenConfig => GetCache(nameof(CurrentSecondScreenConfig), db =>
        {
            // The most recently modified normal-status plan wins. The int columns are cast
            // straight to the show-type enums, so a number with no named member becomes an unnamed
            // enum value rather than an error.
            var plan = db.Queryable<BiSecondScreenSettingPlanInfo>().Where(t => t.StatusCode == StatusNormal).OrderByDescending(t => t.ModifiedOn).First();
            if (plan == null)
            {
                return null;
            }
            return new SecondScreenConfig
            {
                Id = plan.Id,
                SettingPlanName = plan.SettingPlanName,
                WhitoutOrderShowType = (SecondScreenWithoutOrderShowType)plan.WhitoutOrderShowType,
                WhitoutOrderConfig = plan.WhitoutOrderConfig,
                OrderingShowType = (SecondScreenOrderingShowType)plan.OrderingShowType,
                OrderingConfig = plan.OrderingConfig,
                IsEnable = plan.IsEnable,
            };
        }, typeof(BiSecondScreenSettingPlanInfo));

        /// <summary>
        /// 终端本地配置（按设备序列号），没有保存过时为带默认值的新配置
        /// </summary>
        public PosLocalConfigVModel GetLocalConfig(string deviceSn)
        {
            // A null serial shares the cache entry of the empty serial, so the key is always
            // "LocalConfig_" followed by a string.
            deviceSn ??= string.Empty;
            return GetCache("LocalConfig_" + deviceSn, db =>
            {
                // Any non-zero status counts as a saved row, and the latest modification wins.
                var row = db.Queryable<PosLocalConfigInfo>().Where(t => t.DeviceSn == deviceSn && t.StatusCode != 0).OrderByDescending(t => t.ModifiedOn).First();
                PosLocalConfigVModel config = null;
                if (row != null && !row.ConfigJson.IsNullOrWhiteSpace())
                {
                    // Unlike GetJsonConfig, bad JSON here is logged and replaced by defaults, so
                    // the read still succeeds.
                    try
                    {
                        config = JsonConvert.DeserializeObject<PosLocalConfigVModel>(row.ConfigJson);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error($"终端[{deviceSn}]本地配置解析失败", ex);
                    }
                }
                // The default is built from the cached payment types. That is why this entry also
                // lists BiPaymentPatternInfo: a change to payment types rebuilds the default.
                return config ?? new PosLocalConfigVModel(PaymentTypes);
            }, typeof(PosLocalConfigInfo), typeof(BiPaymentPatternInfo));
        }

        /// <summary>
        /// 终端本地配置副本（修改后保存用，不影响缓存）
        /// </summary>
        public PosLocalConfigVModel GetLocalConfigClone(string deviceSn)
        {
            // The clone lets callers edit before saving without changing the instance other
            // readers get from the cache.
            return GetLocalConfig(deviceSn).DeepCloneByEmit();
        }

        /// <summary>
        /// 本机是否为主机（服务IP列表中有本机地址）
        /// </summary>
        public static async Task<bool> IsHost()
        {
            // Blank entries are dropped and the rest are trimmed. With no service IP configured,
            // this machine is never the host.
            var serviceIps = Instance.OfflineConfig?.ServiceIPList?.Where(t => !t.IsNullOrWhiteSpace()).Select(t => t.Trim()).ToList();
            if (serviceIps == null || serviceIps.Count == 0)
            {
                return false;
            }
            // Loopback names are always counted as local, so a configured loopback entry matches
            // on every machine.
            var localAddresses = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "127.0.0.1", "localhost", "::1" };
            try
            {
                // Adds the host name, its DNS-resolved addresses and every IPv4 unicast address of
                // each network interface. If a step throws, the error is logged and the addresses
                // gathered so far are still compared.
                var hostName = Dns.GetHostName();
                localAddresses.Add(hostName);
                foreach (var address in await Dns.GetHostAddressesAsync(hostName))
                {
                    localAddresses.Add(address.ToString());
                }
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (var unicast in nic.GetIPProperties().UnicastAddresses)
                    {
                        if (unicast.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            localAddresses.Add(unicast.Address.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("读取本机地址失败", ex);
            }
            // The match is an exact string comparison that ignores case; one matching configured
            // entry is enough to make this machine the host.
            return serviceIps.Any(localAddresses.Contains);
        }

        #endregion

        #region 营业日期、市别

        /// <summary>
        /// 最近日结营业日期的缓存时长
        /// </summary>
        private static readonly TimeSpan DaySettlementCacheDuration = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Time of the last day-settlement query. ClearAll and
        /// RemoveCache&lt;PosDaySettlementInfo&gt; reset it to MinValue, which forces a fresh query
        /// on the next read.
        /// </summary>
        private DateTime _lastDaySettlementCheckTime = DateTime.MinValue;
        /// <summary>
        /// Date part of the latest settled BusinessDate, or null when the table has no rows.
        /// </summary>
        private DateTime? _lastDaySettlementDate;
        /// <summary>
        /// Guards both fields, so a reader never sees a new date paired with an old check time.
        /// </summary>
        private readonly object _daySettlementLock = new object();

        /// <summary>
        /// 最近一次日结的营业日期，没有日结时为 null
        /// </summary>
        private DateTime? LastDaySettlementDate
        {
            get
            {
                lock (_daySettlementLock)
                {
                    // Queries at most once every 30 seconds. Between checks, a settlement recorded
                    // elsewhere shows up only after the window ends, unless the cache is cleared
                    // first.
                    if (DateTime.Now - _lastDaySettlementCheckTime > DaySettlementCacheDuration)
                    {
                        // Uses a fresh client rather than GetCache, because this value has its own
                        // time-based expiry.
                        var last = QuerierInstance.Queryable<PosDaySettlementInfo>().OrderByDescending(t => t.BusinessDate).First();
                        _lastDaySettlementDate = last?.BusinessDate.Date;
                        _lastDaySettlementCheckTime = DateTime.Now;
                    }
                    return _lastDaySettlementDate;
                }
            }
        }

        /// <summary>
        /// 营业日切换时间：门店配置的营业日切换时间，未配置时为最早市别的开始时间，没有市别时为零点
        /// </summary>
        public TimeSpan BusinessDayStartTime
        {
            get
            {
                var setting = OnlineConfig?.BusinessDayStartTime;
                // The configured text must parse as a TimeSpan in the range [0, 24h). For example,
                // "05:00" is used as five hours, while anything that fails to parse, or falls
                // outside that range, drops through to the timespans.
                if (!setting.IsNullOrWhiteSpace() && TimeSpan.TryParse(setting, out var start) && start >= TimeSpan.Zero && start < TimeSpan.FromDays(1))
                {
                    return start;
                }
                var timespans = BusinessTimespans;
                // The fallback is the earliest start among the enabled timespans, or midnight when
                // there are none.
                return timespans.Count > 0 ? timespans.Min(t => t.StartTime) : TimeSpan.Zero;
            }
        }

        /// <summary>
        /// 当前营业日期：切换时间前属于前一营业日；该营业日已日结时为日结日期的下一天
        /// </summary>
        public DateTime CurrentBusinessDate
        {
            get
            {
                var now = RMSDateTime.Now;
                // Example: with a day start of 05:00, 02:30 on the 10th belongs to the 9th, and
                // 06:00 on the 10th belongs to the 10th.
                var date = now.TimeOfDay < BusinessDayStartTime ? now.Date.AddDays(-1) : now.Date;
                var lastSettled = LastDaySettlementDate;
                // If that date is already settled, the day after the settlement is used instead.
                // With the 10th settled and a computed date of the 10th, the result is the 11th,
                // so sales after settlement fall into the next business day.
                if (lastSettled.HasValue && lastSettled.Value >= date)
                {
                    date = lastSettled.Value.AddDays(1);
                }
                return date;
            }
        }

        /// <summary>
        /// 当前营业时间（系统统一时钟的当前时刻）
        /// </summary>
        public DateTime CurrentBusinessTime => RMSDateTime.Now;

        /// <summary>
        /// 当前时刻所在的市别（支持跨零点的市别），不在任何市别内时为 null
        /// </summary>
        public BiBusinessTimespanInfo GetCurrentBusinessTimespan()
        {
            var now = RMSDateTime.Now.TimeOfDay;
            // A timespan whose start is later than its end wraps past midnight: 22:00–02:00
            // matches 23:00 and 01:00 but not 03:00. The start is inclusive and the end exclusive.
            // Spans are ordered by StartTime, so when they overlap the earliest-starting one wins.
            return BusinessTimespans.FirstOrDefault(t => t.StartTime <= t.EndTime
                ? now >= t.StartTime && now < t.EndTime
                : now >= t.StartTime || now < t.EndTime);
        }

        #endregion

        #region 服务费

        /// <summary>
        /// 启用的服务费方案
        /// </summary>
        public List<BmServiceFeePlanPublishedInfo> ServiceFeePlans => GetEntityList<BmServiceFeePlanPublishedInfo>(nameof(ServiceFeePlans), q => q.Where(t => t.StatusCode == StatusNormal && t.IsEnable == 1));

        /// <summary>
        /// 启用的服务费方案（带明细）
        /// </summary>
        public List<ServiceFeePlanVModel> ServiceFeePlanModels => GetCache(nameof(ServiceFeePlanModels), db =>
        {
            // Details for all plans are loaded once and grouped by PlanId, keeping SortIndex order
            // within each plan; a plan without details gets an empty list. ServiceFeePlans is read
            // through its own cache entry, which is why both entity types are listed as sources.
            var details = db.Queryable<BmServiceFeePlanDetailPublishedInfo>().OrderBy(t => t.SortIndex).ToList().GroupBy(t => t.PlanId).ToDictionary(t => t.Key, t => t.ToList());
            return ServiceFeePlans.Select(t => new ServiceFeePlanVModel
            {
                ServiceFeePlan = t,
                Details = details.TryGetValue(t.PlanId, out var list) ? list : new List<BmServiceFeePlanDetailPublishedInfo>(),
            }).ToList();
        }, typeof(BmServiceFeePlanPublishedInfo), typeof(BmServiceFeePlanDetailPublishedInfo));

        /// <summary>
        /// 区域当前可用的服务费方案（区域、有效日期、星期、日期、市别都符合）
        /// </summary>
        /// <param name="floorId">区域ID</param>
        /// <param name="businessTimespanId">市别ID，0 时取当前市别</param>
        public static List<ServiceFeePlanVModel> GetServiceFeePlans(long floorId, long businessTimespanId = 0)
        {
            var cache = Instance;
            var now = RMSDateTime.Now;
            // Zero means the caller did not pick a timespan. If the clock is outside every
            // timespan it stays 0, and only plans valid for all timespans pass the check below.
            if (businessTimespanId == 0)
            {
                businessTimespanId = cache.GetCurrentBusinessTimespan()?.BusinessTimespanId ?? 0;
            }
            // DayOfWeek numbers Sunday as 0; this maps it to 7, so weekdays run 1–7 (Monday is 1,
            // Sunday is 7).
            var weekDay = now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)now.DayOfWeek;
            return cache.ServiceFeePlanModels.Where(m =>
            {
                var plan = m.ServiceFeePlan;
                // Each check applies only when its "all" flag is not 1, and a plan is kept only if
                // every applicable check passes. Here an empty floor list rejects the plan,
                // because no floor Id is contained in it.
                if (plan.IsAllFloor != 1 && !SplitIds(plan.ValidFloorIdList).Contains(floorId))
                    return false;
                if (plan.IsAllDate != 1)
                {
                    // The date range is inclusive at both ends and compares dates only, ignoring
                    // the time of day.
                    if (now.Date < plan.ValidBeginDate.Date || now.Date > plan.ValidEndDate.Date)
                        return false;
                    var weeks = SplitIds(plan.ValidWeeks);
                    // An empty week list allows any weekday. Sunday matches either 7 or 0 in the
                    // list, so both numbering styles work.
                    if (weeks.Count > 0 && !weeks.Contains(weekDay) && !(weekDay == 7 && weeks.Contains(0)))
                        return false;
                }
                // Day of month is checked only when a list is given, whereas an empty timespan
                // list on the next check rejects the plan.
                if (plan.IsAllDays != 1 && !plan.ValidDays.IsNullOrWhiteSpace() && !SplitIds(plan.ValidDays).Contains(now.Day))
                    return false;
                if (plan.IsAllTimespans != 1 && !SplitIds(plan.ValidTimespans).Contains(businessTimespanId))
                    return false;
                return true;
            }).ToList();
        }

        /// <summary>
        /// 拆分逗号分隔的ID串
        /// </summary>
        private static List<long> SplitIds(string ids)
        {
            // Blank input gives an empty list; each caller decides what an empty list means for
            // its field.
            if (ids.IsNullOrWhiteSpace())
            {
                return new List<long>();
            }
            // Accepts both bracketed JSON-style arrays and plain text. Brackets and quotes are
            // stripped, and ASCII comma, full-width comma, semicolon and pipe all act as
            // separators, so "[3,5]" and "3|5" both give 3 and 5. Values that ToLong turns into a
            // negative number are dropped.
            return ids.Trim('[', ']').Split(new[] { ',', '，', ';', '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(t => t.Trim().Trim('"').ToLong(-1)).Where(t => t >= 0).ToList();
        }

        #endregion

        #region 团购支付

        /// <summary>
        /// 支付方式类型对应的团购平台（团购券支付方式：美团、抖音、大众点评、电子小票，见结账团购券扫码），
        /// 不是团购支付时为 NoPlatform
        /// </summary>
        public ThirdPlatformType GetGroupPlatformTypeByPayment(long paymentPatternType)
        {
            // MeiTuan and DaZhongDianPin payments both map to Meituan, Douyin maps to douYin, and
            // DianZiXiaoPiao maps to ele. Every other value, including numbers with no enum
            // member, maps to NoPlatform.
            return paymentPatternType switch
            {
                (long)BusinessLogicCommon.Enums.PaymentPatternType.MeiTuan => ThirdPlatformType.Meituan,
                (long)BusinessLogicCommon.Enums.PaymentPatternType.DaZhongDianPin => ThirdPlatformType.Meituan,
                (long)BusinessLogicCommon.Enums.PaymentPatternType.Douyin => ThirdPlatformType.douYin,
                (long)BusinessLogicCommon.Enums.PaymentPatternType.DianZiXiaoPiao => ThirdPlatformType.ele,
                _ => ThirdPlatformType.NoPlatform
            };
        }

        /// <summary>
        /// 支付方式对应的团购平台，不是团购支付时为 NoPlatform
        /// </summary>
        public ThirdPlatformType GetGroupPlatformTypeByPayment(BiPaymentPatternInfo payment)
        {
            // A null payment is treated as a non-group payment instead of throwing.
            return payment == null ? ThirdPlatformType.NoPlatform : GetGroupPlatformTypeByPayment(payment.PaymentPatternType);
        }

        /// <summary>
        /// 支付方式对应的团购平台名称，不是团购支付时为空字符串
        /// </summary>
        public string GetGroupPlatformTypeNameByPayment(BiPaymentPatternInfo payment)
        {
            var platform = GetGroupPlatformTypeByPayment(payment);
            // The name comes from the platform enum's description through GetDescription.
            return platform == ThirdPlatformType.NoPlatform ? string.Empty : platform.GetDescription();
        }

        /// <summary>
        /// 是否团购支付
        /// </summary>
        public static bool IsGroupPay(long paymentPatternType)
        {
            // Goes through the singleton, so this check and the platform lookup always use the
            // same mapping.
            return Instance.GetGroupPlatformTypeByPayment(paymentPatternType) != ThirdPlatformType.NoPlatform;
        }

        /// <summary>
        /// 结账可用的团购支付方式（启用的）
        /// </summary>
        public List<BiPaymentPatternInfo> GetCheckoutGroupCouponPayments()
        {
            // Keeps only enabled payment types whose pattern type maps to a platform, in the
            // SortIndex order of PaymentTypes.
            return PaymentTypes.Where(t => t.IsEnable == 1 && IsGroupPay(t.PaymentPatternType)).ToList();
        }

        #endregion

        #region 运行时数据

        /// <summary>
        /// 点餐配置（门店、营业日期、当前市别、启用的支付方式），每次读取时按缓存数据生成
        /// </summary>
        public SaleoutConfigDTO SaleoutConfig
        {
            get
            {
                // Built fresh on every read, so it always reflects the current clock, business
                // date and timespan. OnlineConfig is never null here, because GetJsonConfig falls
                // back to a new object.
                var shop = ShopConfig.Instance;
                var timespan = GetCurrentBusinessTimespan();
                return new SaleoutConfigDTO
                {
                    OrgId = shop.OrgId,
                    ShopCode = shop.ShopCode,
                    ShopName = shop.ShopName,
                    BusinessDate = CurrentBusinessDate,
                    BusinessTimespanId = timespan?.BusinessTimespanId ?? 0,
                    BusinessTimespanName = timespan?.BusinessTimespanName ?? string.Empty,
                    IsOpenHandover = OnlineConfig.IsOpenHandover == 1,
                    Payments = PaymentTypes.Where(t => t.IsEnable == 1).ToList(),
                };
            }
        }

        /// <summary>
        /// 移动点餐登录会话（会话ID -> 会话）
        /// </summary>
        public ConcurrentDictionary<string, SessionContextCache> SessionContextCacheDic { get; } = new ConcurrentDictionary<string, SessionContextCache>();

        /// <summary>
        /// 当前售出缓存：点菜页购物车明细的副本（售罄状态重新计算时更新）
        /// </summary>
        public List<OrderItemData> CurSaleOutCaches { get; set; } = new List<OrderItemData>();

        #endregion
    }

    /// <summary>
    /// 数据缓存扩展方法
    /// </summary>
    public static class DataCacheExtend
    {
        /// <summary>
        /// 区域当前可用的服务费方案
        /// </summary>
        public static List<ServiceFeePlanVModel> GetServiceFeePlans(this long floorId, long businessTimespanId = 0)
        {
            // Lets a floor Id call the static filter directly. A timespan Id of 0 still means "use
            // the current timespan".
            return DataCache.GetServiceFeePlans(floorId, businessTimespanId);
        }
    }
}
