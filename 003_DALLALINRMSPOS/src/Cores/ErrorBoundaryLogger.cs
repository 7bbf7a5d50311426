/*
 * Records exceptions caught by Blazor error boundaries in the LogUtil error log, tagged
 * "ErrorBoundary", and echoes them to the console, finishing synchronously with a completed
 * ValueTask.
 */
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.POS.Cores;

public class ErrorBoundaryLogger : IErrorBoundaryLogger
{
    /// <summary>
    /// 记录错误日志
    /// </summary>
    /// <param name="exception"></param>
    /// <returns></returns>
    public ValueTask LogErrorAsync(Exception exception)
    {
        LogUtil.Error(exception, "ErrorBoundary");
        Console.WriteLine($"[ErrorBoundary]{exception}");
        return ValueTask.CompletedTask;
    }
}
