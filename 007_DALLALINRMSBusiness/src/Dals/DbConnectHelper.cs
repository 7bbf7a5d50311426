/*
 * Owns the application's single SqlSugar client and the connection-string files it comes from.
 * Init reads the saved string, probes the server with SELECT 1, and only then creates or keeps the
 * shared client and sets IsDbOk. CheckDBConnection handles a failing saved string: it offers the
 * history list to a caller-supplied picker, resolves an IP or full string, probes it and saves it.
 * Public file methods share _fileLocker so two calls never read or write the settings and history
 * files at once, and every save also records the string in the history keyed by server.
 */
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using MySqlConnector;
using SqlSugar;

namespace DALLALIN.RMS.Business.Dals
{
    /// <summary>
    /// 数据库连接管理
    /// 连接字符串保存在程序目录 settings/database.config（一行连接字符串）；
    /// 连接过的数据库记录在 settings/database.history（每行“名称|连接字符串”）；
    /// POS 目录下的本地服务配置为 WinService/settings/database.config。
    /// </summary>
    public static class DbConnectHelper
    {
        #region 常量与路径

        /// <summary>
        /// 默认连接模板（未保存过连接时使用，服务器由调用方指定）
        /// </summary>
        private const string DefaultConnectionTemplate = "Server=127.0.0.1;Port=3306;Database=rms;User ID=rms;Password=rms_pass;";

        /// <summary>
        /// 数据库端口（局域网查找数据库时探测的端口）
        /// </summary>
        private const uint DbPort = 3306;

        /// <summary>
        /// 检测连接时的超时时间（秒）
        /// </summary>
        private const int TestConnectionTimeout = 3;

        /// <summary>
        /// SemaphoreSlim is not reentrant, so code already holding it calls the private file
        /// helpers instead of the public methods.
        /// </summary>
        private static readonly SemaphoreSlim _fileLocker = new SemaphoreSlim(1, 1);
        private static readonly object _dbLocker = new object();
        /// <summary>
        /// Replaced only inside _dbLocker by Init; other code reads it through Db.
        /// </summary>
        private static SqlSugarScope _db;

        /// <summary>
        /// 配置目录
        /// </summary>
        public static string SettingDirectory => Path.Combine(AppContext.BaseDirectory, "settings");

        /// <summary>
        /// 数据库连接配置文件
        /// </summary>
        public static string SettingFilePath => Path.Combine(SettingDirectory, "database.config");

        /// <summary>
        /// 连接过的数据库记录文件
        /// </summary>
        public static string HistoryFilePath => Path.Combine(SettingDirectory, "database.history");

        /// <summary>
        /// 本地服务（WinService）的数据库连接配置文件
        /// </summary>
        public static string ServiceSettingFilePath => Path.Combine(AppContext.BaseDirectory, "WinService", "settings", "database.config");

        #endregion

        #region 状态

        /// <summary>
        /// 数据库是否已初始化并可连接
        /// </summary>
        public static bool IsDbOk { get; private set; }

        /// <summary>
        /// 当前使用的连接字符串
        /// </summary>
        public static string ConnectionString { get; private set; }

        /// <summary>
        /// 当前数据库客户端（线程安全，事务按异步流程隔离）
        /// </summary>
        public static ISqlSugarClient Db
        {
            get
            {
                // Copied to a local so the null check and the return use the same reference.
                var db = _db;
                if (db == null) throw new MessageException("数据库未初始化");
                return db;
            }
        }

        #endregion

        #region 初始化

        /// <summary>
        /// 读取配置的连接字符串并初始化数据库客户端；未配置或无法连接时抛出异常，IsDbOk 为 false
        /// </summary>
        public static async Task Init()
        {
            var connectionString = await GetSettingConnectionString();
            if (connectionString.IsNullOrWhiteSpace())
            {
                // Failures clear IsDbOk but leave any earlier client in _db, so Db can still
                // return it while IsDbOk reports false.
                IsDbOk = false;
                throw new MessageException("未配置数据库连接");
            }

            if (!await CheckDbIsOK(connectionString))
            {
                IsDbOk = false;
                throw new MessageException("无法连接数据库");
            }

            lock (_dbLocker)
            {
                // An unchanged connection string keeps the existing client, so repeated Init calls
                // do not build new ones.
                if (_db == null || ConnectionString != connectionString)
                {
                    _db = CreateClient(connectionString);
                    ConnectionString = connectionString;
                }
                IsDbOk = true;
            }
            // Only the server part is logged, keeping the account details out of the log.
            LogUtil.Info("数据库连接成功：" + new MySqlConnectionStringBuilder(connectionString).Server);
        }

