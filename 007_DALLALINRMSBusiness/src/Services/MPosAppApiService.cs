/*
 * Handles the mobile point-of-sale terminal's requests for deposits, members, coupons and member
 * order history, and passes each one on to the deposit service or to the member, activity and
 * coupon APIs. Before the call it stamps the MPOS terminal type and builds a trade number when the
 * request does not carry one. Every method creates a fresh service or API object, so the class
 * keeps no state apart from two handler delegates. Those delegates must be assigned before member
 * login or deposit-to-payment is called. Until then, both methods throw a message exception and do
 * no work.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Deposit;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.ParamModel.Coupon;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Activity;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 移动端（MPos App）接口服务：订金、会员、券与券包、会员流水。
    /// 需要移动端单据上下文的操作（会员登录到单据、订金转收款）由本地服务启动时通过对应的 Handler 注册处理。
    /// </summary>
    public class MPosAppApiService
    {
        #region 单据上下文处理（本地服务注册）

        /// <summary>
        /// 会员登录到移动端单据的处理
        /// </summary>
        public Func<MemberLoginRequest, Task<OrderLogicResult>> MemberLoginHandler { get; set; }

        /// <summary>
        /// 订金转收款（结算移动端单据）的处理
        /// </summary>
        public Func<MPosDepositPayWithCreateRequest, Task<MPosSettlePayResult>> DepositPayWithCreateHandler { get; set; }

        #endregion

        #region 订金

        /// <summary>
        /// 订金退款
        /// </summary>
        public async Task<DepositRefundResponseModel> RefundDepositOrder(DepositOrderRefundParamModel request)
        {
            // Overwrites whatever terminal type the caller sent, so every refund from this entry
            // point is recorded as an MPOS refund.
            request.TerminalType = TerminalType.MPOS;
            return await new DepositService().DepositOrderRefundAsync(request);
        }

        /// <summary>
        /// 订金转结
        /// </summary>
        public async Task<DepositOrderResponseModel> TransferDeposit(DepositOrderTransferParamModel request)
        {
            // Unlike refund and create, the transfer passes the request on unchanged and keeps
            // whatever terminal type the caller set.
            return await new DepositService().DepositOrderTransferAsync(request);
        }

        /// <summary>
        /// 新建订金单并收款
        /// </summary>
        public async Task<DepositOrderResponseModel> CreateDeposit(DepositOrderCreateModel request)
        {
            // As in refund, the terminal type is forced to MPOS before payment.
            request.TerminalType = TerminalType.MPOS;
            return await new DepositService().DepositOrderPayAsync(request);
        }

        /// <summary>
        /// 重打订金收款凭证
        /// </summary>
        public async Task ReprintDepositReceipt(long id)
        {
            // Zero and negative ids are rejected before any remote call is made.
            if (id <= 0)
            {
                throw new MessageException("订金单ID无效");
            }
            var detail = await new DepositApi().GetDepositOrderDetailAsync(id);
            // A missing deposit can come back either as null or as an object whose Id is 0, and
            // both cases count as not found.
            if (detail == null || detail.Id == 0)
            {
                throw new MessageException("订金单不存在");
            }
            // The same PrintService instance queues the ticket and then saves the records, so the
            // saved batch includes this task.
            var printService = new PrintService();
            // The payment section gets one line with the received amount when that amount is above
            // zero. Otherwise the list is empty and the ticket prints with no payment line. A
            // missing shop name or operator name becomes an empty string.
            await printService.AddTicketPrintTask(new DepositPrintModel
            {
                TicketName = "订金收款凭证",
                OrgName = ShopConfig.Instance.ShopName ?? "",
                DepositNumber = detail.SerialNumber,
                DepositType = detail.TypeDes,
                CustomerName = detail.CustomerName,
                CustomerPhone = detail.CustomerPhone,
                Remark = detail.Remark,
                OperatorName = ServiceContext.Current?.User?.DisplayName ?? "",
                PayRecords = detail.ReceiveAmount > 0
                    ? new List<BasePrintModel.PaymentRecord> { new BasePrintModel.PaymentRecord { PaymentPatternName = detail.PaymentPatternName, PayAmount = detail.ReceiveAmount.ToFixedStr() } }
                    : new List<BasePrintModel.PaymentRecord>()
            }, PrintTicketType.DepositOrderReceipt, true, "重打");
            // Runs only after the print task has been added, so the record save covers it.
            await printService.BatchSaveRecord();
        }

        /// <summary>
        /// 订金转收款（用订金支付移动端单据）
        /// </summary>
        public async Task<MPosSettlePayResult> DepositPayWithCreate(MPosDepositPayWithCreateRequest request)
        {
            // The delegate is read into a local first. That way the null check and the call use
            // the same handler even if the property is reassigned in between.
            var handler = DepositPayWithCreateHandler ?? throw new MessageException("订金转收款服务未启动");
            return await handler(request);
        }

        #endregion

        #region 会员

        /// <summary>
        /// 会员登录到移动端单据
        /// </summary>
        public async Task<OrderLogicResult> MemberLogin(MemberLoginRequest request)
        {
            // Same pattern as deposit-to-payment: this throws until the login handler is
            // registered.
            var handler = MemberLoginHandler ?? throw new MessageException("会员登录服务未启动");
            return await handler(request);
        }

        /// <summary>
        /// 按手机号查找会员（含名下会员卡类型）
        /// </summary>
        public async Task<MemberResponse> SearchMemberByMobile(string mobile)
        {
            // Null, empty and whitespace-only numbers are rejected. The number is trimmed before
            // lookup, so surrounding spaces from input do not affect the search.
            if (mobile.IsNullOrWhiteSpace())
            {
                throw new MessageException("请输入手机号");
            }
            return await new MemberApi().SearchMemberByMobile(mobile.Trim());
        }

        /// <summary>
        /// 开卡：已有会员（MemberId 大于 0）开新卡，否则按手机号新建会员并开卡
        /// </summary>
        public async Task<MemberOpenCardResponse> MemberOpenCard(MposMemberOpenCardRequest request)
        {
            if (request == null)
            {
                throw new MessageException("参数错误");
            }
            var api = new MemberApi();
            // A positive MemberId wins. In that branch only the card type and card level are sent,
            // and Mobile and the profile fields are ignored.
            if (request.MemberId > 0)
            {
                return await api.MemberOpenCard(new MemberOpenCardParamModel { MemberId = request.MemberId, CardTypeId = request.CardTypeId, CardLevelId = request.CardLevelId });
            }
            // A mobile number is required only on the new-member path.
            if (request.Mobile.IsNullOrWhiteSpace())
            {
                throw new MessageException("请输入手机号");
            }
            // A null TagIds becomes an empty list. Mobile and the other profile fields are passed
            // exactly as received, without trimming.
            return await api.NewMemberOpenCard(new MemberCardCreateParamModel
            {
                Mobile = request.Mobile,
                MemberName = request.MemberName,
                Sex = request.Sex,
                Birthday = request.Birthday,
                BirthdayType = request.BirthdayType,
                Address = request.Address,
                TagIds = request.TagIds ?? new List<long>(),
                CardTypeId = request.CardTypeId,
                CardLevelId = request.CardLevelId,
                Password = request.Password,
                Remark = request.Remark,
            });
        }

        /// <summary>
        /// 修改会员资料，返回修改后的会员卡
        /// </summary>
        public async Task<CardDetailVModel> UpdateMember(MPosMemberEditRequest request)
        {
            // Only MemberId is validated. CardId is sent unchecked and is used afterwards to read
            // the card back.
            if (request == null || request.MemberId <= 0)
            {
                throw new MessageException("参数错误");
            }
            var api = new MemberApi();
            // The card level is sent as 0 unless IsLevelChanged is set. For example, a request
            // with CardLevelId 5 and IsLevelChanged false sends 0.
            await api.UpdateMember(new PosMemberUpdateViewModel
            {
                MemberId = request.MemberId,
                CardId = request.CardId,
                MemberName = request.MemberName,
                Mobile = request.Mobile,
                Sex = request.Sex,
                Birthday = request.Birthday,
                Address = request.Address,
                TagIds = request.TagIds,
                CardLevelId = request.IsLevelChanged ? request.CardLevelId : 0,
            });
            // Reads the card again after the update, so the caller gets the stored state rather
            // than an echo of the request.
            return await api.GetMemberCardById(request.CardId);
        }

        /// <summary>
        /// 适用于卡等级/卡类型的储值活动
        /// </summary>
        public async Task<List<StoredValueActivityResponse>> GetStoredValueActivityList(long cardLevelId, long cardTypeId)
        {
            // The card level and card type ids are passed through without validation.
            return await new ActivityApi().GetStoredValueActivityList(cardLevelId, cardTypeId);
        }

        #endregion

        #region 券与券包

        /// <summary>
        /// 在售券包
        /// </summary>
        public async Task<List<CouponPackageResponse>> GetAllCouponPackages()
        {
            return await new CouponApi().GetAllCouponPackage();
        }

        /// <summary>
        /// 券包内的券模板
        /// </summary>
        public async Task<List<CouponTemplateResponse>> GetCouponTemplatesByPackageId(long packageId)
        {
            return await new CouponApi().GetCouponTemplateByPackageId(packageId);
        }

        /// <summary>
        /// 券模板（按名称、券类型筛选）
        /// </summary>
        public async Task<List<CouponTemplateResponse>> GetCouponTemplates(string name, int couponType)
        {
            // The name and coupon type are passed through unchanged, with no validation or
            // trimming.
            return await new CouponApi().GetCouponTemplate(name, couponType);
        }

        /// <summary>
        /// 给会员发券（幂等键作为交易号）
        /// </summary>
        public async Task<PushMemberCouponResponse> PushCoupon(MPosPushCouponRequest request)
        {
            // Requires a member and at least one coupon entry. The individual template ids and
            // give counts are not checked here.
            if (request == null || request.MemberId <= 0 || request.Coupons == null || request.Coupons.Count == 0)
            {
                throw new MessageException("请选择要发放的券");
            }
            // With no idempotency key, the trade number joins the business type's integer value,
            // the shop code and a new snowflake id. A caller that resends the same key gets the
            // same trade number.
            var param = new PushMemberCouponParamModel
            {
                MemberId = request.MemberId,
                GiveCoupons = request.Coupons.Select(c => new GiveCouponConfig { CouponTemplateId = c.CouponTemplateId, CouponTemplateName = c.CouponTemplateName, GiveCount = c.GiveCount }).ToList(),
                TradeNo = request.IdempotencyKey.IsNullOrWhiteSpace() ? $"{(int)BusinessType.MemberGiveCoupon}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}" : request.IdempotencyKey,
                BusinessType = BusinessType.MemberGiveCoupon,
                TerminalType = TerminalType.MPOS,
            };
            return await new MemberApi().PushMemberCoupon(param);
        }

        /// <summary>
        /// 会员购买券包（幂等键作为交易号）；支付结果见返回值
        /// </summary>
        public async Task<MemberBuyCouponPackageResponse> BuyCouponPackage(MPosBuyCouponPackageRequest request)
        {
            // Only the card and package ids are validated. PayAmount and PaymentPatternId are not
            // checked.
            if (request == null || request.CardId <= 0 || request.CouponPackageId <= 0)
            {
                throw new MessageException("参数错误");
            }
            // Looks up the payment pattern in the cached payment types. If there is no match, the
            // name is null and the type is 0, but the requested id is still sent.
            var payment = DataCache.Instance.PaymentTypes.FirstOrDefault(p => p.PaymentPatternId == request.PaymentPatternId);
            // PayAmount is copied into the operation and actual-paid amounts too, so no discount
            // or difference is applied at this point.
            var param = new BuyCouponPackageParamModel
            {
                CardId = request.CardId,
                CouponPackageId = request.CouponPackageId,
                PayAmount = request.PayAmount,
                OperationAmount = request.PayAmount,
                PayActualAmount = request.PayAmount,
                PaymentPatternId = request.PaymentPatternId,
                PaymentPatternName = payment?.PaymentPatternName,
                PaymentPatternType = payment?.PaymentPatternType ?? 0,
                BarCode = request.BarCode,
                TradeNo = request.IdempotencyKey.IsNullOrWhiteSpace() ? $"{(int)BusinessType.Member_BuyCouponPackage}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}" : request.IdempotencyKey,
                BusinessType = BusinessType.Member_BuyCouponPackage,
                TerminalType = TerminalType.MPOS,
            };
            return await new MemberApi().BuyCouponPackage(param);
        }

        #endregion

        #region 会员订单与流水

        /// <summary>
        /// 券包购买记录
        /// </summary>
        public async Task<PageData<MemberCouponPackageBuyListResponse>> QueryCouponPackageOrders(MPosMemberPageRequest request)
        {
            // A null StatusFilter becomes 0 cast to MemberOrderStatus, so the API always receives
            // a status value.
            return await new MemberApi().CouponPackageBuyQueryPageList(new QueryCouponPackageBuyPageListParamModel
            {
                CardId = request.CardId,
                MemberId = request.MemberId,
                Mobile = request.Mobile,
                OrderStatus = (MemberOrderStatus)(request.StatusFilter ?? 0),
                BeginTime = request.BeginTime,
                EndTime = request.EndTime,
                PageNum = request.PageNum,
                PageSize = request.PageSize,
            });
        }

        /// <summary>
        /// 充值记录
        /// </summary>
        public async Task<PageData<MemberRechargeListResponse>> QueryRechargeOrders(MPosMemberPageRequest request)
        {
            // Both filters default to 0 before the casts. For example, a request with no filters
            // sends status 0 and business type 0.
            return await new MemberApi().RechargeQueryPageList(new QueryRechargePageListParamModel
            {
                CardId = request.CardId,
                MemberId = request.MemberId,
                Mobile = request.Mobile,
                OrderStatus = (MemberOrderStatus)(request.StatusFilter ?? 0),
                BusinessType = (BusinessType)(request.BusinessTypeFilter ?? 0),
                BeginTime = request.BeginTime,
                EndTime = request.EndTime,
                PageNum = request.PageNum,
                PageSize = request.PageSize,
            });
        }

        /// <summary>
        /// 消费记录
        /// </summary>
        public async Task<PageData<ConsumeFlowListResponse>> QueryConsumeList(MPosMemberPageRequest request)
        {
            // Only MemberId, the time range and paging are forwarded. CardId, Mobile and both
            // filters on the request are ignored.
            return await new MemberApi().QueryConsumeFlowList(new QueryConsumePageListVModel
            {
                MemberId = request.MemberId,
                BeginTime = request.BeginTime,
                EndTime = request.EndTime,
                PageNum = request.PageNum,
                PageSize = request.PageSize,
            });
        }

        /// <summary>
        /// 积分流水
        /// </summary>
        public async Task<PageData<MemberCardScoreFlowResponse>> QueryScoreFlowList(MPosMemberFlowPageRequest request)
        {
            // The score flow is queried by CardId alone. A null business type filter becomes 0, as
            // in the other queries.
            return await new MemberApi().GetScoreFlowPageList(new QueryAccountFlowPageListParamModel
            {
                CardId = request.CardId,
                BusinessType = (BusinessType)(request.BusinessTypeFilter ?? 0),
                BeginTime = request.BeginTime ?? default,
                EndTime = request.EndTime ?? default,
                PageNum = request.PageNum,
                PageSize = request.PageSize,
            });
        }

        #endregion
    }
}
