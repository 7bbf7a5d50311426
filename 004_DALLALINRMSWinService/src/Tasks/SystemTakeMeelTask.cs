/*
 * Runs a background loop that, every minute, may trigger the system take-meal step of
 * TakeNumberService. The step runs only once ServiceHelper.CanRun passes, the database is up, the
 * shop is registered and CheckDbConnectionTask is initialised. It also needs the cached online
 * config's pickup switch to be on. Errors from the step are logged, and the loop goes on to its
 * next pass.
 */
using Microsoft.Extensions.Hosting;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.TakeNumber;
using DALLALIN.RMS.Common.Log;
using System;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.WinService.Cores;


namespace DALLALIN.RMS.WinService.Tasks
{
    public class SystemTakeMeelTask : BackgroundService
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
                if (!CheckDbConnectionTask.HostTaskIsInit)
                {
                    await Task.Delay(200, stoppingToken).ConfigureAwait(false);
                    continue;
                }
                try
                {
                    try
                    {
                        var config = DataCache.Instance.OnlineConfig;
                        // The config is read fresh each pass, so a switch change takes effect
                        // within a minute; only the value 1 turns the step on.
                        if (config.CallNumberPickupSwitch == 1)
                        {
                            // The service context is built before each new TakeNumberService
                            // instance is used.
                            BaseService.BuildServieContext();
                            await new TakeNumberService().SystemTakeMeel();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error("处理业务错误", ex);
                    }
                }
                finally
                {
                    // The 60 s wait follows every pass, whether it succeeded or failed; a
                    // cancelled token ends the loop by throwing from this delay.
                    await Task.Delay(60000, stoppingToken).ConfigureAwait(false);
                }
            }
        }
    }
}
