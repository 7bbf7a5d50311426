/*
 * Edits order-level data of the consumption held in OrderLogic: people count, table card, remarks,
 * waiter, banquet settings and meal period, moving an order to another table, and lock status.
 * Each method reads the current consumption and orders from OrderLogic and writes PosOrderInfo and
 * PosConsumptionInfo rows through Db. The dine-in edit and the table change do their writes in one
 * transaction and call ThenRefreshConsumptionAsync only after the commit succeeds. The snack
 * people-count and remark methods write each row directly and patch the in-memory objects
 * themselves. Lock and unlock share SetLockStatusAsync.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：订单信息（人数、台卡、备注、宴会、餐段）、换台、锁单
    /// </summary>
    public partial class ConsumptionService
    {
        /// <summary>
        /// 正餐修改订单信息：人数、台卡号、桌台备注、服务员、宴会（类型、桌数）、餐段；消费单人数为各订单人数之和
        /// </summary>
        public async Task StandartChangeOrderInfo(StandartChangeOrderInfoParamVModel param)
        {
            if (param == null) throw new MessageException("参数错误");
            // An OrderId of 0 or less falls back to the selected order. If no order is selected
            // the id becomes 0, and the existence check below rejects it unless a loaded order has
            // Id 0.
            long orderId = param.OrderId > 0 ? param.OrderId : OrderLogic.SelectedOrder?.Order?.Id ?? 0;
            if (OrderLogic.Orders.All(t => t.Order.Id != orderId)) throw new MessageException("订单不存在");
            if (param.PeopleNum <= 0) throw new MessageException("人数必须大于0");
            // When IsBanquet is false every banquet field is reset to 0 or null, so turning
            // banquet off also clears an old type and table count.
            int isBanquet = param.IsBanquet ? 1 : 0;
            long banquetType = param.IsBanquet ? param.BanquetTypeId : 0;
            string banquetTypeName = param.IsBanquet ? param.BanquetTypeName : null;
            // A banquet always counts at least one table: IsBanquet true with BanquetNum 0 stores
            // 1.
            int banquetNum = param.IsBanquet ? Math.Max(1, param.BanquetNum) : 0;
            long cid = OrderLogic.Consumption.Id;
            var now = DateTime.Now;
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                await db.Updateable<PosOrderInfo>().SetColumns(t => new PosOrderInfo
                {
                    PeopleNum = param.PeopleNum,
                    TableCardNo = param.TableCardNo,
                    TableRemark = param.TableRemark,
                    TableRemarkExtra = param.TableRemarkExtra,
                    WaiterId = param.WaiterId,
                    IsBanquet = isBanquet,
                    BanquetType = banquetType,
                    BanquetTypeName = banquetTypeName,
                    TableBanquetNum = banquetNum,
                    BusinessTimespanId = param.BusinessTimespanId,
                    ModifiedOn = now
                }).Where(t => t.Id == orderId).ExecuteCommandAsync();
                // This runs after the order update inside the same transaction, so the sum already
                // includes the new count. For example, active orders of 2 and 4 people give the
                // consumption 6. Orders whose StatusCode is not 1 are left out.
                int people = await db.Queryable<PosOrderInfo>().Where(t => t.ConsumptionId == cid && t.StatusCode == 1).SumAsync(t => t.PeopleNum);
                // The banquet and meal-period values of the order just edited are copied onto the
                // consumption, replacing whatever an earlier edit of another order stored there.
                await db.Updateable<PosConsumptionInfo>().SetColumns(t => new PosConsumptionInfo
                {
                    PeopleNum = people,
                    IsBanquet = isBanquet,
                    BanquetType = banquetType,
                    BanquetTypeName = banquetTypeName,
                    TableBanquetNum = banquetNum,
                    BusinessTimespanId = param.BusinessTimespanId,
                    ModifiedOn = now
                }).Where(t => t.Id == cid).ExecuteCommandAsync();
            });
            // On failure both updates roll back and the error text is passed on in the exception.
            // The refresh only runs after a successful commit.
            if (!result.IsSuccess) throw new MessageException("修改订单信息失败：" + result.ErrorMessage);
            await ThenRefreshConsumptionAsync();
        }

        /// <summary>
        /// 快餐修改人数（主订单与消费单）
        /// </summary>
        public async Task SnackChangePeopleNum(int peopleNum)
        {
            if (peopleNum <= 0) throw new MessageException("人数必须大于0");
            long cid = OrderLogic.Consumption.Id;
            long orderId = OrderLogic.MainOrder?.Order?.Id ?? 0;
            // Only the main order's count changes here. The consumption gets the same value
            // directly rather than a sum over its orders.
            await Db.Updateable<PosOrderInfo>().SetColumns(t => t.PeopleNum == peopleNum).Where(t => t.Id == orderId).ExecuteCommandAsync();
            await Db.Updateable<PosConsumptionInfo>().SetColumns(t => t.PeopleNum == peopleNum).Where(t => t.Id == cid).ExecuteCommandAsync();
            // The in-memory consumption and main order are set by hand, because no reload follows
            // these writes.
            OrderLogic.Consumption.PeopleNum = peopleNum;
            if (OrderLogic.MainOrder?.Order != null) OrderLogic.MainOrder.Order.PeopleNum = peopleNum;
            await MarkSnackChangedPeopleNumAsync();
        }

        /// <summary>
        /// 整单备注（消费单备注与主订单备注）
        /// </summary>
        public async Task SetOrderRemarks(string remarks)
        {
            long cid = OrderLogic.Consumption.Id;
            long orderId = OrderLogic.MainOrder?.Order?.Id ?? 0;
            await Db.Updateable<PosConsumptionInfo>().SetColumns(t => t.Remark == remarks).Where(t => t.Id == cid).ExecuteCommandAsync();
            await Db.Updateable<PosOrderInfo>().SetColumns(t => t.OrderRemark == remarks).Where(t => t.Id == orderId).ExecuteCommandAsync();
            OrderLogic.Consumption.Remark = remarks;
        }

        /// <summary>
        /// 换台：当前选中的订单换到空闲的目标桌台（订单、菜品的桌台信息改为目标桌台），消费单桌台信息重写
        /// </summary>
        public async Task ChangeOrderTable(ChangeOrderTableParamVModel param)
        {
            var order = OrderLogic.SelectedOrder?.Order ?? throw new MessageException("订单不存在");
            if (order.TableId == param.TableId) throw new MessageException("目标桌台与当前桌台相同");
            var db = Db;
            long tableId = param.TableId;
            var table = await db.Queryable<BiDiningTableInfo>().InSingleAsync(tableId);
            // A table whose StatusCode is not 1 is rejected the same way as a missing one.
            if (table == null || table.StatusCode != 1) throw new MessageException("目标桌台不存在");
            var released = new List<DiningOrderStatus> { DiningOrderStatus.LeftTable, DiningOrderStatus.Cancel, DiningOrderStatus.BackOrdered };
            // A table counts as occupied when it holds an active, uncleared order whose status is
            // not left-table, cancelled or back-ordered. The selected order sits on a different
            // table, so it never blocks its own move.
            bool occupied = await db.Queryable<PosOrderInfo>()
                .Where(t => t.TableId == tableId && t.StatusCode == 1 && t.IsClearTable == 0 && !released.Contains(t.OrderStatus)).AnyAsync();
            if (occupied) throw new MessageException($"桌台[{table.TableName}]已被占用");
            var floor = await db.Queryable<BiFloorInfo>().InSingleAsync(table.FloorId);
            long orderId = order.Id;
            // The old table name is serialized before the order row is overwritten, so the row
            // keeps a record of the table it came from.
            string changeExtra = Newtonsoft.Json.JsonConvert.SerializeObject(new DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels.ChangeTableExtraVModel { OriTableName = order.TableName });
            string floorName = floor?.FloorName;
            var now = DateTime.Now;
            // The order row, its dish rows, the consumption's table data and the operation log are
            // written in one transaction, so a failure leaves the order on its old table.
            var result = await db.UseTranAsync(async () =>
            {
                await db.Updateable<PosOrderInfo>().SetColumns(t => new PosOrderInfo
                {
                    TableId = table.DiningTableId,
                    TableName = table.TableName,
                    DisplayTableName = table.TableName,
                    FloorId = table.FloorId,
                    FloorName = floorName,
                    ChangeTableExtra = changeExtra,
                    ModifiedOn = now
                }).Where(t => t.Id == orderId).ExecuteCommandAsync();
                await db.Updateable<PosOrderDishInfo>().SetColumns(t => new PosOrderDishInfo { TableId = table.DiningTableId, TableName = table.TableName })
                    .Where(t => t.OrderId == orderId).ExecuteCommandAsync();
                await RefreshConsumptionTablesAsync(db, OrderLogic.Consumption.Id, param.OperatorId, param.OperatorName);
                await AddOperationLogAsync(db, OrderLogic.Consumption, LogOperationType.ChangeTable, "换台", $"{order.TableName}换台到{table.TableName}", param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
            });
            if (!result.IsSuccess) throw new MessageException("换台失败：" + result.ErrorMessage);
            await ThenRefreshConsumptionAsync();
        }

        /// <summary>
        /// 锁单：消费单与其订单锁定（记录锁单员工）
        /// </summary>
        public async Task LockOrder(LockOrderParamVModel param)
        {
            // A null param still locks, with staff id 0.
            await SetLockStatusAsync(1, param?.OperatorId ?? 0);
        }

        /// <summary>
        /// 解锁
        /// </summary>
        public async Task UnLockOrder()
        {
            await SetLockStatusAsync(0, 0);
        }

        /// <summary>
        /// lockStatus 1 locks and 0 unlocks. The consumption row and all of its active orders
        /// receive the same value.
        /// </summary>
        private async Task SetLockStatusAsync(int lockStatus, long staffId)
        {
            long cid = OrderLogic.Consumption.Id;
            await Db.Updateable<PosConsumptionInfo>().SetColumns(t => t.LockStatus == lockStatus).Where(t => t.Id == cid).ExecuteCommandAsync();
            if (lockStatus == 1)
            {
                // Locking also records the staff id on each order. Unlocking sets only LockStatus
                // and leaves LastLockStaffId as it was.
                await Db.Updateable<PosOrderInfo>().SetColumns(t => new PosOrderInfo { LockStatus = lockStatus, LastLockStaffId = staffId })
                    .Where(t => t.ConsumptionId == cid && t.StatusCode == 1).ExecuteCommandAsync();
            }
            else
            {
                await Db.Updateable<PosOrderInfo>().SetColumns(t => t.LockStatus == lockStatus)
                    .Where(t => t.ConsumptionId == cid && t.StatusCode == 1).ExecuteCommandAsync();
            }
        }
    }
}
