/*
 * Turns mini-program orders stored locally into bills. The host registers a handler with
 * SetImportDiningOrderAction, and ImportWctOrder gives it every unhandled, normal order in
 * ascending Id order. A process-wide semaphore keeps two imports from overlapping. A handler that
 * throws gets only that order marked as failed, and the loop goes on. This loop writes no status
 * when the handler succeeds. CheckIsHandleByWctOrderId tells whether an order has left the
 * unhandled state.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using SqlSugar;

namespace DALLALIN.RMS.Business.Services.Wct
{
    /// <summary>
    /// 小程序（微点餐）订单：导入本地待处理的订单、查询订单是否已处理
    /// </summary>
    public static class WctService
    {
        /// <summary>
        /// 订单状态：未处理
        /// </summary>
        private const int StatusUnhandled = 0;

        /// <summary>
        /// 订单状态：消费失败
        /// </summary>
        private const int StatusFailed = 2;

        /// <summary>
        /// 数据状态：正常
        /// </summary>
        private const int DataStatusNormal = 1;

        /// <summary>
        /// Holds one permit, so a second ImportWctOrder waits for the first to finish instead of
        /// reading and importing the same rows in parallel.
        /// </summary>
        private static readonly SemaphoreSlim _importLocker = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Static and null until SetImportDiningOrderAction runs; calling it again replaces the
        /// handler for later imports.
        /// </summary>
        private static Func<PosWctOrderInfo, Task> _importDiningOrderAction;

        /// <summary>
        /// 设置导入一笔堂食订单的处理（生成本地账单）
        /// </summary>
        public static void SetImportDiningOrderAction(Func<PosWctOrderInfo, Task> action)
        {
            _importDiningOrderAction = action;
        }

        /// <summary>
        /// 导入全部未处理的订单（按下单顺序逐笔处理，同一时间只有一个导入在执行）
        /// </summary>
        public static async Task ImportWctOrder()
        {
            // Read once into a local, so replacing the handler during a run does not change it
            // mid-loop. With no handler, nothing is locked or imported.
            var action = _importDiningOrderAction;
            if (action == null)
            {
                LogUtil.Warn("未设置小程序订单导入处理，跳过导入");
                return;
            }

            await _importLocker.WaitAsync();
            try
            {
                var db = new CommonBusiness().GetDb();
                var orders = await db.Queryable<PosWctOrderInfo>()
                    .Where(t => t.Status == StatusUnhandled && t.StatusCode == DataStatusNormal)
                    .OrderBy(t => t.Id, OrderByType.Asc)
                    .ToListAsync();
                foreach (var order in orders)
                {
                    try
                    {
                        await action(order);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error($"导入小程序订单失败：{order.WctOrderId}", ex);
                        var msg = ex.Message ?? string.Empty;
                        var id = order.Id;
                        // The extra Status == unhandled condition leaves the row alone if the
                        // handler had already moved it to another status before throwing.
                        await db.Updateable<PosWctOrderInfo>()
                            .SetColumns(t => new PosWctOrderInfo { Status = StatusFailed, ErrMsg = msg })
                            .Where(t => t.Id == id && t.Status == StatusUnhandled)
                            .ExecuteCommandAsync();
                    }
                }
            }
            finally
            {
                _importLocker.Release();
            }
        }

        /// <summary>
        /// 订单是否已处理（本地有该订单且状态不是未处理）
        /// </summary>
        public static async Task<bool> CheckIsHandleByWctOrderId(long wctOrderId)
        {
            var db = new CommonBusiness().GetDb();
            // Returns false when no local row exists, so an order not yet stored counts as
            // unhandled.
            return await db.Queryable<PosWctOrderInfo>()
                .AnyAsync(t => t.WctOrderId == wctOrderId && t.StatusCode == DataStatusNormal && t.Status != StatusUnhandled);
        }
    }
}
