/*
 * Moves takeout and scan-to-order data between the store and the cloud. SyncThirdTakeoutData
 * downloads both packages while holding the shared _syncLocker. After releasing it, the method
 * notifies terminals when a pending new scan-to-order order exists. Each upload reads rows with
 * sync status 0, posts them in one request and then marks exactly those ids as 1. Each upload kind
 * holds its own semaphore, so a second call of the same kind waits instead of sending the same
 * rows again.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business.Infrastructure
{
    /// <summary>
    /// 数据同步：三方外卖与扫码点餐订单的下载，沽清单据与其它门店单据（交班、日结）的上传
    /// 云端接口：
    ///   sync/UploadDishSaleout 请求 { saleouts, saleoutLogs }
    ///   sync/UploadOtherData   请求 { handovers, daySettlements }
    /// 上传成功的行 sync_status 置 1。
    /// </summary>
    public partial class SyncDataService
    {
        /// <summary>
        /// 同步状态：待上传
        /// </summary>
        private const int SyncStatusWaiting = 0;

        /// <summary>
        /// 同步状态：已上传
        /// </summary>
        private const int SyncStatusUploaded = 1;

        /// <summary>
        /// The semaphores are static, so they are shared across all instances and allow one running
        /// upload of each kind at a time.
        /// </summary>
        private static readonly SemaphoreSlim _saleoutUploadLocker = new SemaphoreSlim(1, 1);
        private static readonly SemaphoreSlim _otherUploadLocker = new SemaphoreSlim(1, 1);

        /// <summary>
        /// 三方外卖订单数据包（订单与订单事件，由云端接收外卖平台推送后下发；外卖的消费单（ConsumptionId）由云端生成，其账单、订单、菜品与支付一并下发）
        /// </summary>
        private static readonly SyncDataTypePackage ThirdTakeoutPackage = new SyncDataTypePackage(8, "三方外卖", "tp_third_takeout_order", "tp_third_takeout_order_event",
            "pos_consumption", "pos_order", "pos_order_dish", "pos_consumption_pay");

        /// <summary>
        /// 扫码点餐（微点餐）订单数据包（云端推送给门店的订单，待自动导入或在接单管理中接单）
        /// </summary>
        private static readonly SyncDataTypePackage WctOrderPackage = new SyncDataTypePackage(9, "扫码点餐订单", "pos_wct_order");

        /// <summary>
        /// 微点餐订单状态：待处理（接单管理中等待接单）
        /// </summary>
        private const int WctOrderStatusPending = 1;

        /// <summary>
        /// 增量同步三方外卖订单与扫码点餐订单：下载上次同步后变化的外卖订单、订单事件与扫码点餐订单，按主键新增或更新；
        /// 有待接单的新扫码点餐订单时通知终端
        /// </summary>
        public async Task SyncThirdTakeoutData()
        {
            // Both downloads run under _syncLocker; the lock is released before the pending-order
            // check.
            await _syncLocker.WaitAsync();
            try
            {
                await SyncPackage(ThirdTakeoutPackage, false);
                await SyncPackage(WctOrderPackage, false);
            }
            finally
            {
                _syncLocker.Release();
            }
            // The check covers every pending new order, not just those downloaded now, so
            // terminals are notified on each run while any remain.
            if (await DbConnectHelper.Db.Queryable<PosWctOrderInfo>().AnyAsync(t => t.Status == WctOrderStatusPending && t.IsNewOrder == 1 && t.StatusCode == 1))
            {
                // Nothing happens when no handler is registered.
                ClientBusinessDelegate.SendNeedImportWctOrderRefreshMsg?.Invoke();
            }
        }

        /// <summary>
        /// 上传待上传的沽清数据（沽清设置及其变更记录）
        /// </summary>
        public static async Task UploadDishSaleoutData()
        {
            await _saleoutUploadLocker.WaitAsync();
            try
            {
                var db = DbConnectHelper.Db;
                // Reads at most ten times UploadBatchSize rows from each table; remaining rows go
                // out in later calls.
                var saleouts = await db.Queryable<PosDishSaleOutInfo>().Where(t => t.SyncStatus == SyncStatusWaiting).Take(UploadBatchSize * 10).ToListAsync();
                var saleoutLogs = await db.Queryable<PosDishSaleOutLogInfo>().Where(t => t.SyncStatus == SyncStatusWaiting).Take(UploadBatchSize * 10).ToListAsync();
                // With nothing waiting, returns without calling the cloud; the finally block still
                // releases the lock.
                if (saleouts.Count == 0 && saleoutLogs.Count == 0) return;

                // The method is static, so a new service instance is created to send the request.
                await new SyncDataService().PostAsync<object>("sync/UploadDishSaleout", new { saleouts, saleoutLogs }, 60);

                // Only the ids that were sent get marked, so rows added during the upload keep
                // waiting for the next call.
                var saleoutIds = saleouts.Select(t => t.Id).ToList();
                var logIds = saleoutLogs.Select(t => t.Id).ToList();
                if (saleoutIds.Count > 0)
                {
                    await db.Updateable<PosDishSaleOutInfo>().SetColumns(t => t.SyncStatus == SyncStatusUploaded).Where(t => saleoutIds.Contains(t.Id)).ExecuteCommandAsync();
                }
                if (logIds.Count > 0)
                {
                    await db.Updateable<PosDishSaleOutLogInfo>().SetColumns(t => t.SyncStatus == SyncStatusUploaded).Where(t => logIds.Contains(t.Id)).ExecuteCommandAsync();
                }
            }
            finally
            {
                _saleoutUploadLocker.Release();
            }
        }

        /// <summary>
        /// 上传其它待上传的门店单据（交班记录、日结记录）
        /// </summary>
        public async Task UploadOtherData()
        {
            await _otherUploadLocker.WaitAsync();
            try
            {
                var db = DbConnectHelper.Db;
                // Reads at most UploadBatchSize waiting rows from each table.
                var handovers = await db.Queryable<PosHandoverInfo>().Where(t => t.SyncStatus == SyncStatusWaiting).Take(UploadBatchSize).ToListAsync();
                var daySettlements = await db.Queryable<PosDaySettlementInfo>().Where(t => t.SyncStatus == SyncStatusWaiting).Take(UploadBatchSize).ToListAsync();
                if (handovers.Count == 0 && daySettlements.Count == 0) return;

                // Rows are marked as uploaded only after this call returns.
                await PostAsync<object>("sync/UploadOtherData", new { handovers, daySettlements }, 60);

                var handoverIds = handovers.Select(t => t.Id).ToList();
                var settlementIds = daySettlements.Select(t => t.Id).ToList();
                if (handoverIds.Count > 0)
                {
                    await db.Updateable<PosHandoverInfo>().SetColumns(t => t.SyncStatus == SyncStatusUploaded).Where(t => handoverIds.Contains(t.Id)).ExecuteCommandAsync();
                }
                if (settlementIds.Count > 0)
                {
                    await db.Updateable<PosDaySettlementInfo>().SetColumns(t => t.SyncStatus == SyncStatusUploaded).Where(t => settlementIds.Contains(t.Id)).ExecuteCommandAsync();
                }
            }
            finally
            {
                _otherUploadLocker.Release();
            }
        }
    }
}
