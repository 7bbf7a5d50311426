/*
 * Keeps third-party takeout data in sync on demand, with a shared counter of pending requests that
 * is raised through SetSemaphoreCount. ExecuteAsync waits for the same start-up gates as the other
 * tasks, then starts the sync loop without awaiting it and returns. The loop runs one sync per
 * pass while the counter is above zero. After each successful sync it sends connected clients a
 * ThirdTakeoutOrder system message and consumes one request.
 */
using System.Runtime.ExceptionServices;
using Microsoft.Extensions.Hosting;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.ThirdTakeout;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.WinService.Cores;

namespace DALLALIN.RMS.WinService.Tasks;

/// <summary>
/// 第三方外卖平台数据自动同步
/// </summary>
public class ThirdTakeoutSyncTask : BackgroundService
{
    /// <summary>
    /// Pending sync requests; each pass that sees a positive value consumes one, so a value of 2
    /// yields two syncs about 2 s apart.
    /// </summary>
    private static int semaphoreCount = 0;
    private static readonly object semaphoreLock = new object();

    /// <summary>
    /// Adds addCount under semaphoreLock so concurrent callers don't lose updates; a negative value
    /// consumes requests.
    /// </summary>
    public static void SetSemaphoreCount(int addCount)
    {
        lock (semaphoreLock)
        {
            semaphoreCount += addCount;
        }
    }

    public CancellationToken stoppingToken;
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Stored in a field because SyncThirdTakeoutServiceHandle keeps running after ExecuteAsync
        // returns and needs it to stop.
        this.stoppingToken = stoppingToken;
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

            // All gates passed, so leave the wait loop and start syncing.
            break;
        }

        try
        {
            _ = SyncThirdTakeoutServiceHandle();
        }
        catch (Exception ex)
        {
            LogUtil.Error("同步第三方外卖服务启动失败", ex);
        }
    }

    /// <summary>
    /// 处理第三方外卖订单数据同步
    /// </summary>
    private async Task SyncThirdTakeoutServiceHandle()
    {
        int secondIndex = 0;
        while (!stoppingToken.IsCancellationRequested)
        {
            Exception? exception = null;
            try
            {
                try
                {
                    if (semaphoreCount > 0)
                    {
                        BaseService.BuildServieContext();
                        await new ThirdTakeoutService().SyncThirdTakeout();
                        secondIndex = 0;

                        //通知pc端数据已更新
                        TcpServerHostTask.BroadcastSystemMessage(new InteralMessageDataVModel
                        {
                            BizType = MessageBusinessType.ThirdTakeoutOrder
                        });
                        // Decremented only after the sync and broadcast finish; if
                        // SyncThirdTakeout throws, the request stays pending and is retried on a
                        // later pass after 4 s of waits.
                        SetSemaphoreCount(-1);
                    }
                    else
                    {
                        // Counts idle passes from 0 to 4 and wraps to 0 on the fifth; a sync also
                        // resets it.
                        secondIndex++;
                        if (secondIndex >= 5)
                            secondIndex = 0;
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error("同步第三方外卖数据错误", ex);
                    await Task.Delay(2000, stoppingToken);
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            await Task.Delay(2000, stoppingToken);
            if (exception != null)
                ExceptionDispatchInfo.Capture(exception).Throw();
        }
    }
}
