/*
 * Serves member recharge and score-flow pages, reverses settled dine-in orders, refreshes a local
 * member card from the cloud and returns a page of shop orders. The paging methods copy request
 * fields into query models, adding optional filters only when they carry a usable value, and send
 * them to MemberApi. Reversal loads the order through ConsumptionService, checks that it is
 * settled, then sends a bar or a normal order to its own reversal routine. The card helper logs
 * any failure instead of throwing. The shop order query goes through OrderBusiness and returns the
 * list with its total count.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Json;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime;
using System.Text.Json;
using System.Threading.Tasks;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DQIntegrated = DALLALIN.RMS.BusinessLogicCommon.Enums;
using BusinessLogic = DALLALIN.RMS.BusinessLogicCommon.Enums;
using EnumsMember = DALLALIN.RMS.BusinessLogicCommon.Enums;
using OrderAmountLogic = DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using UIModels = DALLALIN.RMS.BusinessLogicCommon.Models;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// POS机API
    /// </summary>
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// 会员充值列表分页查询
        /// </summary>
        public async Task<PageData<MemberRechargeListResponse>> GetMemberRechargePageList(MPosMemberPageRequest request)
        {
            // Every member recharge query must pass the member-operation role check before the
            // query is built.
            this.CheckRole(PosOperateType.Member, "");

            // Paging and mobile are copied as they are; the remaining criteria are set below only
            // when present.
            var queryParam = new QueryRechargePageListParamModel
            {
                PageNum = request.PageNum,
                PageSize = request.PageSize,
                Mobile = request.Mobile
            };

            // A null or non-positive filter means no filter, so the query property stays unset;
            // for example, a value of 2 becomes MemberOrderStatus 2.
            if (request.StatusFilter.HasValue && request.StatusFilter.Value > 0)
                queryParam.OrderStatus = (MemberOrderStatus)request.StatusFilter.Value;

            if (request.BusinessTypeFilter.HasValue && request.BusinessTypeFilter.Value > 0)
                queryParam.BusinessType = (DQIntegrated.BusinessType)request.BusinessTypeFilter.Value;

            if (request.BeginTime.HasValue)
                queryParam.BeginTime = request.BeginTime.Value;

            if (request.EndTime.HasValue)
                queryParam.EndTime = request.EndTime.Value;

            // Card and member ids of zero or less are treated as not given.
            if (request.CardId > 0)
                queryParam.CardId = request.CardId;

            if (request.MemberId > 0)
                queryParam.MemberId = request.MemberId;

            // The query model is sent to MemberApi, and its page is returned without change.
            return await new MemberApi().RechargeQueryPageList(queryParam);
        }

        /// <summary>
        /// 会员积分流水分页查询
        /// </summary>
        public async Task<PageData<MemberCardScoreFlowResponse>> GetMemberCardScoreFlowPageList(MPosMemberFlowPageRequest request)
        {
            // Unlike the other filters, the card id is always copied, even when it is zero.
            var queryParam = new QueryAccountFlowPageListParamModel
            {
                PageNum = request.PageNum,
                PageSize = request.PageSize,
                CardId = request.CardId
            };

            // As in the recharge query, a business type of zero or less leaves the type
            // unfiltered.
            if (request.BusinessTypeFilter.HasValue && request.BusinessTypeFilter.Value > 0)
                queryParam.BusinessType = (DQIntegrated.BusinessType)request.BusinessTypeFilter.Value;

            if (request.BeginTime.HasValue)
                queryParam.BeginTime = request.BeginTime.Value;

            if (request.EndTime.HasValue)
                queryParam.EndTime = request.EndTime.Value;

            return await new MemberApi().GetScoreFlowPageList(queryParam);
        }

        /// <summary>
        /// 会员反结账
        /// </summary>
        public async Task<MPosReSettleResult> ReSettleMemberOrder(MPosReSettleRequest request)
        {
            // A missing request or a non-positive consumption id is rejected before any role check
            // or data load.
            if (request == null || request.ConsumptionId <= 0)
                throw new MessageException("参数错误");

            // The cross-day flag chooses which permission is checked, and the same flag is also
            // passed to the reversal routine.
            if (request.IsCrossDayReSettle)
                this.CheckRole(PosOperateType.OrderOverBill, "");
            else
                this.CheckRole(PosOperateType.OrderReSettle, "");

            // Builds the order logic from the id; its Consumption root is null when the order
            // cannot be found.
            var logic = await ConsumptionService.CreateConsumptionLogicByConsumptionId(request.ConsumptionId);
            var root = logic.Consumption;

            // Only an order in AlreadySettle status can be reversed, so a missing or open order
            // stops here.
            if (root == null || root.ConsumptionStatus != DQIntegrated.DiningOrderStatus.AlreadySettle)
                throw new MessageException("订单状态非结账状态，无法操作");

            // With no user in context, the id falls back to 0 and the name to empty; the same
            // operator is also recorded as the authorizer.
            var operatorId = ServiceContext.Current.User?.StaffId ?? 0;
            var operatorName = ServiceContext.Current.User?.DisplayName ?? string.Empty;

            // Both branches build the same parameter model; only the service method called
            // differs.
            if (root.OrderProperty == OrderPropertyType.Bar)
            {
                // 酒水订单反结账
                await ConsumptionService.ReSettleForSnack(new OrderAmountLogic.BusinessParams.ConsumptionReSettleParamVModel
                {
                    ConsumptionId = request.ConsumptionId,
                    ReasonId = request.ReasonId,
                    ReasonName = request.ReasonName,
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    AuthId = operatorId,
                    AuthName = operatorName,
                    DeviceSn = ServiceContext.Current?.RequestTerminal?.Code ?? "",
                    TerminalId = ServiceContext.Current?.RequestTerminal?.DeviceId ?? 0,
                    IsCrossDayReSettle = request.IsCrossDayReSettle
                });
            }
            else if (root.OrderProperty == OrderPropertyType.Normal)
            {
                // 普通消费反结账
                await ConsumptionService.ReSettleForStandart(new OrderAmountLogic.BusinessParams.ConsumptionReSettleParamVModel
                {
                    ConsumptionId = request.ConsumptionId,
                    ReasonId = request.ReasonId,
                    ReasonName = request.ReasonName,
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    AuthId = operatorId,
                    AuthName = operatorName,
                    DeviceSn = ServiceContext.Current?.RequestTerminal?.Code ?? "",
                    TerminalId = ServiceContext.Current?.RequestTerminal?.DeviceId ?? 0,
                    IsCrossDayReSettle = request.IsCrossDayReSettle
                });

                // Only the normal-order branch awaits FlushPending after the reversal.
                await FlushPending();
            }
            else
            {
                // Any order property other than Bar or Normal is refused.
                throw new MessageException("外卖订单不允许反结账");
            }

            // Success is reported only after the chosen branch has finished without throwing.
            return new MPosReSettleResult { Success = true };
        }

        /// <summary>
        /// 从云端获取会员卡信息并更新本地会员卡
        /// </summary>
        private static async Task ProcessCardAsync(ConsumptionService service, long cardId)
        {
            // A card id of zero skips the cloud call entirely.
            if (cardId == 0) return;

            // A null card from the cloud leaves the local card unchanged.
            try
            {
                var cardModel = await new MemberApi().GetMemberCardById(cardId);
                if (cardModel != null)
                {
                    await service.OnlyUpdateMemberCard(cardModel);
                }
            }
            catch (Exception cardEx)
            {
                // The failure is logged and swallowed, so the caller continues as if no update
                // were needed.
                LogUtil.Error("获取会员卡信息失败", cardEx);
            }
        }

        /// <summary>
        /// 获取门店订单统计（含列表）
        /// </summary>
        /// <param name="request">订单列表请求参数</param>
        /// <returns>订单列表及计数</returns>
        public async Task<ShopOrderListResult> GetShopOrders(ShopOrderListRequest request)
        {
            // The request fields are passed by position, so their order must match the QueryOrders
            // signature.
            var orderBusiness = new OrderBusiness();
            var (orders, totalCount) = await orderBusiness.QueryOrders(
                request.FilterParam,
                request.Keyword,
                request.KeywordDimension,
                request.OrderStatus,
                request.CurrentPage,
                request.PageSize);

            // The tuple from the query is copied straight into the result, with no further
            // filtering.
            return new ShopOrderListResult
            {
                List = orders,
                TotalCount = totalCount
            };
        }
    }
}
