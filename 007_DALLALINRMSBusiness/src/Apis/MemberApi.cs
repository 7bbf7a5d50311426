/*
 * Wraps the cloud member endpoints: member and card lookups, profile, password and tag edits,
 * opening cards, physical cards, balance, score and consumption history, coupons and coupon
 * packages, equity cards, recharge, balance and score changes, gift cards and member lookup. Each
 * method posts to Area plus the endpoint name through PostAsync. Single values are wrapped in
 * anonymous objects whose field names are the parameter names. Methods returning a List replace
 * null with an empty list. PageData and single-object results are passed back as is, so callers
 * must check them for null. Only the two mobile lookups and the gift-card overload check their
 * input before any request.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Coupon;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Consumption;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 会员接口（云端）：会员/会员卡查询、开卡、实体卡、流水、券、权益卡、券包等
    /// </summary>
    public partial class MemberApi : BaseApi
    {
        /// <summary>
        /// Route prefix for every call here, for example member/GetMemberCardById.
        /// </summary>
        private const string Area = "member";

        #region 会员与会员卡

        /// <summary>
        /// 根据会员卡Id获取会员卡详情；不存在时返回 null
        /// </summary>
        public async Task<CardDetailVModel> GetMemberCardById(long cardId)
        {
            // The id is sent in a field named cardId, so renaming the parameter renames the field
            // the server receives.
            return await PostAsync<CardDetailVModel>($"{Area}/GetMemberCardById", new { cardId });
        }

        /// <summary>
        /// 获取会员名下的所有会员卡
        /// </summary>
        public async Task<List<CardVModel>> GetMemberCardByMemberId(long memberId)
        {
            // A null result becomes an empty list, so a member with no cards and a null response
            // both look empty.
            return await PostAsync<List<CardVModel>>($"{Area}/GetMemberCardByMemberId", new { memberId }) ?? new List<CardVModel>();
        }

        /// <summary>
        /// 根据支付授权码（支付宝/微信会员码）获取会员卡
        /// </summary>
        /// <param name="payType">条码支付类型</param>
        /// <param name="merchantCode">支付商户号</param>
        /// <param name="authCode">付款码</param>
        public async Task<GetMemberCardByPayAuthCodeResponse> GetMemberCardByPayAuthCode(int payType, string merchantCode, string authCode)
        {
            // All three values go in one anonymous object with the fields payType, merchantCode
            // and authCode; none is checked locally.
            return await PostAsync<GetMemberCardByPayAuthCodeResponse>($"{Area}/GetMemberCardByPayAuthCode", new { payType, merchantCode, authCode });
        }

        /// <summary>
        /// 搜索会员卡（手机号/手机号后4位/卡号/姓名）
        /// </summary>
        public async Task<List<CardVModel>> SearchMembers(SearchMemberCardPageParam param)
        {
            return await PostAsync<List<CardVModel>>($"{Area}/SearchMembers", param) ?? new List<CardVModel>();
        }

        /// <summary>
        /// 根据手机号查找会员；不存在时返回 null
        /// </summary>
        public async Task<MemberResponse> SearchMemberByMobile(string mobile)
        {
            // A null, empty or blank mobile throws MessageException, with a message meant for the
            // user, before any request is made. GetMemberByMobile below returns null for the same
            // input instead.
            if (mobile.IsNullOrWhiteSpace()) throw new MessageException("请输入手机号");
            // Spaces around the number are trimmed before sending, so " 1234 " goes out as "1234".
            return await PostAsync<MemberResponse>($"{Area}/SearchMemberByMobile", new { mobile = mobile.Trim() });
        }

        /// <summary>
        /// 修改会员资料，返回修改后的会员
        /// </summary>
        public async Task<MemberResponse> UpdateMember(PosMemberUpdateViewModel model)
        {
            return await PostAsync<MemberResponse>($"{Area}/UpdateMember", model);
        }

        /// <summary>
        /// 修改会员卡密码（密码为 SHA256Util.PasswrodEncrypt 后的值）
        /// </summary>
        public async Task<bool> UpdateMemberCardPwd(MemberCardUpdatePwdParamModel model)
        {
            return await PostAsync<bool>($"{Area}/UpdateMemberCardPwd", model);
        }

        /// <summary>
        /// 校验会员卡密码（密码为 SHA256Util.PasswrodEncrypt 后的值）
        /// </summary>
        public async Task<bool> VerifyCardPwd(long cardId, string pwd)
        {
            // Card id and pwd go in one request; pwd must already be hashed, because the value is
            // sent as received.
            return await PostAsync<bool>($"{Area}/VerifyCardPwd", new { cardId, pwd });
        }

        /// <summary>
        /// 获取卡类型下的会员等级（下拉项）
        /// </summary>
        public async Task<List<DropDownResponseVModel>> GetCardLevels(long cardTypeId)
        {
            return await PostAsync<List<DropDownResponseVModel>>($"{Area}/GetCardLevels", new { cardTypeId }) ?? new List<DropDownResponseVModel>();
        }

        /// <summary>
        /// 获取会员标签（下拉项）
        /// </summary>
        public async Task<List<DropDownResponseVModel>> GetMemberTags()
        {
            // Passes null as the body because the endpoint takes no parameters; a null result
            // becomes an empty list.
            return await PostAsync<List<DropDownResponseVModel>>($"{Area}/GetMemberTags", null) ?? new List<DropDownResponseVModel>();
        }

        /// <summary>
        /// 保存会员标签
        /// </summary>
        public async Task<bool> SaveMemberTags(long memberId, List<long> tagIds)
        {
            // A null tagIds is sent as an empty list, so the request always carries the field.
            return await PostAsync<bool>($"{Area}/SaveMemberTags", new { memberId, tagIds = tagIds ?? new List<long>() });
        }

        /// <summary>
        /// 获取会员卡开卡门店的结算信息
        /// </summary>
        public async Task<MemberCardOrgSettlementResponse> GetMemberCardOrgSettlement(long cardId)
        {
            return await PostAsync<MemberCardOrgSettlementResponse>($"{Area}/GetMemberCardOrgSettlement", new { cardId });
        }

        /// <summary>
        /// 计算会员卡本次消费可用余额
        /// </summary>
        /// <param name="cardId">会员卡Id</param>
        /// <param name="payAmount">待支付金额</param>
        /// <param name="consumeAmount">消费金额</param>
        /// <param name="notAllowCardPayDishAmount">不允许会员卡支付的菜品金额</param>
        public async Task<decimal> GetCanUseBalanceForConsume(long cardId, decimal payAmount, decimal consumeAmount, decimal notAllowCardPayDishAmount = 0)
        {
            // All four amounts are sent, with the available balance worked out by the server.
            // notAllowCardPayDishAmount defaults to 0, so callers with no excluded dishes can
            // leave it out.
            return await PostAsync<decimal>($"{Area}/GetCanUseBalanceForConsume", new { cardId, payAmount, consumeAmount, notAllowCardPayDishAmount });
        }

        #endregion

        #region 开卡

        /// <summary>
        /// 老会员开新卡
        /// </summary>
        public async Task<MemberOpenCardResponse> MemberOpenCard(MemberOpenCardParamModel param)
        {
            // All three opening routes, for existing members, new members and fast open, return
            // MemberOpenCardResponse, so one handler can process any of them.
            return await PostAsync<MemberOpenCardResponse>($"{Area}/MemberOpenCard", param);
        }

        /// <summary>
        /// 新会员开卡
        /// </summary>
        public async Task<MemberOpenCardResponse> NewMemberOpenCard(MemberCardCreateParamModel param)
        {
            return await PostAsync<MemberOpenCardResponse>($"{Area}/NewMemberOpenCard", param);
        }

        /// <summary>
        /// 快速开卡（手机号开默认卡）
        /// </summary>
        public async Task<MemberOpenCardResponse> FastOpenCard(FastOpenCardParamModel param)
        {
            return await PostAsync<MemberOpenCardResponse>($"{Area}/FastOpenCard", param);
        }

        #endregion

        #region 实体卡

        /// <summary>
        /// 查询实体卡列表
        /// </summary>
        public async Task<List<PhysicalCardResponse>> QueryPhysicalCardList(PhysicalCardListParamModel param)
        {
            return await PostAsync<List<PhysicalCardResponse>>($"{Area}/QueryPhysicalCardList", param) ?? new List<PhysicalCardResponse>();
        }

        /// <summary>
        /// 根据卡面号获取实体卡
        /// </summary>
        public async Task<PhysicalCardDetailResponse> GetPhysicalCardByCardFaceNum(string cardFaceNum)
        {
            // This and the two lookups that follow return PhysicalCardDetailResponse with no null
            // fallback, so a card that is not found reaches the caller as null.
            return await PostAsync<PhysicalCardDetailResponse>($"{Area}/GetPhysicalCardByCardFaceNum", new { cardFaceNum });
        }

        /// <summary>
        /// 根据卡Id获取实体卡
        /// </summary>
        public async Task<PhysicalCardDetailResponse> GetPhysicalCardByCardId(long cardId)
        {
            return await PostAsync<PhysicalCardDetailResponse>($"{Area}/GetPhysicalCardByCardId", new { cardId });
        }

        /// <summary>
        /// 获取实体卡详情（售卡用）
        /// </summary>
        public async Task<PhysicalCardDetailResponse> GetPhysicalCardDetail(long cardId)
        {
            return await PostAsync<PhysicalCardDetailResponse>($"{Area}/GetPhysicalCardDetail", new { cardId });
        }

        /// <summary>
        /// 实体卡挂失/解挂，返回修改后的实体卡
        /// </summary>
        public async Task<PhysicalCardDetailResponse> ChangePhysicalCardLostStatusAsync(PhysicalCardLostStatusParam param)
        {
            // Returns the card after the change, so callers can refresh from the result rather
            // than querying again.
            return await PostAsync<PhysicalCardDetailResponse>($"{Area}/ChangePhysicalCardLostStatus", param);
        }

        /// <summary>
        /// 实体卡绑定会员，返回绑定后的实体卡
        /// </summary>
        public async Task<PhysicalCardDetailResponse> PhysicalCardBindMember(long cardId, long memberId)
        {
            // Card id and member id go in one request, and the bound card comes back in the same
            // detail model as the lookups.
            return await PostAsync<PhysicalCardDetailResponse>($"{Area}/PhysicalCardBindMember", new { cardId, memberId });
        }

        /// <summary>
        /// 保存实体卡的外部卡号
        /// </summary>
        public async Task<bool> SaveExternalCardNumber(SaveExternalCardNumberParam param)
        {
            return await PostAsync<bool>($"{Area}/SaveExternalCardNumber", param);
        }

        /// <summary>
        /// 换卡（余额、积分转入新卡）
        /// </summary>
        public async Task<ChangeCardResponse> ChangeCard(ChangeCardParamModel param)
        {
            return await PostAsync<ChangeCardResponse>($"{Area}/ChangeCard", param);
        }

        /// <summary>
        /// 退卡
        /// </summary>
        public async Task<RevokeCardResponse> RevokeCard(RevokeCardParamModel param)
        {
            return await PostAsync<RevokeCardResponse>($"{Area}/RevokeCard", param);
        }

        #endregion

        #region 流水与订单

        /// <summary>
        /// 余额流水分页
        /// </summary>
        public async Task<PageData<MemberCardBalanceFlowResponse>> GetBalanceFlowPageList(QueryAccountFlowPageListParamModel param)
        {
            // Balance and score flows share QueryAccountFlowPageListParamModel but hit different
            // routes; neither result is null-checked.
            return await PostAsync<PageData<MemberCardBalanceFlowResponse>>($"{Area}/GetBalanceFlowPageList", param);
        }

        /// <summary>
        /// 积分流水分页
        /// </summary>
        public async Task<PageData<MemberCardScoreFlowResponse>> GetScoreFlowPageList(QueryAccountFlowPageListParamModel param)
        {
            return await PostAsync<PageData<MemberCardScoreFlowResponse>>($"{Area}/GetScoreFlowPageList", param);
        }

        /// <summary>
        /// 消费记录分页
        /// </summary>
        public async Task<PageData<ConsumeFlowListResponse>> QueryConsumeFlowList(QueryConsumePageListVModel param)
        {
            return await PostAsync<PageData<ConsumeFlowListResponse>>($"{Area}/QueryConsumeFlowList", param);
        }

        /// <summary>
        /// 获取消费单详情（ConsumptionLogic 的 JSON）；不存在时返回 null
        /// </summary>
        public async Task<string> GetConsumptionDetail(long consumptionId, long orgId)
        {
            // The result is a string holding JSON for the consumption, not an object, so callers
            // deserialize it themselves; both ids go in one request.
            return await PostAsync<string>($"{Area}/GetConsumptionDetail", new { consumptionId, orgId });
        }

        /// <summary>
        /// 充值记录分页
        /// </summary>
        public async Task<PageData<MemberRechargeListResponse>> RechargeQueryPageList(QueryRechargePageListParamModel param)
        {
            return await PostAsync<PageData<MemberRechargeListResponse>>($"{Area}/RechargeQueryPageList", param);
        }

        /// <summary>
        /// 充值单详情
        /// </summary>
        public async Task<MemberCardRechargeResponse> RechargeDetail(string orderNo)
        {
            return await PostAsync<MemberCardRechargeResponse>($"{Area}/RechargeDetail", new { orderNo });
        }

        #endregion

        #region 券、券包

        /// <summary>
        /// 会员的优惠券（按券模板汇总）
        /// </summary>
        public async Task<List<MemberCouponListResponse>> GetMemberCoupons(long memberId)
        {
            return await PostAsync<List<MemberCouponListResponse>>($"{Area}/GetMemberCoupons", new { memberId }) ?? new List<MemberCouponListResponse>();
        }

        /// <summary>
        /// 给会员发券
        /// </summary>
        public async Task<PushMemberCouponResponse> PushMemberCoupon(PushMemberCouponParamModel param)
        {
            return await PostAsync<PushMemberCouponResponse>($"{Area}/PushMemberCoupon", param);
        }

        /// <summary>
        /// 会员购买券包（支付结果见 ExecuteStatus）
        /// </summary>
        public async Task<MemberBuyCouponPackageResponse> BuyCouponPackage(BuyCouponPackageParamModel param)
        {
            // Callers must read ExecuteStatus to know whether the purchase was paid;
            // QueryBuyCouponPackageDetail returns the same model.
            return await PostAsync<MemberBuyCouponPackageResponse>($"{Area}/BuyCouponPackage", param);
        }

        /// <summary>
        /// 券包购买记录分页
        /// </summary>
        public async Task<PageData<MemberCouponPackageBuyListResponse>> CouponPackageBuyQueryPageList(QueryCouponPackageBuyPageListParamModel param)
        {
            return await PostAsync<PageData<MemberCouponPackageBuyListResponse>>($"{Area}/CouponPackageBuyQueryPageList", param);
        }

        /// <summary>
        /// 券包购买单详情
        /// </summary>
        public async Task<MemberBuyCouponPackageResponse> QueryBuyCouponPackageDetail(string orderNo)
        {
            return await PostAsync<MemberBuyCouponPackageResponse>($"{Area}/QueryBuyCouponPackageDetail", new { orderNo });
        }

        #endregion

        #region 权益卡

        /// <summary>
        /// 可购买的权益卡
        /// </summary>
        public async Task<List<EquitiesCardListResponse>> GetEquitiesCards(QueryEquitiesCardListParamModel param)
        {
            return await PostAsync<List<EquitiesCardListResponse>>($"{Area}/GetEquitiesCards", param) ?? new List<EquitiesCardListResponse>();
        }

        /// <summary>
        /// 会员已有的权益卡
        /// </summary>
        public async Task<List<MemberEquitiesCardListResponse>> GetMemberEquitiesCards(QueryMemberEquitiesCardListParamModel param)
        {
            return await PostAsync<List<MemberEquitiesCardListResponse>>($"{Area}/GetMemberEquitiesCards", param) ?? new List<MemberEquitiesCardListResponse>();
        }

        /// <summary>
        /// 权益卡购买记录分页
        /// </summary>
        public async Task<PageData<MemberEquitiesCardBuyListResponse>> EquitiesCardBuyQueryPageList(QueryEquitiesCardPageListParamModel param)
        {
            return await PostAsync<PageData<MemberEquitiesCardBuyListResponse>>($"{Area}/EquitiesCardBuyQueryPageList", param);
        }

        /// <summary>
        /// 权益卡购买单（退卡用）
        /// </summary>
        public async Task<MemberBuyEquitiesCardResponse> QueryBuyEquitiesCard(string orderNo)
        {
            // This and QueryBuyEquitiesCardDetail take the same orderNo and return the same model
            // but call different routes.
            return await PostAsync<MemberBuyEquitiesCardResponse>($"{Area}/QueryBuyEquitiesCard", new { orderNo });
        }

        /// <summary>
        /// 权益卡购买单详情
        /// </summary>
        public async Task<MemberBuyEquitiesCardResponse> QueryBuyEquitiesCardDetail(string orderNo)
        {
            return await PostAsync<MemberBuyEquitiesCardResponse>($"{Area}/QueryBuyEquitiesCardDetail", new { orderNo });
        }

        #endregion

        #region 充值、余额与积分调整

        /// <summary>
        /// 会员卡充值支付；支付结果见 ExecuteStatus（2 为成功）
        /// </summary>
        public async Task<MemberCardRechargeResponse> RechargeOrderPay(MemberRechargeParamModel param)
        {
            // Callers must read ExecuteStatus, where 2 means success; PhysicalCardSaleAndRecharge
            // shares both the parameter and the result type.
            return await PostAsync<MemberCardRechargeResponse>($"{Area}/RechargeOrderPay", param);
        }

        /// <summary>
        /// 会员卡充值退款（撤销充值）
        /// </summary>
        public async Task<MemberCardRechargeResponse> RechargeOrderRefund(RevokeCardRechargeParam param)
        {
            // The reversal comes back in MemberCardRechargeResponse, the same model as a recharge.
            return await PostAsync<MemberCardRechargeResponse>($"{Area}/RechargeOrderRefund", param);
        }

        /// <summary>
        /// 实体卡售卡并充值；支付结果见 ExecuteStatus（2 为成功）
        /// </summary>
        public async Task<MemberCardRechargeResponse> PhysicalCardSaleAndRecharge(MemberRechargeParamModel param)
        {
            return await PostAsync<MemberCardRechargeResponse>($"{Area}/PhysicalCardSaleAndRecharge", param);
        }

        /// <summary>
        /// 会员卡余额调整：isStored 为 true 时增加，否则扣减
        /// </summary>
        public async Task<MemberBalanceChangeResponse> BalanceChange(bool isStored, MemberCardBalanceChangeParamModel param)
        {
            // The model is nested under a field named param next to isStored, not flattened, so
            // the server receives two top-level fields: isStored and param.
            return await PostAsync<MemberBalanceChangeResponse>($"{Area}/BalanceChange", new { isStored, param });
        }

        /// <summary>
        /// 会员卡积分调整：isIncrease 为 true 时增加，否则扣减
        /// </summary>
        public async Task<MemberBalanceChangeResponse> ScoreChange(bool isIncrease, MemberCardScoreChangeParamModel param)
        {
            // Same shape as BalanceChange: isIncrease and the nested param, with the result read
            // as MemberBalanceChangeResponse.
            return await PostAsync<MemberBalanceChangeResponse>($"{Area}/ScoreChange", new { isIncrease, param });
        }

        #endregion

        #region 礼品卡与会员查找

        /// <summary>
        /// 会员名下的礼品卡（按会员Id或卡面号）
        /// </summary>
        public async Task<List<GiftCardVModel>> GetMemberGiftCards(QueryMemberGiftCardListParamModel param)
        {
            // A null result becomes an empty list.
            return await PostAsync<List<GiftCardVModel>>($"{Area}/GetMemberGiftCards", param) ?? new List<GiftCardVModel>();
        }

        /// <summary>
        /// 按卡面号查找礼品卡
        /// </summary>
        public async Task<List<GiftCardVModel>> GetMemberGiftCards(string cardFaceNo)
        {
            // A null, empty or blank card face number returns an empty list without a request, so
            // callers cannot tell it from a number that matches no cards.
            if (cardFaceNo.IsNullOrWhiteSpace()) return new List<GiftCardVModel>();
            // Reuses the model-based overload with only CardFaceNo set and trimmed, so both
            // overloads share its route and empty-list fallback.
            return await GetMemberGiftCards(new QueryMemberGiftCardListParamModel { CardFaceNo = cardFaceNo.Trim() });
        }

        /// <summary>
        /// 会员当前等级；会员不存在（已失效）时返回 null
        /// </summary>
        public async Task<MemberLevel> GetMemberLevel(long mbrId)
        {
            // The id goes in a field named mbrId, not memberId.
            return await PostAsync<MemberLevel>($"{Area}/GetMemberLevel", new { mbrId });
        }

        /// <summary>
        /// 按手机号查找会员；不存在时返回 null
        /// </summary>
        public async Task<MemberVModel> GetMemberByMobile(string mobile)
        {
            // A blank or null mobile returns null without a request, which looks the same as "no
            // such member"; SearchMemberByMobile throws for the same input.
            if (mobile.IsNullOrWhiteSpace()) return null;
            return await PostAsync<MemberVModel>($"{Area}/GetMemberByMobile", new { mobile = mobile.Trim() });
        }

        #endregion
    }
}
