/*
 * Backs a Blazor dialog that recharges a member's stored-value card. On start it loads the enabled
 * recharge payment methods and turns the stored-value activities into a list of tap positions.
 * Picking a tap position, or typing a free amount, sets the recharge amount and the gift money,
 * score and coupons. OnRecharge then checks permission and input, builds a
 * MemberRechargeParamModel, and confirms payment according to the payment type. After
 * RechargeService reports success, it can open an invoice and then closes the dialog. The
 * isExcuting flag is shared along this path to block a second recharge while one is in progress.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing;
using static DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing.StoredValueRewardConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Activities;
using DALLALIN.RMS.Business.Services.BarcodePay;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Business.Services.MemberCard;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Activity;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Print;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.WinForms.Controls;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;

namespace DALLALIN.RMS.POS.Pages.Member.Recharge;

public partial class MemberRechargeDialog : BaseDialog<MemberRechargeDialogResult>
{
    /// <summary>
    /// 当前选中的会员卡
    /// </summary>
    [Parameter]
    public CardVModel CurrentMemberCard { get; set; }

    /// <summary>
    /// 充值后开票回调
    /// </summary>
    [Parameter]
    public EventCallback OnInvoice { get; set; }

    /// <summary>
    /// Input component for the amount; TabChange selects its text and OnBeforSendKey focuses it.
    /// Both check for null or run only after it is rendered.
    /// </summary>
    private DallalinInput amountInputComp;

    //充值金额
    public string RechargeAmount
    {
        // Returns the raw text as typed, while the parsed decimal is kept in rechargeAmount.
        get
        {
            return rechargeAmountStr;
        }
        set
        {
            rechargeAmountStr = value;
            // TryParse sets vvv to 0 when parsing fails, so empty or non-numeric text gives a
            // recharge amount of 0, which OnRecharge then rejects.
            decimal.TryParse(value, out decimal vvv);
            rechargeAmount = vvv;
            // Re-renders so that totals built on rechargeAmount, such as totalAmount, show the new
            // value.
            StateHasChanged();
        }
    }
    /// <summary>
    /// Backing text for RechargeAmount; it starts empty, so rechargeAmount starts at 0.
    /// </summary>
    private string rechargeAmountStr = "";

    //选择的充值档位
    private StoredValueRuleFixedTapPosition CurrentTapPosition { get; set; }
    /// <summary>
    /// 优惠券（根据档位或者自定义充值赠送计算出来）
    /// </summary>
    public List<GiveCouponConfig> GiveCoupons { get; set; } = new();

    //充值金额
    decimal rechargeAmount;
    //赠送金额
    decimal giftAmount;
    //赠送积分
    decimal giftScore;
    //总金额
    decimal totalAmount => rechargeAmount + giftAmount;
    //是否允许修改赠送金额
    private bool allowChargeAdjustGiveMoney;
    //充值界面充值档位页面是否允许修改单号
    bool allowChangeTicketNumber;

    //所有支付类型
    private List<BiPaymentPatternInfo> allPayments = new();
    //充值支持的支付类型
    List<BiPaymentPatternInfo> rechargePayments = new();
    //当前选中的支付类型
    BiPaymentPatternInfo CurrentPayment = null;

    //充值界面tab
    public int tabtype = 1;

    //充值，地点选择
    BiStaffInfo curStaff;
    /// <summary>
    /// When true, OnChangeTapPosition and OnIsNoGiftChanged clear the gifts, and OnRecharge adds no
    /// coupons.
    /// </summary>
    bool isNoGift { get; set; }
    /// <summary>
    /// Set by TabChange to true only on the custom recharge tab (2).
    /// </summary>
    bool isFreeRecharge { get; set; }
    /// <summary>
    /// Copied as-is into the request's Remark.
    /// </summary>
    string remark { get; set; }


    /// <summary>
    /// Data is loaded before the base initialisation runs.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadData();

        await base.OnInitializedAsync();
    }



    /// <summary>
    /// 加载数据库数据
    /// </summary>
    /// <returns></returns>
    private async Task LoadData()
    {
        //支付方式
        allPayments = DataCache.Instance.PaymentTypes;
        //充值支持的支付类型
        LoadRechargeData();

        //加载充值活动
        await LoadActivityData();
    }

    /// <summary>
    /// 加载充值支付方式,主要用于
    /// 1、充值只有直接付款类型，线上支付，支付方式
    /// </summary>
    private void LoadRechargeData()
    {
        // Keeps enabled methods whose PayScene contains "110" and whose PaymentPatternType is one
        // of the four listed codes.
        rechargePayments = allPayments.Where(o => o.IsEnable == 1)
                                      .Where(o => o.PayScene.Contains("110"))
                                      .Where(o => o.PaymentPatternType == 40 || o.PaymentPatternType == 10 || o.PaymentPatternType == 60 || o.PaymentPatternType == 999)
                                      .ToList();
        // The first match is selected by default; if none match it stays null, and OnRecharge asks
        // the user to choose a payment method.
        CurrentPayment = rechargePayments.FirstOrDefault();
    }

    /// <summary>
    /// 加载充值活动
    /// </summary>
    public async Task LoadActivityData()
    {
        // Runs inside the loading wrapper, which shows the given text while the fetch and
        // conversion run.
        await InvokeInLoading(async Task<bool> () =>
        {
            // Activity conversion needs an injected ActivityService and
            // DataCache.Instance.CurrentBusinessTime.
            var storedValueActivitieResponses = await ActivityService.GetStoredValueActivityResponseListAsync(default);
            var activityResponses = new List<StoredValueActivityResponse>();

            // Keeps only activities whose begin and end times enclose the current business time.
            foreach (var item in storedValueActivitieResponses)
            {
                //当前时间属于活动时间内的设置
                if (item.ActivityBeginTime > DataCache.Instance.CurrentBusinessTime || item.ActivityEndTime < DataCache.Instance.CurrentBusinessTime)
                {
                    // Skips an activity that has not started yet or has already ended.
                    continue;
                }
                activityResponses.Add(item);
            }

            // 构建赠送规则的字典
            var dicGiftRules = activityResponses.GroupBy(c => c.ActivityId)
                .ToDictionary(c => c.Key,c=>c.ToList());

            // These three dictionaries are passed to ToStoredValueRewardTapPosition empty.
            var specialRuleDics = new Dictionary<long, JObject>();
            var dicGiftSettings = new Dictionary<long, List<GiftSettingInfo>>();
            var dicStoredRuleCoupons = new Dictionary<long, List<CouponInfo>>();

            // 转换活动为充值档位
            var tapPositionResponseResults = ShopConfigHelper.ToStoredValueRewardTapPosition(
                storedValueActivitieResponses,
                specialRuleDics,
                dicGiftRules,
                dicGiftSettings,
                dicStoredRuleCoupons
            );

            // 更新UI绑定的数据
            TapPositionList = tapPositionResponseResults
                .Where(c => c != null)
                .ToList();

            // The true result only satisfies the wrapper's Task<bool> signature.
            return true;
        }, "加载中，请稍候...");
    }

    /// <summary>
    /// 充值档位
    /// </summary>
    private List<StoredValueRuleFixedTapPosition> TapPositionList { get; set; } = new();
    /// <summary>
    /// 选中充值档位
    /// </summary>
    private void OnChangeTapPosition(StoredValueRuleFixedTapPosition tapPosition)
    {
        // A null tapPosition is allowed; it clears the gifts in the else branch.
        CurrentTapPosition = tapPosition;

        // On the custom tab (2) the typed amount is kept. On the tap-position tab the amount
        // becomes the position's StoredAmount.
        rechargeAmount = CurrentTapPosition == null || tabtype == 2 ? rechargeAmount : CurrentTapPosition.StoredAmount;
        // Gifts come from the tap position only when one is selected and "no gift" is off.
        // Otherwise money, score and coupons all reset.
        if (CurrentTapPosition != null && !isNoGift)
        {
            giftAmount = CurrentTapPosition.RealGiveAmount;
            giftScore = CurrentTapPosition.RealGiveScore;
            GiveCoupons = CurrentTapPosition.GiveCoupons; //优惠券信息

            // For percentage positions the fixed RealGive values are replaced by a share of the
            // recharge amount. For example, 500 with GiveAmount 10 gives 500*10/100 = 50 gift
            // money.
            if (CurrentTapPosition.TapPositionType == StoredValueRuleTapPositionType.DepositHundred)
            {
                //固定类型选中档位会变动
                giftAmount = (rechargeAmount * CurrentTapPosition.GiveAmount / 100).ToFixed(2);
                // Score uses the same formula. For example, 500 with GiveScore 5 gives 25 points.
                giftScore = (rechargeAmount * CurrentTapPosition.GiveScore / 100).ToFixed(2);
            }
        }
        else
        {
            giftAmount = 0;
            giftScore = 0;
            GiveCoupons = new(); //优惠券信息
        }
    }

    /// <summary>
    /// 没有档位，选择无赠送
    /// </summary>
    private void OnIsNoGiftChanged()
    {
        // Turning "no gift" on clears all three gift kinds.
        if (isNoGift)
        {
            //不增送 优惠券也不送
            giftAmount = 0;
            giftScore = 0;
            GiveCoupons = new(); //优惠券信息
        }
        else
        {
            // Turning "no gift" off recomputes the gifts from the current tap position, or clears
            // them again if none is selected.
            OnChangeTapPosition(CurrentTapPosition);
        }
    }

    /// <summary>
    /// 切换tab
    /// </summary>
    /// <param name="tab">1：充值档位，2：自定义充值</param>
    private async Task TabChange(int tab)
    {
        // Entering the custom tab needs the FreeCharge permission; RightVerifyPower handles the
        // denial itself, so the method just returns.
        if (tab == 2 && !await RightVerifyPower(Role.PosOperateType.FreeCharge, 0L))
        {
            //此方法包含了权限拦截
            return;
        }

        // The tab is switched only after the permission check passes.
        tabtype = tab;

        // Going through the setter clears the text and, since empty text parses to 0, also resets
        // rechargeAmount before it is set to 0 explicitly.
        RechargeAmount = string.Empty;
        rechargeAmount = 0;
        giftAmount = 0;
        giftScore = 0;
        // Marks whether the current recharge is a free-amount recharge.
        isFreeRecharge = tab == 2;

        //赠送金额显示置为初始化
        CurrentTapPosition = null;

        // Clearing the selection and coupons means a gift from the previous tab cannot leak into
        // the new one.
        GiveCoupons = new();

        //聚焦 
        if (amountInputComp != null)
        {
            // Selects the existing text so typing replaces it.
            await amountInputComp.SelectAllTextAsync();
        }
    }

    /// <summary>
    /// 自定义充值金额更改
    /// </summary>
    /// <returns></returns>
    private async Task OnFreeRechargeAmountChanged()
    {
        //充值金额改变的时候同时处理赠送金额
        var upTapPosition = TapPositionList.Where(x => x.StoredAmount <= rechargeAmount)
                    .OrderByDescending(x => x.RealGiveAmount).FirstOrDefault();

        // Among positions whose StoredAmount is at most the typed amount, the one with the largest
        // RealGiveAmount wins. For example, with positions 100→10 and 500→60, typing 300 picks the
        // 100 position. Because tabtype is 2, the typed amount is kept. With no qualifying
        // position, null is passed and the gifts are cleared.
        OnChangeTapPosition(upTapPosition);
    }

    /// <summary>
    /// 修改赠送价格按钮
    /// </summary>
    /// <returns></returns>
    private async Task OnUpdateGiveAmount(int type)
    {
        // Editing gifts needs the ChargeAdjustGiveMoney permission.
        if (!await RightVerifyPower(Role.PosOperateType.ChargeAdjustGiveMoney, 0L))
        {
            //权限控制
            return;
        }

        // type 1 edits gift money and type 2 edits gift score; the same dialog is used for both.
        var title = type == 1 ? "修改赠送金额" : "修改赠送积分";

        var diagOption = new DialogCompOption
        {
            Title = title,
            Size = Size.Large,
            ComponentParamters = new()
            {
                ["GiveAmount"] = type == 1 ? giftAmount : giftScore,
                ["Type"] = type
            }
        };
        // The dialog starts from the current value of the chosen gift kind.
        var updateGiveAmount = await AlertDialog.ShowDialog<MemberRechargeUpdateGiftAmoutDialog, decimal>(diagOption);
        // Only a positive result is applied, so a result of 0 or less keeps the old value.
        if (updateGiveAmount > 0 && type == 1)
        {
            giftAmount = updateGiveAmount;
        }
        if (updateGiveAmount > 0 && type == 2)
        {
            giftScore = updateGiveAmount;
        }
    }

    /// <summary>
    /// 修改赠送优惠券
    /// </summary>
    /// <returns></returns>
    private async Task OnUpdateGiveCoupon()
    {
        var diagOption = new DialogCompOption
        {
            Title = "修改优惠券",
            Size = Size.Large,
            ComponentParamters = new()
            {
                ["GiveCoupons"] = GiveCoupons,
            }
        };
        // The dialog is given the current coupon list and returns an edited list.
        var updategiveCoupons = await AlertDialog.ShowDialog<MemberRechargeUpdateCouponDialog, List<GiveCouponConfig>>(diagOption);
        // The result replaces GiveCoupons directly, with no null or count check.
        GiveCoupons = updategiveCoupons;
    }

    /// <summary>
    /// Before a key is sent, asks the page through the JS function isTextFoucs whether a text field
    /// has focus. If none does, it moves focus to the amount input so the key lands there.
    /// </summary>
    private async Task OnBeforSendKey()
    {
        //聚焦
        await Invoke(async () =>
        {
            var isFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs");

            if (!isFoucs)
            {
                await amountInputComp.FocusAsync();
            }
        });
    }

    /// <summary>
    /// Unlike OnIsNoGiftChanged, this only zeroes gift money; score and coupons are kept until
    /// recharge, where isNoGift still drops the coupons.
    /// </summary>
    private Task OnChangeNoGift(bool state)
    {
        isNoGift = state;
        if (isNoGift)
        {
            //不赠送则赠送金额为0
            giftAmount = 0;
        }

        return Task.CompletedTask;
    }


    /// <summary>
    /// 充值
    /// </summary>
    /// <returns></returns>
    private async Task Recharge()
    {
        // 1 means just recharge.
        await OnRecharge(1);
    }

    /// <summary>
    /// 充值后开票
    /// </summary>
    /// <returns></returns>
    private async Task RechargeThenInvoice()
    {
        // 2 means open an invoice for the voucher after a successful recharge.
        await OnRecharge(2);
    }

    /// <summary>
    /// 充值
    /// </summary>
    /// <returns></returns>
    private async Task OnRecharge(int nextType = 1)
    {
        // Checks run in order: permission, then a positive amount, then a selected payment method,
        // then the re-entry guard.
        if (!await RightVerifyPower(Role.PosOperateType.ChargeSave, 0L))
        {
            //权限控制
            return;
        }

        // rechargeAmount is 0 when the text is empty or not numeric, so this also catches bad
        // input.
        if (rechargeAmount <= 0)
        {
            await AlertDialog.ShowErrorMessage("充值金额不能为0！");
            return;
        }

        if (CurrentPayment == null)
        {
            await AlertDialog.ShowErrorMessage("请选择支付方式！");
            return;
        }

        // A recharge already in progress returns silently. Every exit path below resets the flag.
        if (isExcuting)
        {
            return;
        }


        // Set before any awaits so that a second click during the payment dialog or the request is
        // ignored.
        isExcuting = true;

        var BuyRequest = new MemberRechargeParamModel();
        // The business type, and the prefix of TradeNo, depend on whether a tap position is
        // selected.
        BuyRequest.BusinessType = CurrentTapPosition == null ? BusinessType.StoredValueRecharge : BusinessType.StoredValueActivityRecharge;
        // HandoverId comes from the current handover.
        BuyRequest.HandoverId = await HandoverService.GetCurrentHandoverIdAsync();
        BuyRequest.BarCode = string.Empty;
        BuyRequest.BusinessId = 0L;
        BuyRequest.PaymentPatternId = CurrentPayment.PaymentPatternId;
        BuyRequest.PaymentPatternName = CurrentPayment.PaymentPatternName;
        BuyRequest.PaymentPatternType = CurrentPayment.PaymentPatternType;
        // Starts as the pattern type; the barcode branch later replaces it with the detected
        // account type.
        BuyRequest.PaymentAccountType = CurrentPayment.PaymentPatternType;
        BuyRequest.TerminalType = ServiceContext.Current.RequestTerminal.TerminalType;
        BuyRequest.TerminalId = ServiceContext.Current.RequestTerminal.DeviceId;
        BuyRequest.BusinessDate = DataCache.Instance.CurrentBusinessDate;
        BuyRequest.CardId = CurrentMemberCard.CardId;
        // TradeNo is the numeric business type, then the shop code, then a snowflake id. Each call
        // gets a new id, so every attempt has a distinct number.
        BuyRequest.TradeNo = $"{(CurrentTapPosition == null ? (int)BusinessType.StoredValueRecharge : (int)BusinessType.StoredValueActivityRecharge)}" + ShopConfig.Instance.ShopCode + SnowFlakeUtil.GetId().ToString();
        BuyRequest.OperationAmount = rechargeAmount;
        BuyRequest.JhfMerchantCode = string.Empty;
        BuyRequest.ActivityId = CurrentTapPosition?.ActivityId ?? 0;
        BuyRequest.TapPositionId = CurrentTapPosition?.TapPositionId ?? 0;
        // Amount, OperationAmount, InvoiceAmount and PaidIncomeAmount all equal the typed or tap
        // amount; the gift is sent separately.
        BuyRequest.Amount = rechargeAmount;
        BuyRequest.GiftAmount = giftAmount;
        BuyRequest.GiftScore = giftScore;
        BuyRequest.InvoiceAmount = rechargeAmount;
        BuyRequest.PaidIncomeAmount = rechargeAmount;
        BuyRequest.Remark = remark;
        // With no staff chosen, the logged-in staff id is used as both operator and seller.
        BuyRequest.StaffId = curStaff?.StaffId ?? LocalData.CurrentStaffId;
        BuyRequest.SalerId = curStaff?.StaffId ?? LocalData.CurrentStaffId;
        BuyRequest.PayType = 0;//0为storedvalueecords和onlineorder表用，1为storedvalueecordsv2表用
        // Tells the server when the recharge carries no gift.
        BuyRequest.IsNoGift=isNoGift;

        // Money and score gift entries are always sent, even when their counts are 0.
        BuyRequest.GiveList = new List<CardRechargeGiveParamModel> {
                new()
                {
                    // Each entry pairs a gift kind with its quantity.
                    GiveType=RechargeGiveType.StoredValueGift,
                    GiveCount=giftAmount,
                },
                new()
                {
                    GiveType=RechargeGiveType.Score,
                    GiveCount=giftScore,
                },
            };

        //优惠券
        if (!isNoGift && CurrentTapPosition != null)
        {
            //绑定得优惠券增加到赠送列表
            if (CurrentTapPosition.GiveCoupons?.Count > 0)
            {
                // Coupons sent are read from the selected tap position's own GiveCoupons list, one
                // entry per template with its count.
                foreach (var info in CurrentTapPosition.GiveCoupons)
                {
                    // The coupon template id is passed as RelId.
                    BuyRequest.GiveList.Add(new()
                    {
                        GiveType = RechargeGiveType.Coupon,
                        RelId = info.CouponTemplateId,
                        GiveCount = info.GiveCount
                    });
                }
            }
        }

        // For payment types not handled in the switch, this fresh response is never confirmed, and
        // the flow reaches the final else.
        var confirmRechargeModel = new ConfirmPaymentResponse();
        switch (CurrentPayment.PaymentPatternType)
        {
            // Cash, NoPay and Other are treated as already paid, for the full operation amount.
            case (int)PaymentPatternType.Cash:
            case (int)PaymentPatternType.NoPay:
            case (int)PaymentPatternType.Other:
                confirmRechargeModel.IsPay = true;
                confirmRechargeModel.PayAmount = BuyRequest.OperationAmount;
                break;
            // Online payment needs a barcode scanned or typed in a keypad dialog, which is preset
            // with the amount to collect.
            case (int)PaymentPatternType.OnlinePaymentCount:
                DialogCompOption keyboardOption = new()
                {
                    Title = $"{CurrentPayment.PaymentPatternName}收款",
                    IsKeyboard = true,
                    Size = Size.Small,
                    ComponentParamters = new()
                    {
                        ["ParamModel"] = new ConfirmPaymentResponse()
                        {
                            PayAmount = BuyRequest.OperationAmount
                        }
                    }
                };

                // The dialog's response decides IsPay, and its BarCode is used below.
                confirmRechargeModel = await AlertDialog.ShowDialog<ScanPayDialog, ConfirmPaymentResponse>(keyboardOption);
                // A null response or missing barcode becomes an empty string, which is then
                // checked for its type.
                BuyRequest.BarCode = confirmRechargeModel?.BarCode ?? "";

                // The barcode type is detected from the code itself.
                var barCodeType = BusinessLogicBiz.GetBarcodeType(BuyRequest.BarCode);
                // An unrecognised code aborts the recharge and releases the guard.
                if (barCodeType == OnlinePaymentAccountType.None)
                {
                    await AlertDialog.ShowErrorMessage("支付码输入错误");
                    isExcuting = false;
                    return;
                }
                // A payment account must be configured for this barcode type.
                var pay = BarcodePayService.GetForRecharge(barCodeType);
                if (pay == null)
                {
                    // With no configured account the recharge aborts.
                    await AlertDialog.ShowErrorMessage("未配置支付账号");
                    isExcuting = false;
                    return;
                }
                // Records the detected account type and the merchant code for the server.
                BuyRequest.PaymentAccountType = (int)barCodeType;
                BuyRequest.JhfMerchantCode = pay.JHFMerchantCode;

                break;

            // No extra steps are taken for other payment types.
            default:
                break;
        }

        // Only a confirmed payment goes on to the server request.
        if (confirmRechargeModel?.IsPay == true)
        {
            // Checked only after payment is confirmed: a card that does not support stored value
            // is refused.
            if (!CurrentMemberCard.IsStored)
            {
                await AlertDialog.ShowErrorMessage("该卡不支持储值，无法购买！");
                isExcuting = false;
                return;
            }
            // Repeats the earlier check on the selected payment method.
            if (CurrentPayment == null)
            {
                await AlertDialog.ShowErrorMessage("请选择支付方式！");
                isExcuting = false;
                return;
            }

            // The final callback resets isExcuting once the wrapped call finishes.
            var response = await InvokeInLoading(async () =>
            {

                // A new RechargeService is created for each request.
                var service = new RechargeService();

                var paymentRes = await service.OrderPayAsync(BuyRequest);
                // Status 2 counts as success; the response is returned so its VoucherNo can be
                // used.
                if (paymentRes.ExecuteStatus == 2)
                {
                    await AlertDialog.ShowInfoMessage("支付成功");

                    return paymentRes;
                }

                // On any other status the server's message is shown and null is returned, so the
                // dialog stays open.
                await AlertDialog.ShowErrorMessage(paymentRes.ExecuteErrorMsg);

                // A null result makes the code below skip the invoice and the close.
                return null;
            },
           "充值中...",
           null,
           () =>
           {
               // Releases the guard when the loading call ends.
               isExcuting = false;
               return Task.CompletedTask;
           });

            if (response != null)
            {
                // The invoice flow runs before the dialog closes.
                if (nextType == 2)
                {
                    // The invoice is opened for the VoucherNo from the response.
                    await UIHelper.MemberRechargeOpenInvoice(AlertDialog, response.VoucherNo);
                }

                // Closes the dialog with a success result for the caller.
                await Close(new MemberRechargeDialogResult() { IsSuccess = true });
            }

            // Resets again so the guard is released whatever the response was.
            isExcuting = false;

        }
        else
        {
            // An unconfirmed payment (for example, the online dialog did not report IsPay)
            // releases the guard without sending anything.
            isExcuting = false;
        }
    }
    /// <summary>
    /// Re-entry guard for OnRecharge, set at its start and cleared on every exit.
    /// </summary>
    private bool isExcuting = false;



    /// <summary>
    /// 业务员选择
    /// </summary>
    private async Task ChoiceStaff()
    {
        // The picker is told that an empty choice is allowed and is shown the current staff.
        var dioParam = new DialogCompOption()
        {
            Title = "业务员选择",
            Size = Size.Medium,
            ComponentParamters = new()
            {
                ["IsContainNull"] = true,
                ["CurStaff"] = curStaff,
            }
        };

        // Returns the chosen staff member.
        var row = await AlertDialog.ShowDialog<StaffChooseDialogComp, BiStaffInfo>(dioParam);
        // Only a non-null pick replaces curStaff; a null result keeps the earlier choice.
        if (row != null)
        {
            // Used by OnRecharge as both StaffId and SalerId.
            curStaff = row;
        }
    }
}
