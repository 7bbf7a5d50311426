/*
 * Runs the point-of-sale flow for buying an equities card against one member card, and draws the
 * dialog from the same state. On init it fetches the member card's equities cards. Clicking a card
 * tab picks a default gear position, and that position's sale price decides which payment methods
 * are offered. The buy button runs a permission check, validation, a cash/card or scan payment
 * dialog and then the order call. CurrentEquitiesCard, CurrentGearPosition, CurrentPayment,
 * AllPayments and the isExcuting flag are shared by the handlers and the render tree, so a card
 * has to be chosen before a gear position or price exists.
 */
using System.Collections.Generic;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.BarcodePay;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Models.ResponseModel;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

namespace DALLALIN.RMS.POS.Pages.Member.EquitiesCard;

/// <summary>
/// 购买权益卡
/// </summary>
public partial class MemberBuyEquitiesCardDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Starts empty and is only replaced as a whole by LoadPaymentData. It is passed to
    /// PaymentListComp as the list of choices.
    /// </summary>
    List<BiPaymentPatternInfo> AllPayments { get; set; } = new List<BiPaymentPatternInfo>();
    /// <summary>
    /// 当前会员卡
    /// </summary>
    [Parameter]
    public CardDetailVModel CurrentMemberCard { get; set; }

    /// <summary>
    /// Null until LoadData assigns it. The render checks `?.Count &gt; 0`, so a null list and an
    /// empty list both hide the card tabs.
    /// </summary>
    List<EquitiesCardListResponse> EquitiesCards { get; set; }
    /// <summary>
    /// Filled only by LoadMemberEquitiesCard, which keeps only the entries whose validity window
    /// contains the current time.
    /// </summary>
    List<MemberEquitiesCardListResponse> MemberEquitiesCards { get; set; }
    /// <summary>
    /// Nothing preselects a card, so this stays null until a tab is clicked. The detail button, the
    /// gear list and the content lines stay hidden until then.
    /// </summary>
    EquitiesCardListResponse CurrentEquitiesCard { get; set; }

    /// <summary>
    /// The chosen position's SalePrice is the single amount used for invoice, operation and paid
    /// income, and for the footer total.
    /// </summary>
    MemEquitiesCardSaleConfig.SaleGearPosition CurrentGearPosition { get; set; }

    /// <summary>
    /// Two-way bound to PaymentListComp through CurrentPaymentChanged. It is also reset each time
    /// LoadPaymentData runs.
    /// </summary>
    BiPaymentPatternInfo CurrentPayment { get; set; }
    private BiStaffInfo curStaff;

    /// <summary>
    /// Data is loaded before the base initialization runs, so the first render after init already
    /// sees the fetched card list.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadData();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Takes one of two branches. With a member card it fetches that card's equities cards and
    /// keeps only those not sold out. Without a card it fills only the payment list. In the card
    /// branch no payment methods are loaded here, so AllPayments stays empty until a card or gear
    /// position is chosen.
    /// </summary>
    async Task LoadData()
    {
        if (CurrentMemberCard != null)
        {
            // The wrapper's result is discarded. The lambda returns true once the filtered list
            // has been assigned.
            _ = await InvokeInLoadingWithLoadingTimer(async () =>
            {
                EquitiesCards = await new MemberApi().GetEquitiesCards(new QueryEquitiesCardListParamModel()
                {
                    CardId = CurrentMemberCard.CardId
                });
                // The sold-out entries are removed here, so the disabled sold-out branch of the
                // tab render gets no items from this load.
                EquitiesCards = EquitiesCards.FindAll(x => !x.IsSoldOut);
                return true;
            });

        }
        else
        {
            LoadPaymentData();
        }
    }

    /// <summary>
    /// Keeps entries where BeginDate &lt;= now &lt; EndDate. Example: an entry whose EndDate equals
    /// the current instant is dropped, while one that began at that instant is kept. The two
    /// comparisons each read DateTime.Now separately.
    /// </summary>
    async Task LoadMemberEquitiesCard()
    {
        var result = await new MemberApi().GetMemberEquitiesCards(new QueryMemberEquitiesCardListParamModel()
        {
            CardId = CurrentMemberCard.CardId
        });
        MemberEquitiesCards = result.FindAll(m => m.BeginDate <= DateTime.Now && m.EndDate > DateTime.Now);
    }

    /// <summary>
    /// Keeps the enabled Cash, CreditCard and QRcode methods from the cached payment types. When
    /// salePrice is 0 it also drops QRcode. Example: a position priced 0 leaves only cash and
    /// credit card, so the default becomes the first of those in cache order, or null if neither is
    /// enabled.
    /// </summary>
    void LoadPaymentData(decimal salePrice = 0)
    {
        var allPayments = DataCache.Instance.PaymentTypes;
        AllPayments = allPayments.FindAll(o => o.IsEnable == (int)Enables.Yes).FindAll(o => o.PaymentPatternType == (int)PaymentPatternType.Cash ||
            o.PaymentPatternType == (int)PaymentPatternType.CreditCard || o.PaymentPatternType == (int)PaymentPatternType.QRcode);

        // Zero is also the value passed when no gear position exists, since callers use `SalePrice
        // ?? 0`.
        if (salePrice == 0)
        {
            AllPayments = AllPayments.FindAll(o => o.PaymentPatternType == (int)PaymentPatternType.Cash ||
           o.PaymentPatternType == (int)PaymentPatternType.CreditCard);
        }
        // Prefers scan payment as the default. Otherwise it falls back to the first remaining
        // method, or null when the filtered list is empty.
        CurrentPayment = AllPayments.Find(x => x.PaymentPatternType == (int)PaymentPatternType.QRcode) ?? AllPayments.FirstOrDefault();
    }

    /// <summary>
    /// The detail button is rendered only when CurrentEquitiesCard is set, so the id read here
    /// comes from a chosen card. The bool returned by the detail dialog is not used.
    /// </summary>
    async Task GoEquitiesCardDetail()
    {
        var option = new DialogCompOption()
        {
            Title = "权益卡详情",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object>()
            {
                ["EquitiesCardId"] = CurrentEquitiesCard.EquitiesCardId
            }
        };
        await AlertDialog.ShowDialog<EquitiesCardDetailDialog, bool>(option);
    }

    /// <summary>
    /// Picks the first position flagged IsRec, else the first position. A missing SaleConfigModel
    /// or Positions list gives null. Reloading payments afterwards replaces CurrentPayment, so any
    /// payment method chosen earlier is reset whenever the card changes.
    /// </summary>
    async Task OnEquitiesCardChange(EquitiesCardListResponse item)
    {
        CurrentEquitiesCard = item;
        CurrentGearPosition = CurrentEquitiesCard.SaleConfigModel?.Positions?.FirstOrDefault(x => x.IsRec) ?? CurrentEquitiesCard.SaleConfigModel?.Positions?.FirstOrDefault();
        LoadPaymentData(CurrentGearPosition?.SalePrice ?? 0);
        await Task.CompletedTask;
    }

    /// <summary>
    /// The same payment reload as a card change. Moving to a zero-priced position removes scan
    /// payment and resets the selected method.
    /// </summary>
    async Task OnEquitiesCardPositionChange(MemEquitiesCardSaleConfig.SaleGearPosition gearPosition)
    {
        CurrentGearPosition = gearPosition;
        LoadPaymentData(CurrentGearPosition?.SalePrice ?? 0);
        await Task.CompletedTask;
    }

    /// <summary>
    /// Numbers the content lines so that lines which are not shown leave no gaps. Type 1 counts
    /// when a card is chosen, type 2 when ActivityCount &gt; 0, type 3 when points are open.
    /// Example: ActivityCount 0 with points open gives type 1 → 1, type 2 → 0, type 3 → 2. Zero
    /// means the line for that type is not shown.
    /// </summary>
    int GetEquitiesContentOrdinal(int type)
    {
        int ordinal = 0;
        if (CurrentEquitiesCard != null)
        {
            ordinal++;
            if (type == 1)
                return ordinal;
        }
        if (CurrentEquitiesCard?.ActivityCount > 0)
        {
            ordinal++;
            if (type == 2)
                return ordinal;
        }
        if (CurrentEquitiesCard?.ScoreConfigModel?.IsOpenScore == true)
        {
            ordinal++;
            if (type == 3)
                return ordinal;
        }
        return 0;
    }

    /// <summary>
    /// Builds one content line per type; GetEquitiesContentOrdinal supplies the leading number.
    /// Types 2 and 3 return "" when their condition fails. Type 1 always yields at least the number
    /// and the opening-gift label once a card is chosen. Any other type returns "".
    /// </summary>
    string GetEquitiesContent(int type)
    {
        var str = "";
        switch (type)
        {
            case 1:
                str += $"{GetEquitiesContentOrdinal(1)}.开卡赠送";
                // The coupon count is only appended inside the points branch, so coupons given
                // without points are not listed.
                if (CurrentEquitiesCard?.RewardConfigModel?.OpenCard?.IsGiveScore == true)
                {
                    str += $"{CurrentEquitiesCard?.RewardConfigModel?.OpenCard.GiveScore}积分";
                    // Adds up GiveCount across all coupon entries; a null list gives 0. Example:
                    // GiveScore 100 with coupons of GiveCount 2 and 3 gives "1.开卡赠送100积分、票券X5".
                    var couponCount = CurrentEquitiesCard?.RewardConfigModel?.OpenCard?.GiveCoupons?.Sum(x => x.GiveCount) ?? 0;
                    if (couponCount > 0)
                    {
                        str += $"{"、"}票券X{couponCount}";
                    }
                }
                break;
            case 2:
                if (CurrentEquitiesCard?.ActivityCount > 0)
                {
                    str += $"{GetEquitiesContentOrdinal(2)}.享{CurrentEquitiesCard?.ActivityCount}种优惠";
                }
                break;
            case 3:
                if (CurrentEquitiesCard?.ScoreConfigModel?.IsOpenScore == true)
                {
                    // Example: with all three lines shown, ConsumeAmount 10 and GiveScore 1 give
                    // "3.消费10元积1分".
                    str += $"{GetEquitiesContentOrdinal(3)}.消费{CurrentEquitiesCard?.ScoreConfigModel?.ConsumeAmount}元积{CurrentEquitiesCard?.ScoreConfigModel?.GiveScore}分";
                }
                break;
        }
        return str;
    }

    /// <summary>
    /// The buy button's handler, which simply forwards to the purchase flow.
    /// </summary>
    async Task OnSubmit()
    {
        await OnBuyEquitiesCard();
    }

    /// <summary>
    /// Purchase sequence: permission check, then validation of the selections, then the re-entry
    /// guard, building the request, the payment dialog, the IsPay check, the stored-card check and
    /// the order call. Success closes the dialog with DialogResult.Yes.
    /// </summary>
    async Task OnBuyEquitiesCard()
    {
        await Invoke(async () =>
        {
            // A denied permission returns before the guard, leaving isExcuting as it was.
            if (!await RightVerifyPower(PosOperateType.BuyEquitiesCard))
            {
                return;
            }
            // These validation exits clear isExcuting even though it has not yet been set in this
            // call.
            if (CurrentPayment == null)
            {
                await AlertDialog.ShowErrorMessage("请选择支付方式！");
                isExcuting = false;
                return;
            }
            if (CurrentEquitiesCard == null)
            {
                await AlertDialog.ShowErrorMessage("请选择权益卡！");
                isExcuting = false;
                return;
            }
            if (CurrentGearPosition == null)
            {
                await AlertDialog.ShowErrorMessage("请选择购买档位！");
                isExcuting = false;
                return;
            }

            // A second click while a purchase is running returns silently. Because the flag is set
            // right after this, every later exit path has to clear it or the buy button stays
            // dead.
            if (isExcuting)
            {
                return;
            }
            isExcuting = true;
            // All three amounts equal the gear position's SalePrice. TradeNo joins the platform
            // code number, the shop code and a snowflake id as text. PaymentAccountType starts as
            // the pattern type and is overwritten for scan payment. BarCode and JhfMerchantCode
            // start empty.
            BuyEquitiesCardParamModel BuyEquitiesCardRequest = new BuyEquitiesCardParamModel
            {
                BusinessType = BusinessType.BuyMemEquitiesCard,
                Remark = string.Empty,
                PaymentPatternId = CurrentPayment.PaymentPatternId,
                PaymentPatternName = CurrentPayment.PaymentPatternName,
                PaymentPatternType = CurrentPayment.PaymentPatternType,
                PaymentAccountType = CurrentPayment.PaymentPatternType,
                TradeNo = $"{(int)RmsJHFCode.Platform}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
                TerminalType = ServiceContext.Current.RequestTerminal.TerminalType,
                TerminalId = ServiceContext.Current.RequestTerminal.DeviceId,
                HandoverId = await HandoverService.GetCurrentHandoverIdAsync(),
                BusinessDate = DataCache.Instance.CurrentBusinessDate,
                BarCode = string.Empty,
                BusinessId = 0,
                CardId = CurrentMemberCard.CardId,
                EquitiesCardId = CurrentEquitiesCard.EquitiesCardId,
                EquitiesCardName = CurrentEquitiesCard.EquitiesName,
                GearPositionId = CurrentGearPosition.GearPositionId,
                GearPositionName = CurrentGearPosition.GearPositionName,
                InvoiceAmount = CurrentGearPosition.SalePrice,
                OperationAmount = CurrentGearPosition.SalePrice,
                PaidIncomeAmount = CurrentGearPosition.SalePrice,
                StaffId = LocalData.CurrentStaffId,
                JhfMerchantCode = string.Empty
            };

            // Replaced by whichever payment dialog runs. The default branch returns before this is
            // read.
            var confirmModel = new ConfirmPaymentResponse();

            //显示支付参数
            switch (CurrentPayment.PaymentPatternType)
            {
                // Cash, credit card and Other share PaymentDialog, which receives both the payment
                // method and the amount due.
                case (int)PaymentPatternType.Cash:    //现金
                case (int)PaymentPatternType.CreditCard:
                case (int)PaymentPatternType.Other:   //其他
                    {
                        var option = new DialogCompOption()
                        {
                            Title = $"{CurrentPayment.PaymentPatternName}收款",
                            IsKeyboard = true,
                            Size = Size.Small,
                            ComponentParamters = new Dictionary<string, object>()
                            {
                                ["Payment"] = CurrentPayment,
                                ["ParamModel"] = new ConfirmPaymentResponse()
                                {
                                    PayAmount = BuyEquitiesCardRequest.OperationAmount
                                }
                            }
                        };
                        confirmModel = await AlertDialog.ShowDialog<PaymentDialog, ConfirmPaymentResponse>(option);
                    }
                    break;
                // Scan payment opens ScanPayDialog with the amount only. The scanned code comes
                // back in the result and is copied into the request.
                case (int)PaymentPatternType.QRcode://微信扫码
                    {
                        var option = new DialogCompOption()
                        {
                            Title = $"{CurrentPayment.PaymentPatternName}收款",
                            IsKeyboard = true,
                            Size = Size.Small,
                            ComponentParamters = new Dictionary<string, object>()
                            {
                                ["ParamModel"] = new ConfirmPaymentResponse()
                                {
                                    PayAmount = BuyEquitiesCardRequest.OperationAmount
                                }
                            }
                        };
                        confirmModel = await AlertDialog.ShowDialog<ScanPayDialog, ConfirmPaymentResponse>(option);
                        BuyEquitiesCardRequest.BarCode = confirmModel?.BarCode;
                        // The barcode is classified before the IsPay check below, so a cancelled
                        // scan that returns no usable code ends here with the input-error message.
                        var barcodeType = BusinessLogicBiz.GetBarcodeType(BuyEquitiesCardRequest.BarCode);
                        if (barcodeType == OnlinePaymentAccountType.Other)
                        {
                            await AlertDialog.ShowErrorMessage("支付码输入错误");
                            isExcuting = false;
                            return;
                        }
                        // Looks up the pay service for that barcode type. A null result means no
                        // account is set up for it, and the purchase stops.
                        var payService = BarcodePayService.GetForRecharge(barcodeType);
                        if (payService == null)
                        {
                            await AlertDialog.ShowErrorMessage("未配置支付账号");
                            isExcuting = false;
                            return;
                        }

                        // For scan payment the account type becomes the barcode type, and the
                        // merchant code comes from the matched service.
                        BuyEquitiesCardRequest.PaymentAccountType = (long)barcodeType;
                        BuyEquitiesCardRequest.JhfMerchantCode = payService.JHFMerchantCode;
                    }
                    break;
                // Any other pattern type is rejected, and the flag is cleared before returning.
                default:
                    await AlertDialog.ShowErrorMessage("不支持当前支付方式！");
                    isExcuting = false;
                    return;
            }



            // Covers both a null dialog result and IsPay false, which stops the purchase without
            // an error message.
            if (confirmModel?.IsPay != true)
            {
                isExcuting = false;
                return;
            }


            // Runs the order call under a loading message and passes a callback that clears
            // isExcuting. A false result, whether from a failed order or a thrown message, returns
            // without closing the dialog.
            if (!await InvokeInLoading(async () =>
            {
                // The stored-value check runs only here, after the payment dialog has already
                // confirmed. A card without stored value is rejected through a thrown message.
                if (!CurrentMemberCard.IsStored)
                {
                    ThrowMsgExIF(true, "该卡不支持储值，无法购买！");
                }

                ThrowMsgExIF(CurrentPayment == null, "请选择支付方式！");

                var result = await new BuyEquitiesCardService().OrderPayAsync(BuyEquitiesCardRequest);
                // Only ExecuteStatus 2 counts as success. Any other status shows the returned
                // error text and keeps the dialog open.
                if (result.ExecuteStatus == 2)
                {
                    await AlertDialog.ShowInfoMessage("支付成功");
                }
                else
                {
                    await AlertDialog.ShowErrorMessage(result.ExecuteErrorMsg);
                    isExcuting = false;
                    return false;
                }

                return true;
            }, "加载中，请稍候...", null, () =>
            {
                isExcuting = false;
                return Task.CompletedTask;
            }, 0))
            {
                return;
            }

            //关闭窗口
            await Close(DialogResult.Yes);
        });
    }

    /// <summary>
    /// Re-entry guard shared by every exit path of OnBuyEquitiesCard. It is true only while a
    /// purchase is between the guard and its end.
    /// </summary>
    bool isExcuting = false;

    /// <summary>
    /// Builds the dialog markup from the component state. The integer passed to each builder call
    /// is a fixed sequence number that Blazor uses to match elements between renders, so each call
    /// site keeps its own constant number, even inside loops.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "m-modal equity-card-modal");
            __builder.AddAttribute(2, "data-flag", "MemberBuyEquitiesCardDialog");
            __builder.AddAttribute(3, "b-t0vbhdyapd");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "m-modal__header");
            __builder.AddAttribute(6, "b-t0vbhdyapd");
            __builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-t0vbhdyapd>购买权益卡</div>\r\n        ");
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "class", "m-modal__close-btn");
            // The header close icon closes the dialog without a result.
            __builder.AddAttribute<MouseEventArgs>(10, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            __builder.AddAttribute(11, "b-t0vbhdyapd");
            __builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-t0vbhdyapd></i>");
            __builder.CloseElement();
            __builder.CloseElement();
            // The whole body, including the payment list and footer buttons, needs a member card.
            // Without one, only the empty-state message is rendered.
            if (CurrentMemberCard != null)
            {
                __builder.OpenElement(13, "div");
                __builder.AddAttribute(14, "class", "m-modal__body equity-card-modal__body");
                __builder.AddAttribute(15, "b-t0vbhdyapd");
                __builder.OpenComponent<MemberCardInfoMiniComp>(16);
                __builder.AddComponentParameter(17, "MemberCard", CurrentMemberCard);
                __builder.CloseComponent();
                // Tabs and the card-choose panel appear only when at least one card was loaded.
                if (EquitiesCards?.Count > 0)
                {
                    __builder.OpenElement(18, "div");
                    __builder.AddAttribute(19, "class", "card-type");
                    __builder.AddAttribute(20, "b-t0vbhdyapd");
                    __builder.OpenElement(21, "div");
                    __builder.AddAttribute(22, "class", "card-type-tab");
                    __builder.AddAttribute(23, "b-t0vbhdyapd");
                    foreach (var item in EquitiesCards)
                    {
                        // A sold-out tab gets the disabled style and no click handler, so it
                        // cannot become CurrentEquitiesCard.
                        if (item.IsSoldOut)
                        {
                            // 售罄
                            __builder.OpenElement(24, "div");
                            __builder.AddAttribute(25, "class", "card-type-tab__item disabled");
                            __builder.AddAttribute(26, "b-t0vbhdyapd");
                            __builder.OpenElement(27, "span");
                            __builder.AddAttribute(28, "b-t0vbhdyapd");
                            __builder.AddContent(29, item.EquitiesName);
                            __builder.CloseElement();
                            // When sale count is limited, the card's SoldDesc text is shown as a
                            // tag on the tab.
                            if (item.ScopeConfigModel.IsLimitSaleNum)
                            {
                                // 库存：0/1200
                                __builder.OpenElement(30, "span");
                                __builder.AddAttribute(31, "class", "card-type-tab__item-tag");
                                __builder.AddAttribute(32, "b-t0vbhdyapd");
                                __builder.AddContent(33, item.SoldDesc);
                                __builder.CloseElement();
                            }
                            __builder.CloseElement();
                        }
                        else
                        {
                            // 正常
                            var ClassFlex79 = CurrentEquitiesCard?.EquitiesCardId == item.EquitiesCardId ? "active" : "";
                            // A tab is marked active by comparing ids, not object references.
                            __builder.OpenElement(34, "div");
                            __builder.AddAttribute(35, "class", "card-type-tab__item " + ClassFlex79);
                            // Each lambda captures its own loop item, because C# foreach variables
                            // are scoped per iteration.
                            __builder.AddAttribute<MouseEventArgs>(36, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => this.OnEquitiesCardChange(item)));
                            __builder.AddAttribute(37, "b-t0vbhdyapd");
                            __builder.OpenElement(38, "span");
                            __builder.AddAttribute(39, "b-t0vbhdyapd");
                            __builder.AddContent(40, item.EquitiesName);
                            __builder.CloseElement();
                            if (item.ScopeConfigModel.IsLimitSaleNum)
                            {
                                // 库存：0/1200
                                __builder.OpenElement(41, "span");
                                __builder.AddAttribute(42, "class", "card-type-tab__item-tag");
                                __builder.AddAttribute(43, "b-t0vbhdyapd");
                                __builder.AddContent(44, item.SoldDesc);
                                __builder.CloseElement();
                            }
                            __builder.CloseElement();
                        }

                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(45, "\r\n                    ");
                    __builder.OpenElement(46, "div");
                    __builder.AddAttribute(47, "class", "card-choose");
                    __builder.AddAttribute(48, "b-t0vbhdyapd");
                    // The detail button and the position panel wait for a chosen card.
                    if (CurrentEquitiesCard != null)
                    {
                        __builder.OpenElement(49, "div");
                        __builder.AddAttribute(50, "class", "card-choose__detail-btn");
                        __builder.AddAttribute<MouseEventArgs>(51, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => this.GoEquitiesCardDetail()));
                        __builder.AddAttribute(52, "b-t0vbhdyapd");
                        __builder.AddMarkupContent(53, "<span b-t0vbhdyapd>详情</span>\r\n                                <i class=\"iconfont icon-detail-link\" b-t0vbhdyapd></i>");
                        __builder.CloseElement();
                        // The position list and the three content lines render only when the card
                        // has at least one gear position.
                        if (CurrentEquitiesCard.SaleConfigModel?.Positions?.Count > 0)
                        {
                            __builder.OpenElement(54, "div");
                            __builder.AddAttribute(55, "class", "card-choose__left");
                            __builder.AddAttribute(56, "b-t0vbhdyapd");
                            foreach (var gearPosition in CurrentEquitiesCard.SaleConfigModel.Positions)
                            {
                                // A position is marked selected by matching GearPositionId.
                                var ClassFlex80 = CurrentGearPosition?.GearPositionId == gearPosition.GearPositionId ? "selected" : "";
                                __builder.OpenElement(57, "div");
                                __builder.AddAttribute(58, "class", "card-choose__item " + ClassFlex80);
                                // Clicking a position reloads the payment methods for its price.
                                __builder.AddAttribute<MouseEventArgs>(59, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => this.OnEquitiesCardPositionChange(gearPosition)));
                                __builder.AddAttribute(60, "b-t0vbhdyapd");
                                __builder.OpenElement(61, "div");
                                __builder.AddAttribute(62, "class", "card-choose__item-name");
                                __builder.AddAttribute(63, "b-t0vbhdyapd");
                                __builder.AddContent(64, gearPosition.GearPositionName);
                                __builder.CloseElement();
                                __builder.AddMarkupContent(65, "\r\n                                            ");
                                __builder.OpenElement(66, "div");
                                __builder.AddAttribute(67, "class", "card-choose__item-amount");
                                __builder.AddAttribute(68, "b-t0vbhdyapd");
                                // The price is rendered as stored, while the footer formats it
                                // with two decimals.
                                __builder.AddContent(69, gearPosition.SalePrice);
                                __builder.CloseElement();
                                __builder.AddMarkupContent(70, "\r\n                                            ");
                                __builder.OpenElement(71, "div");
                                __builder.AddAttribute(72, "class", "card-choose__item-days");
                                __builder.AddAttribute(73, "b-t0vbhdyapd");
                                __builder.AddContent(74, gearPosition.Days);
                                __builder.AddMarkupContent(75, "天");
                                __builder.CloseElement();
                                __builder.CloseElement();
                            }
                            __builder.CloseElement();
                            __builder.AddMarkupContent(76, "\r\n                                ");
                            __builder.OpenElement(77, "div");
                            __builder.AddAttribute(78, "class", "card-choose__right");
                            __builder.AddAttribute(79, "b-t0vbhdyapd");
                            __builder.AddMarkupContent(80, "<div class=\"card-choose__right-title\" b-t0vbhdyapd>权益内容：</div>\r\n                                    ");
                            __builder.OpenElement(81, "div");
                            __builder.AddAttribute(82, "class", "card-choose__right-desc");
                            __builder.AddAttribute(83, "b-t0vbhdyapd");
                            // All three content divs are always emitted; a type that does not
                            // apply just renders an empty div.
                            __builder.AddContent(84, GetEquitiesContent(1));
                            __builder.CloseElement();
                            __builder.AddMarkupContent(85, "\r\n                                    ");
                            __builder.OpenElement(86, "div");
                            __builder.AddAttribute(87, "class", "card-choose__right-desc");
                            __builder.AddAttribute(88, "b-t0vbhdyapd");
                            __builder.AddContent(89, GetEquitiesContent(2));
                            __builder.CloseElement();
                            __builder.AddMarkupContent(90, "\r\n                                    ");
                            __builder.OpenElement(91, "div");
                            __builder.AddAttribute(92, "class", "card-choose__right-desc");
                            __builder.AddAttribute(93, "b-t0vbhdyapd");
                            __builder.AddContent(94, GetEquitiesContent(3));
                            __builder.CloseElement();
                            __builder.CloseElement();
                        }
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.OpenElement(95, "div");
                __builder.AddAttribute(96, "class", "pay");
                __builder.AddAttribute(97, "b-t0vbhdyapd");
                __builder.AddMarkupContent(98, "<div class=\"pay__title\" b-t0vbhdyapd>支付方式</div>\r\n                ");
                __builder.OpenElement(99, "div");
                __builder.AddAttribute(100, "class", "pay__content");
                __builder.AddAttribute(101, "b-t0vbhdyapd");
                __builder.OpenComponent<PaymentListComp>(102);
                // Selecting a method in PaymentListComp writes back into CurrentPayment through
                // the inferred callback below.
                __builder.AddComponentParameter(103, "PaymentList", AllPayments);
                __builder.AddComponentParameter(104, "CurrentPayment", CurrentPayment);
                __builder.AddComponentParameter(105, "CurrentPaymentChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<BiPaymentPatternInfo>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.CurrentPayment = __value, this.CurrentPayment)));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(106, "\r\n        ");
                __builder.OpenElement(107, "div");
                __builder.AddAttribute(108, "class", "m-modal__footer equity-card-modal__footer");
                __builder.AddAttribute(109, "b-t0vbhdyapd");
                __builder.OpenElement(110, "div");
                __builder.AddAttribute(111, "class", "equity-card-modal-footer");
                __builder.AddAttribute(112, "b-t0vbhdyapd");
                __builder.OpenElement(113, "div");
                __builder.AddAttribute(114, "class", "equity-card-modal-footer__left");
                __builder.AddAttribute(115, "b-t0vbhdyapd");
                __builder.AddMarkupContent(116, "<span class=\"equity-card-modal-footer__left-text\" b-t0vbhdyapd>应收</span>\r\n                    ");
                __builder.OpenElement(117, "span");
                __builder.AddAttribute(118, "class", "equity-card-modal-footer__left-text equity-card-modal-footer__left-text--light cn-money-unit");
                __builder.AddAttribute(119, "b-t0vbhdyapd");
                // With no gear position chosen the content is null, so the amount area is blank
                // rather than 0.00.
                __builder.AddContent(120, CurrentGearPosition?.SalePrice.ToString("F2"));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(121, "\r\n                ");
                __builder.OpenElement(122, "div");
                __builder.AddAttribute(123, "class", "equity-card-modal-footer__right");
                __builder.AddAttribute(124, "b-t0vbhdyapd");
                __builder.OpenElement(125, "div");
                __builder.AddAttribute(126, "class", "m-modal__btns");
                __builder.AddAttribute(127, "b-t0vbhdyapd");
                __builder.OpenElement(128, "button");
                __builder.AddAttribute(129, "class", "m-modal__btn m-modal__btn--default");
                __builder.AddAttribute<MouseEventArgs>(130, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => this.Close()));
                __builder.AddAttribute(131, "b-t0vbhdyapd");
                __builder.AddMarkupContent(132, "关闭");
                __builder.CloseElement();
                __builder.AddMarkupContent(133, "\r\n                        ");
                __builder.OpenElement(134, "button");
                __builder.AddAttribute(135, "class", "m-modal__btn m-modal__btn--primary");
                // The primary button starts the purchase flow.
                __builder.AddAttribute<MouseEventArgs>(136, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => this.OnSubmit()));
                __builder.AddAttribute(137, "b-t0vbhdyapd");
                __builder.AddMarkupContent(138, "购买");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else
            {
                // Shown in place of the body, payment list and footer when no member card was
                // passed in.
                __builder.AddMarkupContent(139, "<div class=\"m-modal__body equity-card-modal__body\" b-t0vbhdyapd><div class=\"m-modal__empty\" b-t0vbhdyapd><div class=\"m-modal__empty-text\" b-t0vbhdyapd>没有会员卡信息</div></div></div>");
            }
            __builder.CloseElement();
        }
}
