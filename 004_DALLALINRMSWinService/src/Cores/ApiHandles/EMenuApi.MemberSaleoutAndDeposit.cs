/*
 * Exposes member, coupon, bill-credit, sell-out and deposit operations as named API endpoints.
 * Each endpoint is a thin adapter: it copies a client request into a business-layer parameter
 * model and returns the business result through AjaxJson. Every method first reads the caller's
 * token model with GetJwtModel. Identity fields such as company, user, token and shop then come
 * from the request when supplied and from that token otherwise. Most write paths also resolve a
 * client IP in three steps: the request's value, then GetClientIP, then the loopback address. The
 * real work is done by IMemberBusiness, IBillBusiness or ISaleoutBusiness, obtained per call
 * through _Service, and no state is shared between the methods.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Common.Extensions;
using DALLALIN.RMS.Common.Public;
using DALLALIN.RMS.Common.Utilitys;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Common;
using DALLALIN.RMS.Models.JwtExtension;
using DALLALIN.RMS.Models.ParamModel.Common;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ParamModel.MPos;
using DALLALIN.RMS.Models.ViewModel.Member;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.Attributes;


namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    /// <summary>
    /// EMenu菜单相关API
    /// </summary>
    public partial class EMenuApi : BaseApi
    {
        /// <summary>
        /// 查询会员卡
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SearchMemberCard")]
        public async Task<IActionResult> SearchMemberCard(DALLALIN.RMS.Models.ViewModels.MPos.SearchMemberCardRequest requestData)
        {
            // Read before building the request so every identity field below has a token value to
            // fall back on when the client leaves it out.
            var jwt = GetJwtModel();
            
            // Only a null ClientIP makes this call GetClientIP. A non-null value from the client,
            // even an empty one, is kept here and is then caught by the emptiness check below.
            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                // Fallback to the loopback address, so the business call always receives a
                // non-empty IP. The same request, GetClientIP, loopback resolution is repeated in
                // every method here that forwards an IP.
                clientIP = "127.0.0.1";
            }
            
            // The view model and the param model share a type name, so both are written fully
            // qualified. Each identity field uses ??, so only null falls back to the token. For
            // example, a request CompanyId of 0 is forwarded as 0, unlike the methods further down
            // that test CompanyId > 0.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.SearchMemberCardRequest
            {
                SearchType = requestData.SearchType,
                SearchValue = requestData.SearchValue,
                CompanyId = requestData.CompanyId ?? jwt.CompanyId,
                UserId = requestData.UserId ?? jwt.UserId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP
            };
            
            // SearchType and SearchValue are passed untouched; how they are matched is decided
            // inside SearchMemberCardAsync.
            var result = await _Service<IMemberBusiness>().SearchMemberCardAsync(request);
            
            // The business result is returned as-is through AjaxJson; this method performs no
            // checks of its own on it.
            return AjaxJson(result);
        }

        /// <summary>
        /// 根据卡号获取会员卡详情
        /// </summary>
        /// <param name="cardId">会员卡ID</param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.GetMemberCardById")]
        public async Task<IActionResult> GetMemberCardById(long cardId)
        {
            var jwt = GetJwtModel();
            // Company comes only from the token here, never from the caller, so the card id is
            // looked up within the caller's company.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.GetCompanyMemberCardByIdRequest
            {
                CompanyId = jwt.CompanyId,
                CardId = cardId
            };
            // The detail lookup is done by GetMemberCardDetailByIdAsync, whose name differs from
            // the endpoint name GetMemberCardById.
            var result = await _Service<IMemberBusiness>().GetMemberCardDetailByIdAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 会员-搜索会员
        /// </summary>
        /// <param name="mobile">手机号码</param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SearchMemberByMobile")]
        public async Task<IActionResult> SearchMemberByMobile(string mobile)
        {
            var jwt = GetJwtModel();
            // The mobile string is forwarded as given, together with the token's company, so the
            // search is confined to the caller's company.
            var result = await _Service<IMemberBusiness>().SearchMemberByMobileAsync(mobile, jwt.CompanyId);
            return AjaxJson(result);
        }

        /// <summary>
        /// 会员登录
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.MemberLogin")]
        public async Task<IActionResult> MemberLogin(DALLALIN.RMS.Models.ViewModels.MPos.MemberLoginRequest requestData)
        {
            var jwt = GetJwtModel();
            
            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }
            
            // Client field names are renamed on the way in: OpenId becomes WechatOpenId and Mobile
            // becomes CardPhone. Which of verify code, card password or open id is needed for a
            // login is decided by MemberLoginApiAsync, not here.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.MemberLoginRequest
            {
                CompanyId = requestData.CompanyId ?? jwt.CompanyId,
                UserId = requestData.UserId ?? jwt.UserId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                WechatOpenId = requestData.OpenId,
                CardPhone = requestData.Mobile,
                VerifyCode = requestData.VerifyCode,
                CardPassword = requestData.CardPassword,
                MemberCardId = requestData.MemberCardId,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP
            };
            
            var result = await _Service<IMemberBusiness>().MemberLoginApiAsync(request);
            
            return AjaxJson(result);
        }

        /// <summary>
        /// 会员-发送会员验证码
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SendMemberVerifyCode")]
        public async Task<IActionResult> SendMemberVerifyCode(DALLALIN.RMS.Models.ViewModels.MPos.SendMemberVerifyCodeRequest requestData)
        {
            var jwt = GetJwtModel();
            
            // 🔥 IP地址：优先前端传递，否则使用当前服务器IP
            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }
            
            // This builds the member-layer param model from ParamModel.Member, not the MPos one
            // used by the login and search calls. CardPhone selects the member the code is sent
            // for.
            var request = new DALLALIN.RMS.Models.ParamModel.Member.MemberSendVerifyCodeRequest()
            {
                CardPhone = requestData.CardPhone,
                CompanyId = requestData.CompanyId ?? jwt.CompanyId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                UserId = requestData.UserId ?? jwt.UserId,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP
            };
            // ValidMemberVerifyCode takes the same CardPhone plus a Code, so the two endpoints
            // work as a send-then-check pair keyed by phone number.
            var result = await _Service<IMemberBusiness>().SendMemberVerifyCodeSyncAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 验证会员卡密码
        /// </summary>
        [Api("DALLALIN.EMenu.VerifyCardPwd")]
        public async Task<IActionResult> VerifyCardPwd(DALLALIN.RMS.Models.ViewModels.MPos.VerifyCardPwdRequest requestData)
        {
            var jwt = GetJwtModel();
            
            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // A null MemberCardId becomes 0, so the business call always receives a number.
            // Whether card 0 is accepted is up to VerifyCardPwdAsync.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.VerifyCardPwdRequest
            {
                CompanyId = requestData.CompanyId ?? jwt.CompanyId,
                MemberCardId = requestData.MemberCardId ?? 0,
                CardPassword = requestData.CardPassword,
                UserId = requestData.UserId ?? jwt.UserId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP
            };

            var result = await _Service<IMemberBusiness>().VerifyCardPwdAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 检查会员验证码是否验证通过
        /// </summary>
        [Api("DALLALIN.EMenu.ValidMemberVerifyCode")]
        public async Task<IActionResult> ValidMemberVerifyCode(DALLALIN.RMS.Models.ViewModels.MPos.ValidMemberVerifyCodeRequest requestData)
        {
            var jwt = GetJwtModel();
            
            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }
            
            // Code and CardPhone are forwarded as received; the comparison against the issued code
            // happens in ValidMemberVerifyCodeSyncAsync.
            var request = new DALLALIN.RMS.Models.ParamModel.Member.ValidMemberVerifyCodeRequest()
            {
                CardPhone = requestData.CardPhone,
                Code = requestData.Code,
                CompanyId = requestData.CompanyId ?? jwt.CompanyId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                UserId = requestData.UserId ?? jwt.UserId,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP
            };
            var result = await _Service<IMemberBusiness>().ValidMemberVerifyCodeSyncAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 获取会员礼品卡列表
        /// </summary>
        [Api("DALLALIN.EMenu.GetMemberGiftCards")]
        public async Task<IActionResult> GetMemberGiftCards(QueryMemberGiftCardListParamModel requestData)
        {
            var jwt = GetJwtModel();
            // The incoming model is changed in place and passed straight through, unlike the other
            // methods, which copy into a new object. A null CompanyId is filled from the token;
            // every other field reaches QueryMemberGiftCardListAsync exactly as the client sent
            // it.
            requestData.CompanyId = requestData.CompanyId ?? jwt.CompanyId;
            var result = await _Service<IMemberBusiness>().QueryMemberGiftCardListAsync(requestData);
            return AjaxJson(result);
        }

        /// <summary>
        /// 获取会员可使用的储值余额（用于消费支付）
        /// </summary>
        [Api("DALLALIN.EMenu.GetCanUseBalanceForConsume")]
        public async Task<IActionResult> GetCanUseBalanceForConsume(DALLALIN.RMS.Models.ViewModels.MPos.MPosCanUseBalanceRequest requestData)
        {
            var jwt = GetJwtModel();

            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                // 如果没有IP，使用默认IP
                clientIP = "127.0.0.1";
            }

            // Only MemberId and identity fields are forwarded, and no ShopCode is set. The balance
            // lookup is therefore scoped by company and member.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.MPosCanUseBalanceRequest
            {
                CompanyId = requestData.CompanyId ?? jwt.CompanyId,
                UserId = requestData.UserId ?? jwt.UserId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                MemberId = requestData.MemberId,
                ClientIP = clientIP
            };

            var result = await _Service<IMemberBusiness>().GetCanUseBalanceForConsumeAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 检查会员卡是否可以支付
        /// </summary>
        [Api("DALLALIN.EMenu.CheckMemberCardPay")]
        public async Task<IActionResult> CheckMemberCardPay(DALLALIN.RMS.Models.ViewModels.MPos.MPosCheckMemberCardPayRequest requestData)
        {
            var jwt = GetJwtModel();

            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // Amount and CardNo are passed as received; deciding whether the card can cover Amount
            // is left to CheckMemberCardPayAsync.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.MPosCheckMemberCardPayRequest
            {
                CompanyId = requestData.CompanyId ?? jwt.CompanyId,
                UserId = requestData.UserId ?? jwt.UserId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                Amount = requestData.Amount,
                CardNo = requestData.CardNo,
                ClientIP = clientIP
            };

            var result = await _Service<IMemberBusiness>().CheckMemberCardPayAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 标记账单为已结账（挂账结算）
        /// </summary>
        [Api("DALLALIN.EMenu.SetHasMemberChecked")]
        public async Task<IActionResult> SetHasMemberChecked(DALLALIN.RMS.Models.ViewModels.MPos.MPosSetHasMemberCheckedRequest requestData)
        {
            var jwt = GetJwtModel();

            // A null, zero or negative request CompanyId falls back to the token's company,
            // because the > 0 comparison is false for null as well. For example, CompanyId 0 gives
            // jwt.CompanyId, while CompanyId 12 stays 12.
            var tempCompanyId = requestData.CompanyId > 0 ? requestData.CompanyId : jwt.CompanyId;

            // This guard runs before any business call. Null and 0 both map to 0 here and return a
            // failed ResultModel<bool> with the shown message, so SetHasMemberCheckedAsync is
            // never reached without a card id.
            if ((requestData.MemberCardId ?? 0) == 0)
            {
                return AjaxJson(ResultModel<bool>.Failed("会员卡ID不能为空"));
            }

            // 准备入参
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.SetHasMemberCheckedRequest
            {
                CompanyId = tempCompanyId,
                UserId = requestData.UserId ?? jwt.UserId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                MemberCardId = requestData.MemberCardId,
                BillDet = requestData.BillDet
            };

            // 调用 Business 层方法
            var result = await _Service<IBillBusiness>().SetHasMemberCheckedAsync(request);
            // The result comes from IBillBusiness rather than the member service and is returned
            // unchanged. BillDet reaches it exactly as the client sent it.
            return AjaxJson(result);
        }

        /// <summary>
        /// 获取赊账客户列表
        /// </summary>
        [Api("DALLALIN.EMenu.GetCreditCustomerList")]
        public async Task<IActionResult> GetCreditCustomerList(DALLALIN.RMS.Models.ViewModels.MPos.GetCreditCustomerListRequest requestData)
        {
            var jwt = GetJwtModel();

            // Keyword is passed untouched, and filtering on a null or empty keyword is left to
            // GetCreditCustomerListAsync. No client IP is resolved for this list.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.GetCreditCustomerListRequest
            {
                CompanyId = requestData.CompanyId ?? jwt.CompanyId,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                UserId = requestData.UserId ?? jwt.UserId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                Keyword = requestData.Keyword
            };

            var result = await _Service<IBillBusiness>().GetCreditCustomerListAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 获取会员当前可用优惠券列表
        /// </summary>
        [Api("DALLALIN.EMenu.GetMemberCouponList")]
        public async Task<IActionResult> GetMemberCouponList(long memberId)
        {
            var jwt = GetJwtModel();
            // Only MemberId comes from the caller; the company is always the token's for this
            // call.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.GetMemberCouponRequest
            {
                MemberId = memberId,
                CompanyId = jwt.CompanyId
            };
            var result = await _Service<IMemberBusiness>().GetMemberCouponListAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 获取会员创建初始化数据
        /// </summary>
        [Api("DALLALIN.EMenu.GetMemberCreateInitData")]
        public async Task<IActionResult> GetMemberCreateInitData()
        {
            var jwt = GetJwtModel();
            // This endpoint takes no input at all. Company and shop come only from the token, so
            // the returned data always belongs to the caller's own shop.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.MPosCreateInitDataRequest
            {
                CompanyId = jwt.CompanyId,
                ShopCode = jwt.ShopCode
            };
            var result = await _Service<IMemberBusiness>().GetMemberCreateInitDataAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 获取会员编辑初始化数据
        /// </summary>
        [Api("DALLALIN.EMenu.GetMemberEditInitData")]
        public async Task<IActionResult> GetMemberEditInitData(long cardId)
        {
            var jwt = GetJwtModel();
            // CardId selects which member's data is loaded, while company and shop are fixed to
            // the token.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.MPosMemberEditInitDataRequest
            {
                CardId = cardId,
                CompanyId = jwt.CompanyId,
                ShopCode = jwt.ShopCode
            };
            var result = await _Service<IMemberBusiness>().GetMemberEditInitDataAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 开通会员卡
        /// </summary>
        [Api("DALLALIN.EMenu.MemberOpenCard")]
        public async Task<IActionResult> MemberOpenCard(DALLALIN.RMS.Models.ViewModels.MPos.MposMemberOpenCardRequest request)
        {
            var jwt = GetJwtModel();

            var clientIP = request.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // Every field of the open-card form is copied one to one. AutoCreateCard,
            // MemberCardId, PlanId and StoreValueActivityId pass through without checks here, so
            // any rule about how they combine lives in MemberOpenCardAsync.
            var queryParam = new DALLALIN.RMS.Models.ParamModel.MPos.MposCreateMemberRequest
            {
                AutoCreateCard = request.AutoCreateCard,
                CardType = request.CardType,
                CompanyId = request.CompanyId ?? jwt.CompanyId,
                DiscountTypeId = request.DiscountTypeId,
                MemberBirthday = request.MemberBirthday,
                MemberCardId = request.MemberCardId,
                MemberLevelId = request.MemberLevelId,
                MemberName = request.MemberName,
                MemberPhone = request.MemberPhone,
                MemberSex = request.MemberSex,
                PlanId = request.PlanId,
                Remark = request.Remark,
                StoreValueActivityId = request.StoreValueActivityId,
                TokenGuid = request.TokenGuid ?? jwt.TokenGuid,
                UserId = request.UserId ?? jwt.UserId,
                ShopCode = request.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP
            };
            // The open-card result is returned unchanged; this method does not load the new card
            // afterwards.
            var result = await _Service<IMemberBusiness>().MemberOpenCardAsync(queryParam);
            return AjaxJson(result);
        }

        /// <summary>
        /// 获取储值活动列表
        /// </summary>
        [Api("DALLALIN.EMenu.GetStoredValueActivityList")]
        public async Task<IActionResult> GetStoredValueActivityList(long cardLevelId, long cardTypeId)
        {
            var jwt = GetJwtModel();
            // The argument order is company, card level, card type. Both ids are long, so swapping
            // them would still compile.
            var result = await _Service<IMemberBusiness>().GetStoredValueActivityListAsync(jwt.CompanyId, cardLevelId, cardTypeId);
            return AjaxJson(result);
        }

        /// <summary>
        /// 会员充值
        /// </summary>
        [Api("DALLALIN.EMenu.MemberRecharge")]
        public async Task<IActionResult> MemberRecharge(DALLALIN.RMS.Models.ViewModels.MPos.MPosMemberRechargeRequest request)
        {
            var jwt = GetJwtModel();

            var clientIP = request.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // The amounts (Operamount, Giveamount, OperamountCredit, Operintegral) and the
            // PayRowStr payment string are copied without recomputation. No total is derived or
            // checked here, so the figures the client sends are exactly what MemberRechargeAsync
            // receives.
            var queryParam = new DALLALIN.RMS.Models.ParamModel.MPos.MPosMemberRechargeRequest
            {
                ActivityId = request.ActivityId,
                CompanyId = request.CompanyId ?? jwt.CompanyId,
                Giveamount = request.Giveamount,
                Operamount = request.Operamount,
                OperamountCredit = request.OperamountCredit,
                Operintegral = request.Operintegral,
                PayRowStr = request.PayRowStr,
                Remarks = request.Remarks,
                TokenGuid = request.TokenGuid ?? jwt.TokenGuid,
                UserId = request.UserId ?? jwt.UserId,
                ShopCode = request.ShopCode ?? jwt.ShopCode,
                MemberCardId = request.MemberCardId,
                ClientIP = clientIP
            };
            var result = await _Service<IMemberBusiness>().MemberRechargeAsync(queryParam);
            return AjaxJson(result);

        }

        /// <summary>
        /// 会员券派券
        /// </summary>
        [Api("DALLALIN.EMenu.PushCoupon")]
        public async Task<IActionResult> PushCoupon(DALLALIN.RMS.Models.ViewModels.MPos.MPosPushCouponRequest request)
        {
            var jwt = GetJwtModel();

            var clientIP = request.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // 从 Models 层的 EMenuApi 参数转换为 Business 层的参数
            var queryParam = new DALLALIN.RMS.Models.ParamModel.Member.MemberPushCouponRequest
            {
                CouponTemplateId = request.CouponTemplateId,
                MemberId = request.MemberId,
                DistributionCount = request.DistributionCount,
                CompanyId = request.CompanyId > 0 ? request.CompanyId : jwt.CompanyId,
                UserId = request.UserId ?? jwt.UserId,
                ShopId = request.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP
            };
            // ShopCode, taken from the request or the token, lands in the ShopId field of
            // MemberPushCouponRequest. CompanyId uses the > 0 test, so a missing or zero company
            // becomes the token's. DistributionCount and CouponTemplateId are forwarded unchanged.
            var result = await _Service<IMemberBusiness>().MemberPushCouponAsync(queryParam);
            return AjaxJson(result);
        }

        /// <summary>
        /// 获取所有券包列表
        /// </summary>
        [Api("DALLALIN.EMenu.GetAllCouponPackages")]
        public async Task<IActionResult> GetAllCouponPackages()
        {
            var jwt = GetJwtModel();
            // This lists packages for the token's company only and takes no paging parameters.
            var result = await _Service<IMemberBusiness>().GetAllCouponPackagesAsync(jwt.CompanyId);
            return AjaxJson(result);
        }

        /// <summary>
        /// 根据券包ID获取券模板列表
        /// </summary>
        [Api("DALLALIN.EMenu.GetCouponTemplatesByPackageId")]
        public async Task<IActionResult> GetCouponTemplatesByPackageId(long packageId)
        {
            var jwt = GetJwtModel();
            // The business method takes packageId first and company second, and both are long, so
            // the order matters.
            var result = await _Service<IMemberBusiness>().GetCouponsByPackageIdAsync(packageId, jwt.CompanyId);
            return AjaxJson(result);
        }

        /// <summary>
        /// 获取券模板列表
        /// </summary>
        [Api("DALLALIN.EMenu.GetCouponTemplates")]
        public async Task<IActionResult> GetCouponTemplates(DALLALIN.RMS.Models.ViewModels.MPos.MPosGetCouponTemplatesRequest request)
        {
            var jwt = GetJwtModel();

            // This uses the same > 0 fallback as SetHasMemberChecked, computed once and reused in
            // the model below.
            var tempCompanyId = request.CompanyId > 0 ? request.CompanyId : jwt.CompanyId;

            // 从 Models 层的 EMenuApi 参数转换为 Business 层的参数
            var queryParam = new DALLALIN.RMS.Models.ViewModel.Member.GetCouponTemplatesRequest
            {
                CompanyId = tempCompanyId,
                PageNo = request.PageNo,
                PageSize = request.PageSize,
                CouponType = request.CouponType,
                CouponValue = request.CouponValue,
                UseValueConditionType = request.UseValueConditionType,
                ConditionValue = request.ConditionValue,
                StartTime = request.StartTime,
                EndTime = request.EndTime,
                Keyword = request.Keyword
            };
            // All filter fields, including PageNo, PageSize and the StartTime/EndTime window, are
            // copied without defaults, so they reach GetCouponTemplatesAsync as sent. The target
            // type comes from ViewModel.Member, not from ParamModel.
            var result = await _Service<IMemberBusiness>().GetCouponTemplatesAsync(queryParam);
            return AjaxJson(result);
        }

        /// <summary>
        /// 购买券包
        /// </summary>
        [Api("DALLALIN.EMenu.BuyCouponPackage")]
        public async Task<IActionResult> BuyCouponPackage(DALLALIN.RMS.Models.ViewModels.MPos.MPosBuyCouponPackageRequest request)
        {
            var jwt = GetJwtModel();

            var clientIP = request.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // 从 Models 层的 EMenuApi 参数转换为 Business 层的参数
            var queryParam = new DALLALIN.RMS.Models.ParamModel.Member.MPosBuyCouponPackageRequest
            {
                CouponPackageId = request.CouponPackageId,
                MemberId = request.MemberId,
                PayRowStr = request.PayRowStr,
                CashierId = request.CashierId,
                ShopCode = request.ShopCode ?? jwt.ShopCode,
                CompanyId = request.CompanyId > 0 ? request.CompanyId : jwt.CompanyId,
                UserId = request.UserId ?? jwt.UserId,
                TokenGuid = request.TokenGuid ?? jwt.TokenGuid,
                ClientIP = clientIP
            };
            // CashierId is taken only from the request with no token fallback, unlike UserId,
            // which falls back to the token's user.
            var result = await _Service<IMemberBusiness>().MPosBuyCouponPackageAsync(queryParam);
            return AjaxJson(result);
        }

        /// <summary>
        /// 查询券包订单
        /// </summary>
        [Api("DALLALIN.EMenu.QueryCouponPackageOrders")]
        public async Task<IActionResult> QueryCouponPackageOrders(DALLALIN.RMS.Models.ViewModels.MPos.MPosMemberPageRequest request)
        {
            var jwt = GetJwtModel();
            // The three paged member queries here share one request type, MPosMemberPageRequest.
            // They differ only in the param model and the business method they map to, and all use
            // the > 0 company fallback.
            var queryParam = new DALLALIN.RMS.Models.ParamModel.Member.QueryCouponPackageOrderParamModel
            {
                MemberId = request.MemberId,
                PageNo = request.PageNo,
                PageSize = request.PageSize,
                CompanyId = request.CompanyId > 0 ? request.CompanyId : jwt.CompanyId
            };
            var result = await _Service<IMemberBusiness>().QueryCouponPackageOrderAsync(queryParam);
            return AjaxJson(result);
        }

        /// <summary>
        /// 查询充值记录
        /// </summary>
        [Api("DALLALIN.EMenu.QueryRechargeOrders")]
        public async Task<IActionResult> QueryRechargeOrders(DALLALIN.RMS.Models.ViewModels.MPos.MPosMemberPageRequest request)
        {
            var jwt = GetJwtModel();
            var queryParam = new DALLALIN.RMS.Models.ParamModel.Member.QueryMemberRechargeOrdersParamModel
            {
                MemberId = request.MemberId,
                PageNo = request.PageNo,
                PageSize = request.PageSize,
                CompanyId = request.CompanyId > 0 ? request.CompanyId : jwt.CompanyId
            };
            // Paging values pass through unchanged, so page numbering follows whatever
            // QueryMemberRechargeOrdersAsync expects.
            var result = await _Service<IMemberBusiness>().QueryMemberRechargeOrdersAsync(queryParam);
            return AjaxJson(result);
        }

        /// <summary>
        /// 查询消费（账单）记录
        /// </summary>
        [Api("DALLALIN.EMenu.QueryConsumeList")]
        public async Task<IActionResult> QueryConsumeList(DALLALIN.RMS.Models.ViewModels.MPos.MPosMemberPageRequest request)
        {
            var jwt = GetJwtModel();
            var queryParam = new DALLALIN.RMS.Models.ParamModel.Member.QueryMemberConsumeListParamModel
            {
                MemberId = request.MemberId,
                PageNo = request.PageNo,
                PageSize = request.PageSize,
                CompanyId = request.CompanyId > 0 ? request.CompanyId : jwt.CompanyId
            };
            // Consume records are queried the same way as recharge orders, by MemberId and paging
            // alone, with no time window.
            var result = await _Service<IMemberBusiness>().QueryMemberConsumeListAsync(queryParam);
            return AjaxJson(result);
        }

        /// <summary>
        /// 查询会员积分流水
        /// </summary>
        [Api("DALLALIN.EMenu.QueryScoreFlowList")]
        public async Task<IActionResult> QueryScoreFlowList(DALLALIN.RMS.Models.ViewModels.MPos.MPosMemberFlowPageRequest request)
        {
            var jwt = GetJwtModel();

            // ScoreType defaults to 0M when absent, and a value such as 2 converts to 2M through
            // Convert.ToDecimal. The business model always receives a decimal, so an absent
            // ScoreType and an explicit 0 arrive identically.
            var scoreType = 0M;
            if (request.ScoreType.HasValue)
            {
                scoreType = Convert.ToDecimal(request.ScoreType.Value);
            }

            // BillType and the StartTime/EndTime window are forwarded unchanged; only ScoreType
            // and CompanyId are derived in this method.
            var queryParam = new DALLALIN.RMS.Models.ParamModel.Member.QueryMemberScorePageParamModel
            {
                BillType = request.BillType,
                CompanyId = request.CompanyId > 0 ? request.CompanyId : jwt.CompanyId,
                EndTime = request.EndTime,
                MemberId = request.MemberId,
                PageNo = request.PageNo,
                PageSize = request.PageSize,
                ScoreType = scoreType,
                StartTime = request.StartTime
            };
            var result = await _Service<IMemberBusiness>().QueryMemberScorePageDataAsync(queryParam);
            return AjaxJson(result);
        }

        /// <summary>
        /// 更新会员信息
        /// </summary>
        [Api("DALLALIN.EMenu.UpdateMember")]
        public async Task<IActionResult> UpdateMember(DALLALIN.RMS.Models.ViewModels.MPos.MPosMemberEditRequest request)
        {
            var jwt = GetJwtModel();

            var clientIP = request.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // 从 Models 层的 EMenuApi 参数转换为 Business 层的参数
            var queryParam = new DALLALIN.RMS.Models.ParamModel.MPos.MPosMemberEditRequest
            {
                CompanyId = request.CompanyId > 0 ? request.CompanyId : jwt.CompanyId,
                MemberCardId = request.MemberCardId,
                MemberName = request.MemberName,
                MemberPhone = request.MemberPhone,
                MemberSex = request.MemberSex,
                MemberBirthday = request.MemberBirthday,
                MemberLevelId = request.MemberLevelId,
                ShopCode = request.ShopCode ?? jwt.ShopCode,
                DiscountTypeId = request.DiscountTypeId,
                Remark = request.Remark,
                ClientIP = clientIP
            };
            // The edited member fields are copied as received. CompanyId falls back through the >
            // 0 test and ShopCode through ??, and MemberCardId selects the member being updated.
            var result = await _Service<IMemberBusiness>().UpdateMemberAsync(queryParam);
            return AjaxJson(result);
        }


        /// <summary>
        /// This reads sell-out configuration scoped only by the token's shop code; no company id or
        /// request data is used.
        /// </summary>
        [Api("DALLALIN.EMenu.GetSaleoutConfigs")]
        public async Task<IActionResult> GetSaleoutConfigs()
        {
            var jwt = GetJwtModel();
            var result = await _Service<ISaleoutBusiness>().GetSaleoutConfigsAsync(jwt.ShopCode);
            return AjaxJson(result);
        }

        /// <summary>
        /// 保存估清信息：默认是批量保存
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SaveSaleout")]
        public async Task<IActionResult> SaveSaleout(DALLALIN.RMS.Models.ViewModels.MPos.CompressedDataRequest compressed)
        {
            // CompressedData is parsed directly as JSON text into SaveSaleoutRequest with
            // Newtonsoft; no other decoding step happens here.
            var JsonModel = JsonConvert.DeserializeObject<SaveSaleoutRequest>(compressed.CompressedData);
            // The token is read after parsing, so a parse failure surfaces before any identity
            // value is used.
            var jwt = GetJwtModel();

            // Every item is stamped with the token's company, shop and user, overwriting any
            // client-supplied values. A batch can therefore only be saved under the caller's own
            // company and shop.
            foreach (var item in JsonModel.SellOutObjs)
            {
                item.CompanyId = jwt.CompanyId;
                item.ShopCode = jwt.ShopCode;
                // UserId is stored as text on sell-out items, hence the ToString of the token's
                // user id.
                item.UserId = jwt.UserId.ToString();
                // Source and UpdateType are forced to 0 on every item, whatever the client sent.
                item.Source = 0;
                item.UpdateType = 0;
            }
            // The whole list is saved in one SaveSaleoutListAsync call after every item has been
            // stamped. Saving before the loop finishes would send items still carrying client
            // values.
            var result = await _Service<ISaleoutBusiness>().SaveSaleoutListAsync(JsonModel.SellOutObjs);
            return AjaxJson(result);
        }

        /// <summary>
        /// 保存估清信息：默认是批量保存
        /// </summary>
        [Api("DALLALIN.EMenu.SaveSaleouts")]
        public async Task<IActionResult> SaveSaleouts(DALLALIN.RMS.Models.ViewModels.MPos.CompressedDataRequest compressed)
        {
            // This runs the same parse, stamp and save sequence as SaveSaleout, field for field.
            // The two endpoints differ only in their API name.
            var JsonModel = JsonConvert.DeserializeObject<SaveSaleoutRequest>(compressed.CompressedData);
            var jwt = GetJwtModel();

            foreach (var item in JsonModel.SellOutObjs)
            {
                item.CompanyId = jwt.CompanyId;
                item.ShopCode = jwt.ShopCode;
                item.UserId = jwt.UserId.ToString();
                item.Source = 0;
                item.UpdateType = 0;
            }
            var result = await _Service<ISaleoutBusiness>().SaveSaleoutListAsync(JsonModel.SellOutObjs);

            return AjaxJson(result);
        }

        /// <summary>
        /// 取消估清计划
        /// </summary>
        [Api("DALLALIN.EMenu.CancelSaleout")]
        public async Task<IActionResult> CancelSaleout(DALLALIN.RMS.Models.ViewModels.MPos.CancelSaleoutRequest requestData)
        {
            var jwt = GetJwtModel();
            // UserId always comes from the token here, while company and shop take request values
            // first and fall back only on null.
            var request = new DALLALIN.RMS.Models.ParamModel.Saleout.CancelSaleoutRequest
            {
                Id = requestData.Id,
                CompanyId = requestData.CompanyId ?? jwt.CompanyId,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                UserId = jwt.UserId
            };

            // Id selects the sell-out plan to cancel; the business call receives no other detail
            // about it.
            var result = await _Service<ISaleoutBusiness>().CancelSaleoutAsync(request);

            return AjaxJson(result);
        }

        /// <summary>
        /// 部分数量估清-更新估清剩余数量
        /// </summary>
        [Api("DALLALIN.EMenu.UpdateSaleoutLeftNum")]
        public async Task<IActionResult> UpdateSaleoutLeftNum(DALLALIN.RMS.Models.ViewModels.MPos.CompressedDataRequest compressed)
        {
            // The JSON payload yields a model whose CompanyId and ShopCode are overwritten from
            // the token on the next lines. Client values for those two fields never reach the
            // business call.
            var modelReq = JsonConvert.DeserializeObject<UpdateSaleoutLeftNumRequest>(compressed.CompressedData);
            var jwt = GetJwtModel();

            // 设置公共字段
            modelReq.CompanyId = jwt.CompanyId;
            modelReq.ShopCode = jwt.ShopCode;

            // Only Id, LeftNum and CurrName are carried over from the payload, and company and
            // shop come from the token. Any other payload fields are not copied into the business
            // request.
            var request = new DALLALIN.RMS.Models.ParamModel.Saleout.UpdateSaleoutLeftNumRequest
            {
                CompanyId = modelReq.CompanyId,
                ShopCode = modelReq.ShopCode,
                Id = modelReq.Id,
                LeftNum = modelReq.LeftNum,
                CurrName = modelReq.CurrName
            };

            var result = await _Service<ISaleoutBusiness>().UpdateSaleoutLeftNumAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 备料-储值消费（添加备料记录）
        /// </summary>
        [Api("DALLALIN.EMenu.PrepareAmount")]
        public async Task<IActionResult> PrepareAmount(DALLALIN.RMS.Models.ViewModels.MPos.PrepareAmountRequest requestData)
        {
            var jwt = GetJwtModel();

            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // Amount, both account ids and TermId are copied as received. This member-card
            // operation is served by ISaleoutBusiness, not IMemberBusiness.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.PrepareAmountRequest
            {
                MemberCardId = requestData.MemberCardId,
                Amount = requestData.Amount,
                CardReserveAccountId = requestData.CardReserveAccountId,
                CardScoreAccountId = requestData.CardScoreAccountId,
                CompanyId = requestData.CompanyId > 0 ? requestData.CompanyId : jwt.CompanyId,
                TermId = requestData.TermId,
                UserId = requestData.UserId ?? jwt.UserId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP
            };

            var result = await _Service<ISaleoutBusiness>().PrepareAmountAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 备料退款
        /// </summary>
        [Api("DALLALIN.EMenu.RefundPrepareAmount")]
        public async Task<IActionResult> RefundPrepareAmount(DALLALIN.RMS.Models.ViewModels.MPos.MPosRefundPrepareAmountRequest requestData)
        {
            var jwt = GetJwtModel();

            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // PrepareId and Amount are forwarded as received; any comparison with the earlier
            // prepare record is left to RefundPrepareAmountAsync.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.RefundPrepareAmountRequest
            {
                CompanyId = requestData.CompanyId > 0 ? requestData.CompanyId : jwt.CompanyId,
                UserId = requestData.UserId ?? jwt.UserId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP,
                Amount = requestData.Amount,
                PrepareId = requestData.PrepareId
            };

            var result = await _Service<ISaleoutBusiness>().RefundPrepareAmountAsync(request);
            return AjaxJson(result);
        }


        /// <summary>
        /// 会员押金账号退款
        /// </summary>
        [Api("DALLALIN.EMenu.DepositRefund")]
        public async Task<IActionResult> DepositRefund(DALLALIN.RMS.Models.ViewModels.MPos.MPosDepositRefundRequest requestData)
        {
            var jwt = GetJwtModel();

            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // This param model names its token field token in lower case instead of TokenGuid, but
            // the token GUID is still what goes into it.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.DepositRefundRequest
            {
                CompanyId = requestData.CompanyId > 0 ? requestData.CompanyId : jwt.CompanyId,
                UserId = requestData.UserId ?? jwt.UserId,
                token = requestData.TokenGuid ?? jwt.TokenGuid,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP,
                Amount = requestData.Amount,
                CardNo = requestData.CardNo,
                Remark = requestData.Remark
            };

            // The refund is identified by CardNo and Amount, and Remark is passed along for the
            // business layer to record.
            var result = await _Service<ISaleoutBusiness>().DepositRefundAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 消费会员押金账号
        /// </summary>
        [Api("DALLALIN.EMenu.CreateConsumptionDeposit")]
        public async Task<IActionResult> CreateConsumptionDeposit(DALLALIN.RMS.Models.ViewModels.MPos.MPosCreateConsumptionDepositRequest requestData)
        {
            var jwt = GetJwtModel();

            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // OriginalBillId and Quantity pass through unchanged. The deposit is identified by
            // MemberCardId here, whereas the refund and use calls identify it by CardNo.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.CreateConsumptionDepositRequest
            {
                CompanyId = requestData.CompanyId > 0 ? requestData.CompanyId : jwt.CompanyId,
                UserId = requestData.UserId ?? jwt.UserId,
                token = requestData.TokenGuid ?? jwt.TokenGuid,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP,
                MemberCardId = requestData.MemberCardId,
                Quantity = requestData.Quantity,
                TermId = requestData.TermId,
                Remark = requestData.Remark,
                OriginalBillId = requestData.OriginalBillId
            };

            var result = await _Service<ISaleoutBusiness>().CreateConsumptionDepositAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 押金账号使用
        /// </summary>
        [Api("DALLALIN.EMenu.UseDeposit")]
        public async Task<IActionResult> UseDeposit(DALLALIN.RMS.Models.ViewModels.MPos.MPosUseDepositRequest requestData)
        {
            var jwt = GetJwtModel();

            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // The request and param models share the name MPosUseDepositRequest in different
            // namespaces, so full qualification keeps them apart.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.MPosUseDepositRequest
            {
                CompanyId = requestData.CompanyId > 0 ? requestData.CompanyId : jwt.CompanyId,
                UserId = requestData.UserId ?? jwt.UserId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP,
                Amount = requestData.Amount,
                CardNo = requestData.CardNo
            };

            var result = await _Service<ISaleoutBusiness>().UseDepositAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 会员押金账号全额退款
        /// </summary>
        [Api("DALLALIN.EMenu.DepositFullRefund")]
        public async Task<IActionResult> DepositFullRefund(DALLALIN.RMS.Models.ViewModels.MPos.MPosDepositFullRefundRequest requestData)
        {
            var jwt = GetJwtModel();

            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // A full refund carries no Amount, only CardNo and Remark, so the refunded sum is
            // determined inside DepositFullRefundAsync.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.MPosDepositFullRefundRequest
            {
                CompanyId = requestData.CompanyId > 0 ? requestData.CompanyId : jwt.CompanyId,
                UserId = requestData.UserId ?? jwt.UserId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP,
                CardNo = requestData.CardNo,
                Remark = requestData.Remark
            };

            var result = await _Service<ISaleoutBusiness>().DepositFullRefundAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 押金账号修改消费数量
        /// </summary>
        [Api("DALLALIN.EMenu.DepositChangeConsumption")]
        public async Task<IActionResult> DepositChangeConsumption(DALLALIN.RMS.Models.ViewModels.MPos.MPosDepositChangeConsumptionRequest requestData)
        {
            var jwt = GetJwtModel();

            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // Quantity is forwarded to ChangeConsumptionDepositAsync, whose name differs from the
            // endpoint name DepositChangeConsumption. The card is identified by CardNo.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.MPosDepositChangeConsumptionRequest
            {
                CompanyId = requestData.CompanyId > 0 ? requestData.CompanyId : jwt.CompanyId,
                UserId = requestData.UserId ?? jwt.UserId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP,
                CardNo = requestData.CardNo,
                Quantity = requestData.Quantity,
                Remark = requestData.Remark
            };

            var result = await _Service<ISaleoutBusiness>().ChangeConsumptionDepositAsync(request);
            return AjaxJson(result);
        }

        /// <summary>
        /// 押金账号支付并新建押金账号
        /// </summary>
        [Api("DALLALIN.EMenu.DepositPayWithCreate")]
        public async Task<IActionResult> DepositPayWithCreate(DALLALIN.RMS.Models.ViewModels.MPos.MPosDepositPayWithCreateRequest requestData)
        {
            var jwt = GetJwtModel();

            var clientIP = requestData.ClientIP ?? GetClientIP();
            if (string.IsNullOrEmpty(clientIP))
            {
                clientIP = "127.0.0.1";
            }

            // A payment of Amount and a new deposit for Quantity on MemberCardId are both handled
            // by one PayWithCreateDepositAsync call. This endpoint makes no separate create call.
            var request = new DALLALIN.RMS.Models.ParamModel.MPos.PayWithCreateDepositRequest
            {
                CompanyId = requestData.CompanyId > 0 ? requestData.CompanyId : jwt.CompanyId,
                UserId = requestData.UserId ?? jwt.UserId,
                TokenGuid = requestData.TokenGuid ?? jwt.TokenGuid,
                ShopCode = requestData.ShopCode ?? jwt.ShopCode,
                ClientIP = clientIP,
                Amount = requestData.Amount,
                MemberCardId = requestData.MemberCardId,
                Quantity = requestData.Quantity
            };

            var result = await _Service<ISaleoutBusiness>().PayWithCreateDepositAsync(request);
            return AjaxJson(result);
        }
    }

}
