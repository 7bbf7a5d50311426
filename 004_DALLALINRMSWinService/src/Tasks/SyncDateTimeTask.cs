/*
 * Runs a loop that waits on the same run, database and registration gates as the other tasks, then
 * only sleeps; no other work is done in each pass.
 */
using Microsoft.Extensions.Hosting;
using DALLALIN.RMS.Business.Dals;
using System;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.WinService.Cores;

namespace DALLALIN.RMS.WinService.Tasks
{
    public class SyncDateTimeTask : BackgroundService
    {
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                if (!await ServiceHelper.CanRun().ConfigureAwait(false))
                {
                    await Task.Delay(5000, stoppingToken).ConfigureAwait(false);
                    continue;
                }

                if (!DbConnectHelper.IsDbOk
                 || !ShopConfig.Instance.IsRegistered) // 未校验通过则不执行
                {
                    await Task.Delay(2000, stoppingToken);
                    continue;
                }

                // 600000 ms is ten minutes per pass, while a blocked gate retries after 5 s or 2
                // s.
                await Task.Delay(600000, stoppingToken);
            }
        }
    }
}
