/*
 * Covers several mobile POS endpoints: member card search, the take-number call list, member
 * verification SMS, and service-fee and dish-range changes on a consumption. Fee and dish-range
 * calls share one pattern. They load a consumption service through GetConsumptionServiceAsync,
 * apply the change to it, send a table refresh through FlushPending unless the context is takeout,
 * and build the reply from that same service instance. The two private helpers notify clients over
 * the local TCP host and also over MQTT when cloud forwarding is enabled.
 */
using NetCoreServer;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Helpers;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.TakeNumber;
using DALLALIN.RMS.WinService.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// MPOS服务
    /// </summary>
    public partial class MPosService : BaseWebApiServiceFacade
    {
        public async Task<List<CardVModel>> SearchMemberCard(SearchMemberCardRequest requestData)
        {
            // Null or whitespace search text is rejected before any permission check or remote
            // lookup is made.
            if (requestData.SearchText.IsNullOrWhiteSpace())
            {
                throw new MessageException("请输入手机号/手机号后4位");
            }

            // The 会员登记 permission is checked only when the request sets this flag; otherwise the
            // search runs without that check.
            if (requestData.IsCheckMemberLoginPower)
            {
                this.CheckRole(PosOperateType.会员登记, "");
            }

            // The member API result is returned unchanged, with the search text used as the
            // keyword exactly as given.
            var result = await new MemberApi().SearchMembers(new SearchMemberCardPageParam
            {
                SearchKeyWord = requestData.SearchText
            });

            return result;
        }
        public async Task<MposTakeNumberSearchResult> GetTakeNumberCallList(MposTakeNumberSearchRequest request)
        {
            var business = new TakeNumberBusiness();
            // A non-positive Limit falls back to TableOrderVersionHistoryLimit; for example, Limit
            // 0 uses that constant, while Limit 20 passes 20.
            var orders = await business.SearchTakeNumberCallList(request.SearchNumber, request.Limit > 0 ? request.Limit : TableOrderVersionHistoryLimit);
            return new MposTakeNumberSearchResult
            {
                Orders = orders
            };
        }
        /// <summary>
        /// 发送会员验证码
        /// </summary>
        /// <returns></returns>
        public async Task<SendMemberVerifyCodeResult> SendMemberVerifyCode(SendMemberVerifyCodeRequest request)
        {
            // The result only wraps the boolean returned by the SMS API for this card and mobile
            // number.
            var success = await new SmsSendApi().SendMemberVerifyCode(request.CardId, request.Mobile);

            return new SendMemberVerifyCodeResult
            {
                Success = success
            };
        }
        /// <summary>
        /// 发送订单变更消息
        /// </summary>
        /// <param name="consumptionId"></param>
        /// <returns></returns>
        private static async Task PublishMqttMessage(long consumptionId, MessageBusinessType bizType, MqttMsgType msgType, string deviceId)
        {
            // A non-positive consumption id sends nothing on either channel. Otherwise the TCP
            // message is always sent first, and the MQTT publish follows only when cloud
            // forwarding is on.
            if (consumptionId > 0)
            {
                TcpServerHostTask.SendOrderChangedMsg(consumptionId, bizType, deviceId);
                if (MqttMessageTask.IsCloudForwardRequest)
                {
                    await MqttMessageTask.PublishOrderChangedMsg(consumptionId, msgType, deviceId);
                }
            }
        }

        /// <summary>
        /// 发送刷新消息
        /// </summary>
        /// <returns></returns>
        private static async Task FlushPending()
        {
            // Local TCP clients get a table refresh; the cloud copy is an MQTT message with
            // MsgType None rather than an order-specific payload.
            TcpServerHostTask.SendTableRefreshMsg();
            if (MqttMessageTask.IsCloudForwardRequest)
            {
                await MqttMessageTask.PublishMPOSMsgData(new MqttMsgVModel
                {
                    MsgType = MqttMsgType.None,
                });
            }
        }

        public async Task<OrderLogicResult> CreateOrderServiceFee(ServiceFeeOperationRequest request)
        {
            // The null check comes before the role checks, so a missing body fails with a
            // parameter error instead of a permission error.
            if (request == null)
            {
                throw new MessageException("参数错误");
            }

            // Every operation needs the 下单服务费 permission, and 备用金 fee types also need 下单备用金, so
            // both checks must pass.
            this.CheckRole(PosOperateType.下单服务费, "");

            if (request.FeeType == BusinessLogicCommon.Enums.OrderFeeType.备用金)
            {
                this.CheckRole(PosOperateType.下单备用金, "");
            }

            // Every switch case works on this one service instance, and BuildOrderLogicResult
            // later reads its updated state.
            var business = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            switch (request.OperationType)
            {
                case ServiceFeeOperationType.新增服务费:
                    {
                        if (request.FeeType == BusinessLogicCommon.Enums.OrderFeeType.服务费)
                        {
                            // The plan is looked up in the cached plan list by PlanId. A
                            // non-positive OrderId or an unknown plan both give the same error.
                            var serviceFeePlan = DataCache.Instance.ServiceFeePlanModels.FirstOrDefault(item => item.PlanId == request.PlanId);
                            if (request.OrderId <= 0 || serviceFeePlan == null)
                            {
                                throw new MessageException("请选择服务费");
                            }

                            await business.CreateOrderServiceFee(request.OrderId, serviceFeePlan);
                        }
                        else if (request.FeeType == BusinessLogicCommon.Enums.OrderFeeType.备用金)
                        {
                            // The order is searched only among the orders already loaded into this
                            // consumption's logic. The deposit is then computed from its people
                            // count, the order, the consumption and the online config's collection
                            // method and amount.
                            var order = business.OrderLogic.Orders.FirstOrDefault(x => x.Order.Id == request.OrderId);
                            if (order == null)
                            {
                                throw new MessageException("订单不存在!");
                            }

                            var polies = DataCache.Instance.OnlineConfig;
                            var depositFee = BaseService.CreateDepositFee(
                                order.Order.PeopleNum,
                                order.Order,
                                business.OrderLogic.Consumption,
                                polies.DepositCollectionMethod,
                                polies.DepositCollectionAmount
                            );
                            await business.CreatePrepareAmountServiceFee(depositFee);
                        }
                    }
                    // If FeeType is neither 服务费 nor 备用金, the add case changes nothing, but the
                    // refresh below still runs.
                    break;
                case ServiceFeeOperationType.废弃服务费:
                    // This case and the ones below use FeeId, not OrderId or PlanId.
                    await business.RemoveOrderServiceFee(request.FeeId);
                    break;
                case ServiceFeeOperationType.修改服务费原金额:
                    // Operator details come from the current context user and fall back to 0 and
                    // an empty name when there is no user.
                    await business.ChangeServieFeeOriginAmount(request.FeeId,
                        new ChangeServiceFeeParamVModel
                        {
                            Amount = request.Amount,
                            OperatorId = ServiceContext.Current.User?.StaffId ?? 0,
                            OperatorName = ServiceContext.Current.User?.DisplayName ?? string.Empty
                        });
                    break;
                case ServiceFeeOperationType.更新计时服务费状态:
                    // The single FeeId is wrapped in a list because the status call accepts many
                    // ids.
                    await business.ChangeTimeServiceFeeStatus(new List<long> { request.FeeId }, request.TimeStatus);
                    break;
                case ServiceFeeOperationType.更新计时服务费暂停时间:
                    await business.TimerServiceStopDuration(request.FeeId, request.StopDuration);
                    break;
                case ServiceFeeOperationType.更新计时服务费开始时间:
                    await business.ChangeServieFeeBeginTime(request.FeeId, request.BeginTime);
                    break;
                default:
                    // An unknown operation type throws before any refresh is sent.
                    throw new MessageException("Unsupported service fee operation");
            }

            // Takeout contexts skip the table refresh, since they have no table view to update.
            if (request.OrderContextType != MPosOrderContextType.Takeout)
            {
                await FlushPending();
            }

            return BuildOrderLogicResult(business);
        }

        public async Task<OrderLogicResult> SetGroupSaveOrderDishRange(SetGroupSaveOrderDishRangeRequest request)
        {
            // A null request or an empty OrderIds list is rejected before the consumption is
            // loaded.
            if (request == null || request.OrderIds.IsNullOrEmpty())
            {
                throw new MessageException("请选择下单桌台");
            }

            var business = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            await business.SetGroupSaveOrderDishRange(request.OrderIds);

            if (request.OrderContextType != MPosOrderContextType.Takeout)
            {
                await FlushPending();
            }

            // The reply reflects the same service instance that the range change was applied to.
            return BuildOrderLogicResult(business);
        }
    }
}
