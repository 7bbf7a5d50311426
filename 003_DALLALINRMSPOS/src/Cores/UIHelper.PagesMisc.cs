/*
 * Runs dine-in table workflows from dialog input through to the business services: opening a
 * table, opening a booking, and grouping tables. It also covers deposit refund by barcode,
 * recharge invoicing and the permission check for returned dishes. Each flow collects choices
 * through AlertDialog and checks them. User-facing failures end early, either as an error message
 * or as a thrown MessageException. Flows that change table state finish by re-querying
 * TableOrderDataManager and broadcasting a table refresh message, so other views update.
 */
using BootstrapBlazor.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Member.Recharge;
using DALLALIN.RMS.POS.Pages.Restaurant;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 界面公共方法：开台、预订到店/开台、联台、快餐扫码退押金、储值开票、退菜授权额度
    /// </summary>
    public static partial class UIHelper
    {
        #region 开台

        /// <summary>
        /// 弹出开台框开一张桌台（拼桌、排菜单开台由 param 指定）
        /// </summary>
        /// <returns>开台结果（新订单Id、开台后要做的事）；取消开台返回 null</returns>
        public static async Task<OpenTableResultVModel> InternalBeginOpenTable(AlertDialog alertDialog, TableOrderVModel table, InternalBeginOpenTableParam param)
        {
            var option = new DialogCompOption()
            {
                Title = "",
                Size = Size.ExtraLarge,
                IsKeyboard = true,
                ComponentParamters = new Dictionary<string, object>
                {
                    [nameof(OpenTableDialog.Table)] = table.Table,
                    [nameof(OpenTableDialog.OtherParam)] = param ?? new InternalBeginOpenTableParam(),
                }
            };
            // The dialog's result is passed through unchanged; this method does no refresh of its
            // own.
            return await alertDialog.ShowDialog<OpenTableDialog, OpenTableResultVModel>(option);
        }

        #endregion

        #region 预订

        /// <summary>
        /// 预订单确认到店（不开台）：云端标记到店后本地预订单标记为已到店
        /// </summary>
        public static async Task BookConfirmArrival(long bookingOrderId)
        {
            // Only the service call is made here; table data is not refreshed.
            await new BookingService().BookingOrderArrivedAsync(new BookingOrderArrivedParamModel
            {
                BookingOrderId = bookingOrderId
            });
        }

        /// <summary>
        /// 预订开台：预订指定的桌台都空闲时直接开台，否则选择桌台（选够预订桌数）；
        /// 未到店的先确认到店；预订的菜品进购物车，待使用的订金挂到消费单
        /// </summary>
        /// <returns>开台的主订单Id；取消选择桌台返回 0</returns>
        public static async Task<long> BookOpenTable(AlertDialog alertDialog, long bookingOrderId)
        {
            // The first prepare passes no table list, so it reports the booked tables; tableIds
            // starts as those tables, or as empty when there are none.
            var prepare = await BookingOrderService.Instance.OpenTablePrepare(bookingOrderId, null);
            var tableIds = prepare.TableIds ?? new List<long>();
            // A table must be chosen when more tables are still needed or when any booked table is
            // taken. For example, a booking for two tables where one booked table is occupied
            // opens the picker with only the free booked table preselected.
            if (prepare.NeedSelectCount > 0 || prepare.OccupiedTableNames?.Count > 0)
            {
                var allTables = TableOrderDataManager.AllTables;
                var option = new DialogCompOption()
                {
                    Title = "",
                    Size = Size.ExtraExtraLarge,
                    FullScreen = true,
                    ModalClass = "m-bs-fullscreen-modal",
                    ComponentParamters = new Dictionary<string, object>
                    {
                        ["Title"] = $"预订开台（预订{prepare.BookingTableCount}桌）",
                        ["SelectedTitle"] = "已选",
                        ["LockOrderTitle"] = "",
                        ["LockIsDisabled"] = true,
                        ["Multiple"] = prepare.BookingTableCount > 1,
                        ["AllTables"] = allTables,
                        ["LockSignFlags"] = allTables.Where(t => !t.IsEmpty).Select(t => t.SignFlag).ToList(),
                        ["SelectedFlags"] = allTables.Where(t => t.IsEmpty && tableIds.Contains(t.TableId)).Select(t => t.SignFlag).ToList(),
                    }
                };
                var selected = await alertDialog.ShowDialog<SelectTableDialog, List<TableOrderVModel>>(option);
                if (selected.IsNullOrEmpty())
                {
                    // Cancelling returns 0 before anything is changed on the server.
                    return 0;
                }
                // Distinct keeps a table picked twice from being passed twice.
                tableIds = selected.Select(t => t.TableId).Distinct().ToList();
                // 选择的桌台再检查一次（选择期间可能被其他终端占用）
                prepare = await BookingOrderService.Instance.OpenTablePrepare(bookingOrderId, tableIds);
                if (prepare.OccupiedTableNames?.Count > 0)
                {
                    throw new MessageException($"所选桌台[{string.Join("、", prepare.OccupiedTableNames)}]已被占用");
                }
            }

            // A missing booking throws here, after table selection but before any state change.
            var detail = await new BookingApi().GetBookingOrderDetailAsync(bookingOrderId) ?? throw new MessageException("预订单不存在");
            var orderItems = new List<OrderItemData>();
            if (!detail.OrderDishDetailConfig.IsNullOrWhiteSpace())
            {
                // 预订的菜品按 Zstd 压缩存储
                var json = CompressUtil.UnCompressByZstdEncoding(detail.OrderDishDetailConfig);
                // JSON that deserializes to null gives an empty item list, so the booking still
                // opens with no preset dishes.
                orderItems = JsonConvert.DeserializeObject<List<OrderItemData>>(json) ?? new List<OrderItemData>();
            }
            var book = new BookOrderExtraVModel
            {
                BookId = detail.Id,
                BusinessTimespanId = detail.BusinessTimespanId,
                CustomerId = detail.CustomerId,
                CustomerName = detail.CustomerName,
                CustomerPhone = detail.CustomerPhone,
                MemberCardId = detail.MemberCardId,
                AccountManagerId = detail.AccountManagerId,
                BookingTime = detail.BookingTime,
                ExpectedArriveTime = detail.ExpectedArriveTime,
                PeopleNum = detail.DinerCount,
                OrderRemark = detail.ConsumptionRemark,
                OrderItems = orderItems,
            };
            // Only deposits with status 待使用 are carried over; a null deposit list becomes an empty
            // one.
            var deposits = detail.DepositOrderItems?.Where(d => d.Status == DepositOrderStatus.待使用).ToList() ?? new List<DepositOrderListViewModel>();
            CardDetailVModel memberCard = null;
            // The member card is fetched only when the booking has a positive MemberCardId;
            // otherwise memberCard stays null.
            if (book.MemberCardId > 0)
            {
                memberCard = await new MemberApi().GetMemberCardById(book.MemberCardId);
            }

            // Arrival is confirmed before the order is created, and only for bookings still in
            // NotArrive status.
            if (detail.Status == BookingOrderStatus.NotArrive)
            {
                await BookConfirmArrival(bookingOrderId);
            }

            // No TableId is set on the model, because the tables go in as tableIds. The booking
            // data and the pending deposits are passed alongside.
            var orderId = await OrderService.AddOrderByBookOrder(new AddOrderVModel
            {
                PeopleNum = detail.DinerCount,
                BusinessTimespanId = detail.BusinessTimespanId,
                AuthId = LocalData.AuthStaffId,
                CreateBy = LocalData.CurrentStaffId,
                MemberCard = memberCard,
                BanquetNum = 1,
                OrderSource = OrderSourceType.开台,
                PropertyType = OrderPropertyType.堂食,
                OrderType = OrderType.普通订单,
                TableCardNo = string.Empty,
                TableRemark = string.Empty
            }, tableIds, book, deposits);

            // The broadcast and the local re-query both run before the success message, so the
            // table view is current by the time the user sees it.
            LocalData.LocalMessage.SendTableRefreshMsg();
            await TableOrderDataManager.ManaulQuery();
            await alertDialog.ShowInfoMessage("开台成功");
            return orderId;
        }

        #endregion

        #region 联台

        /// <summary>
        /// 新建联台：选择桌台（首个为主台，至少两个），空台先按默认人数、当前市别开台，再联到主台
        /// </summary>
        public static async Task GroupOrderTable(AlertDialog alertDialog)
        {
            var option = new DialogCompOption()
            {
                Title = "",
                FullScreen = true,
                Size = Size.ExtraExtraLarge,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["AllTables"] = TableOrderDataManager.AllTables,
                    ["SelectedItems"] = new List<string>()
                }
            };
            var selectTables = await alertDialog.ShowDialog<SelectGroupOrderTableDialog, List<TableOrderVModel>>(option);
            // An empty or cancelled selection returns silently; the two-table minimum is checked
            // separately below, with an error shown.
            if (selectTables.IsNullOrEmpty())
            {
                return;
            }
            if (selectTables.Count < 2)
            {
                await alertDialog.ShowErrorMessage("联台至少选择两个桌台");
                return;
            }

            var tables = new List<GroupOrdersTableParamVModel>();
            foreach (var table in selectTables)
            {
                // Occupied tables join with their existing OrderId. Empty tables are first opened
                // with the table's default people count and the current business timespan, or 0
                // when there is none.
                long orderId = table.OrderId;
                if (table.IsEmpty)
                {
                    orderId = await OrderService.AddOrderBySingle(new AddOrderVModel
                    {
                        TableId = table.TableId,
                        PeopleNum = table.TablePeopleNum,
                        BusinessTimespanId = DataCache.Instance.GetCurrentBusinessTimespan()?.BusinessTimespanId ?? 0,
                        AuthId = LocalData.AuthStaffId,
                        CreateBy = LocalData.CurrentStaffId,
                        BanquetNum = 1,
                        OrderSource = OrderSourceType.开台,
                        PropertyType = OrderPropertyType.堂食,
                        OrderType = OrderType.普通订单,
                        TableCardNo = string.Empty,
                        TableRemark = string.Empty
                    });
                    // A failed open throws and stops the loop; no group is created, and tables
                    // opened earlier in this loop stay open.
                    if (orderId <= 0)
                    {
                        throw new MessageException($"桌台【{table.DisplayTableName}】开台失败");
                    }
                }
                tables.Add(new GroupOrdersTableParamVModel { OrderId = orderId, TableId = table.TableId });
            }

            // The first selected table becomes the main order and the rest are linked to it. For
            // example, picking A, B and C gives main A with Tables [B, C].
            await ConsumptionService.AddGroupOrders(new GroupAddOrdersParamVModel()
            {
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                AuthId = LocalData.AuthStaffId,
                AuthName = LocalData.AuthStaffName,
                MainOrder = tables[0],
                Tables = tables.Skip(1).ToList()
            });
            await alertDialog.ShowInfoMessage("联台成功");
            await TableOrderDataManager.ManaulQuery();
            LocalData.LocalMessage.SendTableRefreshMsg();
        }

        #endregion

        #region 快餐扫码退押金

        /// <summary>
        /// 扫押金单条码退押金：条码为押金单号（消费单流水号），找到消费单后按消费单退押金
        /// </summary>
        /// <returns>退押金成功返回 true</returns>
        public static async Task<bool> SnackRefundDeposit(AlertDialog alertDialog, string barcode)
        {
            // The barcode is used as the consumption serial number. The lookup is synchronous, and
            // a found consumption is passed to the id overload in UIHelper.
            var consumption = new OrderBusiness().GetConsumptionBySerialNumber(barcode);
            if (consumption == null)
            {
                await alertDialog.ShowErrorMessage("找不到押金单对应的订单");
                return false;
            }
            return await SnackRefundDeposit(alertDialog, consumption.Id);
        }

        #endregion

        #region 储值开票

        /// <summary>
        /// 储值充值单开电子发票：按充值单号取充值详情，打开该卡的开票记录并直接弹出开票（金额为本金）
        /// </summary>
        public static async Task MemberRechargeOpenInvoice(AlertDialog alertDialog, string orderNo)
        {
            // A null recharge detail stops here, so no invoice dialog opens for an unknown order
            // number.
            var detail = await new MemberApi().RechargeDetail(orderNo);
            if (detail == null)
            {
                await alertDialog.ShowErrorMessage("充值单不存在");
                return;
            }
            var option = new DialogCompOption()
            {
                Title = "储值开票记录",
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                Size = Size.ExtraExtraLarge,
                ComponentParamters = new Dictionary<string, object>
                {
                    [nameof(MemberRechargeInvoiceRecordDialog.IsAutoInvoice)] = true,
                    [nameof(MemberRechargeInvoiceRecordDialog.CardId)] = detail.CardId,
                    [nameof(MemberRechargeInvoiceRecordDialog.InvoiceAmount)] = detail.RechargeSelfAmount,
                    [nameof(MemberRechargeInvoiceRecordDialog.StaffId)] = LocalData.CurrentStaffId,
                    [nameof(MemberRechargeInvoiceRecordDialog.OrderId)] = detail.OrderId,
                    [nameof(MemberRechargeInvoiceRecordDialog.OrderNo)] = orderNo,
                }
            };
            // The dialog's bool result is not used; the method returns once the dialog closes.
            await alertDialog.ShowDialog<MemberRechargeInvoiceRecordDialog, bool>(option);
        }

        #endregion

        #region 退菜授权额度

        /// <summary>
        /// 退菜的授权额度校验（returnItems：订单条目Id → 退菜数量）
        /// </summary>
        /// <returns>空字符串为通过，否则为不通过的原因</returns>
        public static Task<string> CheckReturnItemsSpecialPermission(AlertDialog alertDialog, long consumptionId, List<OrderItemData> allItems, Dictionary<long, decimal> returnItems, LoginInfo authUser)
        {
            // The service check is wrapped in a lambda and handed to CheckSpecialPermission
            // instead of being run here.
            return CheckSpecialPermission(alertDialog, () => ConsumptionService.CheckReturnItemsSpecialPermission(consumptionId, allItems, returnItems, authUser));
        }

        #endregion
    }
}
