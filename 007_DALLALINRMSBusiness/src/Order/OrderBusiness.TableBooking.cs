/*
 * Fills BookOrders on the table models built by FindTableOrderList with the current business
 * date's not-yet-arrived, table-appointed bookings. It parses each booking's table config and
 * builds an index keyed by table Id. Each table then receives its bookings in booking-time order.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Booking;

using Newtonsoft.Json;

using SqlSugar;

namespace DALLALIN.RMS.Business.Dals
{
    public partial class OrderBusiness
    {
        #region 桌台预订

        /// <summary>
        /// 把当前营业日未到店的指定桌台预订挂到对应桌台（按预订的桌台配置 booking_table_config 中的桌台Id）
        /// </summary>
        private static async Task AttachTableBookOrders(ISqlSugarClient db, List<TableOrderVModel> tables)
        {
            var businessDate = DataCache.Instance.CurrentBusinessDate.Date;
            // The range is [businessDate, nextDate), so any time on the business date matches and
            // midnight of the next day does not.
            var nextDate = businessDate.AddDays(1);
            var bookings = await db.Queryable<PosBookingOrderInfo>()
                .Where(t => t.StatusCode == 1 && t.Status == (int)BookingOrderStatus.NotArrive && t.IsAppointTable == 1
                    && t.BookingTime >= businessDate && t.BookingTime < nextDate)
                .OrderBy(t => t.BookingTime)
                .ToListAsync();
            // With no matching bookings the method returns early, and the tables keep whatever
            // BookOrders they already had.
            if (bookings.Count == 0)
            {
                return;
            }
            var byTable = new Dictionary<long, List<TableBookOrderVModel>>();
            foreach (var booking in bookings)
            {
                if (string.IsNullOrWhiteSpace(booking.BookingTableConfig))
                {
                    continue;
                }
                var bookTables = JsonConvert.DeserializeObject<List<BookingTableItemViewModel>>(booking.BookingTableConfig) ?? new List<BookingTableItemViewModel>();
                // Distinct keeps a booking from appearing twice on one table if its config repeats
                // that table; a booking naming several tables appears on each of them.
                foreach (var tableId in bookTables.Select(t => t.TableId).Distinct())
                {
                    if (!byTable.TryGetValue(tableId, out var list))
                    {
                        byTable[tableId] = list = new List<TableBookOrderVModel>();
                    }
                    list.Add(TableBookOrderVModel.From(booking));
                }
            }
            foreach (var table in tables)
            {
                // Tables with no booking get an empty list, never null.
                table.BookOrders = byTable.GetValueOrDefault(table.TableId) ?? new List<TableBookOrderVModel>();
            }
        }

        #endregion
    }
}
