/*
 * Runs the point-of-sale dialog that either sells a physical member card with an optional
 * stored-value top-up, or tops up a card that has already been sold. The dialog first loads the
 * card by CardId, then the stored-value tiers that apply to that card's member, type and gift-card
 * template, and then the payment methods on offer. The user's choices go into shared fields: the
 * tab, the chosen tier, the amounts, the gifts, the no-gift switch, the payment method, the
 * salesperson and the remark. BuildRenderTree reads those fields to draw the dialog, and the event
 * handlers write them. On submit, OnGiftCardSaleAndRecahrge turns the fields into one
 * MemberRechargeParamModel, takes the payment, and calls RechargeService. After a successful call
 * it may open an invoice or write the card number to an IC card, and then it closes the dialog.
 */
using System.Linq;
using System.Linq.Expressions;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;
using static DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing.StoredValueRewardConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;
using DALLALIN.RMS.Business.Services.BarcodePay;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Business.Services.MemberCard;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Activity;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Pages.Member.Recharge;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Business.Services;

namespace DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage;

/// <summary>
/// Dialog that returns DialogResult.Yes only after a sale or recharge succeeds. Cancel and the
/// header close button call Close() with no result. Every handler below changes private fields, and
/// Blazor's re-render after each event callback makes the changes visible.
/// </summary>
public class PhysicalCardSalesDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// 标记是否执行中(防止重复点击)
    /// </summary>
    private bool isExcuting = false;
    /// <summary>
    /// 会员卡ID,打开弹窗的时候必传
    /// </summary>
    [Parameter]
    public long CardId { get; set; }

    /// <summary>
    /// Stays null until OnMemberCardSearch fills it. BuildRenderTree draws nothing while it is
    /// null, and LoadActivityData reads its MemberId, Type and GiftCardTemplateId.
    /// </summary>
    private PhysicalCardDetailResponse CardDetail { get; set; }
    /// <summary>
    /// String view of _rechargeAmount that the custom-amount input binds to, so the text the user
    /// types is stored as a decimal straight away.
    /// </summary>
    private string _rechargeAmountStr
    {
        // Formats the current decimal with its default ToString, so a tier amount picked on tab 1
        // shows up in the custom input if the user switches back.
        get => _rechargeAmount.ToString();
        // Every keystroke goes through TryConvertUtil.ToDecimal, because the input uses
        // UseInputEvent. _rechargeAmount therefore tracks the text as it is typed, and not only on
        // blur.
        set => _rechargeAmount = TryConvertUtil.ToDecimal(value);
    }

    /// <summary>
    /// 1 shows the activity tier list ("充值活动") and 2 shows the free-amount input ("自定义充值"), as
    /// BuildRenderTree draws them. TabChange is the only method here that sets it.
    /// </summary>
    public int _tabtype = 1;//当前选择的活动类型
    /// <summary>
    /// 充值活动
    /// </summary>
    private List<StoredValueRuleFixedTapPosition> _tapPositionList = new();
    /// <summary>
    /// 充值金额
    /// </summary>
    private decimal _totalAmount => _rechargeAmount + _giftAmount;
    /// <summary>
    /// 业务员
    /// </summary>
    private BiStaffInfo _curStaff;
    #region 曾送信息
    /// <summary>
    /// 档位信息
    /// </summary>
    private StoredValueRuleFixedTapPosition _currentTapPosition = null;
    /// <summary>
    /// 赠送优惠券
    /// </summary>
    public List<GiveCouponConfig> _giveCoupons = new();

    #endregion

    /// <summary>
    /// Captured by AddComponentReferenceCapture only while tab 2 is rendered. It stays null until
    /// that tab has been drawn once, which is why TabChange and OnBeforSendKey depend on it.
    /// </summary>
    private DallalinInput _amountInputComp;

    /// <summary>
    /// 充值支付
    /// </summary>
    private List<BiPaymentPatternInfo> _rechargePayments = new();
    /// <summary>
    /// Principal to be charged. It feeds OperationAmount, Amount, InvoiceAmount, PaidIncomeAmount
    /// and, scaled by the payment's income ratio, PayActualAmount.
    /// </summary>
    private decimal _rechargeAmount;
    /// <summary>
    /// Stored value given on top of the principal. It is shown in the gift panel and in the summary
    /// total, and it is sent as GiftAmount.
    /// </summary>
    private decimal _giftAmount;
    private decimal _giftScore;
    /// <summary>
    /// When true, OnIsNoGiftChanged has zeroed the gifts and the submit keeps them at zero. It is
    /// also sent to the server as IsNoGift.
    /// </summary>
    private bool _isNoGift;
    /// <summary>
    /// Set only by a successful manual edit in OnUpdateGiveAmount, and cleared whenever a tier is
    /// (re)applied. The submit reads it to decide whether to recompute the gift from the tier.
    /// </summary>
    private bool _isGiftEdited;
    private bool _isFreeRecharge;
    private string _remark;
    private BiPaymentPatternInfo _currentPayment;

    /// <summary>
    /// The card must be loaded before the tiers, because LoadActivityData needs CardDetail. Payment
    /// methods come last and read only the cache.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await OnMemberCardSearch();
        await LoadRechargeData();
        await base.OnInitializedAsync();
    }
    /// <summary>
    /// 加载充值数据
    /// </summary>
    /// <returns></returns>
    private async Task LoadRechargeData()
    {
        // Comes from the in-memory DataCache, so no remote call happens here.
        var payMents = DataCache.Instance.PaymentTypes;
        // Keeps the enabled entries (IsEnable == 1) whose type is Cash, Lakala or Pay. The
        // submit's payment switch therefore only ever sees one of these three from this list.
        _rechargePayments = payMents.FindAll(t => t.IsEnable == 1).FindAll(o => o.PaymentPatternType is (int)PaymentPatternType.Cash or (int)PaymentPatternType.Lakala or (int)PaymentPatternType.Pay);
        // Preselects the first remaining method. If the filter leaves nothing, _currentPayment
        // stays null and the submit stops with "请选择支付方式！".
        _currentPayment = _rechargePayments.FirstOrDefault();
    }
    #region 获取充值列表数据，会员卡详情数据
    /// <summary>
    /// 加载储值活动
    /// </summary>
    /// <returns></returns>
    public async Task LoadActivityData()
    {
        // Runs inside the base class's Invoke wrapper. Failures in the cache or account calls go
        // through that wrapper and do not reach OnMemberCardSearch directly.
        await Invoke(async () =>
        {
            var activityList = await ActivityCache.GetStoredValueActivityListAsync();
            // The null-conditional makes a null list compare as false, so a missing list falls to
            // the custom tab just like an empty one.
            if (activityList?.Count > 0)
            {
                // The template is looked up only when some activity exists, because
                // GetRechargeTapPosition needs it together with the member id and card type to
                // filter the tiers.
                var giftCardTemplate = await ActivityCache.GetGiftCardTemplateAsync(this.CardDetail.GiftCardTemplateId);
                //充值活动/自定义充值活动
                _tapPositionList = AccountService.GetRechargeTapPosition(this.CardDetail.MemberId, this.CardDetail.Type, giftCardTemplate, activityList);

                // The tab is picked from the result. At least one tier opens the tier list, and no
                // tier opens the custom-amount tab.
                if (_tapPositionList.Any())
                {
                    // The call is not awaited. On first load _tabtype is 1 and _amountInputComp is
                    // still null, so TabChange never awaits in that case, and its resets finish
                    // before this lambda returns.
                    _ = TabChange(1);
                }
                else
                {
                    _ = TabChange(2);
                }
            }
            else
            {
                _ = TabChange(2);
            }
        });
    }
    #endregion
    #region 获取充值列表数据，会员卡详情数据


    /// <summary>
    /// First step of initialisation. It replaces CardDetail with the server copy and then reloads
    /// the tiers for that card, all under one loading overlay.
    /// </summary>
    private async Task OnMemberCardSearch()
    {
        await InvokeInLoading(async () =>
        {
            // A new MemberApi is created per call. If it returns null, LoadActivityData then reads
            // CardDetail fields on a null reference inside the Invoke wrapper.
            this.CardDetail = await new MemberApi().GetPhysicalCardByCardId(this.CardId);

            await LoadActivityData();
        }, "加载中，请稍候...");
    }

    /// <summary>
    /// Bound to the "查询" button shown while the card has no member. It looks up the member by the
    /// mobile number typed into CardDetail.Mobile.
    /// </summary>
    private async Task OnMemberSearch()
    {
        await InvokeInLoading(async () =>
        {
            var memberInfo = await new MemberApi().GetMemberByMobile(CardDetail.Mobile);
            // When no member is found, an error is shown and CardDetail is left as it was, so the
            // bind input stays on screen.
            if (memberInfo == null)
            {
                await AlertDialog.ShowErrorMessage("会员不存在！");
                return;
            }

            // Writing MemberId makes the next render switch from the bind input to the member info
            // line. The MemberId is later sent as MemberId in the recharge request.
            CardDetail.MemberId = memberInfo.MemberId;
            CardDetail.MemberName = memberInfo.MemberName;
            CardDetail.Mobile = memberInfo.Mobile;
        }, "加载中，请稍候...");
    }

    /// <summary>
    /// Clears the bound member so that BuildRenderTree shows the mobile search input again.
    /// MemberName is left as it was.
    /// </summary>
    private async Task OnChangeMember()
    {
        CardDetail.MemberId = 0;
        CardDetail.Mobile = "";
    }


    #endregion

    #region 储值事件
    /// <summary>
    /// 类型选择
    /// </summary>
    /// <param name="tab"></param>
    private async Task TabChange(int tab)
    {
        // The permission check reads _tabtype before it is overwritten. So
        // RightVerifyPower(PosStoredValueActivity) runs only when the dialog is currently on tab
        // 2, and a refused check leaves every field unchanged.
        if (_tabtype == 2 && !await RightVerifyPower(PosOperateType.PosStoredValueActivity))
        {
            return;
        }
        _tabtype = tab;
        // Switching tabs always drops the amount, gifts, tier and coupons. Nothing picked on one
        // tab carries over into the request from the other.
        _rechargeAmount = 0;
        _giftAmount = 0;
        _giftScore = 0;
        // Records whether the custom tab is active. The value is computed from the new tab, not
        // the old one.
        _isFreeRecharge = tab == 2;
        _currentTapPosition = null;
        // A fresh list replaces the tier's list, so a later coupon edit cannot change the list
        // object held by the tier.
        _giveCoupons = new();
        //自定义充值直接获取焦点
        if (_amountInputComp != null)
        {
            // The amount input exists only once tab 2 has rendered. On a switch back to tab 2 its
            // text is selected so the next keystroke replaces it.
            await _amountInputComp.SelectAllTextAsync();
        }
    }
    /// <summary>
    /// 档位切换
    /// </summary>
    /// <param name="tapPosition"></param>
    private void OnChangeTapPosition(StoredValueRuleFixedTapPosition tapPosition)
    {
        // Accepts null, which means "no tier matches". OnFreeRechargeAmountChanged and
        // OnIsNoGiftChanged both pass null in that case.
        _currentTapPosition = tapPosition;
        // Any tier change throws away manual gift edits, so the tier's own values are used at
        // submit until the user edits them again.
        _isGiftEdited = false;
        if (_currentTapPosition != null)
        {
            // Display uses RealGiveAmount and RealGiveScore. The submit recomputes from
            // GiveAmount, or from the rebate percentage, unless _isGiftEdited or _isNoGift is set.
            _giftAmount = _currentTapPosition.RealGiveAmount;
            _giftScore = _currentTapPosition.RealGiveScore;
            // The tier's own coupon list object is assigned here, not a copy.
            _giveCoupons = _currentTapPosition.GiveCoupons;
            // Selecting a tier also sets the principal. A null tier leaves _rechargeAmount as it
            // is, so a custom amount without a matching tier is kept.
            _rechargeAmount = _currentTapPosition.StoredAmount;
        }
        else
        {
            //自定义充值档位为空
            _giftAmount = 0;
            // With no tier there are no gifts. The custom amount is charged on its own.
            _giftScore = 0;
            _giveCoupons = new();
        }
    }
    /// <summary>
    /// 是否赠送切换
    /// </summary>
    private void OnIsNoGiftChanged()
    {
        // Called after the switch has already written _isNoGift, so the value tested is the new
        // state.
        if (_isNoGift)
        {
            _giftAmount = 0;
            _giftScore = 0;
            _giveCoupons = new();
        }
        else
        {
            // Turning gifts back on re-applies the current tier. That restores its gift values,
            // clears _isGiftEdited and, when a tier is set, resets _rechargeAmount to its
            // StoredAmount.
            OnChangeTapPosition(_currentTapPosition);
        }
    }
    /// <summary>
    /// 自定义充值金额改变事件
    /// </summary>
    /// <returns></returns>
    private async Task OnFreeRechargeAmountChanged()
    {
        // Runs on blur of the custom input and looks for a tier whose StoredAmount equals the
        // typed amount exactly. For example, typing 500 with a 500 tier present selects that tier
        // with its gifts. Typing 450 with no such tier clears the gifts and sets the tier to null.
        OnChangeTapPosition(_tapPositionList.FirstOrDefault(x => x.StoredAmount == _rechargeAmount));
    }
    /// <summary>
    /// 修改赠送金额
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private async Task OnUpdateGiveAmount(int type)
    {
        // A user without PosStoredValueGiveUpdate permission cannot open either edit dialog.
        if (!await RightVerifyPower(PosOperateType.PosStoredValueGiveUpdate))
        {
            return;
        }
        // type 1 edits the gift amount and type 2 edits the gift score, matching the two "修改"
        // buttons in the gift panel.
        var title = type == 1 ? "修改赠送金额" : "修改赠送积分";
        // Both types pass the current _giftAmount as "GiveAmount" together with the type, even
        // when the score is the value being edited.
        var dialogOption = new DialogCompOption() { Title = title, Size = Size.Large, ComponentParamters = new Dictionary<string, object>() { { "GiveAmount", this._giftAmount }, { "Type", type } } };
        // The dialog's decimal result is the new value. A zero result, or a negative one, is
        // ignored by both checks below.
        var result = await AlertDialog.ShowDialog<MemberRechargeUpdateGiftAmoutDialog, decimal>(dialogOption);
        //输入有效才赋值
        if (result > 0 && type == 1)
        {
            // Marking the edit stops the submit from overwriting this value with the tier's
            // GiveAmount or rebate result.
            this._giftAmount = result;
            this._isGiftEdited = true;
        }
        //输入有效才赋值
        if (result > 0 && type == 2)
        {
            this._giftScore = result;
            this._isGiftEdited = true;
        }
    }
    /// <summary>
    /// 修改赠送优惠券
    /// </summary>
    /// <returns></returns>
    private async Task OnUpdateGiveCoupon()
    {
        // Passes the current list object to the coupon dialog.
        DialogCompOption dialogOption = new DialogCompOption() { Title = $"修改优惠券", Size = Size.Large, ComponentParamters = new Dictionary<string, object>() { { "GiveCoupons", this._giveCoupons } } };
        // Whatever the dialog returns replaces _giveCoupons as it is. The coupon count and list in
        // BuildRenderTree are recomputed from it on the next render.
        _giveCoupons = await AlertDialog.ShowDialog<MemberRechargeUpdateCouponDialog, List<GiveCouponConfig>>(dialogOption);
    }
    /// <summary>
    /// 操作符键盘输入前 检查聚焦以免无法输入
    /// </summary>
    /// <returns></returns>
    private async Task OnBeforSendKey()
    {
        // Handed to the on-screen keypad as BeforSendKey, so it runs before each key the keypad
        // sends.
        await Invoke(async () =>
        {
            // Calls a page-level JavaScript function that returns whether a text field currently
            // has focus.
            var isFocus = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
            if (!isFocus)
            {
                // Without focus the keypad's keystrokes would go nowhere. Focusing the amount
                // input routes them into _rechargeAmountStr.
                await _amountInputComp.FocusAsync();
            }
        });
    }
    /// <summary>
    /// 是否赠送切换
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    private  Task OnChangeNoGift(bool state)
    {
        // Sets the flag and zeroes only the gift amount. Unlike the switch handler, it leaves the
        // gift score and coupons as they are.
        _isNoGift = state;
        if (_isNoGift)
        {
            _giftAmount = 0;
        }
        return Task.CompletedTask;
    }
    #endregion
    #region 购买会员卡及充值
    /// <summary>
    /// 购卡及充值
    /// </summary>
    /// <returns></returns>
    private async Task OnGiftCardSaleAndRecahrge(int nextType = 1)
    {
        // Captured outside the loading lambda so that the post-payment steps can read BusinessType
        // after the lambda returns.
        MemberRechargeParamModel buyRequest = null;
        // Every early exit inside returns null, and the code after this call treats null as
        // "nothing happened". Only a successful RechargeService result leads to the invoice,
        // card-write or close steps.
        var response = await InvokeInLoadingWithLoadingTimer<MemberCardRechargeResponse>(async () =>
        {
            // Each failure exit resets isExcuting before returning null, so the buttons work
            // again.
            if (!await RightVerifyPower(PosOperateType.PosMemberView))
            {
                this.isExcuting = false;
                return null;
            }
            if (_currentPayment == null)
            {
                await AlertDialog.ShowErrorMessage("请选择支付方式！");
                this.isExcuting = false;
                return null;
            }
            // Guards against a second click while a submit is in progress. This returns without
            // resetting the flag, so the running submit keeps it.
            if (this.isExcuting)
            {
                return null;
            }
            // Tier values are reapplied from the tier itself on submit. Gift values edited by
            // hand or cleared by "no gift" are kept.
            if (_currentTapPosition != null)
            {
                // Even if the custom input was edited after a tier was picked, the tier's
                // StoredAmount wins. For example, a 500 tier sends 500.
                _rechargeAmount = _currentTapPosition.StoredAmount;
                if (!_isNoGift && !_isGiftEdited)
                {
                    // Fixed-amount tier: GiveAmount is the gift. Only the amount is refreshed
                    // here, and the score keeps whatever OnChangeTapPosition set.
                    _giftAmount = _currentTapPosition.GiveAmount;
                    //如果是返利的，需要主动计算
                    if (_currentTapPosition.TapPositionType == StoredValueRuleTapPositionType.BackRebate)
                    {
                        // For rebate tiers GiveAmount and GiveScore are percentages of the
                        // principal. For example, 500 with GiveAmount 10 and GiveScore 20 gives a
                        // gift of 50 and a score of 100.
                        _giftAmount = _rechargeAmount * _currentTapPosition.GiveAmount / 100;
                        _giftScore = _rechargeAmount * _currentTapPosition.GiveScore / 100;
                    }
                }
            }

            //业务类型
            BusinessType businessType = BusinessType.PosStoreValue;
            // Sale of an unsold card. The type depends on whether the card is a gift card and
            // whether any principal is added.
            if (CardDetail.SalesStatus == CardSalesStatus.BuyCard)
            {
                businessType = CardDetail.IsGiftCard == (int)YNType.Y ? BusinessType.GiftCardStoreValueConsumeWithBuyCard : BusinessType.PosStoreValueConsumeWithBuyCard;
                // A card sale with no top-up, for example an amount of 0, is sent as a combined
                // card purchase instead of a store-value consume.
                if (_rechargeAmount <= 0)
                {
                    businessType = CardDetail.IsGiftCard == (int)YNType.Y ? BusinessType.CombineBuyGiftCard : BusinessType.CombineBuyCard;
                }
            }
            else
            {
                // Recharge of a card that is already sold. A gift card always uses
                // PosRechargeGiftCard, whatever tier is chosen.
                if (CardDetail.IsGiftCard == (int)YNType.Y)
                {
                    businessType = BusinessType.PosRechargeGiftCard;
                }
                else if (_currentTapPosition != null)
                {
                    // A tier with an ActivityId greater than 0 is an activity tier. Otherwise it
                    // counts as a custom tier. With no tier at all the type stays PosStoreValue.
                    businessType = _currentTapPosition.ActivityId > 0 ? BusinessType.PosStoreValueConsume : BusinessType.CustomStoreValue;
                }
            }

            // Set only after every check has passed. From here on, each exit path must clear it
            // again.
            this.isExcuting = true;
            // One request object is used for both card sale and recharge. IsOpenCard and
            // NominalFee separate the two, and NominalFee is 0 for a recharge.
            var paymentParamModel = new MemberRechargeParamModel()
            {
                MemberId = CardDetail.MemberId,
                PaymentPatternId = _currentPayment.PaymentPatternId,
                PaymentPatternName = _currentPayment.PaymentPatternName,
                PaymentPatternType = _currentPayment.PaymentPatternType,
                PaymentAccountType = _currentPayment.PaymentPatternType,
                TradeNo = $"{(int)businessType}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
                TerminalType = ServiceContext.Current.RequestTerminal.TerminalType,
                TerminalId = ServiceContext.Current.RequestTerminal.DeviceId,
                BusinessDate = DataCache.Instance.CurrentBusinessDate,
                HandoverId = await HandoverService.GetCurrentHandoverIdAsync(),
                BarCode = string.Empty,
                BusinessId = 0,
                CardId = CardDetail.CardId,
                OperationAmount = _rechargeAmount,
                PayActualAmount = (_currentPayment.RealIncomeRatio * _rechargeAmount / 100).ToFixed(2),
                SalerId = _curStaff?.StaffId ?? LocalData.CurrentStaffId,
                StaffId = LocalData.CurrentStaffId,
                JhfMerchantCode = string.Empty,
                ActivityId = this._currentTapPosition?.ActivityId ?? 0,
                TapPositionId = this._currentTapPosition?.TapPositionId ?? 0,
                Amount = _rechargeAmount,
                GiftAmount = _giftAmount,
                GiftScore = _giftScore,
                InvoiceAmount = _rechargeAmount,
                PaidIncomeAmount = _rechargeAmount,
                Remark = _remark,
                PayType = 0,
                BusinessType = businessType,
                NominalFee = CardDetail.SalesStatus == CardSalesStatus.BuyCard ? CardDetail.NominalFee : 0,
                IsOpenCard = CardDetail.SalesStatus == CardSalesStatus.BuyCard,
                GiftCardTemplateId = CardDetail.GiftCardTemplateId,
                //自定义充值支付时不根据所选档位是否有送储值或者送积分
                IsNoGift = _isNoGift,
            };
            // The barcode and merchant fields are filled in on this same object by the scan-pay
            // branch below.
            buyRequest = paymentParamModel;

            #region 扫码支付
            // Starts with IsPay false. Only the cases in the switch set it.
            var paymentResult = new ConfirmPaymentResponse();
            // Any type matched by no case leaves IsPay false, so the submit ends with no call to
            // the service.
            switch ((PaymentPatternType)_currentPayment.PaymentPatternType)
            {
                //现金、拉卡拉（银行卡，终端上收款）、免费及汇付都直接是支付成功
                case PaymentPatternType.Cash:
                case PaymentPatternType.Lakala:
                case PaymentPatternType.Free:
                case PaymentPatternType.JhfScanCodePay:
                    paymentResult.IsPay = true;
                    paymentResult.PayAmount = buyRequest.OperationAmount;
                    break;
                // Barcode payment. The operator scans the customer's payment code in ScanPayDialog
                // before anything is sent to the service.
                case PaymentPatternType.Pay:
                    // The amount shown for collection is OperationAmount, which is the principal
                    // without the nominal fee.
                    paymentResult = await AlertDialog.ShowDialog<ScanPayDialog, ConfirmPaymentResponse>(new DialogCompOption() { Title = $"{_currentPayment.PaymentPatternName}收款", IsKeyboard = true, Size = Size.Small, ComponentParamters = new Dictionary<string, object>() { { "ParamModel", new ConfirmPaymentResponse() { PayAmount = buyRequest.OperationAmount } } } });
                    // A dialog closed without a result gives a null response, which becomes an
                    // empty bar code here.
                    buyRequest.BarCode = paymentResult?.BarCode??"";
                    // The bar code's format decides the online account type. An unrecognised code
                    // returns None and stops the submit.
                    var currentPaymentType = BusinessLogicBiz.GetBarcodeType(buyRequest.BarCode);
                    if (currentPaymentType == OnlinePaymentAccountType.None)
                    {
                        await AlertDialog.ShowErrorMessage("支付码输入错误");
                        this.isExcuting = false;
                        return null;
                    }
                    //判断是否配置支付账号
                    var paymentAcount = BarcodePayService.GetForRecharge(currentPaymentType);
                    // A recognised code still needs a recharge account configured for that type in
                    // BarcodePayService.
                    if (paymentAcount == null)
                    {
                        await AlertDialog.ShowErrorMessage("未配置支付账号");
                        this.isExcuting = false;
                        return null;
                    }
                    // Replaces the payment-pattern type set at construction with the detected
                    // account type, and adds the account's merchant code.
                    buyRequest.PaymentAccountType =(long)currentPaymentType;
                    buyRequest.JhfMerchantCode = paymentAcount.JHFMerchantCode;
                    break;
            }
            #endregion
            // The null-conditional covers a null scan result as well as an explicit IsPay of
            // false.
            if (paymentResult?.IsPay == true)
            {
                // The inner call runs under its own loading overlay. Its third argument is a
                // callback that clears isExcuting.
                var response = await InvokeInLoading(async () =>
                {
                    var rechargeService = new RechargeService();
                    // These checks throw a message exception through ThrowMsgExIF when the card
                    // does not accept stored value, so nothing is charged on the server for such a
                    // card.
                    this.ThrowMsgExIF(!CardDetail.IsStored, "该卡不支持储值，无法购买！");
                    this.ThrowMsgExIF(_currentPayment == null, "请选择支付方式！");
                    MemberCardRechargeResponse rechargeResult;
                    //是否购买会员卡储值
                    if (buyRequest.IsOpenCard)
                    {
                        // A card sale goes through PhysicalCardSaleAndRecahrgeAsync, and a
                        // recharge of a sold card goes through OrderPayAsync.
                        rechargeResult = await rechargeService.PhysicalCardSaleAndRecahrgeAsync(buyRequest);
                    }
                    else
                    {
                        rechargeResult = await rechargeService.OrderPayAsync(buyRequest);
                    }
                    // Only ExecuteStatus 2 counts as success. Any other status shows the server's
                    // error text and returns null.
                    if (rechargeResult.ExecuteStatus == 2)
                    {
                        await AlertDialog.ShowInfoMessage("支付成功");
                        return rechargeResult;
                    }
                    await AlertDialog.ShowErrorMessage(rechargeResult.ExecuteErrorMsg);
                    this.isExcuting = false;
                    return null;
                }, null, async () =>
                {
                    this.isExcuting = false;
                    await Task.CompletedTask;
                });
                return response;
            }
            else
            {
                // Payment not confirmed, for example an unmatched payment type. The flag is
                // released and no request is sent.
                this.isExcuting = false;
                return null;
            }
        }, "加载中，请稍候...", showLoadingTimer: 200);
        //服务端没处理异常，这里统一结果判断
        if (response != null)
        {
            //是否购买会员卡储值
            if (nextType == 2 && buyRequest.BusinessType != BusinessType.CombineBuyGiftCard)
            {
                // nextType 2 opens the invoice for the voucher, except for a card purchase with no
                // top-up, and leaves the dialog open. The footer buttons pass 1 and 3.
                await UIHelper.MemberRechargeOpenInvoice(AlertDialog, response.VoucherNo);
                this.isExcuting = false;
            }
            else if (nextType == 3 )
            {
                // nextType 3 reads the IC card in the reader first, to decide between a plain
                // write and a reset followed by a write.
                string cardNo=Cores.ICCardDeviceHelper.Reader(out string message);
                // The reader's initialisation-failure message skips all writing, but the dialog
                // still closes with Yes, because the sale has already succeeded.
                if (message != "读卡器初始化失败")
                {
                    // An empty card number means a blank card, so the card's face number is
                    // written directly.
                    if (cardNo.IsNullOrWhiteSpace())
                    {
                        await InvokeInLoadingWithLoadingTimer(async () =>
                        {
                            ICCardDeviceHelper.Writer(CardDetail.CardFaceNum);

                        }, "正在写卡...");
                    }
                    else
                    {
                        //提示是否需要重置卡片后重新写卡
                        var result = await AlertDialog.ShowConfirm("当前实体卡已经写卡，是否需要重置后重新写卡", "实体卡");
                        // When the card already holds data it is reset only on confirmation.
                        // Declining leaves it untouched and the dialog closes anyway.
                        if (result == DialogResult.Yes)
                        {
                            await InvokeInLoadingWithLoadingTimer(async () =>
                            {
                                // The old card number is logged before and after the reset, so a
                                // reset card can be traced back.
                                LogUtil.Info($"准备把卡号{cardNo}重置为空卡");
                                ICCardDeviceHelper.ResetToEmptyCard();
                                LogUtil.Info($"卡号{cardNo}已重置为空卡，准备开始写卡");
                                ICCardDeviceHelper.Writer(CardDetail.CardFaceNum);
                                LogUtil.Info($"写卡成功");
                            }, "正在写卡...");
                        }
                    }

                }
                // The card-write path always releases the flag and closes with Yes, whether or not
                // a write took place.
                this.isExcuting = false;
                await Close(DialogResult.Yes);
            }
            else
            {
                // nextType 1 and any other value simply close with Yes after success.
                await Close(DialogResult.Yes);
            }
        }
    }
    #endregion

    #region 选择业务员
    /// <summary>
    /// 业务员选择
    /// </summary>
    /// <returns></returns>
    private async Task ChoiceStaff()
    {
        // Passes IsContainNull and the current salesperson to the staff picker.
        var result = await AlertDialog.ShowDialog<StaffChooseDialogComp, BiStaffInfo>(new DialogCompOption()
        {
            Title = "业务员选择",
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object>() {
                  { "IsContainNull", true },
                  { "CurStaff", _curStaff }
            }
        });
        // A null result keeps the previous salesperson rather than clearing it.
        if (result != null)
        {
            _curStaff = result;
        }
    }
    #endregion

    #region 页面布局
    /// <summary>
    /// Builds the dialog by hand. Each sequence number belongs to one source position, so that
    /// Blazor's diff can match elements between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing is drawn until the card has loaded.
        if (CardDetail == null)
        {
            return;
        }
        // Decides the title, the footer total and which buttons are offered. A card that is not in
        // BuyCard status is treated as a recharge.
        var isBuyCard = CardDetail.SalesStatus == CardSalesStatus.BuyCard;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal physical-sell-card-modal");
        builder.AddAttribute(2, "data-flag", "PhysicalCardSalesDialog");

        //标题
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal__header");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "m-modal__title");
        builder.AddContent(7, "实体卡(");
        builder.AddContent(8, isBuyCard ? "售卡" : "充值");
        builder.AddContent(9, ")");
        builder.CloseElement();
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-modal__close-btn");
        builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddMarkupContent(13, "<i class=\"iconfont icon-modal-close\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        //内容
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "m-modal__body physical-sell-card-modal__body");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "contentt-layout");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "s-layout");

        //会员绑定
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "s-layout__header");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "s-layout__header-left");
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "member-bind");
        // Without a bound member, a mobile search input and a query button are shown. Otherwise
        // the member's name and mobile are shown.
        if ((CardDetail?.MemberId ?? 0) <= 0)
        {
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "fill");
            builder.AddMarkupContent(28, "<div class=\"fill__label\">绑定会员</div>");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "fill__content");
            builder.OpenComponent<DallalinInput>(31);
            builder.AddComponentParameter(32, "Class", "fill__dallalin-stepper");
            builder.AddComponentParameter(33, "PlaceHolder", "请输入");
            builder.AddComponentParameter(34, "InputType", DallalinInput.DallalinInputType.Number);
            builder.AddComponentParameter(35, "UseInputEvent", true);
            builder.AddComponentParameter(36, "IsAutoFocus", true);
            builder.AddComponentParameter(37, "ShowClear", true);
            builder.AddComponentParameter(38, "IsDisabled", CardDetail?.MemberId > 0);
            builder.AddComponentParameter(39, "Readonly", CardDetail?.MemberId > 0);
            builder.AddComponentParameter(40, "Value", CardDetail.Mobile);
            // Typing writes straight into CardDetail.Mobile, which OnMemberSearch then uses for
            // the lookup.
            builder.AddComponentParameter(41, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { CardDetail.Mobile = value; }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(42, "button");
            builder.AddAttribute(43, "class", "m-btn m-btn--md m-modal__btn--primary");
            builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnMemberSearch));
            builder.AddContent(45, "查询");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(46, "<div class=\"info\"><span>请输入手机号码绑定会员</span></div>");
        }
        else
        {
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "info");
            builder.AddMarkupContent(49, "<span>会员信息：</span>");
            builder.OpenElement(50, "span");
            builder.AddContent(51, CardDetail?.MemberName);
            builder.CloseElement();
            builder.OpenElement(52, "span");
            builder.AddContent(53, CardDetail?.Mobile);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "s-layout__body");
        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "recharge");
        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "recharge__left");

        //充值类型
        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "recarge-tab");
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "recarge-tab__label");
        builder.OpenElement(64, "div");
        // The active class follows _tabtype. Clicks go through TabChange, so the tab-2 permission
        // check applies.
        builder.AddAttribute(65, "class", "recarge-tab__label-item  " + (_tabtype == 1 ? "active" : ""));
        builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TabChange(1)));
        builder.AddContent(67, "充值活动");
        builder.CloseElement();
        builder.OpenElement(68, "div");
        builder.AddAttribute(69, "class", "recarge-tab__label-item  " + (_tabtype == 2 ? "active" : ""));
        builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TabChange(2)));
        builder.AddContent(71, "自定义充值");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(72, "div");
        builder.AddAttribute(73, "class", "recarge-tab__content");
        if (_tabtype == 1)
        {
            if (_tapPositionList?.Count > 0)
            {
                builder.OpenElement(74, "div");
                builder.AddAttribute(75, "class", "rechage-activity");
                // Each tier tile shows its stored amount and reward text. The selected one is
                // matched by TapPositionId, not by object reference.
                foreach (var tapPosition in _tapPositionList ?? new List<StoredValueRuleFixedTapPosition>())
                {
                    builder.OpenElement(76, "div");
                    builder.AddAttribute(77, "class", "rechage-activity__item " + (_currentTapPosition?.TapPositionId == tapPosition.TapPositionId ? "selected" : ""));
                    // The lambda captures the loop variable, so each tile passes its own tier to
                    // OnChangeTapPosition.
                    builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnChangeTapPosition(tapPosition)));
                    builder.OpenElement(79, "div");
                    builder.AddAttribute(80, "class", "rechage-activity__item-main");
                    builder.OpenElement(81, "span");
                    builder.AddAttribute(82, "class", "b-cn-money");
                    builder.AddContent(83, tapPosition.StoredAmount);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.OpenElement(84, "div");
                    builder.AddAttribute(85, "class", "rechage-activity__item-desc");
                    builder.AddContent(86, tapPosition.RewardStr);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(87, "<div class=\"m-empty\"><div class=\"m-empty__text\">暂无充值活动</div></div>");
            }
        }
        if (_tabtype == 2)
        {
            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "class", "rechage-custom");
            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "rechage-custom__left");
            builder.AddMarkupContent(92, "<span class=\"rechage-custom__left-text\">充值金额</span>");
            builder.OpenComponent<DallalinInput>(93);
            builder.AddComponentParameter(94, "Class", "rechage-custom__left-pwd-input");
            builder.AddComponentParameter(95, "PlaceHolder", "请输入");
            builder.AddComponentParameter(96, "InputType", DallalinInput.DallalinInputType.Decimal);
            builder.AddComponentParameter(97, "UseInputEvent", true);
            builder.AddComponentParameter(98, "IsAutoFocus", true);
            // The tier lookup runs on blur, not on every keystroke, while the amount itself
            // updates on each input event.
            builder.AddComponentParameter(99, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnFreeRechargeAmountChanged));
            builder.AddComponentParameter(100, "Value", _rechargeAmountStr);
            builder.AddComponentParameter(101, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _rechargeAmountStr = value; }));
            // This capture is what makes _amountInputComp non-null for TabChange and
            // OnBeforSendKey.
            builder.AddComponentReferenceCapture(102, value => { _amountInputComp = (DallalinInput)value; });
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "rechage-custom__right");
            builder.OpenComponent<NumberKeyboardCompForSystem>(105);
            builder.AddComponentParameter(106, "Class", "rechage-custom__right-keyboard");
            // The keypad calls OnBeforSendKey before each key so that the amount input has focus.
            builder.AddComponentParameter(107, "BeforSendKey", new Func<Task>(OnBeforSendKey));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        //支付方式
        builder.OpenElement(108, "div");
        builder.AddAttribute(109, "class", "rechage-pay");
        builder.AddMarkupContent(110, "<div class=\"rechage-pay__title\">支付方式</div>");
        builder.OpenElement(111, "div");
        builder.AddAttribute(112, "class", "rechage-pay__content");
        builder.OpenComponent<PaymentListComp>(113);
        builder.AddComponentParameter(114, "PaymentList", _rechargePayments);
        builder.AddComponentParameter(115, "CurrentPayment", _currentPayment);
        // The payment list component writes the chosen method straight into _currentPayment, which
        // the submit reads.
        builder.AddComponentParameter(116, "CurrentPaymentChanged", EventCallback.Factory.Create<BiPaymentPatternInfo>(this, value => { _currentPayment = value; }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        //充值备注
        builder.OpenElement(117, "div");
        builder.AddAttribute(118, "class", "recharge-remark");
        builder.AddMarkupContent(119, "<div class=\"recharge-remark__title\">充值备注（可以在储值明细表查看原因字段）</div>");
        builder.OpenElement(120, "div");
        builder.AddAttribute(121, "class", "recharge-remark__content");
        builder.OpenComponent<InputTextArea>(122);
        builder.AddComponentParameter(123, "class", "recharge-remark__textarea");
        builder.AddComponentParameter(124, "placeholder", "请输入备注");
        builder.AddComponentParameter(125, "rows", "4");
        builder.AddComponentParameter(126, "Value", _remark);
        builder.AddComponentParameter(127, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _remark = value; }));
        // ValueExpression is required by InputTextArea for binding, so it points at the _remark
        // field.
        builder.AddComponentParameter(128, "ValueExpression", (Expression<Func<string>>)(() => _remark));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        //赠送信息
        if (CardDetail.Type == MemberCardType.MemberCard)
        {
            // Total number of coupons over all coupon configs, not the number of configs. For
            // example, two configs giving 2 and 3 show 5.
            var couponCount = _giveCoupons.Sum(x => x.GiveCount);

            builder.OpenElement(129, "div");
            builder.AddAttribute(130, "class", "recharge__right");
            builder.OpenElement(131, "div");
            builder.AddAttribute(132, "class", "recharge__right-container");
            builder.OpenElement(133, "div");
            builder.AddAttribute(134, "class", "recharge-discount");

            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "recharge-discount__header");
            builder.OpenElement(137, "div");
            builder.AddAttribute(138, "class", "recharge-discount__header-title");
            builder.AddMarkupContent(139, "<span class=\"recharge-discount__header-title-label\">当前选择：</span>");
            builder.OpenElement(140, "div");
            builder.AddAttribute(141, "class", "recharge-discount__header-title-value");
            builder.AddContent(142, "充值 ¥");
            builder.AddContent(143, _rechargeAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(144, "div");
            builder.AddAttribute(145, "class", "recharge-discount__header-desc");
            builder.AddMarkupContent(146, "<span>本次充值本金</span>");
            builder.OpenElement(147, "span");
            builder.AddAttribute(148, "class", "b-cn-money");
            builder.AddContent(149, _rechargeAmount);
            builder.AddContent(150, "、");
            builder.CloseElement();
            builder.AddMarkupContent(151, "<span>赠送</span>");
            builder.OpenElement(152, "span");
            builder.AddAttribute(153, "class", "b-cn-money");
            builder.AddContent(154, _giftAmount);
            builder.AddContent(155, "，");
            builder.CloseElement();
            builder.AddMarkupContent(156, "<span>充值总额</span>");
            builder.OpenElement(157, "span");
            builder.AddAttribute(158, "class", "b-cn-money");
            builder.AddContent(159, _rechargeAmount + _giftAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(160, "div");
            builder.AddAttribute(161, "class", "recharge-discount__body");
            builder.OpenElement(162, "div");
            builder.AddAttribute(163, "class", "discount");
            builder.OpenElement(164, "div");
            builder.AddAttribute(165, "class", "discount__header");
            builder.OpenElement(166, "div");
            builder.AddAttribute(167, "class", "discount-title");
            builder.AddMarkupContent(168, "<span class=\"discount-title__text\">赠送项目(3项)</span>");
            builder.OpenElement(169, "div");
            builder.AddAttribute(170, "class", "discount-title__switch");
            builder.AddMarkupContent(171, "<span>本次充值不增送</span>");
            builder.OpenComponent<Switch>(172);
            builder.AddComponentParameter(173, "class", "discount-title__switch");
            builder.AddComponentParameter(174, "Value", _isNoGift);
            // The switch's ValueChanged sets the flag and then applies OnIsNoGiftChanged, zeroing
            // or restoring every gift at once.
            builder.AddComponentParameter(175, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
            {
                _isNoGift = value;
                OnIsNoGiftChanged();
            }));
            builder.AddComponentParameter(176, "ValueExpression", (Expression<Func<bool>>)(() => _isNoGift));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(177, "div");
            builder.AddAttribute(178, "class", "discount__body");
            builder.OpenElement(179, "div");
            builder.AddAttribute(180, "class", "discount-give");

            //赠送金额
            builder.OpenElement(181, "div");
            builder.AddAttribute(182, "class", "discount-give__item");
            builder.AddMarkupContent(183, "<img class=\"discount-give__item-img\" src=\"images/member/gift-money.png\" alt>");
            builder.OpenElement(184, "span");
            builder.AddAttribute(185, "class", "discount-give__item-text");
            builder.AddMarkupContent(186, "<span>赠送金额：</span>");
            builder.OpenElement(187, "span");
            builder.AddAttribute(188, "class", "b-cn-money");
            builder.AddContent(189, _giftAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(190, "button");
            builder.AddAttribute(191, "class", "discount-give__item-btn");
            builder.AddAttribute(192, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnUpdateGiveAmount(1)));
            // While no-gift is on, all the edit buttons are disabled, so the zeroed gifts cannot
            // be re-edited.
            builder.AddAttribute(193, "disabled", _isNoGift);
            builder.AddContent(194, "修改");
            builder.CloseElement();
            builder.CloseElement();

            //赠送积分
            builder.OpenElement(195, "div");
            builder.AddAttribute(196, "class", "discount-give__item");
            builder.AddMarkupContent(197, "<img class=\"discount-give__item-img\" src=\"images/member/gift-points.png\" alt>");
            builder.OpenElement(198, "span");
            builder.AddAttribute(199, "class", "discount-give__item-text");
            builder.AddContent(200, "赠送积分：");
            builder.AddContent(201, _giftScore);
            builder.CloseElement();
            builder.OpenElement(202, "button");
            builder.AddAttribute(203, "class", "discount-give__item-btn");
            builder.AddAttribute(204, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnUpdateGiveAmount(2)));
            builder.AddAttribute(205, "disabled", _isNoGift);
            builder.AddContent(206, "修改");
            builder.CloseElement();
            builder.CloseElement();

            //赠送优惠券
            builder.OpenElement(207, "div");
            builder.AddAttribute(208, "class", "discount-give__item");
            builder.AddMarkupContent(209, "<img class=\"discount-give__item-img\" src=\"images/member/gift-coupon.png\" alt>");
            builder.OpenElement(210, "span");
            builder.AddAttribute(211, "class", "discount-give__item-text");
            builder.AddContent(212, "赠送优惠券：");
            builder.AddContent(213, couponCount);
            builder.AddContent(214, "张");
            builder.CloseElement();
            // The coupon edit button appears only when the current gifts include at least one
            // coupon.
            if (couponCount > 0)
            {
                builder.OpenElement(215, "button");
                builder.AddAttribute(216, "class", "discount-give__item-btn");
                builder.AddAttribute(217, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnUpdateGiveCoupon()));
                builder.AddAttribute(218, "disabled", _isNoGift);
                builder.AddContent(219, "修改");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(220, "div");
            builder.AddAttribute(221, "class", "discount-coupon");
            // The loop falls back to an empty list, so a null list draws no rows here.
            foreach (var coupon in _giveCoupons ?? new List<GiveCouponConfig>())
            {
                builder.OpenElement(222, "div");
                builder.AddAttribute(223, "class", "discount-coupon__item");
                builder.OpenElement(224, "span");
                builder.AddAttribute(225, "class", "discount-coupon__text");
                builder.AddContent(226, coupon.CouponTemplateName);
                builder.CloseElement();
                builder.OpenElement(227, "div");
                builder.AddAttribute(228, "class", "discount-coupon__num");
                builder.AddMarkupContent(229, "<span class=\"discount-coupon__item-num-sign\">x</span>");
                builder.OpenElement(230, "span");
                builder.AddContent(231, coupon.GiveCount);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(232, "span");
                builder.AddAttribute(233, "class", "discount-coupon__item-tag");
                builder.AddContent(234, coupon.CouponType.GetDescription());
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        //底部操作
        builder.OpenElement(235, "div");
        builder.AddAttribute(236, "class", "m-modal__footer physical-sell-card-modal__footer");
        builder.OpenElement(237, "div");
        builder.AddAttribute(238, "class", "actions");
        builder.OpenElement(239, "div");
        builder.AddAttribute(240, "class", "actions__left");
        builder.OpenElement(241, "div");
        builder.AddAttribute(242, "class", "actions__left-control");
        builder.OpenElement(243, "div");
        builder.AddAttribute(244, "class", "actions__total");
        builder.AddMarkupContent(245, "<span class=\"total__label\">结算金额</span>");
        // For a card sale the settlement shown is the principal plus the card's nominal fee. For
        // example, 500 + 20 shows 520. A recharge shows the principal alone.
        if (isBuyCard)
        {
            builder.OpenElement(246, "span");
            builder.AddAttribute(247, "class", "total__value b-cn-money");
            builder.AddContent(248, $"{_rechargeAmount + CardDetail.NominalFee}");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(249, "span");
            builder.AddAttribute(250, "class", "total__value b-cn-money");
            builder.AddContent(251, _rechargeAmount);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(252, "div");
        builder.AddAttribute(253, "class", "choose-staff");
        builder.AddAttribute(254, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChoiceStaff));
        builder.OpenElement(255, "span");
        // Shows "无" until a salesperson is chosen.
        builder.AddContent(256, "业务员(" + (_curStaff?.StaffName ?? "无") + ")");
        builder.CloseElement();
        builder.AddMarkupContent(257, "<i class=\"iconfont icon-detail-link\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(258, "div");
        builder.AddAttribute(259, "class", "actions__right");
        builder.OpenElement(260, "button");
        builder.AddAttribute(261, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(262, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddContent(263, "取消");
        builder.CloseElement();
        builder.OpenElement(264, "button");
        builder.AddAttribute(265, "class", "m-modal__btn m-modal__btn--primary");
        // The main button passes nextType 1: sale or recharge, then close.
        builder.AddAttribute(266, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnGiftCardSaleAndRecahrge(1)));
        builder.AddContent(267, isBuyCard ? "售卡并充值" : "充值");
        builder.CloseElement();
        // Card write is offered only when selling an unsold card.
        if (isBuyCard)
        {
            builder.OpenElement(268, "button");
            builder.AddAttribute(269, "class", "m-modal__btn m-modal__btn--primary");
            // nextType 3 adds the IC card read and write after a successful sale.
            builder.AddAttribute(270, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnGiftCardSaleAndRecahrge(3)));
            builder.AddContent(271, "售卡并写卡");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
    #endregion
}
