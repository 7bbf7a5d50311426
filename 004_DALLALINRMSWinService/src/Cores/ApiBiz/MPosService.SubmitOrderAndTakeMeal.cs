/*
 * Handles mobile POS order actions: submitting cart items as an order, marking take-number meals
 * as taken or cancelled, restoring a hung snack order, and paying with a third-party group-buy
 * coupon. Order submission and coupon payment first resolve a consumption service with
 * GetConsumptionServiceAsync, check the operator's role, and hand the work to that service.
 * Outside fast-food contexts they then call FlushPending, and order submission also publishes an
 * MQTT table notice. Restoring a hung snack order creates a snack settle service, restores the
 * order into it, then creates another service whose state is returned.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Helpers;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel;
using DALLALIN.RMS.Models.ParamModel.TakeNumber;
using DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.Models.ResponseModel;
using DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Tasks;
using SqlSugar;
using System.Collections.Concurrent;
using BusinessDataCache = DALLALIN.RMS.Business.DataCache;
using BusinessConsumptionService = DALLALIN.RMS.Business.Services.ConsumptionService;
using BusinessInfrastructure = DALLALIN.RMS.Business.Infrastructure;
using BusinessOrderService = DALLALIN.RMS.Business.Services.OrderService;
using BusinessTakeNumberService = DALLALIN.RMS.Business.Services.TakeNumber.TakeNumberService;
using BusinessThirdCouponApi = DALLALIN.RMS.Business.Apis.ThirdCouponApi;
using DALLALIN.RMS.Business;
using Business = DALLALIN.RMS.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;



namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// Checks run in this order: null request, empty cart, no display items for the selected
        /// keys, the add-dish role, then the meal-time limit. Any failure throws MessageException
        /// before anything is saved.
        /// </summary>
        public async Task<SubmitOrderResult> SubmitOrder(SubmitOrderRequest request)
        {
            if (request == null)
            {
                throw new MessageException("参数错误");
            }
            BusinessConsumptionService scId = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            // A missing OrderLogic yields an empty list, so the following check throws a
            // MessageException instead of a null reference.
            List<OrderItemData> shopCartItems = scId.OrderLogic?.GetShopCartItems() ?? new List<OrderItemData>();
            if (shopCartItems.IsNullOrEmpty())
            {
                throw new MessageException("没有要下单的商品！");
            }
            // The same distinct ids select the display items and are later passed as GroupUniKeys,
            // so the save covers the set that was checked.
            List<string> platformCodes = CollectDistinctItemIds(request.GroupUniKeys, shopCartItems);
            List<ShowOrderItemVModel> showOrderItemVModels = GetShowItemsByKeys(scId, platformCodes);
            if (showOrderItemVModels.IsNullOrEmpty())
            {
                throw new MessageException("没有要下单的商品！");
            }
            CheckRole(Role.PosOperateType.加菜, "");
            BuildTableOrderVersionMap(showOrderItemVModels);
            CheckMealTimeLimit(scId);

            // Present items and packing-box child items are handled before the save and receive
            // the same display-item list.
            await ApplyPresentItemsAsync(scId, showOrderItemVModels);
            await GetPackingBoxChildItems(scId, showOrderItemVModels);
            // Without a current user, the operator id falls back to 0 and the name to an empty
            // string.
            LoginInfo operatorInfo = BusinessInfrastructure.ServiceContext.Current?.User;
            OrderDishParam orderDishParam = new OrderDishParam
            {
                CheckSaleout = true,
                IsCrossDish = true,
                OperatorId = operatorInfo?.StaffId ?? 0,
                OperatorName = operatorInfo?.DisplayName ?? string.Empty,
                PrintKitBill = request.PrintKitchenOrder,
                PrintTableBill = request.PrintCustomerMenu,
                IsOrderDish = true,
                GroupUniKeys = platformCodes
            };
            // Fast-food contexts save as a snack order. Every other context uses the standard save
            // with a null second argument.
            if (request.OrderContextType == MPosOrderContextType.FastFoot)
            {
                await scId.SaveSnackOrder(orderDishParam, false);
            }
            else
            {
                await scId.StandartSaveOrder(orderDishParam, null);
            }
            // Fast-food orders skip both the flush and the MQTT notice. Other contexts flush
            // pending work, then notify tables, tagging the message with the requesting client's
            // device id.
            if (request.OrderContextType != MPosOrderContextType.FastFoot)
            {
                await FlushPending();
                await PublishMqttMessage(request.ConsumptionId, MessageBusinessType.OrderDish, MqttMsgType.PosTableNotice_当有下单改变时, WebApiHelper.GetClientDeviceId(_request));
            }
            // The result carries nothing from the save; success is signalled by returning without
            // an exception.
            return new SubmitOrderResult();
        }

        /// <summary>
        /// Copies the id and converts the meal type by numeric cast into the take-number enum,
        /// marks the meal taken, and only then pushes the take-number notification.
        /// </summary>
        public async Task MposTakeMeel(MposTakeMeelRequest request)
        {
            TakeMeelParamModel takeMeelParam = new TakeMeelParamModel();
            takeMeelParam.Id = request.Id;
            takeMeelParam.TakeMeelType = (BusinessLogicCommon.Enums.TakeNumber.TakeMeelType)request.TakeMeelType;
            await new BusinessTakeNumberService().TakeMeel(takeMeelParam);
            await MqttMessageTask.PublishTakeNumberNotify();//推送取号信息
        }
        /// <summary>
        /// Cancelling only forwards the id and, unlike taking a meal, publishes no take-number
        /// notification.
        /// </summary>
        public async Task MposTakeMeelCancel(MposTakeMeelCancelRequest request)
        {
            await new BusinessTakeNumberService().TakeMeelCancel(request.Id);
        }

        /// <summary>
        /// 取快餐挂单
        /// </summary>
        public async Task<SnackHangOrderOperationResponse> TakeSnackHangOrderRequest(TakeSnackHangOrderRequest request)
        {
            CheckRole(Role.PosOperateType.取单, "");
            // The role check runs first, so an unauthorized operator fails before the id is
            // validated. Zero or negative ids are rejected.
            if (request.HangOrderId <= 0)
            {
                throw new MessageException("请选择要取的挂单");
            }
            var (userName, staffId) = GetClientAndDeviceIds();

            // A fresh snack settle service must have order logic before the hung order can be
            // restored into it.
            var consumptionService = await BusinessOrderService.CreatePOSSnackSettle(userName, staffId, null, true);
            if (consumptionService?.OrderLogic == null)
            {
                throw new MessageException("创建快餐单失败");
            }

            //取挂单
            await consumptionService.ReStoreFromHangOrder(request.HangOrderId, userName, staffId);

            //再次压单
            consumptionService = await BusinessOrderService.CreatePOSSnackSettle(userName, staffId, null, true);
            // The response describes the service created after the restore, not the one the hung
            // order was restored into.
            SnackHangOrderOperationResponse snackHangOrderOperationResponse = new SnackHangOrderOperationResponse()
            {
                CurrentOrder = BuildOrderLogicResult(consumptionService)
            };
            return snackHangOrderOperationResponse;
        }

        public async Task<OrderLogicResult> ThirdGroupCouponPay(ThirdGroupCouponVerifyRequest request)
        {
            // A missing request, a non-positive consumption id, or a blank coupon code is rejected
            // before the role check.
            if (request == null || request.ConsumptionId <= 0 || request.CouponCode.IsNullOrWhiteSpace())
            {
                throw new MessageException("参数错误");
            }
            var staff = CheckRole(Role.PosOperateType.返券, "");
            // All spaces are removed, so "1234 5678" becomes "12345678" before platform detection
            // and submission.
            string couponCode = request.CouponCode.Replace(" ", "");
            // When the request says RMSThird, the platform is detected from the cleaned code. Any
            // other value is used as given.
            ThirdPlatformType platformType = request.ThirdPlatformType != ThirdPlatformType.RMSThird ? request.ThirdPlatformType : DetectThirdPlatformType(couponCode);
            List<BiPaymentPatternInfo> payments = DataCache.Instance.GetCheckoutGroupCouponPayments();
            // The payment method is matched by comparing the platform's integer value
            // with the payment's PaymentPatternType. If nothing matches, the first configured group-buy payment is
            // used. The call fails only when none are configured.
            BiPaymentPatternInfo payment = payments.FirstOrDefault(x => x.PaymentPatternType == (int)platformType);
            if (payment == null)
            {
                payment = payments.FirstOrDefault();
            }

            if (payment == null)
            {
                throw new MessageException("没有配置团购支付方式");
            }

            // Template information is checked only after a payment method has been resolved, so a
            // missing configuration error takes precedence.
            if (request.ThirdCouponTemplateVModel == null)
            {
                throw new MessageException("券信息不完整，请重新查询");
            }

            BusinessConsumptionService consumptionService = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            // A used-coupon count of 0 or less becomes 1 (0 → 1, while 3 stays 3). The request
            // model below applies the same default.
            ThirdGroupCouponPayExtraVModel extraVModel = new ThirdGroupCouponPayExtraVModel()
            {
                CouponInfo = request.ThirdCouponTemplateVModel,
                AvailableNum = request.AvailableNum,
                UsedCouponNum = (request.UsedCouponNum > 0 ? request.UsedCouponNum : 1)
            };
            // Amount is sent as zero. The authorizer is the staff returned by the role check,
            // while the operator comes from the current service context.
            ThirdGroupCouponPayParamVModel requestModel = new ThirdGroupCouponPayParamVModel()
            {
                Amount = decimal.Zero,
                AuthId = staff.StaffId,
                AuthName = BuildStaffLabel(staff),
                CouponInfo = extraVModel,
                OperatorId = BusinessInfrastructure.ServiceContext.Current.User?.StaffId ?? 0,
                OperatorName = BusinessInfrastructure.ServiceContext.Current.User?.DisplayName ?? "",
                UsedCouponNum = (request.UsedCouponNum > 0 ? request.UsedCouponNum : 1),
                CouponCodes = request.CouponCodes,
                AvailableNum = request.AvailableNum,
                CouponCode = couponCode,
                PlatformType = platformType,
                ThirdCouponItemId = request.ThirdCouponTemplateVModel?.ThirdCouponItemId ?? "",
                VerifyRequestId = request.VerifyRequestId
            };
            await consumptionService.ThirdGroupCouponPay(requestModel, payment);
            // Only non-fast-food contexts flush pending work. No MQTT notice is published after a
            // coupon payment.
            if (request.OrderContextType != MPosOrderContextType.FastFoot)
            {
                await FlushPending();
            }
            // The result is built from the same consumption service after the payment has been
            // applied.
            return BuildOrderLogicResult(consumptionService);
        }
    }
}
