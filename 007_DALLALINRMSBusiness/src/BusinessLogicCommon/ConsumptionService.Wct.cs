/*
 * Imports a mini-program (Wct) order as a local consumption, either automatically from the stored
 * raw JSON or through a manual accept that supplies parsed data and a staff member. Both paths
 * call ImportAsync. It either adds the dishes to an unpaid order still open on the same table or
 * builds a new consumption with one main order. It then attaches dishes, fees, promos and pays.
 * The pay inserts, the consumption save, the main order status and the Wct order's handling fields
 * are written in one transaction, and the consumption is then queued for upload. The two paths
 * differ only in the Wct status recorded and in the staff stored.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ResponseModel.Wct;

using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：小程序（微点餐）订单导入为本地消费单
    /// </summary>
    public partial class ConsumptionService
    {
        /// <summary>
        /// 微厨订单状态：消费成功
        /// </summary>
        private const int WctStatusSuccess = 1;

        /// <summary>
        /// 微厨订单状态：手动接单成功（接单页与手持机：1 待处理、2 已接单、3 已拒单）
        /// </summary>
        private const int WctStatusAccepted = 2;

        /// <summary>
        /// 自动导入一笔小程序订单（WctService 的导入处理）：解析订单数据并导入，失败时抛出异常
        /// </summary>
        public static async Task ImportWctOrder(PosWctOrderInfo wctOrder)
        {
            // Empty OrderData yields null without calling the deserializer, and both cases raise
            // the same parse error; staff Id 0 marks the automatic path.
            var data = wctOrder.OrderData.IsNullOrWhiteSpace() ? null : JsonConvert.DeserializeObject<WctOrderDataModel>(wctOrder.OrderData);
            if (data == null) throw new MessageException("订单数据解析失败");
            await ImportAsync(wctOrder, data, 0, "小程序", WctStatusSuccess);
        }

        /// <summary>
        /// 手动接单导入小程序订单：成功返回空字符串，失败返回原因
        /// </summary>
        public static async Task<string> BeginImportWctOrder(WctOrderDataModel data, long staffId, string staffName)
        {
            try
            {
                // This path reports failure as text instead of throwing: known cases return a
                // fixed message, and any exception is logged and its message returned.
                if (data == null) return "订单数据解析失败";
                long wctOrderId = data.WctOrderId;
                var wctOrder = await Db.Queryable<PosWctOrderInfo>().Where(t => t.WctOrderId == wctOrderId).FirstAsync();
                if (wctOrder == null) return "订单不存在";
                // An order counts as already imported only when its status is success or accepted
                // and it already has a ConsumptionId; any other status, or a zero ConsumptionId,
                // lets it import again.
                if ((wctOrder.Status == WctStatusSuccess || wctOrder.Status == WctStatusAccepted) && wctOrder.ConsumptionId > 0) return "订单已导入";
                await ImportAsync(wctOrder, data, staffId, staffName, WctStatusAccepted);
                return string.Empty;
            }
            catch (Exception ex)
            {
                LogUtil.Error("导入小程序订单失败", ex);
                return ex.Message;
            }
        }

        /// <summary>
        /// 导入：桌台上已有未结账的订单时菜品加入该订单（加菜），否则新建消费单与订单；
        /// 菜品、费用、优惠、支付写入后重算，微厨订单记为 wctStatus（自动导入为消费成功，手动接单为已接单）并记下本地消费单
        /// </summary>
        private static async Task ImportAsync(PosWctOrderInfo wctOrder, WctOrderDataModel data, long staffId, string staffName, int wctStatus)
        {
            var db = Db;
            var now = DateTime.Now;
            // A missing Order section becomes an empty OrderData, so TableId is 0 and no
            // open-table lookup happens.
            var source = data.Order ?? new OrderData();
            PosOrderInfo existing = null;
            if (source.TableId > 0)
            {
                long tableId = source.TableId;
                // Finds the newest order on the table that is live, not cleared and below
                // ClearPaid; when found, the dishes are added to that consumption's main order and
                // no new consumption is built.
                existing = await db.Queryable<PosOrderInfo>()
                    .Where(t => t.TableId == tableId && t.StatusCode == 1 && t.IsClearTable == 0 && t.OrderStatus < DiningOrderStatus.ClearPaid)
                    .OrderByDescending(t => t.CreatedOn).FirstAsync();
            }

            ConsumptionLogic logic;
            if (existing != null)
            {
                logic = await CreateConsumptionLogicByConsumptionId(existing.ConsumptionId);
            }
            else
            {
                long cid = ConsumptionLogic.GetSnowFlakeId();
                long oid = ConsumptionLogic.GetSnowFlakeId();
                // New path: the incoming order is copied, then given fresh snowflake ids for the
                // order and consumption so the local rows get their own keys.
                var orderData = ConsumptionDbMapper.Map<OrderData>(source);
                orderData.Id = oid;
                orderData.ConsumptionId = cid;
                orderData.OrderType = source.OrderType;
                orderData.OrderProperty = (OrderPropertyType)wctOrder.OrderProperty;
                // Business date falls back first to the Wct order's date, then to the cached
                // current business date.
                if (orderData.BusinessDate == default) orderData.BusinessDate = wctOrder.BusinessDate == default ? DataCache.Instance.CurrentBusinessDate : wctOrder.BusinessDate;
                // 市别与区域（报表的餐段分布、区域分布按它们统计）：市别取当前市别，区域取桌台所在区域
                if (orderData.BusinessTimespanId == 0) orderData.BusinessTimespanId = DataCache.Instance.GetCurrentBusinessTimespan()?.BusinessTimespanId ?? 0;
                // Floor is filled from the table record only when the source gave none and the
                // table has a floor; the floor name stays null if the floor row is not found.
                if (orderData.FloorId == 0 && source.TableId > 0)
                {
                    long tableId = source.TableId;
                    var table = await db.Queryable<BiDiningTableInfo>().Where(t => t.DiningTableId == tableId).FirstAsync();
                    if (table != null && table.FloorId > 0)
                    {
                        orderData.FloorId = table.FloorId;
                        orderData.FloorName = (await db.Queryable<BiFloorInfo>().Where(t => t.FloorId == table.FloorId).FirstAsync())?.FloorName;
                    }
                }
                orderData.CreatedOn = now;
                // SerialNumber falls back to "W" plus the consumption id when the data has none,
                // so id 123 gives W123.
                var consumption = new ConsumptionData
                {
                    Id = cid,
                    BrandId = source.BrandId,
                    OrgId = source.OrgId,
                    ShopCode = source.ShopCode,
                    ShopName = source.ShopName,
                    SerialNumber = data.SerialNumber.IsNullOrWhiteSpace() ? "W" + cid : data.SerialNumber,
                    BusinessDate = orderData.BusinessDate,
                    OrderSource = data.OrderSource,
                    OrderProperty = (OrderPropertyType)wctOrder.OrderProperty,
                    OrderType = source.OrderType,
                    PeopleNum = source.PeopleNum,
                    TableNames = source.TableName,
                    TableIds = source.TableId > 0 ? source.TableId.ToString() : null,
                    MemberName = wctOrder.MemberName,
                    MemberMobile = wctOrder.MemberMobile,
                    MainOrderId = oid,
                    CreatedName = staffName,
                    CreatedOn = now,
                    ModifiedOn = now
                };
                // The new logic starts with no pays, promos or deposits and one order with no fees
                // or items; everything from the data is added below.
                logic = ConsumptionLogic.CreateConsumptionLogic(consumption, new List<ConsumptionPayVModel>(), new List<ConsumptionPromoData>(), new List<ConsumptionDepositData>(),
                    new List<OrderModel> { new OrderModel(orderData, new List<OrderFeeData>(), new List<OrderItemData>()) });
            }

            var main = logic.MainOrder;
            foreach (var item in data.OrderDishes ?? new List<OrderItemData>())
            {
                // Each dish is marked as ordered rather than a cart item and bound to the main
                // order and consumption, whether that order is new or existing.
                ResetIds(item, 0);
                item.IsShopCart = false;
                item.OrderId = main.Order.Id;
                item.ConsumptionId = logic.Consumption.Id;
                main.OrderItems.Add(item);
            }
            foreach (var fee in data.OrderFees ?? new List<OrderFeeData>())
            {
                // Fees and promos get fresh ids; only fees are bound to the main order and
                // consumption here.
                fee.Id = ConsumptionLogic.GetSnowFlakeId();
                fee.OrderId = main.Order.Id;
                fee.ConsumptionId = logic.Consumption.Id;
                main.OrderFees.Add(fee);
            }
            foreach (var promo in data.OrderPromos ?? new List<ConsumptionPromoData>())
            {
                promo.Id = ConsumptionLogic.GetSnowFlakeId();
                logic.ConsumptionPromos.Add(promo);
            }
            // Only wrappers that carry a Pay are kept; those pays get ids and are inserted inside
            // the transaction below.
            var pays = (data.OrderPays ?? new List<ConsumptionPayVModel>()).Where(t => t.Pay != null).Select(t => t.Pay).ToList();
            var status = logic.Consumption.OrderProperty == OrderPropertyType.Snack ? DiningOrderStatus.SnackOrdered : DiningOrderStatus.Ordered;
            // Status is only raised: an existing consumption already at Ordered or later keeps its
            // status.
            if (logic.Consumption.ConsumptionStatus < DiningOrderStatus.Ordered) logic.Consumption.ConsumptionStatus = status;

            var result = await db.UseTranAsync(async () =>
            {
                foreach (var pay in pays)
                {
                    pay.Id = ConsumptionLogic.GetSnowFlakeId();
                    pay.ConsumptionId = logic.Consumption.Id;
                    pay.ConsumptionSerialNumber = logic.Consumption.SerialNumber;
                    // IsFromOnline 1 marks the pay as online; a CreatedOn from the source is kept,
                    // and a default one is replaced with now.
                    pay.IsFromOnline = 1;
                    pay.StatusCode = 1;
                    pay.CreatedOn = pay.CreatedOn == default ? now : pay.CreatedOn;
                    pay.ModifiedOn = now;
                    await db.Insertable(pay).ExecuteCommandAsync();
                    logic.Pays.Add(new ConsumptionPayVModel { Pay = pay });
                }
                await ConsumptionDbMapper.SaveAsync(db, logic, staffId, staffName);
                long mainOrderId = main.Order.Id;
                int orderType = (int)main.Order.OrderType, orderProperty = (int)main.Order.OrderProperty;
                // The main order's status is set only while it is below Ordered, so an order being
                // added to keeps a later status; type and property are written each time.
                await db.Updateable<PosOrderInfo>().SetColumns(t => new PosOrderInfo { OrderStatus = status, OrderType = orderType, OrderProperty = orderProperty })
                    .Where(t => t.Id == mainOrderId && t.OrderStatus < DiningOrderStatus.Ordered).ExecuteCommandAsync();
                long id = wctOrder.Id;
                long consumptionId = logic.Consumption.Id;
                string serial = logic.Consumption.SerialNumber;
                // Links the Wct order to the local main order and consumption and records who
                // handled it and when; BeginImportWctOrder's already-imported check reads these
                // fields.
                await db.Updateable<PosWctOrderInfo>()
                    .SetColumns(t => new PosWctOrderInfo { Status = wctStatus, LocalOrderId = mainOrderId, ConsumptionId = consumptionId, ConsumptionSerialNumber = serial, HandleTime = now, HandleStaffId = staffId, HandleStaffName = staffName })
                    .Where(t => t.Id == id).ExecuteCommandAsync();
            });
            // A failed transaction throws, which BeginImportWctOrder turns into its returned
            // message; the upload is queued only after success.
            if (!result.IsSuccess) throw new MessageException("导入订单失败：" + result.ErrorMessage);
            NotifyUpload(logic.Consumption.Id);
        }
    }
}
