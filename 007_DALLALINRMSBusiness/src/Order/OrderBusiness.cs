/*
 * Holds the read side of orders. It looks up consumptions and their snapshots, pages the order
 * list under many optional filters, builds the table board with current and shared orders, and
 * reads hang orders and Wct orders. Each method opens its own client through GetDb(). The optional
 * filters are chained as extra Where calls, so only the chosen ones reach SQL. FindTableOrderList
 * loads tables, floors and occupying orders, and can also load each consumption's amount logic. It
 * then groups orders per table and finally calls AttachTableBookOrders. Hang-order amounts are
 * recalculated from the stored content rather than read from stored totals.
 */
using System.Linq.Expressions;

using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Order;

using SqlSugar;

namespace DALLALIN.RMS.Business.Dals
{
    /// <summary>
    /// 订单数据访问：消费单、桌台订单、挂单、微厨订单、快照的查询
    /// </summary>
    public partial class OrderBusiness : CommonBusiness
    {
        /// <summary>
        /// 桌台上仍占用的订单状态之外的状态（已离台、已取消、已退单）
        /// </summary>
        private static readonly List<DiningOrderStatus> ReleasedOrderStatus = new List<DiningOrderStatus>
        {
            DiningOrderStatus.LeftTable, DiningOrderStatus.Cancel, DiningOrderStatus.BackOrdered
        };

        #region 消费单

        /// <summary>
        /// 按Id查询消费单，没有时为 null
        /// </summary>
        public PosConsumptionInfo GetConsumptionById(long consumptionId)
        {
            // Looks up by primary key with no StatusCode filter, so a deleted consumption is still
            // returned.
            return GetDb().Queryable<PosConsumptionInfo>().InSingle(consumptionId);
        }

        /// <summary>
        /// 消费单的业务快照（退单、反结账前的数据），新的在前
        /// </summary>
        public async Task<List<PosConsumptionBizSnapshotInfo>> GetConsumptionSnapshots(long consumptionId)
        {
            // No StatusCode filter here either; every snapshot row for the consumption is
            // returned, newest first.
            return await GetDb().Queryable<PosConsumptionBizSnapshotInfo>()
                .Where(t => t.ConsumptionId == consumptionId)
                .OrderByDescending(t => t.CreatedOn).ToListAsync();
        }

