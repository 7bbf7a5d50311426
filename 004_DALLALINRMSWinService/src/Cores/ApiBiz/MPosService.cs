/*
 * Serves the mobile POS terminals' API calls on the local service. It fetches shop configuration
 * from the cloud or the LAN, logs users in, syncs cached base data and returns table orders, and
 * it passes order, table and booking operations on to business services. Each request gets a fresh
 * instance bound to its HttpRequest, so helpers can read the terminal type, device id, IP and
 * machine name from it. Base-data sync and table-order listing both keep static, process-wide hash
 * state, so clients send back what they last saw and receive only what changed. Terminal info
 * uploads are throttled per device and run in the background.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Service;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Msg;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.DTOs.SaleOutGetConfig;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Sys;
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

public partial class MPosService : BaseWebApiServiceFacade
{
    /// <summary>
    /// Upper bound on idempotency entries. Once the map is larger than this,
    /// CleanupIdempotencyTradeNos sweeps on every new entry and evicts the oldest entries beyond
    /// the limit.
    /// </summary>
    private const int IdempotencyTradeNoMapLimit = 10000;

    /// <summary>
    /// Static counter shared by all requests and incremented with Interlocked for each new trade
    /// number. Every 100th increment triggers an expiry sweep even while the map is under its
    /// limit.
    /// </summary>
    private static int IdempotencyTradeNoCleanupCount = 0;

    /// <summary>
    /// Number of global-version snapshots kept after expired ones are pruned, keeping the newest by
    /// SnapshotTime. A client holding an older version gets a full response.
    /// </summary>
    private const int TableOrderVersionHistoryLimit = 20;

    /// <summary>
    /// Minimum gap, in seconds, between terminal info uploads for one client device id.
    /// </summary>
    private const int TerminalInfoUploadIntervalSeconds = 30;

    /// <summary>
    /// Creates a new instance per call, bound to the given request; nothing is cached between
    /// requests.
    /// </summary>
    public static MPosService Instance(HttpRequest request)
    {
        return new MPosService(request);
    }

    /// <summary>
    /// Protected, so outside code creates instances through Instance.
    /// </summary>
    protected MPosService(HttpRequest request)
    {
        _request = request;
    }

    /// <summary>
    /// 从云端拉取门店信息
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<GetShopInfoFromCloudResult> GetShopInfoFromCloud(GetShopInfoFromCloudRequest request)
    {
        #region 获取门店信息

        // Read before validation because it is needed later to build the connection string.
        var terminalType = WebApiHelper.GetTerminalType(_request);

        // Rejects a missing request, a non-positive shop id or a blank Mac with code 1, before any
        // cloud call is made.
        if (request == null || request.ShopId <= 0 || request.Mac.IsNullOrWhiteSpace())
        {
            return new GetShopInfoFromCloudResult
            {
                ResultCode = 1,
            };
        }

        var result = await GetInitShopInfoFromCloud(request.ShopId, request.Mac, _request);

        // Passes on the cloud's own failure code; a null result is reported as 1.
        if (result == null || result.ResultCode != 0)//门店信息获取失败
        {
            return new GetShopInfoFromCloudResult
            {
                ResultCode = result?.ResultCode ?? 1,
            };
        }
        #endregion

        #region 返回数据

        // The connection string is derived from the PosConfig just returned by the cloud, not from
        // the local cached config.
        var minConnectionString = await GetMiConnectionStringAsync(result.PosConfig, terminalType);

        var ret = new GetShopInfoFromCloudResult
        {
            ResultCode = 0,
            PosConfig = result.PosConfig,
            PrinterConfig = result.PrinterConfig,
            PaymentInterface = result.PaymentInterface,
            MiConnectionString = minConnectionString,
        };
        #endregion

        return ret;
    }

    /// <summary>
    /// 获取云端门店信息，用于门店切换。
    /// </summary>
    public async Task<GetShopInfoFromCloudResult> GetShopInfoForSwitch()
    {
        // Only an authenticated user can switch shops, and the shop id comes from that session
        // user rather than from the request body.
        if (!WebApiHelper.IsUserAuthenticated(_request, out var user))
        {
            return new GetShopInfoFromCloudResult
            {
                ResultCode = 1,
            };
        }

        var result = await GetInitCloudShopInfo(user.ShopId);
        if (result == null || result.ResultCode != 0)
        {
            return new GetShopInfoFromCloudResult
            {
                ResultCode = result?.ResultCode ?? 1,
            };
        }

        var terminalType = WebApiHelper.GetTerminalType(_request);
        // Built the same way as in GetShopInfoFromCloud, so both entry points return the same
        // shape of result.
        var minConnectionString = await GetMiConnectionStringAsync(result.PosConfig, terminalType);

        return new GetShopInfoFromCloudResult
        {
            ResultCode = 0,
            PosConfig = result.PosConfig,
            PrinterConfig = result.PrinterConfig,
            PaymentInterface = result.PaymentInterface,
            MiConnectionString = minConnectionString,
        };
    }

    /// <summary>
    /// 获取局域网共享连接信息
    /// </summary>
    /// <returns></returns>
    public async Task<GetLanConnectionInfoResult> GetLanConnectionInfo()
    {
        // Uses the cached config or refreshes it. If it is still null, the caller gets
        // ConfigLoseErr with a message asking it to retry.
        var posConfig = await GetOrRefreshAndGetPosConfig();
        if (posConfig == null)
        {
            return new GetLanConnectionInfoResult()
            {
                ResultCode = (int)ResultErrCode.ConfigLoseErr,
                Msg = "获取门店信息失败,请稍后重试APP内刷新门店信息或重启点序主屏",
            };
        }

        var terminalType = WebApiHelper.GetTerminalType(_request);
        var ip = WebApiHelper.GetClientIP(_request);
        // The MQTT client IP is echoed back only when the request carries the POS MQTT header;
        // otherwise it is an empty string.
        var mqttClientIp = WebApiHelper.HasPosMqttClientHeader(_request) ? ip : string.Empty;

        // forceLocalIp passes the caller's own IP, so the connection string is built for the
        // address this client reached the service on.
        var minConnectionString = await GetMiConnectionStringAsync(posConfig, terminalType, forceLocalIp: ip);

        var data = Mapper.Map<PosConfig, GetLanConnectionInfoResult>(posConfig);
        data.ResultCode = (int)ResultErrCode.Success;
        data.MiConnectionString = minConnectionString;
        data.MqttClientIp = mqttClientIp;

        // Fire-and-forget so the response is not delayed; any exception is only logged. When more
        // than one known device shares this IP, a single RepeatConnect MQTT message with a null
        // payload is sent, because the loop breaks after its first pass.
        Task.Run(async () =>
        {
            try
            {
                var devices = DataCache.Instance.FindPosDevicesByIp.Invoke(ip);
                if (!devices.IsNullOrEmpty() && devices.Count() > 1)
                {
                    foreach (var device in devices.OrderByDescending(s => s.LastConnectionTime))
                    {
                        MqttClientUtil.SendMsg(MqttMsgType.RepeatConnect, null);

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("点序手持终端IP冲突提示异常", ex);
            }
        });

        // Also not awaited; the per-device throttle inside UploadTerminalInfo decides whether
        // anything is sent.
        Task.Run(() => UploadTerminalInfo());

        return data;
    }

    /// <summary>
    /// 获取局域网初始化门店配置
    /// </summary>
    /// <returns></returns>
    public async Task<GetInitShopInfoByLANResult> InitShopInfoByLAN()
    {
        var posConfig = await GetOrRefreshAndGetPosConfig();
        if (posConfig == null)
        {
            return new GetInitShopInfoByLANResult()
            {
                ResultCode = (int)ResultErrCode.ConfigLoseErr,
                Msg = "获取门店信息失败,请稍后重试APP内刷新门店信息或重启点序主屏",
            };
        }

        // Printer config, payment interface and MPos install settings are gathered so that a LAN
        // client can initialise from one response.
        var printerConfig = await GetOrRefreshAndGetPrinterConfig();
        var paymentInterface = await GetPaymentInterface();
        var posSetting = await GetSettingAsync<MPosSettingDTO>(SettingName.MPos安装_设置);

        var data = Mapper.Map<PosConfig, GetInitShopInfoByLANResult>(posConfig);
        data.PosConfig = Mapper.Map<PosConfig, GetInitPosConfigResult>(posConfig);
        data.PrinterConfig = printerConfig;
        data.PaymentInterface = paymentInterface;
        data.MposSetting = posSetting;
        data.ResultCode = (int)ResultErrCode.Success;
        // LAN initialisation returns no connection string, unlike the cloud entry points above.
        data.MiConnectionString = null;
        return data;
    }

    /// <summary>
    /// 聚合App基础数据
    /// </summary>
    /// <returns></returns>
    public Task<BaseDataCacheSyncResult> SyncBaseData(BaseDataCacheSyncRequest requestData)
    {
        #region 上传终端信息

        // Upload failures are logged and swallowed so that a sync still returns data.
        try
        {
            UploadTerminalInfo();
        }
        catch (Exception ex)
        {
            LogUtil.Error("上传终端信息触发异常", ex);
        }
        #endregion

        // A null request is treated as empty, which falls through to requesting every DataCache
        // property whose name ends in "Data".
        requestData ??= new BaseDataCacheSyncRequest();
        // Both maps ignore case, and entries are keyed by the resolved property name, so
        // "goodsdata" and "GoodsData" end up in the same entry.
        var changedKeyDataMap = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
        var lastSyncTimeMap = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

        foreach (var dataKey in GetRequestedDataKeys(requestData))
        {
            try
            {
                var propertyInfo = FindDataCacheProperty(dataKey);
                // Keys that match no public DataCache property are skipped without an error.
                if (propertyInfo == null) continue;

                var value = propertyInfo.GetValue(DataCache.Instance);
                var valueString = JsonConvert.SerializeObject(value);
                // The serialized JSON is hashed. SyncedAt moves forward only when the hash differs
                // from the one stored for this property.
                var syncState = GetOrCreateSyncState(propertyInfo.Name, valueString);
                // Every resolved key reports its sync time, even when unchanged, so the client can
                // store it and send it back next time.
                lastSyncTimeMap[propertyInfo.Name] = syncState.SyncedAt;

                // Data is included when the client sent no time for the key, or when its time
                // truncated to seconds is earlier. For example, with SyncedAt at 10:00:05, a
                // client time of 10:00:05.700 truncates to 10:00:05 and the data is skipped, while
                // 10:00:04.900 truncates to 10:00:04 and the data is sent.
                if (!requestData.LastSyncTimeMap.TryGetValue(propertyInfo.Name, out var lastSyncTime) ||
                    TruncateToSecond(lastSyncTime) < syncState.SyncedAt)
                {
                    // A null cache value is sent as an explicit JSON null, so the key still
                    // appears among the changed data.
                    changedKeyDataMap[propertyInfo.Name] = value is null ? JValue.CreateNull() : JToken.FromObject(value);
                }
            }
            catch (Exception ex)
            {
                // A failure on one key is logged and the remaining keys are still processed.
                LogUtil.Error($"获取MPOS基础数据[{dataKey}]失败", ex);
            }
        }

        // Data is an empty string when nothing changed; otherwise it is the Zstd-compressed JSON
        // of property name to value. All work above runs synchronously and the result is wrapped
        // with Task.FromResult.
        return Task.FromResult(new BaseDataCacheSyncResult
        {
            DataKeyLastSyncTimeMap = lastSyncTimeMap,
            Data = changedKeyDataMap.Count <= 0 ? string.Empty : CompressUtil.CompressByZstdEncoding(JsonConvert.SerializeObject(changedKeyDataMap))
        });
    }

    /// <summary>
    /// Explicit keys are trimmed, blanks are dropped and duplicates are removed ignoring case. They
    /// are not limited to "Data" properties; only the default list, used when no keys are sent,
    /// applies that suffix filter.
    /// </summary>
    private static List<string> GetRequestedDataKeys(BaseDataCacheSyncRequest requestData)
    {
        if (!requestData.DataKeys.IsNullOrEmpty())
        {
            return requestData.DataKeys
                .Select(NormalizeDataKey)
                .Where(s => !s.IsNullOrWhiteSpace())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        return typeof(DataCache).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.Name.EndsWithIgnoreCase("Data"))
            .Select(p => p.Name)
            .ToList();
    }

    /// <summary>
    /// Looks up a public instance property of DataCache ignoring case, and returns null when none
    /// matches.
    /// </summary>
    private static PropertyInfo FindDataCacheProperty(string dataKey)
    {
        return typeof(DataCache).GetProperty(
            NormalizeDataKey(dataKey),
            BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
    }

    /// <summary>
    /// Null or whitespace keys become an empty string, which GetRequestedDataKeys then filters out.
    /// </summary>
    private static string NormalizeDataKey(string dataKey)
    {
        return dataKey.IsNullOrWhiteSpace() ? string.Empty : dataKey.Trim();
    }

    /// <summary>
    /// Drops sub-second ticks so that stored sync times compare evenly with client times passed
    /// through TruncateToSecond.
    /// </summary>
    private static DateTime NowTruncatedToSeconds()
    {
        var now = DateTime.Now;
        return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
    }

    private static DateTime TruncateToSecond(DateTime dateTime)
    {
        return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
    }

    /// <summary>
    /// On the first sighting of a key, records its hash with the current second. Later calls update
    /// the time only when the hash changes. The lock makes this check and update atomic across
    /// concurrent syncs. For example, identical data at 10:00 and 10:05 both return 10:00, and
    /// changed data at 10:07 returns 10:07.
    /// </summary>
    private static SyncState GetOrCreateSyncState(string dataKey, string dataString)
    {
        var hash = ComputeSha256Hex(dataString);
        lock (SyncStateLocker)
        {
            if (!SyncStateMap.TryGetValue(dataKey, out var syncState))
            {
                syncState = new SyncState();
                syncState.State = hash;
                syncState.SyncedAt = NowTruncatedToSeconds();
                SyncStateMap[dataKey] = syncState;
            }
            else if (!syncState.State.Equals(hash, StringComparison.Ordinal))
            {
                syncState.State = hash;
                syncState.SyncedAt = NowTruncatedToSeconds();
            }

            return syncState;
        }
    }

    private static string ComputeSha256Hex(string str)
    {
        // Hashes the UTF-8 bytes, treating null as an empty string, and returns uppercase hex.
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(str ?? string.Empty));
        return Convert.ToHexString(bytes);
    }

    /// <summary>
    /// Returns the same trade number for a key while its entry is younger than
    /// IdempotencyTradeNoExpireTime, and removes and replaces an expired entry. If another request
    /// adds the key between the lookup and TryAdd, TryAdd fails and the loop looks again, returning
    /// the winner's number. In that case tradeNoFactory may run more than once, and the extra
    /// numbers are discarded.
    /// </summary>
    private static string GetOrCreateIdempotentTradeNo(string idempotencyKey, Func<string> tradeNoFactory)
    {
        DateTime now;
        IdempotencyEntry cacheItem;
        do
        {
            now = DateTime.UtcNow;
            if (IdempotencyTradeNoMap.TryGetValue(idempotencyKey, out var historyCacheItem))
            {
                if (now - historyCacheItem.CreatedTime < IdempotencyTradeNoExpireTime)
                {
                    return historyCacheItem.TradeNo;
                }

                IdempotencyTradeNoMap.TryRemove(idempotencyKey, out _);
            }

            cacheItem = new IdempotencyEntry
            {
                TradeNo = tradeNoFactory(),
                CreatedTime = now,
            };
        } while (!IdempotencyTradeNoMap.TryAdd(idempotencyKey, cacheItem));

        // Cleanup runs only on the path where a new entry was added.
        CleanupIdempotencyTradeNos(now);
        return cacheItem.TradeNo;
    }

    /// <summary>
    /// Returns early unless this is every 100th call or the map is over its limit. It then removes
    /// expired entries first, and after that the oldest entries still over the limit. For example,
    /// with a limit of 10000 and 10050 entries left after the expiry pass, the 50 oldest entries
    /// are removed.
    /// </summary>
    private static void CleanupIdempotencyTradeNos(DateTime now)
    {
        if (Interlocked.Increment(ref IdempotencyTradeNoCleanupCount) % 100 != 0 &&
            IdempotencyTradeNoMap.Count <= IdempotencyTradeNoMapLimit)
        {
            return;
        }

        var expireTime = now.Subtract(IdempotencyTradeNoExpireTime);
        foreach (var item in IdempotencyTradeNoMap)
        {
            if (item.Value.CreatedTime < expireTime)
            {
                IdempotencyTradeNoMap.TryRemove(item.Key, out _);
            }
        }

        var overflowCount = IdempotencyTradeNoMap.Count - IdempotencyTradeNoMapLimit;
        if (overflowCount <= 0) return;

        foreach (var item in IdempotencyTradeNoMap.OrderBy(s => s.Value.CreatedTime).Take(overflowCount).Select(s => s.Key))
        {
            IdempotencyTradeNoMap.TryRemove(item, out _);
        }
    }

    /// <summary>
    /// 上传终端信息
    /// </summary>
    private void UploadTerminalInfo()
    {
        var terminalType = WebApiHelper.GetTerminalType(_request);
        // Cloud-service callers and requests without a device id never upload.
        if (terminalType == TerminalType.云端服务) return;

        var clientDeviceId = WebApiHelper.GetClientDeviceId(_request);
        if (clientDeviceId.IsNullOrWhiteSpace()) return;

        var now = DateTime.Now;
        // Throttles uploads per device. TryUpdate and TryAdd act as compare-and-swap, so when
        // several requests arrive together only one claims the slot. For example, with the last
        // upload at 10:00:00, a call at 10:00:20 returns early, while one at 10:00:31 updates the
        // time and uploads.
        if (TerminalInfoLastUploadTimeMap.TryGetValue(clientDeviceId, out var lastUploadTime))
        {
            if ((now - lastUploadTime).TotalSeconds < TerminalInfoUploadIntervalSeconds) return;
            if (!TerminalInfoLastUploadTimeMap.TryUpdate(clientDeviceId, now, lastUploadTime)) return;
        }
        else if (!TerminalInfoLastUploadTimeMap.TryAdd(clientDeviceId, now))
        {
            return;
        }

        // The slot is claimed before the request model is built, so a null model still uses up the
        // 30-second window.
        var info = BuildBindTerminalRequest();
        if (info == null) return;

        // Hands off to the overload that takes the model and runs it on the thread pool without
        // awaiting it.
        _ = Task.Run(() => UploadTerminalInfo(info));
    }

    /// <summary>
    /// Assembles the bind model from request headers, and returns null when the device id is blank.
    /// </summary>
    private BindTerminalRequestModel BuildBindTerminalRequest()
    {
        var clientDeviceId = WebApiHelper.GetClientDeviceId(_request);
        if (clientDeviceId.IsNullOrWhiteSpace()) return null;

        var terminalType = WebApiHelper.GetTerminalType(_request);
        var machineName = WebApiHelper.GetClientMachineName(_request);
        var terminalVersion = WebApiHelper.GetClientTerminalVersion(_request);
        var ip = WebApiHelper.GetClientIP(_request);
        var (terminalName, terminalOsName) = SplitClientNameAndOs(machineName);
        var terminalOsType = GetTerminalOsType(terminalOsName);

        return new BindTerminalRequestModel
        {
            DeviceId = clientDeviceId,
            TerminalType = terminalType,
            TerminalVersion = terminalVersion,
            TerminalName = terminalName,
            TerminalIp = ip,
            TerminalMac = string.Empty,
            TerminaOsType = terminalOsType,
            TerminalOsName = terminalOsName.IsNullOrWhiteSpace() ? terminalType.GetDescription() : terminalOsName,
            DiskRemainingCapacity = 0,
            InstallPath = string.Empty
        };
    }
    /// <summary>
    /// 解析机器名：XXXAndroid手机 -> (前部 XXX，后部 Android手机)
    /// </summary>
    private static (string TerminalName, string TerminalOsName) SplitClientNameAndOs(string machineName)
    {
        // Blank machine names produce two empty strings.
        if (machineName.IsNullOrWhiteSpace())
            return (string.Empty, string.Empty);

        // 识别系统类型:
        // - Android/iOS/Windows/macOS/tvOS/watchOS：机器名中带有系统类型时，需要拆分
        var osKeywords = new[] { "Android", "iOS", "Windows", "macOS", "tvOS", "watchOS" };

        // Keywords are tried in array order as case-insensitive substrings, and the first match
        // found after position 0 decides the split. For example, "Front Desk Android 12" gives
        // ("Front Desk", "Android 12").
        foreach (var keyword in osKeywords)
        {
            var idx = machineName.IndexOf(keyword, StringComparison.OrdinalIgnoreCase);
            // A match at index 0 means the name starts with the keyword, so that keyword is not
            // used to split and the next one is tried.
            if (idx <= 0) continue;

            var terminalName = machineName.Substring(0, idx).TrimEnd();
            var terminalOsName = machineName.Substring(idx).Trim();
            // If the prefix is only whitespace, the whole trimmed name is used as the terminal
            // name. For example, "  Android" gives ("Android", "Android").
            return (terminalName.IsNullOrWhiteSpace() ? machineName.Trim() : terminalName, terminalOsName);
        }

        return (machineName.Trim(), string.Empty);
    }

    /// <summary>
    /// 系统类型 TerminaOsType(0-未知系统及Windows，1-Android，2-IOS,3-MacOS)
    /// </summary>
    /// <param name="osName"></param>
    /// <returns></returns>
    private static int GetTerminalOsType(string osName)
    {
        // Windows, tvOS, watchOS and blank names all map to 0. The "mac" prefix test catches
        // "macOS" and any name starting with "mac".
        if (osName.IsNullOrWhiteSpace()) return 0;
        if (osName.StartsWith("Android", StringComparison.OrdinalIgnoreCase)) return 1;
        if (osName.StartsWith("iOS", StringComparison.OrdinalIgnoreCase)) return 2;
        if (osName.StartsWith("mac", StringComparison.OrdinalIgnoreCase)) return 3;
        return 0;
    }

    /// <summary>
    /// 查询用户当前是否可点单及岗位等权限
    /// </summary>
    /// <param name="requestData"></param>
    /// <returns></returns>
    public async Task<LoginResult> CheckUserLastLogin(CheckUserLastLoginRequest requestData)
    {
        // The session id combines the machine name and the user id, so the same user on different
        // terminals gets different sessions.
        var sessionId = WebApiHelper.GetClientMachineName(_request) + "_" + requestData.UserId;
        var result = WebApiProxy.CheckUserLogin(sessionId, requestData.UserId);

        return await LoginWithSession(sessionId, result);
    }

    /// <summary>
    /// 处理登录数据并返回登录结果
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="loginInfo"></param>
    /// <returns></returns>
    private async Task<LoginResult> LoginWithSession(string sessionId, LoginInfo loginInfo)
    {
        // A non-success ResultState yields a generic error naming the user and the terminal. A
        // non-success ErrCode instead passes the proxy's own code and message through.
        if (loginInfo.ResultState != ResultState.Success)
        {
            return new LoginResult()
            {
                ResultCode = (int)(ResultErrCode.Err),
                Msg = $"验证账户[{loginInfo.UserName}]出现状况，请重新验证.操作终端：{WebApiHelper.GetClientMachineName(_request)}",
            };
        }

        if (loginInfo.ErrCode != (int)ResultErrCode.Success)
        {
            return new LoginResult()
            {
                ResultCode = loginInfo.ErrCode,
                Msg = loginInfo.Msg,
            };
        }

        #region set user info to session

        // The session lifetime passed on is 12 when the MPos login setting equals "loginExpire"
        // and 1 otherwise; its unit is set by CreateSessionAfterThirdPartyAuth.
        var sessionExpireDuration = AppGlobal.GetSetting(SettingName.MPos登录方式_设置).IfNull("").Trim() == "loginExpire" ? 12 : 1;
        var authResult = await AuthService.Instance.CreateSessionAfterThirdPartyAuth(sessionId, true, sessionExpireDuration, loginInfo);
        loginInfo.SessionID = authResult.userSession.SessionId;
        // Overwrites any existing cache entry for this session id. The entry keeps the user, the
        // shop and the MPos account credentials used later in the session.
        DataCache.Instance.SessionContextCacheDic[loginInfo.SessionID] = new SessionContextCache { SessionId = loginInfo.SessionID, UserId = loginInfo.UID, ShopId = loginInfo.ShopId, MposUserAccount = loginInfo.UserName, MposUserPassword = loginInfo.UserPWD };

        if (authResult.sessionUserTokenHandler != null)
        {
            // When the auth service supplies a token handler, it rewrites the token before the
            // token is returned to the client.
            loginInfo.Token = authResult.sessionUserTokenHandler.Invoke(loginInfo.Token);
        }

        //写点餐终端信息
        WebApiHelper.WriteAppTerminalInfo(_request, loginInfo.UID);

        #endregion

        #region 组装登录结果

        // OprInfo includes the staff record only if it is neither deleted nor disabled. Areas are
        // sorted by AreaNo and filtered the same way, and PrintTemplate is set only when the POS
        // type is "Fast".
        var result = new LoginResult()
        {
            ResultCode = 0,
            Msg = "",
            SessionID = loginInfo.SessionID,
            Token = loginInfo.Token,
            UID = loginInfo.UID,
            KID = loginInfo.KID,
            UserName = loginInfo.UserName,
            FullName = loginInfo.FullName,
            OprID = loginInfo.OprID,
            MobilePhoneNum = loginInfo.MobilePhoneNum,
            UserType = loginInfo.UserType,
            LoginType = loginInfo.LoginType,
            LoginTime = loginInfo.LoginTime,
            NowDateTime = DateTime.Now,
            ShopId = loginInfo.ShopId,
            BranchId = DataCache.Instance.Shop?.BranchID,
            loginInfo = new LoginStaffAdditionalInfo()
            {
                IsRouteOrderConfirm = loginInfo.IsRouteOrderConfirm,
                IsVoidOrder = loginInfo.IsVoidOrder,
                IsOpenWash = loginInfo.IsOpenWash,
                IsManualOrder = loginInfo.IsManualOrder,
                IsChatOrder = loginInfo.IsChatOrder,
                IsOpenMultiple = loginInfo.IsOpenMultiple,
                WorkCode = loginInfo.WorkCode,
                IsOpenPc = loginInfo.IsOpenPc,
                IsOpenRestaurant = loginInfo.IsOpenRestaurant,
                IsGroupon = loginInfo.IsGroupon,

                RID = loginInfo.AdminRole?.RID,
                RoleBaseType = loginInfo.AdminRole?.RoleBaseType,

                StaffId = loginInfo.OprID,
                Passport = loginInfo.UserName,
                StaffName = loginInfo.FullName,
                StaffMobile = loginInfo.Mobile,
            },
            PosConfig = AppGlobal.PosConfig,
            BasicInfo = new LoginBasicInfoVModel()

            {
                ShopInfo = DataCache.Instance.Shop,
                OprInfo = DataCache.Instance.Staff?.FirstOrDefault(s => s.StaffId == loginInfo.OprID && s.IsDel == 0 && s.IsEnable == 1).IfNullDefaultConvert(x => new LoginStaffInfoVModel()

                {
                    StaffId = x.StaffId,
                    Passport = x.Passport,
                    StaffName = x.StaffName
                }),
                AreaInfo = DataCache.Instance.TableArea?.Values.OrderBy(s => s.AreaNo).Where(s => s.IsDel == 0 && s.IsEnable == 1).ToList(),
                TableInfo = DataCache.Instance.Table?.Where(s => s.IsDel == 0 && s.IsEnable == 1).ToList(),
                PaymentConfig = DataCache.Instance.PaymentConfig,
                SaleoutConfig = DataCache.Instance.SaleoutConfig,
                KitchenType = DataCache.Instance.KitchenType,
                KitchenInfo = DataCache.Instance.KitchenInfo,
                DeviceInfo = DataCache.Instance.PosDevice,
                PrintTemplate = AppGlobal.PosConfig.Type == "Fast" ? AppGlobal.PrintTemplateFast : null
            }
        };

        #endregion

        return result;
    }

    /// <summary>
    /// 登录
    /// </summary>
    /// <param name="requestData"></param>
    /// <returns></returns>
    public async Task<LoginResult> Login(LoginRequest requestData)
    {
        // Unlike CheckUserLastLogin, the session id here is the client IP alone.
        var sessionId = WebApiHelper.GetClientIP(_request);
        var result = WebApiProxy.MPosLogin(sessionId, requestData.UserCode, requestData.UserPassword);

        return await LoginWithSession(sessionId, result);
    }

    /// <summary>
    /// 打开交班窗口
    /// POS/MPOS端【点击交班】时调用
    /// </summary>
    /// <param name="requestData"></param>
    /// <returns></returns>
    public async Task<MPosOpenHandoverResult> OpenHandover(MPosOpenHandoverRequest requestData)
    {
        // Passes the request straight to the proxy together with the HTTP request.
        return await WebApiProxy.MPosOpenHandover(requestData, _request);
    }

    /// <summary>
    /// 获取云端表台订单
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<FindTableOrderListResult> FindTableOrderList(FindTableOrderListRequest request)
    {
        // Refreshes table orders using the client's last global version and its related-order
        // flag.
        var result = await AppTableOrderService.Instance.UpdateTableOrder(request.GlobalVersion, request.FindRelatedOrderMap);
        // Pruning comes first so that an expired snapshot is never used as a diff base.
        PruneTableOrderVersionSnapshots();
        result ??= new TableOrderResult();
        var tableOrders = result.TableOrders ?? [];
        var currentItemSnapshots = BuildTableOrderVersionMap(tableOrders);
        // The global version hashes the per-order hashes sorted by key, so the same set of orders
        // gives the same version whatever their list order.
        var currentVersion = ComputeGlobalVersion(currentItemSnapshots);
        var globalVersion = currentVersion;

        // With no orders, a matching version returns nothing to change. A different version
        // returns a full, empty result so the client drops its orders. No snapshot is saved in
        // either case.
        if (tableOrders.Count <= 0)
        {
            if (currentVersion == request.GlobalVersion)
            {
                return BuildFindTableOrderListResult(false, globalVersion, [], []);
            }

            return BuildFindTableOrderListResult(true, globalVersion, [], []);
        }

        // When the client is already current, only the snapshot's timestamp is refreshed and no
        // data is sent.
        if (currentVersion == request.GlobalVersion)
        {
            SaveTableOrderVersionSnapshot(currentVersion, currentItemSnapshots);
            return BuildFindTableOrderListResult(false, globalVersion, [], []);
        }

        // A full list is sent when the client asks for one, when FindRelatedOrderMap is 1, or when
        // the client's version is no longer among the stored snapshots.
        if (request.IsFull || request.FindRelatedOrderMap == 1 ||
            !TableOrderVersionSnapshots.TryGetValue(request.GlobalVersion, out var snapshot))
        {
            SaveTableOrderVersionSnapshot(currentVersion, currentItemSnapshots);
            return BuildFindTableOrderListResult(true, globalVersion, tableOrders, []);
        }

        var previousItemSnapshots = snapshot.Versions;
        // Orders count as changed if they are new or their hash differs, and as deleted if their
        // key is missing now. For example, a previous {A:h1, B:h2} and a current {A:h1x, C:h3}
        // give A and C as changed and B as deleted.
        var changedItemKeys = currentItemSnapshots
            .Where(s => !previousItemSnapshots.TryGetValue(s.Key, out var hash) ||
                        !hash.Equals(s.Value, StringComparison.Ordinal))
            .Select(s => s.Key)
            .ToHashSet(StringComparer.Ordinal);
        var deletedKeys = previousItemSnapshots.Keys
            .Where(s => !currentItemSnapshots.ContainsKey(s))
            .ToList();
        var changedTableOrders = tableOrders
            .Where(s => changedItemKeys.Contains(BuildTableOrderKey(s)))
            .ToList();

        // The current state is stored so that the next request can diff against this version.
        SaveTableOrderVersionSnapshot(currentVersion, currentItemSnapshots);

        return BuildFindTableOrderListResult(false, globalVersion, changedTableOrders, deletedKeys);
    }

    private static FindTableOrderListResult BuildFindTableOrderListResult(bool isFull, string globalVersion,
        List<TableOrderVModel> tableOrders, List<string> deletedKeys)
    {
        // Data is left empty when there are no orders to send; DeletedKeys is passed through as
        // given.
        var tableOrderDataJson = JsonConvert.SerializeObject(tableOrders);
        return new FindTableOrderListResult
        {
            IsFull = isFull,
            GlobalVersion = globalVersion,
            Data = tableOrders.Count <= 0 ? string.Empty : CompressUtil.CompressByZstdEncoding(tableOrderDataJson),
            DeletedKeys = deletedKeys,
        };
    }

    private static Dictionary<string, string> BuildTableOrderVersionMap(List<TableOrderVModel> tableOrders)
    {
        var itemSnapshots = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var tableOrder in tableOrders)
        {
            // Orders that share the same key overwrite each other, and the last one in the list
            // wins.
            itemSnapshots[BuildTableOrderKey(tableOrder)] = ComputeTableOrderVersion(tableOrder);
        }
        return itemSnapshots;
    }

    private static string ComputeGlobalVersion(Dictionary<string, string> itemSnapshots)
    {
        var hashPairs = string.Join("|", itemSnapshots
            .OrderBy(s => s.Key, StringComparer.Ordinal)
            .Select(s => $"{s.Key}:{s.Value}"));
        return ComputeSha256Hex(hashPairs);
    }

    private static void SaveTableOrderVersionSnapshot(string globalVersion, Dictionary<string, string> itemSnapshots)
    {
        // Blank versions are never stored.
        if (globalVersion.IsNullOrWhiteSpace()) return;

        // A new snapshot copies the map so that later changes to the caller's dictionary do not
        // reach it. An existing snapshot keeps its content, because the same version implies the
        // same hashes, and only its time is refreshed.
        if (!TableOrderVersionSnapshots.TryGetValue(globalVersion, out var snapshot))
        {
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
        // The first pass drops snapshots older than TableOrderVersionSnapshotExpireTime. The
        // second keeps only the newest TableOrderVersionHistoryLimit snapshots.
        var expireBefore = DateTime.Now.Subtract(TableOrderVersionSnapshotExpireTime);
        var expiredSnapshotKeys = TableOrderVersionSnapshots
            .Where(s => s.Value.SnapshotTime < expireBefore)
            .Select(s => s.Key)
            .ToList();

        foreach (var snapshotKey in expiredSnapshotKeys)
        {
            TableOrderVersionSnapshots.Remove(snapshotKey);
        }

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

    private static string BuildTableOrderKey(TableOrderVModel tableOrder)
    {
        // The key has the form "TableId:OrderId:ConsumptionId".
        return $"{tableOrder.TableId}:{tableOrder.OrderId}:{tableOrder.ConsumptionId}";
    }

    private static string ComputeTableOrderVersion(TableOrderVModel tableOrder)
    {
        // Only these fields are hashed, so a change to any other field of a table order does not
        // produce a new version.
        var itemJson = JsonConvert.SerializeObject(new
        {
            tableOrder.TableId,
            tableOrder.ConsumptionId,
            tableOrder.CartId,
            tableOrder.CartContent,
            tableOrder.OrderId,
            tableOrder.FloorId,
            tableOrder.TableName,
            tableOrder.SignFlag,
            tableOrder.TablePeopleNum,
            tableOrder.BookOrders,
        });
        return ComputeSha256Hex(itemJson);
    }


    /// <summary>
    /// 获取点餐配置
    /// </summary>
    /// <returns></returns>
    public async Task<GetSaleoutConfigsResult> GetSaleoutConfigs()
    {
        // Runs on the thread pool, and null cache collections are replaced with empty lists.
        return await Task.Run(() =>
        {
            var result = new GetSaleoutConfigsResult
            {
                GlobalVersion = AppGlobal.GlobalVersion, //程序版本
                Customers = DataCache.Instance.Customer.IfNullNewList(), //门店会员 
                Desks = DataCache.Instance.Desk.IfNullNewList(), //桌位信息，MPOS用，可忽略
                DiscountPlan = DataCache.Instance.DiscountPlan.IfNullNewList(), //折扣方案
                Goods = DataCache.Instance.Goods.IfNullNewList(), //商品 
                Staffs = DataCache.Instance.Staff.IfNullNewList(), //员工
                KitchenTypes = DataCache.Instance.KitchenType.IfNullNewList(),//出品厨房，MPOS用，POS不需要获取
                Payments = DataCache.Instance.PaymentConfig.IfNullNewList(), // 支付方式
                RightNos = DataCache.Instance.CashierInfo.IfNullNewList(), //收银员信息，只有MPOS用到
            };

            return result;
        });
    }

    /// <summary>
    /// 保存订单
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task SaveSaleout(SaveSaleoutRequest request)
    {
        #region 获取token校验用户权限

        // The user id comes from the request and is passed to order handling along with the
        // request.
        string userId = WebApiHelper.GetClientUID(_request);

        #endregion

        #region 补充订单扩展信息

        SaleoutConfigDTO saleoutConfig = await SaleoutConfigService.Instance.GetSaleoutConfigData();

        #endregion

        await PosOrderService.Instance.HandleSaleout(request, userId);
    }

    /// <summary>
    /// 保存数据
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task SaveSaleouts(SaveSaleoutsRequest request)
    {
        #region 获取token校验用户权限

        // The user id is taken the same way as in SaveSaleout, and the whole batch is handed over
        // together.
        string userId = WebApiHelper.GetClientUID(_request);

        #endregion

        #region 补充订单扩展信息

        SaleoutConfigDTO saleoutConfig = await SaleoutConfigService.Instance.GetSaleoutConfigData();
        #endregion

        await PosOrderService.Instance.HandleSaleouts(request, userId);
    }


    /// <summary>
    /// 取消订单
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task CancelSaleout(CancelSaleoutRequest request)
    {
        // Cancels by consumption id alone.
        await PosOrderService.Instance.CancelOrder(request.ConsumptionId);
    }


    /// <summary>
    /// 更新子订单商品出品剩余量
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task UpdateSaleoutLeftNum(UpdateSaleoutLeftNumRequest request)
    {
        // The client's user id is passed along with the new remaining quantities.
        string userId = WebApiHelper.GetClientUID(_request);

        await PosOrderService.Instance.UpdateOrderCartLeftNum(request, userId);
    }

    /// <summary>
    /// 清台（缺席/占位处理）
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task ClearTable(ClearTableRequest request)
    {
        await PosOrderService.Instance.ClearTable(request);
    }
    /// <summary>
    /// 开台
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<OpenTableResult> OpenTable(AddOrderVModel request)
    {
        // The result of opening the table comes straight from the order service.
        return await PosOrderService.Instance.OpenTable(request);
    }

    /// <summary>
    /// 预约订单 -- 已到店
    /// </summary>
    /// <param name="bookingOrderId"></param>
    /// <returns></returns>
    public async Task BookOrderArrived(long bookingOrderId)
    {
        await BookingOrderService.Instance.UpdateIsArrived(bookingOrderId);
    }

    /// <summary>
    /// 获取预约订单
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<List<PosBookingOrderInfo>> GetBookOrders(GetBookOrdersRequest request)
    {
        // Bookings are listed for the staff id and passport given by the client.
        return await BookingOrderService.Instance.GetListForPos(request.StaffId, request.Passport);
    }

    /// <summary>
    /// 预约开台预操作
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<BookOpenTablePrepareResult> BookOpenTablePrepare(BookOpenTablePrepareRequest request)
    {
        // Prepares opening the given tables for the booking and returns the service's result
        // unchanged.
        return await BookingOrderService.Instance.OpenTablePrepare(request.BookingOrderId, request.TableIds);
    }
}
