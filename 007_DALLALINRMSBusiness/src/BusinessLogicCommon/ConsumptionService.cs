/*
 * Holds a consumption's amount logic and, optionally, its cart record, and carries out the stored
 * operations on them: loading, cart editing, placing the order, offline payment, checkout,
 * clearing the table and deleting hang orders. Factory methods build the ConsumptionLogic from the
 * database and, when asked, merge the live cart's items into it as cart items. Cart edits change
 * OrderLogic first, and SaveShopCartAsync then writes the cart items as JSON. WriteOrder turns
 * cart items into ordered items and saves the whole consumption in one transaction. Checkout
 * places pending cart items first, needs nothing left to pay, marks the consumption and its orders
 * paid, and queues an upload through NotifyUpload.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.TakeNumber;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.TakeNumber;
using DALLALIN.RMS.Models.ViewModels;

using Newtonsoft.Json;

using SqlSugar;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：读取消费单（含购物车）组成金额逻辑，执行点单、支付、结账、退单、反结账、联台等操作并保存
    /// </summary>
    public partial class ConsumptionService
    {
        #region 数据

        /// <summary>
        /// 消费单金额逻辑
        /// </summary>
        public ConsumptionLogic OrderLogic { get; private set; }

        /// <summary>
        /// 购物车记录（pos_shop_cart），没有购物车时为 null
        /// </summary>
        public PosShopCartInfo ShopCart { get; private set; }

        /// <summary>
        /// Set by SetUploadConsumptionAction and invoked at the end of NotifyUpload; when it is
        /// null, the queue rows are still written but nothing is notified.
        /// </summary>
        private static Action _uploadConsumptionAction;

        /// <summary>
        /// Evaluated on every access by calling CommonBusiness.GetDb; NotifyUpload and ImportAsync
        /// copy it into a local so their calls use one client.
        /// </summary>
        private static ISqlSugarClient Db => new CommonBusiness().GetDb();

        /// <summary>
        /// 设置消费单变化后通知上传的方法（下单、结账、退单、反结账后调用）
        /// </summary>
        public static void SetUploadConsumptionAction(Action action)
        {
            _uploadConsumptionAction = action;
        }

        /// <summary>
        /// 消费单排队上传（pos_consumption_sync：已有记录时数据版本加 1 并改回待上传，没有时新增），再通知上传
        /// </summary>
        private static void NotifyUpload(params long[] consumptionIds)
        {
            try
            {
                var db = Db;
                var now = DateTime.Now;
                int waiting = SyncDataService.UploadStatusWaiting;
                // Distinct means an id passed twice bumps its version only once per call.
                foreach (long consumptionId in consumptionIds.Distinct())
                {
                    // Update first: a live sync row gets DataVersion plus 1 and returns to
                    // waiting, so version 3 becomes 4.
                    int count = db.Updateable<PosConsumptionSyncInfo>()
                        .SetColumns(t => new PosConsumptionSyncInfo { DataVersion = t.DataVersion + 1, UploadStatus = waiting, ModifiedOn = now })
                        .Where(t => t.ConsumptionId == consumptionId && t.StatusCode == 1).ExecuteCommand();
                    // No live row was updated, so this is the first upload for the consumption and
                    // a row with version 1 is inserted.
                    if (count == 0)
                    {
                        db.Insertable(new PosConsumptionSyncInfo { Id = ConsumptionLogic.GetSnowFlakeId(), ConsumptionId = consumptionId, DataVersion = 1, UploadStatus = waiting, CreatedOn = now, ModifiedOn = now, StatusCode = 1 }).ExecuteCommand();
                    }
                }
                // Any failure is logged and swallowed, so an operation that has already been saved
                // is never reported as failed because of the upload queue.
                _uploadConsumptionAction?.Invoke();
            }
            catch (Exception ex)
            {
                LogUtil.Error("通知上传消费单失败", ex);
            }
        }

        #endregion

        #region 创建

        /// <summary>
        /// 读取消费单的全部数据（订单、菜品、费用、优惠、支付、订金）组成金额逻辑；消费单不存在时抛出异常。
        /// db 为调用方的连接（在其事务中读取），为 null 时新建；consumption 为已读取的消费单记录，为 null 时按 consumptionId 读取
        /// </summary>
        public static async Task<ConsumptionLogic> CreateConsumptionLogicByConsumptionId(long consumptionId, ISqlSugarClient db = null, PosConsumptionInfo consumption = null)
        {
            // A caller's connection and already-read row are reused when given, which lets the
            // load run inside the caller's transaction.
            db ??= Db;
            consumption ??= await db.Queryable<PosConsumptionInfo>().InSingleAsync(consumptionId);
            if (consumption == null) throw new MessageException("消费单不存在");
            return await ConsumptionDbMapper.LoadAsync(db, consumption);
        }

        /// <summary>
        /// 由已读取的消费单组成金额逻辑
        /// </summary>
        public static async Task<ConsumptionLogic> CreateConsumptionLogicByConsumption(PosConsumptionInfo consumption)
        {
            if (consumption == null) throw new MessageException("消费单不存在");
            return await ConsumptionDbMapper.LoadAsync(Db, consumption);
        }

        /// <summary>
        /// 消费单服务（不含购物车）
        /// </summary>
        public static async Task<ConsumptionService> CreateConsumptionServiceByConsumptionId(long consumptionId)
        {
            return new ConsumptionService { OrderLogic = await CreateConsumptionLogicByConsumptionId(consumptionId) };
        }

        /// <summary>
        /// 消费单服务，购物车（未挂起、未删除）中的菜品以购物车菜品并入主订单
        /// </summary>
        public static async Task<ConsumptionService> CreateConsumptionServiceFromShopCart(long consumptionId)
        {
            var service = await CreateConsumptionServiceByConsumptionId(consumptionId);
            await service.LoadShopCartAsync();
            return service;
        }

        /// <summary>
        /// 读取消费单服务，购物车中的菜品并入主订单（移动点餐的加菜与下单分在两次请求）
        /// </summary>
        public async Task<ConsumptionService> GetConsumptionAsync(long consumptionId)
        {
            OrderLogic = await CreateConsumptionLogicByConsumptionId(consumptionId);
            ShopCart = null;
            await LoadShopCartAsync();
            return this;
        }

        /// <summary>
        /// 重新读取消费单（保留是否含购物车）
        /// </summary>
        public async Task ThenRefreshConsumptionAsync()
        {
            // The cart is reloaded only if one was loaded before, because replacing OrderLogic
            // drops the merged cart items.
            bool withCart = ShopCart != null;
            OrderLogic = await CreateConsumptionLogicByConsumptionId(OrderLogic.Consumption.Id);
            if (withCart) await LoadShopCartAsync();
        }

        private async Task LoadShopCartAsync()
        {
            long cid = OrderLogic.Consumption.Id;
            // Takes the newest live cart of the consumption that is not hung; hung carts are
            // ignored.
            ShopCart = await Db.Queryable<PosShopCartInfo>()
                .Where(t => t.ConsumptionId == cid && t.IsHang == 0 && t.StatusCode == 1)
                .OrderByDescending(t => t.CreatedOn).FirstAsync();
            // A cart record with empty content is still kept as ShopCart but adds no items.
            if (ShopCart == null || ShopCart.Content.IsNullOrWhiteSpace()) return;
            var items = JsonConvert.DeserializeObject<List<OrderItemData>>(ShopCart.Content) ?? new List<OrderItemData>();
            OrderLogic.AddToShopCart(items);
        }

        #endregion

        #region 购物车与下单

        /// <summary>
        /// 保存购物车：购物车菜品写入 pos_shop_cart（没有时新建），购物车为空时删除记录；
        /// 设备的购物车（快餐机台）为空时保留，设备仍用它找到自己的快餐单
        /// </summary>
        public async Task SaveShopCartAsync(long terminalId = 0, string deviceSn = null)
        {
            var items = OrderLogic.GetShopCartItems();
            // An empty cart deletes its record unless the record has a DeviceSn; a device cart is
            // kept even when empty so the device can still find its snack order.
            if (items.Count == 0 && (ShopCart == null || ShopCart.DeviceSn.IsNullOrWhiteSpace()))
            {
                if (ShopCart != null)
                {
                    await Db.Deleteable<PosShopCartInfo>().In(ShopCart.Id).ExecuteCommandAsync();
                    ShopCart = null;
                }
                return;
            }
            if (ShopCart == null)
            {
                // terminalId and deviceSn are used only when a new record is created here; an
                // existing record keeps its own values.
                ShopCart = new PosShopCartInfo
                {
                    Id = ConsumptionLogic.GetSnowFlakeId(),
                    StatusCode = 1,
                    ConsumptionId = OrderLogic.Consumption.Id,
                    OrderType = 1,
                    TerminalId = terminalId,
                    DeviceSn = deviceSn,
                    CreatedOn = DateTime.Now
                };
            }
            ShopCart.Content = JsonConvert.SerializeObject(items);
            // Storageable inserts or updates by key, so one call handles both new and existing
            // carts.
            await Db.Storageable(ShopCart).ExecuteCommandAsync();
        }

        /// <summary>
        /// 菜品加入购物车并保存；enableCombineRule 时与购物车中相同的菜品合并数量
        /// </summary>
        public async Task<List<OrderItemData>> AddToShopCart(List<OrderItemData> items, bool enableCombineRule = false)
        {
            var result = OrderLogic.AddToShopCart(items, enableCombineRule);
            await SaveShopCartAsync();
            return result;
        }

        /// <summary>
        /// 修改购物车菜品数量并保存
        /// </summary>
        public async Task ChangeShopCartItemNum(string key, decimal changeNum)
        {
            // An unknown key throws before anything is saved.
            if (!OrderLogic.ChangeShopCartItemNum(key, changeNum)) throw new MessageException("购物车中没有该菜品");
            await SaveShopCartAsync();
        }

        /// <summary>
        /// 移出购物车菜品并保存
        /// </summary>
        public async Task RemoveShopCartItem(string key)
        {
            if (!OrderLogic.RemoveShopCartItem(key)) throw new MessageException("购物车中没有该菜品");
            await SaveShopCartAsync();
        }

        /// <summary>
        /// 清空购物车
        /// </summary>
        public async Task ClearShopCart()
        {
            OrderLogic.ClearShopCart();
            await SaveShopCartAsync();
        }

        /// <summary>
        /// 下单：购物车菜品转为已下单菜品写入订单，重算并保存消费单，删除购物车；
        /// 待点单的消费单与订单改为已下单（快餐为快餐已下单）
        /// </summary>
        public async Task WriteOrder(long operatorId = 0, string operatorName = null)
        {
            var cartItems = OrderLogic.GetShopCartItems();
            // Recursively clears the cart flag on the item and all its sub items, and fills
            // CreatedName only where it is empty.
            void MarkOrdered(OrderItemData item)
            {
                item.IsShopCart = false;
                // 下单人：保存期间页面已按它显示已下单菜品
                item.CreatedName ??= operatorName;
                foreach (var sub in item.AllSubItems()) MarkOrdered(sub);
            }
            cartItems.ForEach(MarkOrdered);
            var status = OrderLogic.Consumption.OrderProperty == OrderPropertyType.Snack ? DiningOrderStatus.SnackOrdered : DiningOrderStatus.Ordered;
            // Status moves to the ordered value when it is below Ordered or already SnackOrdered;
            // any other status, such as a paid one, is left as it is.
            if (OrderLogic.Consumption.ConsumptionStatus < DiningOrderStatus.Ordered || OrderLogic.Consumption.ConsumptionStatus == DiningOrderStatus.SnackOrdered)
            {
                OrderLogic.Consumption.ConsumptionStatus = status;
            }
            var result = await Db.UseTranAsync(async () =>
            {
                await ConsumptionDbMapper.SaveAsync(Db, OrderLogic, operatorId, operatorName);
                long cid = OrderLogic.Consumption.Id;
                // Only orders still below Ordered are advanced, in the same transaction as the
                // save and the cart delete.
                await Db.Updateable<PosOrderInfo>().SetColumns(t => t.OrderStatus == status)
                    .Where(t => t.ConsumptionId == cid && t.StatusCode == 1 && t.OrderStatus < DiningOrderStatus.Ordered).ExecuteCommandAsync();
                if (ShopCart != null)
                {
                    await Db.Deleteable<PosShopCartInfo>().In(ShopCart.Id).ExecuteCommandAsync();
                }
            });
            if (!result.IsSuccess) throw new MessageException("下单失败：" + result.ErrorMessage);
            // ShopCart is cleared only after the commit; a failed transaction throws before this
            // point.
            ShopCart = null;
        }

        #endregion

        #region 支付与结账

        /// <summary>
        /// 现金支付：记一笔成功的现金支付（支付金额不超过待付金额，找零=实收-支付金额）
        /// </summary>
        public async Task CashPay(CashPayParamVModel param, BiPaymentPatternInfo payment = null)
        {
            await OfflinePayAsync(param, payment, "现金");
        }

        /// <summary>
        /// 银行卡支付（线下刷卡，不找零）
        /// </summary>
        public async Task BankPay(BankPayParamVModel param, BiPaymentPatternInfo payment = null)
        {
            // Card and custom pays give no change: received is set to the amount before the shared
            // path runs.
            if (param != null) param.PaidAmount = param.Amount;
            await OfflinePayAsync(param, payment, "银行卡");
        }

        /// <summary>
        /// 自定义支付方式支付（线下收款，不找零）
        /// </summary>
        public async Task CustomPay(CustomPayParamVModel param, BiPaymentPatternInfo payment = null)
        {
            if (param != null) param.PaidAmount = param.Amount;
            await OfflinePayAsync(param, payment, "自定义支付");
        }

        /// <summary>
        /// 线下支付：记一笔成功的支付（非预付时支付金额不超过待付金额；找零=实收-支付金额），更新消费单已付金额；预付另计入预付金额
        /// </summary>
        private async Task OfflinePayAsync(CashPayParamVModel param, BiPaymentPatternInfo payment, string defaultPaymentName)
        {
            if (param == null || param.Amount <= 0) throw new MessageException("支付金额必须大于0");
            // Recalculates first so TotalObligationAmount is current; a prepay skips the upper
            // limit.
            OrderLogic.CalcConsumptionAmount();
            if (!param.IsForPreparePay && param.Amount > OrderLogic.TotalObligationAmount)
            {
                throw new MessageException("支付金额不能大于待付金额");
            }
            // Received defaults to the amount; with an amount of 80, paying 100 gives change 20,
            // while paying 70 is rejected.
            decimal received = param.PaidAmount > 0 ? param.PaidAmount : param.Amount;
            if (received < param.Amount) throw new MessageException("实收金额不能小于支付金额");
            var consumption = OrderLogic.Consumption;
            var pay = new ConsumptionPayData
            {
                Id = ConsumptionLogic.GetSnowFlakeId(),
                StatusCode = 1,
                BrandId = consumption.BrandId,
                OrgId = consumption.OrgId,
                ShopCode = consumption.ShopCode,
                ShopName = consumption.ShopName,
                ConsumptionId = consumption.Id,
                ConsumptionSerialNumber = consumption.SerialNumber,
                BusinessDate = consumption.BusinessDate,
                PaymentPatternId = payment?.PaymentPatternId ?? 0,
                PaymentPatternType = (PaymentPatternType)(payment?.PaymentPatternType ?? 0),
                PaymentPatternSerial = payment?.PaymentPatternSerial,
                PaymentName = payment?.PaymentPatternName ?? defaultPaymentName,
                ExchangeRate = 1,
                TotalPaidAmount = received,
                PaidAmount = param.Amount,
                ChangeAmount = received - param.Amount,
                PaidIncomeAmount = param.Amount,
                PrincipalPaidAmount = param.Amount,
                Remark = param.Remark,
                PayStatus = PayStatus.Success,
                IsForDeposit = param.IsForPreparePay ? 1 : 0,
                SuccessTime = DateTime.Now,
                CreatedBy = param.OperatorId,
                CreatedName = param.OperatorName,
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now,
                HandoverId = await DALLALIN.RMS.Business.Services.Handover.HandoverService.GetCurrentHandoverIdAsync()
            };
            ModelHelper.SetPaymentAccountTypeName(pay);
            await Db.Insertable(pay).ExecuteCommandAsync();
            await AddPayLogAsync(Db, pay);
            OrderLogic.Pays.Add(new ConsumptionPayVModel { Pay = pay });
            // Recalculates after adding the pay so the PaidAmount and TotalIncomeAmount written
            // below include it.
            OrderLogic.CalcConsumptionAmount();
            if (param.IsForPreparePay)
            {
                long cid = consumption.Id;
                decimal prepare = param.Amount;
                // A prepay adds to PrepareAmount in SQL from the stored value, so the in-memory
                // consumption is not used for this column.
                await Db.Updateable<PosConsumptionInfo>().SetColumns(t => t.PrepareAmount == t.PrepareAmount + prepare).Where(t => t.Id == cid).ExecuteCommandAsync();
            }
            await Db.Updateable<PosConsumptionInfo>()
                .SetColumns(t => new PosConsumptionInfo { PaidAmount = consumption.PaidAmount, PaidIncomeAmount = consumption.TotalIncomeAmount, ModifiedOn = DateTime.Now })
                .Where(t => t.Id == consumption.Id).ExecuteCommandAsync();
        }

        /// <summary>
        /// 快餐结账：先下单，待付为 0 时结账；取餐方式为叫号取餐（MealPickupMode 1）时结账的快餐单取一个取餐号，进入叫号列表
        /// </summary>
        public async Task SnackCheckOut(CheckoutParamVModel param)
        {
            var consumption = OrderLogic.Consumption;
            var takeNumberService = new DALLALIN.RMS.Business.Services.TakeNumber.TakeNumberService();
            // Call-number pickup applies only in mode 1 and only to snack consumptions without a
            // take number, so a retried checkout keeps the number it already has.
            bool isCallNumber = DataCache.Instance.OnlineConfig.MealPickupMode == 1 && consumption.OrderProperty == OrderPropertyType.Snack && consumption.SnackTakeNumber.IsNullOrWhiteSpace();
            if (isCallNumber)
            {
                // The number is set before checkout so the save writes it on both the consumption
                // and the main order.
                consumption.SnackTakeNumber = OrderLogic.MainOrder.Order.SnackTakeNumber = await takeNumberService.NewSnackTakeNumberAsync(consumption.BusinessDate);
            }
            await CheckOutAsync(param);
            // The number enters the call list only after CheckOutAsync returns, because a failed
            // checkout throws first.
            if (isCallNumber)
            {
                // OrderType becomes dine-in for anything other than TAKE_OUT; DishQuantity sums
                // the quantities of top-level items (ParentItemId <= 0) and truncates, so 2 plus
                // 1.5 gives 3.
                await takeNumberService.SaveTakeNumber(new TakeNumberSaveParamModel
                {
                    ConsumptionId = consumption.Id,
                    ConsumptionSerialNumber = consumption.SerialNumber,
                    OrderType = OrderLogic.MainOrder.Order.OrderType == OrderType.TAKE_OUT ? OrderType.TAKE_OUT : OrderType.堂食,
                    SnackTakeNumber = consumption.SnackTakeNumber,
                    OrderCreateTime = consumption.BillDate,
                    BillDate = consumption.BillDate,
                    DishQuantity = (int)OrderLogic.OrderItems.Where(t => t.ParentItemId <= 0).Sum(t => t.Quantity),
                    Source = TakeNumberSource.DineIn,
                    BusinessDate = consumption.BusinessDate,
                    HandoverId = await DALLALIN.RMS.Business.Services.Handover.HandoverService.GetCurrentHandoverIdAsync()
                });
            }
        }

        /// <summary>
        /// 正餐结账：待付为 0 时结账
        /// </summary>
        public async Task StandartCheckOut(CheckoutParamVModel param)
        {
            await CheckOutAsync(param);
        }

        private async Task CheckOutAsync(CheckoutParamVModel param)
        {
            // Pending cart items are placed first so they count in the amount still to pay.
            if (OrderLogic.GetShopCartItems().Count > 0)
            {
                await WriteOrder(param?.OperatorId ?? 0, param?.OperatorName);
            }
            OrderLogic.CalcConsumptionAmount();
            // Any positive amount due blocks checkout; the message shows it with up to two
            // decimals.
            if (OrderLogic.TotalObligationAmount > 0)
            {
                throw new MessageException($"还需支付{OrderLogic.TotalObligationAmount:0.##}元，不能结账");
            }
            var consumption = OrderLogic.Consumption;
            if (consumption.ConsumptionStatus == DiningOrderStatus.ClearPaid) throw new MessageException("订单已结账");
            var now = DateTime.Now;
            // Paid status, bill time and staff are set in memory before the transaction so
            // SaveAsync writes them.
            consumption.ConsumptionStatus = DiningOrderStatus.ClearPaid;
            consumption.BillDate = now;
            consumption.CheckoutStaffId = param?.OperatorId ?? 0;
            consumption.CheckoutStaffName = param?.OperatorName;
            var result = await Db.UseTranAsync(async () =>
            {
                await ConsumptionDbMapper.SaveAsync(Db, OrderLogic, param?.OperatorId ?? 0, param?.OperatorName);
                long cid = consumption.Id;
                await Db.Updateable<PosConsumptionInfo>()
                    .SetColumns(t => new PosConsumptionInfo { CheckoutBusinessDate = consumption.BusinessDate, LastCheckoutStaffId = consumption.CheckoutStaffId, LastCheckoutStaffName = consumption.CheckoutStaffName })
                    .Where(t => t.Id == cid).ExecuteCommandAsync();
                // Every live order of the consumption is marked paid with the same time and staff.
                await Db.Updateable<PosOrderInfo>()
                    .SetColumns(t => new PosOrderInfo { OrderStatus = DiningOrderStatus.ClearPaid, BillDate = now, CheckoutStaffId = consumption.CheckoutStaffId, CheckoutStaffName = consumption.CheckoutStaffName, ModifiedOn = now })
                    .Where(t => t.ConsumptionId == cid && t.StatusCode == 1).ExecuteCommandAsync();
                await AddOperationLogAsync(Db, consumption, LogOperationType.Settle, "结账", $"结账，实收{consumption.TotalIncomeAmount:0.##}元", consumption.CheckoutStaffId, consumption.CheckoutStaffName, param?.AuthId ?? 0, param?.AuthName);
            });
            if (!result.IsSuccess) throw new MessageException("结账失败：" + result.ErrorMessage);
            // Printing and the upload are done only after a successful commit.
            if (param?.PrintSettleBill == true) await PrintSettleBill(param.OperatorName);
            NotifyUpload(consumption.Id);
        }

        /// <summary>
        /// 清台：已结账的消费单的订单标记为已清台、已离台，消费单仍为已结账；桌台空出
        /// </summary>
        public async Task ClearTable()
        {
            var consumption = OrderLogic.Consumption;
            // An unpaid consumption may be cleared only when nothing has been ordered (all items
            // are still in the cart); that case cancels it.
            if (consumption.ConsumptionStatus != DiningOrderStatus.ClearPaid && OrderLogic.OrderItems.Any(t => !t.IsShopCart))
            {
                throw new MessageException("订单未结账，不能清台");
            }
            long cid = consumption.Id;
            // Paid consumption: orders become LeftTable and the consumption stays ClearPaid; empty
            // unpaid consumption: both become Cancel.
            var status = consumption.ConsumptionStatus == DiningOrderStatus.ClearPaid ? DiningOrderStatus.LeftTable : DiningOrderStatus.Cancel;
            var consumptionStatus = status == DiningOrderStatus.LeftTable ? DiningOrderStatus.ClearPaid : status;
            await Db.UseTranAsync(async () =>
            {
                await Db.Updateable<PosOrderInfo>().SetColumns(t => new PosOrderInfo { IsClearTable = 1, OrderStatus = status, ModifiedOn = DateTime.Now })
                    .Where(t => t.ConsumptionId == cid && t.StatusCode == 1).ExecuteCommandAsync();
                await Db.Updateable<PosConsumptionInfo>().SetColumns(t => new PosConsumptionInfo { ConsumptionStatus = (int)consumptionStatus, ModifiedOn = DateTime.Now })
                    .Where(t => t.Id == cid).ExecuteCommandAsync();
                // Every cart record of the consumption is deleted, including device carts and hung
                // carts.
                await Db.Deleteable<PosShopCartInfo>().Where(t => t.ConsumptionId == cid).ExecuteCommandAsync();
            });
            consumption.ConsumptionStatus = consumptionStatus;
            ShopCart = null;
        }

        #endregion

        #region 挂单

        /// <summary>
        /// 删除挂单（逻辑删除）
        /// </summary>
        public async Task DeleteHangOrder(long hangOrderId)
        {
            // StatusCode 0 hides the hang row and nothing else changes; an unknown id updates no
            // rows and raises no error.
            await Db.Updateable<PosHangOrderInfo>().SetColumns(t => t.StatusCode == 0).Where(t => t.Id == hangOrderId).ExecuteCommandAsync();
        }

        #endregion
    }
}