        /// <summary>
        /// 订单列表：按日期类型与日期范围、订单类别（OrderPropertyType）、来源、支付方式、发票类型、是否预约、关键字（维度：0 综合、1 订单号、2 桌台号、3 会员手机号）、
        /// 状态（FilterConsumpotionOrderStatus）分页查询消费单，新的在前。返回当前页与总数
        /// </summary>
        public async Task<(List<PosConsumptionInfo>, int)> QueryOrders(ShopOrderFilterViewModel filter, string queryText, int dimension, int orderStatus, int pageIndex, int pageSize)
        {
            // A null filter is replaced with a default one so the property reads below do not
            // throw.
            filter ??= new ShopOrderFilterViewModel();
            var db = GetDb();
            // Starts from valid consumptions only; every condition below narrows this set further.
            var query = db.Queryable<PosConsumptionInfo>().Where(t => t.StatusCode == 1);

            var begin = filter.BeginDate;
            var end = filter.EndDate;
            // Open-table time and bill time compare full timestamps, inclusive at both ends; any
            // other date type falls to business date compared by day.
            if (filter.QueryDateType == (int)QueryDateType.OpenTableTime)
            {
                query = query.Where(t => t.CreatedOn >= begin && t.CreatedOn <= end);
            }
            else if (filter.QueryDateType == (int)QueryDateType.BillTime)
            {
                query = query.Where(t => t.BillDate >= begin && t.BillDate <= end);
            }
            else
            {
                // Only the date parts are kept, so an end of 10:00 still includes the whole end
                // day.
                var beginDate = begin.Date;
                var endDate = end.Date;
                query = query.Where(t => t.BusinessDate >= beginDate && t.BusinessDate <= endDate);
            }

            // Each list filter applies only when its list has entries; an empty or null list means
            // no restriction, not "match nothing".
            if (!filter.OrderTypeList.IsNullOrEmpty())
            {
                var types = filter.OrderTypeList;
                query = query.Where(t => types.Contains(t.OrderProperty));
            }
            if (!filter.OrderSourceList.IsNullOrEmpty())
            {
                var sources = filter.OrderSourceList;
                query = query.Where(t => sources.Contains(t.OrderSource));
            }
            if (!filter.InvoiceTypeList.IsNullOrEmpty())
            {
                var invoiceTypes = filter.InvoiceTypeList;
                query = query.Where(t => invoiceTypes.Contains(t.InvoiceType));
            }
            // The payment filter runs in two steps. First it reads the distinct consumption Ids
            // that have a valid payment with one of the chosen pattern Ids, then it restricts the
            // main query to those Ids.
            if (!filter.PaymentList.IsNullOrEmpty())
            {
                var patternIds = filter.PaymentList;
                var payConsumptionIds = await db.Queryable<PosConsumptionPayInfo>()
                    .Where(t => patternIds.Contains(t.PaymentPatternId) && t.StatusCode == 1)
                    .Select(t => t.ConsumptionId).Distinct().ToListAsync();
                query = query.Where(t => payConsumptionIds.Contains(t.Id));
            }
            // Only value 1 limits results to consumptions with a valid deposit record; any other
            // value adds no condition.
            if (filter.IsDepositType == 1)
            {
                var depositConsumptionIds = await db.Queryable<PosConsumptionDepositInfo>()
                    .Where(t => t.StatusCode == 1).Select(t => t.ConsumptionId).Distinct().ToListAsync();
                query = query.Where(t => depositConsumptionIds.Contains(t.Id));
            }

            // Blank text skips the keyword search; otherwise the text is trimmed and matched as a
            // substring.
            if (!queryText.IsNullOrWhiteSpace())
            {
                var text = queryText.Trim();
                switch (dimension)
                {
                    // Dimension 1 searches serial number, 2 table names, 3 member mobile; any
                    // other value searches all three plus the snack take number.
                    case 1:
                        query = query.Where(t => t.SerialNumber.Contains(text));
                        break;
                    case 2:
                        query = query.Where(t => t.TableNames.Contains(text));
                        break;
                    case 3:
                        query = query.Where(t => t.MemberMobile.Contains(text));
                        break;
                    default:
                        query = query.Where(t => t.SerialNumber.Contains(text) || t.TableNames.Contains(text) || t.MemberMobile.Contains(text) || t.SnackTakeNumber.Contains(text));
                        break;
                }
            }

            // Status values without a case add no condition. TakeOrder relies on every in-progress
            // status being numerically below ClearPaid, and ClearPaid also includes orders that
            // have left the table.
            switch ((FilterConsumpotionOrderStatus)orderStatus)
            {
                case FilterConsumpotionOrderStatus.TakeOrder:
                    query = query.Where(t => t.ConsumptionStatus < (int)DiningOrderStatus.ClearPaid);
                    break;
                case FilterConsumpotionOrderStatus.ClearPaid:
                    query = query.Where(t => t.ConsumptionStatus == (int)DiningOrderStatus.ClearPaid || t.ConsumptionStatus == (int)DiningOrderStatus.LeftTable);
                    break;
                case FilterConsumpotionOrderStatus.Cancel:
                    query = query.Where(t => t.ConsumptionStatus == (int)DiningOrderStatus.Cancel);
                    break;
                case FilterConsumpotionOrderStatus.BackOrdered:
                    query = query.Where(t => t.ConsumptionStatus == (int)DiningOrderStatus.BackOrdered);
                    break;
            }

            // total receives the row count of the whole filtered query, not just the returned
            // page.
            RefAsync<int> total = 0;
            var list = await query.OrderByDescending(t => t.CreatedOn).ToPageListAsync(pageIndex, pageSize, total);
            return (list, total.Value);
        }

        #endregion

        #region 桌台订单

