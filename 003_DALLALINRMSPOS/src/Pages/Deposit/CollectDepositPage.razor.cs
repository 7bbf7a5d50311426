/*
 * Drives a point-of-sale screen that takes a deposit payment, optionally linked to a booking order
 * or a consumption. On initialisation it copies customer and booking fields from InitData, picks
 * the deposit type, and filters the cached payment patterns into the tiles shown in the footer.
 * The markup is built by hand with RenderTreeBuilder. Each input writes back into a private field
 * through its ValueChanged callback, and PreparePay later reads those fields. Clicking a payment
 * tile runs PreparePay, which checks the operator's permission, validates phone and amount, builds
 * a DepositOrderCreateModel and opens the dialog for that payment type. Only a Success result
 * leads to OnPrint and then the OnSuccess callback, in that order.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Deposit;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Deposit;

public class CollectDepositPage : BaseComponent
{
    /// <summary>
    /// 样式作用域标识
    /// </summary>
    private const string CssScope = "b-ulbnw62wyi";

    /// <summary>
    /// 参数：是否检测手机号和姓名
    /// </summary>
    [Parameter]
    public bool CheckCustomerInfo { get; set; } = true;

    /// <summary>
    /// 初始化数据
    /// </summary>
    [Parameter]
    public DepositInitVModel InitData { get; set; }

    /// <summary>
    /// 当前金额
    /// </summary>
    private string currentAmount = "";

    /// <summary>
    /// 备注
    /// </summary>
    private string remark = "";

    /// <summary>
    /// 结果事件
    /// </summary>
    [Parameter]
    public Func<DepositOrderResponseModel, Task> OnSuccess { get; set; }

    /// <summary>
    /// 支付方式选项
    /// </summary>
    private List<BiPaymentPatternInfo> PaymentPatternInfos = [];

    /// <summary>
    /// 订单Id
    /// </summary>
    private long bookingOrderId = 0;

    /// <summary>
    /// 预订订单号
    /// </summary>
    private string bookingOrderNumber = string.Empty;

    /// <summary>
    /// 客户姓名
    /// </summary>
    private string customerName = string.Empty;

    /// <summary>
    /// 客户手机号
    /// </summary>
    private string customerPhone = string.Empty;

    /// <summary>
    /// 订金类型
    /// </summary>
    private DepositType DepositType { get; set; }


    /// <summary>
    /// Reference to an input component that OnAfterRenderAsync and OnBeforSendKey use only after
    /// checking it for null.
    /// </summary>
    private DallalinInput inputComp;

    protected override async Task OnInitializedAsync()
    {
        // InitData is read without a null check, so the parent must always pass it or
        // initialisation throws.
        bookingOrderId = InitData.BookingOrderId;
        bookingOrderNumber = InitData.BookingOrderNumber;
        customerName = InitData.CustomerName;
        customerPhone = InitData.CustomerPhone;

        // Any DepositType of zero or below counts as "not given" and falls back to the shop's
        // configured default collection type.
        if (InitData.DepositType > 0)
        {
            DepositType = InitData.DepositType;
        }
        else
        {
            // Config values 1, 2 and 3 map to the three deposit types, and any other value falls
            // back to 消费押金.
            DepositType = DataCache.Instance.OnlineConfig.DefaultCollectionType switch
            {
                1 => DepositType.消费押金,
                2 => DepositType.预订订金,
                3 => DepositType.自助押金,
                _ => DepositType.消费押金
            };
        }

        // Only these four pattern types can become payment tiles. They also match the cases
        // handled in PreparePay, though cash, card and member card share one dialog.
        List<PaymentPatternType> paymentTypes = new List<PaymentPatternType>
        {
            PaymentPatternType.现金支付,
            PaymentPatternType.刷卡支付,
            PaymentPatternType.二维码支付,
            PaymentPatternType.会员卡支付
        };

        // Keeps patterns whose type is in the list above, that are enabled (IsEnable == 1), and
        // whose PayScene contains the text of 130. SortIndex then fixes the left-to-right order of
        // the tiles.
        PaymentPatternInfos = DataCache.Instance.PaymentTypes
            .Where(t => paymentTypes.Contains((PaymentPatternType)t.PaymentPatternType) && t.IsEnable == 1)
            .Where(x => x.PayScene.Contains(130.ToStr()))
            .OrderBy(t => t.SortIndex)
            .ToList();

        await base.OnInitializedAsync();
    }


    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Runs only once. After a 100 ms wait it selects all text in inputComp, if one is set.
        if (firstRender)
        {
            await Task.Delay(100);
            if (inputComp != null)
            {
                await inputComp.SelectAllTextAsync();
            }
        }
    }

    /// <summary>
    /// 根据参数显示输入框和数字键盘
    /// </summary>
    private async Task OnBeforSendKey()
    {
        // Passed to the number keyboard as BeforSendKey. Before each key it moves focus back to
        // inputComp, if set.
        await Invoke(async () =>
        {
            if (inputComp != null)
            {
                await inputComp.FocusAsync();
            }
        });
    }

    /// <summary>
    /// 创建充值订单
    /// </summary>
    /// <param name="paymentPattern">支付方式</param>
    /// <returns></returns>
    private async Task PreparePay(BiPaymentPatternInfo paymentPattern)
    {
        // All of the work runs inside Invoke. If the permission check returns false, nothing else
        // happens and no message is shown here.
        await Invoke(async () =>
        {
            //校验收银权限
            var authResult = await RightVerifyPower(PosOperateType.订金收款);
            if (authResult)
            {
                //校验视图客户信息
                if (this.CheckCustomerInfo && string.IsNullOrWhiteSpace(customerPhone))
                {
                    await AlertDialog.ShowErrorMessage("请输入手机号");
                }
                else if (!string.IsNullOrWhiteSpace(customerPhone) && !RegexUtil.IsValidChineseMobile(customerPhone))
                {
                    await AlertDialog.ShowErrorMessage("手机号格式不正确");
                }
                else if (!decimal.TryParse(currentAmount, out var amount) || amount <= 0)
                {
                    await AlertDialog.ShowErrorMessage("请输入有效的收款金额");
                }
                else
                {
                    // decimal.Parse below reads the same currentAmount string that TryParse has
                    // just accepted.
                    DepositOrderCreateModel createModel =
                        new DepositOrderCreateModel
                        {
                            BusinessType = BusinessType.订金收款单,
                            Type = DepositType,
                            CustomerName = customerName,
                            CustomerPhone = customerPhone,
                            ReceiveAmount = decimal.Parse(currentAmount),
                            Remark = remark,
                            PaymentPatternId = paymentPattern.PaymentPatternId,
                            PaymentPatternName = paymentPattern.PaymentPatternName,
                            PaymentPatternType = paymentPattern.PaymentPatternType,
                            PaymentAccountType = (long)paymentPattern.PaymentPatternType,
                            TradeNo =
                                $"{(int)BusinessType.订金收款单}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
                            OperationAmount = decimal.Parse(currentAmount),
                            PayActualAmount = (paymentPattern.RealIncomeRatio * decimal.Parse(currentAmount) / 100)
                                .ToFixed(2),

                            //关联的预订单
                            BookingOrderId = bookingOrderId,
                            BookingOrderNumber = bookingOrderNumber,
                            ConsumptionId = InitData.ConsumptionId,
                            ConsumptionNumber = InitData.ConsumptionSerial,
                            TableNames = InitData.TableNames,

                            TerminalType = ServiceContext.Current.RequestTerminal.TerminalType,
                            TerminalId = ServiceContext.Current.RequestTerminal.DeviceId,
                            BusinessDate = DataCache.Instance.CurrentBusinessDate,
                            HandoverId = await HandoverService.GetCurrentHandoverIdAsync()
                        };

                    // A fresh model is used so the default branch, which opens no dialog, still
                    // reaches the status check below.
                    DepositOrderResponseModel responseModel = new();
                    switch (paymentPattern.PaymentPatternType)
                    {
                        // Cash, card and member-card payments share DepositPaymentDialog, which
                        // gets both the chosen pattern and the create model.
                        case (int)PaymentPatternType.现金支付:
                        case (int)PaymentPatternType.刷卡支付:
                        case (int)PaymentPatternType.会员卡支付:
                            DialogCompOption compOption = new()
                            {
                                Title = $"{paymentPattern.PaymentPatternName}收款",
                                IsKeyboard = true,
                                Size = Size.Small,
                                ComponentParamters = new Dictionary<string, object>()
                                {
                                    { nameof(DepositPaymentDialog.Payment), paymentPattern },
                                    { nameof(DepositPaymentDialog.ParamModel), createModel },
                                }
                            };

                            // The dialog's result replaces responseModel. The property pattern
                            // below also rejects a null result.
                            responseModel = await AlertDialog.ShowDialog<DepositPaymentDialog, DepositOrderResponseModel>(compOption);
                            break;
                        // QR payments use DepositScanPayDialog, which receives only the create
                        // model.
                        case (int)PaymentPatternType.二维码支付:
                            DialogCompOption dialogCompOption = new()
                            {
                                Title = $"{paymentPattern.PaymentPatternName}收款",
                                IsKeyboard = true,
                                Size = Size.Small,
                                ComponentParamters = new Dictionary<string, object>()
                                {
                                    { nameof(DepositScanPayDialog.ParamModel), createModel }
                                }
                            };

                            responseModel = await AlertDialog.ShowDialog<DepositScanPayDialog, DepositOrderResponseModel>(dialogCompOption);
                            break;
                        default:
                            break;
                    }

                    // Only a Success status goes on. Printing is awaited first, so OnSuccess runs
                    // after the ticket task has been queued and saved.
                    if (responseModel is { PayStatus: PayStatus.Success })
                    {
                        // 打印订单
                        await OnPrint(createModel, responseModel);

                        // 支付成功
                        if (OnSuccess != null)
                        {
                            await OnSuccess(responseModel);
                        }
                    }
                }
            }
        });
    }

    /// <summary>
    /// 打印订单
    /// </summary>
    private Task OnPrint(DepositOrderCreateModel param, DepositOrderResponseModel responseModel)
    {
        // Runs inside the loading wrapper. A new PrintService is created on each call, the deposit
        // ticket is queued, and then BatchSaveRecord is awaited.
        return InvokeInLoadingWithLoadingTimer(async () =>
        {
            var printService = new PrintService();
            await printService.AddTicketPrintTask<DepositPrintModel>(new DepositPrintModel
                {
                    OrgName = ShopConfig.Instance.ShopName,
                    TableNo = InitData.TableNames,
                    DepositNumber = responseModel.BusinessNumber,
                    DepositType = DepositType.GetDescription(),
                    CustomerName = param.CustomerName,
                    CustomerPhone = param.CustomerPhone,
                    Remark = param.Remark,
                    OperatorName = ServiceContext.Current.User.DisplayName,
                    PayRecords =
                    [
                        new DepositPrintModel.PaymentRecord { PayTotalAmount = param.OperationAmount.DecimalToStr() },
                        new DepositPrintModel.PaymentRecord
                        {
                            PaymentPatternName = param.PaymentPatternName,
                            PayAmount = param.OperationAmount.DecimalToStr()
                        }
                    ]
                },
                PrintTicketType.订金打印);
            await printService.BatchSaveRecord();
        });
    }

    /// <summary>
    /// 页面布局
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals split into ranges across the helper methods.
        // OpenScoped uses three numbers, so OpenScoped(builder, 4, ...) takes 4, 5 and 6, and the
        // next call starts at 7. Keep every number unique and the opens and closes balanced when
        // editing.
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "deposit");
        builder.AddAttribute(2, "data-flag", "CollectDepositPage");
        // AddAttribute with only a name adds a boolean attribute whose value is true, so it
        // renders as a bare attribute.
        builder.AddAttribute(3, CssScope);

        OpenScoped(builder, 4, "div", "deposit__body");
        OpenScoped(builder, 7, "div", "deposit__body-left");
        OpenScoped(builder, 10, "div", "customer-form");

        // The form helpers use the ranges 13–55, 57–71, 73–94, 96–109 and 111–136. The newline
        // markup between them fills the gaps at 56, 72, 95 and 110.
        BuildDepositTypeSection(builder);
        builder.AddMarkupContent(56, "\n");
        BuildNameItem(builder);
        builder.AddMarkupContent(72, "\n");
        BuildPhoneItem(builder);
        builder.AddMarkupContent(95, "\n");
        BuildRemarkItem(builder);
        builder.AddMarkupContent(110, "\n");
        BuildAmountItem(builder);

        // customer-form, deposit__body-left
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(137, "\n");
        OpenScoped(builder, 138, "div", "deposit__body-right");
        OpenScoped(builder, 141, "div", "amount-form");
        // The keyboard on the right side calls OnBeforSendKey before each key, which refocuses the
        // input.
        builder.OpenComponent<NumberKeyboardCompForSystem>(144);
        builder.AddComponentParameter(145, "Class", "amount-form__keyboard");
        builder.AddComponentParameter(146, "BeforSendKey", new Func<Task>(OnBeforSendKey));
        builder.CloseComponent();
        // amount-form, deposit__body-right, deposit__body
        builder.CloseElement();
        builder.CloseElement();
        // This closes deposit__body. The footer built next sits directly inside the outer section.
        builder.CloseElement();

        builder.AddMarkupContent(147, "\n");
        BuildPaymentMethods(builder);

        builder.CloseElement();
    }

    /// <summary>
    /// 打开带样式作用域的元素
    /// </summary>
    private static void OpenScoped(RenderTreeBuilder builder, int sequence, string element, string cssClass)
    {
        // The caller must close this element itself. Sequences sequence+1 and sequence+2 are taken
        // by the class and scope attributes.
        builder.OpenElement(sequence, element);
        builder.AddAttribute(sequence + 1, "class", cssClass);
        builder.AddAttribute(sequence + 2, CssScope);
    }

    /// <summary>
    /// 订金类型选择
    /// </summary>
    private void BuildDepositTypeSection(RenderTreeBuilder builder)
    {
        OpenScoped(builder, 13, "div", "customer-form__item customer-form__item--height-auto");
        OpenScoped(builder, 16, "div", "customer-form__extra");
        OpenScoped(builder, 19, "div", "deposit-type");
        // Label written as raw markup, so the scope attribute has to be spelled into the string by
        // hand.
        builder.AddMarkupContent(22, $"<div class=\"deposit-type__label\" {CssScope}>选择订金类型</div>\n");

        OpenScoped(builder, 23, "div", "deposit-type__content");
        OpenScoped(builder, 26, "div", "deposit-type-options");
        // Each option uses six sequence numbers: 29–34, 36–41 and 43–48. The newlines at 35 and 42
        // sit between them.
        BuildDepositTypeOption(builder, 29, DepositType.消费押金);
        builder.AddMarkupContent(35, "\n");
        BuildDepositTypeOption(builder, 36, DepositType.预订订金);
        builder.AddMarkupContent(42, "\n");
        BuildDepositTypeOption(builder, 43, DepositType.自助押金);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(49, "\n");
        OpenScoped(builder, 50, "div", "deposit-type__extra");
        // At most one of the three descriptions renders, each with its own sequence number (53, 54
        // or 55). A type outside the three shows an empty extra area.
        if (DepositType == DepositType.消费押金)
        {
            builder.AddMarkupContent(53, $"<span {CssScope}>用于顾客提前预付消费，结账时可抵扣</span>");
        }
        if (DepositType == DepositType.预订订金)
        {
            builder.AddMarkupContent(54, $"<span {CssScope}>用于宴会预定，结账时可抵扣，但一般不可退</span>");
        }
        if (DepositType == DepositType.自助押金)
        {
            builder.AddMarkupContent(55, $"<span {CssScope}>用于自助餐场景，可根据顾客就餐情况退押金</span>");
        }
        builder.CloseElement();

        // deposit-type, customer-form__extra, customer-form__item
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 单个订金类型选项
    /// </summary>
    private void BuildDepositTypeOption(RenderTreeBuilder builder, int sequence, DepositType type)
    {
        builder.OpenElement(sequence, "div");
        // The "selected" class is added only to the option equal to the current DepositType.
        // Others keep a trailing space in their class string.
        builder.AddAttribute(sequence + 1, "class", "deposit-type-options__item " + (DepositType == type ? "selected" : string.Empty));
        builder.AddAttribute(sequence + 2, "value", type);
        // The EventCallback has this component as its receiver, so a click sets DepositType and
        // re-renders. That updates the selected option and the description text.
        builder.AddAttribute(sequence + 3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DepositType = type));
        builder.AddAttribute(sequence + 4, CssScope);
        builder.AddContent(sequence + 5, type.GetDescription());
        builder.CloseElement();
    }

    /// <summary>
    /// 客户姓名
    /// </summary>
    private void BuildNameItem(RenderTreeBuilder builder)
    {
        OpenScoped(builder, 57, "div", "customer-form__item");
        builder.AddMarkupContent(60, $"<div class=\"customer-form__label\" {CssScope}>客户姓名</div>\n");
        OpenScoped(builder, 61, "div", "customer-form__control");
        builder.OpenComponent<DallalinInput>(64);
        builder.AddComponentParameter(65, "MaxLength", 50);
        builder.AddComponentParameter(66, "Class", "customer-form__dallalin-input");
        builder.AddComponentParameter(67, "PlaceHolder", "请输入姓名");
        builder.AddComponentParameter(68, "ShowClear", true);
        builder.AddComponentParameter(69, "KeyBoardType", KeyBoardType.手写);
        builder.AddComponentParameter(70, "Value", customerName);
        // Hand-written two-way binding: the input gets Value, and every change is written back to
        // customerName.
        builder.AddComponentParameter(71, "ValueChanged", EventCallback.Factory.Create<string>(this, value => customerName = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 客户手机号
    /// </summary>
    private void BuildPhoneItem(RenderTreeBuilder builder)
    {
        OpenScoped(builder, 73, "div", "customer-form__item");
        // The required modifier follows CheckCustomerInfo, the same flag that makes PreparePay
        // demand a phone.
        OpenScoped(builder, 76, "div", "customer-form__label " + (CheckCustomerInfo ? "customer-form__label--required" : string.Empty));
        builder.AddMarkupContent(79, "手机号");
        builder.CloseElement();
        builder.AddMarkupContent(80, "\n");
        OpenScoped(builder, 81, "div", "customer-form__control");
        builder.OpenComponent<DallalinInput>(84);
        builder.AddComponentParameter(85, "MaxLength", 15);
        builder.AddComponentParameter(86, "Class", "customer-form__dallalin-stepper customer-form__dallalin-stepper--text-left customer-form__dallalin-stepper--input");
        builder.AddComponentParameter(87, "InputType", DallalinInput.DallalinInputType.Number);
        builder.AddComponentParameter(88, "PlaceHolder", "请输入手机号");
        builder.AddComponentParameter(89, "ShowClear", true);
        builder.AddComponentParameter(90, "UseInputEvent", true);
        // The phone gets autofocus only when there is no booking order (id 0). The amount input
        // below takes it when the id is above 0, so for any id that is not negative exactly one of
        // the two has it.
        builder.AddComponentParameter(91, "IsAutoFocus", bookingOrderId == 0);
        builder.AddComponentParameter(92, "KeyBoardType", KeyBoardType.数字);
        builder.AddComponentParameter(93, "Value", customerPhone);
        // With UseInputEvent on, customerPhone is updated through this callback as input arrives,
        // not only when the input is committed.
        builder.AddComponentParameter(94, "ValueChanged", EventCallback.Factory.Create<string>(this, value => customerPhone = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 备注
    /// </summary>
    private void BuildRemarkItem(RenderTreeBuilder builder)
    {
        OpenScoped(builder, 96, "div", "customer-form__item");
        builder.AddMarkupContent(99, $"<div class=\"customer-form__label\" {CssScope}>备注</div>\n");
        OpenScoped(builder, 100, "div", "customer-form__control");
        builder.OpenComponent<DallalinInput>(103);
        builder.AddComponentParameter(104, "Class", "customer-form__dallalin-input");
        builder.AddComponentParameter(105, "PlaceHolder", "备注顾客的特殊要求或其他信息");
        builder.AddComponentParameter(106, "ShowClear", true);
        builder.AddComponentParameter(107, "KeyBoardType", KeyBoardType.手写);
        builder.AddComponentParameter(108, "Value", remark);
        builder.AddComponentParameter(109, "ValueChanged", EventCallback.Factory.Create<string>(this, value => remark = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 结算金额
    /// </summary>
    private void BuildAmountItem(RenderTreeBuilder builder)
    {
        OpenScoped(builder, 111, "div", "customer-form__item");
        builder.AddMarkupContent(114, $"<div class=\"customer-form__label\" {CssScope}>结算金额</div>\n");
        OpenScoped(builder, 115, "div", "customer-form__control");
        OpenScoped(builder, 118, "div", "amount-input");
        builder.AddMarkupContent(121, $"<div class=\"amount-input__prefix\" {CssScope}>¥</div>\n");
        OpenScoped(builder, 122, "div", "amount-input__content");
        builder.OpenComponent<DallalinInput>(125);
        builder.AddComponentParameter(126, "Class", "customer-form__dallalin-stepper customer-form__dallalin-stepper--text-left customer-form__dallalin-stepper--input customer-form__dallalin-stepper--font-size-lg");
        // No pop-up keyboard type is set here. Amount entry comes from typing or from the number
        // keyboard on the right.
        builder.AddComponentParameter(127, "KeyBoardType", KeyBoardType.Null);
        builder.AddComponentParameter(128, "PlaceHolder", "请输入金额");
        // Min and Max are passed as text to the input. PreparePay checks separately that the
        // amount is above zero.
        builder.AddComponentParameter(129, "Min", "0");
        builder.AddComponentParameter(130, "Max", "99999999.99");
        builder.AddComponentParameter(131, "UseInputEvent", true);
        builder.AddComponentParameter(132, "IsAutoFocus", bookingOrderId > 0);
        builder.AddComponentParameter(133, "InputType", DallalinInput.DallalinInputType.Decimal);
        builder.AddComponentParameter(134, "ShowClear", true);
        builder.AddComponentParameter(135, "Value", currentAmount);
        // currentAmount stays a string, and PreparePay parses it only when a payment tile is
        // clicked.
        builder.AddComponentParameter(136, "ValueChanged", EventCallback.Factory.Create<string>(this, value => currentAmount = value));
        builder.CloseComponent();
        // amount-input__content, amount-input, customer-form__control, customer-form__item
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 支付方式选择
    /// </summary>
    private void BuildPaymentMethods(RenderTreeBuilder builder)
    {
        OpenScoped(builder, 148, "div", "deposit__footer");
        OpenScoped(builder, 151, "section", "method-panel");
        builder.AddMarkupContent(154,
            $"<div class=\"method-panel__header\" {CssScope}><div class=\"method-panel__title\" {CssScope}>选择支付方式</div></div>\n");
        OpenScoped(builder, 155, "div", "method-panel__body");
        OpenScoped(builder, 158, "div", "method-options j-mouse-x-scroll j-mouse-y-scroll");

        // Every tile reuses sequence numbers 161–172. The diff then matches tiles by position,
        // since no keys are set.
        foreach (var paymentMethod in PaymentPatternInfos)
        {
            builder.OpenElement(161, "div");
            builder.AddAttribute(162, "class", "method-options__item");
            // The foreach variable is a new one on each pass, so each tile's lambda calls
            // PreparePay with its own pattern.
            builder.AddAttribute(163, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PreparePay(paymentMethod)));
            builder.AddAttribute(164, CssScope);

            // PaymentPatternType is numeric, so the icon modifier class ends with the type's
            // number as text.
            OpenScoped(builder, 165, "div", "method-options__icon method-options__icon--" + paymentMethod.PaymentPatternType.ToString());
            builder.CloseElement();
            builder.AddMarkupContent(168, "\n");

            OpenScoped(builder, 169, "span", "method-options__title");
            // The visible tile label is the configured pattern name.
            builder.AddContent(172, paymentMethod.PaymentPatternName);
            builder.CloseElement();

            builder.CloseElement();
        }

        // method-options, method-panel__body, method-panel, deposit__footer
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
