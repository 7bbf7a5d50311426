/*
 * Renders the POS day-settlement detail dialog. It loads one settlement result, shows it as a
 * header, warnings, totals and seven tabbed statistics panels, and lets the cashier print it or
 * confirm a new settlement. OnInitializedAsync creates the service and calls LoadData. LoadData
 * fills DaySettlementResult either from a saved record (DaySettlementId > 0) or as a live result
 * for BusinessDate and TimeRange. BuildRenderTree and its Render methods read only that field and
 * the tab-selection fields, which change through AddTabItem clicks and through NavSelectedCallback
 * from the JavaScript tabs module. Confirming fetches the result again, refuses when orders are
 * open or figures changed, submits, optionally prints, then closes, logs out and navigates to
 * /login.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Services.DaySettlement;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ViewModels.DaySettlement;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.POS.Pages.Order;
using DaySettlementPayRecordSummaryViewModel = DALLALIN.RMS.Models.ViewModels.DaySettlement.DaySettlementPayRecordSummaryViewModel;
using DateTimeRange = DALLALIN.RMS.BusinessLogicCommon.Models.DateTimeRange;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.POS.Pages.DaySettlement
{
    /// <summary>
    /// 收银 - 日结详情弹窗
    /// </summary>
    [ModuleAutoLoader(null, JSObjectReference = true)]
    public class DaySettlementDetailDialog : BaseDialog<DialogResult>
    {

        #region 参数

        /// <summary>
        /// 营业日期 
        /// </summary>

        [Parameter]
        public DateTime BusinessDate { get; set; }

        /// <summary>
        ///  日结id
        /// </summary>
        [Parameter]
        public long DaySettlementId { set; get; }

        /// <summary>
        ///  手动日结时间段（自动日结为空）
        /// </summary>
        [Parameter]
        public DateTimeRange TimeRange { set; get; }

        #endregion




        #region  变量
        /// <summary>
        /// 日结数据
        /// </summary> 
        private DaySettlementResultViewModel DaySettlementResult { set; get; } = new DaySettlementResultViewModel();


        /// <summary>
        /// 日结服务
        /// </summary>
        private DaySettlementService daySettlementService;

        /// <summary>
        /// 选择tab
        /// </summary>
        private int tabId { set; get; } = 1;
        /// <summary>
        /// 团购
        /// </summary>
        private int groupCoupon { set; get; } = 100;

        #region 统计选择
        /// <summary>
        /// 营业统计选择
        /// </summary>
        private int metricsTypeId { get; set; } = 1;
        /// <summary>
        /// 营业统计选择
        /// </summary>
        private int metricsTakeTypeId { get; set; }


        /// <summary>
        /// 菜品统计选择
        /// </summary>
        private int dishType { get; set; } = 0;


        /// <summary>
        /// 是否允许esc关闭
        /// </summary>
        protected override bool EnabledEscToClose
        {
            // 禁止esc关闭
            get { return false; }
        }

        #endregion

        #endregion

        /// <summary>
        ///tabs 选中后js回调
        /// </summary>
        [JSInvokable]
        public async Task NavSelectedCallback(string id)
        {
            // A tab id that does not parse as an integer leaves tabId unchanged, but the re-render
            // below still runs. For example, "3" selects the dish panel, while "abc" keeps
            // whichever panel is current.
            if (int.TryParse(id, out int tab))
            {
                // RenderCategory draws only the panel whose number equals tabId. A value outside 1
                // to 7 leaves the right column empty.
                tabId = tab;
            }
            // This callback is entered from JavaScript, so the re-render is routed through
            // InvokeAsync onto the component's dispatcher rather than calling StateHasChanged
            // directly.
            await InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// 销毁js
        /// </summary>
        protected override async Task JsModuleDispose()
        {
            // Passes the same tabs-nav and page-main ids that InvokeInitAsync gave to init, so the
            // module is told which elements it should release.
            await Invoke(async () => { await base.InvokeVoidAsync("dispose", "tabs-nav", "page-main"); });
        }

        #region 生命周期
        /// <summary>
        /// 初始化
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            #region 注入服务
            // 日结服务
            daySettlementService = DaySettlementService.CreateService();
            #endregion



            // Until LoadData assigns a result, DaySettlementResult is the empty view model created
            // with the field, and anything rendered meanwhile reads that object.
            await LoadData();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Only forwards to the base implementation. No extra first-render work is done in this
        /// class.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }


        #region vue初始化相关
        /// <summary>
        /// 初始化 tabs-nav 相关
        /// </summary>
        protected override async Task InvokeInitAsync()
        {

            // Hands the module the nav container id, the item class, the scroll container id, the
            // panel class, the .NET interop reference and the name of the JSInvokable method, so a
            // selection made in the page can be reported back through NavSelectedCallback.
            await base.InvokeVoidAsync("init", "tabs-nav", "tabs-nav__item", "page-main", "target-panel", Interop, nameof(NavSelectedCallback));
        }

        #endregion


        #endregion

        #region 方法

        /// <summary>
        /// 加载数据
        /// </summary>
        private async Task LoadData()
        {

            // The whole fetch runs inside the base loading wrapper, so the loading indicator
            // covers both service calls of the saved-record branch.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // A positive id means an already saved settlement is being viewed; zero means a
                // live preview that can still be confirmed. The footer uses the same > 0 test,
                // while the warning section tests for == 0.
                if (DaySettlementId > 0)
                {
                    // The saved record is fetched first and then passed as the last argument of
                    // GetResultByBusinessDateAsync. That call's return value, not the record
                    // itself, becomes DaySettlementResult.
                    var viewModel = await daySettlementService.GetResultByDaySettlementIdAsync(DaySettlementId);
                    var searchResult = await daySettlementService.GetResultByBusinessDateAsync(BusinessDate, TimeRange, LocalData.IsNetOk, viewModel);
                    DaySettlementResult = searchResult;
                }
                else
                {
                    // Without a saved record, the result is requested for BusinessDate and
                    // TimeRange, which is empty for automatic settlement per the parameter's
                    // description, with the current LocalData.IsNetOk flag passed along.
                    var data = await daySettlementService.GetResultByBusinessDateAsync(BusinessDate, TimeRange, LocalData.IsNetOk);
                    DaySettlementResult = data;
                }

                // The assignment alone does not re-render a component, so a render is requested
                // once the new result is in place.
                StateHasChanged();
            });
        }
        #endregion

        /// <summary>
        /// 排除储值扣费切换点击事件
        /// </summary>
        /// <param name="paymentPatternType"></param>
        /// <returns></returns>
        private async Task OnSwitchExcludeBusinessPay(OnlinePaymentAccountType paymentPatternType)
        {
            // The config object is taken from the shared DataCache singleton and changed in place,
            // so any other code reading the same cached config sees the flipped flag too.
            var config = DataCache.Instance.OnlineConfig;

            // Each case flips one inclusion flag: 0 becomes 1 and any other value becomes 0 (1 ->
            // 0, 0 -> 1, 2 -> 0). A payment type without a case leaves the config untouched, but
            // LoadData still runs.
            switch (paymentPatternType)
            {
                case OnlinePaymentAccountType.VIPCARDPatternBalancePay://会员卡储值付款
                    config.IsHandoverCardPayInCludeBusinessPay = config.IsHandoverCardPayInCludeBusinessPay == 0 ? 1 : 0;
                    break;
                case OnlinePaymentAccountType.BUSINESSCREDITPayPatternBalancePay://营业挂账
                    config.IsHandoverCreditPayInCludeBusinessPay = config.IsHandoverCreditPayInCludeBusinessPay == 0 ? 1 : 0;
                    break;
                case OnlinePaymentAccountType.BUSINESSDEPOSITPayPatternBalancePay://营业订金
                    config.IsHandoverDepositPayInCludeBusinessPay = config.IsHandoverDepositPayInCludeBusinessPay == 0 ? 1 : 0;
                    break;
                case OnlinePaymentAccountType.BUSINESSGIFTCARDPayPatternPayType://礼品卡付款
                    config.IsHandoverGiftCardPayInCludeBusinessPay = config.IsHandoverGiftCardPayInCludeBusinessPay == 0 ? 1 : 0;
                    break;

            }

            // Fetches the result again after the toggle, so the warning rows, their buttons and
            // the totals are drawn from a newly loaded result.
            await LoadData();
        }

        /// <summary>
        /// 去结账
        /// </summary>
        /// <returns></returns>
        private async Task GoSettle()
        {
            // The dialog is closed first so that it does not stay open over the order page reached
            // by the navigation below.
            await Close();
            // This static value is set before NavigateToPage, so it already holds 1 when
            // /order-index/1 is reached.
            ShopOrderPage.InitFilterOrderStatus = 1;
            NavigateToPage("/order-index/1");
        }

        #region 普通按钮
        /// <summary>
        /// 返回
        /// </summary>
        /// <returns></returns> 
        private async Task OnNavigaBack()
        {
            // Only closes the dialog; nothing is submitted or saved on this path.
            await Close();
        }
        /// <summary>
        /// 打印
        /// </summary>
        /// <returns></returns>
        private async Task OnClickPrint()
        {
            // Any exception from Print is caught and written to the log inside the loading
            // wrapper, so it never reaches the caller of OnClickPrint.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                try
                {
                    // Prints whatever DaySettlementResult holds at this moment. OnClickConfirm
                    // reassigns the field just before calling here, so the submitted figures are
                    // the ones printed.
                    await daySettlementService.Print(DaySettlementResult);
                }
                catch (Exception ex)
                {
                    DALLALIN.RMS.Common.Log.LogUtil.Error($"日结打印异常:{ex}");
                }
            });

            // The info message appears after the wrapper returns, whether or not Print threw,
            // because the exception was already swallowed and logged.
            await AlertDialog.ShowInfoMessage("已发送打印指令");
        }
        /// <summary>
        /// 确认日结
        /// </summary>
        /// <returns></returns>
        private async Task OnClickConfirm()
        {

            await Invoke(async () =>
            {
                // 手动日结-二次确认
                var dialogOption = new DialogCompOption { Title = "", IsKeyboard = false, Size = BootstrapBlazor.Components.Size.Medium, ComponentParamters = new Dictionary<string, object>() };
                // The second dialog's result picks the path: Close cancels everything, Yes
                // confirms and also prints, and any other value confirms without printing.
                DialogResult result = await AlertDialog.ShowDialog<DaySettlementConfirmDialog, DialogResult>(dialogOption);

                // 用户确认
                if (result != DialogResult.Close)
                {
                    // The result is fetched again at confirm time instead of reusing
                    // DaySettlementResult, so the checks below compare current data against the
                    // figures the cashier has been reading.
                    var daySettlementResult = await InvokeInLoadingWithLoadingTimer(() =>
                    {
                        return daySettlementService.GetResultByBusinessDateAsync(BusinessDate, TimeRange, LocalData.IsNetOk);
                    });
                    // A null result ends the flow quietly: no message is shown, nothing is
                    // submitted, and the dialog stays open.
                    if (daySettlementResult == null) return;

                    #region rms-49901 【POS】日结页面已点击日结按钮，如果日期内有订单变化了，也能操作日结成功，日结数据和点击时数据不一致
                    // Open orders block settlement only when this online config flag equals 1.
                    // With any other value the settlement goes ahead, and, as the warning section
                    // states, unsettled orders are left outside it.
                    if (daySettlementResult.NotSettledOrderNum > 0 && DataCache.Instance.OnlineConfig.NotAllowDaySettlementWithNoSettlementOrder == 1)
                    {
                        // The message shows BeginTime and EndTime of the newly fetched result, not
                        // of the one on screen.
                        await AlertDialog.ShowErrorMessage($"营业时间{daySettlementResult.BeginTime.ToDateHHmmssString()}~~{daySettlementResult.EndTime.ToDateHHmmssString()}内含有未结账单据，不允许日结");
                        return;
                    }
                    // Only the business summary OriginAmount is compared. For example, 1200.00 on
                    // screen against 1250.00 fetched aborts, while changes elsewhere that leave
                    // OriginAmount equal go on to submission.
                    if (daySettlementResult.BusinessData.Summary.OriginAmount != DaySettlementResult.BusinessData.Summary.OriginAmount)
                    {
                        await AlertDialog.ShowErrorMessage("日结数据发生变化，请核对后重新日结");
                        // The fetched result replaces the displayed one, so the cashier can check
                        // the new figures and confirm again. The next attempt then compares
                        // against these.
                        DaySettlementResult = daySettlementResult;
                        return;
                    }
                    #endregion

                    // Stamping the settlement time, submitting and the optional print share one
                    // loading wrapper.
                    await InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        // 日结时间
                        daySettlementResult.DaySettlementTime = DALLALIN.RMS.Common.RMSDateTime.Now;

                        // 增加日结记录
                        await daySettlementService.SubmitDaySettlement(BusinessDate, daySettlementResult);
                        // 用户选择打印
                        if (result == DialogResult.Yes)
                        {
                            // The just-submitted result is taken as the displayed one before
                            // printing, so the printout carries the settlement time and fresh figures.
                            DaySettlementResult = daySettlementResult;
                            // OnClickPrint opens its own loading wrapper nested inside this one
                            // and shows its info message before this wrapper finishes.
                            await OnClickPrint();
                        }
                    });
                    // 退出账户
                    await Close();
                    // Logout comes after Close and before navigating, so a confirmed settlement
                    // ends with the cashier signed out on the login page.
                    await Logout();
                    // 返回登录界面
                    NavigateToPage("/login");
                }
            });
        }
        #endregion

        #region 渲染

        /// <summary>
        /// 样式隔离标识
        /// </summary>
        private const string CssScope = "b-2lmiq1utfv";

        /// <summary>
        /// 限高内容区样式
        /// </summary>
        private const string MaxHeightContentClass = "statistics-info__content statistics-info__content--max-height";

        /// <summary>
        /// 暂无数据占位
        /// </summary>
        private const string EmptyMarkup = "<div class=\"empty-container\" b-2lmiq1utfv><img class=\"empty-container__empty-img\" src=\"/images/common/empty/common_empty.png\" b-2lmiq1utfv> <p class=\"empty-container__empty-text\" b-2lmiq1utfv>暂无数据</p></div>";

        /// <summary>
        /// 问号提示图标
        /// </summary>
        private const string QuestionIconMarkup = "<i class=\"iconfont icon-question popover-trigger\" b-2lmiq1utfv></i>";

        /// <summary>
        /// 页面渲染
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Opens the root section, which stays open through header, main and footer. Sequence
            // numbers are literals per call site, spaced so that each helper's internal offsets
            // (OpenNode alone takes +0 to +2) stay below the next call's number.
            OpenNode(builder, 0, "section", "page");
            builder.AddAttribute(3, "data-flag", "DaySettlementDetailDialog");

            // RenderHeader uses sequences 10 to 24 and closes everything it opens, so main can
            // start at 30.
            RenderHeader(builder);

            OpenNode(builder, 30, "main", "page__main");
            builder.AddAttribute(33, "id", "page-main");
            // IsOffline comes from the loaded result. The alert is only a notice and does not
            // disable the confirm button.
            if (DaySettlementResult.IsOffline)
            {
                builder.AddMarkupContent(34, "<section class=\"m-alert\" b-2lmiq1utfv><div class=\"m-alert__item\" b-2lmiq1utfv><i class=\"m-alert__icon iconfont icon-attention\" b-2lmiq1utfv></i> <label class=\"m-alert__label\" b-2lmiq1utfv>当前网络异常</label> <span class=\"m-alert__text\" b-2lmiq1utfv>无法查询到会员储值等业务收入和菜品销售数据，建议网络恢复正常后再进行日结</span></div></section>");
            }
            // The sections render in a fixed order: basic info, warnings (which may emit nothing),
            // total pay, then the tabbed categories.
            RenderBasicInfo(builder);
            RenderWarningInfo(builder);
            RenderTotalPay(builder);
            RenderCategory(builder);
            // Closes the main element opened at 30. The footer is placed outside main but still
            // inside the root section.
            builder.CloseElement();

            RenderFooter(builder);
            // Closes the root section opened at sequence 0.
            builder.CloseElement();
        }

        /// <summary>
        /// 顶部导航
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder)
        {
            // Header, nav and the left area stay open while the menu div is filled and closed.
            // CloseNodes(3) below then closes those three in reverse order.
            OpenNode(builder, 10, "header", "page__header");
            OpenNode(builder, 13, "nav", "m-navbar");
            OpenNode(builder, 16, "div", "m-navbar__left");
            OpenNode(builder, 19, "div", "m-navbar__menu");
            // The back control calls OnNavigaBack, which only closes the dialog.
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNavigaBack));
            builder.AddMarkupContent(23, "<span class=\"iconfont icon-back\" b-2lmiq1utfv></span> <span b-2lmiq1utfv>返回</span>");
            builder.CloseElement();
            builder.AddMarkupContent(24, "<div class=\"m-navbar__title\" b-2lmiq1utfv>日结详情</div>");
            CloseNodes(builder, 3);
        }

        /// <summary>
        /// 基础信息
        /// </summary>
        private void RenderBasicInfo(RenderTreeBuilder builder)
        {
            OpenNode(builder, 100, "section", "basic-info");

            OpenNode(builder, 103, "div", "basic-info__item");
            builder.AddMarkupContent(106, "<div class=\"basic-info__label\" b-2lmiq1utfv>日结人员：</div>");
            // The operator name gets a null class, so OpenNode skips the class attribute but still
            // adds the scope attribute.
            AddTextNode(builder, 107, "div", null, DaySettlementResult.OperatorName);
            builder.CloseElement();

            OpenNode(builder, 111, "div", "basic-info__item");
            builder.AddMarkupContent(114, "<div class=\"basic-info__label\" b-2lmiq1utfv>已结订单</div>");
            // AddTextNode takes the count as object, so the number is rendered as text without
            // extra formatting here.
            AddTextNode(builder, 115, "div", "basic-info__value", DaySettlementResult.SettledOrderNum);
            builder.CloseElement();

            OpenNode(builder, 119, "div", "basic-info__item");
            // Mode 2 labels the row as a begin-to-end range. Any other mode shows the single
            // business date instead.
            if (DaySettlementResult.DaySettlementMode == 2)
            {
                builder.AddMarkupContent(122, "<div class=\"basic-info__label\" b-2lmiq1utfv>统计范围:</div>");
                // Both ends of the range go through ToDateTimeStringFilterNullDate and share one
                // value div, joined by a literal separator word.
                AddTextNode(builder, 123, "div", "basic-info__value", $"{DateTimeExtend.ToDateTimeStringFilterNullDate(DaySettlementResult.BeginTime)} 至 {DateTimeExtend.ToDateTimeStringFilterNullDate(DaySettlementResult.EndTime)}");
            }
            else
            {
                builder.AddMarkupContent(127, "<div class=\"basic-info__label\" b-2lmiq1utfv>营业日:</div>");
                AddTextNode(builder, 128, "div", "basic-info__value", DateTimeExtend.ToDateTimeStringFilterNullDate(DaySettlementResult.BusinessDate));
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// 未结订单及储值扣费提示
        /// </summary>
        private void RenderWarningInfo(RenderTreeBuilder builder)
        {
            // The open-order warning applies only to an unsaved preview (DaySettlementId == 0). A
            // saved record never shows it, even when NotSettledOrderNum is positive.
            var hasNotSettledOrder = DaySettlementResult.NotSettledOrderNum > 0 && DaySettlementId == 0;
            // The null-conditional Count comparison evaluates to false for a null collection, so
            // null and empty both hide the inclusion rows.
            var hasExcludeBusinessPay = DaySettlementResult.PayData.ExcludeBusinessPayPaymentAmounts?.Count > 0;
            // When neither condition holds, nothing at all is emitted, not even the surrounding
            // warning section.
            if (!hasNotSettledOrder && !hasExcludeBusinessPay)
            {
                return;
            }

            OpenNode(builder, 200, "section", "warning-info");
            // The left block shows the open-order count with a button that runs GoSettle.
            if (hasNotSettledOrder)
            {
                OpenNode(builder, 203, "div", "warning-info__left");
                builder.AddMarkupContent(206, "<div class=\"warning-info__icon\" b-2lmiq1utfv><i class=\"iconfont icon-attention\" b-2lmiq1utfv></i></div>");
                OpenNode(builder, 207, "div", "warning-info__control");
                OpenNode(builder, 210, "div", "warning-info__row");
                builder.AddMarkupContent(213, "<span class=\"warning-info__text\" b-2lmiq1utfv>统计范围内共</span> ");
                AddTextNode(builder, 214, "span", "warning-info__text warning-info__text--color-warning", DaySettlementResult.NotSettledOrderNum);
                builder.AddMarkupContent(218, " <span class=\"warning-info__text\" b-2lmiq1utfv>笔订单未结账，建议先核实确认！</span>");
                builder.CloseElement();
                builder.AddMarkupContent(219, "<div class=\"warning-info__row\" b-2lmiq1utfv><span class=\"warning-info__text warning-info__text--err\" b-2lmiq1utfv>未结订单不会纳入本次日结统计范围</span></div>");
                builder.CloseElement();
                OpenNode(builder, 220, "div", "warning-info__btns");
                OpenNode(builder, 223, "button", "m-btn m-btn--md m-btn--default warning-info__btn");
                builder.AddAttribute(226, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoSettle));
                builder.AddContent(227, "去结账");
                // Closes the button, the buttons container and the left block.
                CloseNodes(builder, 3);
            }
            if (hasExcludeBusinessPay)
            {
                OpenNode(builder, 230, "div", "warning-info__right");
                builder.AddMarkupContent(233, "<div class=\"warning-info__icon\" b-2lmiq1utfv><i class=\"iconfont icon-jiru\" b-2lmiq1utfv></i></div>");
                OpenNode(builder, 234, "div", "warning-info__control");
                // One row per payment type that has an excluded-business-pay amount. Each row
                // shows the type, its amount and whether it is counted in business receipts.
                foreach (var item in DaySettlementResult.PayData.ExcludeBusinessPayPaymentAmounts)
                {
                    // 是否计入营业收款
                    var included = !DaySettlementResult.PayData.ExcludeBusinessPayPaymentRules.Contains((long)item.Key);
                    // Each row reuses the same sequence numbers, which Blazor accepts for repeated
                    // content produced in a loop.
                    OpenNode(builder, 237, "div", "warning-info__row");
                    OpenNode(builder, 240, "span", "warning-info__text");
                    // GetDescription turns the payment type enum into its display text, and a
                    // fixed suffix follows in the same span.
                    builder.AddContent(243, EnumExtend.GetDescription(item.Key));
                    builder.AddContent(244, "消费");
                    builder.CloseElement();
                    builder.AddMarkupContent(245, " ");
                    AddTextNode(builder, 246, "span", "warning-info__row-amount warning-info__text warning-info__text warning-info__text--color-warning b-cn-money", item.Value);
                    builder.AddMarkupContent(250, " ");
                    // included chooses both the colour modifier and the label text: true gives the
                    // success modifier, false the err modifier.
                    AddTextNode(builder, 251, "span", $"warning-info__text warning-info__text--color-{(included ? "success" : "err")}", included ? "已计入" : "未计入");
                    builder.AddMarkupContent(255, " <span class=\"warning-info__text\" b-2lmiq1utfv>营业收款</span>");
                    // The toggle button appears only for an unsaved preview. A saved record shows
                    // the inclusion state without a way to change it.
                    if (DaySettlementId == 0)
                    {
                        OpenNode(builder, 256, "button", "m-btn m-btn--xs m-btn--default warning-info__row-btn");
                        // In C# the foreach variable is fresh on each iteration, so each button's
                        // lambda passes its own row's item.Key to OnSwitchExcludeBusinessPay.
                        builder.AddAttribute(259, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSwitchExcludeBusinessPay(item.Key)));
                        builder.AddContent(260, included ? "改为不计入" : "改为计入");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                // Closes the control container and the right block; the warning section itself is
                // closed next.
                CloseNodes(builder, 2);
            }
            builder.CloseElement();
        }

        /// <summary>
        /// 总收款金额
        /// </summary>
        private void RenderTotalPay(RenderTreeBuilder builder)
        {
            // TotalPay is read once, and the panel shows its total followed by five component
            // amounts.
            var totalPay = DaySettlementResult.PayData.TotalPay;
            // OpenPanel leaves two elements open and totalPay-info adds a third, matching the
            // CloseNodes(3) at the end.
            OpenPanel(builder, 300, PanelHeaderMarkup("总收款金额"));
            OpenNode(builder, 307, "div", "totalPay-info");
            // AddTotalPayItem occupies seq to seq+10, since its money span's content lands at
            // seq+10. Here that is 310 to 320, so the expand-icon markup fits at 321 and the next
            // item starts at 322, then at 334, 346 and so on, 12 apart.
            AddTotalPayItem(builder, 310, "收入总额", totalPay.TotalAmount);
            builder.AddMarkupContent(321, "<div class=\"totalPay-info__item\" b-2lmiq1utfv><div class=\"totalPay-info__expand-icon\" b-2lmiq1utfv></div></div>");
            AddTotalPayItem(builder, 322, "营业收入", totalPay.BusinessAmount);
            AddTotalPayItem(builder, 334, "会员收入", totalPay.MemberAmount);
            AddTotalPayItem(builder, 346, "挂账还款收入", totalPay.CreditRepaymentAmount);
            AddTotalPayItem(builder, 358, "订金收入", totalPay.DepositAmount);
            AddTotalPayItem(builder, 370, "礼品卡收入", totalPay.GiftCardAmount);
            CloseNodes(builder, 3);
        }

        /// <summary>
        /// 统计分类及内容
        /// </summary>
        private void RenderCategory(RenderTreeBuilder builder)
        {
            // The left column holds the seven tab buttons; the right column holds the single panel
            // for the current tabId.
            OpenNode(builder, 400, "section", "category");
            OpenNode(builder, 403, "section", "category__left");
            OpenNode(builder, 406, "div", "category-tab-list");
            // Each tab's click handler only assigns tabId. The re-render that switches the panel
            // comes from the EventCallback built in AddTabItem.
            AddTabItem(builder, 410, "category-tab-list__item ", tabId == 1, () => tabId = 1, "收款统计");
            AddTabItem(builder, 415, "category-tab-list__item ", tabId == 2, () => tabId = 2, "营业统计");
            AddTabItem(builder, 420, "category-tab-list__item ", tabId == 3, () => tabId = 3, "菜品统计");
            AddTabItem(builder, 425, "category-tab-list__item ", tabId == 4, () => tabId = 4, "会员统计");
            AddTabItem(builder, 430, "category-tab-list__item ", tabId == 5, () => tabId = 5, "外卖统计");
            AddTabItem(builder, 435, "category-tab-list__item ", tabId == 6, () => tabId = 6, "团购统计");
            AddTabItem(builder, 440, "category-tab-list__item ", tabId == 7, () => tabId = 7, "挂账统计");
            // Closes the tab list and the left column.
            CloseNodes(builder, 2);

            OpenNode(builder, 450, "section", "category__right");
            // These are independent ifs, but tabId holds one value, so at most one panel renders.
            // The JavaScript callback writes the same field.
            if (tabId == 1)
            {
                RenderPayTab(builder);
            }
            if (tabId == 2)
            {
                RenderBusinessTab(builder);
            }
            if (tabId == 3)
            {
                RenderDishTab(builder);
            }
            if (tabId == 4)
            {
                RenderMemberTab(builder);
            }
            if (tabId == 5)
            {
                RenderTakeoutTab(builder);
            }
            if (tabId == 6)
            {
                RenderGroupCouponTab(builder);
            }
            if (tabId == 7)
            {
                RenderCreditTab(builder);
            }
            // Closes the right column and the category section.
            CloseNodes(builder, 2);
        }

        /// <summary>
        /// 收款统计
        /// </summary>
        private void RenderPayTab(RenderTreeBuilder builder)
        {
            // All five blocks read PayData. Each AddDataTable call shows the empty placeholder
            // instead of a table when its list is null or empty.
            var payData = DaySettlementResult.PayData;
            OpenPanel(builder, 1000, PanelHeaderMarkup("收款统计"));

            // 收款汇总统计
            OpenStatistics(builder, 1010, StatisticsTitleMarkup("收款汇总统计", "(含营业收款、会员收款、挂账还款收款、订金收款、礼品卡收款)"), "statistics-info__content");
            // Five header columns match the five cells returned for each summary row.
            AddDataTable(builder, 1020, payData.PayRecordSummarys, TableHeadMarkup("结算方式名称", "笔/张数", "收款金额", "优惠金额", "实收金额"),
                x => new object[] { x.PaymentAccountTypeName, x.OrderCount, x.OriginAmount, x.PromoAmount, x.IncomeAmount });
            CloseNodes(builder, 2);

            // 收款场景统计
            OpenStatistics(builder, 1050, StatisticsTitleMarkup("收款场景统计"), "statistics-info__content");
            // Uses the delegate overload because this header contains Popover components. Each row
            // has 11 cells: 1 name column plus 5 groups of count and amount.
            AddDataTable(builder, 1060, payData.PaySceneStatistics, RenderPaySceneHead,
                x => new object[]
                {
                    x.PaymentAccountTypeName,
                    x.BusinessPay.OrderCount, x.BusinessPay.IncomeAmount,
                    x.MemberPay.OrderCount, x.MemberPay.IncomeAmount,
                    x.CreditRepayment.OrderCount, x.CreditRepayment.IncomeAmount,
                    x.DepositPay.OrderCount, x.DepositPay.IncomeAmount,
                    x.GiftCardPay.OrderCount, x.GiftCardPay.IncomeAmount
                });
            CloseNodes(builder, 2);

            // 会员收款组成
            OpenStatistics(builder, 1090, StatisticsTitleMarkup("会员收款组成"), "statistics-info__content");
            // Two-row header: the name spans both rows and three groups span two columns each.
            // CountAmountHeadMarkup(3) then adds six sub-columns, giving 1 + 6 = 7 columns for the
            // 7 cells.
            AddDataTable(builder, 1100, payData.MemberPayComposes,
                $"<thead {CssScope}><tr {CssScope}>{RowHeaderMarkup("结算方式名称")}{GroupHeaderMarkup("充值收款")}{GroupHeaderMarkup("付费权益卡")}{GroupHeaderMarkup("付费券包收款")}</tr><tr {CssScope}>{CountAmountHeadMarkup(3)}</tr></thead>",
                x => new object[]
                {
                    x.PaymentAccountTypeName,
                    x.MemberRecharge.OrderCount, x.MemberRecharge.IncomeAmount,
                    x.EquitiesCard.OrderCount, x.EquitiesCard.IncomeAmount,
                    x.CouponPackage.OrderCount, x.CouponPackage.IncomeAmount
                });
            CloseNodes(builder, 2);

            // 跨天反结账
            OpenStatistics(builder, 1130, StatisticsTitleMarkup("跨天反结账", "(门店未开启“反结账订单归属原营业日期”，下方显示的收/退款数据未纳入本次日结总收款统计中)"), "statistics-info__content");
            // Per the block's description, these amounts are not part of this settlement's total.
            // Rows show the source business date, order count and difference.
            AddDataTable(builder, 1140, payData.CrossDayRepaymentViewModels, TableHeadMarkup("原营业日期", "订单笔数", "差额"),
                x => new object[] { x.SourceBusinessDate, x.OrderNum, x.DiffAmount });
            CloseNodes(builder, 2);

            // 卡余额调整
            OpenStatistics(builder, 1170, StatisticsTitleMarkup("卡余额调整"), "statistics-info__content");
            // BusinessType is an enum and is shown through GetDescription. The other four cells
            // are taken as they are.
            AddDataTable(builder, 1180, payData.MemberBalanceChange, TableHeadMarkup("调整类型", "调整笔数", "本金金额", "赠送金额", "合计金额"),
                x => new object[] { EnumExtend.GetDescription(x.BusinessType), x.BillCount, x.SelfAmount, x.GiveAmount, x.TotalAmount });
            CloseNodes(builder, 2);

            // Closes panel__content and the panel left open by OpenPanel.
            CloseNodes(builder, 2);
        }

        /// <summary>
        /// 收款场景统计表头
        /// </summary>
        private static void RenderPaySceneHead(RenderTreeBuilder builder)
        {
            // Called by AddDataTable as its header callback, inside the table element. The first
            // row has the name spanning two rows and five two-column groups; the second row has
            // five count/amount pairs.
            OpenNode(builder, 1, "thead");
            OpenNode(builder, 4, "tr");
            builder.AddMarkupContent(7, RowHeaderMarkup("结算方式名称") + GroupHeaderMarkup("营业收款"));
            // AddTipHeader uses sequences 8 to 17 here, with its Popover at 14 to 17, so the next
            // markup starts at 20. The second call likewise takes 21 to 30 before 33.
            AddTipHeader(builder, 8, "会员收款", "包含：充值，付费权益卡，付费券包，实体卡收款");
            // This is the same cell shape as GroupHeaderMarkup, written out by hand so that the
            // title sits inside a span.
            builder.AddMarkupContent(20, $"<th rowspan=\"1\" colspan=\"2\" class=\"m-table__th--border-bottom\" {CssScope}><span {CssScope}>挂账还款收款</span></th>");
            AddTipHeader(builder, 21, "订金收款", "不包含消费订单中收取的订金/押金");
            builder.AddMarkupContent(33, GroupHeaderMarkup("礼品卡收款"));
            builder.CloseElement();
            // CountAmountHeadMarkup(5) yields ten header cells, one count/amount pair under each
            // group above.
            builder.AddMarkupContent(34, $"<tr {CssScope}>{CountAmountHeadMarkup(5)}</tr>");
            builder.CloseElement();
        }

        /// <summary>
        /// 营业统计
        /// </summary>
        private void RenderBusinessTab(RenderTreeBuilder builder)
        {
            // Every block in this panel reads from BusinessData.
            var businessData = DaySettlementResult.BusinessData;
            OpenPanel(builder, 2000, PanelHeaderMarkup("营业统计", "(店内堂食、外卖及外带等营业收入)"));

            // 营业收入概览
            OpenStatistics(builder, 2010, StatisticsTitleMarkup("营业收入概览"), "statistics-info__content");
            OpenNode(builder, 2020, "div", "statistics-amount-area");
            OpenNode(builder, 2023, "div", "statistics-amount-area__left");
            OpenNode(builder, 2026, "div", "summary");
            // The three fields are laid out as income = turnover - discount using literal operator
            // divs. The values come straight from Summary and are not computed here.
            AddSummaryField(builder, 2030, businessData.Summary.IncomeAmount, "营业收入(元)");
            builder.AddMarkupContent(2040, "<div class=\"summary__operator\" b-2lmiq1utfv>=</div>");
            AddSummaryField(builder, 2041, businessData.Summary.OriginAmount, "营业额(元)");
            builder.AddMarkupContent(2050, "<div class=\"summary__operator\" b-2lmiq1utfv>-</div>");
            AddSummaryField(builder, 2051, businessData.Summary.PromoAmount, "优惠金额(元)");
            // Closes the summary and the left area.
            CloseNodes(builder, 2);
            OpenNode(builder, 2060, "div", "statistics-amount-area__right");
            OpenNode(builder, 2063, "div", "other-info");
            OpenNode(builder, 2066, "div", "other-info__row");
            builder.AddMarkupContent(2069, "<div class=\"other-info__text\" b-2lmiq1utfv>订单数</div>");
            AddTextNode(builder, 2070, "div", "other-info__amount", businessData.Summary.OrderCount);
            // The first CloseNodes(3) closes the row, other-info and the right area. The second
            // closes the amount area, then the statistics content and block.
            CloseNodes(builder, 3);
            CloseNodes(builder, 3);

            // This grid stays open through the order-source and promotion items and is closed by
            // the CloseNodes(6) after the promotion list.
            OpenNode(builder, 2080, "div", "layout-grid-column layout-grid-column--col-auto");

            // 订单来源营业统计
            OpenNode(builder, 2083, "div", "layout-grid-column__item");
            // An empty string desc still emits the description span, unlike a null desc.
            OpenStatistics(builder, 2086, StatisticsTitleMarkup("订单来源营业统计", ""), MaxHeightContentClass);
            AddDataTable(builder, 2100, businessData.OrderSourceStatistics, TableHeadMarkup("销售渠道", "单数", "营业收入", "营业额", "优惠金额"),
                x => new object[] { EnumExtend.GetDescription(x.OrderSource), x.OrderCount, x.IncomeAmount, x.OriginAmount, x.PromoAmount });
            // Closes the statistics content, the statistics block and the grid item.
            CloseNodes(builder, 3);

            // 营业优惠统计
            OpenNode(builder, 2130, "div", "layout-grid-column__item");
            OpenNode(builder, 2133, "div", "statistics-info");
            OpenNode(builder, 2136, "div", "statistics-info__title");
            builder.AddMarkupContent(2139, "<span class=\"statistics-info__title-text\" b-2lmiq1utfv>营业优惠统计</span>");
            OpenNode(builder, 2140, "div", "business-discount-total");
            builder.AddMarkupContent(2143, "<span class=\"business-discount-total__text\" b-2lmiq1utfv>优惠总额</span> ");
            AddTextNode(builder, 2144, "span", "business-discount-total__amount b-cn-money", businessData.BusinessPromo.TotalPromoAmount);
            // Closes the total container and the title row.
            CloseNodes(builder, 2);
            OpenNode(builder, 2150, "div", MaxHeightContentClass);
            OpenNode(builder, 2153, "div", "business-discount");
            OpenNode(builder, 2156, "div", "business-discount__content");
            // A null or empty promo type list falls through to the empty placeholder inside the
            // content div.
            if (businessData.BusinessPromo.PromoTypeList?.Count > 0)
            {
                OpenNode(builder, 2160, "div", "layout-grid-column layout-grid-column--col-auto");
                // Each promo type becomes its own field table: a header row with the type name and
                // amount, then each group's row followed by that group's detail rows.
                foreach (var promoType in businessData.BusinessPromo.PromoTypeList)
                {
                    OpenNode(builder, 2163, "div", "field-table field-table--col-auto");
                    OpenNode(builder, 2166, "div", "field-table__thead");
                    OpenNode(builder, 2169, "div", "field-table__tr");
                    AddTextNode(builder, 2172, "div", "field-table__th", promoType.PromoTypeName);
                    AddMoneyNode(builder, 2176, "field-table__th", promoType.PromoTypeAmount);
                    CloseNodes(builder, 2);
                    OpenNode(builder, 2185, "div", "field-table__tbody j-mouse-y-scroll j-wheel-y-scroll");
                    foreach (var group in promoType.GroupList)
                    {
                        // Group rows use the plain cell class. Detail rows below add the tree
                        // class, and that class is the only difference between the two.
                        AddPromoRow(builder, 2190, "field-table__td", group.GroupName, group.GroupAmount);
                        foreach (var detail in group.Details)
                        {
                            AddPromoRow(builder, 2210, "field-table__td tree", detail.PromoName, detail.PromoAmount);
                        }
                    }
                    // Closes the tbody and the field table of this promo type.
                    CloseNodes(builder, 2);
                }
                // Closes the inner grid that holds the promo type tables.
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(2230, EmptyMarkup);
            }
            // Closes content, business-discount, the max-height box, the statistics block and the
            // grid item, and also the outer grid opened at 2080.
            CloseNodes(builder, 6);

            // 营业关键指标
            OpenStatistics(builder, 2240, StatisticsTitleMarkup("营业关键指标"), "statistics-info__content");
            OpenNode(builder, 2250, "div", "horizontal-tab");
            // The first tab row lists every metrics type. Clicking one stores its id in
            // metricsTypeId, which starts at 1.
            foreach (var metricsType in businessData.BusinessMetricsTypes)
            {
                AddTabItem(builder, 2253, "horizontal-tab__item ", metricsType.MetricsTypeId == metricsTypeId, () => metricsTypeId = metricsType.MetricsTypeId, metricsType.MetricsTypeName);
            }
            builder.CloseElement();
            OpenNode(builder, 2260, "div", "horizontal-tab");
            foreach (var metricsType in businessData.BusinessMetricsTypes)
            {
                // A second tab row appears only for the selected type, and only when it has no
                // direct details but does have take types. metricsTakeTypeId starts at 0 and keeps
                // its value when the outer type changes.
                if (metricsType.MetricsTypeId == metricsTypeId && metricsType.Detials.Count <= 0 && metricsType.TakeTypeList?.Count > 0)
                {
                    foreach (var takeType in metricsType.TakeTypeList)
                    {
                        AddTabItem(builder, 2263, "horizontal-tab__item ", takeType.MetricsTakeTypeId == metricsTakeTypeId, () => metricsTakeTypeId = takeType.MetricsTakeTypeId, takeType.MetricsTakeTypeName);
                    }
                }
            }
            builder.CloseElement();
            OpenNode(builder, 2270, "div", "field-show field-show--col-5");
            // For the selected type, direct details take precedence and render with a wrapped
            // value. Otherwise the details of the selected take type render as bare text. For
            // example, a type with 3 direct details shows those 3 and ignores its take types.
            foreach (var metricsType in businessData.BusinessMetricsTypes)
            {
                if (metricsType.MetricsTypeId != metricsTypeId)
                {
                    continue;
                }
                if (metricsType.Detials.Count > 0)
                {
                    foreach (var detail in metricsType.Detials)
                    {
                        AddMetricsItem(builder, 2273, detail.MetricsName, detail.MetricsDesc, detail.MetricsData, true);
                    }
                    continue;
                }
                if (metricsType.TakeTypeList?.Count > 0)
                {
                    foreach (var takeType in metricsType.TakeTypeList)
                    {
                        if (takeType.MetricsTakeTypeId == metricsTakeTypeId && takeType.Detials?.Count > 0)
                        {
                            foreach (var detail in takeType.Detials)
                            {
                                AddMetricsItem(builder, 2300, detail.MetricsName, detail.MetricsDesc, detail.MetricsData, false);
                            }
                        }
                    }
                }
            }
            // Closes field-show, then the statistics content and block.
            CloseNodes(builder, 3);

            OpenNode(builder, 2330, "div", "layout-grid-column layout-grid-column--col-auto");

            // 敏感操作
            OpenNode(builder, 2333, "div", "layout-grid-column__item");
            OpenNode(builder, 2336, "div", "statistics-info");
            builder.AddMarkupContent(2339, StatisticsTitleMarkup("敏感操作"));
            // All exception groups are flattened into one list, so group boundaries are not shown.
            // Groups with 2 and 3 details give 5 rows.
            var exceptionDetails = businessData.BusinessExceptions.SelectMany(x => x.Details).ToList();
            // An empty list shows the placeholder inside the block instead of a field table.
            if (exceptionDetails.Count > 0)
            {
                OpenNode(builder, 2340, "div", MaxHeightContentClass);
                AddFieldTable(builder, 2350, exceptionDetails, new[] { "操作类型", "数量", "金额" },
                    x => new object[] { x.ExceptionTypeName, x.Count, x.Amount });
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(2390, EmptyMarkup);
            }
            // Closes the statistics block and the grid item.
            CloseNodes(builder, 2);

            // 订金/押金统计
            OpenNode(builder, 2400, "div", "layout-grid-column__item");
            OpenStatistics(builder, 2403, StatisticsTitleMarkup("订金/押金统计"), MaxHeightContentClass);
            // AddFieldTable draws its own placeholder when DepositStatistics is null or empty.
            AddFieldTable(builder, 2410, businessData.DepositStatistics, new[] { "类型", "笔数", "金额" },
                x => new object[] { EnumExtend.GetDescription(x.DepositOperationType), x.OrderCount, x.Amount });
            // Closes the statistics content, the statistics block and the grid item.
            CloseNodes(builder, 3);

            // Closes the grid opened at 2330.
            builder.CloseElement();
            // Closes panel__content and the panel.
            CloseNodes(builder, 2);
        }

        /// <summary>
        /// 菜品统计
        /// </summary>
        private void RenderDishTab(RenderTreeBuilder builder)
        {
            var saleDishData = DaySettlementResult.SaleDishData;
            OpenPanel(builder, 3000, PanelHeaderMarkup("菜品统计"));

            OpenStatistics(builder, 3010, StatisticsTitleMarkup("菜品统计"), "statistics-info__content");
            OpenNode(builder, 3020, "div", "horizontal-tab");
            AddTabItem(builder, 3023, "horizontal-tab__item ", dishType == 0, () => dishType = 0, "菜品大类统计");
            AddTabItem(builder, 3030, "horizontal-tab__item ", dishType == 1, () => dishType = 1, "菜品小类统计");
            AddTabItem(builder, 3037, "horizontal-tab__item ", dishType == 2, () => dishType = 2, "出品部门统计");
            AddTabItem(builder, 3044, "horizontal-tab__item ", dishType == 3, () => dishType = 3, "菜品统计");
            AddTabItem(builder, 3051, "horizontal-tab__item ", dishType == 4, () => dishType = 4, "菜品统计(按规格)");
            builder.CloseElement();
            // Maps dishType to the list to show. For example, 3 picks DishSummary; 0 and any value
            // not listed fall to DishBigTypeSummary.
            var dishStatistics = dishType switch
            {
                1 => saleDishData.DishTypeSummary,
                2 => saleDishData.DepartmentSummary,
                3 => saleDishData.DishSummary,
                4 => saleDishData.DishSpecSummary,
                _ => saleDishData.DishBigTypeSummary
            };
            // All five lists share one row shape, so one header and one cell selector serve every
            // sub-tab.
            AddDataTable(builder, 3060, dishStatistics, TableHeadMarkup("名称", "销售数量", "销售金额", "优惠金额", "实收金额"),
                x => new object[] { x.Name, x.SaleNum, x.SaleAmount, x.PromoAmount, x.SaleIncome });
            CloseNodes(builder, 2);

            OpenNode(builder, 3100, "div", "layout-grid-column layout-grid-column--col-auto");

            // 退菜统计
            OpenNode(builder, 3103, "div", "layout-grid-column__item");
            OpenStatistics(builder, 3106, StatisticsTitleMarkup("退菜统计"), MaxHeightContentClass);
            // The total row is added inside the tbody after the data rows and sums ReturnNum and
            // ReturnAmount over the same list, so returns of 2 and 1 show 3. With an empty list,
            // neither table nor total row appears.
            AddFieldTable(builder, 3120, saleDishData.DishReturnSummary, new[] { "菜品名称", "退菜数量", "退菜金额" },
                x => new object[] { x.DishName, x.ReturnNum, x.ReturnAmount },
                total => AddFieldTableTotalRow(total, 3140, saleDishData.DishReturnSummary.Sum(x => x.ReturnNum), saleDishData.DishReturnSummary.Sum(x => x.ReturnAmount)));
            CloseNodes(builder, 3);

            // 赠菜统计
            OpenNode(builder, 3200, "div", "layout-grid-column__item");
            OpenStatistics(builder, 3203, StatisticsTitleMarkup("赠菜统计"), MaxHeightContentClass);
            // This works like the return table, with the total summing GiveNum and GiveAmount. Its
            // sequences 3220 to 3257 stay below the next block at 3300.
            AddFieldTable(builder, 3220, saleDishData.DishGiveSummary, new[] { "菜品名称", "赠菜数量", "赠菜金额" },
                x => new object[] { x.DishName, x.GiveNum, x.GiveAmount },
                total => AddFieldTableTotalRow(total, 3240, saleDishData.DishGiveSummary.Sum(x => x.GiveNum), saleDishData.DishGiveSummary.Sum(x => x.GiveAmount)));
            CloseNodes(builder, 3);

            builder.CloseElement();
            CloseNodes(builder, 2);
        }

        /// <summary>
        /// 会员统计
        /// </summary>
        private void RenderMemberTab(RenderTreeBuilder builder)
        {
            var memberData = DaySettlementResult.MemberData;
            OpenPanel(builder, 4000, PanelHeaderMarkup("会员统计", "(截至当前日结统计范围“结束时间”所统计的数据)"));

            OpenStatistics(builder, 4010, StatisticsTitleMarkup("会员数据概要"), "statistics-info__content");
            OpenNode(builder, 4020, "div", "field-show field-show--col-auto");
            // AddFieldShowItem wraps the value in a span by default. Money values get the
            // b-cn-money class, counts get no class.
            AddFieldShowItem(builder, 4023, "新增会员数", memberData.MemberSummary.NewMemberCount, null);
            AddFieldShowItem(builder, 4035, "累计会员数", memberData.MemberSummary.MemberCount, null);
            AddFieldShowItem(builder, 4047, "充值总额(本金+赠送)", memberData.MemberSummary.RechargeAmount, "b-cn-money");
            AddFieldShowItem(builder, 4059, "卡余额消费总额(元)", memberData.MemberSummary.ConsumptionAmount, "b-cn-money");
            AddFieldShowItem(builder, 4071, "门店剩余卡余额(元)", memberData.MemberSummary.RechargeBalance, "b-cn-money");
            builder.CloseElement();

            // member-statistics is opened inside the statistics content block. It is closed
            // together with that block and the panel by the CloseNodes(5) at the end.
            OpenNode(builder, 4090, "div", "member-statistics");

            // OpenMemberCategory leaves two elements open, so each category ends with
            // CloseNodes(2).
            OpenMemberCategory(builder, 4093, "会员数统计");
            // isMoney false renders the value as a plain text div; true routes it through
            // AddMoneyNode.
            AddMemberCategoryItem(builder, 4100, "累计会员数", memberData.MemberCount.TotalMemberCount, false);
            AddMemberCategoryItem(builder, 4112, "新增会员数", memberData.MemberCount.NewMemberCount, false);
            AddMemberCategoryItem(builder, 4124, "累计充值会员数", memberData.MemberCount.TotalRechargeMemberCount, false);
            AddMemberCategoryItem(builder, 4136, "新增充值会员数", memberData.MemberCount.NewRechargeMemberCount, false);
            CloseNodes(builder, 2);

            OpenMemberCategory(builder, 4150, "充值数据统计");
            AddMemberCategoryItem(builder, 4157, "充值总额", memberData.MemberRecharge.RechargeAmount, true);
            AddMemberCategoryItem(builder, 4169, "充值本金", memberData.MemberRecharge.SelfAmount, true);
            AddMemberCategoryItem(builder, 4181, "充值赠送", memberData.MemberRecharge.GiveAmount, true);
            CloseNodes(builder, 2);

            OpenMemberCategory(builder, 4200, "卡余额消费统计");
            AddMemberCategoryItem(builder, 4207, "消费总额", memberData.MemberConsumption.RechargeAmount, true);
            AddMemberCategoryItem(builder, 4219, "消费本金", memberData.MemberConsumption.SelfAmount, true);
            AddMemberCategoryItem(builder, 4231, "消费赠送", memberData.MemberConsumption.GiveAmount, true);
            CloseNodes(builder, 2);

            OpenMemberCategory(builder, 4250, "门店剩余卡余额统计");
            AddMemberCategoryItem(builder, 4257, "剩余总额", memberData.MemberBalance.RechargeAmount, true);
            AddMemberCategoryItem(builder, 4269, "剩余本金", memberData.MemberBalance.SelfAmount, true);
            AddMemberCategoryItem(builder, 4281, "剩余赠送", memberData.MemberBalance.GiveAmount, true);
            CloseNodes(builder, 2);

            // Closes member-statistics, the statistics content and block, panel__content and the
            // panel.
            CloseNodes(builder, 5);
        }

        /// <summary>
        /// 外卖统计
        /// </summary>
        private void RenderTakeoutTab(RenderTreeBuilder builder)
        {
            OpenPanel(builder, 5000, PanelHeaderMarkup("外卖统计"));
            OpenStatistics(builder, 5010, StatisticsTitleMarkup("第三方外卖统计", "（商家实收=顾客实付金额-配送费-平台服务费-商家活动优惠）"), "statistics-info__content");
            // The header has three row-spanning columns, a four-column discount group whose
            // sub-headers sit in the second row, then five more row-spanning columns: 3 + 4 + 5 =
            // 12 columns.
            var headMarkup = $"<thead {CssScope}><tr {CssScope}>"
                + RowHeaderMarkup("第三方外卖平台名称") + RowHeaderMarkup("有效单数") + RowHeaderMarkup("商品金额")
                + GroupHeaderMarkup("优惠金额", 4)
                + RowHeaderMarkup("配送费") + RowHeaderMarkup("顾客实付金额") + RowHeaderMarkup("平台服务费") + RowHeaderMarkup("商家活动优惠") + RowHeaderMarkup("商家实收金额")
                + $"</tr><tr {CssScope}><th {CssScope}>平台补贴</th><th {CssScope}>配送费支出</th><th {CssScope}>其他优惠</th><th class=\"m-table__th--border-right\" {CssScope}>合计优惠</th></tr></thead>";
            // Twelve cells per row, in the same left-to-right order as the header's leaf columns.
            AddDataTable(builder, 5020, DaySettlementResult.ThirdTakeoutOrderDatas, headMarkup,
                x => new object[]
                {
                    EnumExtend.GetDescription(x.OrderSource), x.OrderCount, x.DishAmount,
                    x.PlatformActivityPromoAmount, x.MerchantDeliveryPromoAmount, x.MerchantOtherPromoAmount, x.TotalPromoAmount,
                    x.DeliveryFeeAmount, x.TotalAmount, x.PlatformCommissionAmount, x.MerchantActivityPromoAmount, x.MerchantIncomeAmount
                });
            // Closes the statistics content and block, then panel__content and the panel.
            CloseNodes(builder, 4);
        }

        /// <summary>
        /// 团购统计
        /// </summary>
        private void RenderGroupCouponTab(RenderTreeBuilder builder)
        {
            OpenPanel(builder, 6000, PanelHeaderMarkup("团购统计"));
            OpenStatistics(builder, 6010, StatisticsTitleMarkup("团购统计"), "statistics-info__content");
            OpenNode(builder, 6020, "div", "horizontal-tab");
            // groupCoupon starts at 100, so this first tab is selected when the dialog opens. The
            // tab order is not the numeric order: 100, 101, 103, 102.
            AddTabItem(builder, 6023, "horizontal-tab__item ", groupCoupon == 100, () => groupCoupon = 100, "美团团购");
            AddTabItem(builder, 6030, "horizontal-tab__item ", groupCoupon == 101, () => groupCoupon = 101, "抖音团购");
            AddTabItem(builder, 6037, "horizontal-tab__item ", groupCoupon == 103, () => groupCoupon = 103, "淘宝闪购团购");
            AddTabItem(builder, 6044, "horizontal-tab__item ", groupCoupon == 102, () => groupCoupon = 102, "京东团购");
            builder.CloseElement();
            // Rows are filtered to those whose PaymentAccountType equals the selected tab's value.
            // No match leaves an empty list, which shows the placeholder.
            var groupCoupons = DaySettlementResult.GroupCouponDatas.Where(x => x.PaymentAccountType == groupCoupon).ToList();
            AddDataTable(builder, 6060, groupCoupons, TableHeadMarkup("团购项目", "消费单数", "核销张数", "核销金额", "优惠金额", "实收金额"),
                x => new object[] { x.CouponName, x.OrderCount, x.PayCount, x.OriginAmount, x.PromoAmount, x.IncomeAmount });
            // Closes the statistics content and block, then panel__content and the panel.
            CloseNodes(builder, 4);
        }

        /// <summary>
        /// 挂账统计
        /// </summary>
        private void RenderCreditTab(RenderTreeBuilder builder)
        {
            var creditData = DaySettlementResult.CreditData;
            OpenPanel(builder, 7000, PanelHeaderMarkup("挂账统计"));

            OpenStatistics(builder, 7010, StatisticsTitleMarkup("挂账数据概要"), "statistics-info__content");
            OpenNode(builder, 7020, "div", "field-show field-show--col-auto");
            // The two count fields pass wrapValue false, so they render as bare text in the value
            // div, while the money fields keep the span.
            AddFieldShowItem(builder, 7023, "本店新增客户数", creditData.CreditSummaryData.NewCreditCustomerCount, null, false);
            AddFieldShowItem(builder, 7035, "本店累计客户数", creditData.CreditSummaryData.CreditCustomerCount, null, false);
            AddFieldShowItem(builder, 7047, "挂账消费金额", creditData.CreditSummaryData.CreditAmount, "b-cn-money");
            AddFieldShowItem(builder, 7059, "挂账还款金额", creditData.CreditSummaryData.CreditRepaymentAmount, "b-cn-money");
            // Closes field-show, then the statistics content and block.
            CloseNodes(builder, 3);

            OpenStatistics(builder, 7080, StatisticsTitleMarkup("客户挂账与还款统计"), "statistics-info__content");
            // The customer source column is a fixed literal for every row, not a field of the row.
            AddDataTable(builder, 7090, creditData.CreditOrderDataList, TableHeadMarkup("客户名称", "消费单数", "挂账金额", "还款金额", "剩余可挂账金额", "客户来源"),
                x => new object[] { x.CreditCustomerName, x.OrderCount, x.CreditAmount, x.CreditRepaymentAmount, x.RemainingCreditAmount, "门店" });
            // Closes the statistics content and block, then panel__content and the panel.
            CloseNodes(builder, 4);
        }

        /// <summary>
        /// 底部提示及按钮
        /// </summary>
        private void RenderFooter(RenderTreeBuilder builder)
        {
            OpenNode(builder, 8000, "footer", "page__footer");
            builder.AddMarkupContent(8003, "<div class=\"bottom-tips\" b-2lmiq1utfv><p class=\"bottom-tips__item\" b-2lmiq1utfv>1、日结后如果营业日内仍然有新结账订单，请重新日结</p> <p class=\"bottom-tips__item\" b-2lmiq1utfv>2、日结仅统计营业日内的数据，因团购平台、外卖平台数据仍然存在更新的情况，如日结数据与营业概况数据不一致时请重新日结</p></div>");
            // A saved settlement gets only a Print button; an unsaved preview gets only the
            // Confirm button, which submits. This is the same DaySettlementId > 0 test that
            // LoadData uses.
            if (DaySettlementId > 0)
            {
                OpenNode(builder, 8004, "button", "m-btn m-btn--primary m-btn--lg");
                builder.AddAttribute(8007, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickPrint));
                builder.AddContent(8008, "打印");
                builder.CloseElement();
            }
            else
            {
                OpenNode(builder, 8010, "button", "m-btn m-btn--primary m-btn--lg");
                builder.AddAttribute(8013, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickConfirm));
                builder.AddContent(8014, "确认日结");
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        #region 渲染辅助

        /// <summary>
        /// 打开带样式隔离的元素
        /// </summary>
        private static void OpenNode(RenderTreeBuilder builder, int sequence, string elementName, string cssClass = null)
        {
            // Each call reserves three sequence numbers: seq for the element, seq+1 for the class
            // and seq+2 for the scope attribute. The slot at seq+1 stays reserved even when the
            // class is skipped.
            builder.OpenElement(sequence, elementName);
            if (cssClass != null)
            {
                // A null class omits the attribute, while an empty string would still write an
                // empty class attribute.
                builder.AddAttribute(sequence + 1, "class", cssClass);
            }
            // The scope is added through the name-only AddAttribute overload, the same bare
            // attribute written into the literal markup strings.
            builder.AddAttribute(sequence + 2, CssScope);
        }

        /// <summary>
        /// 关闭多个元素
        /// </summary>
        private static void CloseNodes(RenderTreeBuilder builder, int count)
        {
            // Zero or a negative count closes nothing. A caller must close exactly the elements it
            // left open, or later content lands in the wrong parent.
            for (var i = 0; i < count; i++)
            {
                builder.CloseElement();
            }
        }

        /// <summary>
        /// 文本元素
        /// </summary>
        private static void AddTextNode(RenderTreeBuilder builder, int sequence, string elementName, string cssClass, object value)
        {
            OpenNode(builder, sequence, elementName, cssClass);
            // Content at seq+3 follows OpenNode's three slots, so a text node spans seq to seq+3.
            // For example, 107 to 110, and the next call starts at 111.
            builder.AddContent(sequence + 3, value);
            builder.CloseElement();
        }

        /// <summary>
        /// 金额元素
        /// </summary>
        private static void AddMoneyNode(RenderTreeBuilder builder, int sequence, string cssClass, object value)
        {
            OpenNode(builder, sequence, "div", cssClass);
            // The value sits in a span with the b-cn-money class inside a div with cssClass.
            // Sequences run from seq to seq+6.
            AddTextNode(builder, sequence + 3, "span", "b-cn-money", value);
            builder.CloseElement();
        }

        /// <summary>
        /// 切换项
        /// </summary>
        private void AddTabItem(RenderTreeBuilder builder, int sequence, string cssClass, bool selected, Action onClick, string text)
        {
            // Unlike OpenNode, the class is always written, with no null check.
            builder.OpenElement(sequence, "div");
            // Passing this as the receiver makes Blazor re-render the component after onClick
            // runs, which is why the tab lambdas only assign a field.
            builder.AddAttribute(sequence + 1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            // Callers pass a class ending in a space, so selection appends selected as a second
            // class, giving "horizontal-tab__item selected". An unselected tab keeps only the
            // trailing space.
            builder.AddAttribute(sequence + 2, "class", cssClass + (selected ? "selected" : ""));
            builder.AddAttribute(sequence + 3, CssScope);
            builder.AddContent(sequence + 4, text);
            builder.CloseElement();
        }

        /// <summary>
        /// 问号提示
        /// </summary>
        private static void AddQuestionTip(RenderTreeBuilder builder, int sequence, string content)
        {
            // Uses BootstrapBlazor's Popover, placed to the right, with the tip text as Content
            // and the question icon as the trigger. It takes sequences seq to seq+3.
            builder.OpenComponent<BootstrapBlazor.Components.Popover>(sequence);
            builder.AddComponentParameter(sequence + 1, "Placement", BootstrapBlazor.Components.Placement.Right);
            builder.AddComponentParameter(sequence + 2, "Content", content);
            // The child fragment renders with its own builder, so its sequence 0 does not clash
            // with the outer numbering.
            builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(tipBuilder => tipBuilder.AddMarkupContent(0, QuestionIconMarkup)));
            builder.CloseComponent();
        }

        /// <summary>
        /// 带提示的分组表头
        /// </summary>
        private static void AddTipHeader(RenderTreeBuilder builder, int sequence, string title, string tip)
        {
            // Header cell spanning one row and two columns, holding the title span followed by the
            // question tip. It takes sequences seq to seq+9.
            OpenNode(builder, sequence, "th", "m-table__th--border-bottom");
            builder.AddAttribute(sequence + 3, "rowspan", "1");
            builder.AddAttribute(sequence + 4, "colspan", "2");
            builder.AddMarkupContent(sequence + 5, $"<span {CssScope}>{title}</span> ");
            AddQuestionTip(builder, sequence + 6, tip);
            builder.CloseElement();
        }

        /// <summary>
        /// 面板（打开 panel 与 panel__content）
        /// </summary>
        private static void OpenPanel(RenderTreeBuilder builder, int sequence, string headerMarkup)
        {
            OpenNode(builder, sequence, "div", "panel");
            // Header markup goes at seq+3 and the content div at seq+4 to seq+6. Both the panel
            // and its content stay open for the caller to close.
            builder.AddMarkupContent(sequence + 3, headerMarkup);
            OpenNode(builder, sequence + 4, "div", "panel__content");
        }

        /// <summary>
        /// 统计块（打开 statistics-info 与内容区）
        /// </summary>
        private static void OpenStatistics(RenderTreeBuilder builder, int sequence, string titleMarkup, string contentClass)
        {
            OpenNode(builder, sequence, "div", "statistics-info");
            // Like OpenPanel: the block and its content div stay open, and the caller passes the
            // content class, either plain or max-height.
            builder.AddMarkupContent(sequence + 3, titleMarkup);
            OpenNode(builder, sequence + 4, "div", contentClass);
        }

        /// <summary>
        /// Builds the panel header markup. A null desc omits the description div, while an empty
        /// string still emits an empty one.
        /// </summary>
        private static string PanelHeaderMarkup(string title, string desc = null)
        {
            var descMarkup = desc == null ? "" : $" <div class=\"panel__desc\" {CssScope}>{desc}</div>";
            return $"<div class=\"panel__header\" {CssScope}><div class=\"panel__title\" {CssScope}>{title}</div>{descMarkup}</div>";
        }

        /// <summary>
        /// Same null rule as PanelHeaderMarkup: only a null desc drops the description span.
        /// </summary>
        private static string StatisticsTitleMarkup(string title, string desc = null)
        {
            var descMarkup = desc == null ? "" : $" <span class=\"statistics-info__title-desc\" {CssScope}>{desc}</span>";
            return $"<div class=\"statistics-info__title\" {CssScope}><span class=\"statistics-info__title-text\" {CssScope}>{title}</span>{descMarkup}</div>";
        }

        /// <summary>
        /// Emits one header cell per column name inside a single row, all carrying the scope
        /// attribute. For example, two names give a head with one row of two cells.
        /// </summary>
        private static string TableHeadMarkup(params string[] columns)
        {
            return $"<thead {CssScope}><tr {CssScope}>{string.Concat(columns.Select(c => $"<th {CssScope}>{c}</th>"))}</tr></thead>";
        }

        /// <summary>
        /// Div-based counterpart of TableHeadMarkup for field tables: one head div, one row div and
        /// one cell div per column.
        /// </summary>
        private static string FieldTableHeadMarkup(params string[] columns)
        {
            return $"<div class=\"field-table__thead\" {CssScope}><div class=\"field-table__tr\" {CssScope}>{string.Concat(columns.Select(c => $"<div class=\"field-table__th\" {CssScope}>{c}</div>"))}</div></div>";
        }

        /// <summary>
        /// Header cell spanning two rows, for columns with no sub-columns in a two-row header.
        /// </summary>
        private static string RowHeaderMarkup(string title)
        {
            return $"<th rowspan=\"2\" colspan=\"1\" {CssScope}>{title}</th>";
        }

        /// <summary>
        /// Header cell spanning one row and colspan columns (default 2); it is the top of a group
        /// whose sub-headers sit in the second row.
        /// </summary>
        private static string GroupHeaderMarkup(string title, int colspan = 2)
        {
            return $"<th rowspan=\"1\" colspan=\"{colspan}\" class=\"m-table__th--border-bottom\" {CssScope}>{title}</th>";
        }

        /// <summary>
        /// Repeats a count/amount header pair: groups = 3 yields six cells, and 0 yields an empty
        /// string.
        /// </summary>
        private static string CountAmountHeadMarkup(int groups)
        {
            return string.Concat(Enumerable.Repeat($"<th {CssScope}>笔数</th><th {CssScope}>金额</th>", groups));
        }

        /// <summary>
        /// 表格（无数据时显示占位）
        /// </summary>
        private static void AddDataTable<T>(RenderTreeBuilder builder, int sequence, ICollection<T> items, Action<RenderTreeBuilder> renderHead, Func<T, object[]> getCells)
        {
            // Null or empty items render only the placeholder at seq+20, with no table and no
            // header.
            if (items?.Count > 0)
            {
                OpenNode(builder, sequence, "div", "m-table m-table--h-100 j-mouse-x-scroll j-mouse-y-scroll");
                OpenNode(builder, sequence + 3, "table");
                // The header callback runs inside the table element. The string overload places
                // its markup at seq+6, between the table (seq+3 to +5) and the tbody (seq+10).
                renderHead(builder);
                OpenNode(builder, sequence + 10, "tbody");
                // Every row reuses seq+13 to seq+15 and every cell seq+16 to seq+19, as Blazor
                // allows for content repeated in a loop.
                foreach (var item in items)
                {
                    OpenNode(builder, sequence + 13, "tr");
                    // Cells follow the array order that getCells returns, so the header needs as
                    // many leaf columns as the array has entries.
                    foreach (var cell in getCells(item))
                    {
                        AddTextNode(builder, sequence + 16, "td", null, cell);
                    }
                    builder.CloseElement();
                }
                // Closes the tbody, the table and the wrapper div.
                CloseNodes(builder, 3);
            }
            else
            {
                builder.AddMarkupContent(sequence + 20, EmptyMarkup);
            }
        }

        private static void AddDataTable<T>(RenderTreeBuilder builder, int sequence, ICollection<T> items, string theadMarkup, Func<T, object[]> getCells)
        {
            // Turns fixed header markup into the delegate form used by the main overload, placing
            // it at seq+6.
            AddDataTable(builder, sequence, items, head => head.AddMarkupContent(sequence + 6, theadMarkup), getCells);
        }

        /// <summary>
        /// 字段表格（无数据时显示占位）
        /// </summary>
        private static void AddFieldTable<T>(RenderTreeBuilder builder, int sequence, ICollection<T> items, string[] columns, Func<T, object[]> getCells, Action<RenderTreeBuilder> renderTotal = null)
        {
            // Null or empty items show only the placeholder at seq+14.
            if (items?.Count > 0)
            {
                OpenNode(builder, sequence, "div", "field-table");
                // The column titles become a fixed markup header at seq+3, ahead of the scrolling
                // body.
                builder.AddMarkupContent(sequence + 3, FieldTableHeadMarkup(columns));
                OpenNode(builder, sequence + 4, "div", "field-table__tbody j-mouse-y-scroll j-wheel-y-scroll");
                foreach (var item in items)
                {
                    OpenNode(builder, sequence + 7, "div", "field-table__tr");
                    foreach (var cell in getCells(item))
                    {
                        // Each cell reuses seq+10 to seq+13 on every row.
                        AddTextNode(builder, sequence + 10, "div", "field-table__td", cell);
                    }
                    builder.CloseElement();
                }
                // The optional total row is added inside the tbody after the data rows, so it
                // scrolls with them.
                renderTotal?.Invoke(builder);
                // Closes the tbody and the field-table div.
                CloseNodes(builder, 2);
            }
            else
            {
                builder.AddMarkupContent(sequence + 14, EmptyMarkup);
            }
        }

        /// <summary>
        /// 字段表格合计行
        /// </summary>
        private static void AddFieldTableTotalRow(RenderTreeBuilder builder, int sequence, object totalNum, object totalAmount)
        {
            OpenNode(builder, sequence, "div", "field-table__tr");
            builder.AddMarkupContent(sequence + 3, "<div class=\"field-table__td\" b-2lmiq1utfv>合计</div>");
            OpenNode(builder, sequence + 4, "div", "field-table__td");
            // The count sits in a span inside a cell div, while the amount goes through
            // AddMoneyNode. The whole row spans seq to seq+17.
            AddTextNode(builder, sequence + 7, "span", null, totalNum);
            builder.CloseElement();
            AddMoneyNode(builder, sequence + 11, "field-table__td", totalAmount);
            builder.CloseElement();
        }

        /// <summary>
        /// 总收款项
        /// </summary>
        private static void AddTotalPayItem(RenderTreeBuilder builder, int sequence, string label, object amount)
        {
            OpenNode(builder, sequence, "div", "totalPay-info__item");
            builder.AddMarkupContent(sequence + 3, $"<div class=\"totalPay-info__item-label\" {CssScope}>{label}</div>");
            // The money node starts at seq+4, right after the label markup at seq+3.
            AddMoneyNode(builder, sequence + 4, "totalPay-info__item-value", amount);
            builder.CloseElement();
        }

        /// <summary>
        /// 营业收入概览项
        /// </summary>
        private static void AddSummaryField(RenderTreeBuilder builder, int sequence, object amount, string label)
        {
            OpenNode(builder, sequence, "div", "summary__field");
            // The amount comes before its label, so the number sits above its caption in the
            // summary field.
            AddTextNode(builder, sequence + 3, "div", "summary__amount b-cn-money", amount);
            builder.AddMarkupContent(sequence + 7, $"<div class=\"summary__label\" {CssScope}>{label}</div>");
            builder.CloseElement();
        }

        /// <summary>
        /// 营业优惠行
        /// </summary>
        private static void AddPromoRow(RenderTreeBuilder builder, int sequence, string nameCellClass, object name, object amount)
        {
            OpenNode(builder, sequence, "div", "field-table__tr");
            OpenNode(builder, sequence + 3, "div", nameCellClass);
            // nameCellClass adds tree for detail rows, which is the only difference from group
            // rows.
            AddTextNode(builder, sequence + 6, "div", null, name);
            builder.CloseElement();
            AddMoneyNode(builder, sequence + 10, "field-table__td", amount);
            builder.CloseElement();
        }

        /// <summary>
        /// 营业关键指标项
        /// </summary>
        private static void AddMetricsItem(RenderTreeBuilder builder, int sequence, string name, string desc, string data, bool wrapValue)
        {
            OpenNode(builder, sequence, "div", "field-show-item");
            OpenNode(builder, sequence + 3, "div", "field-show-item__label");
            AddTextNode(builder, sequence + 6, "span", null, name);
            // A null, empty or whitespace-only desc omits the question tip.
            if (!string.IsNullOrWhiteSpace(desc))
            {
                AddQuestionTip(builder, sequence + 10, desc);
            }
            builder.CloseElement();
            OpenNode(builder, sequence + 14, "div", "field-show-item__value");
            // wrapValue true puts data in a span; false adds it as bare text inside the value div.
            if (wrapValue)
            {
                AddTextNode(builder, sequence + 17, "span", null, data);
            }
            else
            {
                builder.AddContent(sequence + 21, data);
            }
            // Closes the value div and the item.
            CloseNodes(builder, 2);
        }

        /// <summary>
        /// 数据概要项
        /// </summary>
        private static void AddFieldShowItem(RenderTreeBuilder builder, int sequence, string label, object value, string valueClass, bool wrapValue = true)
        {
            OpenNode(builder, sequence, "div", "field-show-item");
            builder.AddMarkupContent(sequence + 3, $"<div class=\"field-show-item__label\" {CssScope}>{label}</div>");
            OpenNode(builder, sequence + 4, "div", "field-show-item__value");
            if (wrapValue)
            {
                // The optional valueClass, such as the money class, goes on the span, and a null
                // class leaves the span without one.
                AddTextNode(builder, sequence + 7, "span", valueClass, value);
            }
            else
            {
                // Bare text uses seq+11, clear of the span branch's seq+7 to seq+10.
                builder.AddContent(sequence + 11, value);
            }
            CloseNodes(builder, 2);
        }

        /// <summary>
        /// 会员统计分类（打开 member-category 与内容区）
        /// </summary>
        private static void OpenMemberCategory(RenderTreeBuilder builder, int sequence, string title)
        {
            OpenNode(builder, sequence, "div", "member-category");
            builder.AddMarkupContent(sequence + 3, $"<div class=\"member-category__title\" {CssScope}>{title}</div>");
            // Leaves both the category and its content div open; callers close them with
            // CloseNodes(2).
            OpenNode(builder, sequence + 4, "div", "member-category__content");
        }

        /// <summary>
        /// 会员统计分类项
        /// </summary>
        private static void AddMemberCategoryItem(RenderTreeBuilder builder, int sequence, string label, object value, bool isMoney)
        {
            OpenNode(builder, sequence, "div", "member-category__item");
            builder.AddMarkupContent(sequence + 3, $"<div class=\"member-category__label\" {CssScope}>{label}</div>");
            if (isMoney)
            {
                // Money values go through AddMoneyNode (a div with an inner money span); other
                // values become a plain text div with the same class.
                AddMoneyNode(builder, sequence + 4, "member-category__value", value);
            }
            else
            {
                AddTextNode(builder, sequence + 4, "div", "member-category__value", value);
            }
            builder.CloseElement();
        }

        #endregion

        #endregion


    }
}