        /// <summary>
        /// 全部桌台及其当前订单（未清台、未离台、未取消、未退单）。同一桌台有多张订单时第一张为当前订单，其余为拼桌订单；
        /// includeOrderLogic 为 true 时读取各订单所属消费单的金额逻辑
        /// </summary>
        public async Task<List<TableOrderVModel>> FindTableOrderList(bool includeOrderLogic = false)
        {
            var db = GetDb();
            // Only valid tables, in SortIndex order, which is also the order of the returned list.
            var tables = await db.Queryable<BiDiningTableInfo>().Where(t => t.StatusCode == 1).OrderBy(t => t.SortIndex).ToListAsync();
            // Floors are grouped by FloorId first so a duplicate row keeps the first name instead
            // of making ToDictionary throw.
            var floors = (await db.Queryable<BiFloorInfo>().ToListAsync()).GroupBy(t => t.FloorId).ToDictionary(t => t.Key, t => t.First().FloorName);
            var released = ReleasedOrderStatus;
            // An order occupies a table when it is valid, has a table, is not cleared and is not
            // in a released status. It is sorted by CreatedOn then Id, so the oldest order becomes
            // the table's current one.
            var orders = await db.Queryable<PosOrderInfo>()
                .Where(t => t.StatusCode == 1 && t.TableId > 0 && t.IsClearTable == 0 && !released.Contains(t.OrderStatus))
                .OrderBy(t => t.CreatedOn).OrderBy(t => t.Id).ToListAsync();

            // Stays empty unless includeOrderLogic is true, in which case every model's OrderLogic
            // is null.
            var logics = new Dictionary<long, ConsumptionLogic>();
            if (includeOrderLogic)
            {
                // Orders without a consumption (Id 0) are skipped, and Distinct loads a
                // consumption shared by several orders only once.
                var consumptionIds = orders.Select(t => t.ConsumptionId).Where(t => t > 0).Distinct().ToList();
                var consumptions = await db.Queryable<PosConsumptionInfo>().Where(t => consumptionIds.Contains(t.Id)).ToListAsync();
                foreach (var consumption in consumptions)
                {
                    // Each consumption's logic is loaded in turn, awaiting one before starting the
                    // next.
                    logics[consumption.Id] = await ConsumptionDbMapper.LoadAsync(db, consumption);
                }
            }

            var result = new List<TableOrderVModel>();
            foreach (var table in tables)
            {
                // A table with no occupying order still yields a model, with CurrentOrder null and
                // an empty TableShareOrders.
                var tableOrders = orders.Where(t => t.TableId == table.DiningTableId).ToList();
                var model = CreateTableOrder(table, tableOrders.FirstOrDefault(), floors, logics);
                // Example: three orders on one table make the oldest CurrentOrder and the other
                // two share-table models carrying the same table data.
                model.TableShareOrders = tableOrders.Skip(1).Select(o => CreateTableOrder(table, o, floors, logics)).ToList();
                result.Add(model);
            }
            // Bookings are attached only after every model exists, since they are assigned by
            // table Id.
            await AttachTableBookOrders(db, result);
            return result;
        }

        /// <summary>
        /// Builds one table model; order is null for an idle table, so every read of it is
        /// null-guarded. The display name falls back to the table's own name when the order has
        /// none. OrderLogic is null when logics has no entry for the order's consumption.
        /// </summary>
        private static TableOrderVModel CreateTableOrder(BiDiningTableInfo table, PosOrderInfo order, Dictionary<long, string> floors, Dictionary<long, ConsumptionLogic> logics)
        {
            return new TableOrderVModel
            {
                TableId = table.DiningTableId,
                TableName = table.TableName,
                DisplayTableName = order?.DisplayTableName.IsNullOrWhiteSpace() == false ? order.DisplayTableName : table.TableName,
                FloorId = table.FloorId,
                FloorName = floors.GetValueOrDefault(table.FloorId),
                TablePeopleNum = table.TablePeopleNum,
                SortIndex = table.SortIndex,
                Table = table,
                CurrentOrder = order,
                OrderLogic = order == null ? null : logics.GetValueOrDefault(order.ConsumptionId)
            };
        }

        #endregion

        #region 快餐挂单

