/*
 * Serves the MPos endpoints for tables, members, coupons, credit customers, order history, snack
 * hang orders and adding dishes to an order. Most calls go straight on to OrderService,
 * MemberInfoService or ConsumptionService. Snack hang and take calls add a print step after a 200
 * result. That step catches its own exceptions, so a print failure never changes the result
 * returned. AddToShopCart starts pay-record handling in the background, then prints. If printing
 * does not succeed or throws, it queues the consumption id in PrintQueueManager for a later print.
 * The private helpers change lists of order items in place or build new packing-box child items.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Business.Bizs.Orders;
using DALLALIN.RMS.Business.Bizs.Orders.PrintQueue;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Managers;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.HttpClientService.InternalApi.GiftCard;
using DALLALIN.RMS.BusinessLogicCommon.Generate;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DbContent = DALLALIN.RMS.Common.Models.DbContent;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.Helpers;
using DALLALIN.RMS.Business.RedisService;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Manager;
using DALLALIN.RMS.Common.Service;
using ConsumptionOrderType = DALLALIN.RMS.BusinessLogicCommon.Enums.OrderType;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Core.Constants;
using DALLALIN.RMS.Models.Dtos.ApiRequests;
using DALLALIN.RMS.WinService.Core.Printer;
using DALLALIN.RMS.WinService.Cores.FormatPrinter;
using Console = System.Console;
using ConsumeLogic = DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Enums.ConsumeLogic;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// MPOS业务服务
    /// </summary>
    public partial class MPosService : BaseWebApiServiceFacade
    {
        #region 餐台相关提交接口

        /// <summary>
        /// 开台（实时桌台）
        /// </summary>
        public async Task<OpenTableResult> BookOpenTable(BookOpenTableRequest request)
        {
            // Passes the request on unchanged; the open-table result, including any failure, comes
            // from OrderService.
            return await OrderService.OpenTableForMPos(request);
        }

        #endregion

        #region 会员相关服务

        /// <summary>
        /// 会员查询（姓名，手机，会员卡，优惠券，二维码<消费码>）
        /// 搜索会员（多条件搜索，支持卡号、会员ID、手机号等）
        /// </summary>
        public async Task<List<CardVModel>> SearchMemberCard(SearchMemberCardRequest requestData)
        {
            // 参数验证
            if (requestData == null)
                return new List<CardVModel>();

            // ✅ 支持多种搜索条件的任意组合
            // 直接使用requestData进行搜索，无需强制要求特定字段
            return await MemberInfoService.SearchMemberCard(requestData);
        }

        /// <summary>
        /// 获取会员卡详情（会员基本信息）
        /// </summary>
        public async Task<CardDetailVModel> GetMemberCardById(long cardId)
        {
            // No lookup or check is done here, so an unknown cardId gets whatever
            // MemberInfoService returns for it.
            return await MemberInfoService.GetMemberCardById(cardId);
        }

        /// <summary>
        /// 获取会员标签列表
        /// </summary>
        public async Task<List<DropDownResponseVModel>> GetMemberTags()
        {
            return await MemberInfoService.GetMemberTagList();
        }

        /// <summary>
        /// 设置会员标签
        /// </summary>
        public async Task SaveMemberTags(long memberId, List<long> tagIds)
        {
            // The member id and tag id list go on as given; an empty or duplicate tag list is
            // handled, or not, by MemberInfoService.
            await MemberInfoService.SetMemberTags(memberId, tagIds);
        }

        /// <summary>
        /// 获取会员礼品卡列表
        /// </summary>
        public async Task<List<GiftCardVModel>> GetMemberGiftCards(QueryMemberGiftCardListParamModel requestData)
        {
            return await MemberInfoService.GetMemberGiftCardDetail(requestData);
        }

        /// <summary>
        /// 获取订单支付时的会员卡可用储值余额
        /// </summary>
        public async Task<decimal> GetCanUseBalanceForConsume(MPosCanUseBalanceRequest request)
        {
            // A new MemberCardPayService is built with a null argument on each call, so nothing is
            // shared between balance queries.
            var memberCardPayService = new MemberCardPayService(null);
            // Only an explicit true lets logic pay use present balance; any other flag value
            // passes false.
            return await memberCardPayService.GetCanUseBalanceForConsume(request.MemberId, request.LogicPayAmount,
                request.AllowLogicPayUsePresentBalance == true);
        }

        /// <summary>
        /// 会员卡支付前的检验
        /// </summary>
        /// <returns>成功返回使用的卡号</returns>
        public async Task<MPosCheckMemberCardPayResult> CheckMemberCardPay(MPosCheckMemberCardPayRequest request)
        {
            // Uses a fresh MemberCardPayService with a null argument, as the balance query does,
            // and returns its check result unchanged.
            var memberCardPayService = new MemberCardPayService(null);
            var result = await memberCardPayService.CheckMemberCardPay(request);
            return result;
        }

        /// <summary>
        /// 会员前台选用会员服务
        /// </summary>
        public async Task SetHasMemberChecked(MPosSetHasMemberCheckedRequest request)
        {
            // Copies the selected member's table, id, name, mobile and card id into a
            // MemberCheckModel; AcWork is fixed at 9 for every call, and LoginUserId goes in as a
            // separate argument.
            await MemberInfoService.MemberSelect(new MemberCheckModel
            {
                TableId = request.TableId,
                MemberId = request.MemberId,
                MemberName = request.MemberName,
                MemberMobile = request.MemberMobile,
                MemberCardId = request.MemberCardId,
                AcWork = 9
            }, request.LoginUserId);
        }

        /// <summary>
        /// 发送会员手机验证码
        /// </summary>
        public async Task<SendMemberVerifyCodeResult> SendMemberVerifyCode(SendMemberVerifyCodeRequest request)
        {
            // The verify-code calls all go through the OrderChangeService on ConsumptionService
            // and return its result as is.
            return await ConsumptionService.OrderChangeService.SendMemberVerifyCode(request);
        }

        /// <summary>
        /// 验证会员手机验证码
        /// </summary>
        public async Task<VerifyResult> ValidMemberVerifyCode(ValidMemberVerifyCodeRequest request)
        {
            return await ConsumptionService.OrderChangeService.ValidMemberVerifyCode(request);
        }

        /// <summary>
        /// 验证卡密码
        /// </summary>
        public async Task<VerifyResult> VerifyCardPwd(VerifyCardPwdRequest request)
        {
            return await ConsumptionService.OrderChangeService.VerifyCardPwd(request);
        }

        #endregion

        #region 优惠券服务

        /// <summary>
        /// 查询并存储优惠券
        /// </summary>
        public async Task<OrderLogicResult> QueryAndSaveCoupons(MPosQueryAndSaveCouponsRequest request)
        {
            // The coupon query also stores the coupons, and the caller receives the recalculated
            // order logic result.
            return await ConsumptionService.QueryAndSaveCoupons(request);
        }

        /// <summary>
        /// 使用优惠券
        /// </summary>
        public async Task UseCoupons(MPosUseCouponsRequest request)
        {
            await ConsumptionService.UseCoupons(request);
        }

        #endregion

        #region 挂账客户服务

        /// <summary>
        /// 挂账客户列表
        /// </summary>
        public async Task<GetCreditCustomerListResult> GetCreditCustomerList(GetCreditCustomerListRequest request)
        {
            // Returns OrderService's paged credit-customer result without any filtering here.
            return await OrderService.GetCreditCustomerList(request);
        }

        #endregion

        #region 历史订单相关接口

        /// <summary>
        /// 查询门店订单列表
        /// </summary>
        public async Task<ShopOrderListResult> QueryShopOrders(ShopOrderListRequest request)
        {
            // Paging and filters are applied by OrderService.QueryShopOrdersPaged; this method
            // adds nothing to them.
            return await OrderService.QueryShopOrdersPaged(request);
        }

        /// <summary>
        /// 订单操作日志查询
        /// </summary>
        public async Task<OrderOperationLogResult> QueryOrderOperationLogs(OrderOperationLogRequest request)
        {
            return await OrderService.QueryOrderOperationLogs(request);
        }

        /// <summary>
        /// 按打印时间范围查询打印单记录列表（用于补单功能）
        /// </summary>
        public async Task<PrintOrderRecordResult> GetPrintOrderRecordList(PrintOrderRecordRequest request)
        {
            // The print-time range in the request picks the records that RepairPrintOrderRecord
            // can later reprint.
            return await OrderService.GetPrintOrderRecordList(request);
        }

        /// <summary>
        /// 执行补单操作
        /// </summary>
        public async Task<RepairPrintRecordResult> RepairPrintOrderRecord(RepairPrintRecordRequest request)
        {
            // Writes the operate log before the reprint runs, so an entry exists even if the
            // reprint fails or throws. The shop id comes from SystemParam, not from the request,
            // and the request remark is used as the description.
            OperateLogManager.InsertOperateLogInstantlyOrInBatch(new OperateLogEntity()
            {
                CreateUid = request.OperateUserId,
                ShopId = SystemParam.RmsShopId,
                OperateType = AuthCodeEnum.AC_REPAIR_PRINT_ORDER,
                Desc = request.Remark
            });
            // The reprint result is returned as is; the log entry above is not updated from it.
            return await OrderService.RepairPrintOrderRecord(request);
        }

        /// <summary>
        /// 获取打印单记录Base64图片
        /// </summary>
        public async Task<PrintRecordImageResult> GetPrintRecordImageBase64(PrintRecordImageRequest request)
        {
            return await OrderService.GetPrintRecordImageBase64(request);
        }

        /// <summary>
        /// 按票据类型批量查询补单（进阶功能）
        /// </summary>
        public async Task<RepairPrintByTicketTypeResult> RepairPrintByTicketType(RepairPrintByTicketTypeRequest request)
        {
            // Logs the batch reprint under its own auth code before running it, in the same order
            // as the single reprint above.
            OperateLogManager.InsertOperateLogInstantlyOrInBatch(new OperateLogEntity()
            {
                CreateUid = request.OperateUserId,
                ShopId = SystemParam.RmsShopId,
                OperateType = AuthCodeEnum.AC_REPAIR_PRINT_BY_TICKET_TYPE,
                Desc = request.Remark
            });
            return await OrderService.RepairPrintByTicketType(request);
        }

        #endregion

        #region 订单逻辑服务

        /// <summary>
        /// 获取单号订单（当前餐台）
        /// </summary>
        public async Task<OrderLogicResult> GetOrderLogic(GetOrderLogicRequest request)
        {
            // Fetches the current order logic for the table in the request.
            return await OrderService.GetOrderLogic(request);
        }

        /// <summary>
        /// 获取订单明细（统一接口）
        /// </summary>
        public async Task<OrderLogicResult> GetOrderDetail(GetOrderDetailRequest request)
        {
            // 使用同步方式获取订单详情
            return OrderService.GetOrderDetail(request);
        }

        /// <summary>
        /// 查询当前餐台的闪吃订单
        /// </summary>
        public async Task<OrderLogicResult> GetCurrentSnackOrder(GetCurrentSnackOrderRequest request)
        {
            // Returns the table's current snack order from OrderService; nothing is added here.
            return await OrderService.GetCurrentSnackOrder(request);
        }

        #endregion

        #region 闪吃挂单服务

        /// <summary>
        /// 闪吃订单挂单
        /// </summary>
        public async Task<SnackHangOrderResponse> SnackHangOrder(SnackHangOrderRequest request)
        {
            // The hang result is what the caller always gets back; the print block below can only
            // log, never change it.
            var result = await OrderService.SnackHangOrder(request);

            // 🔥 闪吃挂单成功后立即打印条码（ticketType: 2）
            if (result.Result.Code == 200)
            {
                // Printing runs only after a 200 hang result, and any exception in it is logged
                // and swallowed.
                try
                {
                    // Reloads the order as a snack order with its items and gifts parsed, and with
                    // coupons, display info and extra pack skipped, so the ticket is built from
                    // stored data.
                    var orderDataResult = OrderService.GetOrderDetail(new GetOrderDetailRequest
                    {
                        OrderId = request.OrderId,
                        OrderType = ConsumptionOrderType.SnackOrder,
                        IsParseCoupon = false,
                        IsParseItem = true,
                        IsParseGift = true,
                        IncludeDisplayInfo = false,
                        IncludeConsumptionExtraPack = false
                    });

                    if (orderDataResult.Result.Code == 200 && orderDataResult.Consumption != null)
                    {
                        // Composes the snack hang ticket from the reloaded consumption; a null or
                        // non-200 result skips printing without any queueing.
                        var composeResult = await PrintComposeTemplateSnackHangOrder(orderDataResult.Consumption);

                        // Printing needs a 200 compose result and a view model that is not null
                        // and passes IsValid.
                        if (composeResult?.Result.Code == 200 && composeResult.Vm != null && composeResult.Vm.IsValid())
                        {
                            if (request.Merge == PlaceOrderMerge.Merge)
                            {
                                // For a merged hang, removes the repair flag from waiting FastEat
                                // queue entries of the template's shop and printer before the new
                                // ticket prints.
                                PrintQueueDao.DeleteRepairFlag(
                                    composeResult.Vm.TemplateVm.RelationShopId,
                                    composeResult.Vm.TemplateVm.PrintId,
                                    PrintTicketType.FastEat,
                                    PrintStatus.Wait);
                            }

                            // DataType is read from the composed JSON root and becomes 0 when the
                            // property is missing. One copy is printed as a FastEat ticket.
                            var printResult = await PrintFor("闪吃挂单-票据打印", composeResult.Vm,
                                new PrinterClient.PrinterPrintInfo
                                {
                                    DataType = composeResult.RootElement.TryGetProperty("DataType", out var dataType)
                                        ? dataType.GetInt32() : 0,
                                    PrinterCount = 1,
                                    TicketType = (int)PrintTicketType.FastEat,
                                }, false);

                            if (printResult == PrintResult.NotMeet)
                            {
                                // Only a NotMeet result puts the ticket in the print queue; other
                                // results are not retried here.
                                PrintQueueDax.InsertQueue(PrintComposeDax.FromActualPrintVm(composeResult.Vm), 0);
                            }
                        }
                    }
                }
                catch (Exception printEx)
                {
                    LogManage.LogException("闪吃挂单打印失败，但不影响挂单结果",
                        new Exception($"OrderId={request.OrderId}, Merge={request.Merge}, Error={printEx.Message}", printEx));
                }
            }

            return result;
        }

        /// <summary>
        /// 查询闪吃挂单数量（默认带缓存）
        /// </summary>
        public Task<int> GetSnackHangOrderCount(SnackHangOrderCountRequest request)
        {
            // The request is ignored; a new OrderBusiness is built and asked for the count with no
            // arguments.
            var orderBusiness = new OrderBusiness();
            return orderBusiness.GetSnackHangOrderCount();
        }

        /// <summary>
        /// 查询闪吃挂单列表
        /// </summary>
        public async Task<SnackHangOrderListResponse> GetSnackHangOrderList(SnackHangOrderListRequest request)
        {
            var orderBusiness = new OrderBusiness();

            // The order type filter is fixed at 10 and no paging is applied, so the whole matching
            // list is returned.
            var list = await orderBusiness.GetSnackHangOrderList(orderType: 10);

            // TotalCount is the size of the list just loaded, and Result is always Success once
            // the load completes without throwing.
            return new SnackHangOrderListResponse
            {
                List = list,
                TotalCount = list.Count,
                Result = new LogicResultVModel(ErrCode.Success)
            };
        }

        /// <summary>
        /// 取挂单（闪吃）
        /// </summary>
        public async Task<SnackHangOrderOperationResponse> TakeSnackHangOrder(TakeSnackHangOrderRequest request)
        {
            // As with hanging, the take result is returned unchanged whether the barcode print
            // works or not.
            var result = await OrderService.TakeSnackHangOrder(request);

            // 🔥 取出成功后立即打印条码（ticketType: 2） - 原代驾逻辑补偿
            if (result.Result.Code == 200)
            {
                // Builds the FastEat barcode ticket for the taken order. It returns null when
                // there is no order detail or PrintE says FastEat printing is ignored for that
                // order type.
                PrintTicketResult? InnerTake(GetOrderDetailSimpleResponse consume)
                {
                    // A null result from here means no print at all, not a failure.
                    if (consume == null || PrintE.IgnoreFastEat(consume.OrderType))
                    {
                        return null;
                    }

                    // CoverOrderId is the order id only for a snack order and 0 for any other
                    // type; the detail and record cover ids are always 0.
                    var orderInfo = new ActualPrintOrderVm
                    {
                        RecOrderType = ConsumptionOrderType.SnackOrder,
                        RecOrderTypeInt = (int)ConsumptionOrderType.SnackOrder,
                        TicketType = PrintTicketType.FastEat,
                        CoverOrderId = consume.OrderType == ConsumptionOrderType.SnackOrder ? consume.Id : 0,
                        CoverOrderDetailId = 0,
                        CoverOrderRecId = 0,
                    };

                    // 直接使用取出的订单号（dailyOrderSn），不依赖Consumption中已更新的值
                    PrintE.UpdateOrderInfo(OrderService.CreContext, orderInfo, consume,
                        $"[{PrintE.GetOrderTypeDescription(consume.OrderType)}],取挂单后立即打印条码！",
                        dispatchDeviceName: true);

                    // 单独强制指定订单号，确保取出后使用正确的号码
                    orderInfo.DailyOrderSn = result.DailyOrderSn;

                    // The wrapped order info goes to PrintCheckFor below; DailyOrderSn has already
                    // been set from the take result, replacing whatever UpdateOrderInfo filled in.
                    return new PrintTicketResult(orderInfo);
                }

                // Exceptions from building or printing the barcode are logged with the order id
                // and do not reach the caller.
                try
                {
                    // Uses OrderRawDetail from the take result, not a fresh reload of the order.
                    var barcodePrintResult = InnerTake(result.OrderRawDetail);
                    
                    if (barcodePrintResult != null)
                    {
                        // Printing is awaited, so the method returns only after PrintCheckFor
                        // completes or throws into the catch below.
                        await PrintCheckFor("闪吃取单-条码打印", barcodePrintResult);
                    }
                }
                catch (Exception barcodeEx)
                {
                    LogManage.LogException("闪吃取单条码打印失败，但不影响取单结果", 
                        new Exception($"OrderId={request.OrderId}, Error={barcodeEx.Message}", barcodeEx));
                }
            }

            return result;
        }

        /// <summary>
        /// 删除挂单（闪吃）
        /// </summary>
        public async Task<SnackHangOrderOperationResponse> DeleteSnackHangOrder(DeleteSnackHangOrderRequest request)
        {
            return await OrderService.DeleteSnackHangOrder(request);
        }

        /// <summary>
        /// 还原闪吃单菜品到点单车
        /// </summary>
        public async Task<RestoreSnackOrderToCartResponse> RestoreSnackOrderToCart(RestoreSnackOrderToCartRequest request)
        {
            return await OrderService.RestoreSnackOrderToCart(request);
        }

        #endregion

        #region 用户操作服务 - 下单与加菜

        /// <summary>
        /// 堂食下单加菜
        /// </summary>
        public async Task<AddToShopCartResult> AddToShopCart(AddToShopCartRequest request)
        {
            // Adds the items and returns the order logic. A null result is turned into a generic
            // busy failure, and a non-success error code is passed back with its message.
            var orderLogicResult = await OrderService.AddItemsConsumption(request);
            if (orderLogicResult == null)
            {
                // No pay-record handling or printing happens on either early failure return.
                return new AddToShopCartResult(Result.Instance.Failed("服务器繁忙，请稍后重试！"));
            }
            if (orderLogicResult.ErrorCode != ErrCode.Success)
            {
                return new AddToShopCartResult(Result.Failed<string>(orderLogicResult.ErrorCode, orderLogicResult.ErrorMsg));
            }

            // 在 await 前同步捕获 Consumption.Id（Mapper 会复用同一实例）
            long consumptionId = orderLogicResult.Consumption?.Id ?? 0;

            //异步处理支付记录业务
            _ = Task.Run(() =>
            {
                // The task from Task.Run is discarded, so this method neither waits for pay-record
                // handling nor sees its outcome.
                return HandlePayRecord(orderLogicResult);
            });
            
            try
            {
                // Builds and prints the finish-order tickets through PrintE.FireAndForgetPrint,
                // and awaits the PrintResult it reports.
                var addToShopCartPrintResult = await PrintE.FireAndForgetPrint(() => PrintComposeFinishOrderTickets(orderLogicResult, request));

                // 打印补偿回退：只要 orderLogicResult 写缓存/异步打印不可靠，就把订单定向插队
                // 失败或未命中时，兜底从分单口重新拼票打印（下单时票据目标模板变更，缓存已清除）
                if (addToShopCartPrintResult == PrintResult.Success)
                {
                    // On Success the order is returned without queueing; the other paths below
                    // return the same data but queue the order first.
                    return new AddToShopCartResult(orderLogicResult.Consumption.ToConsumption2(), orderLogicResult.ErrorCode.GetDisplayName(), addToShopCartPrintResult);
                }
                // A consumption id of 0 means the order logic had no Consumption, so there is
                // nothing to queue.
                if (consumptionId > 0)
                {
                    // For any non-Success print result, the consumption id goes to
                    // PrintQueueManager so the tickets can be composed and printed again from the
                    // queue.
                    PrintQueueManager.Insert(consumptionId);
                }

                return new AddToShopCartResult(orderLogicResult.Consumption.ToConsumption2(), orderLogicResult.ErrorCode.GetDisplayName(), addToShopCartPrintResult);
            }
            catch (Exception ex1)
            {
                // Logs the print exception with the captured id; the order was already added by
                // AddItemsConsumption before printing began.
                LogManage.LogException("MPos下单加菜-打印异常，兜底导单队列",
                    new Exception($"orderId={consumptionId}, Error={ex1.Message}", ex1));
                if (consumptionId > 0)
                {
                    PrintQueueManager.Insert(consumptionId);
                }
                // The caller gets an Exception-coded failure with the message, although the order
                // id has been queued for printing.
                return new AddToShopCartResult(Result.Failed<string>(ErrCode.Exception, $"异常-{ex1.Message}"));
            }
        }

        /// <summary>
        /// 闪吃下单加菜
        /// </summary>
        public async Task<AddToShopCartResult> SnackAddToShopCart(SnackAddToShopCartRequest request)
        {
            return await OrderService.SnackAddToShopCart(request);
        }

        /// <summary>
        /// Sets FreeType to None on each non-null item except those marked UserFree. A null or
        /// empty list is left as it is.
        /// </summary>
        private static void ResetFreeDishTypes(List<OrderItemData> items)
        {
            if (items.IsNullOrEmpty())
            {
                return;
            }

            foreach (var item in items.Where(x => x != null && x.FreeType != FreeDishType.UserFree))
            {
                item.FreeType = FreeDishType.None;
            }
        }

        /// <summary>
        /// Strips registered member data from added items and recalculates once. For example, with
        /// three added items where one has MemberId 5, only that item is cleared,
        /// RecalculateAllItemsAsync runs once, and the notice text is returned.
        /// </summary>
        private async Task<string> CheckAddedItemsAsync(ConsumptionService service, List<OrderItemData> addedItems)
        {
            if (addedItems.IsNullOrEmpty())
            {
                return null;
            }

            // Every item with a positive member id is cleared.
            var memberItems = addedItems.Where(static x => x?.BizExtraVm?.MemberId > 0).ToList();
            // No member items means no recalculation and a null result.
            if (memberItems.Count == 0)
            {
                return null;
            }

            foreach (var memberItem in memberItems)
            {
                // Member id, name and phone are cleared together, and RefreshBizExtra writes the
                // changed extra data back onto the item.
                memberItem.BizExtraVm.MemberId = 0;
                memberItem.BizExtraVm.MemberName = string.Empty;
                memberItem.BizExtraVm.MemberPhone = string.Empty;
                memberItem.RefreshBizExtra(memberItem.BizExtraVm);
            }

            // The items are recalculated and the notice text returned only when a member item was
            // cleared. Otherwise null is returned.
            await service.RecalculateAllItemsAsync();
            return "已清除有效登记会员，转为非会员加菜";
        }

        /// <summary>
        /// Resets the gift reason id and name on every item that has extra data, and writes the
        /// changed data back with RefreshBizExtra.
        /// </summary>
        private static void ClearGiftReasons(List<OrderItemData> items)
        {
            if (items.IsNullOrEmpty())
            {
                return;
            }

            foreach (var item in items)
            {
                // Items without BizExtraVm are skipped and keep no reason data to clear.
                if (item.BizExtraVm is not { } bizExtra)
                {
                    continue;
                }

                bizExtra.GiftReasonId = 0;
                bizExtra.GiftReasonName = string.Empty;
                item.RefreshBizExtra(bizExtra);
            }
        }

        /// <summary>
        /// Builds the packing-box child items for package items in a snack order. It returns a new
        /// list and does not add the boxes to the input list.
        /// </summary>
        private static List<OrderItemData> GetPackingBoxChildItems(ConsumptionService service, List<OrderItemData> items)
        {
            // Any order that is not a snack order, including a missing service or consumption,
            // yields an empty list.
            if (service?.OrderLogic?.Consumption?.OrderType != ConsumptionOrderType.SnackOrder)
            {
                return [];
            }

            if (items.IsNullOrEmpty())
            {
                return [];
            }

            // Collects the parents of items already counted as box items, so their packages are
            // not given boxes twice. An item whose TicketType is zero also passes HasFlag.
            var existingBoxParentIds = items.Where(static x => PrintTypeDetail.PackAndBox.HasFlag(x.TicketType))
                .Select(static x => x.ParentItemId)
                .ToHashSet();

            // A package qualifies only when its ProPackId parses to a positive number, its item
            // count is above 0, and it has no box child yet. For example, package item 7 with an
            // existing box whose ParentItemId is 7 is skipped.
            var packageItems = items.Where(x =>
                x.PosPackageInfo != null
                && long.TryParse(x.PosPackageInfo.ProPackId, out var setMealId)
                && setMealId > 0
                && x.PosPackageInfo.ItemCount > 0
                && !existingBoxParentIds.Contains(x.Id)
            ).ToList();

            var boxItems = new List<OrderItemData>();

            foreach (var packageItem in packageItems)
            {
                // Packages for which GetPackingBoxes returns null or no entries add no boxes.
                var packingBoxes = ConsumptionService.GetPackingBoxes(packageItem);
                if (packingBoxes is null || packingBoxes.Count == 0)
                {
                    continue;
                }

                foreach (var packingBox in packingBoxes)
                {
                    if (packingBox.Value is null)
                    {
                        continue;
                    }

                    // Each non-null box is tied to its package by setting ParentItemId to the
                    // package item's Id before it is collected.
                    packingBox.Value.ParentItemId = packageItem.Id;
                    boxItems.Add(packingBox.Value);
                }
            }

            return boxItems;
        }

        #endregion

        #region 闪吃订单操作

        public async Task<OrderLogicResult> ChangeSnackTakeNo(ChangeSnackTakeNoRequest request)
        {
            // The new take number is applied by OrderService, and this method returns the updated
            // order logic.
            return await OrderService.ChangeSnackTakeNo(request);
        }

        /// <summary>
        /// 修改购物车明细的餐台
        /// </summary>
        public async Task<OrderLogicResult> ChangeSnackTable(ChangeSnackTableRequest request)
        {
            // Moves the cart details to another table through OrderService and returns the
            // resulting order logic.
            return await OrderService.ChangeSnackTable(request);
        }

        /// <summary>
        /// 根据订单参数 设置闪吃订单堂食外带
        /// </summary>
        public async Task<OrderLogicResult> SnackSetOrderTakeOut(SnackSetOrderTakeOutRequest request)
        {
            // The dine-in or take-out choice is read from the request by OrderService.
            return await OrderService.SnackSetOrderTakeOut(request);
        }


        /// <summary>
        /// 修改购物车明细菜品数量
        /// </summary>
        public async Task<OrderLogicResult> ChangeShopCartItemNum(ChangeShopCartItemNumRequest request)
        {
            // Dine-in cart quantity changes use this method, and snack orders use
            // SnackChangeShopCartItemNum below.
            return await OrderService.ChangeShopCartItemNum(request);
        }

        /// <summary>
        /// 闪吃单菜品数量变更接口
        /// </summary>
        public async Task<OrderLogicResult> SnackChangeShopCartItemNum(SnackChangeShopCartItemNumRequest request)
        {
            // Forwards the snack quantity change and returns OrderService's order logic result.
            return await OrderService.SnackChangeShopCartItemNum(request);
        }

        #endregion
    }
}
