/*
 * Keeps a process-wide snapshot of table orders and their totals, loaded through OrderBusiness.
 * Start loads once and then keeps the data current in two ways: a debounced handler for the
 * "TABLE_REFRESH_EVENT" message, and a timer that fires every 60 seconds. Each successful load
 * recomputes the order count, guest count and amount over occupied tables, then raises
 * DataChanged. SkipAutoQuery silences the message and timer refreshes but not ManaulQuery. A
 * failed load is logged and raises no event.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.DebounceThrottle;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.POS.Cores
{
    public static class TableOrderDataManager
    {
        #region 事件定义
        // 桌台订单数据变更事件
        public static event EventHandler? DataChanged;
        #endregion

        /// <summary>
        /// Replaced by a new list on each load rather than filled in place, and AllTables returns
        /// that same list object.
        /// </summary>
        private static List<TableOrderVModel> allTables = new List<TableOrderVModel>();
        /// <summary>
        /// The three totals count only tables whose IsEmpty is false, and are rebuilt from zero on
        /// every load.
        /// </summary>
        private static int totalOrderCount = 0;//订单数量
        private static int totalPeopleNum = 0;//用餐人数
        private static decimal totalAmount = 0; // 全部订单消费总金额

        public static int TotalOrderCount => totalOrderCount;
        public static int TotalPeopleNum => totalPeopleNum;
        public static decimal TotalAmount => totalAmount;
        public static List<TableOrderVModel> AllTables => allTables;

        private static IDebounceThrottle? refreshTableDebounce;
        private static System.Threading.Timer? refreshTableTimer;
        /// <summary>
        /// Milliseconds, so 60000 is one minute; used as both the timer's first due time and its
        /// period.
        /// </summary>
        private static readonly int refreshTableInterval = 60000;
        /// <summary>
        /// When true, message- and timer-driven loads are skipped, while Start's first load and
        /// ManaulQuery still run.
        /// </summary>
        public static bool SkipAutoQuery = false;

        private static bool isStarted = false;

        public static async Task Start()
        {
            // A second Start call returns here, so only one message handler and one timer are ever
            // registered.
            if (isStarted)
                return;

            isStarted = true;

            refreshTableDebounce = DebounceThrottleFactory.CreateDebounce(1000);
            // Each registration uses a fresh Guid string as its subscription id.
            MsgEvent.Receive("TABLE_REFRESH_EVENT", async (caller, arg) =>
                    {
                        if (SkipAutoQuery)
                            return;

                        // Message-triggered loads go through the 1000 ms debounce created above,
                        // so a burst of refresh messages does not start one query each.
                        await refreshTableDebounce!.ExecuteAsync(() => FindTableOrderList(null, null));
                    },
                    Guid.NewGuid().ToStr());

            refreshTableTimer = new System.Threading.Timer(async obj =>
                    {
                        try
                        {
                            if (refreshTableTimer != null)
                            {
                                // Stops the timer while a load runs so callbacks cannot overlap.
                                // The finally block re-arms it, so the next run starts a full
                                // interval after this one ends.
                                refreshTableTimer.Change(-1, -1);
                                if (!SkipAutoQuery)
                                {
                                    await FindTableOrderList(null, null);
                                }
                            }
                        }
                        catch { }
                        finally
                        {
                            if (refreshTableTimer != null)
                            {
                                try
                                {
                                    refreshTableTimer.Change(refreshTableInterval, refreshTableInterval);
                                }
                                catch { }
                            }
                        }
                    }, new System.Threading.AutoResetEvent(false), refreshTableInterval, refreshTableInterval);

            // Awaited, so Start returns only after the first load attempt finishes.
            await FindTableOrderList(null, null);
        }

        public static async Task ManaulQuery()
        {
            await FindTableOrderList(null, null);
        }

        // 手动触发 DataChanged 事件
        public static void OnManualDataChanged()
        {
            // Raises the same event and sender string as a load does, without fetching new data.
            DataChanged?.Invoke("TableOrderDataManager", EventArgs.Empty);
        }

        private static async Task FindTableOrderList(object? caller, MsgEventArgs? arg)
        {
            try
            {
                allTables = await new OrderBusiness().FindTableOrderList(true);

                totalOrderCount = 0;
                totalPeopleNum = 0;
                totalAmount = 0;

                foreach (var item in allTables)
                {
                    // Example: three tables, two occupied with 2 and 4 guests and amounts 50 and
                    // 30, give count 2, people 6, amount 80.
                    if (item.IsEmpty == false)
                    {
                        totalOrderCount++;
                        totalPeopleNum += item.CurrentOrder.PeopleNum;
                        totalAmount += item.CurrentOrder.TotalActualAmount;
                    }
                }

                // 触发数据变更事件
                DataChanged?.Invoke("TableOrderDataManager", EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // If the OrderBusiness call throws, the previous list and totals stay as they were
                // and DataChanged is not raised.
                LogUtil.Error("刷新桌台失败！", ex);
            }
        }
    }
}
