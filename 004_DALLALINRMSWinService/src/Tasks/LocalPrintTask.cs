/*
 * Runs the print scheduler only on the machine named as the API host in the offline config. Each
 * pass waits for the database-check task to initialise, then compares ApiRunFlag with this
 * client's id and sets PrintBaseService.IsMainServicePrint from the result. On the host it
 * installs a callback that tells POS terminals to switch to backup printers, and it calls the
 * start methods of the printer test task and the print task. Every pass ends with a 10-second
 * pause, and cancellation stops both tasks.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models;
using Newtonsoft.Json;
using print_server;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Business;


namespace DALLALIN.RMS.WinService.Tasks
{
    /// <summary>
    /// 【母店】本机的打印任务调度服务
    /// </summary>
    public class LocalPrintTask : BackgroundService
    {
        /// <summary>
        /// 后台服务主程序
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                if (!CheckDbConnectionTask.TaskIsInit)
                {
                    await Task.Delay(5000, stoppingToken).ConfigureAwait(false); //给数据库链接状态检查充分时间；
                    continue;
                }

                //检查是否配置了API主服务程序
                if (string.IsNullOrWhiteSpace(DataCache.Instance.OfflineConfig.ApiRunFlag) || !DataCache.Instance.OfflineConfig.ApiRunFlag.Equals(SecurityUtil.ClientId))
                {
                    // An empty flag or another client's id means this machine must not print, so
                    // the flag is cleared and checked again after 5 seconds.
                    PrintBaseService.IsMainServicePrint = false;
                    await Task.Delay(5000);
                    continue;
                }

                //进入打印服务
                PrintBaseService.IsMainServicePrint = true;
                try
                {
                    try
                    {
                        //打印异常通知
                        PrintService.NoticePrintAction = b =>
                        {
                            try
                            {
                                // Only non-USB printers are reported. For example, a failing
                                // network printer and a failing USB printer produce one id.
                                var printerIds = b.Where(c => c.ConnectType != (int)PrintConnectType.USB).Select(c => c.TerminalId).ToList();
                                // An empty list means there is nothing to broadcast, and the
                                // callback still reports success.
                                if (printerIds.Count == 0) return true;
                                // Sends the failing terminal ids as a JSON array so POS clients
                                // switch to their backup printers.
                                TcpServerHostTask.BroadcastSystemMessage(new InteralMessageDataVModel() { BizType = MessageBusinessType.PosUpdate_PrinterErrorUseBackup, Data = JsonConvert.SerializeObject(printerIds) });
                                return true;
                            }
                            catch (Exception e)
                            {
                                LogUtil.Error("通知pos使用备用打印机失败", e);
                            }
                            // Returning false tells the caller the notice was not delivered.
                            return false;
                        };
                        //启动打印机定时任务
                        PrinterTestService.Instance.StartPrinterTestTask();
                        //启动打印任务
                        PrintTaskService.Instance.StartPrintTask();
                    }
                    catch (Exception e)
                    {
                        // Errors from installing the callback or starting the tasks are logged,
                        // and the next pass tries again after 2 seconds plus the 10-second pause.
                        LogUtil.Error("处理业务错误", e);
                        await Task.Delay(2000, stoppingToken);
                    }
                }
                finally
                {
                    // The print tasks are stopped only when cancellation is already requested at
                    // this point.
                    if (stoppingToken.IsCancellationRequested)
                    {
                        PrinterTestService.Instance.StopPrinterTestTask();
                        PrintTaskService.Instance.StopPrintTask();
                    }
                    // Sets the re-check interval. With stoppingToken, a cancellation during this
                    // pause throws and leaves the loop.
                    await Task.Delay(10000, stoppingToken);
                }
            }
        }
    }
}
