/*
 * Runs a hosted background loop that uploads dish sale-out data when other code has requested it
 * through IncrementNeedUploadNotes, or periodically when no request is pending. It first checks,
 * in order, that the service may run, that the database and shop registration are ready, and that
 * the host connection task has initialized. The pending-request counter and the idle counter are
 * static, so every instance of the worker shares them.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.WinService.Cores;
using System;

namespace App.Sync
{
    /// <summary>
    /// 自动上传任务(上报菜品销售出库情况)
    /// </summary>
    class NoteUploadWorker : Microsoft.Extensions.Hosting.BackgroundService
    {
        protected override async System.Threading.Tasks.Task ExecuteAsync(System.Threading.CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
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
                // Because of short-circuiting, times is left untouched while requests are pending;
                // otherwise it counts idle 2-second passes, so after a reset to 0 the upload fires
                // on the 151st idle check, about 302 seconds later. NeedUploadNotes starts at 1,
                // so the first pass through the gates uploads at once.
                if (NeedUploadNotes > 0 || times++ >= 150)
                {
                    try
                    {
                        await DALLALIN.RMS.Business.Infrastructure.SyncDataService.UploadDishSaleoutData();
                        // The counter drops only after a successful upload, so a failed upload
                        // leaves the request pending and retries after about 2.8 seconds.
                        if (NeedUploadNotes > 0)
                        {
                            lock (lockObj)
                            {
                                NeedUploadNotes--;
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        LogUtil.Error("处理业务错误", e);
                        await System.Threading.Tasks.Task.Delay(2000, stoppingToken);
                    }
                    await System.Threading.Tasks.Task.Delay(800, stoppingToken);
                    // Reset even after a failure, which restarts the idle countdown.
                    times = 0;
                }
                else
                {
                    await System.Threading.Tasks.Task.Delay(2000, stoppingToken);
                }
            }
        }

        private static int times = int.MaxValue;
        private static int NeedUploadNotes = 1;
        private static readonly object lockObj = new object();
        /// <summary>
        /// Each call queues one more upload; several calls before the worker runs lead to that many
        /// uploads, one per loop pass.
        /// </summary>
        public static void IncrementNeedUploadNotes()
        {
            lock (lockObj)
            {
                NeedUploadNotes++;
            }
        }
    }
}