        /// <summary>
        /// 创建数据库客户端
        /// </summary>
        public static SqlSugarScope CreateClient(string connectionString)
        {
            // Connections open per operation and close afterwards; InitKeyType.Attribute takes
            // keys and identities from entity attributes.
            return new SqlSugarScope(new ConnectionConfig
            {
                ConfigId = "rms",
                DbType = SqlSugar.DbType.MySql,
                ConnectionString = connectionString,
                IsAutoCloseConnection = true,
                InitKeyType = InitKeyType.Attribute
            }, db =>
            {
                // Every failed SQL statement is logged together with its SQL text.
                db.Aop.OnError = ex => LogUtil.Error("执行SQL错误：" + ex.Sql, ex);
            });
        }

        #endregion

        #region 连接检测

        /// <summary>
        /// 按IP生成检测用连接字符串（端口 3306，账号、库名取已保存的连接，未保存时取默认值）
        /// </summary>
        public static string BuildTestConnectionByIp(string ip)
        {
            MySqlConnectionStringBuilder builder;
            try
            {
                // Reads the file without _fileLocker; the catch covers both read errors and an
                // unparsable string by falling back to the template.
                var setting = ReadSettingFile(SettingFilePath);
                builder = new MySqlConnectionStringBuilder(setting.IsNullOrWhiteSpace() ? DefaultConnectionTemplate : setting);
            }
            catch
            {
                builder = new MySqlConnectionStringBuilder(DefaultConnectionTemplate);
            }

            // Only server, port and timeout are replaced; account and database name come from the
            // saved or default string.
            builder.Server = ip?.Trim() ?? string.Empty;
            builder.Port = DbPort;
            builder.ConnectionTimeout = TestConnectionTimeout;
            return builder.ConnectionString;
        }

