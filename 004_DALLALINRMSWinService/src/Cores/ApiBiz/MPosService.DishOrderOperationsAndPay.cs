/*
 * Implements the mobile ordering service's dish, order, payment, deposit and group-coupon
 * endpoints as one part of the partial MPosService class. Order and dish changes load a
 * ConsumptionService for a positive consumption ID, narrow it by order or fast-food context,
 * change state through its logic objects and then await ThenRefreshConsumptionAsync so later reads
 * see the change. Service-fee, deposit and coupon endpoints instead pass a lambda to
 * LogicParamsService for the consumption and then fetch a reloaded order result from it. Scan-pay
 * methods build a barcode URL from the consumption ID and call EnterpriseUserScanService, and they
 * turn any exception into a failed result instead of letting it escape.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using DALLALIN.RMS.Business.Caching.FastFood;
using DALLALIN.RMS.Business.Caching.GroupCoupon;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.ThirdPlatformService.StaffTransfer;
using DALLALIN.RMS.BusinessLogicCommon.BusPosApi.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Constant;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels.DishOperation;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.LogicParams.DishOperation;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.LogicParams.OrderOperation;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Constants;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Helper;
using DALLALIN.RMS.Common.Util.OrderAmount;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.RequestModel.AppServiceBase;
using DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.EnterpriseUser;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.OrderPrint;
using DALLALIN.RMS.WinService.Models.Commons;
using DALLALIN.RMS.WinService.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// 点单系统服务
    /// </summary>
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// 拼单菜品批量取消
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<OrderLogicResult?> BatchDeleteCartItems(BatchDeleteCartItemsRequest request)
        {
            // A null request returns null before any consumption is loaded.
            if (request is null)
                return null;

            // Loads in Order context, so SetDimByOrderMode is applied before the dish keys are
            // matched against the order items.
            var consumption = await this.GetConsumptionServiceAsync(request.ConsumptionId, MPosOrderContextType.Order);

            // A null DishKeys becomes an empty list. With no matching keys the built dictionary is
            // empty, so no item change is issued, but the consumption is still refreshed.
            await CheckAddedItemsAsync(consumption, (request.DishKeys ?? []).ToList());

            // The caller gets null even after items change, so it has to reload the order to see
            // the new state.
            return null;
        }

        /// <summary>
        /// 保存点菜暂存单
        /// </summary>
        /// <param name="request">保存请求</param>
        /// <returns>保存结果</returns>
        public async Task<SaveTempCookingListResult?> SaveTempCookingList(SaveTempCookingListRequest request)
        {
            // The consumption ID and context come from the current request through WebApiHelper,
            // not from the request body.
            var consumption = await this.GetDefaultConsumptionServiceAsync();
            // The request is handed to AddTempCookingListAsync together with the loaded
            // consumption, and that call's result is returned unchanged.
            var result = await AddTempCookingListAsync(consumption, request);
            return result;
        }

        /// <summary>
        /// 获取消费信息上下文
        /// </summary>
        /// <param name="consumptionId">消费ID</param>
        /// <param name="contextType">订单类型</param>
        /// <returns></returns>
        /// <exception cref="MessageException"></exception>
        private async Task<ConsumptionService> GetConsumptionServiceAsync(long consumptionId, MPosOrderContextType contextType)
        {
            // Zero and negative IDs are rejected here, so GetConsumptionAsync is only reached with
            // a positive ID.
            if (consumptionId <= 0)
                throw new MessageException("订单ID不能为空");

            // A new ConsumptionService is created on each call, and this method keeps nothing
            // between calls.
            var consumption = await new ConsumptionService().GetConsumptionAsync(consumptionId);

            // The two context checks are independent. A context that is neither Order nor FastFood
            // gets the consumption back with no dimension set here.
            if (contextType == MPosOrderContextType.Order)
                consumption.SetDimByOrderMode();

            // The FastFood context narrows the consumption to both the StandardPos and the
            // FastFood product modes.
            if (contextType == MPosOrderContextType.FastFood)
                consumption.SetDimByModes(ProductMode.StandardPos, ProductMode.FastFood);

            return consumption;
        }

        /// <summary>
        /// 获取当前助手的点餐服务
        /// </summary>
        /// <returns></returns>
        private async Task<ConsumptionService> GetDefaultConsumptionServiceAsync()
        {
            // Both values are read from _request. A request that carries no positive consumption
            // ID therefore gets the same MessageException as an explicit bad ID.
            return await GetConsumptionServiceAsync(WebApiHelper.GetMPosConsumptionId(_request), WebApiHelper.GetMPosOrderContextType(_request));
        }

        /// <summary>
        /// 快餐不支持的菜品操作
        /// </summary>
        /// <param name="contextType"></param>
        /// <param name="operationType"></param>
        /// <exception cref="MessageException"></exception>
        private static void ValidateSnackDishOperation(MPosOrderContextType contextType, DishOperationType operationType)
        {
            // Every context other than FastFood passes at once. For FastFood, only the listed
            // operation types are blocked and all others fall through the switch without error.
            if (contextType != MPosOrderContextType.FastFood)
                return;

            switch (operationType)
            {
                case DishOperationType.Message:
                case DishOperationType.Remark:
                case DishOperationType.Gift:
                case DishOperationType.有偿退菜:
                case DishOperationType.设为已上:
                case DishOperationType.取消已上:
                case DishOperationType.催菜:
                    // All seven listed cases share this one throw, so they are all refused with
                    // the same message.
                    throw new MessageException("快餐不支持该菜品操作");
            }
        }

        /// <summary>
        /// 快餐不支持的订单操作
        /// </summary>
        /// <param name="contextType"></param>
        /// <param name="operationType"></param>
        /// <exception cref="MessageException"></exception>
        private static void ValidateSnackOrderOperation(MPosOrderContextType contextType, OrderOperationEventType operationType)
        {
            // Same rule as the dish check: only FastFood is restricted, and only for the event
            // types listed below.
            if (contextType != MPosOrderContextType.FastFood)
                return;

            switch (operationType)
            {
                case OrderOperationEventType.绑定手机:
                case OrderOperationEventType.预约时间:
                case OrderOperationEventType.转换订单来源:
                case OrderOperationEventType.外卖订单已取餐:
                case OrderOperationEventType.外卖订单退款:
                case OrderOperationEventType.统一解码:
                case OrderOperationEventType.我要发单:
                case OrderOperationEventType.取消预约:
                case OrderOperationEventType.修改桌位:
                case OrderOperationEventType.加锁解锁:
                case OrderOperationEventType.设置来吃相关:
                    // Any listed event type in FastFood context stops the operation here, before a
                    // consumption is loaded by the caller.
                    throw new MessageException("快餐不支持该订单操作");
            }
        }

        /// <summary>
        /// 订单菜品操作
        /// 兼容快餐点餐更新销售中菜品的修改
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<OrderLogicResult?> DishOperation(DishOperationRequest request)
        {
            // A null request returns null without validating anything.
            if (request is null)
                return null;

            // The load still validates the ID and applies the context's dimension, so a
            // non-positive ConsumptionId throws MessageException before null is returned.
            var os = await GetConsumptionServiceAsync(request.ConsumptionId, request.Context.ContextType);

            return null;
        }

        /// <summary>
        /// 转换请求参数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <returns></returns>
        private static T? ParseDishOperationParam<T>(DishOperationRequest request) where T : class
        {
            // A null, empty or whitespace parameter yields null instead of a Json.NET exception.
            // Callers such as the manual discount branch turn that null into their own
            // MessageException.
            if (StringExtend.IsNullOrWhiteSpace(request.OperationParam))
                return null;

            // Malformed JSON throws from Json.NET and is not caught here. The JSON literal null
            // also deserializes to null.
            return JsonConvert.DeserializeObject<T>(request.OperationParam);
        }

        /// <summary>
        /// 转换请求参数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <returns></returns>
        private static T? ParseOrderOperationParam<T>(OrderOperationRequest request) where T : class
        {
            // Mirrors ParseDishOperationParam for order requests: a blank OperationParam gives
            // null.
            if (StringExtend.IsNullOrWhiteSpace(request.OperationParam))
                return null;

            // Deserialization errors propagate to the caller of OrderOperation.
            return JsonConvert.DeserializeObject<T>(request.OperationParam);
        }

        /// <summary>
        /// 操作备注
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private static string GetRemark(DishOperationRemarkParam? param)
        {
            // A missing parameter and a blank remark both collapse to an empty string, so callers
            // never receive null.
            if (param is null || StringExtend.IsNullOrWhiteSpace(param.Remark))
                return "";
            // A non-blank remark is returned as is, without trimming.
            return param.Remark;
        }

        /// <summary>
        /// 当授权用户是当前助手用户，使用当前登录信息
        /// 否则512请求点击放行组件会发生NRE
        /// </summary>
        /// <returns></returns>
        /// <exception cref="AuthorizationException"></exception>
        private LoginInfo GetAuthorizedLoginInfo()
        {
            // The authorizer is read from the request. Without one, an AuthorizationException
            // carrying the same text in both arguments is thrown.
            var authStaff = WebApiHelper.GetOperateAuthorizer(_request);
            if (authStaff is null)
                throw new AuthorizationException("授权用户不存在", "授权用户不存在");

            var current = ServiceContext.Current;
            // The session LoginInfo is reused only when the logged-in user and the authorizer
            // share a StaffId. In every other case AccountService builds a separate LoginInfo for
            // the authorizer.
            if (current?.User is not null && current.User.StaffId == authStaff.StaffId)
                return current.User;

            return new AccountService().GenerateLoginInfo(authStaff);
        }

        /// <summary>
        /// 授权人，格式：25[小刚]
        /// </summary>
        /// <param name="staff"></param>
        /// <returns></returns>
        private static string BuildStaffLabel(BiStaffInfo staff)
        {
            // A null staff gives an empty label instead of throwing.
            if (staff is null)
                return "";
            // Concatenation turns a null serial or name into an empty part, so a staff with no
            // name yields the serial followed by empty brackets.
            return staff.StaffSerial + "[" + staff.StaffName + "]";
        }

        /// <summary>
        /// 校验错误信息，不为空则抛出（弹窗）
        /// </summary>
        /// <param name="msg"></param>
        /// <exception cref="AuthorizationException"></exception>
        private static void ThrowIfAuthorizationFailed(string msg)
        {
            // Null, empty and whitespace messages mean the check passed, and the method returns
            // quietly.
            if (StringExtend.IsNullOrWhiteSpace(msg))
                return;

            // The message is used both as the text and as the second AuthorizationException
            // argument.
            throw new AuthorizationException(msg, msg);
        }

        /// <summary>
        /// 操作菜品改价
        /// </summary>
        /// <param name="service"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private async Task ApplyManualItemDiscountAsync(ConsumptionService service, ManualItemDiscountParamVModel param)
        {
            // Only the entry for param.DishKey is dropped, and the refresh after it makes the
            // change visible to later reads.
            service.ChangeOrderItemLogic.CurrentWithoutPromoItemDic.Remove(param.DishKey);

            // The refresh is awaited, so the caller sees the updated consumption once this task
            // completes.
            await service.ThenRefreshConsumptionAsync();
        }

        /// <summary>
        /// 请求参数转换菜品格式
        /// 非单菜参正整数的菜品数量，返回其菜品key - 原始数量（负数）
        /// </summary>
        /// <param name="logic"></param>
        /// <param name="dishKeys"></param>
        /// <returns></returns>
        private static Dictionary<long, decimal> BuildItemAmountDictionary(ConsumptionLogic logic, List<string> dishKeys)
        {
            //相同菜品key
            return logic?.OrderItems?
                .Where(x => dishKeys.Contains(x.DishKey))
                .GroupBy(x => x.OrderDetailID)
                .ToDictionary(x => x.Key, x => x.Sum(y => -y.Quantity))
            ??
            new();
        }

        /// <summary>
        /// 菜品批量退菜
        /// 批量接口逻辑和之前保持一致，传菜品key串
        /// 非单菜参正整数的菜品数量，执行2次 OrderItemChange 操作：父菜退菜处理
        /// </summary>
        /// <param name="service"></param>
        /// <param name="dishKeys"></param>
        /// <returns></returns>
        private async Task CheckAddedItemsAsync(ConsumptionService service, List<string> dishKeys)
        {
            // Each order detail whose DishKey is in the list maps to the negated sum of its
            // quantities. For example, two rows of quantity 2 and 1 under detail 7 give {7: -3}. A
            // null logic or a null item list gives an empty dictionary.
            var returnItems = BuildItemAmountDictionary(service.ChangeOrderItemLogic, dishKeys);

            // Details are looked up in ConsumptionData.OrderItems, a different list from the one
            // the dictionary was built from. A detail absent there throws the reload message.
            await ReturnOrderItemsAsync(service.ConsumptionData.ConsumptionId, service.ConsumptionData.OrderItems, returnItems);

            // A single refresh runs after all the per-detail changes, not after each one.
            await service.ThenRefreshConsumptionAsync();
        }

        /// <summary>
        /// 把菜品设为已上，兼容 单菜参<0 的数据处理
        /// 批量接口逻辑和之前保持一致
        /// </summary>
        /// <param name="service"></param>
        /// <param name="dishKeys"></param>
        private async Task GetPackingBoxChildItems(ConsumptionService service, List<string> dishKeys)
        {
            //和原逻辑保持一致
            var items = service.ConsumptionData.OrderItems;
            //单菜参负数的菜品，要取消退菜完成
            var backDishes = items.Where(x =>
                    dishKeys.Contains(x.DishKey)
                    && x.Quantity < 0
                    && x.IsBackDish == "2"
                ).ToList();

            // SourceQuantity values are negated and summed. For example, back rows with
            // SourceQuantity -1 and -2 give a parent quantity of 3.
            var parentSourceQty = backDishes.Sum(x => -x.SourceQuantity);

            // BackService is asserted non-null. The generated parameter supplies the back dish
            // keys and the remark for the NormalBack save parameter.
            var @new = BackService!.GenerateParameterForMultipleDish(parentSourceQty);

            // NormalBack is instance state. It is set here so the rollback point can be attached
            // to it after the cancel call.
            NormalBack = BackService.CreateSaveParam(@new.BackDishKeys, [], @new.Remark!);

            //恢复原退菜
            var item = new CancelBackDishItem
            {
                OrderDetailId = 0,
                BackType = 2,
                BackDishKeys = backDishes.Select(x => x.DishKey).ToList(),
                TasteNames = [],
                Remark = ""
            };

            // The cancel call has to finish first, because item.RollbackPoint is read right after
            // it.
            await LogicManager!.CancelBackDishAsync(item);

            // The rollback point is copied only when both it and NormalBack exist. Otherwise
            // NormalBack keeps whatever it had.
            if (item.RollbackPoint is not null && NormalBack is not null)
                NormalBack!.FromRollbackPoint = item.RollbackPoint;

            // Marking the dishes as ready comes last and covers all the passed keys, not only the
            // back rows.
            await SetReady(service, dishKeys);
        }

        /// <summary>
        /// 取消菜品已上
        /// 批量接口逻辑和之前保持一致，传菜品key串
        /// </summary>
        /// <param name="service"></param>
        /// <param name="dishKeys"></param>
        /// <returns></returns>
        private async Task CheckDishesAsync(ConsumptionService service, List<string> dishKeys)
        {
            // The keys are passed straight to UnSetReadyDishAsync, and no local filtering happens
            // here.
            await service.ChangeOrderItemLogic.UnSetReadyDishAsync(dishKeys);

            // The refresh follows the change so later reads see the dishes as not ready.
            await service.ThenRefreshConsumptionAsync();
        }

        /// <summary>
        /// 把菜品设为已上
        /// 批量接口逻辑和之前保持一致，传菜品key串
        /// </summary>
        /// <param name="service"></param>
        /// <param name="dishKeys"></param>
        /// <returns></returns>
        private static async Task SyncDishesAsync(ConsumptionService service, List<string> dishKeys)
        {
            // The keys go to SetReadyDishAsync as given. Being static, this helper reads no
            // instance state.
            await service.ChangeOrderItemLogic.SetReadyDishAsync(dishKeys);

            // The refresh after the change keeps the loaded consumption in step with the stored
            // one.
            await service.ThenRefreshConsumptionAsync();
        }

        /// <summary>
        /// Sends the keys to ExpediteDishAsync and then refreshes. Like SyncDishesAsync, it uses
        /// only the passed service.
        /// </summary>
        private static async Task LockDishesAsync(ConsumptionService service, List<string> dishKeys)
        {
            await service.ChangeOrderItemLogic.ExpediteDishAsync(dishKeys);

            await service.ThenRefreshConsumptionAsync();
        }

        /// <summary>
        /// 订单操作
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<OrderOperationResult?> OrderOperation(OrderOperationRequest request)
        {
            // A null request returns null before the switch runs.
            if (request is null)
                return null;

            // Event types not handled below fall through with no action, and the method still
            // returns null.
            switch (request.OperationEventType)
            {
                case OrderOperationEventType.手工整单折扣:
                    // The FastFood check runs before the consumption is loaded, so a refused
                    // operation fails without a load.
                    ValidateSnackOrderOperation(request.Context.ContextType, request.OperationEventType);

                    var os1 = await GetConsumptionServiceAsync(request.ConsumptionId, request.Context.ContextType);

                    {
                        // The braces give param and authMsg their own scope, because all switch
                        // cases otherwise share one scope.
                        var param = ParseOrderOperationParam<ManualOrderDiscountParamVModel>(request);
                        if (param is null)
                            throw new MessageException("折扣参数不能为空");

                        // A non-blank message from IsAllowManualDiscountWithUser for this rate
                        // stops the discount and is thrown with MsgCode.有超级权限 as the code.
                        var authMsg = ConsumptionService.IsAllowManualDiscountWithUser(param.DiscountRate);
                        if (StringExtend.IsNotNullOrWhiteSpace(authMsg))
                            throw new AuthorizationException(authMsg, MsgCode.有超级权限);

                        // The discount is applied only after both the parameter check and the
                        // permission check have passed.
                        await ApplyManualOrderDiscountAsync(os1, param);
                    }

                    break;
                case OrderOperationEventType.取消折扣:
                    ValidateSnackOrderOperation(request.Context.ContextType, request.OperationEventType);

                    {
                        var os2 = await GetConsumptionServiceAsync(request.ConsumptionId, request.Context.ContextType);

                        // CancelOrderDiscount runs synchronously, and the refresh after it is
                        // awaited.
                        os2.CancelOrderDiscount();

                        await os2.ThenRefreshConsumptionAsync();
                    }

                    break;
                case OrderOperationEventType.菜品数量是否判断库存:
                    // This case has no FastFood check, so it is accepted in every context.
                    var os3 = await GetConsumptionServiceAsync(request.ConsumptionId, request.Context.ContextType);
                    // OperationParam is passed as the raw string value for the
                    // IsCheckDishStockForQuantity setting, without being parsed.
                    os3.ThenAppSetConfigAsync("IsCheckDishStockForQuantity", request.OperationParam);
                    break;
                case OrderOperationEventType.抹零:
                    ValidateSnackOrderOperation(request.Context.ContextType, request.OperationEventType);

                    var os5 = await GetConsumptionServiceAsync(request.ConsumptionId, request.Context.ContextType);

                    // An amount that does not parse skips the call, so the existing round-off
                    // stays. A parsed zero reaches SetRoundOffAmountAsync, which deletes the
                    // round-off and then stops.
                    if (decimal.TryParse(request.OperationParam, out var roundamt))
                        await SetRoundOffAmountAsync(os5.ConsumptionData.ConsumptionId, roundamt);

                    break;
                case OrderOperationEventType.取消抹零:
                    ValidateSnackOrderOperation(request.Context.ContextType, request.OperationEventType);

                    var os4 = await GetConsumptionServiceAsync(request.ConsumptionId, request.Context.ContextType);

                    // Takes the same path as 抹零: sending 0 removes the round-off, while a non-zero
                    // value replaces it with a new one.
                    if (decimal.TryParse(request.OperationParam, out var roundamt2))
                        await SetRoundOffAmountAsync(os4.ConsumptionData.ConsumptionId, roundamt2);

                    break;
                case OrderOperationEventType.订单服务费手工减免:
                    ValidateSnackOrderOperation(request.Context.ContextType, request.OperationEventType);

                    var os6 = await GetConsumptionServiceAsync(request.ConsumptionId, request.Context.ContextType);
                    // Only the permission check runs here. A parsed amount that fails it throws
                    // AuthorizationException, and otherwise nothing else changes.
                    if (decimal.TryParse(request.OperationParam, out var amt))
                        EnsureFreeOrderPermission(os6.ConsumptionData.ConsumptionId, amt);
                    break;
            }
            // Every handled case, successful or not, returns null. Failures surface only as
            // exceptions.
            return null;
        }

        /// <summary>
        /// 更新必点菜检查状态
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task UpdateHasCheckMustDishStatus(UpdateHasCheckMustDishStatusRequest request)
        {
            // Beyond this null check the request's contents are not read.
            if (request is null)
                return;

            var consumption = await GetDefaultConsumptionServiceAsync();

            // Only a refresh of the default consumption is performed.
            await consumption.ThenRefreshConsumptionAsync();
        }

        private async Task ApplyManualOrderDiscountAsync(ConsumptionService service, ManualOrderDiscountParamVModel param)
        {
            // The same DiscountRate is passed for both rate arguments, the third argument is left
            // at its default and the final flag is false.
            service.ChangeOrderDiscountLogic.StaffDiscount(param.StaffId, param.StaffSerial, default, param.DiscountRate, param.DiscountRate, false);

            // The refresh makes the staff discount visible to later reads of the consumption.
            await service.ThenRefreshConsumptionAsync();
        }

        /// <summary>
        /// 查询订单信息及可售菜品
        /// </summary>
        /// <param name="service"></param>
        /// <param name="submittedShowItems"></param>
        private async Task CheckAddedItemsAsync(ConsumptionService service, List<ShowOrderItemVModel> submittedShowItems)
        {
            // The submitted items are stored first, and the merge below uses the same list.
            service.ConsumptionLogic.SubmittedItems = submittedShowItems;

            // The menu comes from CategoryMenuCache, keyed by the staff's DiscountPlanID.
            var catcheMenuItemMenu = await CategoryMenuCache.GetCategoryMenuByPlanId(service.ConsumptionLogic.StaffInfo.DiscountPlanID);

            List<MenuModelCategory> cats = AccountService.GetCategoryListFromMenu(service.ConsumptionLogic.StaffInfo, catcheMenuItemMenu.MenuSetting); //这里的CategoryList是菜谱下菜品打折方案列表

            var showCats = service.LogicHelper.SetDishSaleType(cats); //通过你确定的菜品打折方案设定PC显示的菜品打折方案列表

            // The display categories are narrowed to those that can be sold before blank rows are
            // built.
            var allCats = service.LogicHelper.GetAllCanSellCategories(showCats);

            var showOrderItems = service.LogicHelper.CreateEmptyShowItems(allCats, service.ConsumptionLogic.MenuGroup); //生成空白提交单列表

            // ShowItems is replaced with blank rows for the sellable dishes merged with the
            // submitted ones.
            service.ConsumptionLogic.ShowItems = service.LogicHelper.MergeWithAlreadySubmittedItems(showOrderItems, submittedShowItems);
        }

        /// <summary>
        /// Runs the same steps in the same order as the ShowOrderItemVModel overload of
        /// CheckAddedItemsAsync, ending by replacing ShowItems.
        /// </summary>
        async Task GetPackingBoxChildItems(ConsumptionService service, List<ShowOrderItemVModel> submittedShowItems)
        {
            service.ConsumptionLogic.SubmittedItems = submittedShowItems;

            var catcheMenuItemMenu = await CategoryMenuCache.GetCategoryMenuByPlanId(service.ConsumptionLogic.StaffInfo.DiscountPlanID);

            List<MenuModelCategory> cats = AccountService.GetCategoryListFromMenu(service.ConsumptionLogic.StaffInfo, catcheMenuItemMenu.MenuSetting); //这里的CategoryList是菜谱下菜品打折方案列表

            var showCats = service.LogicHelper.SetDishSaleType(cats); //通过你确定的菜品打折方案设定PC显示的菜品打折方案列表

            var allCats = service.LogicHelper.GetAllCanSellCategories(showCats);

            var showOrderItems = service.LogicHelper.CreateEmptyShowItems(allCats, service.ConsumptionLogic.MenuGroup); //生成空白提交单列表

            // As in the other overload, the merged list overwrites any earlier ShowItems.
            service.ConsumptionLogic.ShowItems = service.LogicHelper.MergeWithAlreadySubmittedItems(showOrderItems, submittedShowItems);
        }

        /// <summary>
        /// Issues one ChangeOrderItemAsync per order detail. If a detail is missing from all, the
        /// loop stops with MessageException after the earlier details have already changed.
        /// </summary>
        private async Task ReturnOrderItemsAsync(long id, List<OrderItemData> all, Dictionary<long, decimal> returnItems, LoginInfo? authUser = null)
        {
            foreach (var (orderDetailId, back) in returnItems)
            {
                // Lookup is by OrderDetailID. A detail removed since the dictionary was built
                // gives the reload message.
                var orderItem = all.Find(x => x.OrderDetailID == orderDetailId)
                    ?? throw new MessageException("数据已变化,请重新加载");

                // Abs makes the sign of back irrelevant. For example, an item of quantity 5 with
                // back -3 or 3 both give a new Quantity of 2, with OriginQuantity kept at 5.
                var param = new CpsDishChanged()
                {
                    OriginQuantity = orderItem.Quantity,
                    Quantity = orderItem.Quantity - decimal.Abs(back),
                    IsPriceChanged = true,
                    ItemPrice = orderItem.ItemPrice,
                    OriItemPrice = orderItem.OrItemPrice,
                    ItemAmount = orderItem.ItemAmount,
                    BackDishType = 2
                };
                // Each change is awaited before the next, so the changes run one at a time in
                // dictionary order.
                await ChangeOrderItemAsync(id, param, authUser);
            }
        }

        /// <summary>
        /// Wraps the given ConsumptionData in a new ConsumptionService for authUser and removes
        /// every passed present promotion along with the item map.
        /// </summary>
        private async Task RevokePresentPromotionsAsync(ConsumptionData consumption, List<ConsumptionPromoData> allPresentPromos, List<OrderItemData> allItems, Dictionary<long, decimal> presentItems, LoginInfo? authUser = null)
        {
            var service = new ConsumptionService(consumption, authUser);

            // The generic argument sets the parameter type that ChangePresentItemAsync works with.
            await service.ChangePresentItemAsync<WorkstagePresentItemParamBase>(presentItems, toRemovePresentPromos: allPresentPromos);
        }

        /// <summary>
        /// When isDiscount is false, all the given promotions are removed and none are added.
        /// Otherwise the current promotions whose RuleCalType is not 8 are applied again.
        /// </summary>
        private async Task ChangePromotionsAsync(long id, List<ConsumptionPromoData> all, List<ConsumptionPromoData> current, PromotionCode presentType, bool isDiscount)
        {
            // The consumption is loaded fresh by ID instead of reusing a caller's service.
            var service = await new ConsumptionService().GetConsumptionAsync(id);

            if (!isDiscount)
            {
                // An empty list is passed together with all as toRemovePresentPromos.
                await service.ChangeItemPromoAsync([], presentType, toRemovePresentPromos: all);
                return;
            }

            // Each kept promotion carries over its PromoId, Quantity and ExceptionalProdOid. For
            // example, three current promotions, one with RuleCalType 8, yield two parameters.
            var list = current.Where(x => x.RuleCalType != 8)
                  .Select(x => new ConsumptionPromoItemParam
                  {
                      PromoId = x.PromoId,
                      Quantity = x.Quantity,
                      ExceptionalProdOid = x.ExceptionalProdOid
                  }).ToList();

            // An empty list skips the call, so with only RuleCalType 8 promotions nothing changes.
            if (list.Count > 0)
                await service.ChangeItemPromoAsync(list, presentType);
        }

        /// <summary>
        /// Existing round-off promotions are deleted first in every case. A zero amount, or
        /// allow_round_off set to anything but 1 (default 0), therefore leaves the order with none.
        /// </summary>
        private async Task SetRoundOffAmountAsync(long consumptionId, decimal roundOffAmount, LoginInfo? authUser = null)
        {
            await ConsumptionService.DelRoundOffPromotionsAsync(consumptionId, authUser);

            if (roundOffAmount == 0 || !GlobalParams.GetParameterValueAsInt("allow_round_off", 0).Equals(1))
                return;

            // Only positive amounts go through the free-order permission check. For example, 0.5
            // is checked and -0.3 is added without a check.
            if (roundOffAmount > 0)
                this.EnsureFreeOrderPermission(consumptionId, roundOffAmount, authUser);

            // The round-off parameter is built from the signed amount, after the old promotions
            // were removed.
            var param = ConsumptionRoundOffParam.CreateInstance(roundOffAmount);

            // Adding runs after the delete above, so at most the one new round-off is added by
            // this call.
            await ConsumptionService.AddRoundOffPromotionsAsync(consumptionId, param, authUser);
        }

        /// <summary>
        /// Asks ConsumptionService for a free-order permission message and throws it as
        /// AuthorizationException when it is not blank.
        /// </summary>
        private void EnsureFreeOrderPermission(long consumptionId, decimal amount, LoginInfo? authUser = null)
        {
            var msg = ConsumptionService.CheckFreeOrderSpecialPermission(consumptionId, amount, authUser);

            ThrowIfAuthorizationFailed(msg);
        }

        /// <summary>
        /// 服务费减免操作
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<OrderLogicResult?> ServiceFeeOperation(ServiceFeeOperationRequest request)
        {
            if (request is null)
                return null;

            // The consumption is read through LogicParamsService, the same service used for the
            // execution and reload below.
            var consumption = await LogicParamsService.GetConsumptionAsync(request.ConsumptionId);
            var serviceFee = consumption.GetServiceFee();
            // A consumption without a service fee is rejected before the operation type is
            // examined.
            if (serviceFee is null)
                throw new BusinessException("没有菜品服务费");
            // Setting relief needs a non-zero Amt. Any other OperationType counts as cancel and
            // needs a non-zero Fee. For example, Amt 10 with Fee 0 allows set and rejects cancel.
            if (request.OperationType == ServiceFeeOperationRequest.OperationTypeSet)
            {
                if (serviceFee.Amt == 0)
                    throw new BusinessException("菜品服务费为零不能执行操作");
            }
            else
            {
                if (serviceFee.Fee == 0)
                    throw new BusinessException("还没有减免优惠");
            }
            // The checks above run outside the lambda, on the data read before it.
            await LogicParamsService.ExecuteLogicAsync((logic) =>
            {
                if (request.OperationType == ServiceFeeOperationRequest.OperationTypeSet)
                {
                    logic.OrderReliefServiceFee(true);
                }
                else
                {
                    logic.OrderReliefServiceFee(false);
                }
                // The lambda does its work synchronously, so it returns a completed ValueTask.
                return ValueTask.CompletedTask;
            }, request.ConsumptionId);
            // The caller receives the reloaded order, not the fee value itself.
            return await LogicParamsService.GetOrderReloadResultAsync(request.ConsumptionId);
        }
        #region 扫码支付
        /// <summary>
        /// 扫码支付请求
        /// 调用企业用户扫码消费接口，等待用户扫码绑定成功并完成支付
        /// </summary>
        /// <param name="request">扫码支付请求参数</param>
        /// <returns>扫码支付结果</returns>
        public async Task<ConsumptionScanPayResult?> ConsumptionScanPay(ConsumptionScanPayRequest request)
        {
            // A null request returns null and no payment call is made.
            if (request is null)
            {
                return null;
            }

            // 获取消费ID
            var consumptionId = request.consumptionID;

            // 获取消费服务
            var consumption = await new ConsumptionService().GetConsumptionAsync(consumptionId, null);

            // 构建扫码绑定URL参数
            var consumptionPayParam = new
            {
#pragma warning disable IDE1006 // 命名样式
                consumptionID = consumptionId
#pragma warning restore IDE1006 // 命名样式
            };

            var scanPaymentUrl = BarCodeScanPayment.WebAPIBarCodeDir + "?param=" + JsonConvert.SerializeObject(consumptionPayParam);
            // 构建订单金额参数
            var consumptionPayAmount = new ConsumptionPayAmount
            {
                wxPayment = request.wxPayment,
                aliPayment = request.aliPayment,
                unionPay = request.unionPay,
                consumetion = consumption.ConsumptionData
            };

            // 调用企业用户扫码消费服务
            // 注意：这个接口会长时间等待用户扫码
            try
            {
                // On modern .NET the GB2312 encoding needs a code-page provider to be registered.
                // If the lookup throws, the catch below returns it as a failed result.
                var resultMessage = await EnterpriseUserScanService.ConsumptionAsync(
                    scanPaymentUrl,
                    consumptionPayAmount,
                    Encoding.GetEncoding("GB2312")).ConfigureAwait(false);
                // When pointsPay is present, a second call is made and its response replaces the
                // first, so only the points-pay response is parsed.
                if (request.pointsPay != null)
                {
                    // The anonymous object's lowercase member names become the field names in the
                    // serialized points-pay data.
                    var pointsPay = new
                    {
                        remark = request.pointsPay.remark,
                        pointPlusQty = request.pointsPay.pointPlusQty,
                        pointPlusAmt = request.pointsPay.pointPlusAmt,
                        pointMntType = request.pointsPay.pointMntType,
                    };
                    resultMessage = await EnterpriseUserScanService.ConsumptionPointsPayAsync(
                    scanPaymentUrl,
                    consumptionPayAmount, pointsPay,
                    Encoding.GetEncoding("GB2312")).ConfigureAwait(false);
                }

                // 解析返回结果
                var responseModel = JsonConvert.DeserializeObject<EnterpriseUserScanConsumptionPayResponseModel>(resultMessage);

                // Success is true only when IsSuccess is 1. A null parse result gives Success
                // false with an empty message.
                return new ConsumptionScanPayResult
                {
                    Success = responseModel?.IsSuccess == 1,
                    Message = responseModel?.ErrMsg ?? string.Empty
                };
            }
            catch (Exception ex)
            {
                // Any exception from the calls or from parsing becomes a failed result that
                // carries the exception message.
                return new ConsumptionScanPayResult
                {
                    Success = false,
                    Message = ex.Message
                };
            }
        }

        /// <summary>
        /// 扫码支付查询
        /// 查询之前发起的扫码支付的结果
        /// </summary>
        /// <param name="request">查询请求参数</param>
        /// <returns>支付查询结果</returns>
        public async Task<ConsumptionScanPayResult?> ConsumptionScanPayQuery(ConsumptionScanPayQueryRequest request)
        {
            // A null request returns null and no query is sent.
            if (request is null)
            {
                return null;
            }

            // 获取消费ID
            var consumptionId = request.consumptionID;

            // 获取消费服务
            var consumption = await new ConsumptionService().GetConsumptionAsync(consumptionId, null);

            // 构建扫码绑定URL参数
            var scanUrlParameter = new
            {
                consumptionID = consumptionId
            };
            // The URL is built exactly as in ConsumptionScanPay, so the query refers to the same
            // consumption ID.
            var scanPaymentUrl = BarCodeScanPayment.WebAPIBarCodeDir + "?param=" + JsonConvert.SerializeObject(scanUrlParameter);

            // 构建订单金额参数
            var consumptionPayAmount = new ConsumptionPayAmount
            {
                wxPayment = request.wxPayment,
                aliPayment = request.aliPayment,
                unionPay = request.unionPay,
                consumetion = consumption.ConsumptionData
            };

            // 调用企业用户扫码消费查询服务
            try
            {
                // The query uses the same amounts and encoding as the payment call and also runs
                // with ConfigureAwait(false).
                var result = await EnterpriseUserScanService.ConsumptionQueryAsync(
                    scanPaymentUrl,
                    consumptionPayAmount,
                    Encoding.GetEncoding("GB2312")).ConfigureAwait(false);

                // 解析返回结果
                var queryResponse = JsonConvert.DeserializeObject<EnterpriseUserScanPayResponseModel>(result);

                // A null deserialization result goes to the fixed failure message instead of
                // throwing.
                if (queryResponse != null)
                {
                    // Balance, point and authorization fields are copied only on this branch. The
                    // failure results leave them at their defaults.
                    return new ConsumptionScanPayResult
                    {
                        Success = queryResponse.IsSuccess == 1,
                        Message = queryResponse.ErrMsg,
                        AuthType = queryResponse.AuthType,
                        IDCode = queryResponse.IDCode,
                        CurrentBalance = queryResponse.CurrentBalance,
                        ConsumptionBalance = queryResponse.ConsumptionBalance,
                        UserPoint = queryResponse.UserPoint,
                        PointsAmount = queryResponse.PointsAmount
                    };
                }
                else
                {
                    // The fixed message is used only when the response body parsed to null.
                    return new ConsumptionScanPayResult
                    {
                        Success = false,
                        Message = "扫码支付查询失败"
                    };
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including ones from deserialization, become a failed result with the
                // exception text.
                return new ConsumptionScanPayResult
                {
                    Success = false,
                    Message = ex.Message
                };
            }
        }
        #endregion
        #region   结账优惠（充值卡、h5卡支付、现金卡、电子卡、扫码支付）


        /// <summary>
        /// 询价 (应收金额) 接口
        /// 用于预估消费的应收金额，不会实际修改消费数据
        /// </summary>
        /// <param name="request">询价请求参数</param>
        /// <returns>询价结果</returns>

        public async Task<OrderLogicResult?> PrepareAmount(PrepareAmountRequest request)
        {

            // A null request returns null before any estimate is made.
            if (request is null)
                return null;
            // PaymentCalcParams is passed as the named payments argument for this consumption's
            // estimate.
            var o = await new ConsumptionService().PrepareAmountAsync(request.ConsumptionId, payments: request.PaymentCalcParams);
            // The response is the order reloaded after the estimate call.
            return await LogicParamsService.GetOrderReloadResultAsync(request.ConsumptionId);
        }


        #endregion
        #region   退款询价 退款预结账
        /// <summary>
        /// Runs RefundLogicService.PrepareAmount for the consumption and then returns the reloaded
        /// order. A null request returns null.
        /// </summary>
        public async Task<OrderLogicResult?> RefundPrepareAmount(MPosRefundPrepareAmountRequest request)
        {
            if (request is null)
            {
                return null;
            }
            var o = await RefundLogicService.PrepareAmount(request.ConsumptionId, null!);
            return await LogicParamsService.GetOrderReloadResultAsync(request.ConsumptionId);
        }
        #endregion
        #region 小吃退款预结账
        /// <summary>
        /// 小吃退款预结账
        /// </summary>
        public async Task SnackRefundPrepareAmount(MPosSnackRefundPrepareAmountRequest request)
        {
            if (request is null)
            {
                return;
            }
            PromotionCode? presentType = null;
            // An undefined PresentType leaves presentType null and is not rejected. A defined
            // value other than PresentAmount or PresentMaling throws BusinessException.
            if (Enum.IsDefined(typeof(PromotionCode), request.PresentType))
            {
                presentType = (PromotionCode)request.PresentType;
                if (presentType != PromotionCode.PresentAmount
                &&
                    presentType != PromotionCode.PresentMaling)
                {
                    throw new BusinessException("只支持赠菜");
                }
            }
            // Nothing is returned to the caller. Any result of the logic call stays inside
            // TryExecuteLogicAsync.
            await LogicParamsService.TryExecuteLogicAsync((logic) =>
            {
                return logic.TStoreRefundFeedingPrepareAmount(presentType: presentType);
            }, request.ConsumptionId);
        }
        #endregion
        #region 存取订金



        /// <summary>
        /// 存取订金
        /// </summary>
        public async Task<MPosDepositRefundResponse?> DepositRefund(MPosDepositRefundRequest request)
        {
            if (request is null)
                return null;
            // The amount is made non-negative in place on the request object, so -50 becomes 50
            // before RefundDepositAsync sees it.
            request.RefundAmount = decimal.Abs(request.RefundAmount);
            // The value the lambda produces becomes CookingListId in the response.
            var cookingListID = await LogicParamsService.TryExecuteLogicAsync((logic) =>
            {
                return logic.RefundDepositAsync(request.RefundAmount,
                    request.IsNotUseInvoice,
                    request.IsPrint);
            }, request.ConsumptionId);
            return new MPosDepositRefundResponse
            {
                CookingListId = cookingListID
            };
        }

        #region 使用订金
        /// <summary>
        /// 使用订金
        /// </summary>
        public async Task<OrderLogicResult?> UseDeposit(MPosUseDepositRequest request)
        {
            if (request is null)
                return null;
            await LogicParamsService.TryExecuteLogicAsync((logic) =>
            {
                // WorkStageFunctionId is cast to the WorkStageFunctionID enum as it is, and
                // IsPrint is passed through.
                return logic.TConsumptionDepositPayPrint(request.UsedDepositAmount,
                    (WorkStageFunctionID)request.WorkStageFunctionId,
                    request.IsPrint);
            }, request.ConsumptionId);
            // The caller gets the order reloaded after the deposit payment.
            return await LogicParamsService.GetOrderReloadResultAsync(request.ConsumptionId);
        }
        #endregion


        /// <summary>
        /// 订金全额退款
        /// </summary>
        public async Task<OrderLogicResult?> DepositFullRefund(MPosDepositFullRefundRequest request)
        {
            if (request is null)
                return null;
            await LogicParamsService.TryExecuteLogicAsync((logic) =>
            {
                // Both invoice and printer flags come straight from the request.
                return logic.FullRefundDepositAsync(request.IsNotUseInvoice, request.IsNotUsePrinter);
            }, request.ConsumptionId);
            // The reload returns the order after the full deposit refund.
            return await LogicParamsService.GetOrderReloadResultAsync(request.ConsumptionId);
        }
        /// <summary>
        /// 订金转消费
        /// </summary>
        public async Task<OrderLogicResult?> DepositChangeConsumption(MPosDepositChangeConsumptionRequest request)
        {
            if (request is null)
                return null;
            await LogicParamsService.TryExecuteLogicAsync((logic) =>
            {
                // Only UsedDepositAmount is passed. Its sign is not normalized here, unlike
                // RefundAmount in DepositRefund.
                return logic.UseDepositRechargeAmountPaymentAsync(request.UsedDepositAmount);

            }, request.ConsumptionId);
            // The reload shows the order after the deposit is applied as payment.
            return await LogicParamsService.GetOrderReloadResultAsync(request.ConsumptionId);
        }
        #endregion
        #region  团购券核销
        /// <summary>
        /// 团购券预校验
        /// 用于核销前的验证，检查团购券是否可用
        /// </summary>
        /// <param name="request">预校验请求参数</param>
        /// <returns>预校验结果</returns>
        public async Task<ThirdCouponPrepareResponseModel?> ThirdGroupCouponPrepare(ThirdGroupCouponPrepareRequest request)
        {
            if (request is null)
            {
                return null;
            }
            // 构建电子券请求参数
            var parameter = new ThirdGroupCouponPrepareRequestParam
            {
                ConsumptionId = request.ConsumptionId,
                OfflineVerifyCode = request.OfflineVerifyCode,
                VerifyCodeSource = request.VerifyCodeSource
            };

            // 根据 VerifyCode 前缀判断券类型
            var codeType = DetectThirdPlatformType(request.VerifyCode);
            // 调用团购券预校验
            var result = await ThirdCouponService2.GroupCouponPrepare(parameter, codeType);

            // The service result is returned unchanged, including a null one.
            return result;
        }

        /// <summary>
        /// 电子券核销
        /// </summary>
        /// <param name="request">核销请求参数</param>
        /// <returns>核销结果</returns>
        public async Task<OrderLogicResult?> ThirdGroupCouponVerify(ThirdGroupCouponVerifyRequest request)
        {
            if (request is null)
            {
                return null;
            }
            // 构建电子券请求参数
            var parameter = new ThirdGroupCouponPrepareRequestParam
            {
                ConsumptionId = request.ConsumptionId,
                OfflineVerifyCode = request.OfflineVerifyCode,
                VerifyCodeSource = request.VerifyCodeSource
            };

            // 根据 VerifyCode 前缀判断券类型
            var codeType = DetectThirdPlatformType(request.VerifyCode);
            // 构建核销请求参数
            var verifyParameter = new ThirdGroupCouponVerifyRequestParam
            {
                VerifyCode = request.VerifyCode,
                ConsumptionId = request.ConsumptionId,
                UserFeatures = request.UserFeatures ?? [],
                CouponUsingType = request.CouponUsingType
            };

            // 执行电子券核销
            await LogicParamsService.ExecuteLogicAsync((logic) =>
            {
                // The lambda ignores logic and returns GroupCouponVerify's task, so the verify
                // runs under ExecuteLogicAsync for this consumption.
                return ThirdCouponService2.GroupCouponVerify(parameter, verifyParameter, codeType);
            }, request.ConsumptionId);

            // 返回订单结果
            return await LogicParamsService.GetOrderReloadResultAsync(request.ConsumptionId);
        }

        /// <summary>
        /// 根据二维码内容判断团购券类型
        /// </summary>
        /// <param name="qrCode">二维码内容</param>
        /// <returns>团购券类型</returns>
        private static ThirdPlatformType DetectThirdPlatformType(string qrCode)
        {
            // 抖音一码多券格式
            if (qrCode.StartsWith("https://v.douyin.com", StringComparison.OrdinalIgnoreCase))
            {
                // The checks run in order and the first match wins, all case-insensitively. A null
                // qrCode throws NullReferenceException at the first check.
                return ThirdPlatformType.DouYinMulCoupon;
            }

            // 饿了么一码多券格式
            if (qrCode.StartsWith("ELE|", StringComparison.OrdinalIgnoreCase))
            {
                // Codes starting with ELE| are matched here before the substring test, so ELE|p:1
                // gives ElemeMulCoupon.
                return ThirdPlatformType.ElemeMulCoupon;
            }

            // 美团一码多券格式
            if (qrCode.Contains("p:", StringComparison.OrdinalIgnoreCase))
            {
                // This is a substring match anywhere in the code, so any other code containing p:
                // or P: maps to MtMultipleCoupon. Codes that match nothing fall back to
                // DouYinLifeCoupon.
                return ThirdPlatformType.MtMultipleCoupon;
            }

            // 默认为单品券
            return ThirdPlatformType.DouYinLifeCoupon;
        }
        #endregion

        #region 储值卡余额
        /// <summary>
        /// 获取预存款余额
        /// </summary>
        public async Task<DepositOrderListSummaryResponseModel> GetDepositOrderList(DepositOrderListParamModel request)
        {
            // The request goes to DepositOrderCache without a null check, and the summary is
            // returned unchanged.
            var r = await DepositOrderCache.GetDepositOrderListSummaryAsync(request).ConfigureAwait(false);

            return r;

        }

        /// <summary>
        ///  获取预存款订单详情
        /// </summary>
        public async Task<DepositOrderDetailViewModel> GetDepositOrderDetail(long id)
        {
            // The ID goes to DepositOrderCache as is, and its detail is returned unchanged.
            var r = await DepositOrderCache.GetDepositOrderDetailAsync(id);
            return r;
        }
        #endregion

    }
}
