/*
 * Drives the point-of-sale screen where a credit customer pays down what they owe, either as a
 * lump sum against the whole balance or against orders picked from an unpaid list. Initialization
 * builds ParamModel and the allowed payment methods, loads the customer, and seeds the amounts for
 * the lump-sum mode. Every later step reads and writes that one ParamModel, which the hand-written
 * render tree also binds to. Clicking a payment method runs Repayment, which checks permission,
 * fills the payment fields, hands a copy of ParamModel to a payment dialog, and on success prints
 * a receipt and reloads the customer so the amounts reset. Switching modes, ticking orders or
 * changing the date filter recompute the amounts or refetch the unpaid list before the next
 * render.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Credit;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.WinForms.Controls;
using SqlSugar;
using System.Linq.Expressions;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;
using DateTimeRange = BootstrapBlazor.Components.DateTimeRange;

namespace DALLALIN.RMS.POS.Pages.Credit
{
    /// <summary>
    /// 挂账还款
    /// </summary>
    [Route("/credit-payment")]
    [Route("/credit-payment/{CustomerIdStr}")]
    public class CreditRepaymentPage : BasePage
    {
        #region 页面参数
        /// <summary>
        /// 挂账客户Id字符串
        /// </summary>
        [Parameter]
        public string? CustomerIdStr { get; set; }
        /// <summary>
        /// 挂账客户Id
        /// </summary>
        long CustomerId => long.Parse(CustomerIdStr);
        /// <summary>
        /// 挂账客户
        /// </summary>
        CreditCustomerListViewModel Customer { get; set; }
        #endregion

        #region 查询条件
        /// <summary>
        /// 还款支付参数模型
        /// </summary>
        CreditRepaymentPayParamModel ParamModel { get; set; }

        /// <summary>
        /// 挂账订单未还列表参数模型
        /// </summary>
        CustomerUnpaidCreditListParamModel UppaidListParamModel { get; set; }
        /// <summary>
        /// 支付方式列表
        /// </summary>
        List<BiPaymentPatternInfo> PaymentPatternInfos;

        #endregion

        #region 查询结果

        /// <summary>
        /// 挂账订单未还分页列表
        /// </summary>
        PagedList<CustomerUnpaidCreditListViewModel> UppaidPagedList { get; set; }
        #endregion

        #region 页面绑定
        /// <summary>
        /// Text-side view of ParamModel.RepaymentAmount for the input component: reading formats
        /// the decimal with ToString and writing converts the typed text back with ToDecimal, so
        /// the model keeps the decimal and the input only ever sees strings.
        /// </summary>
        private string RepaymentAmount
        {
            get => ParamModel.RepaymentAmount.ToString();
            set { ParamModel.RepaymentAmount = value.ToDecimal(); }
        }
        /// <summary>
        /// Same string bridge for the discount; in the total form it is shown as plain text and
        /// changes only through the discount dialog or a mode switch.
        /// </summary>
        private string DiscountAmount
        {
            get => ParamModel.DiscountAmount.ToString();
            set { ParamModel.DiscountAmount = value.ToDecimal(); }
        }
        /// <summary>
        /// String bridge for the amount actually collected; Repayment refuses to pay when this is
        /// zero or below, and it becomes the payment's OperationAmount.
        /// </summary>
        private string ActualAmount
        {
            get => ParamModel.ActualAmount.ToString();
            set { ParamModel.ActualAmount = value.ToDecimal(); }
        }
        /// <summary>
        /// Date filter for the unpaid-order list; it stays null until the range picker first
        /// reports a value, and SelectTimeFilter is only called after that assignment.
        /// </summary>
        DateTimeRangeValue dateTimeRange;
        #endregion

        #region 生命周期函数

        /// <inheritdoc/>
        protected override async Task OnInitializedAsync()
        {
            // Order matters: InitParam must create ParamModel before GetCustomerDetail copies the
            // customer's id, name and phone into it, and the total mode in ToggleRepaymentType
            // reads Customer.PendingRepaymentAmount, so the customer has to be loaded first.
            await InitParam();
            await GetCustomerDetail();
            // Seeds the lump-sum mode: repayment and actual amounts both start at the customer's
            // pending balance, with no discount.
            await ToggleRepaymentType(RepaymentType.回收总额);
            await base.OnInitializedAsync();
        }

        #endregion
        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <returns></returns>
        private async Task InitParam()
        {
            // The repayment type set here is replaced by the ToggleRepaymentType call in
            // OnInitializedAsync, and the terminal fields are set again in Repayment from the
            // current request terminal before paying.
            ParamModel = new CreditRepaymentPayParamModel()
            {
                RepaymentType = RepaymentType.回收总额,
                TerminalType = TerminalType.POS,
                TerminalId = ServiceContext.Current.RequestTerminal.DeviceId,
            };
            // The unpaid-order query starts with only the customer id; BeginTime and EndTime are
            // added once the date filter is used. CustomerId parses the route string with
            // long.Parse, so this throws if the page was opened without a numeric id.
            UppaidListParamModel = new CustomerUnpaidCreditListParamModel
            {
                CustomerId = CustomerId,
            };
            // Only these four payment types can appear as buttons on this page, whatever else the
            // shop has configured.
            var paymentTypes = new List<PaymentPatternType> { PaymentPatternType.现金, PaymentPatternType.微信, PaymentPatternType.支付宝, PaymentPatternType.抹零优惠 };
            // A cached payment type is kept when its type is in that set, its StatusCode and
            // IsEnable are both 1, and its PayScene contains the numeric value of PayScene.挂账还款
            // written as text.
            PaymentPatternInfos = DataCache.Instance.PaymentTypes
            .Where(t => paymentTypes.Contains((PaymentPatternType)t.PaymentPatternType) && t.StatusCode == 1 && t.IsEnable == 1)
            .Where(x => x.PayScene.Contains(((int)PayScene.挂账还款).ToStr())).ToList();
            // SortIndex sets the order of the payment buttons that BuildRenderTree loops over.
            PaymentPatternInfos = PaymentPatternInfos.OrderBy(t => t.SortIndex).ToList();
            // Awaited last: the page renders while the shift is read, from the model and payment list set above.
            ParamModel.HandoverId = await HandoverService.GetCurrentHandoverIdAsync();
        }

        /// <summary>
        /// 获取挂账客户详情
        /// </summary>
        /// <returns></returns>
        async Task GetCustomerDetail()
        {
            // Runs inside the base page's loading helper; the fields set below seed the payment
            // model, so the payment dialogs and the receipt both carry the customer's identity.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // A new CreditApi is made for each call; the result replaces Customer, which is
                // also what the header component receives on the next render.
                Customer = await new CreditApi().GetCreditCustomerDetailAsync(CustomerId);
                ParamModel.CreditCustomerId = Customer.Id;
                ParamModel.CreditCustomerName = Customer.Name;
                // OnPrint later uses the phone to choose between printing the name alone and
                // printing name(phone).
                ParamModel.CreditCustomerPhone = Customer.Phone;
            });
        }

        /// <summary>
        /// 切换还款类型
        /// </summary>
        /// <param name="repaymentType"></param>
        /// <returns></returns>
        private async Task ToggleRepaymentType(RepaymentType repaymentType)
        {
            // The new type is stored first, so BuildRenderTree switches both the tab highlight and
            // the form to the chosen mode.
            ParamModel.RepaymentType = repaymentType;
            // Order mode starts with all amounts at zero; CalculateRepaymentAmount rebuilds them
            // as rows are ticked.
            if (ParamModel.RepaymentType == RepaymentType.回收订单)
            {
                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    // Reloads the unpaid list with the current query, including any date range
                    // already chosen, so each switch to order mode and each successful payment in
                    // that mode brings fresh rows.
                    UppaidPagedList = await new CreditApi().GetCreditUnpaidListAsync(UppaidListParamModel);
                    ParamModel.RepaymentAmount = 0;
                    ParamModel.DiscountAmount = 0;
                    ParamModel.ActualAmount = 0;
                });
            }
            else
            {
                // Total mode pays the whole pending balance: a customer owing 350.00 gets
                // RepaymentAmount 350.00, DiscountAmount 0 and ActualAmount 350.00, and any
                // discount chosen earlier is dropped.
                ParamModel.RepaymentAmount = Customer.PendingRepaymentAmount;
                ParamModel.DiscountAmount = 0;
                ParamModel.ActualAmount = Customer.PendingRepaymentAmount;
            }
        }

        #region 选择挂账订单

        /// <summary>
        /// 选择挂账记录筛选
        /// </summary>
        /// <returns></returns>
        async Task SelectTimeFilter()
        {
            // The picker's start is cut back to midnight of its day.
            UppaidListParamModel.BeginTime = dateTimeRange.Start.Date;
            // The end is stretched to the last second of its day so that orders from the whole end
            // day match: an end at any time on day D becomes D 23:59:59.
            UppaidListParamModel.EndTime = dateTimeRange.End.Date.AddDays(1).AddSeconds(-1);
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Only the list is replaced here; ParamModel's amounts are left as they were.
                UppaidPagedList = await new CreditApi().GetCreditUnpaidListAsync(UppaidListParamModel);
            });
        }

        /// <summary>
        /// 修改减免金额
        /// </summary>
        /// <returns></returns>
        async Task ShowDiscountAmountDialogAsync()
        {
            // The dialog receives the current RepaymentAmount as its MaxDiscountAmount parameter.
            var option = new DialogCompOption()
            {
                Title = "减免金额",
                IsKeyboard = true,
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object?>
                {
                    { "MaxDiscountAmount", ParamModel.RepaymentAmount },
                }
            };
            // Whatever decimal the dialog returns replaces the discount outright.
            ParamModel.DiscountAmount = await AlertDialog.ShowDialog<CreditRepaymentDiscountDialog, decimal>(option);
            // The actual amount is derived, not entered: with RepaymentAmount 200.00 and a
            // discount of 30.00, this sets ActualAmount to 170.00.
            ParamModel.ActualAmount = ParamModel.RepaymentAmount - ParamModel.DiscountAmount;
        }

        /// <summary>
        /// 选择挂账订单事件
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        async Task OnOrderSelectionChanged(CustomerUnpaidCreditListViewModel order)
        {
            // 重新计算待还总金额
            CalculateRepaymentAmount();
            // The checkbox reports through OnValueChanged as a plain Func rather than an
            // EventCallback, so the page is not re-rendered for it automatically; this call makes
            // the new totals and the selected count appear.
            StateHasChanged();
            // Nothing is awaited; the Task return only matches the Func<bool, Task> shape that the
            // checkbox parameter takes.
            await Task.CompletedTask;
        }

        /// <summary>
        /// 全选挂账订单事件
        /// </summary>
        /// <param name="isSelectAll"></param>
        /// <returns></returns>
        async Task OnSelectAllChanged(bool isSelectAll)
        {
            // 更新列表订单选中状态
            UppaidPagedList.Items.ForEach(x => x.IsSelected = isSelectAll);

            // 重新计算待还总金额
            CalculateRepaymentAmount();
            // Same reason as in OnOrderSelectionChanged: the select-all checkbox reports through a
            // plain Func, so the re-render is requested here.
            StateHasChanged();
            await Task.CompletedTask;
        }

        /// <summary>
        /// 计算待还总金额
        /// </summary>
        void CalculateRepaymentAmount()
        {
            // Sums the pending amounts of the ticked rows on the loaded page only; ticking rows
            // with 120.00 and 80.50 pending gives RepaymentAmount 200.50.
            ParamModel.RepaymentAmount = UppaidPagedList.Items.Where(x => x.IsSelected).Sum(x => x.PendingRepaymentAmount);
            // The current discount is kept and subtracted, so with a 20.50 discount the example
            // above gives ActualAmount 180.00; with nothing ticked and no discount, both are 0.
            ParamModel.ActualAmount = ParamModel.RepaymentAmount - ParamModel.DiscountAmount;
        }
        #endregion
        #region 挂账还款
        /// <summary>
        /// 还款
        /// </summary>
        /// <param name="paymentPattern">支付方式</param>
        /// <returns></returns>
        async Task Repayment(BiPaymentPatternInfo paymentPattern)
        {
            // The operator's permission for credit-customer repayment is checked first; when it
            // fails, the method returns before anything on ParamModel is touched.
            if (!await RightVerifyPower(PosOperateType.挂账客还款, 0))
            {
                return;
            }

            // Blocks zero or negative payments, which covers order mode with nothing ticked and a
            // discount equal to the whole amount.
            if (ParamModel.ActualAmount <= 0)
            {
                await AlertDialog.ShowErrorMessage("还款金额不能为0");
                return;
            }

            #region 支付通用参数
            //业务类型
            ParamModel.BusinessType = BusinessType.挂账还款;
            //支付方式
            ParamModel.PaymentPatternId = paymentPattern.PaymentPatternId;
            //支付方式名称
            ParamModel.PaymentPatternName = paymentPattern.PaymentPatternName;
            //支付方式类型
            ParamModel.PaymentPatternType = paymentPattern.PaymentPatternType;
            //支付方式类型
            ParamModel.PaymentAccountType = (long)paymentPattern.PaymentPatternType;
            //支付业务单号
            ParamModel.TradeNo = $"{(int)BusinessType.挂账还款}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}";
            //支付金额
            ParamModel.OperationAmount = ParamModel.ActualAmount;
            //实收金额
            ParamModel.PayActualAmount = (paymentPattern.RealIncomeRatio * ParamModel.ActualAmount / 100).ToFixed(2);
            #endregion
            #region 支付终端参数
            //终端标识(1：POS、2：APP)
            ParamModel.TerminalType = ServiceContext.Current.RequestTerminal.TerminalType;
            //终端Id
            ParamModel.TerminalId = ServiceContext.Current.RequestTerminal.DeviceId;
            #endregion
            #region 支付当前营业账套参数
            // 营业日期
            ParamModel.BusinessDate = DataCache.Instance.CurrentBusinessDate;
            // 账套账套
            ParamModel.HandoverId = await HandoverService.GetCurrentHandoverIdAsync();

            #endregion
            // Collects the ids of the ticked rows in the loaded list; the null-conditional chain
            // leaves this null when no unpaid list has ever been loaded, as in total mode before
            // the order tab is opened.
            ParamModel.CreditOrderIds = UppaidPagedList?.Items?.Where(x => x.IsSelected)?.Select(x => x.Id).ToList();

            // Starts as an empty response so the status check after the switch always has an
            // object; each branch replaces it with the dialog's result.
            CreditRepaymentResponseModel responseModel = new CreditRepaymentResponseModel();
            // The dialogs get a JSON round-tripped copy of ParamModel, so edits a dialog makes to
            // its parameter model do not flow back into the page state that the next render reads;
            // the receipt reads the copy, with the amounts the repayment was paid with.
            CreditRepaymentPayParamModel param = JsonConvert.DeserializeObject<CreditRepaymentPayParamModel>(JsonConvert.SerializeObject(ParamModel));

            // 对接支付
            switch (paymentPattern.PaymentPatternType)
            {
                // Payment type 60 goes to the scan-pay dialog, which receives only the copied
                // model; every other allowed type uses the general repayment dialog, which also
                // receives the chosen payment pattern.
                case 60:
                    {
                        DialogCompOption option = new DialogCompOption()
                        {
                            Title = $"{paymentPattern.PaymentPatternName}收款",
                            IsKeyboard = true,
                            Size = Size.Small,
                            ComponentParamters = new Dictionary<string, object?>
                            {
                                { "ParamModel", param },
                            }
                        };
                        // Waits until the dialog closes; its CreditRepaymentResponseModel result,
                        // possibly null, becomes the outcome checked below.
                        responseModel = await AlertDialog.ShowDialog<CreditRepaymentScanPayDialog, CreditRepaymentResponseModel>(option);
                    }
                    break;
                default:
                    {
                        DialogCompOption option = new DialogCompOption()
                        {
                            Title = $"{paymentPattern.PaymentPatternName}收款",
                            IsKeyboard = true,
                            Size = Size.Large,
                            ComponentParamters = new Dictionary<string, object?>
                            {
                                { "ParamModel", param },
                                { "Payment", paymentPattern },
                            }
                        };
                        // Same contract as the scan-pay branch: the dialog's result decides
                        // whether the success path runs.
                        responseModel = await AlertDialog.ShowDialog<CreditRepaymentDialog, CreditRepaymentResponseModel>(option);
                    }
                    break;
            }

            // Only an explicit PayStatus.Success continues; a null result or any other status
            // leaves the page, its amounts and the selection as they were.
            if (responseModel?.PayStatus == BusinessLogicCommon.Enums.PayStatus.Success)
            {
                // The print, the reload and the reset follow only after this message call
                // completes.
                await AlertDialog.ShowInfoMessage("收款成功");
                // The receipt is printed before the customer is reloaded; its amounts come from
                // the dialog's copy, since the reload resets ParamModel's amounts through
                // ToggleRepaymentType.
                await OnPrint(responseModel, param);
                // Reloads the customer so the pending balance and the header reflect the payment
                // just made.
                await GetCustomerDetail();
                // Re-applies the current mode using the reloaded customer: total mode takes the
                // new pending balance, while order mode refetches the unpaid list and zeros the
                // amounts.
                await ToggleRepaymentType(ParamModel.RepaymentType);
                // Requests a render so the refreshed customer, list and amounts appear.
                StateHasChanged();
            }
        }

        /// <summary>
        /// 打印小票
        /// </summary>
        /// <param name="responseModel"></param>
        /// <param name="paid">the dialog's copy of ParamModel, with the amounts paid</param>
        /// <returns></returns>
        private async Task OnPrint(CreditRepaymentResponseModel responseModel, CreditRepaymentPayParamModel paid)
        {
            // A new PrintService is made for each receipt; the ticket is added as a print task
            // first, then BatchSaveRecord is called on that same instance.
            PrintService printService = new();
            // Name, phone and payment name come from ParamModel, which the reload does not change;
            // the three amounts come from the paid copy, and the remaining balance and credit
            // number come from the payment response. Each amount is formatted with F2, so 170
            // prints as 170.00.
            await printService.AddTicketPrintTask(new CreditRepaymentPrintModel
            {
                OrgName = ShopConfig.Instance.ShopName,
                CreditNumber = responseModel.BusinessNumber,
                PaymentPatternName = ParamModel.PaymentPatternName,
                RepaymentDetail = new()
                {
                    CustomerName = ParamModel.CreditCustomerPhone.IsNullOrEmpty() ? ParamModel.CreditCustomerName : $"{ParamModel.CreditCustomerName}({ParamModel.CreditCustomerPhone})",
                    RepaymentAmount = paid.RepaymentAmount.ToString("F2"),
                    DiscountAmount = paid.DiscountAmount.ToString("F2"),
                    ActualAmount = paid.ActualAmount.ToString("F2"),
                    RemainAmount = responseModel.RemainAmount.ToString("F2"),
                },
                OperatorName = ServiceContext.Current.User.DisplayName,
                RepaymentTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            }, PrintTicketType.挂账客还款小票);
            await printService.BatchSaveRecord();
        }
        #endregion

        #region 页面渲染

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The tree is built by hand with fixed sequence numbers, each unique within this
            // method; Blazor's diff matches output by these numbers, so they should stay constant
            // and never be computed.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "page m-page");
            builder.AddAttribute(2, "data-flag", "CreditRepaymentPage");

            // 顶部导航
            builder.OpenElement(3, "header");
            builder.AddAttribute(4, "class", "page__header");
            builder.OpenElement(5, "nav");
            builder.AddAttribute(6, "class", "m-navbar");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-navbar__left");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-navbar__menu");
            // The back button returns to the credit customer list route.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToPage("credit-customer-list")));
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-back\"></i><span>返回</span>");
            builder.CloseElement();
            builder.AddMarkupContent(13, "<div class=\"m-navbar__title\">挂账客还款</div>");
            builder.CloseElement();
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-navbar__right");
            builder.OpenComponent<TopBarCommonComp>(16);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "main");
            builder.AddAttribute(18, "class", "page__body");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "body-layout");

            // 客户信息及还款类型
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "body-layout__header");
            // Customer can still be null on renders that happen before GetCustomerDetail finishes;
            // the header component receives whatever value is current.
            builder.OpenComponent<CreditRepaymentCustomerPage>(23);
            builder.AddComponentParameter(24, "Customer", Customer);
            builder.CloseComponent();
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "content-tab");
            // Each tab is wrapped in its own region, so the helper can number its frames from 0
            // without colliding with this method's numbers.
            builder.OpenRegion(27);
            RenderRepaymentTypeTab(builder, RepaymentType.回收总额, "按总额还款");
            builder.CloseRegion();
            builder.OpenRegion(28);
            RenderRepaymentTypeTab(builder, RepaymentType.回收订单, "按订单还款");
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "body-layout__body");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "content-layout");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "content-layout__left");

            // 还款表单
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "content-layout__left-body");
            // The two forms are exclusive by repayment type and sit in separate regions, 37 and
            // 38, so switching tabs swaps one form for the other in the diff.
            if (ParamModel.RepaymentType == RepaymentType.回收总额)
            {
                builder.OpenRegion(37);
                RenderTotalForm(builder);
                builder.CloseRegion();
            }
            if (ParamModel.RepaymentType == RepaymentType.回收订单)
            {
                builder.OpenRegion(38);
                RenderOrderForm(builder);
                builder.CloseRegion();
            }
            builder.CloseElement();

            // 支付方式
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "content-layout__left-footer");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "payment-method");
            builder.AddMarkupContent(43, "<div class=\"payment-method__title\">支付方式</div>");
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "payment-method__content");
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "method-options j-mouse-x-scroll j-mouse-y-scroll");
            // Renders one button per allowed payment method, in SortIndex order; the loop reuses
            // sequence numbers 48 to 55 for every item, which Blazor permits for repeated content.
            foreach (var paymentMethod in PaymentPatternInfos)
            {
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "method-options__item");
                // The lambda captures this iteration's paymentMethod, so each button pays with its
                // own method.
                builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Repayment(paymentMethod)));
                builder.OpenElement(51, "div");
                // The icon's CSS modifier is the numeric payment type, so icon styling is keyed by
                // type.
                builder.AddAttribute(52, "class", $"method-options__icon method-options__icon--{paymentMethod.PaymentPatternType}");
                builder.CloseElement();
                builder.OpenElement(53, "span");
                builder.AddAttribute(54, "class", "method-options__title");
                builder.AddContent(55, paymentMethod.PaymentPatternName);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 挂账订单列表
            if (ParamModel.RepaymentType == RepaymentType.回收订单)
            {
                // The order list panel exists only in order mode.
                builder.OpenRegion(56);
                RenderOrderPanel(builder);
                builder.CloseRegion();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 渲染还款类型切换项
        /// </summary>
        void RenderRepaymentTypeTab(RenderTreeBuilder builder, RepaymentType repaymentType, string title)
        {
            builder.OpenElement(0, "div");
            // Adds "selected" to the tab whose type matches the current mode; the null-conditional
            // read tolerates ParamModel not yet being set.
            builder.AddAttribute(1, "class", $"content-tab__item {(ParamModel?.RepaymentType == repaymentType ? "selected" : "")}");
            // Clicking a tab runs ToggleRepaymentType even when that tab is already selected,
            // which in order mode reloads the list and clears the amounts.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleRepaymentType(repaymentType)));
            builder.AddContent(3, title);
            builder.CloseElement();
        }

        /// <summary>
        /// 渲染按总额还款表单
        /// </summary>
        void RenderTotalForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "content-form");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "content-form__row");
            // The amount inputs are disabled, so their ValueChanged setters are wired up but the
            // shown amounts change only through code.
            builder.AddContent(4, FormItem("已挂总额", AmountInput(RepaymentAmount, value => RepaymentAmount = value)));
            // In the total form, both the label and the 修改 button open the discount dialog.
            builder.AddContent(5, FormItem("减免金额", control =>
            {
                control.OpenElement(0, "span");
                control.AddContent(1, DiscountAmount);
                control.CloseElement();
                control.AddContent(2, DiscountButton);
            }, ShowDiscountAmountDialogAsync));
            builder.AddContent(6, FormItem("应还金额", AmountInput(ActualAmount, value => ActualAmount = value)));
            builder.CloseElement();
            // The remark goes straight into ParamModel.Remark, which then travels in the copy
            // handed to the payment dialogs.
            builder.AddContent(7, FormItem("还款备注", RemarkInput));
            builder.CloseElement();
        }

        /// <summary>
        /// 渲染按订单还款表单
        /// </summary>
        void RenderOrderForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "content-form");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "content-form__row");
            builder.AddContent(4, FormItem("已选待还", AmountInput(ActualAmount, value => ActualAmount = value)));
            // Here the discount text and button are emitted without a span wrapper, and only the
            // button opens the dialog, because no label click handler is passed.
            builder.AddContent(5, FormItem("减免金额", control =>
            {
                control.AddContent(0, DiscountAmount);
                control.AddContent(1, DiscountButton);
            }));
            builder.AddContent(6, FormItem("应还金额", AmountInput(ActualAmount, value => ActualAmount = value)));
            builder.CloseElement();
            builder.AddContent(7, FormItem("还款备注", RemarkInput));
            builder.CloseElement();
        }

        /// <summary>
        /// 表单项
        /// </summary>
        /// <param name="label">标题</param>
        /// <param name="control">内容</param>
        /// <param name="onLabelClick">标题点击事件</param>
        RenderFragment FormItem(string label, RenderFragment control, Func<Task>? onLabelClick = null) => builder =>
        {
            // The fragment numbers its frames from 0 on its own; the caller adds it through
            // AddContent, so these numbers never mix with the caller's.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "content-form__item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "content-form__label");
            // The label becomes clickable only when a handler is passed; otherwise sequence number
            // 4 is simply skipped.
            if (onLabelClick != null)
            {
                builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onLabelClick));
            }
            builder.AddContent(5, label);
            builder.CloseElement();
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "content-form__control");
            builder.AddContent(8, control);
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// 金额输入框(只读)
        /// </summary>
        RenderFragment AmountInput(string value, Action<string> valueChanged) => builder =>
        {
            // Every amount field is a disabled decimal input with a numeric keyboard, input-event
            // updates and no auto-focus; its value is the formatted string passed in at render
            // time.
            builder.OpenComponent<DallalinInput>(0);
            builder.AddComponentParameter(1, "Class", "content-form__dallalin-stepper");
            builder.AddComponentParameter(2, "PlaceHolder", "请输入");
            builder.AddComponentParameter(3, "InputType", DallalinInput.DallalinInputType.Decimal);
            builder.AddComponentParameter(4, "UseInputEvent", true);
            builder.AddComponentParameter(5, "IsAutoFocus", false);
            builder.AddComponentParameter(6, "KeyBoardType", KeyBoardType.数字);
            builder.AddComponentParameter(7, "IsDisabled", true);
            builder.AddComponentParameter(8, "Value", value);
            // ValueChanged writes back through the caller's setter, which for the amount
            // properties converts to a decimal on ParamModel.
            builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.CloseComponent();
        };

        /// <summary>
        /// 还款备注输入框
        /// </summary>
        RenderFragment RemarkInput => builder =>
        {
            // Bound two-way to ParamModel.Remark with a clear button and a handwriting keyboard;
            // unlike the amount fields, it is editable.
            builder.OpenComponent<DallalinInput>(0);
            builder.AddComponentParameter(1, "Class", "content-form__dallalin-input");
            builder.AddComponentParameter(2, "PlaceHolder", "请输入备注");
            builder.AddComponentParameter(3, "ShowClear", true);
            builder.AddComponentParameter(4, "KeyBoardType", KeyBoardType.手写);
            builder.AddComponentParameter(5, "Value", ParamModel.Remark);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParamModel.Remark = value));
            builder.CloseComponent();
        };

        /// <summary>
        /// 修改减免金额按钮
        /// </summary>
        RenderFragment DiscountButton => builder =>
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", "m-btn m-btn--md m-btn--default content-form__btn");
            // Opens the same discount dialog as the total form's label; the dialog's result
            // recomputes ActualAmount.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowDiscountAmountDialogAsync));
            builder.AddContent(3, "修改");
            builder.CloseElement();
        };

        /// <summary>
        /// 渲染挂账订单列表
        /// </summary>
        void RenderOrderPanel(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "content-layout__right");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "order-table-layout");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "order-table-layout__header");

            // 挂账时间筛选
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-search-bar search-bar");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-search-bar__item");
            builder.AddMarkupContent(10, "<div class=\"m-search-bar__label\">挂账时间</div>");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "m-search-bar__control");
            // An expression pointing at the dateTimeRange field; the picker receives it as
            // ValueExpression, alongside the value and the change callback.
            Expression<Func<DateTimeRangeValue>> rangeExpression = () => dateTimeRange;
            builder.OpenComponent<DateTimeRange>(13);
            builder.AddComponentParameter(14, "class", "m-search-bar__bs-datetime-range");
            builder.AddComponentParameter(15, "ShowSidebar", true);
            builder.AddComponentParameter(16, "AutoCloseClickSideBar", true);
            builder.AddComponentParameter(17, "ViewMode", DatePickerViewMode.Date);
            builder.AddComponentParameter(18, "DateFormat", "yyyy-MM-dd");
            builder.AddComponentParameter(19, "RenderMode", DateTimeRangeRenderMode.Double);
            builder.AddComponentParameter(20, "ShowClearButton", false);
            builder.AddComponentParameter(21, "Value", dateTimeRange);
            // On change, the new range is stored before SelectTimeFilter runs, because the filter
            // reads its start and end from the field.
            builder.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, async value =>
            {
                dateTimeRange = value;
                await SelectTimeFilter();
            }));
            builder.AddComponentParameter(23, "ValueExpression", rangeExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 汇总
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "summary");
            builder.AddMarkupContent(26, "<div class=\"summary__title\"><span class=\"summary__text summary__text--color-normal\">挂账订单</span></div>");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "summary__control");
            builder.OpenElement(29, "div");
            builder.OpenElement(30, "span");
            builder.AddAttribute(31, "class", "summary__text summary__text--color-normal");
            builder.AddContent(32, "共");
            builder.OpenElement(33, "span");
            builder.AddAttribute(34, "class", "summary__text--color-number");
            // The total count comes from the paged result and can exceed the rows shown, while the
            // selected count below covers only loaded rows; with no list loaded, the total renders
            // nothing and the selected count falls back to 0.
            builder.AddContent(35, UppaidPagedList?.TotalCount);
            builder.CloseElement();
            builder.AddContent(36, "条，已选");
            builder.OpenElement(37, "span");
            builder.AddAttribute(38, "class", "summary__text--color-number");
            builder.AddContent(39, UppaidPagedList?.Items?.Count(t => t.IsSelected) ?? 0);
            builder.CloseElement();
            builder.AddContent(40, "条");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(41, "div");
            builder.OpenElement(42, "span");
            builder.AddAttribute(43, "class", "summary__text summary__text--color-desc");
            builder.AddMarkupContent(44, "<span>已选待还合计:</span>");
            builder.OpenElement(45, "span");
            builder.AddAttribute(46, "class", "summary__text--color-number b-cn-money");
            // The summary shows ActualAmount, so the discount has already been taken off.
            builder.AddContent(47, ParamModel.ActualAmount.ToString("F2"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 订单表格
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "order-table-layout__body j-mouse-y-scroll j-wheel-y-scroll j-mouse-x-scroll j-wheel-x-scrol");
            // Rows are drawn only when the loaded page has items; a null list or an empty page
            // shows the empty marker instead.
            if (UppaidPagedList?.Items?.Count > 0)
            {
                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "order-table head");
                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "order-table__th");
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "order-table__td order-table__sticky-left");
                builder.OpenComponent<Checkbox<bool>>(56);
                // The header checkbox has no bound value and only reports changes;
                // OnSelectAllChanged then sets every row's flag to match.
                builder.AddComponentParameter(57, "OnValueChanged", new Func<bool, Task>(OnSelectAllChanged));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(58, "<div class=\"order-table__td\"><span>单号</span></div>"
                    + "<div class=\"order-table__td\"><span>挂账金额</span></div>"
                    + "<div class=\"order-table__td\"><span>还款金额</span></div>"
                    + "<div class=\"order-table__td\"><span>待还金额</span></div>");
                builder.CloseElement();
                builder.CloseElement();

                // Sequence numbers 59 to 86 repeat for every row, as they do for the payment
                // buttons.
                foreach (var order in UppaidPagedList.Items)
                {
                    // Captures this row's order, so the checkbox's ValueExpression, ValueChanged
                    // and OnValueChanged all refer to the same row.
                    Expression<Func<bool>> selectedExpression = () => order.IsSelected;
                    builder.OpenElement(59, "div");
                    builder.AddAttribute(60, "class", "order-table");
                    builder.OpenElement(61, "div");
                    builder.AddAttribute(62, "class", "order-table__tr");
                    builder.OpenElement(63, "div");
                    builder.AddAttribute(64, "class", "order-table__td order-table__sticky-left");
                    builder.OpenComponent<Checkbox<bool>>(65);
                    // Recalculates the totals on any change; the bool passed in is not used,
                    // because CalculateRepaymentAmount reads every row's IsSelected.
                    builder.AddComponentParameter(66, "OnValueChanged", new Func<bool, Task>(_ => OnOrderSelectionChanged(order)));
                    builder.AddComponentParameter(67, "Value", order.IsSelected);
                    // The two-way binding stores the tick on the row itself, which is what
                    // CalculateRepaymentAmount later sums over.
                    builder.AddComponentParameter(68, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => order.IsSelected = value));
                    builder.AddComponentParameter(69, "ValueExpression", selectedExpression);
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.OpenElement(70, "div");
                    builder.AddAttribute(71, "class", "order-table__td");
                    builder.AddContent(72, order.SerialNumber);
                    builder.CloseElement();
                    builder.OpenElement(73, "div");
                    builder.AddAttribute(74, "class", "order-table__td");
                    // Each row shows the credited, repaid and pending amounts with two decimals.
                    builder.AddContent(75, order.CreditAmount.ToString("F2"));
                    builder.CloseElement();
                    builder.OpenElement(76, "div");
                    builder.AddAttribute(77, "class", "order-table__td");
                    builder.AddContent(78, order.CreditRepaymentAmount.ToString("F2"));
                    builder.CloseElement();
                    builder.OpenElement(79, "div");
                    builder.AddAttribute(80, "class", "order-table__td");
                    builder.AddContent(81, order.PendingRepaymentAmount.ToString("F2"));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.OpenElement(82, "div");
                    builder.AddAttribute(83, "class", "order-table__title");
                    builder.AddMarkupContent(84, "<span>结账时间:</span>");
                    builder.OpenElement(85, "span");
                    // The checkout time is passed through ToDateTime before display.
                    builder.AddContent(86, order.CreatedOn.ToDateTime());
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else
            {
                // Shown both before any list is loaded and when the query returns no rows.
                builder.AddMarkupContent(87, "<div class=\"m-empty\"><div class=\"m-empty__text\">数据为空</div></div>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        #endregion
    }
}
