/*
 * Handles member-related requests from the point-of-sale side by turning each request object into
 * the parameter model the member or coupon API expects, then returning that API's answer. The two
 * paged queries (consumption flow and card package purchases) copy in only the filters the caller
 * actually supplied. Coupon gifting checks the operator's role, builds a trade number and stamps
 * the request with terminal, business date and handover data. The coupon query fetches the
 * member's available coupons and saves them into the current consumption before returning a
 * rebuilt order result. The log query reads operation logs by consumption or order id and keeps
 * either the invoice logs or all the others.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.MPos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// MPos业务
    /// </summary>
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// 查询会员消费流水列表（分页）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<PageData<ConsumeFlowListResponse>> MemberConsumeFlowPageListQuery(MPosMemberPageRequest request)
        {
            // PageNum, PageSize and MemberId are copied as they are; nothing here checks that they
            // are positive.
            var queryVModel = new QueryConsumePageListVModel()
            {
                PageNum = request.PageNum,
                PageSize = request.PageSize,
                MemberId = request.MemberId
            };

            // Each time bound is set only when the caller sent one, so a missing bound keeps the
            // view model's default value.
            if (request.BeginTime.HasValue)
            {
                queryVModel.BeginTime = request.BeginTime.Value;
            }

            if (request.EndTime.HasValue)
            {
                queryVModel.EndTime = request.EndTime.Value;
            }

            // 调用会员API查询消费流水列表
            var memberApi = new MemberApi();
            // The page from the member API is passed back unchanged.
            var result = await memberApi.QueryConsumeFlowList(queryVModel);
            return result;
        }

        /// <summary>
        /// 查询会员卡套餐购买记录列表（分页）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<PageData<MemberCouponPackageBuyListResponse>> GetCouponPackageBuyPageList(MPosMemberPageRequest request)
        {
            // Mobile is always copied, even when null or empty; the other filters below are added
            // only when they carry a value.
            var queryParam = new QueryCouponPackageBuyPageListParamModel()
            {
                PageNum = request.PageNum,
                PageSize = request.PageSize,
                Mobile = request.Mobile,
            };

            // 状态筛选：0=全部
            if (request.StatusFilter.HasValue && request.StatusFilter.Value > 0)
            {
                // Zero means "all", so only positive values are cast. For example, StatusFilter 2
                // becomes (MemberOrderStatus)2, while null, 0 or any negative value leaves
                // OrderStatus unset.
                queryParam.OrderStatus = (MemberOrderStatus)request.StatusFilter.Value;
            }

            // 时间筛选
            if (request.BeginTime.HasValue)
            {
                queryParam.BeginTime = request.BeginTime.Value;
            }

            if (request.EndTime.HasValue)
            {
                queryParam.EndTime = request.EndTime.Value;
            }

            // 指定会员卡号
            if (request.CardId > 0)
            {
                // A card id of zero or less is treated as no filter.
                queryParam.CardId = request.CardId;
            }

            // 指定会员ID
            if (request.MemberId > 0)
            {
                // A member id of zero or less is treated as no filter, so the query then relies on
                // the other filters.
                queryParam.MemberId = request.MemberId;
            }

            // 调用会员API查询会员卡套餐购买记录列表
            var memberApi = new MemberApi();
            var result = await memberApi.CouponPackageBuyQueryPageList(queryParam);
            return result;
        }

        /// <summary>
        /// 会员卡赠送优惠卷给会员
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<PushMemberCouponResponse> PushMemberCoupon(MPosPushCouponRequest request)
        {
            // The role check runs before the request is validated, so an operator without the
            // gifting right is rejected even when the coupon list is empty.
            CheckRole(PosOperateType.赠送优惠卷);

            // A null request and an empty or null Coupons list both stop here with a user-facing
            // message, before any API call.
            if (request == null || request.Coupons.IsNullOrEmpty())
            {
                throw new MessageException("请选择要发放的优惠券");
            }

            // TradeNo is the caller's IdempotencyKey when that key is not blank, so repeating a
            // request with the same key sends the same trade number. Otherwise it joins, with no
            // separators, the business type's integer value, the shop code and a new snowflake id.
            // The payment fields are zeros or empty strings, and HandoverId is awaited while the
            // model is being built.
            var memberCouponParamModel = new PushMemberCouponParamModel
            {
                // 请求前必填属性
                BusinessType = BusinessType.POS人工发放优惠券,
                PaymentPatternId = 0,
                PaymentPatternName = string.Empty,
                PaymentPatternType = 0,
                PaymentAccountType = 0,
                TradeNo = !string.IsNullOrWhiteSpace(request.IdempotencyKey)
                    ? request.IdempotencyKey
                    : $"{(int)BusinessType.POS人工发放优惠券}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
                TerminalType = ServiceContext.Current.RequestTerminal.TerminalType,
                TerminalId = ServiceContext.Current.RequestTerminal?.DeviceId ?? 0,
                BusinessDate = DataCache.Instance.CurrentBusinessDate,
                HandoverId = await DALLALIN.RMS.Business.Services.Handover.HandoverService.GetCurrentHandoverIdAsync(),

                // 非必填属性
                BarCode = string.Empty,
                BusinessId = 0,
                OperationAmount = 0,
                JhfMerchantCode = string.Empty,
                Remark = string.Empty,
                // 必要属性
                GiveCoupons = request.Coupons
                    .Select(item => new GiveCouponConfig
                    {
                        CouponTemplateName = item.CouponTemplateName,
                        GiveCount = item.GiveCount,
                        CouponTemplateId = item.CouponTemplateId
                    })
                    .ToList(),
                MemberId = request.MemberId,
            };

            // Each selected coupon becomes one GiveCouponConfig carrying its template id, template
            // name and count; the count is not checked here.
            var memberApi = new MemberApi();
            var result = await memberApi.PushMemberCoupon(memberCouponParamModel);
            return result;
        }

        /// <summary>
        /// 直接查询可用优惠券并即保存（展示和绑定分离）
        /// </summary>
        /// <param name="request">查询并保存优惠券请求</param>
        /// <returns>订单逻辑结果</returns>
        public async Task<OrderLogicResult?> QueryAndSaveCouponsAsync(MPosQueryAndSaveCouponsRequest request)
        {
            // A positive MemberId is required; a null request or a MemberId of 0 fails with a
            // parameter error.
            if (request is null || request.MemberId <= 0)
            {
                throw new MessageException("参数错误");
            }

            // A null list of used coupon ids is replaced by an empty one, so the coupon API always
            // receives a list.
            var usedCouponIds = request.UsedCouponIds ?? new List<long>();

            // 查询可用优惠券
            var couponApi = new CouponApi();
            var availableCoupons = await couponApi.QueryCouponList(request.MemberId, usedCouponIds, true);

            // If no coupons are available, the method returns null before it loads the consumption
            // service, so callers must handle a null result.
            if (availableCoupons.IsNullOrEmpty())
            {
                return null;
            }

            // 获取消费服务
            var consumptionService = await GetConsumptionServiceAsync(
                request.ConsumptionId,
                request.OrderContextType);

            // 保存优惠券订单项
            await consumptionService.SaveCoupons(availableCoupons);

            // The result is built from the consumption service after the save, so it reflects the
            // coupons that were just added.
            return BuildOrderLogicResult(consumptionService);
        }

        /// <summary>
        /// 查询会员卡套餐记录的操作日志
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<OrderOperationLogResult> GetOrderOperationLogs(OrderOperationLogRequest request)
        {
            // The role check runs before any lookup.
            CheckRole(PosOperateType.查询会员卡套餐记录的操作日志);

            var commonBusiness = new CommonBusiness();
            // ConsumptionId wins when both ids are set. If neither id is positive, the list stays
            // empty and the result holds no logs.
            List<PosOrderOperationLogInfo> matchedLogs;

            // 优先使用 ConsumptionId 查询
            if (request.ConsumptionId > 0)
            {
                matchedLogs = await commonBusiness.QueryAsync<PosOrderOperationLogInfo>(x => x.ConsumptionId == request.ConsumptionId);
            }
            // 其次使用 OrderId 查询
            else if (request.OrderId > 0)
            {
                matchedLogs = await commonBusiness.QueryAsync<PosOrderOperationLogInfo>(x => x.OrderId == request.OrderId);
            }
            else
            {
                matchedLogs = new List<PosOrderOperationLogInfo>();
            }

            // Matching is done on names: both the enum values and each log's OperationType are
            // turned into strings before they are compared.
            var filterOperateTypeNames = new List<LogOperationType>()
            {
                LogOperationType.会员卡套餐记录开具会员卡发票,
                LogOperationType.会员卡套餐记录作废会员卡发票
            }.Select(x => x.ToString()).ToList();

            // Invoice mode keeps only the two card-invoice log types and the normal mode drops
            // exactly those, so the two modes split the same logs between them.
            if (request.IsQueryInvoiceLogMode)
            {
                matchedLogs = matchedLogs.FindAll(log => filterOperateTypeNames.Contains(log.OperationType.ToString()));
            }
            else
            {
                matchedLogs = matchedLogs.FindAll(log => !filterOperateTypeNames.Contains(log.OperationType.ToString()));
            }

            // 按时间倒序排序
            matchedLogs = matchedLogs.OrderByDescending(x => x.OperationTime).ToList();

            // The list is wrapped newest first, as sorted just above.
            var result = new OrderOperationLogResult
            {
                List = matchedLogs
            };

            return result;
        }
    }
}
