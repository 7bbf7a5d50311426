/*
 * Runs a hosted loop that uploads consumption data once the service may run, the database is
 * reachable, the shop is registered and the host task is initialised. RequestUpload raises a
 * static counter of pending requests shared by all callers, and each finished pass lowers it by
 * one. With nothing pending, the loop still uploads after about fifty short waits.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.WinService.Cores;
using DALLALIN.RMS.WinService.Tasks;
namespace App.Sync
{
    internal class ConsumptionSyncWorker : BackgroundService
    {
        private readonly SyncDataService syncDataService = new SyncDataService();

        /// <summary>
        /// Idle-wait counter. The finally block resets it to 0 after every pass, so its starting
        /// value matters only if the test below evaluates it before the first pass.
        /// </summary>
        private static int times = int.MaxValue;

        /// <summary>
        /// Backoff multiplier: set to 1 after a success, raised only by MessageException, and
        /// wrapped back to 1 once above 500.
        /// </summary>
        private int errorCount;

        //单据需要上传的个数 0 默认是没有需要上传的单据
        private static int NeedUploadNotes = 1;

        private static readonly object lockObj = new object();

        /// <summary>
        /// 增加任务 告诉服务需要上传数据
        /// </summary>
        public static void RequestUpload()
        {
            lock (lockObj)
            {
                NeedUploadNotes++;
            }

        }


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

                // Waits only while no request is pending: times 0 to 49 each wait 50 ms, and at 50
                // the upload runs, so an idle worker uploads roughly every 2.5 s.
                if (NeedUploadNotes <= 0 && times++ < 50)
                {
                    await Task.Delay(50, stoppingToken);
                    continue;
                }

                try
                {
                    bool toContinue = false;
                    // Repeats the upload until the service returns true.
                    while (!stoppingToken.IsCancellationRequested && !toContinue)

                    {
                        toContinue = await syncDataService.UploadConsumptionData(stoppingToken);


                    }

                    // Consumes one request per pass, so three RequestUpload calls lead to three
                    // passes.
                    if (NeedUploadNotes > 0)
                    {
                        lock (lockObj)
                        {
                            NeedUploadNotes--;
                        }

                    }

                    errorCount = 1;
              

                }
                catch (Exception ex)
                {
                    if (ex is MessageException)
                    {
                        errorCount++;
                        if(errorCount > 500)
                        {
                            errorCount = 1;
                        }
                    }
                    LogUtil.Error("处理业务错误", ex);
                    // Example: after a success, a third MessageException in a row makes errorCount
                    // 4, which gives an 8 s wait.
                    await Task.Delay(2000 * Math.Max(errorCount, 1), stoppingToken);
                }
                finally
                {
                    times = 0;
                }

            }

        }

    }
}
