/*
 * Code-behind for a point-of-sale page that sells, activates or recharges one physical card,
 * optionally bound to a member. On initialisation it loads the card's details and the matching
 * stored-value activities, then keeps only the usable payment methods. Picking an activity tier, a
 * card face value or free recharge sets the shared recharge, gift-amount and gift-score fields.
 * OnRecharge reads those fields to choose a business type and build the request. It then collects
 * payment through a dialog and submits the request only when the dialog reports the payment as
 * made, with isExcuting blocking a second submission meanwhile.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.GiftCard;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Business.Services.MemberCard;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.Member.Recharge;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Activity;
using DALLALIN.RMS.Models.ResponseModel.Member;
using static DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.GiftCard.GiftCardGiveConfig;
using static DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing.StoredValueRewardConfig;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage
{
    /// <summary>
    /// 实体卡销售页面
    /// </summary>
    public partial class PhysicalCardSalesPage
    {
        /// <summary>
        /// 卡Id
        /// </summary>
        [Parameter]
        public long CardId { get; set; }

        /// <summary>
        /// 绑定会员
        /// </summary>
        public MemberVModel Member { get; set; }

        /// <summary>
        /// 实体卡详情
        /// </summary>
        PhysicalCardDetailResponse CurrentPhysicalCard { get; set; }

        /// <summary>
        /// 搜索手机号等信息
        /// </summary>
        [Parameter]
        public string SearchMemberKey { get; set; }

        /// <summary>
        /// 买赠
        /// </summary>
        List<StoredValueActivityResponse> ActivityList
        {
            get;
            set;
        }

        /// <summary>
        /// 当前选中的买赠
        /// </summary>
        StoredValueActivityResponse CurrentActivity { get; set; }

        /// <summary>
        /// 当前选中的位置
        /// </summary>
        StoredValueRuleFixedTapPosition CurrentTapPosition { get; set; }

        /// <summary>
        /// 当前选中的位置
        /// </summary>
        FaceValue CurrentGearPosition { get; set; }

        /// <summary>
        /// 是否不赠送
        /// </summary>
        bool isNoGift { get; set; }

        /// <summary>
        /// 自由充值
        /// </summary>
        bool isFreeRecharge { get; set; }

        /// <summary>
        /// 自定义充值金额
        /// </summary>
        private decimal userDefinedAmount = 0;

        /// <summary>
        /// 充值金额
        /// </summary>
        private decimal rechargeAmount = 0;

        /// <summary>
        /// 赠送金额
        /// </summary>
        private decimal giftAmount = 0;

        /// <summary>
        /// 赠送积分
        /// </summary>
        private decimal giftScore = 0;

        /// <summary>
        /// 所有支付方式
        /// </summary>
        private List<BiPaymentPatternInfo> allPayments = [];

        /// <summary>
        /// 充值支付方式
        /// </summary>
        private List<BiPaymentPatternInfo> rechargePayments = [];

        /// <summary>
        /// 当前支付
        /// </summary>
        private BiPaymentPatternInfo CurrentPayment;

        /// <summary>
        /// Re-entry guard for OnRecharge. It is set once validation passes and cleared either when
        /// payment is not confirmed or by the cleanup delegate passed to the inner Invoke around
        /// submission.
        /// </summary>
        bool isExcuting = false;

        /// <summary>
        /// Runs once when the page is created. CardId must already be set, because the card lookup
        /// uses it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            await Invoke(async () =>
            {
                // The card and the activity list are fetched behind a loading indicator, passed a
                // 200 value for showLoadingTimer. The payment setup below runs after this block.
                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    var result = await new MemberApi().GetPhysicalCardDetail(CardId);

                    // A missing card stops initialisation here with the card-not-found message. In
                    // that case CurrentPhysicalCard and ActivityList are never assigned.
                    result.ThrowIsNull("卡不存在！");

                    CurrentPhysicalCard = result;

                    // An IsGiftCard value of 1 fetches gift activities, and any other value
                    // fetches recharge activities. This list supplies the tiers that
                    // OnChangeActivity receives.
                    var list = await new ActivityApi().GetStoredValueActivities(result.IsGiftCard == 1 ? MemberActivityType.Gift : MemberActivityType.Recharge);

                    ActivityList = list;

                    return true;
                }, "加载中，请稍候...", showLoadingTimer: 200);



                //加载支付方式
                allPayments = DataCache.Instance.PaymentTypes;

                // Must follow the allPayments assignment, since the filter reads that list.
                LoadRechargeData();

            });

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Builds rechargePayments from allPayments, keeping entries that are enabled and of cash,
        /// credit or scan-code type. If no payment types are cached, the result is an empty list.
        /// </summary>
        void LoadRechargeData()
        {

            // 筛选充值支付方式
            rechargePayments = allPayments.FindAll(o => o.IsEnable == (int)Enables.Yes)
                .FindAll(o => (o.PaymentPatternType == (int)PaymentPatternType.Cash ||
                               o.PaymentPatternType == (int)PaymentPatternType.Credit ||
                               o.PaymentPatternType == (int)PaymentPatternType.ScanCode));

        }

        /// <summary>
        /// 搜索会员
        /// </summary>
        /// <returns></returns>
        private async Task HandleKeyPress()
        {

            // Pressing the key triggers the same permission-checked search as the search action.
            await OnSearchMember();

        }

        /// <summary>
        /// 搜索会员
        /// </summary>
        /// <returns></returns>
        private async Task OnSearchMember()
        {

            // A permission check must pass before any lookup. Anything other than an explicit true
            // result ends the search silently.
            if (true != await RightVerifyPower(PosOperateType.POS_2004))
            {
                return;
            }

            await InvokeInLoading(async () =>
            {
                // The lookup uses whatever is in SearchMemberKey by mobile number. A miss sets
                // Member to null, replacing any member found earlier.
                Member = await new MemberApi().GetMemberByMobile(SearchMemberKey);
                if (Member != null)
                {
                    // The card is bound to the found member on the server as soon as the search
                    // succeeds, before and independent of any recharge. The local copy is then
                    // updated to match.
                    await new MemberApi().PhysicalCardBindMember(CurrentPhysicalCard.CardId, Member.MemberId);
                    CurrentPhysicalCard.MemberId = Member.MemberId;
                }
                return true;
            });

        }

        /// <summary>
        /// 改变活动
        /// </summary>
        /// <param name="item"></param>
        /// <param name="tapPosition"></param>
        void OnChangeActivity(StoredValueActivityResponse item, StoredValueRuleFixedTapPosition tapPosition)
        {

            // 储值活动
            CurrentActivity = item;
            // Choosing a tier resets free-recharge mode. The face value selected through
            // OnGearPosition is not cleared here.
            CurrentTapPosition = tapPosition;
            isFreeRecharge = false;

            // With a null tier, only the activity and tier fields change, and all amounts keep
            // their previous values.
            if (CurrentTapPosition != null)
            {
                rechargeAmount = CurrentTapPosition.StoredAmount;


                // With no-gift on, the gift fields are not recomputed and keep their current
                // values.
                if (!isNoGift)
                {
                    // A fixed tier copies its gift amount and gift score directly.
                    if (item.RewardConfigModel.TapPositionType == StoredValueRuleTapPositionType.PhysicalTap)
                    {
                        // 赠送固定金额
                        giftAmount = CurrentTapPosition.GiveAmount;
                        giftScore = CurrentTapPosition.GiveScore;
                    }
                    else if (item.RewardConfigModel.TapPositionType == StoredValueRuleTapPositionType.RatioTap)
                    {
                        // A ratio tier treats GiveAmount and GiveScore as percentages of the
                        // recharge amount, scaling both by rechargeAmount divided by 100.
                        giftAmount = rechargeAmount * (CurrentTapPosition.GiveAmount / 100);
                        giftScore = rechargeAmount * (CurrentTapPosition.GiveScore / 100);
                    }
                }



            }



        }

        /// <summary>
        /// 改变档位
        /// </summary>
        /// <param name="item"></param>
        void OnGearPosition(FaceValue item)
        {
            // The face value path applies to gift-card gift configuration. It never touches
            // giftScore, so a score left over from an earlier activity tier stays in place.
            CurrentGearPosition = item;
            isFreeRecharge = false;
            if (CurrentGearPosition != null)
            {

                rechargeAmount = CurrentGearPosition.SelfAmount;

                if (!isNoGift)
                {
                    // GiftCardGiveConfigModel is dereferenced without a null check, so the card
                    // detail must carry it for this path.
                    if (CurrentPhysicalCard.GiftCardGiveConfigModel.GiveType == GiftCardGiveType.GiveAmount)
                    {
                        giftAmount = CurrentGearPosition.GiveAmount;
                    }
                    else if (CurrentPhysicalCard.GiftCardGiveConfigModel.GiveType == GiftCardGiveType.GiveRatio)
                    {
                        // The ratio gift is the face value's SelfAmount times GiveAmount divided
                        // by 100. For other give types, giftAmount keeps its previous value.
                        giftAmount = CurrentGearPosition.SelfAmount * (CurrentGearPosition.GiveAmount / 100);
                    }
                }


            }

        }

        /// <summary>
        /// 自由充值
        /// </summary>
        void OnFreeRecharge()
        {
            // Free recharge zeroes every computed amount and drops any activity or tier.
            // OnRecharge then falls back to userDefinedAmount, because rechargeAmount is 0.
            giftAmount = 0;
            giftScore = 0;
            rechargeAmount = 0;
            isFreeRecharge = true;
            ClearActivity();
        }

        /// <summary>
        /// 清除状态
        /// </summary>
        Task ClearPresent()
        {

            // Unlike OnFreeRecharge, this also clears the typed custom amount and leaves
            // free-recharge mode off.
            ClearActivity();
            userDefinedAmount = 0;
            giftAmount = 0;
            giftScore = 0;
            rechargeAmount = 0;
            isFreeRecharge = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// 清除活动信息
        /// </summary>
        void ClearActivity()
        {
            CurrentActivity = null;
            CurrentTapPosition = null;
            CurrentGearPosition = null;
        }

        /// <summary>
        /// 修改赠送金额
        /// </summary>
        /// <returns></returns>
        async Task OnUpdateGiveAmount()
        {
            // The gift cannot be edited while no-gift is on.
            if (isNoGift)
            {
                return;
            }
            var option = new DialogCompOption()
            {
                Title = $"修改赠送金额",
                Size = BootstrapBlazor.Components.Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    { "GiveAmount", giftAmount},
                }
            };

            // Opens the edit dialog prefilled with the current gift amount. Only a positive result
            // replaces it, so 0 or a cancelled dialog keeps the old value.
            var newPrice = await AlertDialog.ShowDialog<MemberRechargeUpdateGiftAmoutDialog, decimal>(option);

            if (newPrice > 0)
            {
                giftAmount = newPrice;
            }


        }

        /// <summary>
        /// 改变状态
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        Task OnChangeNoGift(bool state)
        {
            // Turning no-gift on zeroes only giftAmount, leaving giftScore unchanged. Turning it
            // off does not restore earlier gift values, so a tier or face value must be picked
            // again.
            isNoGift = state;
            if (isNoGift)
            {
                giftAmount = 0;
            }
            return Task.CompletedTask;
        }


        /// <summary>
        /// 充值
        /// </summary>
        /// <returns></returns>
        async Task Recharge()
        {
            // Type 1 passed to OnRecharge. OnRecharge itself does not branch on nextType.
            await OnRecharge(1);
        }


        /// <summary>
        /// 充值后开票
        /// </summary>
        /// <returns></returns>
        async Task RechargeThenInvoice()
        {
            await OnRecharge(2);
        }

        /// <summary>
        /// 充值
        /// </summary>
        /// <param name="nextType">后续阶段，1，充值操作，2，开发票操作</param>
        /// <returns></returns>
        async Task OnRecharge(int nextType = 1)
        {

            await Invoke(async () =>
            {

                // 赠送选择了自定义储值，充值金额以自定义储值金额为主
                if (rechargeAmount <= 0)
                {
                    // A zero or negative rechargeAmount is overwritten with the typed custom
                    // amount. For example, after free recharge with 200 typed, rechargeAmount
                    // becomes 200 and stays 200 for later attempts.
                    rechargeAmount = userDefinedAmount;
                }


                // The permission check comes after the custom-amount fallback but before any
                // validation message is shown.
                if (true != await RightVerifyPower(PosOperateType.POS_2001))
                {
                    return;
                }

                // Still no amount after the fallback means neither a tier, a face value nor a
                // custom amount gave one.
                if (rechargeAmount <= 0)
                {
                    await AlertDialog.ShowErrorMessage("充值金额不能为0！");
                    return;
                }

                // 如果支付方式为空，提示用户选择支付方式
                if (CurrentPayment == null)
                {
                    await AlertDialog.ShowErrorMessage("请选择支付方式！");
                    return;
                }



                // These validation returns happen before the flag is set, so they never leave the
                // page locked.
                if (isExcuting)
                {
                    return;
                }

                isExcuting = true;

                // Business type rules: a card with IsGiftCard 0 uses member recharge, and any
                // other value uses physical card recharge. A card whose sales status is
                // CardPresent instead uses the activation type for its kind.
                BusinessType businessType = BusinessType.BT404_CARD_RECHARGE_PHYSIC;
                if (CurrentPhysicalCard.IsGiftCard == 0)
                {
                    businessType = BusinessType.BT403_MEMBER_RECHARGE;
                }

                if (CurrentPhysicalCard.SalesStatus == CardSalesStatus.CardPresent)
                {
                    businessType = BusinessType.BT432_CARD_ACTIVATE;
                    if (CurrentPhysicalCard.IsGiftCard == 0)
                    {
                        businessType = BusinessType.BT400_CARD_ACTIVATE;
                    }
                }


                // The trade number is built from the business type's numeric value, the shop code
                // and a snowflake id. Amount, OperationAmount, InvoiceAmount and PaidIncomeAmount
                // all carry the same rechargeAmount.
                var BuyRequest = new MemberRechargeParamModel()
                {
                    BusinessType = businessType,
                    PaymentPatternId = CurrentPayment.PaymentPatternId,
                    PaymentPatternName = CurrentPayment.PaymentPatternName,
                    PaymentPatternType = CurrentPayment.PaymentPatternType,
                    PaymentAccountType = CurrentPayment.PaymentPatternType,
                    TradeNo = $"{(int)businessType}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
                    TerminalType = ServiceContext.Current.RequestTerminal.TerminalType,
                    TerminalId = ServiceContext.Current.RequestTerminal.DeviceId,
                    BusinessDate = DataCache.Instance.CurrentBusinessDate,
                    HandoverId = await HandoverService.GetCurrentHandoverIdAsync(),

                    BarCode = string.Empty,
                    BusinessId = 0,
                    CardId = CurrentPhysicalCard.CardId,
                    OperationAmount = rechargeAmount,
                    SalerId = LocalData.CurrentStaffId,
                    StaffId = LocalData.CurrentStaffId,
                    JhfMerchantCode = string.Empty,
                    ActivityId = CurrentActivity?.ActivityId ?? 0,
                    TapPositionId = CurrentTapPosition?.TapPositionId ?? 0,
                    Amount = rechargeAmount,
                    GiftAmount = giftAmount,
                    GiftScore = giftScore,
                    InvoiceAmount = rechargeAmount,
                    PaidIncomeAmount = rechargeAmount,
                    Remark = string.Empty,
                    PayType = 0,
                    IsNoGift = isNoGift

                };
                // Money and score gift entries are always sent, even when their counts are 0 or
                // no-gift is on.
                BuyRequest.GiveList = new List<CardRechargeGiveParamModel>() {
                     new  CardRechargeGiveParamModel
                    {
                        GiveType = RechargeGiveType.Money,
                        GiveCount = giftAmount
                    },
                    new  CardRechargeGiveParamModel
                    {
                        GiveType = RechargeGiveType.Integral,
                        GiveCount = giftScore,
                    }
                };



                // Coupons are attached only from an activity tier, and only while gifts are
                // enabled. A gift-card face value never adds coupons.
                if (isNoGift == false && CurrentTapPosition != null)
                {
                    if (CurrentTapPosition.GiveCoupons?.Count > 0)
                    {
                        foreach (var guftItem in CurrentTapPosition.GiveCoupons)
                        {
                            BuyRequest.GiveList.Add(new CardRechargeGiveParamModel
                            {
                                GiveType = RechargeGiveType.Coupon,
                                RelId = guftItem.CouponTemplateId,
                                GiveCount = guftItem.GiveCount
                            });
                        }
                    }
                }



                // Starts as an empty response, so a payment type not handled by the switch goes
                // straight to the unlock branch, unless IsPay defaults to true.
                var orderResult = new ConfirmPaymentResponse();

                // 收钱
                switch ((PaymentPatternType)CurrentPayment.PaymentPatternType)
                {
                    case PaymentPatternType.Cash:
                    case PaymentPatternType.Credit:
                    // The open-account type also uses the manual payment dialog, although
                    // LoadRechargeData does not keep that type.
                    case PaymentPatternType.OpenAccount:
                        {
                            // The dialog is given the payment method and the amount to collect,
                            // taken from OperationAmount.
                            var option = new DialogCompOption()
                            {
                                Title = $"{CurrentPayment.PaymentPatternName}收款",
                                IsKeyboard = true,
                                Size = BootstrapBlazor.Components.Size.Small,
                                ComponentParamters = new Dictionary<string, object>
                                {
                                    { "Payment", CurrentPayment }
                                    ,{"ParamModel",new ConfirmPaymentResponse { PayAmount = BuyRequest.OperationAmount }}
                                }
                            };

                            orderResult = await AlertDialog.ShowDialog<PaymentDialog, ConfirmPaymentResponse>(option);
                        }
                        break;
                    case PaymentPatternType.ScanCode:
                        {
                            var option = new DialogCompOption()
                            {
                                Title = $"{CurrentPayment.PaymentPatternName}收款",
                                IsKeyboard = true,
                                Size = BootstrapBlazor.Components.Size.Small,
                                ComponentParamters = new Dictionary<string, object>
                                {
                                    {"ParamModel",new ConfirmPaymentResponse { PayAmount = BuyRequest.OperationAmount }}
                                }
                            };

                            // The scan dialog receives only the amount to collect.
                            orderResult = await AlertDialog.ShowDialog<ScanPayDialog, ConfirmPaymentResponse>(option);

                            // The scanned code is copied into the request before submission. If
                            // the scan dialog returns null, the lock is released below.
                            BuyRequest.BarCode = orderResult?.BarCode;
                        }
                        break;
                    default:
                        break;
                }

                // Only a confirmed payment reaches submission. A cancelled dialog, which returns
                // null, or an unpaid result releases the lock below.
                if (orderResult?.IsPay == true)
                {

                    // The inner Invoke returns true only when OrderPayAsync completes, which gates
                    // the success message. Its third delegate clears isExcuting.
                    if (await Invoke(async () =>
                   {
                       // Re-checks the payment method inside the guarded call, although it was
                       // already validated before the lock was taken.
                       ThrowMsgExIF(CurrentPayment == null, "请选择支付方式！");
                       await new RechargeService()
                       .OrderPayAsync(BuyRequest);
                       return true;
                   }, null, () =>
                    {
                        isExcuting = false;
                        return Task.CompletedTask;
                    }))
                    {
                        await AlertDialog.ShowInfoMessage("充值成功！");

                    }

                }
                else
                {
                    // No payment means no submission, so the lock is released to allow another
                    // attempt.
                    isExcuting = false;
                }


            });


        }

    }
}