        /// <summary>
        /// 消费单的快餐挂单记录（未删除），没有时为 null
        /// </summary>
        public PosHangOrderInfo GetSnackHangOrder(long consumptionId)
        {
            // Newest valid hang record for the consumption; First gives null when none exists.
            return GetDb().Queryable<PosHangOrderInfo>().Where(t => t.ConsumptionId == consumptionId && t.StatusCode == 1).OrderByDescending(t => t.CreatedOn).First();
        }

        /// <summary>
        /// 快餐挂单记录（未删除），新的在前
        /// </summary>
        public List<PosHangOrderInfo> GetSnackHangOrders()
        {
            return GetDb().Queryable<PosHangOrderInfo>().Where(t => t.StatusCode == 1).OrderByDescending(t => t.CreatedOn).ToList();
        }

        /// <summary>
        /// 快餐挂单数（挂单类型为 orderType 的，orderType 为 0 时全部）
        /// </summary>
        public async Task<int> GetSnackHangOrderCount(int orderType = 0)
        {
            // orderType 0 or less adds no type condition, because WhereIF applies its filter only
            // when the first argument is true.
            return await GetDb().Queryable<PosHangOrderInfo>().Where(t => t.StatusCode == 1).WhereIF(orderType > 0, t => t.HangType == orderType).CountAsync();
        }

        /// <summary>
        /// 快餐挂单列表（挂单类型为 orderType 的，orderType 为 0 时全部）：挂单内容中的金额逻辑给出应收与菜品名称
        /// </summary>
        public async Task<List<SnackHangOrderItemVModel>> GetSnackHangOrderList(int orderType = 0)
        {
            // Same type rule as the count above, newest first.
            var hangOrders = await GetDb().Queryable<PosHangOrderInfo>()
                .Where(t => t.StatusCode == 1)
                .WhereIF(orderType > 0, t => t.HangType == orderType)
                .OrderByDescending(t => t.CreatedOn).ToListAsync();
            var result = new List<SnackHangOrderItemVModel>();
            foreach (var hang in hangOrders)
            {
                var item = new SnackHangOrderItemVModel
                {
                    HangOrderId = hang.Id,
                    ConsumptionId = hang.ConsumptionId,
                    CreatedOn = hang.CreatedOn,
                    OrderType = hang.HangType
                };
                // Empty content, or content that yields no logic, leaves TotalActualAmount and
                // DishNames at their defaults.
                if (!hang.HangContent.IsNullOrWhiteSpace())
                {
                    // Amounts are recalculated from the stored content before NeedPayAmount is
                    // read; dishes with IsReturn not 0 are left out of the names.
                    var logic = ConsumptionLogic.DeserializeAmountLogic(hang.HangContent);
                    if (logic != null)
                    {
                        logic.CalcConsumptionAmount();
                        item.TotalActualAmount = logic.NeedPayAmount;
                        item.DishNames = logic.OrderItems.Where(t => t.IsReturn == 0).Select(t => t.ItemName).ToList();
                    }
                }
                result.Add(item);
            }
            return result;
        }

        #endregion

        #region 微厨订单

        /// <summary>
        /// 微厨订单列表（status 大于 0 时只取该状态，否则全部；新的在前）与全部待处理（status 1）的订单数
        /// </summary>
        public async Task<(List<PosWctOrderInfo> RList, int TNewOrderCount)> GetWctOrders(int status)
        {
            // status 0 or less returns every Wct order, newest order time first.
            var list = await GetDb().Queryable<PosWctOrderInfo>()
                .WhereIF(status > 0, t => t.Status == status)
                .OrderByDescending(t => t.OrderTime).ToListAsync();
            // The count is a second query over status 1 and ignores the status filter, so it is
            // the same whichever list is requested.
            return (list, await GetDb().Queryable<PosWctOrderInfo>().CountAsync(t => t.Status == 1));
        }

        /// <summary>
        /// 微厨订单详情，没有时为 null
        /// </summary>
        public async Task<PosWctOrderInfo> GetWctOrderDetail(long id)
        {
            // Primary-key lookup with no status filter.
            return await GetDb().Queryable<PosWctOrderInfo>().InSingleAsync(id);
        }

        #endregion
    }
}
