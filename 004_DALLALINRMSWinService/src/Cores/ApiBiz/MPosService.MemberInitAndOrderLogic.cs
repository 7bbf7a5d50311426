/*
 * Part of the MPos service that feeds member and order data to the client. Member coupons are
 * fetched through the member API and joined with the cached coupon templates. Card types, levels,
 * tags and gift cards are passed through from the APIs. MQTT connection settings are served from
 * MqttMessageTask and refreshed from the shop API under MqttConfigRefreshLocker. The order methods
 * load a consumption context and build an order logic result from it.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Sys;
using DALLALIN.RMS.WinService.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MemberCreateInitDataResult = DALLALIN.RMS.Models.ViewModels.MPos.MemberCreateInitDataResult;
using MPosMemberCouponListResult = DALLALIN.RMS.Models.ViewModels.MPos.MPosMemberCouponListResult;
using MPosMemberEditInitDataResult = DALLALIN.RMS.Models.ViewModels.MPos.MPosMemberEditInitDataResult;
using OrderLogicResult = DALLALIN.RMS.Models.ViewModels.MPos.OrderLogicResult;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

/// <summary>
/// Mpos相关数据服务
/// </summary>
public partial class MPosService : BaseWebApiServiceFacade
{
    #region 会员相关

    /// <summary>
    /// 获得会员优惠券列表
    /// </summary>
    /// <param name="memberId"></param>
    /// <returns></returns>
    public async Task<MPosMemberCouponListResult> GetMemberCouponList(long memberId)
    {
        var list = await new MemberApi().GetMemberCoupons(memberId);
        var response = new MPosMemberCouponListResult();
        // A null or empty coupon list returns a result with both lists empty.
        if (list == null || list.Count == 0)
        {
            return response;
        }

        var couponsTemplates = DataCache.Instance.CouponTemplateRecord;
        // Without cached templates no coupon can be matched, so the result stays empty.
        if (couponsTemplates == null || couponsTemplates.Count == 0)
        {
            return response;
        }

        var allList = new List<MemberCouponListResponse>();
        foreach (var item in list)
        {
            var couponTemplate = couponsTemplates.FirstOrDefault(c => item.CouponTemplateId == c.CouponTemplateId);
            /* 没有找到对应的优惠券模板
            * 这里是没有找到相关联的优惠券模板，可能是数据在总部新增了，但是还没有下发到门店
            */
            if (couponTemplate is null)
            {
                // Coupons whose template is not in the cache are left out of both the valid and
                // invalid lists.
                continue;
            }

            // Coupons are merged by template id plus group id. The first one found keeps its own
            // values, and each later one only raises its Count. For example, three coupons of one
            // template in the same group give one entry with Count 3.
            var existCoupon =
                allList.FirstOrDefault(c =>
                    c.CouponTemplateId == couponTemplate.CouponTemplateId && couponTemplate.GroupId == c.GroupId);

            /* 数据优化，这里可能同个券在集合里会出现多次，同个券，门店不同取值也不一定一样
            * 减少客户端处理序列化等开销，同个券取第一次出现的值
            */
            if (existCoupon is not null)
            {
                existCoupon.Count += 1;
                continue;
            }

            // The first instance is enriched from its template and becomes the entry sent to the
            // client.
            item.GroupId = couponTemplate.GroupId;
            item.PreferentialRuleConfig = couponTemplate.PreferentialConfig;
            item.Count = 1;
            allList.Add(item);
        }

        var orgId = ShopConfig.Instance.OrgId;

        foreach (var item in allList)
        {
            // Each merged entry goes into exactly one list, decided by the current shop's org id.
            var isValid = IsCouponUsableInOrg(item, orgId);
            if (isValid == false)
            {
                response.InvalidCoupons.Add(item);
                continue;
            }

            response.ValidCoupons.Add(item);
        }


        return response;
    }



    /// <summary>
    /// 创建会员数据初始化数据
    /// </summary>
    /// <returns></returns>
    public async Task<MemberCreateInitDataResult> GetMemberCreateInitData()
    {
        var cardTypes = await new MemberCardTypeApi().GetAllList();
        var memberTags = await new MemberApi().GetMemberTags();

        return new MemberCreateInitDataResult()
        {
            CardTypes = cardTypes,
            MemberTags = memberTags,
        };
    }

    /// <summary>
    /// 获取会员更新初始化数据
    /// </summary>
    /// <param name="cardId"></param>
    /// <returns></returns>
    public async Task<MPosMemberEditInitDataResult> GetMemberEditInitData(long cardId)
    {
        var cardInfo = await new MemberApi().GetMemberCardById(cardId);
        if (cardInfo is null)
        {
            // The method stops here, before levels and tags are requested.
            throw new MessageException("会员卡信息不存在");
        }

        // Card levels are looked up by the card's type, so the card must be loaded first.
        var cardLevels = await new MemberApi().GetCardLevels(cardInfo.CardTypeId);
        var memberTags = await new MemberApi().GetMemberTags();

        return new MPosMemberEditInitDataResult()
        {
            CardInfo = cardInfo,
            CardLevels = cardLevels,
            MemberTags = memberTags,
        };

    }

    /// <summary>
    /// 获取会员礼品卡列表
    /// </summary>
    /// <param name="requestData"></param>
    /// <returns></returns>
    public async Task<List<GiftCardVModel>> GetMemberGiftCards(DALLALIN.RMS.Models.ParamModel.Member.QueryMemberGiftCardListParamModel requestData)
    {
        var memberApi = new MemberApi();
        // A null request is replaced by a default parameter model.
        return await memberApi.GetMemberGiftCards(requestData ?? new DALLALIN.RMS.Models.ParamModel.Member.QueryMemberGiftCardListParamModel());
    }

    #endregion

    /// <summary>
    /// 获取Mqtt配置信息
    /// </summary>
    /// <returns></returns>
    public async Task<MqttConfigInfoResultVModel> GetMqttConfigInfo()
    {
        // Callers wait here so that only one refresh runs at a time. The finally block releases
        // the lock even if the API call throws.
        await MqttConfigRefreshLocker.WaitAsync();
        try
        {
            // Credentials are fetched when none were ever obtained or they are over 23 hours old.
            // Obtained 24 hours ago means a new fetch; obtained 2 hours ago means the stored
            // values are returned.
            if (MqttMessageTask.CredentialsObtainedTime == DateTime.MinValue
                || DateTime.Now - MqttMessageTask.CredentialsObtainedTime > TimeSpan.FromHours(23))
            {
                var api = new ShopApi();
                var result = await api.GetMqttConfigInfo();
                // A null response leaves the earlier stored values in place.
                if (result != null)
                {
                    MqttMessageTask.UpdateMqttConfigInfo(result);
                }
            }

            return new MqttConfigInfoResultVModel()
            {
                host = MqttMessageTask.Host,
                password = MqttMessageTask.Password,
                port = MqttMessageTask.Port,
                userName = MqttMessageTask.UserName,
            };
        }
        finally
        {
            MqttConfigRefreshLocker.Release();
        }
    }


    #region 订单

    public async Task<OrderLogicResult> GetOrderLogic(GetOrderDetailRequest request)
    {
        var context = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
        if (request.RefreshMember)
        {
            // If the order logic or card info is missing, cardId is null. Comparing null with 0
            // gives false, so no refresh happens.
            var cardId = context.OrderLogic?.CardInfo?.CardId;
            if (cardId > 0)
            {
                await ProcessCardAsync(context, cardId.Value);
            }
        }

        return BuildOrderLogicResult(context);
    }

    #endregion

}
