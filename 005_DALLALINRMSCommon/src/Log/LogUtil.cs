/*
 * Appends formatted log entries to text files split by day and level, and echoes each entry to the
 * debugger output. All public logging methods pass through Write. Write builds one entry from the
 * timestamp, level, managed thread id, message and optional exception text, then appends it under
 * a process-wide lock. The target folder is worked out again from LogRootPath and SystemType on
 * every write, so both should be set at startup before the first log call. TimeLog returns a
 * disposable scope that measures elapsed time and logs it at the Time level when disposed.
 */
using System.Diagnostics;
using System.Text;

namespace DALLALIN.RMS.Common.Log
{
    /// <summary>
    /// 日志工具类：按天、按级别把日志写到程序目录下的 Logs 文件夹
    /// </summary>
    public static class LogUtil
    {
        #region 系统类型

        /// <summary>
        /// 写日志的程序类型，决定日志所在的子文件夹
        /// </summary>
        public enum LogSystemType
        {
            /// <summary>
            /// 收银前台
            /// </summary>
            POS = 0,

            /// <summary>
            /// 本地服务
            /// </summary>
            WindowsService = 1,
        }

        /// <summary>
        /// 当前程序类型，程序启动时设置
        /// </summary>
        public static LogSystemType SystemType { get; set; } = LogSystemType.POS;

        #endregion

        #region 写文件

        /// <summary>
        /// Serializes folder creation and appends from all threads of this process, so concurrent
        /// entries do not interleave within one file.
        /// </summary>
        private static readonly object _fileLock = new object();

        /// <summary>
        /// 日志根目录：程序目录下的 Logs 文件夹；可由宿主改到别处
        /// </summary>
        public static string LogRootPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Logs");

        /// <summary>
        /// 当前程序类型的日志目录，例如 Logs/POS
        /// </summary>
        public static string LogDirectory => Path.Combine(LogRootPath, SystemType.ToString());

        /// <summary>
        /// 某级别当天的日志文件全名，例如 Logs/POS/2024-01-31_Error.log
        /// </summary>
        public static string GetLogFileName(string level, DateTime day) => Path.Combine(LogDirectory, $"{day:yyyy-MM-dd}_{level}.log");

        /// <summary>
        /// The level string is also the file-name suffix, so each distinct level gets its own daily
        /// file. A null message is written as empty text.
        /// </summary>
        private static void Write(string level, string message, Exception ex = null)
        {
            // One clock read serves both the entry timestamp and the file name, so an entry
            // written just before midnight lands in the file for the day its timestamp shows.
            var now = DateTime.Now;
            var sb = new StringBuilder();
            sb.Append(now.ToString("yyyy-MM-dd HH:mm:ss.fff"))
              .Append(" [").Append(level).Append("] ")
              .Append("[T").Append(Environment.CurrentManagedThreadId).Append("] ")
              .Append(message ?? string.Empty);
            if (ex != null)
            {
                sb.AppendLine().Append(ex.ToString());
            }
            sb.AppendLine();

            try
            {
                lock (_fileLock)
                {
                    // Called on every write because LogRootPath or SystemType may have changed,
                    // and appending fails when the folder does not exist.
                    Directory.CreateDirectory(LogDirectory);
                    File.AppendAllText(GetLogFileName(level, now), sb.ToString(), Encoding.UTF8);
                }
            }
            catch
            {
                // 写日志失败不影响业务
            }
            // Runs outside the try, so the entry still reaches the debugger when the file write
            // failed. The name is fully qualified because inside this class the simple name Debug
            // refers to the LogUtil.Debug method.
            System.Diagnostics.Debug.Write(sb.ToString());
        }

        #endregion

        #region 日志方法

        /// <summary>
        /// 错误日志
        /// </summary>
        public static void Error(string message) => Write("Error", message);

        /// <summary>
        /// 错误日志（带异常）
        /// </summary>
        public static void Error(string message, Exception ex) => Write("Error", message, ex);

        /// <summary>
        /// 错误日志（异常在前）
        /// </summary>
        public static void Error(Exception ex, string message) => Write("Error", message, ex);

        /// <summary>
        /// 写错误日志（未处理异常）
        /// </summary>
        public static void WriteErrorLog(string message, Exception ex) => Write("Error", message, ex);

        /// <summary>
        /// 信息日志
        /// </summary>
        public static void Info(string message) => Write("Info", message);

        /// <summary>
        /// 警告日志
        /// </summary>
        public static void Warn(string message) => Write("Warn", message);

        /// <summary>
        /// 调试日志
        /// </summary>
        public static void Debug(string message) => Write("Debug", message);

        /// <summary>
        /// 耗时日志：using 块结束时写入开始到结束的毫秒数
        /// </summary>
        /// <param name="message">说明</param>
        public static IDisposable TimeLog(string message) => new TimeLogScope(message);

        private sealed class TimeLogScope : IDisposable
        {
            private readonly string _message;
            /// <summary>
            /// Started when the scope is created, so the logged time covers everything up to
            /// Dispose.
            /// </summary>
            private readonly Stopwatch _watch = Stopwatch.StartNew();
            private int _disposed;

            public TimeLogScope(string message)
            {
                _message = message;
            }

            public void Dispose()
            {
                // Atomically marks the scope as disposed, so a second Dispose, even from another
                // thread, writes nothing. For example, an elapsed 1532 ms writes a single Time
                // entry ending in 耗时:1532ms.
                if (Interlocked.Exchange(ref _disposed, 1) == 1) return;
                _watch.Stop();
                Write("Time", $"{_message} 耗时:{_watch.ElapsedMilliseconds}ms");
            }
        }

        #endregion
    }
}
