/*
 * Runs a background loop that polls the database for waiting print records and prints those whose
 * printers this process handles. Each record is rendered and sent through PrinterSender, with
 * retries and a fallback to a standby printer, and its outcome is written back. The outcomes are
 * then rolled up onto the parent order record, and any failing printers are reported through
 * PrintService.NoticePrintAction. stateLock guards the start and stop state, runSignal wakes the
 * loop early, and runLock makes sure only one pass runs at a time. The service also offers direct
 * test-page printing and sending of ready-made printer commands.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Print;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services.Print
{
    /// <summary>
    /// 打印任务服务：定时取出待打印记录，发送到打印机并记录结果
    /// </summary>
    public class PrintTaskService : PrintBaseService
    {
        /// <summary>
        /// 单例
        /// </summary>
        public static PrintTaskService Instance { get; } = new PrintTaskService();

        /// <summary>
        /// 没有通知时的轮询间隔
        /// </summary>
        public static TimeSpan PollInterval { get; set; } = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Guards cancellation and loopTask together, so start, stop and IsRunning always see a
        /// matching pair.
        /// </summary>
        private readonly object stateLock = new object();
        /// <summary>
        /// Starts at zero and has no maximum, so each Release from ManualRunPrint is counted, and
        /// every pending release ends one PollInterval wait early.
        /// </summary>
        private readonly SemaphoreSlim runSignal = new SemaphoreSlim(0);
        /// <summary>
        /// Allows only one RunOnceAsync at a time, so a manual pass and a loop pass never pick up
        /// the same waiting records together.
        /// </summary>
        private readonly SemaphoreSlim runLock = new SemaphoreSlim(1, 1);
        private CancellationTokenSource cancellation;
        private Task loopTask;

        private PrintTaskService()
        {
        }

        /// <summary>
        /// 打印任务是否在运行
        /// </summary>
        public bool IsRunning
        {
            get
            {
                lock (stateLock)
                {
                    // A loop task that has finished, whether cancelled or faulted, counts as not
                    // running, which lets StartPrintTask launch a new one.
                    return loopTask != null && !loopTask.IsCompleted;
                }
            }
        }

        #region 启停
        /// <summary>
        /// 启动打印任务（已启动时不重复启动）
        /// </summary>
        public void StartPrintTask()
        {
            lock (stateLock)
            {
                if (loopTask != null && !loopTask.IsCompleted) return;
                cancellation = new CancellationTokenSource();
                var token = cancellation.Token;
                // The token is captured before Task.Run, so the loop keeps watching this source
                // even after StopPrintTask sets the field to null.
                loopTask = Task.Run(() => RunLoop(token));
            }
        }

        /// <summary>
        /// 停止打印任务
        /// </summary>
        public void StopPrintTask()
        {
            lock (stateLock)
            {
                // Cancel only signals the loop and does not wait for it; because loopTask is
                // cleared at once, a following start can begin a new loop while the old pass is
                // still finishing, and runLock keeps the two passes from overlapping.
                cancellation?.Cancel();
                cancellation = null;
                loopTask = null;
            }
        }

        /// <summary>
        /// 立即执行一次打印（任务未启动时在后台执行一次）
        /// </summary>
        public void ManualRunPrint()
        {
            if (IsRunning)
            {
                // While the loop is running, a manual request only wakes it, so printing still
                // happens on the loop's thread.
                runSignal.Release();
                return;
            }
            // This background pass is not awaited and uses no token, so its exceptions can only be
            // seen in the log.
            _ = Task.Run(async () =>
            {
                try
                {
                    await RunOnceAsync(CancellationToken.None);
                }
                catch (Exception ex)
                {
                    LogUtil.Error("手动打印失败", ex);
                }
            });
        }

        private async Task RunLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    await RunOnceAsync(token);
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex)
                {
                    LogUtil.Error("打印任务执行失败", ex);
                }
                try
                {
                    // This returns early on a signal or after PollInterval, and the loop runs
                    // again either way; cancellation throws here and ends the loop.
                    await runSignal.WaitAsync(PollInterval, token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }
        #endregion

        #region 打印
        /// <summary>
        /// 打印所有本进程负责的待打印记录，返回处理的记录数
        /// </summary>
        public async Task<int> RunOnceAsync(CancellationToken token)
        {
            // The wait takes the token, so stopping the loop also ends a wait behind a manual pass
            // that holds the lock.
            await runLock.WaitAsync(token);
            try
            {
                var db = Db;
                var wait = (int)PrintStatusEnum.WaitPrint;
                // Only records with StatusCode 1 are taken, oldest CreatedOn first, so tickets
                // print in the order they were created.
                var records = await db.Queryable<PosPrintRecordInfo>()
                    .Where(x => x.PrintStatus == wait && x.StatusCode == 1)
                    .OrderBy(x => x.CreatedOn)
                    .ToListAsync();
                if (records.Count == 0) return 0;

                var printers = await db.Queryable<BiPrinterInfo>().ToListAsync();
                // Records are kept only when IsHandledPrinter accepts their printer, so records
                // for printers this process does not handle are left untouched for others.
                records = records.Where(x => IsHandledPrinter(printers.FirstOrDefault(p => p.PrinterId == x.UsePrinterId))).ToList();
                if (records.Count == 0) return 0;

                var orderRecordIds = records.Select(x => x.PrintOrderRecordId).Distinct().ToList();
                // All needed order records are loaded in one query using the distinct ids gathered
                // above.
                var orderRecords = await db.Queryable<PosPrintOrderRecordInfo>().Where(x => orderRecordIds.Contains(x.PrintOrderRecordId)).ToListAsync();

                var failedPrinters = new List<BiPrinterInfo>();
                foreach (var record in records)
                {
                    // Cancellation is checked between records; throwing here skips the status
                    // roll-up and the notification, and the remaining records stay waiting for a
                    // later pass.
                    token.ThrowIfCancellationRequested();
                    var orderRecord = orderRecords.FirstOrDefault(x => x.PrintOrderRecordId == record.PrintOrderRecordId);
                    var printer = printers.First(x => x.PrinterId == record.UsePrinterId);
                    var failed = await PrintRecordAsync(record, orderRecord, printer, printers, token);
                    // A printer is added only once per pass, keyed by PrinterId, however many of
                    // its records failed.
                    if (failed != null && !failedPrinters.Any(x => x.PrinterId == failed.PrinterId)) failedPrinters.Add(failed);
                }

                foreach (var orderRecord in orderRecords)
                {
                    // The roll-up runs after every record is printed, so each order record is
                    // recomputed once from its final record states.
                    await UpdateOrderRecordStatus(orderRecord.PrintOrderRecordId);
                }

                if (failedPrinters.Count > 0)
                {
                    try
                    {
                        // An exception from the callback is logged and swallowed, so the pass
                        // still returns its count.
                        PrintService.NoticePrintAction?.Invoke(failedPrinters);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error("打印异常通知失败", ex);
                    }
                }
                // The count includes failed records as well as printed ones.
                return records.Count;
            }
            finally
            {
                runLock.Release();
            }
        }

        /// <summary>
        /// 打印一条记录；返回失败的打印机（成功时为 null）
        /// </summary>
        private async Task<BiPrinterInfo> PrintRecordAsync(PosPrintRecordInfo record, PosPrintOrderRecordInfo orderRecord, BiPrinterInfo printer, List<BiPrinterInfo> printers, CancellationToken token)
        {
            var db = Db;
            var begin = DateTime.Now;
            // The record is marked Printing before sending, which UpdateOrderRecordStatus treats
            // as still pending while the send is in progress.
            await db.Updateable<PosPrintRecordInfo>()
                .SetColumns(x => new PosPrintRecordInfo { PrintStatus = (int)PrintStatusEnum.Printing, PrintBeginTime = begin, ModifiedOn = begin })
                .Where(x => x.PrintRecordId == record.PrintRecordId)
                .ExecuteCommandAsync();

            TicketDocument document = null;
            string error = null;
            try
            {
                // A missing order record, blank content or bad JSON each set an error, so nothing
                // is sent and the record is marked failed without reporting any printer.
                document = orderRecord == null || orderRecord.PrintContent.IsNullOrWhiteSpace() ? null : JsonConvert.DeserializeObject<TicketDocument>(orderRecord.PrintContent);
                if (document == null) error = "打印内容为空";
            }
            catch (Exception ex)
            {
                error = "打印内容格式错误：" + ex.Message;
            }

            var usePrinter = printer;
            var source = record.UsePrinterSource;
            BiPrinterInfo failedPrinter = null;
            if (error == null)
            {
                error = await SendWithRetry(document, printer, orderRecord, token);
                if (error != null)
                {
                    // The primary printer is reported as failed even if the standby printer prints
                    // the ticket afterwards.
                    failedPrinter = printer;
                    // 主打印机失败时改用备用打印机
                    var standby = printer.StandbyPrinterId > 0 ? printers.FirstOrDefault(x => x.PrinterId == printer.StandbyPrinterId && x.IsEnable == 1) : null;
                    if (standby != null)
                    {
                        var standbyError = await SendWithRetry(document, standby, orderRecord, token);
                        if (standbyError == null)
                        {
                            usePrinter = standby;
                            // On standby success the record is rewritten to name the standby
                            // printer, with UsePrinterSource set to 2.
                            source = 2;
                            error = null;
                        }
                        else
                        {
                            // When both printers fail, the message joins the primary printer's
                            // error with the standby printer's name and error.
                            error = $"{error}；备用打印机[{standby.PrinterName}]：{standbyError}";
                        }
                    }
                }
            }

            var end = DateTime.Now;
            // A success stores an empty error message, which clears any earlier text.
            var status = (int)(error == null ? PrintStatusEnum.PrintSuccess : PrintStatusEnum.PrintFail);
            var message = error ?? string.Empty;
            var usePrinterId = usePrinter.PrinterId;
            var usePrinterName = usePrinter.PrinterName;
            await db.Updateable<PosPrintRecordInfo>()
                .SetColumns(x => new PosPrintRecordInfo
                {
                    PrintStatus = status,
                    PrintErrorMsg = message,
                    UsePrinterId = usePrinterId,
                    UsePrinterName = usePrinterName,
                    UsePrinterSource = source,
                    PrintEndTime = end,
                    ModifiedOn = end,
                })
                .Where(x => x.PrintRecordId == record.PrintRecordId)
                .ExecuteCommandAsync();
            if (error != null)
            {
                // The log names the primary printer even when the text also holds the standby
                // printer's error.
                LogUtil.Error($"打印失败[{printer.PrinterName}]：{error}");
            }
            return failedPrinter;
        }

        private async Task<string> SendWithRetry(TicketDocument document, BiPrinterInfo printer, PosPrintOrderRecordInfo orderRecord, CancellationToken token)
        {
            // A disabled printer fails at once, with no attempt and no retry.
            if (printer.IsEnable != 1) return "打印机已停用";
            // The cash box opens only when an order record exists and its ticket type is one that
            // IsCashBoxTicket accepts.
            var openCashBox = orderRecord != null && IsCashBoxTicket(orderRecord.PrintTicketType);
            // The ticket is rendered once and the same bytes are reused for every attempt.
            var bytes = RenderTicket(document, printer, openCashBox);
            string error = null;
            // The number of attempts is RetryCount plus one, with no delay between them;
            // RetryCount 2 gives three sends, and a negative value gives one.
            for (int i = 0; i <= Math.Max(0, printer.RetryCount); i++)
            {
                try
                {
                    await PrinterSender.SendAsync(printer, new[] { bytes }, token);
                    return null;
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    // Cancellation propagates instead of being recorded as a failure, so the
                    // record keeps the Printing status written at the start.
                    throw;
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
            }
            // Only the message from the last failed attempt is returned.
            return error;
        }

        /// <summary>
        /// 结账类小票打印时开钱箱
        /// </summary>
        private static bool IsCashBoxTicket(int ticketType)
        {
            switch ((BusinessLogicCommon.Enums.PrintTicketType)ticketType)
            {
                case BusinessLogicCommon.Enums.PrintTicketType.Checkout:
                case BusinessLogicCommon.Enums.PrintTicketType.FastEat:
                case BusinessLogicCommon.Enums.PrintTicketType.CashIn:
                case BusinessLogicCommon.Enums.PrintTicketType.CashOut:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 按打印记录汇总点单打印记录的状态：有待打印/打印中则为待打印，有失败则为失败，全部取消为取消，否则成功
        /// </summary>
        internal static async Task UpdateOrderRecordStatus(long printOrderRecordId)
        {
            var db = Db;
            // Only records with StatusCode 1 take part, which matches the filter used by
            // RunOnceAsync.
            var records = await db.Queryable<PosPrintRecordInfo>().Where(x => x.PrintOrderRecordId == printOrderRecordId && x.StatusCode == 1).ToListAsync();
            // With no such records, the order record's status is left unchanged.
            if (records.Count == 0) return;
            PrintStatusEnum status;
            string message = string.Empty;
            // Pending beats failed, which beats all-cancelled; a mix of successful and cancelled
            // records counts as success.
            if (records.Any(x => x.PrintStatus == (int)PrintStatusEnum.WaitPrint || x.PrintStatus == (int)PrintStatusEnum.Printing))
            {
                status = PrintStatusEnum.WaitPrint;
            }
            else if (records.Any(x => x.PrintStatus == (int)PrintStatusEnum.PrintFail))
            {
                status = PrintStatusEnum.PrintFail;
                // The message comes from the last failed record in the order the query returned,
                // since no ordering is applied here.
                message = records.Last(x => x.PrintStatus == (int)PrintStatusEnum.PrintFail).PrintErrorMsg;
            }
            else if (records.All(x => x.PrintStatus == (int)PrintStatusEnum.PrintCancel))
            {
                status = PrintStatusEnum.PrintCancel;
            }
            else
            {
                status = PrintStatusEnum.PrintSuccess;
            }
            var statusValue = (int)status;
            var now = DateTime.Now;
            await db.Updateable<PosPrintOrderRecordInfo>()
                .SetColumns(x => new PosPrintOrderRecordInfo { PrintStatus = statusValue, PrintErrorMsg = message, ModifiedOn = now })
                .Where(x => x.PrintOrderRecordId == printOrderRecordId)
                .ExecuteCommandAsync();
        }
        #endregion

        #region 直接打印
        /// <summary>
        /// 打印测试页，返回提示信息
        /// </summary>
        public async Task<string> PrintTestData(BiPrinterInfo printer)
        {
            // A null printer returns a message instead of throwing.
            if (printer == null) return "打印机不存在";
            var document = new TicketDocument();
            document.AddTitle("打印测试");
            document.AddSeparator();
            document.AddField("打印机", printer.PrinterName);
            if (printer.ConnectType == (int)PrinterConnectType.Net)
            {
                // The port falls back to PrinterSender.DefaultNetPort when NetMsgPort is 0 or
                // negative.
                document.AddField("地址", $"{printer.NetPrinterIp}:{(printer.NetMsgPort > 0 ? printer.NetMsgPort : PrinterSender.DefaultNetPort)}");
            }
            document.AddField("纸张", ((PrinterPaperType)printer.PaperType).GetDescription());
            document.AddText("中文打印测试 ABC 123");
            document.AddSeparator();
            document.AddField("打印时间", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            try
            {
                // Send errors are turned into the returned message, and no retry or standby
                // printer is used here.
                await PrinterSender.SendAsync(printer, new[] { RenderTicket(document, printer, false) });
                return $"[{printer.PrinterName}]打印测试成功";
            }
            catch (Exception ex)
            {
                LogUtil.Error($"打印测试失败[{printer.PrinterName}]", ex);
                return $"[{printer.PrinterName}]打印测试失败：{ex.Message}";
            }
        }

        /// <summary>
        /// 把已生成的打印指令直接发送到打印机（标签打印等）
        /// </summary>
        public async Task PrinterPrint(List<byte[]> commands, BiPrinterInfo printer)
        {
            // A null or empty list sends nothing; send exceptions reach the caller, unlike in
            // PrintTestData.
            if (commands == null || commands.Count == 0) return;
            await PrinterSender.SendAsync(printer, commands);
        }
        #endregion
    }
}
