/*
 * Builds a point-of-sale day-settlement page by hand through RenderTreeBuilder. On init it reads
 * shop settings and the current business date from the data cache, then loads the settlement
 * result and the list of shifts (handovers) for that date. Rendering picks an offline or a main
 * layout from DaySettlementResult.IsOffline, and both layouts reuse the business-date and period
 * section. Buttons lead into dialog chains: confirming shows an offline warning and then the
 * full-screen settlement detail dialog, and each shift record leads to detail, offline,
 * unsettled-order or covert handover dialogs before the shift list is reloaded. The fields
 * handoverType, handovermode and daySettlementMode are shared by the loading and rendering
 * methods.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Web.WebView2.Core;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.Enums.DaySettlement;
using DALLALIN.RMS.Models.ViewModels.DaySettlement;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.DaySettlement;
using DALLALIN.RMS.POS.Pages.Handover;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection.Metadata.Ecma335;
using WebMouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;

namespace DALLALIN.RMS.POS.Pages.DaySettlement;

public class DaySettlementPage:BasePage
{
    /// <summary>
    /// Starts as the local clock time, but OnInitializedAsync replaces it with the cached business
    /// date before the first load. The date picker binds two-way to this field.
    /// </summary>
    private DateTime BusinessDate = DateTime.Now;
    /// <summary>
    /// Text for the "统计范围" row. LoadData builds it from the result's BeginTime and EndTime, so it
    /// stays empty until the first load finishes.
    /// </summary>
    private string statisticalPeriod = string.Empty;

    /// <summary>
    /// Starts as an empty instance so the first render has an object to read IsOffline and the
    /// counts from. LoadData replaces it with the service result.
    /// </summary>
    private Models.ViewModels.DaySettlement.DaySettlementResultViewModel DaySettlementResult { get; set; } = new Models.ViewModels.DaySettlement.DaySettlementResultViewModel();

    /// <summary>
    /// Created in OnInitializedAsync before LoadData runs. LoadData calls it directly, so any load
    /// before init would fail.
    /// </summary>
    private Business.Services.DaySettlement.DaySettlementService daySettlementService;

    /// <summary>
    /// Chooses the info section layout: UseReferData shows an editable business-date picker, and
    /// any other mode shows a fixed "按自然日统计" label.
    /// </summary>
    DaySettlementMode daySettlementMode = DaySettlementMode.UseReferData;

    /// <summary>
    /// Shift tab filter read by BuildHandoverRecords. 1 shows closed shifts, 2 shows open ones, and
    /// any other value shows all. The shown code only assigns 0, 1 or 2, through the tab clicks.
    /// </summary>
    int handoverType = 0;
    /// <summary>
    /// Copied from the shop config on init. BuildHandoverRecord shows shift amounts only when it
    /// equals 1; any other value shows a hidden icon instead.
    /// </summary>
    int handovermode = 2;

    /// <summary>
    /// Shifts with Id &gt; 0 for the loaded business date. The right-hand panel is rendered only
    /// when this list is non-empty.
    /// </summary>
    List<PosHandoverInfo> handoverInfos = new List<PosHandoverInfo>();

    /// <summary>
    /// The order matters. The config values, the service and BusinessDate must all be set before
    /// LoadData, because LoadData uses the service and the date.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await Invoke(async() =>
        {
            var shopConfig = DataCache.Instance.OnlineConfig;
            handovermode = shopConfig.HandoverMode;
            daySettlementMode = (DaySettlementMode)shopConfig.DaySettlementMode;
            daySettlementService = Business.Services.DaySettlement.DaySettlementService.CreateService();
            BusinessDate = Business.DataCache.Instance.CurrentBusinessDate;
            await LoadData();
        });

        await base.OnInitializedAsync();
    }


    /// <summary>
    /// Builds the shift list. If the current handover has HandoverType 1, every handover of its
    /// business date is fetched; otherwise the list holds only the current one. Records with Id 0,
    /// such as the placeholder made when no shift is open, are dropped. The filtered field list is
    /// then handed to GetHandoverOverview.
    /// </summary>
    private async Task GetHandoverInfoData()
    {
        // With no shift open the service answers null, which is read as an unsaved handover, Id 0.
        var currentHandoverInfo = await DALLALIN.RMS.Business.Services.Handover.HandoverService.GetCurrentHandoverAsync() ?? new PosHandoverInfo();
        // This local list shadows the field of the same name. The field is assigned only after the
        // Id filter below.
        List<PosHandoverInfo> handoverInfos = new List<PosHandoverInfo>();
        if (currentHandoverInfo.HandoverType == 1)
        {
            handoverInfos = await DALLALIN.RMS.Business.Services.Handover.HandoverService.FindHandoverByBusinessDateAsync(currentHandoverInfo.BusinessDate);
        }
        else
        {
            handoverInfos = new List<PosHandoverInfo>(1) { currentHandoverInfo };
        }
        // Stamps the current record with the present time before the overview call. When
        // HandoverType is not 1, this record is the one placed in the list.
        currentHandoverInfo.CloseHandoverTime = DateTime.Now;
        // Example: with no open shift, the placeholder has Id 0, so the list comes out empty and
        // BuildMainContent skips the shift panel.
        this.handoverInfos = handoverInfos.Where(x => x.Id > 0).ToList();
        await new DALLALIN.RMS.Business.Services.Handover.HandoverService().GetHandoverOverview(this.handoverInfos);
    }


    /// <summary>
    /// Fetches the settlement result for the BusinessDate field and passes the network flag along.
    /// It then replaces DaySettlementResult and reloads the shifts, all under the loading
    /// indicator. Afterwards it overwrites the operator on the result with the signed-in user and
    /// rebuilds the period text.
    /// </summary>
    private async Task LoadData(DateTime? time = null)
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // The date comes from the field, not from the method's parameter. A caller that
            // changes the date must therefore update BusinessDate first.
            var data = await daySettlementService.GetResultByBusinessDateAsync(BusinessDate, null, LocalData.IsNetOk);
            DaySettlementResult = data;
            await GetHandoverInfoData();
        }, "加载中，请稍候...", showLoadingTimer: 200);
        // These assignments run after the loading wrapper, so they apply to whichever result
        // object is current. BuildHandoverRecord compares OperatorId against each shift's opener
        // to choose its button text.
        DaySettlementResult.OperatorName = ServiceContext.Current.User.UserName;
        DaySettlementResult.OperatorId = ServiceContext.Current.User.StaffId;
        // Two timestamps in yyyy-MM-dd HH:mm:ss format joined by " 至 ".
        statisticalPeriod = DaySettlementResult.BeginTime.ToString("yyyy-MM-dd HH:mm:ss") + " 至 " + DaySettlementResult.EndTime.ToString("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// Picker callback. LoadData reads BusinessDate rather than the value argument, so the new date
    /// must reach the field through the ValueChanged binding. StateHasChanged then re-renders with
    /// the reloaded data.
    /// </summary>
    private async Task OnBusinessDateChange(DateTime value)
    {
        await LoadData(value);
        StateHasChanged();
    }

    /// <summary>
    /// 去交班
    /// </summary>
    /// <returns></returns>
    private async Task GoHandover()
    {
        // Moves to the handover module's route through the page's navigation helper.
        NavigateToPage("handover-index");
        await Task.CompletedTask;
    }

   
    /// <summary>
    ///  显示交班详情弹窗
    /// </summary>
    /// <param name="handoverId"></param>
    /// <returns></returns>
    private async Task ShowHandoverDetailDialog(long handoverId)
    {

        // Full-screen dialog with keyboard handling off. The shift Id is passed as the HandoverId
        // component parameter.
        var dialogOption = new DialogCompOption
        {
            Title = "",
            FullScreen=true,
            ModalClass="m-bs-fullscreen-modal",
            IsKeyboard=false,
            ComponentParamters=new Dictionary<string, object>
            {
                {"HandoverId", handoverId}
            }
        };

        // The dialog result is not used; the caller decides on its own whether to refresh.
        await AlertDialog.ShowDialog<HandoverDetailDialog, DialogResult>(dialogOption);
    }
    /// <summary>
    /// 查看详情，去交班，代他交班
    /// </summary>
    /// <param name="handover"></param>
    private async Task GoHandoverDetail(DALLALIN.RMS.Models.Entitys.PosHandoverInfo handover)
    {
        // Steps: a closed shift opens its detail. For an open shift, it first asks to go on when
        // offline, then either opens the detail dialog when the handover mode is 1, or warns about
        // unsettled orders and opens the covert handover dialog. Every path that does not stop
        // early ends by reloading the shift list.
        await Invoke(async () =>
        {
            if (handover.IsClose == 1)
            {
                await ShowHandoverDetailDialog(handover.Id);
            }
            else
            {
                // Reads the network flag at click time, so a connection lost after the page loaded
                // still triggers the offline prompt.
                if (!DALLALIN.RMS.POS.Cores.LocalData.IsNetOk)
                {
                    var dialogCompOption = new DialogCompOption
                    {
                        Title = "",
                        IsKeyboard = false,
                        ComponentParamters= new Dictionary<string, object>
                        {
                        }
                    };
                    var rt = await AlertDialog.ShowDialog<HandoverOfflineDialog, DialogResult>(dialogCompOption);

                    if (rt != DialogResult.Yes)
                    {
                        // Leaving here also skips the shift list reload at the end.
                        return;
                    }
                }

                var shopSystemConfig = DALLALIN.RMS.Business.DataCache.Instance.OnlineConfig;
                // Reads the handover mode fresh from the cache rather than from the handovermode
                // field captured at init. The row display and this flow can therefore differ if
                // the config changes meanwhile.
                if (shopSystemConfig.HandoverMode == 1)
                {
                    //普通交班
                    await ShowHandoverDetailDialog(handover.Id);
                }
                else
                {
                    // Uses the unsettled count from the last LoadData. A positive count needs an
                    // explicit Yes before the covert handover can go on.
                    if (DaySettlementResult.NotSettledOrderNum>0)
                    {
                        var dialogOption = new DialogCompOption
                        {
                            Title="",
                            IsKeyboard=false,
                            ComponentParamters=new Dictionary<string, object>
                            {
                                {"NotSettleOrderNum",DaySettlementResult.NotSettledOrderNum }
                            }
                        };
                        var rt=await AlertDialog.ShowDialog<HandoverNotSettleRemindDialog, DialogResult>(dialogOption);
                        if (rt!=DialogResult.Yes)
                        {
                            return;
                        }

                    }

                    //暗交班
                    var covertlyHandoverOption = new DialogCompOption
                    {
                        Title="暗交班",
                        IsKeyboard=false,
                        Size= BootstrapBlazor.Components.Size.Medium,
                        ComponentParamters = new Dictionary<string, object>
                        {
                            { "HandoverId", handover.Id }
                        }
                    };

                    // Medium-sized dialog titled "暗交班" for the chosen shift. Its result is
                    // ignored, and the refresh below runs regardless.
                    await AlertDialog.ShowDialog<CovertlyHandoverDialog, DialogResult>(covertlyHandoverOption);
                }
            }

            // Reloads only the shifts and their overview. DaySettlementResult and its order counts
            // are not refetched here.
            await GetHandoverInfoData();
        });



    }

    /// <summary>
    /// 确认结账
    /// </summary>
    private Task OnClickConfirm()
    {
        // Starts settlement. When offline, a warning dialog must return Yes before the detail
        // dialog opens; any other answer turns the page into its offline layout. When online, or
        // after Yes, the full-screen settlement detail dialog opens for the current BusinessDate.
        return Invoke(async () =>
        {

            if (!LocalData.IsNetOk)
            {
                var dialogOption = new DialogCompOption
                {
                    Title="",
                    IsKeyboard=false,
                    ComponentParamters=new Dictionary<string, object>
                    {
                    }
                };

                var isOk = await AlertDialog.ShowDialog<DaySettlementOfflineDialog, DialogResult>(dialogOption);
                if (isOk!=DialogResult.Yes)
                {
                    // The network flag is false on this path, so this sets IsOffline to true. The
                    // next render then switches to BuildOfflineContent, whose button calls this
                    // method again.
                    DaySettlementResult.IsOffline=!LocalData.IsNetOk;
                    return;
                }
            }

            var settlementDetailOption = new DialogCompOption
            {
                Title="",
                FullScreen=true,
                ModalClass= "m-bs-fullscreen-modal",
                IsKeyboard=false,
                ComponentParamters=new Dictionary<string, object>
                {
                    {"BusinessDate",BusinessDate }
                }
            };

            // The result is ignored, and the page data is not reloaded after the dialog closes.
            await AlertDialog.ShowDialog<DaySettlementDetailDialog, DialogResult>(settlementDetailOption);
        });


    }

    /// <summary>
    /// Each helper runs inside its own region, so its sequence numbers can start again at 0 without
    /// clashing with the caller's numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "ds-home");
        builder.AddAttribute(2, "data-flag", "DaySettlementPage");
        // IsOffline is set either by the loaded result or by declining the offline warning in
        // OnClickConfirm.
        if (DaySettlementResult.IsOffline)
        {
            builder.OpenRegion(3);
            BuildOfflineContent(builder);
            builder.CloseRegion();
        }
        else
        {
            builder.OpenRegion(4);
            BuildMainContent(builder);
            builder.CloseRegion();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// 离线时的日结提示
    /// </summary>
    private void BuildOfflineContent(RenderTreeBuilder builder)
    {
        // The unsettled-order warning appears only when the count is positive. For example, 3
        // renders "当前存在 3 笔订单未结账…".
        if (DaySettlementResult.NotSettledOrderNum > 0)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "m-alert");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-alert__item");
            builder.AddMarkupContent(4, "<i class=\"m-alert__icon iconfont icon-attention\"></i>");
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "m-alert__text");
            builder.AddContent(7, "当前存在");
            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "class", "m-alert__highlight-text");
            builder.AddContent(10, DaySettlementResult.NotSettledOrderNum);
            builder.CloseElement();
            builder.AddContent(11, "笔订单未结账，将不会纳入此次日结营业收入统计");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenRegion(12);
        BuildInfoSection(builder);
        builder.CloseRegion();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "network-contianer__main");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "m-network-offline network-contianer__offline");
        builder.AddMarkupContent(17, "<div class=\"m-network-offline__text\">网络异常，无法获取到日结所需的会员消费等营业收入和菜品销售数据，请确认是否继续日结</div>");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "network-contianer__btns");
        builder.OpenElement(20, "button");
        builder.AddAttribute(21, "class", "m-btn m-btn--lg m-btn--primary");
        // Continuing from the offline layout goes through OnClickConfirm again. If the network is
        // still down, the warning dialog shows once more.
        builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<WebMouseEventArgs>(this, OnClickConfirm));
        builder.AddContent(23, "仅统计本地数据，继续日结");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 营业日期与统计范围
    /// </summary>
    private void BuildInfoSection(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "ds-info");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "ds-info__list");
        // Only UseReferData lets the user pick a date, and picking one reloads the whole page's
        // data.
        if (daySettlementMode == DaySettlementMode.UseReferData)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "ds-info__item");
            builder.AddMarkupContent(6, "<div class=\"ds-info__label\">营业日期</div>");
            builder.OpenComponent<DateTimePicker<DateTime>>(7);
            builder.AddAttribute(8, "class", "ds-info__bs-datetime-picker");
            // The selectable range runs from three months before RMSDateTime.Now up to now. For
            // example, on the 15th of a month, the earliest pick is the 15th three months back.
            builder.AddAttribute(9, "MinValue", (DateTime?)RMSDateTime.Now.AddMonths(-3));
            builder.AddAttribute(10, "MaxValue", (DateTime?)RMSDateTime.Now);
            // OnValueChanged triggers the reload. ValueChanged writes the picked date into
            // BusinessDate, and ValueExpression points the component at that same field for
            // binding.
            builder.AddAttribute(11, "OnValueChanged", new Func<DateTime, Task>(OnBusinessDateChange));
            builder.AddAttribute(12, "Value", BusinessDate);
            builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, new Action<DateTime>(value => BusinessDate = value)));
            builder.AddAttribute(14, "ValueExpression", (Expression<Func<DateTime>>)(() => BusinessDate));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            // For other modes the section shows a fixed label and no picker, so the business date
            // stays the cached one.
            builder.AddMarkupContent(15, "<div class=\"ds-info__item\"><div class=\"ds-info__label\">统计类型</div><div class=\"ds-info__value\">按自然日统计</div></div>");
        }
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "ds-info__item");
        builder.AddMarkupContent(18, "<div class=\"ds-info__label\">统计范围</div>");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "ds-info__value");
        // Empty until LoadData has run once.
        builder.AddContent(21, statisticalPeriod);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 在线时的日结主页
    /// </summary>
    private void BuildMainContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "ds-home__main");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "ds-home__main-left");

        builder.OpenRegion(4);
        BuildInfoSection(builder);
        builder.CloseRegion();

        builder.OpenRegion(5);
        BuildCurrentInfo(builder);
        builder.CloseRegion();

        builder.OpenElement(6, "section");
        builder.AddAttribute(7, "class", "ds-summary");
        builder.OpenRegion(8);
        // Lays out the formula 营业收入 = 营业总额 − 优惠总额 with three fields and two operator markers. The
        // numbers are taken as-is from BusinessData.Summary and are not computed here.
        BuildSummaryField(builder, DaySettlementResult.BusinessData.Summary.IncomeAmount, "营业收入");
        builder.CloseRegion();
        builder.AddMarkupContent(9, "<div class=\"ds-summary__operator\">=</div>");
        builder.OpenRegion(10);
        BuildSummaryField(builder, DaySettlementResult.BusinessData.Summary.OriginAmount, "营业总额");
        builder.CloseRegion();
        builder.AddMarkupContent(11, "<div class=\"ds-summary__operator\">-</div>");
        builder.OpenRegion(12);
        BuildSummaryField(builder, DaySettlementResult.BusinessData.Summary.PromoAmount, "优惠总额");
        builder.CloseRegion();
        builder.CloseElement();

        builder.OpenElement(13, "section");
        builder.AddAttribute(14, "class", "handleover-opreate");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "handleover-opreate__btns");
        builder.OpenElement(17, "button");
        builder.AddAttribute(18, "class", "m-btn m-btn--xl m-btn--primary-gradient handleover-opreate__ds-btn");
        // Same confirmation flow as the offline button. Online it goes straight to the detail
        // dialog.
        builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<WebMouseEventArgs>(this, OnClickConfirm));
        builder.AddContent(20, "去日结");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        // The right-hand shift panel is left out when the list is empty, for example when no shift
        // with Id > 0 was found.
        if (handoverInfos?.Count > 0)
        {
            builder.OpenRegion(21);
            BuildHandoverRecords(builder);
            builder.CloseRegion();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// 日结人员与订单数
    /// </summary>
    private void BuildCurrentInfo(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "current-info");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "current-info__left");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "current-info__item");
        builder.AddMarkupContent(6, "<label class=\"current-info__label\">日结人员：</label>");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "current-info__value");
        builder.AddContent(9, DaySettlementResult.OperatorName);
        builder.CloseElement();
        builder.CloseElement();
        if (DaySettlementResult.NotSettledOrderNum > 0)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "current-info__desc");
            builder.AddMarkupContent(12, "<span>当前</span>");
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "current-info__count");
            builder.AddContent(15, DaySettlementResult.NotSettledOrderNum);
            builder.AddContent(16, "单");
            builder.CloseElement();
            builder.AddMarkupContent(17, "<span>未结订单将不会计入本次日结营业收入统计范围</span>");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "current-info__right");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "current-info__card");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "current-info__card-number");
        builder.AddContent(24, DaySettlementResult.SettledOrderNum);
        builder.AddContent(25, "单");
        builder.CloseElement();
        builder.AddMarkupContent(26, "<div class=\"current-info__card-type current-info__card-type--color-finish\">已结订单 </div>");
        builder.CloseElement();
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "current-info__card");
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "current-info__card-number ");
        builder.AddContent(31, DaySettlementResult.NotSettledOrderNum);
        builder.AddContent(32, "单");
        builder.CloseElement();
        builder.AddMarkupContent(33, "<div class=\"current-info__card-type current-info__card-type--color-wait-finish\">未结订单</div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 营业汇总金额项
    /// </summary>
    private void BuildSummaryField(RenderTreeBuilder builder, object amount, string title)
    {
        // The amount is passed as an object and rendered through AddContent, so it appears in its
        // default text form with no currency formatting.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "ds-summary__field");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "ds-summary__amount");
        builder.AddContent(4, amount);
        builder.CloseElement();
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "ds-summary__title");
        builder.AddContent(7, title);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 交班概况
    /// </summary>
    private void BuildHandoverRecords(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "ds-home__main-right");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "handover-records");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "handover-records__header");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "handover-records__title");
        builder.AddMarkupContent(8, "<span>交班概况</span>");
        builder.OpenElement(9, "span");
        builder.AddAttribute(10, "class", "isnumber");
        // Renders as "x" followed by the count in brackets, for example "x(4)" for four shifts.
        builder.AddContent(11, "x");
        builder.AddContent(12, $"({handoverInfos.Count})");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "handover-records__tab");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "handover-tab");
        builder.OpenRegion(17);
        // Tab counts: all shifts, those with IsClose 1, and those with IsClose 0. For example, 5
        // shifts with 3 closed give (5), (3) and (2). A shift with any other IsClose value would
        // count only under 全部班次.
        BuildHandoverTab(builder, 0, "全部班次", handoverInfos.Count);
        builder.CloseRegion();
        builder.OpenRegion(18);
        BuildHandoverTab(builder, 1, "已交班", handoverInfos.Count(x => x.IsClose == 1));
        builder.CloseRegion();
        builder.OpenRegion(19);
        BuildHandoverTab(builder, 2, "未交班", handoverInfos.Count(x => x.IsClose == 0));
        builder.CloseRegion();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "handover-records__body");
        if (handoverType > -1)
        {
            // Filters by the selected tab. Value 0, or any value other than 1 and 2, shows the
            // whole list.
            var records = handoverType switch
            {
                1 => handoverInfos.Where(x => x.IsClose == 1).ToList(),
                2 => handoverInfos.Where(x => x.IsClose == 0).ToList(),
                _ => handoverInfos
            };
            foreach (var item in records)
            {
                // Each record gets its own region, so BuildHandoverRecord's sequence numbers
                // restart for every item.
                builder.OpenRegion(22);
                BuildHandoverRecord(builder, item);
                builder.CloseRegion();
            }
        }
        else
        {
            builder.AddMarkupContent(23, "<div class=\"m-empty\"><div class=\"m-empty__text\">暂无数据</div></div>");
        }
        builder.CloseElement();

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "handover-records__footer");
        builder.OpenElement(26, "button");
        builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<WebMouseEventArgs>(this, GoHandover));
        builder.AddAttribute(28, "class", "handover-records__footer-btn");
        builder.AddContent(29, "去交班模块 >>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 交班筛选标签
    /// </summary>
    private void BuildHandoverTab(RenderTreeBuilder builder, int type, string title, int count)
    {
        builder.OpenElement(0, "div");
        // The callback is bound to this component, so after the click it re-renders and the body
        // list applies the new filter.
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<WebMouseEventArgs>(this, () => { handoverType = type; }));
        // Adds "selected" only to the tab whose type matches the current filter.
        builder.AddAttribute(2, "class", "handover-tab__item " + (handoverType == type ? "selected" : ""));
        builder.AddContent(3, title);
        builder.AddContent(4, $"({count})");
        builder.CloseElement();
    }

    /// <summary>
    /// 单条交班记录
    /// </summary>
    private void BuildHandoverRecord(RenderTreeBuilder builder, PosHandoverInfo item)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "handover-record");
        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "handover-record__receive-tag");
        // Shows the shift's ShiftUserNum followed by "收款人".
        builder.AddContent(4, item.ShiftUserNum);
        builder.AddContent(5, "收款人");
        builder.CloseElement();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "handover-record__name");
        builder.AddMarkupContent(8, "<label>交班人：</label>");
        builder.OpenElement(9, "span");
        builder.AddContent(10, item.CloseHandoverOperatorName);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "handover-record__amount-row");
        // The amount is shown only when the cached handover mode is 1. For other modes an icon
        // takes the amount's place.
        if (handovermode == 1)
        {
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "handover-record__amount-text b-cn-moeny");
            // Total of the operator and non-operator fees. For example, 120 + 30 shows 150.
            builder.AddContent(15, item.TotalOperatorFee + item.TotalNotOperatorFee);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(16, "i");
            builder.AddAttribute(17, "class", "handover-record__amount-icon iconfont icon-hide");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "handover-record__other");
        builder.OpenElement(20, "span");
        builder.AddAttribute(21, "class", "handover-record__handover-tag");
        builder.AddContent(22, item.IsClose == 1 ? "已交班" : "未交班");
        builder.CloseElement();
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "handover-record__other-control");
        builder.OpenElement(25, "span");
        builder.AddAttribute(26, "class", "handover-record__date");
        builder.AddContent(27, item.OpenHandoverTime.ToString("yyyy-MM-dd"));
        builder.CloseElement();

        // Closed shifts get "查看详情". Open shifts opened by the current operator get "去交班", and all
        // others get "代他交班". All three go to GoHandoverDetail, which branches only on closure,
        // network state and handover mode, not on the operator.
        string buttonText;
        if (item.IsClose == 1)
        {
            buttonText = "查看详情";
        }
        else if (item.OpenHandoverOperatorId == DaySettlementResult.OperatorId)
        {
            buttonText = "去交班";
        }
        else
        {
            buttonText = "代他交班";
        }
        builder.OpenElement(28, "button");
        builder.AddAttribute(29, "class", "m-btn m-btn--md m-btn--primary-outlined handover-record__btn");
        // The lambda captures this record's item, so each button opens its own shift.
        builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<WebMouseEventArgs>(this, () => GoHandoverDetail(item)));
        builder.AddContent(31, buttonText);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
