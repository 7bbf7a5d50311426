/*
 * Reads and resets print records stored in three tables joined by PrintOrderRecordId: the
 * per-ticket order record, its dish rows, and its print rows. The query methods load each table in
 * bulk with Contains filters and match the rows in memory, resolving operator names through
 * GetStaffNames. The reprint methods set rows back to WaitPrint with IsManualRepair 1. They then
 * either return the printer ids to the caller, or start printing themselves, locally or through
 * the notice callback.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Print;

namespace DALLALIN.RMS.Business.Services.Print
{
    /// <summary>
    /// 打印记录查询与补打
    /// </summary>
    public class PrintRecordService : PrintBaseService
    {
        #region 查询
        /// <summary>
        /// 订单的点单打印记录（含菜品与每次打印）
        /// </summary>
        public static async Task<List<PrintOrderRecordViewModel>> GetPrintOrderRecordListByOrderId(List<long> orderIds)
        {
            var result = new List<PrintOrderRecordViewModel>();
            // Null or empty input returns an empty list without querying the database.
            if (orderIds == null || orderIds.Count == 0) return result;
            // Db calls GetDb on every access, so it is read once here and reused for every query
            // in this method.
            var db = Db;
            // Only rows with StatusCode 1 count. They are ordered newest first, and the result
            // keeps that order because the loop appends in query order.
            var orderRecords = await db.Queryable<PosPrintOrderRecordInfo>()
                .Where(x => orderIds.Contains(x.OrderId) && x.StatusCode == 1)
                .OrderBy(x => x.CreatedOn, SqlSugar.OrderByType.Desc)
                .ToListAsync();
            if (orderRecords.Count == 0) return result;

            var ids = orderRecords.Select(x => x.PrintOrderRecordId).ToList();
            // Dish rows and print rows are each loaded in one query for all the order records,
            // then matched per record below, instead of querying once per record.
            var dishRecords = await db.Queryable<PosPrintOrderDishRecordInfo>().Where(x => ids.Contains(x.PrintOrderRecordId) && x.StatusCode == 1).ToListAsync();
            var records = await db.Queryable<PosPrintRecordInfo>().Where(x => ids.Contains(x.PrintOrderRecordId) && x.StatusCode == 1).ToListAsync();
            var staffNames = await GetStaffNames(orderRecords.Select(x => x.OperationBy));

            foreach (var item in orderRecords)
            {
                // Each dish view model takes its printer, ticket type, status and error from the
                // parent order record, not from the dish row, so every dish on one ticket shows
                // the same status.
                var dishes = dishRecords.Where(x => x.PrintOrderRecordId == item.PrintOrderRecordId).Select(x => new PrintOrderDishRecordViewModel
                {
                    PrintDishRecordId = x.PrintDishRecordId,
                    PrintOrderRecordId = x.PrintOrderRecordId,
                    PrinterId = item.PrinterId,
                    PrintTicketType = item.PrintTicketType,
                    OrderId = x.OrderId,
                    DishId = x.DishId,
                    OrderDishIds = x.OrderDishIds,
                    DishName = x.DishName,
                    PrintStatus = (PrintStatusEnum)item.PrintStatus,
                    PrintErrorMsg = item.PrintErrorMsg,
                    CreatedOrg = x.CreatedOrg,
                    CreatedBy = x.CreatedBy,
                    CreatedOn = x.CreatedOn,
                    ModifiedBy = x.ModifiedBy,
                    ModifiedOn = x.ModifiedOn,
                    StatusCode = x.StatusCode,
                }).ToList();
                // OpertionName is empty when the operator id is 0 or not found. The table number
                // passed to the print rows is always empty here. PrintDishNameStr joins dish names
                // with '、'; for example, dishes A and B give "A、B".
                result.Add(new PrintOrderRecordViewModel
                {
                    PrintOrderRecordId = item.PrintOrderRecordId,
                    OrderId = item.OrderId,
                    PrinterId = item.PrinterId,
                    PrinterName = item.PrinterName,
                    OrderType = item.OrderType,
                    TicketOutId = item.TicketOutId,
                    TicketOutName = item.TicketOutName,
                    PrintContent = item.PrintContent,
                    PrintTicketStyle = item.PrintTicketStyle,
                    PrintModelData = item.PrintModelData,
                    DishJson = item.DishJson,
                    SerialNumber = item.SerialNumber,
                    Title = item.Title,
                    PrintStatus = (PrintStatusEnum)item.PrintStatus,
                    PrintErrorMsg = item.PrintErrorMsg,
                    IsOrderRepair = item.IsOrderRepair,
                    IsManualRepair = item.IsManualRepair,
                    IsErrorRepair = item.IsErrorRepair,
                    OperationBy = item.OperationBy,
                    OpertionName = staffNames.TryGetValue(item.OperationBy, out var name) ? name : string.Empty,
                    OperationOn = item.OperationOn,
                    OperationSource = item.OperationSource,
                    PrintTicketType = (PrintTicketType)item.PrintTicketType,
                    PrintOrderDishRecordViewModels = dishes,
                    PrintRecordViewModels = records.Where(x => x.PrintOrderRecordId == item.PrintOrderRecordId).Select(x => ToViewModel(x, item, string.Empty)).ToList(),
                    CreatedOrg = item.CreatedOrg,
                    CreatedBy = item.CreatedBy,
                    CreatedOn = item.CreatedOn,
                    ModifiedBy = item.ModifiedBy,
                    ModifiedOn = item.ModifiedOn,
                    PrintDishNameStr = string.Join("、", dishes.Select(x => x.DishName)),
                });
            }
            return result;
        }

        /// <summary>
        /// 订单菜品的打印记录
        /// </summary>
        public static async Task<List<PrintOrderDishRecordViewModel>> GetPrintOrderDishRecordListByOrderId(List<long> orderIds)
        {
            var result = new List<PrintOrderDishRecordViewModel>();
            // Null or empty input returns an empty list without querying the database.
            if (orderIds == null || orderIds.Count == 0) return result;
            var db = Db;
            // Dish rows come back oldest first, unlike the order-record list, which is newest
            // first.
            var dishRecords = await db.Queryable<PosPrintOrderDishRecordInfo>()
                .Where(x => orderIds.Contains(x.OrderId) && x.StatusCode == 1)
                .OrderBy(x => x.CreatedOn)
                .ToListAsync();
            if (dishRecords.Count == 0) return result;
            var ids = dishRecords.Select(x => x.PrintOrderRecordId).Distinct().ToList();
            // Parent records are read with no StatusCode filter, so a dish row still picks up its
            // printer and status whatever the parent's status.
            var orderRecords = await db.Queryable<PosPrintOrderRecordInfo>().Where(x => ids.Contains(x.PrintOrderRecordId)).ToListAsync();
            foreach (var x in dishRecords)
            {
                // When the parent is missing, the printer id and ticket type fall back to 0,
                // PrintStatus to enum value 0, and the error message to empty.
                var orderRecord = orderRecords.FirstOrDefault(o => o.PrintOrderRecordId == x.PrintOrderRecordId);
                result.Add(new PrintOrderDishRecordViewModel
                {
                    PrintDishRecordId = x.PrintDishRecordId,
                    PrintOrderRecordId = x.PrintOrderRecordId,
                    PrinterId = orderRecord?.PrinterId ?? 0,
                    PrintTicketType = orderRecord?.PrintTicketType ?? 0,
                    OrderId = x.OrderId,
                    DishId = x.DishId,
                    OrderDishIds = x.OrderDishIds,
                    DishName = x.DishName,
                    PrintStatus = (PrintStatusEnum)(orderRecord?.PrintStatus ?? 0),
                    PrintErrorMsg = orderRecord?.PrintErrorMsg ?? string.Empty,
                    CreatedOrg = x.CreatedOrg,
                    CreatedBy = x.CreatedBy,
                    CreatedOn = x.CreatedOn,
                    ModifiedBy = x.ModifiedBy,
                    ModifiedOn = x.ModifiedOn,
                    StatusCode = x.StatusCode,
                });
            }
            return result;
        }

        /// <summary>
        /// 打印记录分页查询（-1 的条件不限制）
        /// </summary>
        public static async Task<PageData<PrintRecordViewModel>> GetPrintRecordList(PrintRecordViewModelListParam param)
        {
            // A null param is replaced by a default one. The date range is always applied, while
            // ticket type and operator filters apply only for values above 0.
            param ??= new PrintRecordViewModelListParam();
            var db = Db;
            var orderQuery = db.Queryable<PosPrintOrderRecordInfo>()
                .Where(x => x.StatusCode == 1 && x.CreatedOn >= param.BeginTime && x.CreatedOn <= param.EndTime)
                .WhereIF(param.PrintTicketType > 0, x => x.PrintTicketType == param.PrintTicketType)
                .WhereIF(param.OperatorId > 0, x => x.OperationBy == param.OperatorId);
            // The dish name filter first collects the ids of order records that have a dish whose
            // name contains the trimmed text, then limits the order query to those ids.
            if (!string.IsNullOrWhiteSpace(param.DishName))
            {
                var dishName = param.DishName.Trim();
                var dishOrderRecordIds = await db.Queryable<PosPrintOrderDishRecordInfo>()
                    .Where(x => x.DishName.Contains(dishName))
                    .Select(x => x.PrintOrderRecordId)
                    .ToListAsync();
                orderQuery = orderQuery.Where(x => dishOrderRecordIds.Contains(x.PrintOrderRecordId));
            }
            // The matching order records are loaded in full: their ids restrict the paged query,
            // and they also supply ticket details for each row on the page.
            var orderRecords = await orderQuery.ToListAsync();
            var orderRecordIds = orderRecords.Select(x => x.PrintOrderRecordId).ToList();

            // Paging values are normalised: a PageNum below 1 becomes 1, and a PageSize of 0 or
            // less becomes 20. For example, PageNum 0 with PageSize 0 reads rows 1 to 20.
            var pageIndex = Math.Max(1, param.PageNum);
            var pageSize = param.PageSize > 0 ? param.PageSize : 20;
            // ToPageListAsync fills this RefAsync with the total count of matching rows across all
            // pages.
            SqlSugar.RefAsync<int> totalCount = 0;
            // The printer filter uses UsePrinterId, the printer the row was actually sent to, not
            // the order record's configured PrinterId.
            var records = await db.Queryable<PosPrintRecordInfo>()
                .Where(x => x.StatusCode == 1 && orderRecordIds.Contains(x.PrintOrderRecordId))
                .WhereIF(param.PrinterId > 0, x => x.UsePrinterId == param.PrinterId)
                .WhereIF(param.PrintStatus > 0, x => x.PrintStatus == param.PrintStatus)
                .OrderBy(x => x.CreatedOn, SqlSugar.OrderByType.Desc)
                .ToPageListAsync(pageIndex, pageSize, totalCount);

            var pageOrderIds = records.Select(x => x.PrintOrderRecordId).Distinct().ToList();
            // Dish rows and orders are loaded only for the print rows on this page. The empty
            // checks skip the query when there is nothing to look up.
            var dishRecords = pageOrderIds.Count == 0 ? new List<PosPrintOrderDishRecordInfo>() : await db.Queryable<PosPrintOrderDishRecordInfo>().Where(x => pageOrderIds.Contains(x.PrintOrderRecordId)).ToListAsync();
            // Records with OrderId 0 have no order, so they are dropped here and later get an
            // empty table number.
            var orderIds = orderRecords.Where(x => pageOrderIds.Contains(x.PrintOrderRecordId) && x.OrderId > 0).Select(x => x.OrderId).Distinct().ToList();
            var orders = orderIds.Count == 0 ? new List<PosOrderInfo>() : await db.Queryable<PosOrderInfo>().Where(x => orderIds.Contains(x.Id)).ToListAsync();
            var staffNames = await GetStaffNames(records.Select(x => x.CreatedBy));

            var items = new List<PrintRecordViewModel>();
            foreach (var record in records)
            {
                // First cannot fail here, because every paged row was selected by having its
                // PrintOrderRecordId in orderRecordIds.
                var orderRecord = orderRecords.First(x => x.PrintOrderRecordId == record.PrintOrderRecordId);
                var order = orders.FirstOrDefault(x => x.Id == orderRecord.OrderId);
                // The table number prefers DisplayTableName and falls back to TableName when that
                // is blank. It is empty when there is no order.
                var vm = ToViewModel(record, orderRecord, order == null ? string.Empty : (string.IsNullOrWhiteSpace(order.DisplayTableName) ? order.TableName : order.DisplayTableName));
                vm.CreatedName = staffNames.TryGetValue(record.CreatedBy, out var name) ? name : string.Empty;
                vm.DishNameStr = string.Join("、", dishRecords.Where(x => x.PrintOrderRecordId == record.PrintOrderRecordId).Select(x => x.DishName));
                items.Add(vm);
            }
            return new PageData<PrintRecordViewModel>
            {
                Items = items,
                TotalCount = totalCount.Value,
                PageIndex = pageIndex,
                PageSize = pageSize,
            };
        }

        /// <summary>
        /// Status, times and the used printer come from the print row. Ticket outlet, configured
        /// printer, content, serial number and dish JSON come from its parent record. tableNo is
        /// passed in because only the paged list resolves it.
        /// </summary>
        private static PrintRecordViewModel ToViewModel(PosPrintRecordInfo record, PosPrintOrderRecordInfo orderRecord, string tableNo)
        {
            return new PrintRecordViewModel
            {
                PrintRecordId = record.PrintRecordId,
                PrintOrderRecordId = record.PrintOrderRecordId,
                PrintStatus = (PrintStatusEnum)record.PrintStatus,
                PrintErrorMsg = record.PrintErrorMsg,
                PrintBeginTime = record.PrintBeginTime,
                PrintEndTime = record.PrintEndTime,
                TicketOutName = orderRecord.TicketOutName,
                PrinterId = orderRecord.PrinterId,
                PrinterName = orderRecord.PrinterName,
                UsePrinterId = record.UsePrinterId,
                UsePrinterName = record.UsePrinterName,
                PrintContent = orderRecord.PrintContent,
                TableNo = tableNo,
                OrderNo = orderRecord.SerialNumber,
                DishJson = orderRecord.DishJson,
                PrintTicketType = (PrintTicketType)orderRecord.PrintTicketType,
                CreatedOrg = record.CreatedOrg,
                CreatedBy = record.CreatedBy,
                CreatedOn = record.CreatedOn,
                ModifiedBy = record.ModifiedBy,
                ModifiedOn = record.ModifiedOn,
                StatusCode = record.StatusCode,
            };
        }

        /// <summary>
        /// 员工姓名
        /// </summary>
        private static async Task<Dictionary<long, string>> GetStaffNames(IEnumerable<long> staffIds)
        {
            // Ids of 0 or less are ignored and duplicates removed. When none remain, no query
            // runs.
            var ids = staffIds.Where(x => x > 0).Distinct().ToList();
            if (ids.Count == 0) return new Dictionary<long, string>();
            var staffs = await Db.Queryable<BiStaffInfo>().Where(x => ids.Contains(x.StaffId)).ToListAsync();
            // Grouping by StaffId keeps the first name if the table holds a repeated id, so
            // ToDictionary cannot fail on a duplicate key.
            return staffs.GroupBy(x => x.StaffId).ToDictionary(x => x.Key, x => x.First().StaffName);
        }
        #endregion

        #region 补打
        /// <summary>
        /// 点单打印记录重新打印：记录及其打印改为待打印（手动补打），返回涉及的打印机Id
        /// </summary>
        public static async Task<List<long>> SetPrintOrderRecordToWait(long printOrderRecordId)
        {
            var db = Db;
            var orderRecord = await db.Queryable<PosPrintOrderRecordInfo>().FirstAsync(x => x.PrintOrderRecordId == printOrderRecordId);
            // An unknown id returns an empty list and changes nothing.
            if (orderRecord == null) return new List<long>();
            // The active print rows are read before the transaction, and their count decides which
            // branch runs.
            var records = await db.Queryable<PosPrintRecordInfo>().Where(x => x.PrintOrderRecordId == printOrderRecordId && x.StatusCode == 1).ToListAsync();
            var now = DateTime.Now;
            var wait = (int)PrintStatusEnum.WaitPrint;
            var printerIds = new List<long>();
            // Both branches and the order record update run in one transaction. A failure rolls
            // everything back and is rethrown below.
            var result = await db.Ado.UseTranAsync(async () =>
            {
                // With no active print rows, one new row is inserted for the record's printer. If
                // that printer id is 0 or no longer exists, nothing is inserted and the list stays
                // empty, but the order record is still set to wait.
                if (records.Count == 0)
                {
                    // 之前没有打印（如没有配置打印机），按当时的打印机补一条
                    var printer = orderRecord.PrinterId > 0 ? await db.Queryable<BiPrinterInfo>().FirstAsync(x => x.PrinterId == orderRecord.PrinterId) : null;
                    if (printer != null)
                    {
                        // Only the in-memory copy changes here. The stored order record gets
                        // IsManualRepair 1 from the update after the branches.
                        orderRecord.IsManualRepair = 1;
                        await db.Insertable(PrintService.NewPrintRecord(orderRecord, printer, now)).ExecuteCommandAsync();
                        printerIds.Add(printer.PrinterId);
                    }
                }
                else
                {
                    // All active rows are reset to wait with their errors cleared. Their distinct
                    // UsePrinterId values are returned, one entry per printer.
                    await db.Updateable<PosPrintRecordInfo>()
                        .SetColumns(x => new PosPrintRecordInfo { PrintStatus = wait, PrintErrorMsg = "", IsManualRepair = 1, ModifiedOn = now })
                        .Where(x => x.PrintOrderRecordId == printOrderRecordId && x.StatusCode == 1)
                        .ExecuteCommandAsync();
                    printerIds.AddRange(records.Select(x => x.UsePrinterId).Distinct());
                }
                await db.Updateable<PosPrintOrderRecordInfo>()
                    .SetColumns(x => new PosPrintOrderRecordInfo { PrintStatus = wait, PrintErrorMsg = "", IsManualRepair = 1, ModifiedOn = now })
                    .Where(x => x.PrintOrderRecordId == printOrderRecordId)
                    .ExecuteCommandAsync();
            });
            // UseTranAsync reports failure through its result rather than by throwing, so the
            // failure is rethrown here. ErrorMessage is used when no exception object is given.
            if (!result.IsSuccess) throw result.ErrorException ?? new Exception(result.ErrorMessage);
            return printerIds;
        }

        /// <summary>
        /// 一次打印重新打印：改为待打印，并通知打印
        /// </summary>
        public static async Task SetPrintRecordToWait(long printRecordId)
        {
            var db = Db;
            var record = await db.Queryable<PosPrintRecordInfo>().FirstAsync(x => x.PrintRecordId == printRecordId);
            // An unknown print row id returns silently, with no update and no printing.
            if (record == null) return;
            var now = DateTime.Now;
            var wait = (int)PrintStatusEnum.WaitPrint;
            // Only this one print row is reset. The parent record below is also set to wait, but
            // it keeps its error message and IsManualRepair value.
            await db.Updateable<PosPrintRecordInfo>()
                .SetColumns(x => new PosPrintRecordInfo { PrintStatus = wait, PrintErrorMsg = "", IsManualRepair = 1, ModifiedOn = now })
                .Where(x => x.PrintRecordId == printRecordId)
                .ExecuteCommandAsync();
            await db.Updateable<PosPrintOrderRecordInfo>()
                .SetColumns(x => new PosPrintOrderRecordInfo { PrintStatus = wait, ModifiedOn = now })
                .Where(x => x.PrintOrderRecordId == record.PrintOrderRecordId)
                .ExecuteCommandAsync();

            var printer = await db.Queryable<BiPrinterInfo>().FirstAsync(x => x.PrinterId == record.UsePrinterId);
            // If the printer used earlier no longer exists, the row stays waiting and no printing
            // is started.
            if (printer == null) return;
            // A printer this process handles is printed at once through the local task service.
            // Any other printer is passed to NoticePrintAction, which does nothing when no handler
            // is set.
            if (IsHandledPrinter(printer))
            {
                PrintTaskService.Instance.ManualRunPrint();
            }
            else
            {
                PrintService.NoticePrintAction?.Invoke(new List<BiPrinterInfo> { printer });
            }
        }
        #endregion
    }
}
