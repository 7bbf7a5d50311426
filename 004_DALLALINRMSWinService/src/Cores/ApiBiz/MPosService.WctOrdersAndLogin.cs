/*
 * Serves POS API calls for Wct orders, staff and member login, LAN shop setup and member card
 * opening, each mostly delegating to business, API or print services. Staff login runs in two
 * steps: LoginAsync registers the terminal, checks the credentials and authenticates, then
 * LoginWithSession writes the user into ServiceContext and the session store from _request and
 * builds the reply. Member login works on a consumption service that it looks up, loads coupons
 * into it and returns that service's state. Opening a card either adds a card to an existing
 * member or creates a new member, and prints a receipt on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.Enums.System;
using DALLALIN.RMS.Models.ParamModel;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Business.Infrastructure;
using SqlSugar;
using DALLALIN.RMS.Business.Services.Handover;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Reflection;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

public partial class MPosService : BaseWebApiServiceFacade
{
    public async Task<PosWctOrderInfo> GetWctOrderDetailAsync(long id)
    {
        // Zero and negative ids are rejected before any lookup.
        if (id <= 0)
            throw new MessageException("订单ID无效");

        var orderBusiness = new OrderBusiness();
        var order = await orderBusiness.GetWctOrderDetail(id);

        // A null order and an order whose Id is 0 both count as not found.
        if (order == null || order.Id == 0)
            throw new MessageException("订单不存在");

        return order;
    }

    public async Task<GetWctOrdersResult> GetWctOrdersAsync(GetWctOrdersRequest request)
    {
        // A null request becomes a default one, so the default Status filter is used.
        request ??= new GetWctOrdersRequest();
        if (request.PageIndex < 1) request.PageIndex = 1;
        // A PageSize below 1 falls back to TableOrderVersionHistoryLimit rather than being
        // rejected.
        if (request.PageSize < 1) request.PageSize = TableOrderVersionHistoryLimit;

        var orderBusiness = new OrderBusiness();
        // Every order for the status is loaded and then paged in memory; newOrderCount is passed
        // through unchanged.
        var (orders, newOrderCount) = await orderBusiness.GetWctOrders(request.Status);

        // The total is counted before paging. Example: with 45 orders, PageIndex 3 and PageSize
        // 20, the query skips 40 and takes 5; PageIndex 4 gives an empty list with TotalCount
        // still 45.
        var totalCount = orders.Count;
        var pagedOrders = orders
            .Skip((request.PageIndex - 1) * request.PageSize)
            .Take(request.PageSize)
            .ToList();

        return new GetWctOrdersResult
        {
            List = pagedOrders,
            TotalCount = totalCount,
            NewOrderCount = newOrderCount
        };
    }


    /// <summary>
    /// 登录
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="loginInfo"></param>
    /// <returns></returns>
    private async Task<LoginResult> LoginWithSession(string sessionId, LoginInfo loginInfo)
    {
        //将登录信息存储到服务上下文
        ServiceContext.Current.User = loginInfo;
        // The session is saved and the service context is set from the request before the handover
        // and snowflake lookups below.
        WebApiHelper.SaveLoginSession(sessionId, this._request, loginInfo);
        WebApiHelper.SetServiceContext(loginInfo, this._request);
        //获取当前交班数据
        var handover = await HandoverService.GetCurrentHandoverAsync();

        //初始化雪花ID的workId
        var snowFlakeWorkerId = new SystemService().InitSnowFlake(ClientType.Pos, WebApiHelper.GetClientDeviceId(_request));

        // CurrentHandoverId is 0 when there is no open handover, TerminalId is 0 when the request
        // has no terminal, and CurrentPosVersion is null if the assembly has no version.
        var result = new LoginResult()
        {
            StaffId = loginInfo.StaffId,
            StaffSerial = loginInfo.LoginName,
            StaffName = loginInfo.UserName,
            SnowFlakeWorkerId = snowFlakeWorkerId,
            BrandId = ShopConfig.Instance.BrandId,
            LoginInfo = loginInfo,
            CurrentHandoverId = handover?.Id ?? 0,
            TerminalId = ServiceContext.Current.RequestTerminal?.DeviceId ?? 0,
            CurrentPosVersion = Assembly.GetExecutingAssembly().GetName().Version?.ToString()
        };

        return result;
    }


    /// <summary>
    /// 初始化店铺本地数据
    /// 适用于LAN同步请求
    /// 1、将Web店铺配置返回
    /// 2、返回店铺最近食物和设置数据版本
    /// </summary>
    /// <returns></returns>
    public async Task<GetInitShopInfoByLANResult> GetInitShopInfoByLANAsync()
    {
        await Task.CompletedTask; //NOTE 解决代码风格警告

        // Null ConfigMaps gives an empty list instead of null.
        var systemConfigList = ShopConfig.Instance.ConfigMaps?.Values?.ToList() ?? [];
        // Takes the first offline config named PosLocalConfig, or an empty string when none
        // matches.
        var posLocalConfigJson = DataCache.Instance.OfflineShopConfigs.Find(x => x.ConfigName == PosLocalConfigType.PosLocalConfig)?.ConfigJson ?? string.Empty;
        var posLocalOfflineConfig = DataCache.Instance.OfflineConfig;
        // When no offline config is cached, all three connection fields come back as empty
        // strings.
        GetInitShopInfoByLANResult result = new()
        {
            SystemConfigs = systemConfigList,
            PosLocalConfigJson = posLocalConfigJson,
            WebAPIPort = posLocalOfflineConfig?.WebAPIPort ?? string.Empty,
            ServerHostPort = posLocalOfflineConfig?.ServerHostPort ?? string.Empty,
            ApiRunFlag = posLocalOfflineConfig?.ApiRunFlag ?? string.Empty
        };

        return result;
    }


    /// <summary>
    /// 账号登录
    /// </summary>
    /// <param name="requestData"></param>
    /// <returns></returns>
    public async Task<LoginResult> LoginAsync(LoginRequest requestData)
    {
        // The terminal is registered before the credentials are checked, so it happens even when
        // the login fails.
        await RegisterTerminalAsync();

        if (StringExtend.IsNullOrWhiteSpace(requestData.UserName))
            throw new MessageException("请输入用户名");
        // The user name must contain non-whitespace text, but the password only has to be
        // non-empty, so a password of only spaces is passed on to AccountLogin.
        if (StringExtend.IsNullOrEmpty(requestData.Password))
            throw new MessageException("请输入密码");

        var loginInfo = new AccountService().AccountLogin(requestData.UserName, requestData.Password, false);
        if (loginInfo == null)
            throw new MessageException("用户名或密码错误");

        var sessionId = WebApiHelper.GetSessionId(_request);
        // The returned password is replaced with the MD5 of the entered password before the
        // session is stored.
        loginInfo.Password = SecurityUtil.ConvertToMD5(requestData.Password);
        return await LoginWithSession(sessionId, loginInfo);
    }


    /// <summary>
    /// 会员登录
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<OrderLogicResult> MemberAccountLoginAsync(MemberLoginRequest request)
    {
        // Finds the consumption by id and context type; MemberLogin then attaches the card with
        // the given login type.
        var consumptionService = await this.GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
        var card = request.Card;
        await consumptionService.MemberLogin(card, request.LoginType, true);

        // Coupons are queried only for a non-null card with a positive CouponCount, and a null
        // result skips saving.
        if (card != null && card.CouponCount > 0)
        {
            var coupons = await new CouponApi().QueryCouponList(card.MemberId, [], true);
            if (coupons is not null)
            {
                await consumptionService.SaveCoupons(coupons);
            }
        }

        // The result reflects the consumption after the login and any saved coupons.
        return BuildOrderLogicResult(consumptionService);
    }

    /// <summary>
    /// 门店开卡
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<MemberOpenCardResponse> OpenShopCardAsync(MposMemberOpenCardRequest request)
    {
        MemberOpenCardResponse response = null;
        //先存在会员的情况下，会员开卡
        if (request.MemberId > 0)
        {
            // A positive MemberId adds a card to an existing member, and any other value creates a
            // new member together with the card.
            response = await new MemberApi().MemberOpenCard(new MemberOpenCardParamModel()
            {
                MemberId = request.MemberId,
                CardTypeId = request.CardTypeId,
                CardLevelId = request.CardLevelId
            });
        }
        else
        {
            MemberCardCreateParamModel memberCreateParam = new MemberCardCreateParamModel()
            {
                Mobile = request.Mobile,
                MemberName = request.MemberName,
                Sex = request.Sex,
                BirthdayType = request.BirthdayType,
                Birthday = request.Birthday,
                Address = request.Address,
                TagIds = request.TagIds,
                CardTypeId = request.CardTypeId,
                CardLevelId = request.CardLevelId,
                Remark = request.Remark
            };
            // Only a non-blank password is hashed with the merchant code; otherwise Password stays
            // unset.
            if (!string.IsNullOrWhiteSpace(request.Password))
            {
                memberCreateParam.Password = SHA256Util.PasswrodEncrypt(request.Password, ShopConfig.Instance.MerchantCode);
            }
            response = await new MemberApi().NewMemberOpenCard(memberCreateParam);
        }

        // Printing happens only for a positive CardId, and a null response is returned as null
        // without printing.
        if (response?.CardId > 0)
        {
            //打印会员开卡内容
            await new PrintService().PrintMemberOpenCard(response);
        }

        return response;
    }
}
