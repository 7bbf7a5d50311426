/*
 * Handles changes to settled or existing consumptions: partial dish returns with refunds, snack
 * deposit refunds, restoring a hung order, setting takeout, and updating wct order status. The
 * static methods load their own ConsumptionLogic by consumption id and validate all input before
 * opening a transaction. Inside the transaction they write refunds through RefundPayAsync, save
 * through ConsumptionDbMapper, adjust consumption columns with SQL arithmetic on the stored
 * values, and log. NotifyUpload runs only after a successful commit.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels;

using SqlSugar;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：菜品的退菜、外带，支付退款，微厨订单状态
    /// </summary>
    public partial class ConsumptionService
    {
        #region 部分退菜

        /// <summary>
        /// 已结账订单部分退菜：按条目退指定数量（退完整条标记退菜，否则拆出退菜条目），
        /// 按各支付的退款金额退款（线上支付拒绝），重算并保存，记录快照与操作日志
        /// </summary>
        public static async Task OrderItemPartReturn(OrderItemPartReturnParamVModel param)
        {
            // A null param or an empty item map is rejected before anything is loaded.
            if (param?.ItemIdNumMaps == null || param.ItemIdNumMaps.Count == 0) throw new MessageException("请选择要退的菜品");
            var logic = await CreateConsumptionLogicByConsumptionId(param.ConsumptionId);
            var consumption = logic.Consumption;
            // The snapshot is serialized before any change, so AddSnapshotAsync stores the state
            // as it was before the return.
            string snapshot = ConsumptionLogic.SerializeAmountLogic(logic);
            var now = DateTime.Now;

            foreach (var (itemId, num) in param.ItemIdNumMaps)
            {
                var item = logic.OrderItems.FirstOrDefault(t => t.Id == itemId);
                if (item == null) throw new MessageException("退菜的菜品不存在");
                if (item.IsReturn == 1) throw new MessageException($"{item.ItemName}已退菜");
                // num must be in (0, ItemNum]; e.g. with ItemNum 3, num 3 marks the whole line and
                // num 1 splits it.
                if (num <= 0 || num > item.ItemNum) throw new MessageException($"{item.ItemName}的退菜数量不正确");
                if (num == item.ItemNum)
                {
                    MarkReturn(item);
                }
                else
                {
                    // A serialize/deserialize round trip through a throwaway ConsumptionLogic that
                    // holds only this item makes a deep copy that shares no objects with the
                    // original.
                    var returned = ConsumptionLogic.DeserializeAmountLogic(ConsumptionLogic.SerializeAmountLogic(new ConsumptionLogic
                    {
                        Orders = new List<OrderModel> { new OrderModel(new OrderData(), new List<OrderFeeData>(), new List<OrderItemData> { item }) }
                    })).Orders[0].OrderItems[0];
                    // The argument is evaluated before the ids change. When the copy kept the
                    // original Id, 0 is passed and the copy's own ParentItemId stays as it was;
                    // its sub-items get the copy's new Id as parent.
                    ResetIds(returned, item.Id == returned.Id ? 0 : item.Id);
                    // E.g. ItemNum 3 and num 1: the copy becomes a returned line of 1 and the
                    // original keeps 2.
                    returned.ItemNum = num;
                    MarkReturn(returned);
                    item.ItemNum -= num;
                    var order = logic.Orders.First(t => t.OrderItems.Contains(item));
                    // The returned line is placed directly after the original in the same order.
                    order.OrderItems.Insert(order.OrderItems.IndexOf(item) + 1, returned);
                }
            }

            // All refunds are validated here, before the transaction, so bad input writes nothing;
            // a null RefundPayMaps means no refund.
            var pays = logic.Pays.Select(t => t.Pay).ToList();
            foreach (var (payId, amount) in param.RefundPayMaps ?? new Dictionary<long, decimal>())
            {
                var pay = pays.FirstOrDefault(t => t.Id == payId);
                if (pay == null || !pay.IsSuccessPay) throw new MessageException("退款的支付不存在");
                if (amount <= 0 || amount > pay.PaidAmount) throw new MessageException($"{pay.PaymentName}的退款金额不正确");
                // Payments flagged as online, or carrying a third-party trade number, are refused.
                if (pay.IsFromOnline == 1 || !pay.ThirdTradeNo.IsNullOrWhiteSpace()) throw new MessageException($"{pay.PaymentName}是线上支付，请先撤销线上支付");
            }

            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                // 先退款，消费单按退款后的已付与收入保存
                foreach (var (payId, amount) in param.RefundPayMaps ?? new Dictionary<long, decimal>())
                {
                    await RefundPayAsync(db, pays.First(t => t.Id == payId), amount, consumption.BusinessDate, now, param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
                }
                await ConsumptionDbMapper.SaveAsync(db, logic, param.OperatorId, param.OperatorName);
                long cid = consumption.Id;
                // With no refund map the total is 0, but ReturnStatus is still set to 2.
                decimal refundTotal = (param.RefundPayMaps ?? new Dictionary<long, decimal>()).Values.Sum();
                await db.Updateable<PosConsumptionInfo>()
                    .SetColumns(t => new PosConsumptionInfo { PaidIncomeAmount = t.PaidIncomeAmount - refundTotal, ReturnStatus = 2, ModifiedOn = now })
                    .Where(t => t.Id == cid).ExecuteCommandAsync();
                await AddSnapshotAsync(db, consumption, snapshot, ConsumptionSnapshotType.ReturnDish, param.ReasonId, param.ReasonName, param.AuthId, param.AuthName, param.OperatorId, param.OperatorName, 0);
                // Names come from the original item ids, so a split line shows its original name,
                // e.g. "Name×1.5".
                var names = string.Join("、", param.ItemIdNumMaps.Select(t => logic.GetOrderItemById(t.Key)?.ItemName + "×" + t.Value.ToString("0.##")));
                await AddOperationLogAsync(db, consumption, LogOperationType.ReturnDishes, "退菜", $"退菜：{names}，原因：{param.ReasonName}", param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
            });
            if (!result.IsSuccess) throw new MessageException("退菜失败：" + result.ErrorMessage);
            // Runs only after a successful commit, since a failure throws first.
            NotifyUpload(consumption.Id);
        }

        /// <summary>
        /// Marks the item and every nested sub-item as returned.
        /// </summary>
        private static void MarkReturn(OrderItemData item)
        {
            item.IsReturn = 1;
            foreach (var sub in item.AllSubItems()) MarkReturn(sub);
        }

        /// <summary>
        /// Every node gets a new snowflake Id and Guid. A parentId of 0 leaves that node's
        /// ParentItemId unchanged.
        /// </summary>
        private static void ResetIds(OrderItemData item, long parentId)
        {
            item.Id = ConsumptionLogic.GetSnowFlakeId();
            item.Guid = System.Guid.NewGuid().ToString("N");
            if (parentId > 0) item.ParentItemId = parentId;
            foreach (var sub in item.AllSubItems()) ResetIds(sub, item.Id);
        }

        /// <summary>
        /// 记一笔支付退款（退款记录与支付的已退金额、次数；支付金额为退款后余下的金额）
        /// </summary>
        private static async Task RefundPayAsync(ISqlSugarClient db, PosConsumptionPayInfo pay, decimal refund, DateTime businessDate, DateTime now,
            long operatorId, string operatorName, long authId, string authName)
        {
            // Each refund inserts a record with Refunding status; the principal amount equals the
            // refund.
            await db.Insertable(new PosConsumptionPayRefundInfo
            {
                Id = ConsumptionLogic.GetSnowFlakeId(),
                StatusCode = 1,
                BrandId = pay.BrandId,
                OrgId = pay.OrgId,
                ShopCode = pay.ShopCode,
                ShopName = pay.ShopName,
                PaymentId = pay.Id,
                ConsumptionId = pay.ConsumptionId,
                ConsumptionSerialNumber = pay.ConsumptionSerialNumber,
                BusinessDate = businessDate,
                PaymentPatternType = pay.PaymentPatternType,
                PaymentAccountType = pay.PaymentAccountType,
                PaymentPatternId = pay.PaymentPatternId,
                PaymentName = pay.PaymentName,
                PaymentSubName = pay.PaymentSubName,
                RefundAmount = refund,
                RefundPrincipalAmount = refund,
                RefundStatus = RefundStatus.Refunding,
                TradeTime = now,
                CreatedBy = operatorId,
                CreatedName = operatorName,
                AuthId = authId,
                AuthName = authName,
                CreatedOn = now
            }).ExecuteCommandAsync();
            long payId = pay.Id;
            // Stored columns are adjusted with SQL arithmetic, e.g. PaidAmount 100 with a refund
            // of 30 becomes 70.
            await db.Updateable<PosConsumptionPayInfo>()
                .SetColumns(t => new PosConsumptionPayInfo { PaidAmount = t.PaidAmount - refund, RefundAmount = t.RefundAmount + refund, RefundPrincipalAmount = t.RefundPrincipalAmount + refund, RefundTimes = t.RefundTimes + 1, LastRefundTime = now, ModifiedOn = now })
                .Where(t => t.Id == payId).ExecuteCommandAsync();
            // Only PaidAmount and RefundAmount are copied into the in-memory pay.
            pay.PaidAmount -= refund;
            pay.RefundAmount += refund;
        }

        #endregion

        #region 退预付

        /// <summary>
        /// 快餐退预付（押金）：退款不超过未退的押金（AllowRefundDepositAmount），各支付按金额退款（没有指定时按已付金额从大到小分摊；
        /// 线上支付拒绝），押金费用相应减少（退完的标记为已退），消费单的预付、已付金额随之重算并保存，排队上传
        /// </summary>
        public static async Task SnackRefundPrepareAmount(SnackRefundPrepareAmountParam param)
        {
            if (param == null || param.RefundAmount <= 0) throw new MessageException("退款金额必须大于0");
            var logic = await CreateConsumptionLogicByConsumptionId(param.ConsumptionId);
            var consumption = logic.Consumption;
            // AllowRefundDepositAmount is the upper bound; zero or less means there is nothing to
            // refund.
            decimal allowAmount = logic.AllowRefundDepositAmount;
            if (allowAmount <= 0) throw new MessageException("没有可退的押金");
            if (param.RefundAmount > allowAmount) throw new MessageException($"退款金额不能大于{allowAmount:0.##}元");
            var pays = logic.Pays.Select(t => t.Pay).ToList();
            // Without explicit maps, the amount is split automatically across eligible payments.
            var maps = param.RefundPayMaps.IsNullOrEmpty() ? SplitRefundAmount(pays, param.RefundAmount) : param.RefundPayMaps;
            // The sum must match exactly. An automatic split falls short when eligible payments
            // total less than the refund, e.g. refund 50 with payments of 30 and 10 gives 40 and
            // fails here.
            if (maps.Values.Sum() != param.RefundAmount) throw new MessageException("退款金额错误，与应退支付金额不匹配");
            foreach (var (payId, amount) in maps)
            {
                var pay = pays.FirstOrDefault(t => t.Id == payId);
                if (pay == null || !pay.IsSuccessPay) throw new MessageException("退款的支付不存在");
                if (amount <= 0 || amount > pay.PaidAmount) throw new MessageException($"{pay.PaymentName}的退款金额不正确");
                if (pay.IsFromOnline == 1 || !pay.ThirdTradeNo.IsNullOrWhiteSpace()) throw new MessageException($"{pay.PaymentName}是线上支付，请先撤销线上支付");
            }
            var now = DateTime.Now;
            // Deposit fees are reduced in order. E.g. fees of 30 and 50 with a refund of 40: the
            // first drops to 0 and is flagged refunded, the second drops to 40. Once left reaches
            // 0, later fees only get a new ModifiedOn.
            decimal left = param.RefundAmount;
            foreach (var fee in logic.RefundableDepositFees)
            {
                decimal amount = Math.Min(left, fee.ActualAmount);
                fee.OriginAmount -= amount;
                fee.ActualAmount -= amount;
                if (fee.ActualAmount <= 0) fee.IsPrepareAmountRefund = 1;
                fee.ModifiedOn = now;
                left -= amount;
            }
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                foreach (var (payId, amount) in maps)
                {
                    await RefundPayAsync(db, pays.First(t => t.Id == payId), amount, consumption.BusinessDate, now, param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
                }
                await ConsumptionDbMapper.SaveAsync(db, logic, param.OperatorId, param.OperatorName);
                long cid = consumption.Id;
                decimal refund = param.RefundAmount;
                // PrepareAmount is floored at 0, while PaidIncomeAmount is reduced by the full
                // refund.
                await db.Updateable<PosConsumptionInfo>()
                    .SetColumns(t => new PosConsumptionInfo { PrepareAmount = t.PrepareAmount > refund ? t.PrepareAmount - refund : 0, PaidIncomeAmount = t.PaidIncomeAmount - refund, ModifiedOn = now })
                    .Where(t => t.Id == cid).ExecuteCommandAsync();
                await AddOperationLogAsync(db, consumption, LogOperationType.RefundAmount, "退预付", $"退预付{refund:0.##}元", param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
            });
            if (!result.IsSuccess) throw new MessageException("退预付失败：" + result.ErrorMessage);
            NotifyUpload(consumption.Id);
        }

        /// <summary>
        /// 退款金额按可退的支付（不含零钞、找零、优惠券、发票）已付金额从大到小分摊
        /// </summary>
        private static Dictionary<long, decimal> SplitRefundAmount(List<ConsumptionPayData> pays, decimal refundAmount)
        {
            // Greedy split with the largest payment first, e.g. a refund of 80 over payments of 50
            // and 40 gives 50 and 30.
            var maps = new Dictionary<long, decimal>();
            foreach (var pay in pays.Where(t => t.IsSuccessPay && t.PaymentPatternType != PaymentPatternType.零钞 && t.PaymentPatternType != PaymentPatternType.找零
                && t.PaymentPatternType != PaymentPatternType.优惠券 && t.PaymentPatternType != PaymentPatternType.发票打印).OrderByDescending(t => t.PaidAmount))
            {
                decimal amount = Math.Min(refundAmount, pay.PaidAmount);
                // Payments that would get 0 are left out of the map.
                if (amount > 0) maps[pay.Id] = amount;
                refundAmount -= amount;
            }
            return maps;
        }

        #endregion

        #region 挂单恢复

        /// <summary>
        /// 从挂单恢复：挂单的快餐单恢复到本设备（本设备当前的空快餐单取消，挂单记录清除，见 RestoreSnackOrder），
        /// 挂单内容（金额逻辑 json）中的购物车菜品放回它的购物车并保存（记录设备与机台）
        /// </summary>
        public async Task ReStoreFromHangOrder(long hangOrderId, string deviceSn, long terminalId)
        {
            // The hang record must exist and have StatusCode 1.
            var hang = await Db.Queryable<PosHangOrderInfo>().InSingleAsync(hangOrderId);
            if (hang == null || hang.StatusCode != 1) throw new MessageException("挂单不存在");
            // Empty hang content yields no items, so only the order itself is restored.
            var hangLogic = hang.HangContent.IsNullOrWhiteSpace() ? null : ConsumptionLogic.DeserializeAmountLogic(hang.HangContent);
            var items = hangLogic?.OrderItems.Where(t => t.IsShopCart).ToList() ?? new List<OrderItemData>();
            // The hung consumption is restored before its cart items are added to OrderLogic.
            await RestoreSnackOrder(hang.ConsumptionId, deviceSn, terminalId);
            OrderLogic.AddToShopCart(items);
            // The cart is saved with this terminal and device.
            await SaveShopCartAsync(terminalId, deviceSn);
        }

        #endregion

        #region 外带

        /// <summary>
        /// 选中的菜品（及其子菜、做法、加料）设为外带并保存；购物车菜品只保存购物车
        /// </summary>
        public static async Task SetDishTakeout(ConsumptionService service, List<ShowOrderItemVModel> items)
        {
            // A null service, a null OrderLogic or an empty selection returns without saving
            // anything.
            if (service?.OrderLogic == null || items == null || items.Count == 0) return;
            void Mark(OrderItemData item)
            {
                item.IsTakeOut = 1;
                foreach (var sub in item.AllSubItems()) Mark(sub);
            }
            foreach (var show in items) Mark(show.FirstOriginItem);
            await service.SaveShopCartAsync();
            // The consumption is saved only when the selection includes already-ordered items,
            // with no operation log.
            if (items.Any(t => !t.IsShopCart))
            {
                var db = Db;
                var result = await db.UseTranAsync(async () => await ConsumptionDbMapper.SaveAsync(db, service.OrderLogic));
                if (!result.IsSuccess) throw new MessageException("设置外带失败：" + result.ErrorMessage);
            }
        }

        #endregion

        #region 微厨订单

        /// <summary>
        /// 修改微厨订单的处理状态（0未处理 1消费成功 2消费失败 10接单 11拒绝 12暂不处理；拒单界面传 3），记录处理人与时间
        /// </summary>
        public static void SetWctOrderStatus(long wctOrderId, int status, long staffId, string staffName)
        {
            // Runs synchronously; the status value and the number of rows updated are not checked.
            var now = DateTime.Now;
            Db.Updateable<PosWctOrderInfo>()
                .SetColumns(t => new PosWctOrderInfo { Status = status, HandleTime = now, HandleStaffId = staffId, HandleStaffName = staffName })
                .Where(t => t.Id == wctOrderId).ExecuteCommand();
        }

        #endregion
    }
}
