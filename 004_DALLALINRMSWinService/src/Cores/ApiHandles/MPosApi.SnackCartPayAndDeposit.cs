/*
 * Serves the MPOS endpoints of the partial MPosApi controller for snack carts, cart edits, batch
 * dish operations, amount previews, hotel-booking redemption and stored-value (deposit) orders,
 * plus a supplementary print job. Before touching any repository, almost every handler copies the
 * caller's CurrentUser and CurrRoleId onto the shared DbContext; later calls also pass those
 * DbContext values explicitly, so both must be set first. Live cart state is kept per order number
 * in an AliveSaleOrder19 record, an AliveSnackOrder22 record and goods rows in PCAliveOrderGoods.
 * Hung snack carts are serialized into LocalSaleHangOrder.Data and deserialized again when taken
 * or restored. Many not-found cases answer through ReturnSucces with only a message, so clients
 * must read the message text.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using DALLALIN.RMS.Business.Interface;
using DALLALIN.RMS.Business.Interface.Deposit;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.Entities;
using DALLALIN.RMS.Models.PO.Check;
using DALLALIN.RMS.Models.PO.Check.CheckModel;
using DALLALIN.RMS.Models.PO.Check.EmployeeCheckModel;
using DALLALIN.RMS.Models.PO.Combo;
using DALLALIN.RMS.Models.PO.Common;
using DALLALIN.RMS.Models.PO.DepositOrderOperation;
using DALLALIN.RMS.Models.PO.KTChit;
using DALLALIN.RMS.Models.PO.KTChit.ChitContentModel;
using DALLALIN.RMS.Models.PO.Memory;
using DALLALIN.RMS.Models.PO.MPos;
using DALLALIN.RMS.Models.PO.MPos.DataModel;
using DALLALIN.RMS.Models.PO.Printer;
using DALLALIN.RMS.Models.PO.RefundBill;
using DALLALIN.RMS.Models.PO.Restaurant;
using DALLALIN.RMS.Models.PO.SK;
using DALLALIN.RMS.Models.PO.SK.DataModel;
using DALLALIN.RMS.Models.PO.Warehouse;
using DALLALIN.RMS.Models.ReqModel.ComboModel;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Check;
using DALLALIN.RMS.Models.ViewModels.Check.CheckModel;
using DALLALIN.RMS.Models.ViewModels.Check.EmployeeCheckModel;
using DALLALIN.RMS.Models.ViewModels.Combo;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.MPos.DataModel;
using DALLALIN.RMS.Models.ViewModels.Order;
using DALLALIN.RMS.Models.ViewModels.OrderCustomer;
using DALLALIN.RMS.Models.ViewModels.QueryTable;
using DALLALIN.RMS.Models.ViewModels.RefundBill;
using DALLALIN.RMS.Models.ViewModels.SmallKitchen;
using DALLALIN.RMS.Models.ViewModels.SmallKitchen.DataModel;
using DALLALIN.RMS.Models.ViewModels.Table;
using DALLALIN.RMS.Models.ViewModels.Tables;
using DALLALIN.RMS.Models.ViewModels.Warehouse;
using DALLALIN.RMS.NetProxy;
using DALLALIN.RMS.WinService.Cores.Attributes;
using DALLALIN.RMS.WinService.Cores.Models;
using DALLALIN.RMS.WinService.Cores.Utils;
using DALLALIN.RMS.WinService.Services;
using DALLALIN.RMS.WinService.Services.Printer.SK;
using DALLALIN.RMS.WinService.SkiaSharp;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using static DALLALIN.RMS.BusinessLogicCommon.Enums.EnumHelper;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    public partial class MPosApi : BaseApi
    {
        /// <summary>
        /// 小票重打-补单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.RepairPrintByTicketType")]
        public async Task<IActionResult> RepairPrintByTicketType(RepairPrintByTicketTypeRequest requestData)

        {
            // Only used further down, where KeyIndex.GetLabel turns it into the canvas state
            // passed to the three-part receipt batch print.
            var keyIndex = requestData.KeyIndex;
            // Every device, printer, append and receipt lookup in this handler goes through this
            // service and is keyed by the same client IP and terminal serial pair.
            var mposService = new MPosServices(this.DbContext, this.CurrLoginToken);



            #region 请求头公共参数
            // The service was built before these assignments, so any of its calls below sees the
            // user and store set here.
            this.DbContext.CurrentUser = this.CurrentUser;
            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;


            // The terminal serial and client IP are captured once and passed unchanged to each
            // mposService lookup, so all configs belong to the same device.
            var terminalSn = this.CurrTerminalSn;

            // The client IP comes from the HTTP context of this request.
            var ip = this.HttpContext.GetClientIp();
            #endregion


            #region 请求服务

            // 设备配置
            var deviceConfigs = mposService.GetConfigs(ip, terminalSn);


            // 打印机配置
            var printerConfigs = mposService.GetReceiptPrinterConfig(ip, terminalSn);


            // 可单独打印的前厅补单菜品
            var appendDishes = mposService.GetAppendDishes(ip, terminalSn);


            // 加菜补单
            var appendOrder = mposService.GetAppendOrder(ip, terminalSn);


            // 小票
            var receipts = mposService.GetReceiptModels(ip, terminalSn);


            #region 获取厨打名称的打印机
            // The kitchen-chit printers are derived from both device and printer configs and are
            // used only for the add-order kitchen printing further down.
            var chitPrinterArray = PrinterServices.GetChitPrinterArray(deviceConfigs, printerConfigs);
            #endregion

            #region 获取标签的打印机
            // The label printers are collected here so that one sharing the KT printer's ZoneId
            // can be picked for append labels.
            var labelPrinterArray = PrinterServices.GetLabelPrinterArray(deviceConfigs, printerConfigs);
            #endregion

            #region 补单打印
            // This value is passed to the receipt batch print as an argument. Strings are passed
            // by value, so anything the callee assigns is not seen here.
            var printErrorMsg = "";

            // Picks the first printer config flagged IsKT. When none exists, printer is null, and
            // both append-label printing and add-order kitchen printing are skipped.
            var printer = printerConfigs.FirstOrDefault(x => x.IsKT == true);

            // 可单独打印的前厅补单菜品
            if (appendDishes.Count > 0 && printer != null)
            {
                // The printer's Data is round-tripped through JSON so that the TemplateItemConfig
                // list can be read as a typed PrintSettingModel.
                var appendData = JsonConvert.DeserializeObject<PrintSettingModel>(printer.Data.ToJsonString());

                // Each null-conditional step yields null when the config list or the appendLabel
                // entry is absent. Comparing against true then treats null like false, so labels
                // print only when IsPrint is explicitly true.
                var isPrintAppendLabel = appendData.TemplateItemConfig?.FirstOrDefault(x => x.Key == "appendLabel")?.IsPrint;
                if (isPrintAppendLabel == true)
                {
                    // This can be null when no label printer shares the KT printer's zone. The
                    // value is passed on as is.
                    var labelPrinter = labelPrinterArray.FirstOrDefault(x => x.ZoneId == printer.ZoneId);

                    // Append labels are printed with the KT printer's zone and the current store
                    // id, so labels follow the zone of the front-of-house printer.
                    SKPrinter.PrintAppendLabels(labelPrinter, appendDishes, this.DbContext.CurrentUser, printer.ZoneId, this.CurrRoleId);
                }
            }


            // Reads the appendTopic template flag from the KT printer's Data. A missing printer,
            // missing Data or missing entry all give null.
            var isPrintAppend = printer?.Data?.FirstOrDefault(x => x.alias == "appendTopic")?.IsPrint;

            // The log line is written only when the topic flag is true and there is at least one
            // appended dish or appended order. Otherwise nothing is logged, but printing below
            // still runs.
            if (isPrintAppend == true && (appendDishes?.Count > 0 || appendOrder.Count > 0))
                DallalinLogger.Log($"厨打补单：{this.DbContext.CurrentUser.Name}");

            // 打印前厅菜品补单
            PrinterServices.AppendPrintForCURDService(this.DbContext, mposService.CurrentShift, this.DbContext.CurrentUser, appendDishes);

            // A single empty table-info object is shared by the add-order kitchen print and the
            // receipt batch print.
            CurrTableInfo currTable = new CurrTableInfo();
            // 打印前台加菜厨打补单
            if (printer != null)
            {
                // appendOrder is wrapped in a one-element array because the work item takes an
                // array of orders. The inner braces of the collection initializer add exactly that
                // one order.
                asyncPrintAddOrderWorkItem(chitPrinterArray, new List<LocalSaleOrder>() { { appendOrder } }.ToArray(), printer.ZoneId, currTable);
            }

            #endregion

            #region 打印三联小票
            // The canvas state for receipts is taken from the request's key index.
            var canvasStatue = KeyIndex.GetLabel(keyIndex);

            // Only printers with IsAutoReprint set to true receive the receipts. With none, the
            // receipt print is skipped entirely.
            var printers = printerConfigs.FindAll(x => x.IsAutoReprint == true);

            // The order number from the request goes with the receipts, and so does the shared
            // empty table info.
            if (printers.Count > 0)
                PrinterServices.AsyncBatchPrintReceipt(printers, receipts, currTable, canvasStatue, printErrorMsg, requestData.OrderSn);
            #endregion

            #endregion


            // The reply only says that supplementary printing is under way. It carries no print
            // outcome, and printErrorMsg is not read again.
            return this.ReturnSucces(null, message: "正在补单打印操作...");
        }

        /// <summary>
        /// 获取购物车
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetCurrentSnackOrder")]
        public async Task<IActionResult> GetCurrentSnackOrder(GetCurrentSnackOrderRequest requestData)
        {
            // Sets the store id and then the user. The insert calls below take both from
            // DbContext.
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // Without this, the Insert calls below would record a stale or empty user.
            this.DbContext.CurrentUser = this.CurrentUser;

            // 获取order19，公共表
            var order19 = this.DbContext.AliveSaleOrder19.GetByIdNoTracking(requestData.OrderSn, this.DbContext.CurrRoleId)
                          ?? this.DbContext.AliveSaleOrder19.Insert(requestData.OrderSn, this.DbContext.CurrentUser, this.DbContext.CurrRoleId);

            // 查询order22
            var snackOrder = this.DbContext.AliveSnackOrder22.GetById(requestData.OrderSn);


            // If no snack order22 exists for this order number, one is created, so the merge loop
            // below always has a Carts list to add to.
            if (snackOrder == null)
            {
                // 创建小食订单
                snackOrder = this.DbContext.AliveSnackOrder22.Insert(requestData.OrderSn, this.DbContext.CurrentUser, DbContext.CurrRoleId);
            }


            // 合并订单菜品

            var list = this.DbContext.PCAliveOrderGoods.GetCartsNoTracking(orderSn: requestData.OrderSn, roleId: this.DbContext.CurrRoleId);

            // Merges the goods saved in PCAliveOrderGoods into order22's Carts. If Carts holds A
            // and the goods list holds A and B, only B is appended.
            foreach (var item in list)
            {
                // An item is skipped whenever Search finds a match for its GoodsSn in Carts, which
                // keeps duplicates out.
                if (Search(snackOrder.Carts, item.GoodsSn) != null) continue;

                // No Update call follows in this method. The merged list is what goes into the
                // response.
                snackOrder.Carts.Add(item);
            }


            // Only the merged cart is returned, under the key Cart.
            return new JsonResult(this.ReturnSucces(message: "获取成功", dynamicData: new
            {
                Cart = snackOrder.Carts,
            }));
        }


        /// <summary>
        /// 小食商品挂单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SnackHangOrder")]
        public async Task<IActionResult> SnackHangOrder(SnackHangOrderRequest requestData)
        {
            // The order number identifies both the order22 whose cart is hung and the live order
            // that is cleared afterwards.
            var orderSn = requestData.OrderSn;
            var taskId = requestData.TaskId;
            // needCash, storeHangTake, hangRecord and externalOrderNo are not used for any
            // decision here. They are stored inside the hang record's Data and come back when the
            // hang is taken or restored.
            var needCash = requestData.NeedCash;
            var storeHangTake = requestData.StoreHangTake;
            var hangRecord = requestData.HangRecord;
            var externalOrderNo = requestData.ExternalOrderNo;

            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // The user set here is passed to Clear below.
            this.DbContext.CurrentUser = this.CurrentUser;

            // 查询order22
            var snackOrder = this.DbContext.AliveSnackOrder22.GetById(orderSn);


            #region 生成挂起订单


            // The hang record is inserted before the live order is cleared and deleted, so the
            // cart is captured while it still exists. The property names in the serialized
            // anonymous object must match LocalSaleSnackHangOrderDataModel, which reads this Data
            // back in TakeSnackHangOrder and RestoreSnackOrderToCart.
            var hangOrder = this.DbContext.LocalSaleHangOrder.Insert(new LocalSaleHangOrder()
            {
                HangType = LocalSaleHangOrderType.小食挂单,
                HangCode = IDProvider.CreateRegTimeId("XSGD", 8),
                ComeFrom = snackOrder.ComeFrom,
                Type = snackOrder.Type,
                Data = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    snackOrder.Carts,
                    needCash,
                    storeHangTake,
                    hangRecord,
                    externalOrderNo
                })
            });

            // 清空订单
            this.DbContext.QueryAliveOrderService.Clear(orderSn, this.DbContext.CurrentUser);


            // 删除 AliveOrder22 表订单
            this.DbContext.AliveSnackOrder22.DeleteById(orderSn);


            #endregion


            // The generated hang code is the key that count, list, take, restore and delete calls
            // use to find this record again.
            return new JsonResult(this.ReturnSucces(message: "操作成功", dynamicData: new
            {
                HangCode = hangOrder.HangCode,
            }));
        }

        /// <summary>
        /// 挂单数量
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetSnackHangOrderCount")]
        public async Task<IActionResult> GetSnackHangOrderCount(SnackHangOrderCountRequest requestData)
        {
            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // The count is limited to the snack hang type and filtered by the optional hang code
            // and creation time from the request.
            this.DbContext.CurrentUser = this.CurrentUser;

            // 获取数据
            var count = this.DbContext.LocalSaleHangOrder.CountHangOrder(this.DbContext.CurrentUser, LocalSaleHangOrderType.小食挂单, requestData.HangCode, requestData.CreateAt);


            // Returned as HangCount so that the client can show a badge or total.
            return new JsonResult(this.ReturnSucces(message: "获取成功", dynamicData: new
            {
                HangCount = count,
            }));
        }

        /// <summary>
        /// 挂单列表
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetSnackHangOrderList")]
        public async Task<IActionResult> GetSnackHangOrderList(SnackHangOrderListRequest requestData)
        {
            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // The same hang-type and filter rules as the count endpoint apply, plus paging by
            // CurrentPage and PageRows.
            this.DbContext.CurrentUser = this.CurrentUser;

            // 获取数据
            var hangOrders = this.DbContext.LocalSaleHangOrder.PageHangOrder(this.DbContext.CurrentUser, LocalSaleHangOrderType.小食挂单, requestData.HangCode, requestData.CreateAt, requestData.CurrentPage, requestData.PageRows);


            // Each row is projected through GetDataOfSnack, and TotalRows is passed through so the
            // client can compute page numbers.
            return new JsonResult(this.ReturnSucces(message: "获取成功", dynamicData: new
            {
                HangOrders = new
                {
                    Data = hangOrders.Data.Select(x => x.GetDataOfSnack()),
                    hangOrders.TotalRows
                }
            }));
        }

        /// <summary>
        /// 小食取挂单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.TakeSnackHangOrder")]
        public async Task<IActionResult> TakeSnackHangOrder(TakeSnackHangOrderRequest requestData)
        {
            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // The user is set for consistency with the other handlers. This read-only lookup does
            // not pass it anywhere.
            this.DbContext.CurrentUser = this.CurrentUser;


            // 查询本机挂单
            var hangId = this.DbContext.LocalSaleHangOrder.GetByHangCode(requestData.HangCode);
            // The id found by hang code is converted to int for GetById. Unlike
            // RestoreSnackOrderToCart, taking a hang only reads it and does not mark it deleted.
            var snackHangOrder = this.DbContext.LocalSaleHangOrder.GetById(Convert.ToInt32(hangId));


            // The stored Data JSON is parsed into the same model used on restore. Newtonsoft
            // matches property names case-insensitively, so the camel-case keys written at hang
            // time fill the model.
            var dataModel = Newtonsoft.Json.JsonConvert.DeserializeObject<LocalSaleSnackHangOrderDataModel>(snackHangOrder.Data);


            // Include writes properties that hold default values such as 0, false or null, so the
            // client receives every field of the hung cart even when it is empty.
            Newtonsoft.Json.JsonSerializerSettings des = new Newtonsoft.Json.JsonSerializerSettings
            {
                DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include,
            };

            // The raw hang record and the parsed cart go back together. The key Connents is
            // spelled as clients expect it.
            return new JsonResult(this.ReturnSucces(message: "操作成功", dynamicData: new
            {
                HangOrder = snackHangOrder,

                Connents = dataModel
            }, jsonSerializerSettings: des));
        }

        /// <summary>
        /// 删除小食挂单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.DeleteSnackHangOrder")]
        public async Task<IActionResult> DeleteSnackHangOrder(DeleteSnackHangOrderRequest requestData)
        {
            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // The user is set before the logical delete, keeping the pattern used across this
            // file.
            this.DbContext.CurrentUser = this.CurrentUser;


            // 查询本机挂单ID
            var hangId = this.DbContext.LocalSaleHangOrder.GetByHangCode(requestData.HangCode);


            // 删除本订单信息
            this.DbContext.LocalSaleHangOrder.LogicDeleteById(Convert.ToInt32(hangId));


            // Only a logical delete is done, through LogicDeleteById, so the record stays in the
            // table while it is marked as removed.
            return new JsonResult(this.ReturnSucces(message: "操作成功"));
        }


        /// <summary>
        /// 小食恢复购物车
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.RestoreSnackOrderToCart")]
        public async Task<IActionResult> RestoreSnackOrderToCart(RestoreSnackOrderToCartRequest requestData)
        {
            // orderSn is the live order that receives the restored goods. The hang code picks
            // which hung cart to restore.
            var orderSn = requestData.OrderSn;
            var taskId = requestData.TaskId;
            var hangCode = requestData.HangCode;
            // This value is not used for any decision. It is echoed back as fcmdz in the response.
            var fcmdz = requestData.RefreshOrders;

            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // The current user and store are passed explicitly to the inserts below.
            this.DbContext.CurrentUser = this.CurrentUser;


            // 查询本机挂单
            var hangId = this.DbContext.LocalSaleHangOrder.GetByHangCode(hangCode);
            // The hang record is marked deleted right after it is loaded and before its Data is
            // parsed, so the cart it held is kept only in memory for the rest of the method.
            var hangOrder = this.DbContext.LocalSaleHangOrder.GetById(Convert.ToInt32(hangId));


            // 标记已恢复
            this.DbContext.LocalSaleHangOrder.LogicDeleteById(hangOrder.Id);


            // 解析订单
            var dataModel = Newtonsoft.Json.JsonConvert.DeserializeObject<LocalSaleSnackHangOrderDataModel>(hangOrder.Data);


            // 获取全局order
            var order19 = this.DbContext.AliveSaleOrder19.GetById(orderSn, this.DbContext.CurrRoleId);


            // 获取订单order22
            var snackOrder = this.DbContext.AliveSnackOrder22.GetById(orderSn);


            // As in GetCurrentSnackOrder, a missing snack order22 is created so the order has its
            // snack record before goods are put in.
            if (snackOrder == null)
            {
                // The restored goods are then inserted by PutIn, using a primary key prefix from
                // IDProvider built from the dish-goods key code and the order number.
                snackOrder = this.DbContext.AliveSnackOrder22.Insert(requestData.OrderSn, this.DbContext.CurrentUser, DbContext.CurrRoleId);
            }


            #region 恢复订单操作

            // 恢复商品
            this.DbContext.PCAliveOrderGoods.PutIn(dataModel.Carts, IDProvider.GetPrimeKey(PrimeKeyCode.点菜商品编号, requestData.OrderSn, 4), orderSn, this.DbContext.CurrentUser, this.DbContext.CurrRoleId);



            #endregion


            // The parsed hang data is returned under Connents together with the echoed fcmdz
            // value.
            return new JsonResult(this.ReturnSucces(message: "操作成功", dynamicData: new
            {
                fcmdz,
                Connents = dataModel
            }));
        }

        /// <summary>
        /// 小食切换未领取号
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.ChangeSnackTakeNo")]
        public async Task<IActionResult> ChangeSnackTakeNo(ChangeSnackTakeNoRequest requestData)
        {
            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // The user set here is passed to Update below.
            this.DbContext.CurrentUser = this.CurrentUser;


            // 修改桌台
            var snackOrder = this.DbContext.AliveSnackOrder22.GetById(requestData.OrderSn);
            // A missing order22 returns only a message, wrapped as success.
            if (snackOrder == null)
                return new JsonResult(this.ReturnSucces(message: "订单信息不存在!"));


            // 保存订单信息
            this.DbContext.AliveSnackOrder22.Update(snackOrder, this.DbContext.CurrentUser);


            // No field of snackOrder is changed in this method before it is passed to Update with
            // the current user.
            return new JsonResult(this.ReturnSucces(message: "操作成功"));
        }


        /// <summary>
        /// 小食切换台号
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.ChangeSnackTable")]
        public async Task<IActionResult> ChangeSnackTable(ChangeSnackTableRequest requestData)
        {
            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // The user is needed by both the order22 Update and the order19 OrderDataUpdate below.
            this.DbContext.CurrentUser = this.CurrentUser;


            // 修改桌台
            var snackOrder = this.DbContext.AliveSnackOrder22.GetById(requestData.OrderSn);
            // A missing order22 ends the call with a message and no writes.
            if (snackOrder == null)
                return new JsonResult(this.ReturnSucces(message: "取菜号不存在!"));


            #region 保存桌台信息
            // 保存订单信息
            this.DbContext.AliveSnackOrder22.Update(snackOrder, this.DbContext.CurrentUser);

            #endregion



            // 修改订单桌台号 local_sale_order
            var order19 = this.DbContext.AliveSaleOrder19.GetById(requestData.OrderSn, this.DbContext.CurrRoleId);
            // The order19 record is optional here. When it exists, its copy of the snack table
            // info is refreshed, so both records describe the same snack order.
            if (order19 != null)
            {
                // The whole order22 object replaces SnackTableInfo22 inside order19's OrderData
                // rather than single fields.
                order19.OrderData.SnackTableInfo22 = snackOrder;

                // OrderDataUpdate saves the changed OrderData with the current user.
                this.DbContext.AliveSaleOrder19.OrderDataUpdate(order19, this.DbContext.CurrentUser);
            }


            // Success carries an empty data object.
            return new JsonResult(this.ReturnSucces(message: "操作成功", dynamicData: new
            {
            }));
        }

        /// <summary>
        /// 小食设置订单为打包订单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SnackSetOrderTakeOut")]
        public async Task<IActionResult> SnackSetOrderTakeOut(SnackSetOrderTakeOutRequest requestData)
        {
            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // The user set here is passed to both updates below.
            this.DbContext.CurrentUser = this.CurrentUser;



            // 修改桌台
            var snackOrder = this.DbContext.AliveSnackOrder22.GetById(requestData.OrderSn);
            // Without an order22 nothing is changed. Only a message is returned.
            if (snackOrder == null)
                return new JsonResult(this.ReturnSucces(message: "据台号不存在!"));


            // The mode is changed before Update and before order22 is copied into order19, so both
            // saved records carry the take-out mode.
            snackOrder.Mode = (int)OrderMode.打包订单;


            #region 保存桌台信息
            // 保存订单信息
            this.DbContext.AliveSnackOrder22.Update(snackOrder, this.DbContext.CurrentUser);

            #endregion



            // 修改订单桌台号 local_sale_order
            var order19 = this.DbContext.AliveSaleOrder19.GetById(requestData.OrderSn, this.DbContext.CurrRoleId);
            // As in ChangeSnackTable, order19 is updated only when it exists, and its embedded
            // order22 copy then includes the new Mode.
            if (order19 != null)
            {
                order19.OrderData.SnackTableInfo22 = snackOrder;

                // Saves order19's OrderData with the current user.
                this.DbContext.AliveSaleOrder19.OrderDataUpdate(order19, this.DbContext.CurrentUser);
            }


            // Success carries an empty data object.
            return new JsonResult(this.ReturnSucces(message: "操作成功", dynamicData: new
            {
               
            }));
        }

        /// <summary>
        /// 加入购物车
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.AddToShopCart")]
        public async Task<IActionResult> AddToShopCart(AddToShopCartRequest requestData)
        {
            #region 

            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // The user and store must be set before CanNotAddToShopCart and the cart read below.
            this.DbContext.CurrentUser = this.CurrentUser;

            // 检查是否可以加入购物车
            if (this.DbContext.MPosQuerryService.CanNotAddToShopCart(requestData.OrderSn))
                return new JsonResult(this.ReturnSucces(message: "当前订单已下单，不能继续加入购物车!"));

            
            // The current cart goods are read without tracking. They are used only to add existing
            // quantities to the request.
            var cartGoodss = this.DbContext.PCAliveOrderGoods.GetCartsNoTracking(requestData.OrderSn, this.DbContext.CurrRoleId);

            // 商品汇总
            requestData.DishData.ForEach(dishData =>
            {
                // Cart goods are matched to incoming dishes by composite key sign. Only the first
                // matching cart row contributes its quantity.
                var exist = cartGoodss.FirstOrDefault(goods => goods.GetCompkeySign() == dishData.GetComkeySign());
                // Returning from the lambda skips only this dish, so dishes not yet in the cart
                // keep their requested Num.
                if (exist == null) return;
            
                // The request carries the new total into CartAddQuery. For example, 2 already in
                // the cart plus 1 requested becomes Num 3.
                dishData.Num = dishData.Num + exist.Num;
            });
            #endregion


            // 执行点菜并返回结果
            return this.CartAddQuery(requestData.DishData, requestData.Specifications, requestData.OrderSn, requestData.ProductCompletedData);
        }


        /// <summary>
        /// 小食收银端加入购物车
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SnackAddToShopCart")]
        public async Task<IActionResult> SnackAddToShopCart(SnackAddToShopCartRequest requestData)
        {
            #region 

            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // Unlike AddToShopCart, this snack variant does not check CanNotAddToShopCart before
            // adding.
            this.DbContext.CurrentUser = this.CurrentUser;


            // The existing cart goods are read without tracking and are used only for the quantity
            // summing below.
            var cartGoodss = this.DbContext.PCAliveOrderGoods.GetCartsNoTracking(requestData.OrderSn, this.DbContext.CurrRoleId);

            // 商品汇总
            requestData.DishData.ForEach(dishData =>
            {
                // Same composite-key match as AddToShopCart. The first matching cart row is used.
                var exist = cartGoodss.FirstOrDefault(goods => goods.GetCompkeySign() == dishData.GetComkeySign());
                // Dishes with no matching cart row pass through with their requested quantity.
                if (exist == null) return;

                // The existing quantity is added to the request, so CartAddQuery receives the
                // total. For example, 4 in the cart and 2 requested becomes 6.
                dishData.Num = dishData.Num + exist.Num;
            });
            #endregion


            // 执行点菜并返回结果
            return this.CartAddQuery(requestData.DishData, requestData.Specifications, requestData.OrderSn, requestData.ProductCompletedData);
        }

        /// <summary>
        /// 修改购物车中商品数量
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.ChangeShopCartItemNum")]
        public async Task<IActionResult> ChangeShopCartItemNum(ChangeShopCartItemNumRequest requestData)
        {
            // This placeholder is replaced on every path that reaches the final return.
            var result = new ServiceResult();


            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // The user is passed explicitly to the remove and update calls below.
            this.DbContext.CurrentUser = this.CurrentUser;

            var sn = requestData.GoodsSn;
            var num = requestData.Num;
            // The order number is upper-cased before lookup, so "ab12" and "AB12" find the same
            // order19.
            var orderSn = requestData.OrderSn.ToUpper();

            // 根据订单编号取点菜订单 sale_order19
            var order19 = this.DbContext.AliveSaleOrder19.GetById(orderSn, DbContext.CurrRoleId);
            // Without an order19, neither removal nor update is attempted.
            if (order19 == null)
                return new JsonResult(this.ReturnSucces(message: "菜品数量修改失败!"));

            // 减菜
            if (num == 0)
            {
                // A quantity of 0 is treated as removing the goods from the cart, not as setting
                // 0.
                result = this.DbContext.PCAliveOrderGoods.RemoveFromCartByOrder(order19, sn, DbContext.CurrentUser);
            }
            else
            {
                // The validity check matches menu items whose SnackId or GoodsSn equals sn. On
                // failure, the returned message is sent back and the cart is left unchanged.
                if (!this.DbContext.MenuService.CheckGoodsNumVaild(item => item.SnackId == sn || item.GoodsSn == sn, out var invalidMsg))
                    return new JsonResult(this.ReturnSucces(message: invalidMsg));


                // For any quantity other than 0, the goods row is updated to num.
                result = this.DbContext.UpdateTheDishesService.UpdateCartGoods2(order19, sn, num, DbContext.CurrentUser, DbContext.CurrRoleId);
            }

            // The service's DyData is returned as is, without the ReturnSucces wrapper used by
            // most handlers.
            return new JsonResult(result.DyData);
        }

        /// <summary>
        /// 修改小食购物车中商品数量
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SnackChangeShopCartItemNum")]
        public async Task<IActionResult> SnackChangeShopCartItemNum(SnackChangeShopCartItemNumRequest requestData)
        {
            // This placeholder is replaced on both branches below.
            var result = new ServiceResult();


            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // The user is passed explicitly to the remove and update calls below.
            this.DbContext.CurrentUser = this.CurrentUser;

            var sn = requestData.GoodsSn;
            var num = requestData.Num;
            // The order number is upper-cased before lookup, as in ChangeShopCartItemNum.
            var orderSn = requestData.OrderSn.ToUpper();

            // 根据订单编号取点菜订单 sale_order19
            var order19 = this.DbContext.AliveSaleOrder19.GetById(orderSn, DbContext.CurrRoleId);
            // Without an order19, the call stops here with a message.
            if (order19 == null)
                return new JsonResult(this.ReturnSucces(message: "菜品数量修改失败!"));

            // 减菜
            if (num == 0)
            {
                // A quantity of 0 removes the goods from the cart.
                result = this.DbContext.PCAliveOrderGoods.RemoveFromCartByOrder(order19, sn, DbContext.CurrentUser);
            }
            else
            {
                // Unlike ChangeShopCartItemNum, this snack variant has no menu validity check
                // before updating the quantity.
                result = this.DbContext.UpdateTheDishesService.UpdateCartGoods2(order19, sn, num, DbContext.CurrentUser, DbContext.CurrRoleId);
            }

            // The service's DyData is returned unwrapped.
            return new JsonResult(result.DyData);
        }

        /// <summary>
        ///  批量删除购物车商品
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.BatchDeleteCartItems")]
        public async Task<IActionResult> BatchDeleteCartItems(BatchDeleteCartItemsRequest requestData)
        {
            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // The user is passed to the batch removal below.
            this.DbContext.CurrentUser = this.CurrentUser;


            // The order number is used as given, without the upper-casing done by the
            // quantity-change endpoints.
            var orderSn = requestData.OrderSn;
            // All goods numbers in this list are removed in one service call.
            var goodsSnList = requestData.SnList;


            // 查询本机订单
            var order19 = this.DbContext.AliveSaleOrder19.GetById(orderSn, DbContext.CurrRoleId);
            // A missing order19 ends the call with a message.
            if (order19 == null)
                return this.DyResultSuccess(message: "菜品数量修改失败!");


            ServiceResult result;

            // 减菜
            result = this.DbContext.PCAliveOrderGoods.BatchRemoveFromCartByOrder(order19, goodsSnList, DbContext.CurrentUser);

            // The service's DyData is returned unwrapped, as in the quantity endpoints.
            return new JsonResult(result.DyData);
        }

        /// <summary>
        /// 暂存制作列表
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SaveTempCookingList")]
        public async Task<IActionResult> SaveTempCookingList(SaveTempCookingListRequest requestData)
        {
            // The order number and the dish list are passed straight to OrderDishesService.
            var orderSn = requestData.OrderSn;
            var dishToTempCookingList = requestData.DishToTempCookingList;

            // The service result is serialized as the response without the ReturnSucces wrapper.
            return new JsonResult(this.DbContext.OrderDishesService.SaveTempCookingList(orderSn, dishToTempCookingList));
        }

        /// <summary>
        /// 菜品分组管理-操作
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.DishOperation")]
        public async Task<IActionResult> DishOperation(DishOperationRequest requestData)
        {
            // operationType selects one batch method below. operationID and toCopyOrMove are read
            // by only one branch each.
            var orderSn = requestData.OrderSn;
            var dishes = requestData.Dishes;
            var operationType = requestData.OperationType;
            var operationID = requestData.OperationID;
            var toCopyOrMove = requestData.ToCopyOrMove;

            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            this.DbContext.CurrentUser = this.CurrentUser;

            // The store id just set on DbContext scopes the order lookup.
            var roleId = this.DbContext.CurrRoleId;
            // The order is passed as loaded to every batch method, including when it is null.
            var order = this.DbContext.AliveSaleOrder19.GetById(orderSn, roleId);


            // This empty result is what the default branch returns, so an unknown operation type
            // answers with empty DyData.
            ServiceResult result = new ServiceResult();


            // Each MPosOperationType value maps to exactly one batch service method, except 点单备注,
            // which chains two.
            switch (operationType)
            {
                case MPosOperationType.删除:
                    result = this.DbContext.MPosOrderDishesServices.BatchDeleteDishes(dishes, order);
                    break;
                case MPosOperationType.赠菜:
                    result = this.DbContext.MPosOrderDishesServices.BatchHandselDishes(dishes, order);
                    break;
                case MPosOperationType.拆分:
                    result = this.DbContext.MPosOrderDishesServices.BatchSplitDishes(dishes, order);
                    break;
                case MPosOperationType.转菜:
                    // Only the transfer branch passes toCopyOrMove, which decides the target of
                    // the copy or move.
                    result = this.DbContext.MPosOrderDishesServices.BatchTransferDishes(toCopyOrMove, dishes, order);
                    break;
                case MPosOperationType.改价:
                    // Only the price-change branch reads operationID. If it is null, Value throws
                    // InvalidOperationException.
                    result = this.DbContext.MPosOrderDishesServices.BatchSettingPrice(operationID.Value, dishes, order);
                    break;
                case MPosOperationType.退菜:
                    result = this.DbContext.MPosOrderDishesServices.BatchRefundDishes(dishes, order);
                    break;
                case MPosOperationType.起菜:
                    result = this.DbContext.MPosOrderDishesServices.BatchRaisingDishes(dishes, order);
                    break;
                case MPosOperationType.催菜:
                    result = this.DbContext.MPosOrderDishesServices.BatchUrgeCookDish(dishes, order);
                    break;
                case MPosOperationType.备注:
                    // 备注 and 点单备注 call the same BatchRemarkDishes method.
                    result = this.DbContext.MPosOrderDishesServices.BatchRemarkDishes(dishes, order);
                    break;
                case MPosOperationType.取备注:
                    result = this.DbContext.MPosOrderDishesServices.BatchCancelRemarkDishes(dishes, order);
                    break;
                case MPosOperationType.点单备注:
                    result = this.DbContext.MPosOrderDishesServices.BatchRemarkDishes(dishes, order);
                    // If the dish remarks fail, the switch ends and that failing result is
                    // returned. OrderingRemarks runs only after a successful first step.
                    if (result.Success == false)
                        break;

                    // After success, the order-level remark result replaces the dish remark result
                    // in the response.
                    result = this.DbContext.MPosOrderDishesServices.OrderingRemarks(dishes, order);
                    break;
                default:
                    // Unknown types return immediately with the empty initial result.
                    return new JsonResult(result.DyData);
            }


            // Whatever the chosen batch method returned is sent back through DyData.
            return new JsonResult(result.DyData);
        }


        /// <summary>
        /// 订单操作-督单、全单送出
        /// </summary>
        [Api("DALLALIN.MPOS.OrderOperation")]
        public async Task<IActionResult> OrderOperation(OrderOperationRequest requestData)
        {
            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            this.DbContext.CurrentUser = this.CurrentUser;


            // The order number is used for the lookup here and again by the whole-order services
            // below.
            var orderSn = requestData.OrderSn;
            var roleId = this.DbContext.CurrRoleId;


            var order = this.DbContext.AliveSaleOrder19.GetById(orderSn, roleId);
            // A missing order19 ends the call with a message.
            if (order == null)
                return new JsonResult(this.ReturnSucces(message: "订单信息不存在!"));


            #region 逻辑验证
            // Only orders whose TableInfo22 status equals 已点菜 can be supervised or sent out. Any
            // other status returns a message with no change.
            if (order.OrderData.TableInfo22.OrderStatus != (int)OrderStatus.已点菜)
                return new JsonResult(this.ReturnSucces(message: "订单不在点菜状态，无需操作!"));
            #endregion


            var operationType = requestData.OperationType;


            #region 整单操作
            // The two supported operation types each call one whole-order service with
            // this.CurrentUser.
            switch (operationType)
            {
                case OrderOperationType.督单:
                    this.DbContext.MPosOrderDishesServices.SuperviseAllDish(orderSn, this.CurrentUser);
                    break;
                case OrderOperationType.全单送出:
                    this.DbContext.MPosOrderDishesServices.PresentAllDish(orderSn, this.CurrentUser);
                    break;
                default:
                    // Any other operation type does nothing, yet the success reply below is still
                    // returned.
                    break;
            }
            #endregion

            // The reply reports success without reading any result from the services.
            return new JsonResult(this.DyResultSuccess("操作成功"));
        }


        /// <summary>
        /// 准备金额相关
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.PrepareAmount")]
        public async Task<IActionResult> PrepareAmount(PrepareAmountRequest requestData)
        {
            var orderSn = requestData.OrderSn;
            this.DbContext.CurrentUser = this.CurrentUser;
            // The user and store are set before MPosServices is built and used.
            this.DbContext.CurrRoleId = this.CurrRoleId;


            // The client IP and the terminal serial select this device's module and printer
            // configs.
            var ip = this.HttpContext.GetClientIp();


            var mposService = new MPosServices(this.DbContext, this.CurrLoginToken);


            // 相关模块配置
            var deviceConfigs = mposService.GetConfigs(ip, this.CurrTerminalSn);

            // 打印机列表
            var printerConfigs = mposService.GetReceiptPrinterConfig(ip, this.CurrTerminalSn);

            // 订单
            var order19 = this.DbContext.AliveSaleOrder19.GetById(orderSn, this.CurrRoleId);


            // The order must exist and have a non-empty OrderCarts list. Any null along the chain
            // or an empty list gives a failure reply before the drawer is opened.
            if (
                order19 == null
                || order19.OrderData == null
                || order19.OrderData.OrderCarts == null
                || order19.OrderData.OrderCarts.Count == 0
                    )
            {
                // Unlike many handlers here, this path uses ReturnFailed.
                return new JsonResult(this.ReturnFailed(message: "订单信息异常!"));
            }


            #region 开启钱箱
            // The cash drawer is opened through the configured printers once the order passes the
            // check, before any amount is computed.
            PrinterServices.OpenMoneyBoxByConfigs(deviceConfigs, printerConfigs);
            #endregion


            #region 格式化模板数据
            // A local function builds the template. It captures order19 from the outer scope and
            // runs only when the reply is built.
            MPosPrepareAmountTemplateModel formatTemplateMode()
            {
                // The full-reduction amount is shown as CouponSupported.
                var activeCoupon1 = order19.GetAfterFullReduceAmount();
                // The discount amount is taken with withChange set to false and shown as
                // CouponDiscount.
                var activeCoupon2 = order19.GetAfterDiscountAmount(withChange: false);

                // The third-party coupon is fixed at the int 0 and member points at 0 in the model
                // below.
                var thirdCoupon = 0;

                // Price comes from GetActualSalesPrice and PayablePrice from GetPayablePrice. The
                // template does not compute them from the coupon fields.
                return new MPosPrepareAmountTemplateModel
                {
                    Price = order19.GetActualSalesPrice(),

                    CouponSupported = activeCoupon1,  // 优惠券满减金额
                    CouponDiscount = activeCoupon2,  // 优惠券折扣金额

                    OtherDiscount = thirdCoupon,  // 第三方优惠券
                    MemberPoints = 0,   // 会员积分抵扣

                    PayablePrice = order19.GetPayablePrice()
                };
            }
            #endregion


            // The template model is built at this point and sent as the data.
            return new JsonResult(this.ReturnSucces(message: "获取成功", dynamicData: formatTemplateMode()));
        }


        /// <summary>
        /// 退款前获取相关退款金额
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.RefundPrepareAmount")]
        public async Task<IActionResult> RefundPrepareAmount(MPosRefundPrepareAmountRequest requestData)
        {
            var orderSn = requestData.OrderSn;
            this.DbContext.CurrentUser = this.CurrentUser;
            // The store id here also scopes the order lookup.
            this.DbContext.CurrRoleId = this.CurrRoleId;


            // The order is looked up by order number. SnackRefundPrepareAmount builds the same
            // figures from a task id instead.
            var order19 = this.DbContext.AliveSaleOrder19.GetById(orderSn, this.DbContext.CurrRoleId);


            #region 三方优惠券
            //列表中不需要展示 整单退上面计算未使用
            var merchantOrder = order19.GetMerchantOrder(CompanyType.天虹);
            #endregion

            #region 订单数据
            // OtherDiscount adds up the merchant order's coupon amounts, for example 5 and 10 give
            // 15. It falls back to 0 when the merchant order or its coupon list is null. The two
            // coupon fields and member points are fixed at 0.
            var pack = new
            {
                MemberConsumption = order19.GetMemberConsumptionPrice(),     // 会员消费
                DiscountTotal = order19.GetOrderDiscountAmount(),          // 折扣
                StoreCardConsumption = order19.GetStoredConsumptionPrice(),  // 储值卡消费
                             
                CouponSupported = 0,                                        // 优惠券
                CouponDiscount = 0,
                OtherDiscount = merchantOrder?.OrderCoupon?.Sum(x => x.GetAmount()) ?? 0,
                MemberPoints = 0,   // 会员积分抵扣
                
                PayMoney = order19.GetActualSalesPrice(),    //实际支付金额(微信、支付宝、现金字段合）
            };
            #endregion


            // The anonymous object is returned as data with the field names shown.
            return new JsonResult(this.ReturnSucces(message: "获取成功", dynamicData: pack));
        }


        /// <summary>
        /// 智打审核退款-获取退款信息
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SnackRefundPrepareAmount")]
        public async Task<IActionResult> SnackRefundPrepareAmount(MPosSnackRefundPrepareAmountRequest requestData)
        {
            var taskId = requestData.TaskId;
            this.DbContext.CurrentUser = this.CurrentUser;
            this.DbContext.CurrRoleId = this.CurrRoleId;
            // The order is found by task id rather than order number. Everything after this
            // mirrors RefundPrepareAmount.
            var order19 = this.DbContext.AliveSaleOrder19.GetByTaskId(taskId, this.DbContext.CurrRoleId);


            #region 三方优惠券
            //列表中不需要展示 整单退上面计算未使用
            var merchantOrder = order19.GetMerchantOrder(CompanyType.天虹);
            #endregion

            #region 订单数据
            // Same figures as RefundPrepareAmount. OtherDiscount sums the merchant coupon amounts
            // and defaults to 0 when either level is null.
            var pack = new
            {
                MemberConsumption = order19.GetMemberConsumptionPrice(),     // 会员消费
                DiscountTotal = order19.GetOrderDiscountAmount(),          // 折扣
                StoreCardConsumption = order19.GetStoredConsumptionPrice(),  // 储值卡消费

                CouponSupported = 0,                                        // 优惠券
                CouponDiscount = 0,
                OtherDiscount = merchantOrder?.OrderCoupon?.Sum(x => x.GetAmount()) ?? 0,
                MemberPoints = 0,   // 会员积分抵扣

                PayMoney = order19.GetActualSalesPrice(),    //实际支付金额(微信、支付宝、现金字段合）
            };
            #endregion


            // Returned as data in the same shape as the non-snack variant.
            return new JsonResult(this.ReturnSucces(message: "获取成功", dynamicData: pack));
        }

        /// <summary>
        /// 收款/次卡/储值卡退款
        /// </summary>
        [Api("DALLALIN.MPOS.DepositRefund")]
        public async Task<IActionResult> DepositRefund(MPosDepositRefundRequest requestData)
        {
            var orderSn = requestData.OrderSn;
            // Here the user and store go to the service's own Mposxxx properties instead of the
            // DbContext, and the refund reads them from there.
            var mposService = new MPosServices(this.DbContext, this.CurrLoginToken)
            {
                MposCurrentUser = this.CurrentUser,
                MposCurrRoleId = this.CurrRoleId,
            };

            // The service's refund result is serialized directly as the response.
            return new JsonResult(mposService.Refund(orderSn));
        }


        /// <summary>
        /// 消费预约 托管消费 设置栏目号
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.ConsumptionScanPay")]
        public async Task<IActionResult> ConsumptionScanPay(ConsumptionScanPayRequest requestData)
        {
            // orderCode, xId and the hashed form of orderCode are three alternative keys for
            // finding the local reservation.
            var orderCode = requestData.OrderCode;
            var xId = requestData.XId;
            var keyIndex = requestData.KeyIndex;
            // salesMode is written into the reservation's order data only on the redemption path.
            var salesMode = requestData.SalesMode;

            this.DbContext.CurrentUser = this.CurrentUser;
            this.DbContext.CurrRoleId = this.CurrRoleId;


            var connectEnterpriseId = this.DbContext.GlobalParameter23.GetConnectEnterpriseId();
            // This client is used only on the redemption path, to post the column assignment after
            // validation. Get receives the credential method itself, not a value.
            var mposClient = new Restaurant.Core.Services.Client.MPosClient()
            {
                ApiUrl = this.DbContext.GlobalParameter23.GetMpAddress(),
                EnterpriseId = connectEnterpriseId,
                Get = RoleInfoManage.GetCookieFromRoleAesCrendential,
            };


            #region  查询本机预约
            // A hashed form of orderCode, made with the numeric argument shown, is matched against
            // LabelAfterMD51 as the third key.
            var labelAfterMd51 = StringHelper.LabelAfterMD5(orderCode, 623352);
            // A reservation matching any one of the three keys is selected.
            var reservationId = this.DbContext.LocalHotelBooking24.GetByWhere(x => x.WxCode == orderCode || x.YId == xId || x.LabelAfterMD51 == labelAfterMd51);
            var localReservation = this.DbContext.LocalHotelBooking24.GetById(reservationId);
            // The null check on the loaded record comes first. Its message says the local
            // reservation does not exist.
            if (localReservation == null)
                return new JsonResult(this.ReturnSucces(message: "本机预约信息不存在!"));
            // A non-positive id gives a separate message.
            if (reservationId <= 0)
                return new JsonResult(this.ReturnSucces(message: "暂无预约信息!"));
            #endregion


            #region 验证本机预约

            // The reservation's OrderData JSON holds the IsRefund flag that decides between
            // redeeming and refunding below.
            var orderDataModel = JsonConvert.DeserializeObject<LocalHotelBookingDataModel>(localReservation.OrderData);

            var initValue = KeyIndex.DialogCurrentMpModeInitValue(keyIndex);
            // The key index is turned into an int column number. It is compared with the remote
            // ResID and later stored on the reservation.
            var keyInt = Convert.ToInt32(initValue);

            #region 验证托管服务费使用日期
            // Remote validation runs only on the redemption path. Refund reservations skip
            // straight to the refund call.
            if (orderDataModel.IsRefund == false)
            {
                var connectEnterpriseId2 = this.DbContext.GlobalParameter23.GetConnectEnterpriseId();
                // This hotel client uses the Mp address, the same as the MPos client above.
                var hotelClient = new Restaurant.Hotel.Client.HotelClient()
                {
                    ApiUrl = this.DbContext.GlobalParameter23.GetMpAddress(),
                    EnterpriseId = connectEnterpriseId2,
                    Get = RoleInfoManage.GetCookieFromRoleAesCrendential,
                };


                // Looks up the trust record by the reservation's id card and room code. A null
                // response skips all remote checks, including PostAssign.
                var value = hotelClient.GetAppTrust(localReservation.HotelIdCard, localReservation.HotelRoomCode);
                if (value != null)
                {
                    // A non-zero code returns the remote message to the caller and stops.
                    if (value.code != 0)
                    {
                        return new JsonResult(this.ReturnSucces(message: value.msg.ToString()));
                    }

                    // The payload is read as a JObject, so the field names below must match the
                    // remote response.
                    var data = value.data as Newtonsoft.Json.Linq.JObject;

                    var resDateTime = data.Value<string>("ResDateTime");
                    // ResDateTime is parsed with Convert.ToDateTime under the current culture.
                    var resTime = Convert.ToDateTime(resDateTime);

                    // The comparison is exact against today's midnight. A parsed value carrying
                    // any time of day other than midnight does not match.
                    if (resTime != DateTime.Today)
                        return new JsonResult(this.ReturnSucces(message: "所选日期与服务费使用日期不一致"));

                    var resId = data.Value<long>("ResID");    
                    var resReservationId = data.Value<long>("ResReservationID");    
                    // Both the column number and the stored reservation id must match the remote
                    // ResID and ResReservationID. Otherwise the call stops with an error message.
                    if (keyInt != resId || localReservation.ResReservationId != resReservationId)
                    {
                        return new JsonResult(this.ReturnSucces(message: "酒店房间信息异常，请联系工作人员"));
                    }

                    // The column assignment is posted to the remote service only after every check
                    // above has passed.
                    mposClient.PostAssign(keyInt, localReservation.ResReservationId);
                }
            }
            #endregion

            #endregion


            #region 核销/退款
            var ip = this.HttpContext.GetClientIp();
            var terminalSn = this.CurrTerminalSn;
            // The device config for this IP and terminal gives the printer MAC placed in the
            // redemption reply.
            var configs = this.DbContext.MPosClient663.Get(ip, terminalSn);

            // 核销
            if (orderDataModel.IsRefund == false)
            {
                // The sales mode from the request is stored, and the id card and room code are
                // blanked before the model is written back into the reservation.
                orderDataModel.SalesMode = salesMode;
                orderDataModel.IdCardSn = "";
                orderDataModel.RoomCode = "";

                // Receipt data is fetched by the order data's LabelAfterMd1 value before the
                // reservation is rewritten.
                var orderInfo = this.DbContext.PrintPrepareRepository.GetReservationPaymentReceiptInfo(orderDataModel.LabelAfterMd1);

                // 设置栏目号
                localReservation.KeyIndex = keyInt;
                // The key index is set first and the reshaped order data is then serialized back,
                // so both are saved together by T1 below.
                localReservation.OrderData = JsonConvert.SerializeObject(orderDataModel);


                // 滚动记录表
                var rollingService = new RollingRecordService(this.DbContext);
                // Two delegates are given to the work queue. T1 rewrites the reservation record
                // and T2 updates the rolling record for its SkId. Run starts them.
                var dataArray = new ParallelWorkQueue<long, bool>();

                // T1 force-updates the reservation record that now holds the new KeyIndex and
                // OrderData.
                dataArray.T1 = () =>
                {
                    // 滚动正常会不使用按键定位
                    this.DbContext.LocalHotelBooking24.JsonRecordForceUpdateResult(localReservation);
                    return true;
                };

                // T2 updates the rolling record with calcRollingTimes and fromXP set to true, at
                // the 托管位置.Sk position.
                dataArray.T2 = () =>
                {
                    return rollingService.JsonRecordHotelForceUpdate(localReservation.SkId, XUser.托管位置.Sk, calcRollingTimes: true, fromXP: true);
                };


                var ss = dataArray.Run(out var ssid);

                // The receipt is formatted with template model 43, the same model id
                // ReprintDepositReceipt uses for deposit receipts.
                var data2 = new
                {
                    Data = new
                    {
                        receiptInfo = this.GetPrintData(modelId: 43, jObjectData: orderInfo),
                    }
                };

                // The printer MAC is wrapped in square brackets, so a value M becomes "[M]". Scene
                // 5 is the same value other handlers here return.
                return new JsonResult(this.ReturnSucces(message: "核销成功!", dynamicData: new
                {
                    Printer = $"[{configs.deviceMac.Mac223Value}]",
                    Data = data2.Data,
                    Scene = 5
                }));
            }
            else
            {
                // 退款
                var result = this.DbContext.HotelBooking24.RefundReservation(reservationId, out var errorCode);
                // On refund failure the service message is returned. On success, control reaches
                // the empty-message reply at the end.
                if (result.Success == false)
                    return new JsonResult(this.ReturnSucces(message: result.Message));
            }
            #endregion

            // Reached only after a successful refund, with an empty message.
            return new JsonResult(this.ReturnSucces(message: ""));
        }

        /// <summary>
        /// 退款前查询
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.ConsumptionScanPayQuery")]
        public async Task<IActionResult> ConsumptionScanPayQuery(ConsumptionScanPayQueryRequest requestData)
        {
            // code1 is treated as a key index, both for the room number lookup and for finding the
            // reservation.
            var code1 = requestData.Code1;

            this.DbContext.CurrentUser = this.CurrentUser;
            this.DbContext.CurrRoleId = this.CurrRoleId;


            #region  托管完成测试

            // The registration code and room code go into the table info that builds the ticket
            // URL. The company code is returned as MpCorpId.
            var regCode = this.DbContext.GlobalParameter23.GetRegCode();
            var corpId = this.DbContext.GlobalParameter23.GetCompanyCode();  // 企业代码
            // The room number is looked up from the key index before the reservation itself is
            // found.
            var roomCode = this.DbContext.HotelBooking24.GetRoomNoByKeyIndex(code1);
            #endregion


            #region  查询本机预约
            // 核销/消费
            var reservationId = this.DbContext.LocalHotelBooking24.GetByWhere(x => x.KeyIndex == code1);
            // Here the reservation is matched only by KeyIndex, the column number stored by
            // ConsumptionScanPay.
            var localReservation = this.DbContext.LocalHotelBooking24.GetById(reservationId);
            // A missing record ends the call with a message before the id check.
            if (localReservation == null)
                return new JsonResult(this.ReturnSucces(message: "本机预约信息不存在!"));


            // A non-positive id gives the no-reservation message.
            if (reservationId <= 0)
                return new JsonResult(this.ReturnSucces(message: "暂无预约信息!"));
            #endregion


            #region 验证本机预约

            // The reservation's IsRefund flag splits validation and reply into redeem and refund
            // paths.
            var orderDataModel = JsonConvert.DeserializeObject<LocalHotelBookingDataModel>(localReservation.OrderData);


            // This query repeats the date check from ConsumptionScanPay, but compares neither
            // ResID nor the reservation id and posts no column assignment.
            if (orderDataModel.IsRefund == false)
            {
                #region 验证托管服务费使用日期
                var connectEnterpriseId2 = this.DbContext.GlobalParameter23.GetConnectEnterpriseId();
                var hotelClient = new Restaurant.Hotel.Client.HotelClient()
                {
                    ApiUrl = this.DbContext.GlobalParameter23.GetMpAddress(),
                    EnterpriseId = connectEnterpriseId2,
                    Get = RoleInfoManage.GetCookieFromRoleAesCrendential,
                };

                // A null trust response skips the date check and continues.
                var value = hotelClient.GetAppTrust(localReservation.HotelIdCard, localReservation.HotelRoomCode);
                if (value != null)
                {
                    // A non-zero remote code returns the remote message.
                    if (value.code != 0)
                    {
                        return new JsonResult(this.ReturnSucces(message: value.msg.ToString()));
                    }

                    var data = value.data as Newtonsoft.Json.Linq.JObject;

                    var resDateTime = data.Value<string>("ResDateTime");
                    // Parsed with Convert.ToDateTime, as in ConsumptionScanPay.
                    var resTime = Convert.ToDateTime(resDateTime);

                    // Must equal DateTime.Today exactly, so any non-midnight time fails.
                    if (resTime != DateTime.Today)
                        return new JsonResult(this.ReturnSucces(message: "所选日期与服务费使用日期不一致"));
                }
                #endregion
            }

            #endregion


            #region 模板数据

            // 核销
            if (orderDataModel.IsRefund == false)
            {
              
                var connectEnterpriseId3 = this.DbContext.GlobalParameter23.GetConnectEnterpriseId();
                // This client uses the web address rather than the Mp address. It is used only to
                // get the ticket host.
                var webClient = new Restaurant.Hotel.Client.HotelClient()
                {
                    ApiUrl = this.DbContext.GlobalParameter23.GetWebAddress(),
                    EnterpriseId = connectEnterpriseId3,
                    Get = RoleInfoManage.GetCookieFromRoleAesCrendential,
                };

                // 地址
                string generateTicket = "";

                // 门店地址
                var value = webClient.GenerateTicket(localReservation.YId);
                if (value != null)
                {
                    if (value.code != 0)
                    {
                        // A non-zero code returns the remote message and stops.
                        return new JsonResult(this.ReturnSucces(message: value.msg.ToString()));
                    }

                    var data = value.data as Newtonsoft.Json.Linq.JObject;

                    // The address field of the payload becomes the host part of the ticket URL.
                    generateTicket = data.Value<string>("address");
                }

                // Builds the table info from the reservation id, YId, the 手牌 table type, the
                // registration code and the room code. Its key/value pairs become the query string
                // below.
                var currTable = localReservation.ResReservationId.ToTableInfo(
                    localReservation.YId,   // Id
                    TableType.手牌,          // OrderType
                    regCode,
                    roomCode
                );


                // 滚动记录表
                var rollingService = new RollingRecordService(this.DbContext);
                // Same two-step update as in ConsumptionScanPay: T1 rewrites the reservation and
                // T2 updates the rolling record for its SkId.
                var dataArray = new ParallelWorkQueue<long, bool>();

                // T1 force-updates the reservation record as loaded. This path has not changed
                // KeyIndex or OrderData.
                dataArray.T1 = () =>
                {
                    // 滚动正常会不使用按键定位
                    this.DbContext.LocalHotelBooking24.JsonRecordForceUpdateResult(localReservation);
                    return true;
                };

                // T2 uses the same flags as the redemption handler.
                dataArray.T2 = () =>
                {
                    return rollingService.JsonRecordHotelForceUpdate(localReservation.SkId, XUser.托管位置.Sk, calcRollingTimes: true, fromXP: true);
                };


                var ss = dataArray.Run(out var ssid);


                // 获取打印相关信息
                var orderInfo = this.DbContext.PrintPrepareRepository.GetReservationPaymentReceiptInfo(orderDataModel.LabelAfterMd1);

                var data2 = new
                {
                    Data = new
                    {
                        receiptInfo = this.GetPrintData(modelId: 43, jObjectData: orderInfo),

                        stbUrl = $"http://{generateTicket}?{string.Join("&", currTable.Select(kv => $"{kv.Key}={kv.Value}"))}",
                        qrData = currTable.GetPayTableNo()
                    }
                };


                var enterpriseId = this.DbContext.GlobalParameter23.GetEnterpriseId(); 
                // The special module config for this enterprise supplies the display time and the
                // login flag.
                var item = this.DbContext.GlobalSpeModularConfig73.GetById(enterpriseId);

                // ShowSceneTime multiplies HotelOrderClothesCount by 60, so 3 gives 180. WxLogin
                // is true only when HotelOrderClothesPay equals 1. DataForValidBalance lets the
                // client send back the same reservation keys.
                return new JsonResult(this.ReturnSucces(message: "核销成功!", dynamicData: new
                {
                    Scene = 5,
                    Data = data2.Data,
                    OrderCode = orderDataModel.LabelAfterMd1,
                    ShowSceneTime = item.HotelOrderClothesCount * 60,
                    WxLogin = item.HotelOrderClothesPay == 1,

                    DataForValidBalance = new
                    {
                        trusteeshipCode = orderDataModel.LabelAfterMd1,
                        KeyIndex = code1,
                        MpCorpId = corpId,
                        RoomCode = roomCode,
                        XId = localReservation.YId
                    }
                }));
            }
            else
            {
                // 退款
                var result = this.DbContext.HotelBooking24.RefundReservation(reservationId, out var errorCode);
                // On refund failure the service message is returned. Success falls through to the
                // empty-message reply.
                if (result.Success == false)
                    return new JsonResult(this.ReturnSucces(message: result.Message));
            }
            #endregion

            // Reached only after a successful refund.
            return new JsonResult(this.ReturnSucces(message: ""));
        }


        /// <summary>
        /// 第三方团购验证准备
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.ThirdGroupCouponPrepare")]
        public async Task<IActionResult> ThirdGroupCouponPrepare(ThirdGroupCouponPrepareRequest requestData)
        {
            // Returns an empty-message success without reading the request.
            return new JsonResult(this.ReturnSucces(message: ""));
        }


        /// <summary>
        /// 第三方团购验证
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.ThirdGroupCouponVerify")]
        public async Task<IActionResult> ThirdGroupCouponVerify(ThirdGroupCouponVerifyRequest requestData)
        {
            // Returns an empty-message success without reading the request.
            return new JsonResult(this.ReturnSucces(message: ""));
        }







        // deposit



        /// <summary>
        /// 获取储值单列表
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetDepositOrderList")]
        public async Task<IActionResult> GetDepositOrderList(DepositOrderListParamModel requestData)
        {
            this.DbContext.CurrentUser = this.CurrentUser;
            this.DbContext.CurrRoleId = this.CurrRoleId;


            // The plain LabelBefore is hashed into LabelAfterMD5 on the request before the query,
            // so the service filters on the hashed value.
            requestData.LabelAfterMD5 = requestData.LabelBefore.LabelAfterMD5();


            // A new operation service is created per request over the current DbContext.
            var service = new DepositOrderOperationService(this.DbContext);


            // The service result is passed through as data unchanged.
            var result = service.GetDepositOrderList(requestData);


            return new JsonResult(this.ReturnSucces(message: "操作成功", dynamicData: result));
        }

        /// <summary>
        /// 储值订单详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetDepositOrderDetail")]
        public async Task<IActionResult> GetDepositOrderDetail(long id)
        {
            this.DbContext.CurrentUser = this.CurrentUser;
            this.DbContext.CurrRoleId = this.CurrRoleId;


            // The same receipt info query is used by ReprintDepositReceipt.
            var result = this.DbContext.DepositOrderOperationRepository.GetReceiptInfo(id);
            // A null result gives the order-not-found message.
            if (result == null)
                return new JsonResult(this.ReturnSucces(message: "订单不存在!"));


            // The receipt info itself is the detail returned.
            return new JsonResult(this.ReturnSucces(message: "获取成功!", dynamicData: result));
        }

        /// <summary>
        /// 储值订单——退款
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.RefundDepositOrder")]
        public async Task<IActionResult> RefundDepositOrder(DepositOrderRefundParamModel requestData)
        {
            this.DbContext.CurrentUser = this.CurrentUser;
            this.DbContext.CurrRoleId = this.CurrRoleId;


            var service = new DepositOrderOperationService(this.DbContext);

            // Nothing is read from this call. The success message is sent whenever it returns, and
            // an exception from the service propagates instead.
            service.RefundDepositOrder(requestData);


            // Success reply with no data.
            return new JsonResult(this.ReturnSucces(message: "退款成功"));
        }

        /// <summary>
        /// 储值订单——档位/金额转移
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.TransferDeposit")]
        public async Task<IActionResult> TransferDeposit(DepositOrderTransferParamModel requestData)
        {
            this.DbContext.CurrentUser = this.CurrentUser;
            this.DbContext.CurrRoleId = this.CurrRoleId;


            var service = new DepositOrderOperationService(this.DbContext);

            // As with refund, the call's outcome is not inspected before replying.
            service.TransferDeposit(requestData);


            return new JsonResult(this.ReturnSucces(message: "转移成功"));
        }

        /// <summary>
        /// 储值订单——创建
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.CreateDeposit")]
        public async Task<IActionResult> CreateDeposit(DepositOrderCreateModel requestData)
        {
            this.DbContext.CurrentUser = this.CurrentUser;
            this.DbContext.CurrRoleId = this.CurrRoleId;


            var service = new DepositOrderOperationService(this.DbContext);

            // No result is inspected. The reply carries null data.
            service.CreateDeposit(requestData);


            return new JsonResult(this.ReturnSucces(message: "开单成功", dynamicData: null));
        }

        /// <summary>
        /// MPOS 次卡消费  储值消费
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.CreateConsumptionDeposit")]
        public async Task<IActionResult> CreateConsumptionDeposit(MPosCreateConsumptionDepositRequest requestData)
        {
            var code1 = requestData.Code1;
            var code2 = requestData.Code2;
            // The order object comes from the request body and is passed to the service as is.
            var order19 = requestData.Order;


            this.DbContext.CurrentUser = this.CurrentUser;
            this.DbContext.CurrRoleId = this.CurrRoleId;


            // The card type is identified from code1 through the DbContext's service instance. The
            // consumption is then done by a fresh instance.
            var cardNoType = this.DbContext.DepositOrderOperationService.IdentifyCard(code1);


            var service = new DepositOrderOperationService(this.DbContext);
            // Both codes, the card type, the order and the login token are handed to the service.
            service.CreateConsumptionDeposit(cardNoType, code1, code2, order19, this.CurrLoginToken);


            // The reply has fixed values, Scene 5 and accentCode 200, independent of the service
            // call.
            return new JsonResult(this.ReturnSucces(message: "获取成功", dynamicData: new
            {
                Data = new
                {
                    Scene = 5,
                    accentCode = 200
                }
            }));
        }



        /// <summary>
        /// 重打印储值单
        /// </summary>
        /// <param name="id">储值单id</param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.ReprintDepositReceipt")]
        public async Task<IActionResult> ReprintDepositReceipt(long id)
        {
            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            this.DbContext.CurrentUser = this.CurrentUser;

            // A null receipt info returns a message and prints nothing.
            var orderInfo = this.DbContext.DepositOrderOperationRepository.GetReceiptInfo(id);
            if (orderInfo == null)
                return new JsonResult(this.ReturnSucces(message: "订单不存在"));


            #region 打印三联小票
            var ip = this.HttpContext.GetClientIp();
            var mposService = new MPosServices(this.DbContext, this.CurrLoginToken);

            // Printer configs come from this device's IP and terminal serial.
            var printerConfigs = mposService.GetReceiptPrinterConfig(ip, this.CurrTerminalSn);


            var receipt14s = new List<Receipt14>();
            // Only auto-reprint printers get a copy. With none, the pack below is built from an
            // empty array.
            var printers = printerConfigs.FindAll(x => x.IsAutoReprint == true);
            foreach (var item in printers)
            {
                Receipt14 receipt14;

                // Each printer's Data is read as a PrintSettingModel to decide how its receipt is
                // built.
                var settingModel = JsonConvert.DeserializeObject<PrintSettingModel>(item.Data.ToJsonString());
                // Type 1 printers use the zone template from MPosSkXq53 and are skipped when it
                // returns null. Other types use GetPrintData with model 43. With two printers, one
                // Type 1 lacking a template, the pack holds one receipt.
                if (settingModel.Type == 1)
                {
                    receipt14 = this.DbContext.MPosSkXq53.Get(model: 43, zoneId: settingModel.ZoneId, jObjectData: orderInfo);
                    if (receipt14 == null) continue;
                }
                else
                {
                    receipt14 = this.GetPrintData(modelId: 43, jObjectData: orderInfo);
                }

                receipt14s.Add(receipt14);
            }

            // One receipt object carries all per-printer receipts through Set2, tagged with the
            // MPos-rePrintManyBill type.
            var pack = new Receipt14() { };

            pack.Set2(receipt14s.ToArray());
            pack.Type = "MPos-rePrintManyBill";
            #endregion


            // The combined receipt is returned under Data.
            return new JsonResult(this.ReturnSucces(message: "重打印成功!", dynamicData: new
            {
                Data = pack
            }));
        }

        /// <summary>
        /// MPOS 储值单-》购买(自动创建储值单)
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.DepositPayWithCreate")]
        public async Task<IActionResult> DepositPayWithCreate(MPosDepositPayWithCreateRequest requestData)
        {
            var action = requestData.Action;
            var code1 = requestData.Code1;
            var code2 = requestData.Code2;
            // The order info is read from the request, but neither branch below uses it.
            var orderInfo = requestData.Order;


            this.DbContext.CurrentUser = this.CurrentUser;
            this.DbContext.CurrRoleId = this.CurrRoleId;


            var ip = this.HttpContext.GetClientIp();
            var clientId = XUser.TradeClientId;
            // The device config is looked up with the trade client id instead of the terminal
            // serial. Its MAC value goes into both replies.
            var dbMPos = this.DbContext.MPosClient663.Get(ip, clientId).deviceMac.Mac223Value;


            #region  储值卡消费
            // The depositPay action needs both codes to be non-blank to take this branch.
            if (!string.IsNullOrWhiteSpace(code1) && !string.IsNullOrWhiteSpace(code2) && action == "depositPay")
            {
                return new JsonResult(this.ReturnSucces(message: "获取成功", dynamicData: new
                {
                    Data = new
                    {
                        Printer = dbMPos,
                        Scene = 5,
                        consumptionData = new
                        {
                            code1,
                            code2,

                            Receipt15 = new object { }
                        },
                        depositData = new
                        {
                            code1,
                            code2,

                            Receipt15 = new object { }
                        },
                    }
                }));
            }
            #endregion


            #region 储值单购买
            // Any other action takes this branch. Both branches build the same reply shape, with
            // the codes echoed and empty Receipt15 objects.
            if (action != "depositPay")
            {
                return new JsonResult(this.ReturnSucces(message: "获取成功", dynamicData: new
                {
                    Data = new
                    {
                        Printer = dbMPos,
                        Scene = 5,
                        consumptionData = new
                        {
                            code1,
                            code2,

                            Receipt15 = new object { }
                        },
                        depositData = new
                        {
                            code1,
                            code2,

                            Receipt15 = new object { }
                        },
                    }
                }));
            }
            #endregion


            // Reached only when the action is depositPay and a code is blank. For example, code2
            // "" gives this data-less reply.
            return new JsonResult(this.ReturnSucces(message: "获取成功"));
        }

        /// <summary>
        /// 储值单次数消费
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.UseDeposit")]
        public async Task<IActionResult> UseDeposit(MPosUseDepositRequest requestData)
        {
            var code1 = requestData.Code1;
            var code2 = requestData.Code2;
            var id = requestData.Id;
            var orderSn = requestData.OrderSn;
            var prWares = requestData.PrWares;
            var amount = requestData.Amount;
            // The effect date, goods, amount and ids are passed to the service unchanged.
            var effectDate = requestData.EffectDate;


            this.DbContext.CurrentUser = this.CurrentUser;
            this.DbContext.CurrRoleId = this.CurrRoleId;


            // Only code1 decides the card type. code2 is not passed to the service.
            var cardNoType = this.DbContext.DepositOrderOperationService.IdentifyCard(code1);


            var service = new DepositOrderOperationService(this.DbContext);
            // The service returns a result and a code as a tuple. Only the result decides the next
            // step.
            var (result_deposit, code) = service.UseDeposit(cardNoType, id, orderSn, amount, prWares, effectDate);

            // A null or failed result is returned inside a success wrapper as data, so the client
            // has to check its Success field.
            if (result_deposit == null || result_deposit.Success == false)
                return new JsonResult(this.ReturnSucces(message: "获取成功", dynamicData: result_deposit));


            // 更新
            service.UseDepositReceipt(result_deposit);


            // After UseDepositReceipt has run on the successful result, fixed Scene 5 and
            // accentCode 200 are returned.
            return new JsonResult(this.ReturnSucces(message: "获取成功", dynamicData: new
            {
                Data = new
                {
                    Scene = 5,
                    accentCode = 200
                }
            }));
        }


        /// <summary>
        /// 储值单储值金额全额退款
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.DepositFullRefund")]
        public async Task<IActionResult> DepositFullRefund(MPosDepositFullRefundRequest requestData)
        {
            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            this.DbContext.CurrentUser = this.CurrentUser;

            var service = new DepositOrderOperationService(this.DbContext);

            // 卡类型，所属卡信息
            var depositId = requestData.Id;
            // Here the card type is identified from the deposit order id rather than from a card
            // code.
            var cardNoType = this.DbContext.DepositOrderOperationService.IdentifyCard(depositId);


            // 退款申请
            service.ApplyForRefundDeposit(cardNoType, requestData.Id, requestData.RefundMoney, requestData.RefundSalePrice);


            // The reply says the refund was applied for and awaits review. It does not say the
            // refund was paid.
            return new JsonResult(this.ReturnSucces(message: "退款申请成功, 请审核"));
        }



        /// <summary>
        /// MPOS 储值单->使用
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.DepositChangeConsumption")]
        public async Task<IActionResult> DepositChangeConsumption(MPosDepositChangeConsumptionRequest requestData)
        {
            // 当前门店ID
            this.DbContext.CurrRoleId = this.CurrRoleId;
            this.DbContext.CurrentUser = this.CurrentUser;


            var changeAmount = requestData.ChangeAmount;
            var consumptionData = requestData.ConsumptionData;
            var depositData = requestData.DepositData;
            var order19 = requestData.Order;


            // The card type comes from the deposit data's Code1, while the consumption codes are
            // passed separately below.
            var cardNoType = this.DbContext.DepositOrderOperationService.IdentifyCard(depositData.Code1);

            var service = new DepositOrderOperationService(this.DbContext);

            // The change amount, the consumption codes, the order and the full deposit data go to
            // the service in one call.
            service.DepositChangeConsumption(cardNoType, consumptionData.Code1, consumptionData.Code2, order19, changeAmount, depositData);


            // The reply has the same fixed Scene and accentCode as the other deposit consumption
            // endpoints.
            return new JsonResult(this.ReturnSucces(message: "获取成功", dynamicData: new
            {
                Data = new
                {
                    Scene = 5,
                    accentCode = 200
                }
            }));
        }



        /// <summary>
        /// 服务费操作
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.ServiceFeeOperation")]
        public async Task<IActionResult> ServiceFeeOperation(ServiceFeeOperationRequest requestData)
        {
            // The service is built with the login token. User and store are not set in this
            // handler.
            var service = new MPosServices(this.DbContext, this.CurrLoginToken);


            // 服务费开台后，存在未开单情况，进入点菜页添加费用-按钮调用
            if (requestData.ActionType == ServiceFeeActionType.开台后购买服务费)
            {
                // A service fee is bound only for the 开台后购买服务费 action type. Other action types
                // return success without doing anything.
                var result = service.BindServiceFee(requestData.Amount, requestData.OrderSn);
                // A failed binding returns the service message through ReturnFailed.
                if (result.Success == false)
                    return new JsonResult(this.ReturnFailed(result.Message));
            }

            // Reached after a successful binding or for any other action type.
            return new JsonResult(this.ReturnSucces(message: "操作成功."));
        }
    }
}
