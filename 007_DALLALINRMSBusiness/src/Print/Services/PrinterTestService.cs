/*
 * Periodically checks every enabled network printer this process is responsible for. It writes any
 * change of status back to the database, clears the printer cache when something changed, and
 * passes the printers that are not in a normal state to the print notification callback. A single
 * timer drives RunTestSafe, and manual runs go through the same path. The semaphore lets only one
 * check run at a time, so a tick or manual call that arrives during a running check returns at
 * once with an empty list.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Print;
using DALLALIN.RMS.Print.PrinterService;

namespace DALLALIN.RMS.Business.Services.Print
{
    /// <summary>
    /// 打印机检测：定时检测本进程负责的网口打印机能否连接，更新打印机状态，异常时通知
    /// </summary>
    public class PrinterTestService : PrintBaseService
    {
        /// <summary>
        /// 单例
        /// </summary>
        public static PrinterTestService Instance { get; } = new PrinterTestService();

        /// <summary>
        /// 检测间隔
        /// </summary>
        public static TimeSpan TestInterval { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Guards only the timer field; the check itself is serialized by testLock.
        /// </summary>
        private readonly object stateLock = new object();
        private readonly SemaphoreSlim testLock = new SemaphoreSlim(1, 1);
        private Timer timer;

        private PrinterTestService()
        {
        }

        /// <summary>
        /// 检测定时器是否在运行
        /// </summary>
        public bool PrinterTestTimerIsRun
        {
            get
            {
                lock (stateLock)
                {
                    return timer != null;
                }
            }
        }

        /// <summary>
        /// 启动打印机定时检测（已启动时不重复启动）
        /// </summary>
        public void StartPrinterTestTask()
        {
            lock (stateLock)
            {
                if (timer != null) return;
                // The first check runs immediately (due time zero), then every TestInterval.
                // TestInterval is read only here, so a new value takes effect only after a stop
                // and start. The returned task is discarded, which is why RunTestSafe must catch
                // everything.
                timer = new Timer(_ => _ = RunTestSafe(), null, TimeSpan.Zero, TestInterval);
            }
        }

        /// <summary>
        /// 停止打印机定时检测
        /// </summary>
        public void StopPrinterTestTask()
        {
            lock (stateLock)
            {
                // Disposing the timer does not wait for a check that is already running; that
                // check finishes on its own.
                timer?.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// 立即检测一次（在后台线程执行，返回检测本身，等待它即等到检测结束）
        /// </summary>
        public Task ManualRunPrinterTest()
        {
            // Runs through RunTestSafe, so errors are logged and the returned task never faults.
            return Task.Run(RunTestSafe);
        }

        private async Task RunTestSafe()
        {
            try
            {
                await TestPrintersAsync();
            }
            catch (Exception ex)
            {
                LogUtil.Error("打印机检测失败", ex);
            }
        }

        /// <summary>
        /// 检测本进程负责的启用网口打印机，返回检测为异常的打印机
        /// </summary>
        public async Task<List<BiPrinterInfo>> TestPrintersAsync()
        {
            // Zero timeout: if another check holds the lock there is no waiting, and the empty
            // list then means the check was skipped, not that every printer is fine.
            if (!await testLock.WaitAsync(0)) return new List<BiPrinterInfo>();
            try
            {
                var printers = (await GetValidPrintersAsync())
                    .Where(x => x.IsEnable == 1 && x.ConnectType == (int)PrinterConnectType.Net && IsHandledPrinter(x))
                    .ToList();
                var failed = new List<BiPrinterInfo>();
                var changed = false;
                foreach (var printer in printers)
                {
                    // Printers are checked one after another, so one full check takes up to the
                    // sum of the per-printer waits.
                    var printerStatus = await new NetPrinter { PrinterInfo = printer }.GetStatus(3);
                    var status = (int)printerStatus;
                    if (printerStatus != PrinterStatus.Normal) failed.Add(printer);
                    // Only a changed status touches the database; the in-memory object is updated
                    // too, so the caller's list matches what was written.
                    if (printer.PrinterStatus == status) continue;
                    printer.PrinterStatus = status;
                    var printerId = printer.PrinterId;
                    await Db.Updateable<BiPrinterInfo>().SetColumns(x => x.PrinterStatus == status).Where(x => x.PrinterId == printerId).ExecuteCommandAsync();
                    changed = true;
                }
                if (changed)
                {
                    // 打印机状态变化后，缓存在下次读取时重新加载
                    DataCache.Instance.RemoveCache<BiPrinterInfo>(false);
                }
                if (failed.Count > 0)
                {
                    try
                    {
                        // A failing notification is logged separately so it cannot hide the
                        // result; the failed list is still returned.
                        PrintService.NoticePrintAction?.Invoke(failed);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error("打印机异常通知失败", ex);
                    }
                }
                return failed;
            }
            finally
            {
                // Released in finally so that an exception from the status query or the database
                // cannot leave every later check skipped.
                testLock.Release();
            }
        }
    }
}
