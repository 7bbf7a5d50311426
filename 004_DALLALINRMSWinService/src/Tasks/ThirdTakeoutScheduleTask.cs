/*
 * Runs the third-party takeout order task handler about once a minute for the life of the service.
 * It runs only after three gates pass in order: ServiceHelper.CanRun(true), a working database
 * with a registered shop, and CheckDbConnectionTask.HostTaskIsInit. A failing gate retries after
 * its own wait (5 s, 2 s or 200 ms) without running the handler. Errors from the handler are
 * logged, so the loop keeps going.
 */
using System.Runtime.ExceptionServices;
using Microsoft.Extensions.Hosting;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.ThirdTakeout;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.WinService.Cores;

namespace DALLALIN.RMS.WinService.Tasks;

/// <summary>
/// 第三方外卖订单业务相关处理，一些非实时业务放这里处理
/// </summary>
public class ThirdTakeoutScheduleTask : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            if (!await ServiceHelper.CanRun(true).ConfigureAwait(false))
            {
                await Task.Delay(5000, stoppingToken).ConfigureAwait(false);
                continue;
            }

            if (!DbConnectHelper.IsDbOk || !ShopConfig.Instance.IsRegistered)
            {
                await Task.Delay(2000, stoppingToken);
                continue;
            }

            if (!CheckDbConnectionTask.HostTaskIsInit)
            {
                await Task.Delay(200, stoppingToken).ConfigureAwait(false);
                continue;
            }

            Exception? exception = null;
            try
            {
                try
                {
                    // A new ThirdTakeoutService is created on every pass, so no service instance
                    // state carries over between runs.
                    await new ThirdTakeoutService().TakeoutOrderTaskHandle();
                }
                catch (Exception ex)
                {
                    LogUtil.Error("处理业务错误", ex);
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            await Task.Delay(60000, stoppingToken).ConfigureAwait(false);
            if (exception != null)
                ExceptionDispatchInfo.Capture(exception).Throw();
        }
    }
}
