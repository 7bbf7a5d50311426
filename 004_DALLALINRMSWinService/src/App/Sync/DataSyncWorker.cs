/*
 * Runs a hosted background loop that uploads data through one shared SyncDataService instance.
 * Each round first passes three gates in order: the service may run, the database is reachable and
 * the shop is registered, and the host connection task has initialized. Consecutive failures
 * lengthen the wait before the next try.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.WinService.Cores;
using System;

namespace App.Sync
{
    /// <summary>
    /// 自动上传任务
    /// </summary>
    class DataSyncWorker : Microsoft.Extensions.Hosting.BackgroundService
    {
        protected override async System.Threading.Tasks.Task ExecuteAsync(System.Threading.CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                // Each failing gate waits and restarts the loop, so later gates are checked only
                // once the earlier ones pass.
                if (!(await DALLALIN.RMS.WinService.Cores.ServiceHelper.CanRun(true).ConfigureAwait(false)))
                {
                    await System.Threading.Tasks.Task.Delay(1000 * 5, stoppingToken).ConfigureAwait(false);
                    continue;
                }
                if (!DALLALIN.RMS.Business.Dals.DbConnectHelper.IsDbOk || !DALLALIN.RMS.Business.Infrastructure.ShopConfig.Instance.IsRegistered)
                {
                    await System.Threading.Tasks.Task.Delay(2000, stoppingToken);
                    continue;
                }
                if (!DALLALIN.RMS.WinService.Tasks.CheckDbConnectionTask.HostTaskIsInit)
                {
                    await System.Threading.Tasks.Task.Delay(200, stoppingToken).ConfigureAwait(false);
                    continue;
                }
                try
                {
                    await syncDataService.UploadOtherData();
                    errorTimes = 0;
                }
                catch (System.Exception e)
                {
                    errorTimes++;
                    // Back-off grows one second per consecutive failure, capped at 300 seconds;
                    // from the initial value of 1, a first failure waits 2 seconds and a second
                    // waits 3.
                    if (errorTimes > 300) errorTimes = 300;
                    LogUtil.Error("处理业务错误", e);
                    await System.Threading.Tasks.Task.Delay(1000 * errorTimes, stoppingToken);
                }
                // Runs after both success and failure, so a failed round waits errorTimes seconds
                // plus these 20.
                await System.Threading.Tasks.Task.Delay(1000 * 20, stoppingToken);
            }
        }
        private DALLALIN.RMS.Business.Infrastructure.SyncDataService syncDataService = new DALLALIN.RMS.Business.Infrastructure.SyncDataService();
        private int errorTimes = 1;
    }
}
