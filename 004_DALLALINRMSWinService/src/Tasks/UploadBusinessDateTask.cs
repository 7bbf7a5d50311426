/*
 * Waits through the same start-up gates as the other background tasks: ServiceHelper.CanRun(true),
 * a working database with a registered shop, and CheckDbConnectionTask.HostTaskIsInit, retried
 * after 5 s, 2 s and 200 ms respectively.
 */
using System.Runtime.ExceptionServices;
using Microsoft.Extensions.Hosting;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.WinService.Cores;

namespace DALLALIN.RMS.WinService.Tasks;

/// <summary>
/// 之前在云端运行依赖跟心的可靠性，该任务放在此处不执行，待后期定时上传时，这里启动
/// </summary>
public class UploadBusinessDateTask : BackgroundService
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

            // Checked last, so it is reached only once the database and shop registration are
            // ready.
            if (!CheckDbConnectionTask.HostTaskIsInit)
            {
                await Task.Delay(200, stoppingToken).ConfigureAwait(false);
                continue;
            }

            Exception? exception = null;
            try
            {
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            // Once all gates pass, each loop pass waits 800 ms; a cancelled stoppingToken makes
            // Task.Delay throw, which ends the task.
            await Task.Delay(800, stoppingToken);

            if (exception != null)
                ExceptionDispatchInfo.Capture(exception).Throw();
        }
    }
}
