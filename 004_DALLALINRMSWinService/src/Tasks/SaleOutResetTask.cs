/*
 * Runs a background loop that hands business-date and business-timespan changes to SaleoutService.
 * Each pass first checks that ServiceHelper.CanRun allows it, that the database is reachable, that
 * the shop is registered and that CheckDbConnectionTask is initialised. It then compares the
 * cached values with the last ones seen, checking the date before the timespan. The last-seen
 * values live in instance fields, so the work runs again after every service restart.
 */
using Microsoft.Extensions.Hosting;
using DALLALIN.RMS.Business.Services.Saleout;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.WinService.Cores;

namespace DALLALIN.RMS.WinService.Tasks
{
    public class SaleOutResetTask : BackgroundService
    {
        /// <summary>
        /// Starts at DateTime.MinValue, so the first real business date read counts as a change and
        /// triggers ExecuteBusinessDateChange.
        /// </summary>
        private DateTime lastBusinessDate = DateTime.MinValue;
        /// <summary>
        /// Stays null until a current timespan is first found; later values are compared only by
        /// BusinessTimespanId.
        /// </summary>
        private BiBusinessTimespanInfo lastBusinessTimespan = null;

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

                // Waits for the database check task's init flag and retries every 200 ms, more
                // often than the other gates.
                if (!CheckDbConnectionTask.HostTaskIsInit)
                {
                    await Task.Delay(200, stoppingToken).ConfigureAwait(false);
                    continue;
                }

                try
                {
                    try
                    {
                        await CheckBusinessDateChange();
                        await CheckBusinessTimespansDateChange();
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error("处理业务错误", ex);
                        await Task.Delay(1000, stoppingToken);
                    }
                }
                finally
                {
                    // Adds a 1 s pause after every pass, so a pass whose error reaches the catch
                    // waits about 2 s in total.
                    await Task.Delay(1000, stoppingToken);
                }
            }
        }

        private async Task CheckBusinessDateChange()
        {
            try
            {
                var currentBizDate = DataCache.Instance.CurrentBusinessDate;
                // Only the day part is compared. lastBusinessDate is set only after
                // ExecuteBusinessDateChange returns, so a call that throws is retried next pass;
                // for example, a cached date of 2 then 3 fires once for 3.
                if (lastBusinessDate.Date != currentBizDate.Date)
                {
                    await SaleoutService.ExecuteBusinessDateChange(currentBizDate);

                    lastBusinessDate = currentBizDate;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("监控营业日期错误", ex);
            }
        }

        private async Task CheckBusinessTimespansDateChange()
        {
            try
            {
                var currentBizTimespans = DataCache.Instance.GetCurrentBusinessTimespan();
                // A null current timespan leaves the last one in place, so coming back to the same
                // ID after a gap is not seen as a change.
                if (currentBizTimespans != null &&
                    (lastBusinessTimespan == null || lastBusinessTimespan?.BusinessTimespanId != currentBizTimespans?.BusinessTimespanId))
                {
                    // The field is updated before the service call, so if
                    // ExecuteBusinessTimespanChange throws, that change is only logged and is not
                    // retried.
                    lastBusinessTimespan = currentBizTimespans;
                    if (lastBusinessTimespan != null)
                        await SaleoutService.ExecuteBusinessTimespanChange(lastBusinessTimespan);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("监控餐段错误", ex);
            }
        }
    }
}
