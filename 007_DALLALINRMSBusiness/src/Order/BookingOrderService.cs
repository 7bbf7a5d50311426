/*
 * Reads and updates local booking orders for three jobs: marking arrival, the mobile-ordering
 * booking list, and the check before opening tables. Every method uses the shared Instance and a
 * fresh GetDb() client. A record counts as existing only while its StatusCode is 1.
 * OpenTablePrepare works out the tables for the booking, either the caller's choice or the booked
 * ones. It then compares them against FindTableOrderList to report which are already occupied and
 * how many tables still need to be picked.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels.MPos;

using Newtonsoft.Json;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 本地预订单（pos_booking_order）：到店、开台前检查、移动点餐的预订列表
    /// </summary>
    public class BookingOrderService : CommonBusiness
    {
        /// <summary>
        /// 实例
        /// </summary>
        public static BookingOrderService Instance { get; } = new BookingOrderService();

        /// <summary>
        /// 预订单标记为已到店（记录实际到店时间）；只有未到店的预订单可以标记
        /// </summary>
        public async Task UpdateIsArrived(long bookingOrderId)
        {
            var order = await GetDb().Queryable<PosBookingOrderInfo>().InSingleAsync(bookingOrderId);
            // A deleted record (StatusCode not 1) gets the same "not found" message as a missing
            // one.
            if (order == null || order.StatusCode != 1) throw new MessageException("预订单不存在");
            if (order.Status != (int)BookingOrderStatus.NotArrive) throw new MessageException("预订单不是未到店状态");
            // One timestamp is reused so ActualArriveTime and ModifiedOn are written with exactly
            // the same value.
            var now = DateTime.Now;
            // The update filters by Id only; the not-arrived rule is enforced by the read and
            // check above, and only the three listed columns are written.
            await GetDb().Updateable<PosBookingOrderInfo>()
                .SetColumns(t => new PosBookingOrderInfo { Status = (int)BookingOrderStatus.HasArrived, ActualArriveTime = now, ModifiedOn = now })
                .Where(t => t.Id == bookingOrderId).ExecuteCommandAsync();
        }

        /// <summary>
        /// 移动点餐的预订列表：今天及以后、未到店或已到店但未开台的预订单，按预订时间排序
        /// </summary>
        public async Task<List<PosBookingOrderInfo>> GetListForPos(long staffId, string passport)
        {
            // DateTime.Today is midnight, so every booking later today still qualifies, as well as
            // all future ones.
            var today = DateTime.Today;
            // ConsumptionId == 0 is the condition that leaves out bookings already linked to a
            // consumption, on top of the two allowed statuses.
            var list = await GetDb().Queryable<PosBookingOrderInfo>()
                .Where(t => t.StatusCode == 1 && t.BookingTime >= today && t.ConsumptionId == 0
                    && (t.Status == (int)BookingOrderStatus.NotArrive || t.Status == (int)BookingOrderStatus.HasArrived))
                .OrderBy(t => t.BookingTime).ToListAsync();
            LogUtil.Debug($"移动点餐查询预订单，员工：{staffId}/{passport}，数量：{list.Count}");
            return list;
        }

        /// <summary>
        /// 预订开台前检查：预订桌数、选择的桌台（未传时用预订指定的桌台）、还需选择的桌数、其中已被占用的桌台名称
        /// </summary>
        public async Task<BookOpenTablePrepareResult> OpenTablePrepare(long bookingOrderId, List<long> tableIds)
        {
            var order = await GetDb().Queryable<PosBookingOrderInfo>().InSingleAsync(bookingOrderId);
            if (order == null || order.StatusCode != 1) throw new MessageException("预订单不存在");
            if (order.Status != (int)BookingOrderStatus.NotArrive && order.Status != (int)BookingOrderStatus.HasArrived) throw new MessageException("预订单状态异常");

            // A null or empty tableIds means the caller chose nothing; Distinct stops a repeated
            // Id from counting twice against the booking's table count.
            bool isSelectTable = tableIds != null && tableIds.Count > 0;
            var selectedIds = isSelectTable ? tableIds.Distinct().ToList() : new List<long>();
            // Falls back to the booked tables only when the booking appoints tables and has a
            // config; otherwise selectedIds stays empty and NeedSelectCount becomes the full
            // count.
            if (!isSelectTable && order.IsAppointTable == 1 && !order.BookingTableConfig.IsNullOrWhiteSpace())
            {
                // A JSON "null" config deserializes to null and is replaced by an empty list.
                var bookTables = JsonConvert.DeserializeObject<List<BookingTableItemViewModel>>(order.BookingTableConfig) ?? new List<BookingTableItemViewModel>();
                selectedIds = bookTables.Select(t => t.TableId).Distinct().ToList();
            }

            // Loads every table with its current orders, without amount logic, only to test
            // occupancy.
            var tableOrders = await new OrderBusiness().FindTableOrderList(false);
            // A selected Id that matches no table row contributes no name rather than failing.
            var occupied = tableOrders.Where(t => selectedIds.Contains(t.TableId) && !t.IsEmpty).Select(t => t.DisplayTableName).ToList();
            // A booking count of 0 or less is treated as one table. Example: count 3 with two
            // tables selected gives NeedSelectCount 1; count 0 with one table gives 1 and 0.
            int bookingTableCount = Math.Max(1, order.BookingTableCount);
            // IsSelectTable reflects only the caller's input, so it stays false even when TableIds
            // were filled from the booking config.
            return new BookOpenTablePrepareResult
            {
                BookingOrderId = bookingOrderId,
                BookingTableCount = bookingTableCount,
                IsSelectTable = isSelectTable,
                TableIds = selectedIds,
                NeedSelectCount = Math.Max(0, bookingTableCount - selectedIds.Count),
                OccupiedTableNames = occupied
            };
        }
    }
}
