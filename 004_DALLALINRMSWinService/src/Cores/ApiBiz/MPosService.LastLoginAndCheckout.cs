/*
 * Handles three mobile POS operations: rechecking a cached login session, applying a whole-order
 * manual discount, and closing an order. The login check looks up the cached session,
 * re-authenticates its stored name and password, and rebuilds the session. The discount applies
 * the change to a cloned order model and then runs a special-permission check on the promotion
 * records this produces. Checkout runs a fixed sequence: role and re-authorization checks,
 * service-fee status update, overpayment refunds, then payment, item and weight checks, then snack
 * or standard checkout, and finally a flush and MQTT broadcast for most order contexts.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.Exceptions;
using SqlSugar;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using static DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams.ManualOrderDiscountParamVModel;
using static DALLALIN.RMS.Models.ViewModels.MPos.CheckUserLastLoginRequest;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

/// <summary>
/// 提供 MPos 相关的服务方法。
/// </summary>
public partial class MPosService : BaseWebApiServiceFacade
{
    #region 用户认证

    /// <summary>
    /// 检查登录状态
    /// </summary>
    /// <param name="requestData">校验登录请求数据</param>
    /// <returns>Task</returns>
    /// <exception cref="CheckLoginException">当登录用户不存在或登录异常时抛出异常</exception>
    public async Task<LoginResult> CheckUserLastLoginAsync(CheckUserLastLoginRequest requestData)
    {
        // Terminal registration runs before the session lookup, so it happens even when the
        // session is then rejected.
        await RegisterTerminalAsync();
        var loginInfo = WebApiHelper.GetLoginSession(requestData.SessionId);
        if (loginInfo is null) throw new CheckLoginException("登录用户不存在!");

        // The cached session object is kept here because loginInfo is reassigned by AccountLogin
        // below.
        var cacheUser = loginInfo;
        // StaffSerial must match the cached LoginName exactly, using an ordinal, case-sensitive
        // string comparison.
        if (!requestData.StaffSerial.Equals(loginInfo.LoginName)) throw new CheckLoginException("登录用户不存在!");

        // Any failure inside this block is replaced by the generic re-login exception thrown in
        // the catch, including the wrong-password exception thrown just below.
        try
        {
            var accountService = new AccountService();
            loginInfo = accountService.AccountLogin(loginInfo.LoginName, loginInfo.Password, true);
            if (loginInfo is null) throw new CheckLoginException("用户名或密码错误");
            // Copies the cached password onto the fresh login info, so the session rebuilt by
            // LoginWithSession keeps the credentials that were just verified.
            loginInfo.Password = cacheUser.Password;
            return await LoginWithSession(requestData.SessionId, loginInfo);
        }
        catch
        {
            throw new CheckLoginException("用户登录异常,需要重新登录!");
        }
    }

    #endregion

    #region 价格和折扣

    /// <summary>
    /// 整单手动折扣（改扣率或减免金额）
    /// </summary>
    /// <param name="service"></param>
    /// <param name="param"></param>
    /// <returns></returns>
    /// <exception cref="MessageException"></exception>
    private async Task ApplyManualOrderDiscountAsync(ConsumptionService service, ManualOrderDiscountParamVModel param)
    {
        // The authorized user fills the Auth fields. The operator comes from the current context
        // and falls back to 0 and "" when there is no user.
        var authUser = GetAuthorizedLoginInfo();
        param.AuthId = authUser.StaffId;
        param.AuthName = authUser.DisplayName;

        param.OperatorId = ServiceContext.Current?.User?.StaffId ?? 0;
        param.OperatorName = ServiceContext.Current?.User?.DisplayName ?? "";

        // The discount is applied to a deep copy, so this method leaves service.OrderLogic
        // unchanged. Authorization is checked only by the special-permission calls below.
        var orderLogic = service.OrderLogic.DeepClone();
        orderLogic.SetOrderManualDiscount(param, validateAuthPermission: false);

        //查询抹零、改价记录
        var promoCode = param.Type == DiscountType.DiscountRate ? PromotionCode.ManualOrderDiscountRate : PromotionCode.ManualOrderDiscountAmount;
        var orderPromos = orderLogic.ConsumptionPromos.Where(p => p.PromoCode == promoCode).ToList();
        // If the discount produced no matching promotion record, no permission check is made.
        if (!orderPromos.IsNullOrEmpty())
        {
            //有抹零或整单改价记录
            if (param.Type == DiscountType.DiscountRate)
            {
                var consumptionIsNoWork = await ConsumptionService.CheckDiscountSpecialPermission(orderLogic.Consumption.Id, orderLogic.ConsumptionPromos, orderPromos, authUser);

                ThrowIfAuthorizationFailed(consumptionIsNoWork);
            }
            else
            {
                var consumptionIsNoWork = await ConsumptionService.CheckReduceSpecialPermission(orderLogic.Consumption.Id, orderLogic.ConsumptionPromos, orderPromos, authUser);

                ThrowIfAuthorizationFailed(consumptionIsNoWork);
            }
        }
    }

    #endregion

    #region 结账

    /// <summary>
    /// Each check below can throw a MessageException, which stops checkout before the snack or
    /// standard checkout call.
    /// </summary>
    public async Task<MPosCheckoutResult> MposCheckOut(MPosCheckoutRequest request)
    {
        if (request == null)
        {
            throw new MessageException("参数错误");
        }

        //后台操作员
        var authUser = this.CheckRole(Role.PosOperateType.OrderCloseOrder, "");

        //操作员和授权员
        var service = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
        // Unlike the discount method, Current is dereferenced directly here; only User is
        // null-checked.
        var operatorId = ServiceContext.Current.User?.StaffId ?? 0;
        var operatorName = ServiceContext.Current.User?.DisplayName ?? "";
        
        //判断是否需要授权结账问题
        var isSpecialPromotion = service.OrderLogic.ConsumptionPromos.Where(c => CoreConsts.SPECIALPERMISSIONPROMOTIONCODE.Contains(c.PromoCode)).ToList();
        // Only the first special-permission promotion's AuthId decides this. When it is above 0,
        // every matching promotion is re-checked against the authorized user.
        if (isSpecialPromotion?.Count > 0&&isSpecialPromotion[0].AuthId>0)
        {
            //authId和authName不为空，需要进行重新授权
            this.CheckRole(Role.PosOperateType.NoneRights, "");
            var authLoginInfo= this.GetAuthorizedLoginInfo();
            var isNoWork =await  ConsumptionService.CheckDiscountSpecialPermission(service.OrderLogic.Consumption.Id, service.OrderLogic.ConsumptionPromos, isSpecialPromotion,authLoginInfo);
            ThrowIfAuthorizationFailed(isNoWork);
        }
        
        // Percentage-based service fees are set to TempCalculated before any payment checks run.
        var orderFees = service.OrderLogic.OrderFees.Where(c => c.FeeItemCode == FeeCodeConstant.ServiceFeePercentageFeeCode).ToList();
        if (!orderFees.IsNullOrEmpty())
        {
            //修改时间服务费状态
            await service.ChangeTimeServiceFeeStatus(orderFees.Select(c => c.Id).ToList(), ServiceFeeTimeStatus.TempCalculated);
        }

        // Each (payId, returnAmount) pair is refunded before the outstanding-amount check, so
        // these refunds have already run even if that check then fails.
        if (!request.OverflowRefundAmounts.IsNullOrEmpty())
        {
            foreach (var (payId, returnAmount) in request.OverflowRefundAmounts)
            {
                //对超收进行退款
                await service.RefundPayAmount(new RefundPayAmountParam()
                {
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    PayId = payId,
                    RefundAmount = returnAmount
                });
            }
        }

        // Any nonzero balance, positive or negative, blocks checkout. For example, 0.01 still owed
        // throws.
        if (service.OrderLogic.TotalObligationAmount != 0)
        {
            throw new MessageException("未收款完成，不能结账！");
        }

        // Checkout needs at least one order item or one order fee.
        if (service.OrderLogic.OrderItems.IsNullOrEmpty() && service.OrderLogic.OrderFees.IsNullOrEmpty())
        {
            throw new MessageException("未存在商品或服务费，不能结账！");
        }

        // Any shown item still flagged IsWeigh blocks checkout. The message lists their names
        // joined with a full-width comma.
        var orderItems = service.OrderLogic.GetShowItems().Where(o => o.IsWeigh);
        if (!orderItems.IsNullOrEmpty())
        {
            throw new MessageException($"以下商品需要确认重量:{string.Join("，", orderItems.Select(c => c.ItemName))}");
        }

        // SnackOrder orders go to SnackCheckOut and all other order properties go to
        // StandartCheckOut. Both receive the same parameters, with AuthName taken from StaffName.
        if (service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.SnackOrder)
        {
            //快餐结账功能
            await service.SnackCheckOut(new CheckoutParamVModel()
            {
                PrintSettleBill = request.PrintSettleBill,
                OperatorId = operatorId,
                OperatorName = operatorName,
                AuthId = authUser?.StaffId ?? 0,
                AuthName = authUser?.StaffName ?? ""
            });
        }
        else
        {
            //堂食结账功能
            await service.StandartCheckOut(new CheckoutParamVModel()
            {
                PrintSettleBill = request.PrintSettleBill,
                OperatorId = operatorId,
                OperatorName = operatorName,
                AuthId = authUser?.StaffId ?? 0,
                AuthName = authUser?.StaffName ?? ""
            });
        }

        // A DineInBookingFirstAdd context skips both the flush and the checkout broadcast to other
        // clients.
        if (request.OrderContextType != MPosOrderContextType.DineInBookingFirstAdd)
        {
            await FlushPending();
            //通知服务客户端已经结账
            await PublishMqttMessage(request.ConsumptionId, MessageBusinessType.AlreadyCheckOutConsumption, MqttMsgType.AlreadyCheckOutConsumption, WebApiHelper.GetClientDeviceId(_request));
        }

        // Success is always true here, because every failure path above throws instead of
        // returning.
        return new MPosCheckoutResult()
        {
            Success = true,
        };
    }

    #endregion

    #region 其他

    #endregion
}
