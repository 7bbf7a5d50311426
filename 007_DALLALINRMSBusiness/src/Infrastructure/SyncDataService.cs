/*
 * Downloads base data from the cloud table by table, grouped into numbered packages, and uploads
 * consumption records. Both download entry points share a static semaphore and call SyncPackage.
 * SyncPackage pages through sync/DownloadData and deserialises the rows into the entity type that
 * matches each table name. It saves them through SaveRows, records the sync time per package, and
 * tells DataCache to clear. Uploading runs under its own semaphore, sends each pending record with
 * all its child rows, and marks a record uploaded only when its version has not changed in the
 * meantime.
 */
using System.Reflection;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.UpgradeSql;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace DALLALIN.RMS.Business.Infrastructure
{
    /// <summary>
    /// 数据同步：从云端下载基础数据（全量/增量，按数据包），上传消费单
    /// 云端接口：
    ///   sync/DownloadData      请求 { tableName, lastSyncTime(全量为 null), pageIndex, pageSize }，应答 data { rows:[实体JSON], total, syncTime }
    ///   sync/UploadConsumption 请求 { consumption, orders, orderDishes, orderFees, pays, payRefunds, promos, deposits, scores }，应答 data { cloudConsumptionId }
    /// 同步时间记录在 sync_data_log（按数据包的 DataType）。
    /// </summary>
    public partial class SyncDataService : BaseApi
    {
        #region 常量

        /// <summary>
        /// 下载每页条数
        /// </summary>
        private const int DownloadPageSize = 500;

        /// <summary>
        /// 每次上传的消费单数
        /// </summary>
        private const int UploadBatchSize = 20;

        /// <summary>
        /// 上传状态：待上传
        /// </summary>
        public const int UploadStatusWaiting = 0;

        /// <summary>
        /// 上传状态：已上传
        /// </summary>
        public const int UploadStatusUploaded = 1;

        /// <summary>
        /// 上传状态：上传失败（本地数据缺失，不再重试）
        /// </summary>
        public const int UploadStatusFailed = 2;

        #endregion

        /// <summary>
        /// The semaphores are static, so only one download and one upload can run at a time across
        /// all instances; because they are separate, a download and an upload can run together.
        /// </summary>
        private static readonly SemaphoreSlim _syncLocker = new SemaphoreSlim(1, 1);
        private static readonly SemaphoreSlim _uploadLocker = new SemaphoreSlim(1, 1);

        #region 数据包

        /// <summary>
        /// 所有需要同步的数据包（按顺序下载）
        /// </summary>
        public List<SyncDataTypePackage> GetAllSyncDataTypePackages()
        {
            // A new list is built on every call. The incremental sync walks the packages in this
            // order, and each DataType number is also the id of that package's sync_data_log row.
            return new List<SyncDataTypePackage>
            {
                new SyncDataTypePackage(1, "组织与员工", "bi_organization", "bi_department", "bi_staff", "bi_terminal", "bi_business_timespan", "bi_handover_shift", "bi_holidays", "bi_income_subject"),
                new SyncDataTypePackage(2, "区域与桌台", "bi_floor", "bi_dining_table"),
                new SyncDataTypePackage(3, "菜品", "bi_unit", "bi_dish_type", "bi_dish", "bi_spec", "bi_dish_spec_map", "bi_dish_multi_map", "bi_dish_label", "bi_dish_label_map",
                    "bi_dish_package", "bi_dish_package_group", "bi_dish_package_replace", "bi_request", "bi_request_type", "bi_dish_request_map", "bi_dish_request_type_map"),
                new SyncDataTypePackage(4, "菜谱与方案", "bm_dish_show_plan", "bm_dish_show_plan_detail", "bm_dish_show_plan_detail_map", "bm_dish_time_menu_published",
                    "bm_dish_time_menu_detail_published", "bm_must_order_plan_published", "bm_must_order_plan_detail_published", "bm_service_fee_plan_published",
                    "bm_service_fee_plan_detail_published", "bm_staff_commission_plan", "bm_ticket_style"),
                new SyncDataTypePackage(5, "支付方式", "bi_payment_pattern", "bi_payment_account", "bi_payment_account_org_setting", "bi_payment_account_org_setting_floor",
                    "bi_payment_account_org_setting_terminal"),
                new SyncDataTypePackage(6, "打印与出品", "bi_printer", "bi_printer_ticket_out_map", "bi_ticket_out", "bi_ticket_out_detail", "bi_ticket_out_detail_takeout"),
                new SyncDataTypePackage(7, "会员与营销", "mem_member_setting", "mem_card_level", "mem_card_level_score_dish_map", "mem_card_type_consume_rule",
                    "mem_card_type_consume_rule_dish_map", "mem_coupon_template_record", "mem_coupon_template_dish_map", "mem_deduction_coupon", "mem_deduction_coupon_dish_map",
                    "mem_promotion_activity", "mem_promotion_activity_dish_map", "mem_promotion_rule", "bo_booking_banquet_type", "em_project"),
            };
        }

        #endregion

        #region 下载

        /// <summary>
        /// 全量同步一个数据包：下载包内各表的全部数据，替换本地数据
        /// </summary>
        public async Task SyncAllData(SyncDataTypePackage package)
        {
            // Waiting has no cancellation, so the call blocks until any download that is already
            // running has finished.
            await _syncLocker.WaitAsync();
            try
            {
                await SyncPackage(package, true);
            }
            finally
            {
                _syncLocker.Release();
            }
        }

        /// <summary>
        /// 增量同步所有数据包：下载上次同步后变化的数据，按主键新增或更新
        /// </summary>
        public async Task SyncIncrementalData()
        {
            await _syncLocker.WaitAsync();
            try
            {
                foreach (var package in GetAllSyncDataTypePackages())
                {
                    // An exception in one package stops the remaining packages, while the packages
                    // already synced keep their saved data and log rows.
                    await SyncPackage(package, false);
                }
            }
            finally
            {
                _syncLocker.Release();
            }
        }

        private async Task SyncPackage(SyncDataTypePackage package, bool isFull)
        {
            var db = DbConnectHelper.Db;
            var log = await db.Queryable<SyncDataLogInfo>().Where(t => t.DataType == package.DataType).FirstAsync();
            // A full sync, or a package with no log row yet, sends a null lastSyncTime and so asks
            // for every row.
            DateTime? lastSyncTime = isFull || log == null ? null : log.LastSyncTime;
            // MaxValue is a sentinel, so the lowest SyncTime reported by any page replaces it.
            DateTime syncTime = DateTime.MaxValue;

            // Table names are matched to the entity types known to UpgradeSqlManager without
            // regard to case.
            var entityTypes = UpgradeSqlManager.GetEntityTypes().ToDictionary(t => EntityInfo.Get(t).DbTableName, StringComparer.OrdinalIgnoreCase);
            foreach (var tableName in package.TableNames)
            {
                if (!entityTypes.TryGetValue(tableName, out var entityType))
                {
                    // An unknown table stops the package at this point: earlier tables in the
                    // package are already saved, and the sync log is not updated.
                    throw new MessageException($"同步数据表不存在：{tableName}");
                }

                var rows = new JArray();
                var pageIndex = 1;
                while (true)
                {
                    var page = await PostAsync<DownloadDataResult>("sync/DownloadData", new
                    {
                        tableName,
                        lastSyncTime,
                        pageIndex,
                        pageSize = DownloadPageSize
                    }, 60);
                    // A null page ends the paging, and the rows collected so far are still saved.
                    if (page == null) break;
                    // The earliest server time is kept. For example, if the pages report 10:00:05
                    // and 10:00:02, the recorded time is 10:00:02.
                    if (page.SyncTime.HasValue && page.SyncTime.Value < syncTime) syncTime = page.SyncTime.Value;
                    var pageRows = page.Rows ?? new JArray();
                    foreach (var row in pageRows) rows.Add(row);
                    // Paging stops on a short page or once the total is reached. With a total of
                    // 1200, the pages hold 500, 500 and 200, and the short third page ends the
                    // loop. With a total of 1000, the loop ends after page 2 without requesting an
                    // empty page.
                    if (pageRows.Count < DownloadPageSize || rows.Count >= page.Total) break;
                    pageIndex++;
                }

                // SaveRows is generic over a type known only at run time, so it is bound through
                // reflection by name; renaming it, or making it public or non-static, would make
                // GetMethod return null.
                var saveMethod = typeof(SyncDataService).GetMethod(nameof(SaveRows), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(entityType);
                // The Task returned by Invoke is awaited, so a failure in SaveRows surfaces here.
                await (Task)saveMethod.Invoke(null, new object[] { db, rows, isFull });
                LogUtil.Info($"同步数据：{package.Name} {tableName} {(isFull ? "全量" : "增量")} {rows.Count} 条");
            }

            // 云端未返回同步时间时，以本次开始前的本地时间为准
            var now = DateTime.Now;
            // When no page reported a SyncTime, the local time taken after the downloads is used
            // instead.
            if (syncTime == DateTime.MaxValue) syncTime = now;
            // Id equals DataType, so every package keeps exactly one log row, which is inserted
            // the first time and then updated; CreatedOn keeps its original value.
            await db.Storageable(new SyncDataLogInfo
            {
                Id = package.DataType,
                DataType = package.DataType,
                LastSyncTime = syncTime,
                CreatedOn = log?.CreatedOn ?? now,
                ModifiedOn = now,
                StatusCode = 1
            }).ExecuteCommandAsync();
            // 下载的数据替换了缓存的基础数据
            DataCache.Instance.AddClearCacheTimes();
        }

        /// <summary>
        /// 保存下载的数据：全量时在一个事务内清空后写入，增量时按主键新增或更新
        /// </summary>
        private static async Task SaveRows<T>(ISqlSugarClient db, JArray rows, bool isFull) where T : class, new()
        {
            // The JSON rows are converted into entity objects, and a null result becomes an empty
            // list.
            var list = rows.ToObject<List<T>>() ?? new List<T>();
            if (isFull)
            {
                // The delete and the insert run in one transaction, so a failure keeps the old
                // data. A full sync that returns no rows leaves the table empty.
                var result = await db.UseTranAsync(async () =>
                {
                    await db.Deleteable<T>().Where("1=1").ExecuteCommandAsync();
                    if (list.Count > 0) await db.Insertable(list).ExecuteCommandAsync();
                });
                // UseTranAsync reports a failure in its result rather than throwing, so the
                // failure is raised here as a MessageException.
                if (!result.IsSuccess)
                {
                    throw new MessageException($"保存同步数据失败：{result.ErrorMessage}", result.ErrorException);
                }
            }
            else if (list.Count > 0)
            {
                // An incremental sync only inserts or updates rows by primary key and never
                // deletes local rows.
                await db.Storageable(list).ExecuteCommandAsync();
            }
        }

        #endregion

        #region 上传

        /// <summary>
        /// 上传一批待上传的消费单；返回 true 表示没有更多待上传的消费单
        /// </summary>
        public async Task<bool> UploadConsumptionData(CancellationToken cancellationToken)
        {
            // Cancellation is honoured while waiting for the lock, and SemaphoreSlim throws
            // OperationCanceledException when it fires.
            await _uploadLocker.WaitAsync(cancellationToken);
            try
            {
                var db = DbConnectHelper.Db;
                // At most 20 pending, active records are taken, oldest id first.
                var waitings = await db.Queryable<PosConsumptionSyncInfo>()
                    .Where(t => t.UploadStatus == UploadStatusWaiting && t.StatusCode == 1)
                    .OrderBy(t => t.Id)
                    .Take(UploadBatchSize)
                    .ToListAsync();
                if (waitings.Count == 0) return true;

                foreach (var item in waitings)
                {
                    // On cancellation the method returns false, and the records already handled in
                    // this batch keep their new status.
                    if (cancellationToken.IsCancellationRequested) return false;
                    var now = DateTime.Now;

                    var consumption = await db.Queryable<PosConsumptionInfo>().InSingleAsync(item.ConsumptionId);
                    // A record whose consumption no longer exists is marked failed, so later
                    // batches skip it.
                    if (consumption == null)
                    {
                        await db.Updateable<PosConsumptionSyncInfo>()
                            .SetColumns(t => new PosConsumptionSyncInfo { UploadStatus = UploadStatusFailed, UploadResult = "消费单不存在", UploadTime = now, ModifiedOn = now })
                            .Where(t => t.Id == item.Id)
                            .ExecuteCommandAsync();
                        continue;
                    }

                    // The id is copied into a local variable for use inside the query expressions.
                    var consumptionId = consumption.Id;
                    var data = new
                    {
                        consumption,
                        orders = await db.Queryable<PosOrderInfo>().Where(t => t.ConsumptionId == consumptionId).ToListAsync(),
                        orderDishes = await db.Queryable<PosOrderDishInfo>().Where(t => t.ConsumptionId == consumptionId).ToListAsync(),
                        orderFees = await db.Queryable<PosOrderFeeInfo>().Where(t => t.ConsumptionId == consumptionId).ToListAsync(),
                        pays = await db.Queryable<PosConsumptionPayInfo>().Where(t => t.ConsumptionId == consumptionId).ToListAsync(),
                        payRefunds = await db.Queryable<PosConsumptionPayRefundInfo>().Where(t => t.ConsumptionId == consumptionId).ToListAsync(),
                        promos = await db.Queryable<PosConsumptionPromoInfo>().Where(t => t.ConsumptionId == consumptionId).ToListAsync(),
                        deposits = await db.Queryable<PosConsumptionDepositInfo>().Where(t => t.ConsumptionId == consumptionId).ToListAsync(),
                        scores = await db.Queryable<PosConsumptionScoreInfo>().Where(t => t.ConsumptionId == consumptionId).ToListAsync(),
                    };

                    // An exception thrown by the post ends the batch, and the record stays
                    // pending.
                    var result = await PostAsync<UploadConsumptionResult>("sync/UploadConsumption", data, 60);

                    // 上传期间消费单又有变化（版本号改变）时保持待上传，下次再传
                    var syncId = item.Id;
                    var dataVersion = item.DataVersion;
                    // If the post returns null, the cloud id recorded is 0.
                    var cloudConsumptionId = result?.CloudConsumptionId ?? 0L;
                    // The DataVersion condition means that a record edited during the upload
                    // matches no row and so stays pending.
                    await db.Updateable<PosConsumptionSyncInfo>()
                        .SetColumns(t => new PosConsumptionSyncInfo { UploadStatus = UploadStatusUploaded, UploadResult = "", UploadTime = now, CloudConsumptionId = cloudConsumptionId, ModifiedOn = now })
                        .Where(t => t.Id == syncId && t.DataVersion == dataVersion)
                        .ExecuteCommandAsync();
                }

                // A full batch returns false because more records may remain. For example, 20 of
                // 20 gives false and 7 gives true, so exactly 20 pending records take one more
                // call to get true.
                return waitings.Count < UploadBatchSize;
            }
            finally
            {
                _uploadLocker.Release();
            }
        }

        #endregion

        #region 应答模型

        private class DownloadDataResult
        {
            public JArray Rows { get; set; }

            public int Total { get; set; }

            public DateTime? SyncTime { get; set; }
        }

        private class UploadConsumptionResult
        {
            public long CloudConsumptionId { get; set; }
        }

        #endregion
    }

    /// <summary>
    /// 同步数据包：一组一起下载的数据表
    /// </summary>
    public class SyncDataTypePackage
    {
        /// <summary>
        /// The table names are copied into a list whose order is the download order inside the
        /// package.
        /// </summary>
        public SyncDataTypePackage(int dataType, string name, params string[] tableNames)
        {
            DataType = dataType;
            Name = name;
            TableNames = tableNames.ToList();
        }

        /// <summary>
        /// 数据类型（记录在 sync_data_log.data_type）
        /// </summary>
        public int DataType { get; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 数据表
        /// </summary>
        public List<string> TableNames { get; }
    }
}
