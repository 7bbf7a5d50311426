using System;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.Models
{
    /// <summary>
    /// 模型层的日志入口，写入 LogUtil 的日志文件
    /// </summary>
    internal class LogHelper
    {
        /// <summary>
        /// 默认日志
        /// </summary>
        public static LogHelper Default { get; } = new LogHelper();

        /// <summary>
        /// 记录错误日志
        /// </summary>
        /// <param name="message">日志消息</param>
        /// <param name="exception">异常对象</param>
        public void Error(string message, Exception exception) => LogUtil.Error(message, exception);
    }
}
