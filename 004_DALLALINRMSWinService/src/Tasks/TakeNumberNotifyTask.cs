/*
 * Runs as a hosted background loop that keeps publishing take-number notifications through
 * MqttMessageTask. Each pass checks three gates in order: ServiceHelper.CanRun, then database
 * health and shop registration, then host-task initialization. A failed gate waits briefly and
 * retries; an attempted publish is followed by a 30-second pause.
 */
using DALLALIN.RMS.WinService.Cores;
using DALLALIN.RMS.Common.Log;
using Microsoft.Extensions.Hosting;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;

namespace DALLALIN.RMS.WinService.Tasks;

public class TakeNumberNotifyTask:BackgroundService
{
    /// <summary>
    /// A cancelled token makes any pending Task.Delay throw, which ends this method.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            if (!await ServiceHelper.CanRun(true).ConfigureAwait(false))
            {
                await Task.Delay(5000, stoppingToken).ConfigureAwait(false);
                continue;
            }

            //等待数据库恢复正常
            if (!DbConnectHelper.IsDbOk || !ShopConfig.Instance.IsRegistered)
            {
                await Task.Delay(2000, stoppingToken);
                continue;
            }
            //等待主任务初始化
            if (!CheckDbConnectionTask.HostTaskIsInit)
            {
                await Task.Delay(200, stoppingToken).ConfigureAwait(false);
                continue;
            }

            try
            {
                await MqttMessageTask.PublishTakeNumberNotify();
            }
            catch (Exception ex)
            {
                // Logging and swallowing the error keeps the loop alive for the next attempt.
                LogUtil.Error("处理业务错误", ex);
            }
            finally
            {
                await Task.Delay(30000, stoppingToken).ConfigureAwait(false);
            }
        }
    }
}