        /// <summary>
        /// 检测连接字符串能否连接数据库
        /// </summary>
        public static async Task<bool> CheckDbIsOK(string connectionString)
        {
            if (connectionString.IsNullOrWhiteSpace()) return false;
            try
            {
                var builder = new MySqlConnectionStringBuilder(connectionString);
                // Caps the connect wait at 15 seconds: a saved 30 becomes 15, while the 3 from
                // BuildTestConnectionByIp stays 3.
                if (builder.ConnectionTimeout > TestConnectionTimeout * 5) builder.ConnectionTimeout = TestConnectionTimeout * 5;
                await using var connection = new MySqlConnection(builder.ConnectionString);
                await connection.OpenAsync();
                await using var command = connection.CreateCommand();
                command.CommandText = "SELECT 1";
                var result = await command.ExecuteScalarAsync();
                // Any exception, including a timeout or malformed string, is logged at debug level
                // and reported as false.
                return Convert.ToInt32(result) == 1;
            }
            catch (Exception ex)
            {
                LogUtil.Debug("数据库连接检测失败：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 检测数据库连接：已保存的连接可用则返回 true；
        /// 否则把连接过的数据库（“名称|连接字符串”）交给 selectConnection 选择，
        /// 选择结果（IP 或连接字符串，空为未选择）可连接时保存并返回 true。
        /// </summary>
        public static async Task<bool> CheckDBConnection(Func<List<string>, Task<string>> selectConnection)
        {
            var setting = await GetSettingConnectionString();
            // A working saved connection returns at once without reading history or calling the
            // picker.
            if (!setting.IsNullOrWhiteSpace() && await CheckDbIsOK(setting))
            {
                return true;
            }

            if (selectConnection == null) return false;

            var histories = await GetConnectionHistories();
            var selected = await selectConnection(histories);
            if (selected.IsNullOrWhiteSpace()) return false;

            // 选择结果可能是完整连接字符串，也可能是IP（有该IP的连接记录时用记录的连接字符串）
            var connectionString = selected;
            // A string containing '=' is taken as a full connection string; otherwise it is a
            // server name matched against the "name|" prefix of history lines.
            if (!selected.Contains('='))
            {
                var history = histories.FirstOrDefault(h => h.StartsWith(selected.Trim() + "|", StringComparison.OrdinalIgnoreCase));
                // The text after the first '|' of the matching entry is its stored string; a name
                // with no entry gets a string built by BuildTestConnectionByIp.
                connectionString = history != null ? history.Substring(history.IndexOf('|') + 1) : BuildTestConnectionByIp(selected);
            }
            if (!await CheckDbIsOK(connectionString)) return false;

            // Saves only when the string differs, ignoring case, which avoids rewriting the
            // settings and history for the same connection.
            if (!string.Equals(await GetSettingConnectionString(), connectionString, StringComparison.OrdinalIgnoreCase))
            {
                await SaveSettingConnectionString(connectionString);
            }
            return true;
        }

        #endregion

        #region 配置读写

        /// <summary>
        /// 读取已保存的连接字符串，没有时为空字符串
        /// </summary>
        public static async Task<string> GetSettingConnectionString()
        {
            await _fileLocker.WaitAsync();
            try
            {
                return ReadSettingFile(SettingFilePath);
            }
            finally
            {
                _fileLocker.Release();
            }
        }

        /// <summary>
        /// 保存连接字符串，并记入连接过的数据库
        /// </summary>
        public static async Task SaveSettingConnectionString(string connectionString)
        {
            await _fileLocker.WaitAsync();
            try
            {
                await WriteSettingFile(SettingFilePath, connectionString);
                await AddHistory(connectionString);
            }
            finally
            {
                _fileLocker.Release();
            }
        }

        /// <summary>
        /// 保存本地服务（WinService）的连接字符串，服务启动时读取
        /// </summary>
        public static async Task SaveServiceSettingConnectionString(string connectionString)
        {
            if (connectionString.IsNullOrWhiteSpace()) return;
            await _fileLocker.WaitAsync();
            try
            {
                await WriteSettingFile(ServiceSettingFilePath, connectionString);
            }
            finally
            {
                _fileLocker.Release();
            }
        }

        /// <summary>
        /// 按IP生成连接字符串并保存
        /// </summary>
        public static async Task SaveDbConnectionForIp(string ip)
        {
            if (ip.IsNullOrWhiteSpace()) throw new MessageException("请输入数据库IP");
            var builder = new MySqlConnectionStringBuilder(BuildTestConnectionByIp(ip));
            // 检测时的短超时不带入正式连接
            builder.Remove("Connection Timeout");
            await SaveSettingConnectionString(builder.ConnectionString);
        }

        /// <summary>
        /// 连接过的数据库（每项“名称|连接字符串”）
        /// </summary>
        public static async Task<List<string>> GetConnectionHistories()
        {
            await _fileLocker.WaitAsync();
            try
            {
                if (!File.Exists(HistoryFilePath)) return new List<string>();
                var lines = await File.ReadAllLinesAsync(HistoryFilePath);
                // Blank lines are dropped and lines that match after trimming are kept once.
                return lines.Where(l => !l.IsNullOrWhiteSpace()).Select(l => l.Trim()).Distinct().ToList();
            }
            finally
            {
                _fileLocker.Release();
            }
        }

        /// <summary>
        /// Takes no lock itself: its only caller already holds _fileLocker, and waiting on the same
        /// semaphore again would never return.
        /// </summary>
        private static async Task AddHistory(string connectionString)
        {
            if (connectionString.IsNullOrWhiteSpace()) return;
            string name;
            try
            {
                // A string MySqlConnectionStringBuilder cannot parse is not recorded.
                name = new MySqlConnectionStringBuilder(connectionString).Server;
            }
            catch
            {
                return;
            }

            var lines = File.Exists(HistoryFilePath) ? (await File.ReadAllLinesAsync(HistoryFilePath)).ToList() : new List<string>();
            // 同名（同服务器）的记录只保留最新一条
            lines = lines.Where(l => !l.IsNullOrWhiteSpace() && !l.StartsWith(name + "|", StringComparison.OrdinalIgnoreCase)).ToList();
            // After earlier entries for the same server are removed, the newest is appended last.
            lines.Add(name + "|" + connectionString.Trim());
            Directory.CreateDirectory(SettingDirectory);
            await File.WriteAllLinesAsync(HistoryFilePath, lines);
        }

        private static string ReadSettingFile(string path)
        {
            if (!File.Exists(path)) return string.Empty;
            // Trimmed so a trailing newline from hand editing does not become part of the
            // connection string.
            return File.ReadAllText(path).Trim();
        }

        private static async Task WriteSettingFile(string path, string connectionString)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The settings folder is created on first save; a null string is written as an empty
            // file.
            await File.WriteAllTextAsync(path, (connectionString ?? string.Empty).Trim());
        }

        #endregion
    }
}
