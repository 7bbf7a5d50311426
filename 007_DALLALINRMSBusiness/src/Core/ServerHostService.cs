/*
 * Picks and remembers the local WebAPI and TCP host ports for this run and publishes the machine's
 * IPs in the POS global configuration. Both port getters share one semaphore; the first call to
 * each resolves its port once, and each excludes the other's port so the two never pick the same
 * number once the other is set. Ports chosen while the database is down stay in memory, and
 * SavePort writes them on the first later call made when IsDbOk is true.
 */
using System.Net.NetworkInformation;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 主机服务：本机服务的 WebAPI 端口、TCP 主机端口与服务IP，保存在POS全局配置（OfflineConfig）中供其他终端连接
    /// </summary>
    public static class ServerHostService
    {
        /// <summary>
        /// 默认 WebAPI 端口（被占用时向后查找）
        /// </summary>
        public const int DefaultWebAPIPort = 8090;

        /// <summary>
        /// 默认 TCP 主机端口（被占用时向后查找）
        /// </summary>
        public const int DefaultServerHostPort = 8091;

        /// <summary>
        /// 查找可用端口的范围
        /// </summary>
        private const int PortSearchCount = 100;

        /// <summary>
        /// Serializes both port getters, so the excluded port read from the other property cannot
        /// change during selection.
        /// </summary>
        private static readonly SemaphoreSlim _locker = new SemaphoreSlim(1, 1);

        /// <summary>
        /// 本次运行的 WebAPI 端口（未确定时为0）
        /// </summary>
        public static int WebAPIPort { get; private set; }

        /// <summary>
        /// 本次运行的 TCP 主机端口（未确定时为0）
        /// </summary>
        public static int ServerHostPort { get; private set; }

        /// <summary>
        /// 获取本次运行的 WebAPI 端口：首次取配置的端口（未配置或被占用时取可用端口），数据库可用时保存到配置
        /// </summary>
        public static async Task<int> GetWebAPIPort()
        {
            await _locker.WaitAsync();
            try
            {
                if (WebAPIPort <= 0)
                {
                    var config = await GetGlobalConfig();
                    // With no readable configuration the configured port is 0, which ChoosePort
                    // skips in favour of the search from the default.
                    WebAPIPort = ChoosePort(config?.WebAPIPort.ToInt() ?? 0, DefaultWebAPIPort, ServerHostPort);
                }
                // Runs on every call, not just the first, so a port chosen before the database was
                // reachable is stored once it is.
                await SavePort(WebAPIPort.ToString(), c => c.WebAPIPort, (c, v) => c.WebAPIPort = v, nameof(WebAPIPort));
                return WebAPIPort;
            }
            finally
            {
                _locker.Release();
            }
        }

        /// <summary>
        /// 获取本次运行的 TCP 主机端口：首次取配置的端口（未配置或被占用时取可用端口），数据库可用时保存到配置
        /// </summary>
        public static async Task<int> GetServerHostPort()
        {
            await _locker.WaitAsync();
            try
            {
                if (ServerHostPort <= 0)
                {
                    var config = await GetGlobalConfig();
                    ServerHostPort = ChoosePort(config?.ServerHostPort.ToInt() ?? 0, DefaultServerHostPort, WebAPIPort);
                }
                await SavePort(ServerHostPort.ToString(), c => c.ServerHostPort, (c, v) => c.ServerHostPort = v, nameof(ServerHostPort));
                return ServerHostPort;
            }
            finally
            {
                _locker.Release();
            }
        }

        /// <summary>
        /// 保存本机的有效IP到配置（ServiceIPList），供其他终端连接本机服务
        /// </summary>
        public static async Task SetServiceIPToDataBase()
        {
            var ips = NetWorkUtil.GetEffectiveIps() ?? new List<string>();
            var config = DataCache.Instance.OfflineConfigClone;
            // The comparison is order-sensitive, so the same IPs in a different order are saved
            // again; a null stored list is always replaced.
            if (config.ServiceIPList != null && config.ServiceIPList.SequenceEqual(ips)) return;
            config.ServiceIPList = ips;
            await new PosConfigService().SavePosConfigAsync(config, nameof(config.ServiceIPList));
            LogUtil.Info("保存服务IP：" + string.Join(",", ips));
        }

        /// <summary>
        /// 端口是否被占用（TCP 监听、TCP 连接或 UDP 监听）
        /// </summary>
        public static bool PortInUse(int port)
        {
            var properties = IPGlobalProperties.GetIPGlobalProperties();
            // A port counts as busy if any TCP listener, UDP listener or TCP connection uses it
            // locally, so one held only by an outgoing connection is skipped too.
            return properties.GetActiveTcpListeners().Any(p => p.Port == port)
                   || properties.GetActiveUdpListeners().Any(p => p.Port == port)
                   || properties.GetActiveTcpConnections().Any(c => c.LocalEndPoint.Port == port);
        }

        #region 私有方法

        /// <summary>
        /// 选择端口：配置的端口可用时用它，否则从默认端口向后找第一个可用端口
        /// </summary>
        private static int ChoosePort(int configPort, int defaultPort, int excludePort)
        {
            // The configured port is kept when it is free and not the other service's port.
            if (configPort > 0 && configPort != excludePort && !PortInUse(configPort)) return configPort;
            // Example: default 8090 with 8091 excluded tries 8090, skips 8091, then continues from
            // 8092 up to 8189.
            for (var port = defaultPort; port < defaultPort + PortSearchCount; port++)
            {
                if (port != excludePort && !PortInUse(port)) return port;
            }
            // When all 100 candidates are busy the configured or default port is returned even
            // though it is in use.
            return configPort > 0 ? configPort : defaultPort;
        }

        /// <summary>
        /// 读取POS全局配置，数据库不可用时为 null
        /// </summary>
        private static async Task<PosGlobalConfigVModel> GetGlobalConfig()
        {
            try
            {
                if (DbConnectHelper.IsDbOk) return await new PosConfigService().GetGlobalConfigFromDb();
                // 启动时端口先于数据库检查任务读取：按设置的连接直接读取，不改变连接状态
                var connectionString = await DbConnectHelper.GetSettingConnectionString();
                // A missing or unreachable saved connection returns null, leaving ChoosePort to
                // use defaults.
                if (connectionString.IsNullOrWhiteSpace() || !await DbConnectHelper.CheckDbIsOK(connectionString)) return null;
                // A separate client is created and disposed here, leaving the shared Db and IsDbOk
                // untouched.
                using var db = DbConnectHelper.CreateClient(connectionString);
                return await new PosConfigService().GetGlobalConfigFromDb(db);
            }
            catch (Exception ex)
            {
                LogUtil.Error("读取POS全局配置失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 端口与配置不同时保存到配置；数据库不可用时不保存
        /// </summary>
        private static async Task SavePort(string port, Func<PosGlobalConfigVModel, string> getter, Action<PosGlobalConfigVModel, string> setter, string name)
        {
            // Without a working database nothing is written and the port lives only in memory for
            // this run.
            if (!DbConnectHelper.IsDbOk) return;
            var config = DataCache.Instance.OfflineConfigClone;
            // Compared as strings; an unchanged value skips both the write and the log entry.
            if (getter(config) == port) return;
            setter(config, port);
            await new PosConfigService().SavePosConfigAsync(config, name);
            LogUtil.Info($"保存{name}：{port}");
        }

        #endregion
    }
}
