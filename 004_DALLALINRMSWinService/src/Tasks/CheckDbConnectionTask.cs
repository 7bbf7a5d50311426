/*
 * Brings the host to a ready state once, then exits. The loop connects to the database, sets up
 * snowflake IDs, applies pending SQL upgrades and caches this service's terminal record. It then
 * waits for ServiceHelper.CanRun, loads lock data, wires business callbacks to TcpServerHostTask
 * broadcasts and starts cache monitoring. After that it stores the service IP and web API port.
 * Errors are logged and retried after two seconds, and a false CanRun is retried after five. The
 * static flags let other code see how far setup has gone.
 */
using App.Sync;
using Microsoft.Extensions.Hosting;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Saleout;
using DALLALIN.RMS.Business.Services.Wct;
using DALLALIN.RMS.Business.UpgradeSql;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Enums.System;
using DALLALIN.RMS.Models.ResponseModel.Wct;
using DALLALIN.RMS.Models.ViewModels.Wct;
using DALLALIN.RMS.WinService.Cores;

namespace DALLALIN.RMS.WinService.Tasks
{
    public class CheckDbConnectionTask : BackgroundService
    {
        /// <summary>
        /// Set true once the database is connected, the shop is registered and the terminal record
        /// is cached.
        /// </summary>
        public static bool TaskIsInit { get; set; }

        /// <summary>
        /// Set true only after all one-time wiring has finished and the host is reported ready.
        /// </summary>
        public static bool HostTaskIsInit { get; set; }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Guards the setup block so it runs until it completes once; later passes skip
            // straight to the registration check.
            var isInit = false;

            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    if (!isInit)
                    {
                        try
                        {
                            // Connection and snowflake setup are skipped once IsDbOk is true, so
                            // retries after a CanRun wait do not initialise them again.
                            if (!DbConnectHelper.IsDbOk)
                            {
                                await DbConnectHelper.Init();
                                new SystemService().InitSnowFlake(ClientType.WinService, SecurityUtil.ClientId);

                                // Gives the order amount logic the snowflake generator so it can
                                // create IDs without depending on this layer.
                                ConsumptionLogic.GetSnowFlakeId = SnowFlakeUtil.GetId;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is only logged here, so the pass still reaches the CanRun
                            // check and its five second wait.
                            LogUtil.Error("无法连接数据库！", ex);
                        }

                        // The null check on CurrentRunTerminalInfo limits the upgrade and terminal
                        // lookup to one successful run. It is skipped until the shop is
                        // registered.
                        if (DbConnectHelper.IsDbOk && ShopConfig.Instance.IsRegistered && ServiceContext.CurrentRunTerminalInfo == null)
                        {
                            if (UpgradeSqlManager.ExistsUpgradeSql())
                                await UpgradeSqlManager.ExeUpgrade();
                            var terminalInfo = DataCache.Instance.Terminals.FirstOrDefault(b => b.UniqueCode == SecurityUtil.ClientId && b.TerminalType == (int)TerminalType.WinService);

                            ServiceContext.CurrentRunTerminalInfo = ObjectCopyUtil.DeepCloneByEmit(terminalInfo);

                            TaskIsInit = true;
                        }

                        // isInit is still false here, so after the wait the whole setup block is
                        // tried again.
                        if (!await ServiceHelper.CanRun().ConfigureAwait(false))
                        {
                            await Task.Delay(5 * 1000, stoppingToken).ConfigureAwait(false);
                            continue;
                        }

                        await LockBusiness.InitData();

                        WctService.SetImportDiningOrderAction(ConsumptionService.ImportWctOrder);
                        SaleoutService.SetUploadSaleoutAction(() =>
                        {
                            NoteUploadWorker.IncrementNeedUploadNotes();
                        });

                        // Routes business-layer refresh, table, import and voice notifications to
                        // the TCP server host's send methods.
                        ClientBusinessDelegate.NoticeRefreshMsg = TcpServerHostTask.SendNotifyRefreshMsg;
                        ClientBusinessDelegate.SendTableRefreshMsg = TcpServerHostTask.SendTableRefreshMsg;
                        ClientBusinessDelegate.SendNeedImportWctOrderRefreshMsg = TcpServerHostTask.SendNeedImportWctOrderRefreshMsg;
                        ClientBusinessDelegate.PlayVoice = TcpServerHostTask.SendPlayVoice;

                        DataCache.Instance.StartCacheMonitor();

                        isInit = true;
                        HostTaskIsInit = true;
                        LogUtil.Info("主机已准备就绪");
                    }

                    // An unregistered shop is polled every two seconds without repeating setup.
                    if (!ShopConfig.Instance.IsRegistered)
                    {
                        await Task.Delay(2 * 1000, stoppingToken);
                        continue;
                    }

                    if (isInit)
                    {
                        // Each step has its own try, so an IP failure does not stop the port sync,
                        // and neither failure restarts the loop.
                        try
                        {
                            // 保存服务消息
                            await ServerHostService.SetServiceIPToDataBase();
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error("保存web IP错误！", ex);
                        }

                        try
                        {
                            // 同步Web端口
                            var port = await ServerHostService.GetWebAPIPort();
                            LogUtil.Info($"本次WebAPI端口:{port}");
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error("保存web端口错误！", ex);
                        }
                    }

                    // Ends the loop after one full pass, so ExecuteAsync returns.
                    break;
                }
                catch (Exception ex)
                {
                    LogUtil.Error("无法连接数据库", ex);
                    // The delay honours stoppingToken, so a stop request ends the wait.
                    await Task.Delay(2 * 1000, stoppingToken);
                }
            }
        }
    }
}
