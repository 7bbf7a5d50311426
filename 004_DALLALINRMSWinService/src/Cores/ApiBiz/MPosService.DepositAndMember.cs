/*
 * Exposes mobile POS deposit, deposit-settlement and member operations of MPosService as async
 * methods that pass their argument unchanged to ApiServiceFacade.MPosAppApiService and return its
 * result. Beside these pass-throughs sit private helpers that work on a ConsumptionService order:
 * one picks the item keys to act on, one maps those keys to show items, and two call CheckRole
 * when items belong to another terminal or operator or when the meal time limit has run out.
 * IsCouponUsableInOrg checks the cached coupon template record to decide whether a member coupon
 * can be used in a store now.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Activity;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Helpers;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel;
using DALLALIN.RMS.Models.ParamModel.Coupon;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Pay;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using NetCoreServer;
using DALLALIN.RMS.Models.ResponseModel.Activity;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.Models.ResponseModel.Member;
using IDbConnection = System.Data.IDbConnection;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

public partial class MPosService : BaseWebApiServiceFacade
{
    #region 储值单
    /// <summary>
    /// 退押金
    /// </summary>
    public async Task<DepositRefundResponseModel> RefundDepositOrder(DepositOrderRefundParamModel request)
    {
        // Awaiting here rather than returning the task keeps this method in the async call chain,
        // so a fault from the API service surfaces to the caller of this method.
        return await ApiServiceFacade.MPosAppApiService.RefundDepositOrder(request);
    }

    /// <summary>
    /// 转押金
    /// </summary>
    public async Task<DepositOrderResponseModel> TransferDeposit(DepositOrderTransferParamModel request)
    {
        return await ApiServiceFacade.MPosAppApiService.TransferDeposit(request);
    }

    /// <summary>
    /// 新建押金
    /// </summary>
    public async Task<DepositOrderResponseModel> CreateDeposit(DepositOrderCreateModel request)
    {
        return await ApiServiceFacade.MPosAppApiService.CreateDeposit(request);
    }

    /// <summary>
    /// 押金重印
    /// </summary>
    public async Task ReprintDepositReceipt(long id)
    {
        await ApiServiceFacade.MPosAppApiService.ReprintDepositReceipt(id);
    }
    #endregion

    #region 储值单结算
    /// <summary>
    /// 押金转收款
    /// </summary>
    public async Task<MPosSettlePayResult> DepositPayWithCreate(MPosDepositPayWithCreateRequest request)
    {
        return await ApiServiceFacade.MPosAppApiService.DepositPayWithCreate(request);
    }
    #endregion

    #region 暂存单

    #endregion

    /// <summary>
    /// Explicit ids win: when itemIds has entries they are only cleaned, so ["a","a"," "] becomes
    /// ["a"]. Otherwise the keys come from items still unsent to the kitchen (IsSendKitchen == 0)
    /// and not removed, taking each item's GroupUniFlag once.
    /// </summary>
    private static List<string> CollectDistinctItemIds(List<string> itemIds, List<OrderItemData> itemList)
    {
        if (!itemIds.IsNullOrEmpty())
        {
            return itemIds.Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().ToList();
        }
        else
        {
            // Several items can share one GroupUniFlag, so Distinct leaves each group once, and
            // blank flags are dropped because they match no show item.
            return itemList.Where(a => a.IsSendKitchen == 0 && !a.IsRemoved).Select(a => a.GroupUniFlag).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().ToList();
        }
    }

    private static List<ShowOrderItemVModel> GetShowItemsByKeys(ConsumptionService service, List<string> itemIds)
    {
        // A hash set makes each membership test constant time and collapses duplicate keys; the
        // result keeps the order returned by GetShowItems.
        var keySet = itemIds.ToHashSet();
        return service.OrderLogic.GetShowItems().Where(a => keySet.Contains(a.GroupUniFlag)).ToList();
    }

    /// <summary>
    /// Mode 1 of MultiDeviceOrderingControl compares each item's TerminalId with the requesting
    /// device, and mode 2 compares UpdatedBy with the current operator. Any mismatch asks CheckRole
    /// for the MealTime operation; any other mode asks for nothing.
    /// </summary>
    private void BuildTableOrderVersionMap(List<ShowOrderItemVModel> showItems)
    {
        if (DataCache.Instance.OnlineConfig.MultiDeviceOrderingControl == 1)
        {
            // With no request terminal the id falls back to 0, so any item carrying a nonzero
            // TerminalId counts as foreign.
            var terminalId = ServiceContext.Current?.RequestTerminal?.DeviceId ?? 0;
            if (showItems.Any(a => a.TerminalId != terminalId))
            {
                CheckRole(PosOperateType.MealTime, "");
            }
        }
        else if (DataCache.Instance.OnlineConfig.MultiDeviceOrderingControl == 2)
        {
            var operatorId = WebApiHelper.GetOperatorUserId(this._request);
            if (showItems.Any(a => a.UpdatedBy != operatorId))
            {
                CheckRole(PosOperateType.MealTime, "");
            }
        }
    }

    private void CheckMealTimeLimit(ConsumptionService service)
    {
        // Remaining minutes are the configured limit minus minutes since the main order was
        // created, truncated toward zero. With a limit of 120 and 130.5 minutes elapsed, -10.5
        // becomes -10 and the overtime role is checked; with 120.4 elapsed, -0.4 becomes 0 and no
        // check is made.
        int remainTime = (int)(DataCache.Instance.OnlineConfig.MealTimeLimitDuration - (RMSDateTime.Now - service.OrderLogic.MainOrder.Order.CreatedOn).TotalMinutes);
        if (remainTime < 0)
        {
            CheckRole(PosOperateType.OverTimeMeal, "");
        }
    }

    #region 会员

    /// <summary>
    /// 卡密码验证
    /// </summary>
    public async Task<OrderLogicResult> MemberLogin(MemberLoginRequest request)
    {
        return await ApiServiceFacade.MPosAppApiService.MemberLogin(request);
    }

    /// <summary>
    /// 根据手机号查询会员
    /// </summary>
    public async Task<MemberResponse> SearchMemberByMobile(string mobile)
    {
        return await ApiServiceFacade.MPosAppApiService.SearchMemberByMobile(mobile);
    }

    /// <summary>
    /// 开卡
    /// </summary>
    public async Task<MemberOpenCardResponse> MemberOpenCard(MposMemberOpenCardRequest request)
    {
        return await ApiServiceFacade.MPosAppApiService.MemberOpenCard(request);
    }

    /// <summary>
    /// 储值活动列表
    /// </summary>
    public async Task<List<StoredValueActivityResponse>> GetStoredValueActivityList(long cardLevelId, long cardTypeId)
    {
        return await ApiServiceFacade.MPosAppApiService.GetStoredValueActivityList(cardLevelId, cardTypeId);
    }

    /// <summary>
    /// 获取团餐券套餐列表
    /// </summary>
    public async Task<List<CouponPackageResponse>> GetAllCouponPackages()
    {
        return await ApiServiceFacade.MPosAppApiService.GetAllCouponPackages();
    }

    /// <summary>
    /// 获取优惠券模板列表(根据套餐ID)
    /// </summary>
    public async Task<List<CouponTemplateResponse>> GetCouponTemplatesByPackageId(long packageId)
    {
        return await ApiServiceFacade.MPosAppApiService.GetCouponTemplatesByPackageId(packageId);
    }

    /// <summary>
    /// 推送优惠券
    /// </summary>
    public async Task<PushMemberCouponResponse> PushCoupon(MPosPushCouponRequest request)
    {
        return await ApiServiceFacade.MPosAppApiService.PushCoupon(request);
    }
    /// <summary>
    /// 获取券列表(根据券名称)
    /// </summary>
    public async Task<List<CouponTemplateResponse>> GetCouponTemplates(string name, int couponType)
    {
        return await ApiServiceFacade.MPosAppApiService.GetCouponTemplates(name, couponType);
    }
    
    /// <summary>
    /// Checks in order: a matching template scope exists, the store is in scope, the coupon's own
    /// expiry day has not passed, and a fixed validity window contains now. The first failure
    /// returns false.
    /// </summary>
    private bool IsCouponUsableInOrg(MemberCouponListResponse coupon, long orgId)
    {
        var templateScopes = DataCache.Instance.CouponTemplateRecord;
        // The first cached record with the same CouponTemplateId is used; a coupon whose template
        // is not cached is never usable.
        var scope = templateScopes.FirstOrDefault(s => s.CouponTemplateId == coupon.CouponTemplateId);
        if (scope == null)
        {
            return false;
        }
        // 检查门店是否可用
        if (string.IsNullOrWhiteSpace(scope.ScopeConfig))
        {
            return false; // 如果没有门店配置，则不能使用
        }
        var scopeModel = JsonConvert.DeserializeObject<CouponScopeRuleConfig>(scope.ScopeConfig);
        // If ScopeConfig deserializes to null, the store checks are skipped and the later checks
        // still apply.
        if (scopeModel != null)
        {
            // 检查全部门店执行门店
            if (scopeModel.IsAllShop)
            {
                // For all-store coupons a null ExcludeOrgIds list excludes nothing.
                if(scopeModel.ExcludeOrgIds?.Exists(mId => mId == orgId) == true)
                {
                    return false; // 如果门店在排除列表中，则不能使用
                }
            }
            // 检查指定门店执行门店
            if (!scopeModel.IsAllShop)
            {
                // A null OrgIds makes the comparison null == false, which is false, so a missing
                // allow list does not reject the store.
                if (scopeModel.OrgIds?.Exists(mId => mId == orgId) == false)
                {
                    return false; // 如果门店不在允许列表中，则不能使用
                }
            }
        }
        // 检查有效期
        if ((coupon.ExpireTime.Date.AddDays(1).AddSeconds(-1)) <= DateTime.Now)
        {
            return false;
        }

        // 检查时段信息配置
        DateTime currentTime = DateTime.Now;
        var timeConfigList = JsonConvert.DeserializeObject<CouponTimeConfigVModel>(scope.TimeConfig);
        DateTime beginTime = DateTime.MinValue;
        DateTime endTime = DateTime.MaxValue;
        // 固定日期
        if (timeConfigList.ValidityPeriodType == ValidityPeriodType.Fixed)
        {
            beginTime = timeConfigList.BeginDate?.Date ?? DateTime.MinValue;
            // A fixed EndDate is widened to the end of that day, and a missing BeginDate or
            // EndDate leaves the window open on that side.
            endTime = timeConfigList.EndDate?.Date.AddDays(1).AddSeconds(-1) ?? DateTime.MaxValue;
        }
        // 有效天数
        else if (timeConfigList.ValidityPeriodType == ValidityPeriodType.ValidDays)
        {
            var start = DateTime.Now.Date;
            // For valid days, DelayDay 2 and EffectiveDay 3 give a start at today+2 00:00 and an
            // end at today+5 minus one second, the last second of today+4.
            beginTime = start.AddDays(timeConfigList.DelayDay);
            var eTime = beginTime.Date.AddDays(timeConfigList.EffectiveDay);
            endTime = eTime.AddSeconds(-1);
        }

        // Only a fixed period is compared, through the computed beginTime and endTime, and a
        // missing bound never rejects the coupon. A valid-days period counts from the day the
        // coupon was given, which its ExpireTime above already covers.
        if (timeConfigList.ValidityPeriodType == ValidityPeriodType.Fixed && (beginTime > currentTime || endTime < currentTime))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 购买团餐券套餐
    /// </summary>
    public async Task<MemberBuyCouponPackageResponse> BuyCouponPackage(MPosBuyCouponPackageRequest request)
    {
        // Like the other member calls, the request goes through unchanged and the service response
        // is returned as given.
        return await ApiServiceFacade.MPosAppApiService.BuyCouponPackage(request);
    }

    /// <summary>
    /// 查询套餐购买订单
    /// </summary>
    public async Task<PageData<MemberCouponPackageBuyListResponse>> QueryCouponPackageOrders(MPosMemberPageRequest request)
    {
        return await ApiServiceFacade.MPosAppApiService.QueryCouponPackageOrders(request);
    }

    /// <summary>
    /// 查询会员储值充值订单
    /// </summary>
    public async Task<PageData<MemberRechargeListResponse>> QueryRechargeOrders(MPosMemberPageRequest request)
    {
        return await ApiServiceFacade.MPosAppApiService.QueryRechargeOrders(request);
    }

    /// <summary>
    /// 查询会员消费记录列表
    /// </summary>
    public async Task<PageData<ConsumeFlowListResponse>> QueryConsumeList(MPosMemberPageRequest request)
    {
        return await ApiServiceFacade.MPosAppApiService.QueryConsumeList(request);
    }

    /// <summary>
    /// 查询积分流水
    /// </summary>
    public async Task<PageData<MemberCardScoreFlowResponse>> QueryScoreFlowList(MPosMemberFlowPageRequest request)
    {
        return await ApiServiceFacade.MPosAppApiService.QueryScoreFlowList(request);
    }

    /// <summary>
    /// 更新会员
    /// </summary>
    public async Task<CardDetailVModel> UpdateMember(MPosMemberEditRequest request)
    {
        // The returned CardDetailVModel comes straight from the API service.
        return await ApiServiceFacade.MPosAppApiService.UpdateMember(request);
    }
    #endregion
}
