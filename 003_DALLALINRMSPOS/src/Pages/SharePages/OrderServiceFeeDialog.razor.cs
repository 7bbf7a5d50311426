/*
 * Shows a POS dialog where staff switch service fees on or off per order, pick one fee to see its
 * details, and pause, resume or re-price timed fees. The parent passes in a ConsumptionLogic plus
 * a set of callbacks. Each action calls one of those callbacks, the ConsumptionLogic it returns
 * replaces OrderLogic, OrderFeeMaps is usually rebuilt, and the dialog re-renders. OrderFeeMaps
 * holds, per order id, the plans configured for that order's floor plus any plan already attached
 * to the order from elsewhere. BuildRenderTree draws order tabs for group orders, calls
 * BuildRuleComp for the fee cards and calls BuildFeeDetailComp for the panel of the fee whose
 * PlanId is in selectFeeId.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.SharePages;



public class OrderServiceFeeDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Read only on the first parameter set that carries it (see SetParametersAsync). After that
    /// the dialog keeps it and replaces it with what each callback returns. OnInitializedAsync
    /// dereferences it, so it must be supplied.
    /// </summary>
    [Parameter]
    public ConsumptionLogic? OrderLogic { get; set; }

    /// <summary>
    /// Called with the order id and the plan when a fee card's switch is turned on. None of these
    /// callbacks are null-checked, so the parent must supply every one that the visible buttons can
    /// reach.
    /// </summary>
    [Parameter]
    public Func<long,ServiceFeePlanVModel, Task<ConsumptionLogic?>>? OnCreateOrderFee { get; set; }
    [Parameter]
    public Func<long, Task<ConsumptionLogic?>>? OnCancelOrderFee { get; set; }

    /// <summary>
    /// The first argument receives fee.Id from ChangeServiceAmount and the tuple's first value from
    /// OnChangeAmountSuccess.
    /// </summary>
    [Parameter]
    public Func<long, ChangeServiceFeeParamVModel, Task<ConsumptionLogic?>>? OnChangeServiceFeeAmount { get; set; }

    [Parameter]
    public Func<long, DateTime, Task<ConsumptionLogic?>>? OnTimeFeeBeginTimeChanged { get; set; }

    [Parameter]
    public Func<long, ServiceFeeTimeStatus, Task<ConsumptionLogic?>>? OnChangeTimeServiceFeeStatus { get; set; }

    [Parameter]
    public Func<long, Task<ConsumptionLogic?>>? OnSetStopDuration { get; set; }



    /// <summary>
    /// Counts the service-fee entries in the consumption-level fee list for the footer. It is 0
    /// when OrderLogic or its OrderFees is null.
    /// </summary>
    private int EffectServiceCount => OrderLogic?.OrderFees?.Count(t => t.FeeType == OrderFeeType.ServiceFee) ?? 0;
    /// <summary>
    /// Order whose tab is active in a group order. It stays 0 for a single order, where rendering
    /// takes the first map entry instead of looking up by id.
    /// </summary>
    private long selectedOrderId = 0;

    /// <summary>
    /// PlanId of the fee card shown in the detail panel, where 0 means none. When it is 0,
    /// BuildRenderTree picks the first listed plan while rendering.
    /// </summary>
    private long selectFeeId = 0;
    /// <summary>
    /// Plans to list per order id. Orders with neither configured plans nor attached service fees
    /// get no entry.
    /// </summary>
    private Dictionary<long, List<ServiceFeePlanVModel>> OrderFeeMaps = new();

    /// <summary>
    /// Set on the first parameter set that includes OrderLogic, so later ones can be recognised and
    /// dropped.
    /// </summary>
    private bool isSetLogic;


    /// <summary>
    /// When a later parent render passes OrderLogic again, this returns before
    /// base.SetParametersAsync. The whole parameter set, callbacks included, is then ignored, and
    /// the dialog keeps its own updated OrderLogic instead of being reset to the parent's copy.
    /// Parameter sets without OrderLogic still go through.
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        if (parameters.TryGetValue<ConsumptionLogic>(nameof(OrderLogic), out var orderLogic))
        {
            if (isSetLogic)
            {
                return;
            }
            isSetLogic = true;
        }

        await base.SetParametersAsync(parameters);
    }
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // For a group order the first order's tab starts active. The plan map is then built from
        // the initial OrderLogic.
        await Invoke(() =>
         {
             if(OrderLogic.IsGroupOrder)
             {
                 this.selectedOrderId = OrderLogic.Orders.First().Order.Id;
             }
             BuildOrderFeeMaps();
             return Task.CompletedTask;
         });
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
    }


    /// <summary>
    /// Clearing selectFeeId makes the next render choose the first plan of the newly selected
    /// order, since the previous order's plan ids may not exist there.
    /// </summary>
    private void SetSelectOrder(OrderModel order)
    {
        selectedOrderId = order.Order.Id;
        selectFeeId = 0;
    }

    /// <summary>
    /// Handles a fee card's switch. Turning it on creates the fee through OnCreateOrderFee, and
    /// turning it off cancels the applied fee by its id.
    /// </summary>
    private async Task UseOrderFee(bool isUsed, OrderModel order, OrderFeeData? fee,ServiceFeePlanVModel plan)
    {
        await Invoke(async () =>
        {
            if (isUsed)
            {
                // The plan came from the current map, so the map already lists it and is not
                // rebuilt on this path.
                var newLogic = await OnCreateOrderFee(order.Order.Id,  plan);
                OrderLogic = newLogic;
            }
            else
            {
                // fee is the applied fee found for this card when it was rendered. The switch only
                // shows as on when such a fee existed.
                if(fee.ServiceFeeType == ServiceFeePlanType.Time)
                {
                    // Timed fees ask first, because cancelling discards their timing and billing
                    // record and a later re-enable starts timing again. Any answer but Yes returns
                    // before the cancel callback and before re-rendering.
                    var r = await AlertDialog.ShowConfirm($"<div>撤销该服务费将清除计时及计费信息，确定要撤销吗？</div>(后续再次勾选将重新开始计时)<div>", "操作提示", size: Size.Small, confirmText: "确定撤销", cancelText: "取消");
                    if (r != DialogResult.Yes)
                        return;
                }
                var cancelLogic = await OnCancelOrderFee(fee.Id);
                OrderLogic = cancelLogic;

                // Rebuilt because a plan that was listed only as carried over from the cancelled
                // fee no longer belongs in the list.
                BuildOrderFeeMaps();
            }
            StateHasChanged();
        });
    }

    /// <summary>
    /// Rebuilds the map from scratch for every order in OrderLogic. Each order gets the plans from
    /// GetServiceFeePlans for its FloorId, and then each attached service fee whose plan id is
    /// missing from them is appended from its FeeRuleVm. Example: with floor plans A and B and a
    /// fee from plan C, the order maps to A, B, C. With no floor plans and no service fees, the
    /// order gets no entry.
    /// </summary>
    private void BuildOrderFeeMaps()
    {
        // Cleared first, so when no order gets an entry, the early return below leaves an empty
        // map rather than stale plans.
        OrderFeeMaps?.Clear();
        var newOrderFeeMaps = new Dictionary<long, List<ServiceFeePlanVModel>>();
        foreach (var order in OrderLogic.Orders)
        {
            // DeepCloneByEmit is applied to the result before any carried-over items are appended
            // to it.
            var serviceFeePlans = order.Order.FloorId.GetServiceFeePlans().DeepCloneByEmit();
            if(serviceFeePlans.Count > 0)
            {
                newOrderFeeMaps[order.Order.Id] = serviceFeePlans;
            }
            
            //不在配置的服务费 比如从其他方案带过来的服务费数据
            foreach (var fee in order.OrderFees.Where(t => t.FeeType == OrderFeeType.ServiceFee))
            {
                // Matching is by ServiceFeePlan.Id, so an attached fee whose plan is already
                // configured for the floor is not listed twice.
                if (!serviceFeePlans.Any(t => t.ServiceFeePlan.Id == fee.FeeRuleVm.ServiceFeePlan.Id))
                {
                    serviceFeePlans.Add(fee.FeeRuleVm);
                    
                }

                // Covers orders whose floor has no configured plans: the list, now holding only
                // carried-over plans, is stored here. It is the same list object, so later appends
                // for that order also show up in the map.
                if (!newOrderFeeMaps.ContainsKey(order.Order.Id))
                {
                    newOrderFeeMaps[order.Order.Id] = serviceFeePlans;
                }
            }
        }
        if (newOrderFeeMaps.Count == 0)
            return;
        OrderFeeMaps = newOrderFeeMaps;
    }

    /// <summary>
    /// Builds the modal in three parts. The header holds a close button, the body depends on single
    /// or group order, and the footer holds the active-fee count and a close button. Sequence
    /// numbers are fixed per source position, as Blazor's diffing requires, not per loop iteration.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(130, "div");
        __builder.AddAttribute(131, "class", "m-modal order-service-fee-modal");
        __builder.AddAttribute(132, "data-flag", "OrderServiceFeeDialog");
        __builder.OpenElement(134, "div");
        __builder.AddAttribute(135, "class", "m-modal__header order-service-fee-modal__header");
        __builder.AddMarkupContent(137, "<div class=\"m-modal__title\">\r\n            服务费\r\n        </div>\r\n        ");
        __builder.OpenElement(138, "div");
        __builder.AddAttribute(139, "class", "m-modal__close-btn");
        __builder.AddAttribute(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        __builder.AddMarkupContent(142, "<i class=\"iconfont icon-modal-close\"></i>");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(143, "\r\n    ");
        __builder.OpenElement(144, "div");
        __builder.AddAttribute(145, "class", "m-modal__body j-mouse-y-scroll order-service-fee-modal__body");
        // With no OrderLogic, only the header and footer are rendered.
        if (OrderLogic != null)
        {
            // Group order: a tab row with one tab per order, then the selected order's fee cards
            // on the left and the chosen fee's details on the right.
            if (OrderLogic.IsGroupOrder)
            {
                __builder.OpenElement(147, "div");
                __builder.AddAttribute(148, "class", "content-layout");
                __builder.OpenElement(150, "div");
                __builder.AddAttribute(151, "class", "content-layout__header");
                __builder.OpenElement(153, "div");
                __builder.AddAttribute(154, "class", "table-tab j-mouse-x-scroll j-wheel-x-scroll");
                foreach (var order in OrderLogic.Orders)
                {
                    __builder.OpenElement(156, "div");
                    __builder.AddAttribute(157, "class", "table-tab__item " + (selectedOrderId == order.Order.Id ? "selected" : ""));
                    // The lambda captures the foreach variable, which is fresh per iteration, so
                    // each tab selects its own order.
                    __builder.AddAttribute(158, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetSelectOrder(order)));
                    __builder.AddMarkupContent(160, "\r\n                                    桌台：");
                    __builder.AddContent(161, order.Order.DisplayTableName);
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(162, "\r\n\r\n                    ");
                __builder.OpenElement(163, "div");
                __builder.AddAttribute(164, "class", "content-layout__body");
                __builder.OpenElement(166, "div");
                __builder.AddAttribute(167, "class", "content-layout__body-left");
                // Declared outside the lookup so the right panel can use it too. It is null when
                // the active order has no map entry, and BuildFeeDetailComp then renders nothing.
                List<ServiceFeePlanVModel>? serviceFeePlans;
                if (OrderFeeMaps.TryGetValue(selectedOrderId, out serviceFeePlans))
                {
                    // The default selection is made during rendering: the active order's first
                    // plan. Example: with plans whose PlanIds are 12 and 15 and nothing selected,
                    // selectFeeId becomes 12, so card 12 is highlighted and its details appear on
                    // the right.
                    if (selectFeeId == 0)
                    {
                        selectFeeId = serviceFeePlans?.FirstOrDefault()?.ServiceFeePlan?.PlanId ?? 0;
                    }
                    var selectedOrder = OrderLogic.Orders.FirstOrDefault(x => x.Order.Id == selectedOrderId);
                    __builder.OpenElement(169, "div");
                    BuildRuleComp(__builder, selectedOrder, serviceFeePlans);
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(171, "\r\n\r\n                        ");
                __builder.OpenElement(172, "div");
                __builder.AddAttribute(173, "class", "content-layout__body-right");
                // Still 0 here when nothing could be selected, for example when the active order
                // has no plans, so the empty hint is shown.
                if (selectFeeId > 0)
                {
                    var detailOrder = OrderLogic.Orders.FirstOrDefault(x => x.Order.Id == selectedOrderId);
                    BuildFeeDetailComp(__builder, detailOrder, serviceFeePlans);
                }
                else
                {
                    __builder.AddMarkupContent(175, "<div class=\"m-empty\"><div class=\"m-empty__text\">点击左侧服务费查看详情</div></div>");
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else
            {
                // Single order: no tabs. The first map entry serves as MainOrder's plan list,
                // without looking up selectedOrderId.
                if (selectFeeId == 0)
                {
                    selectFeeId = OrderFeeMaps?.Values?.FirstOrDefault()?.FirstOrDefault()?.ServiceFeePlan?.PlanId ?? 0;
                }
                __builder.OpenElement(176, "div");
                __builder.AddAttribute(177, "class", "content-layout");
                __builder.OpenElement(179, "div");
                __builder.AddAttribute(180, "class", "content-layout__body");
                __builder.OpenElement(182, "div");
                __builder.AddAttribute(183, "class", "content-layout__body-left");
                BuildRuleComp(__builder, OrderLogic.MainOrder, OrderFeeMaps.Values.FirstOrDefault());
                __builder.CloseElement();
                __builder.AddMarkupContent(185, "\r\n                        ");
                __builder.OpenElement(186, "div");
                __builder.AddAttribute(187, "class", "content-layout__body-right");
                if (selectFeeId > 0)
                {
                    BuildFeeDetailComp(__builder, OrderLogic.MainOrder, OrderFeeMaps.Values.FirstOrDefault());
                }
                else
                {
                    __builder.AddMarkupContent(189, "<div class=\"m-empty\"><div class=\"m-empty__text\">点击左侧服务费查看详情</div></div>");
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(190, "\r\n\r\n    ");
        __builder.OpenElement(191, "div");
        __builder.AddAttribute(192, "class", "m-modal__footer");
        __builder.OpenElement(194, "div");
        __builder.AddAttribute(195, "class", "footer-layout");
        __builder.OpenElement(197, "div");
        __builder.AddAttribute(198, "class", "footer-layout__left");
        __builder.OpenElement(200, "span");
        __builder.AddAttribute(201, "class", "choosed-text choosed-text--number");
        // Footer count of active service fees, taken from EffectServiceCount.
        __builder.AddContent(203, EffectServiceCount);
        __builder.CloseElement();
        __builder.AddMarkupContent(204, "\r\n                ");
        __builder.AddMarkupContent(205, "<span class=\"choosed-text\">个服务费生效中</span>");
        __builder.CloseElement();
        __builder.AddMarkupContent(206, "\r\n            ");
        __builder.OpenElement(207, "div");
        __builder.AddAttribute(208, "class", "footer-layout__right");
        __builder.OpenElement(210, "div");
        __builder.AddAttribute(211, "class", "m-modal__btns m-modal__btns--avg");
        __builder.OpenElement(213, "button");
        __builder.AddAttribute(214, "class", "m-modal__btn m-modal__btn--default");
        __builder.AddAttribute(215, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        __builder.AddMarkupContent(217, "关闭");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// Renders one card per plan with its name, amount, on/off switch and action buttons. A plan
    /// counts as applied when an order fee's FeeConfigId equals its PlanId. A null or empty list
    /// produces no output.
    /// </summary>
    private void BuildRuleComp(RenderTreeBuilder __builder, OrderModel order,List<ServiceFeePlanVModel>? serviceFeePlans)
    {
        if (serviceFeePlans.IsNullOrEmpty()) return;
        
        foreach (var plan in serviceFeePlans)
        {
            var usedFee = order.OrderFees.Find(t => t.FeeConfigId == plan.ServiceFeePlan.PlanId);
            var isSelected = plan.ServiceFeePlan.PlanId == selectFeeId;
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", $"fee-item {(isSelected ? "selected" : "")}");
            // Clicking the card only changes the selection. The EventCallback re-renders this
            // component, which redraws the detail panel for the new PlanId.
            __builder.AddAttribute(2, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () =>
            {
                selectFeeId = plan.ServiceFeePlan.PlanId;
            })); // ✅ 绑定点击事件

            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "fee-item__container");
            // The paused/running tag appears only for applied timed fees whose IsChangedAmount is
            // Auto.
            if(usedFee != null && usedFee.ServiceFeeType == ServiceFeePlanType.Time && usedFee.IsChangedAmount == OauthServiceChargeType.Auto)
            {
                if(usedFee.ServiceTimeRecord.Status == ServiceFeeTimeStatus.Stoped)
                {
                    __builder.AddMarkupContent(7, "<span class=\"fee-item__tag\">已暂停</span>");
                }
                else if (usedFee.ServiceTimeRecord.Status == ServiceFeeTimeStatus.Started)
                {
                    __builder.AddMarkupContent(8, "<span class=\"fee-item__tag\">计时中</span>");
                }
            }


            __builder.OpenElement(9, "div");
            __builder.AddAttribute(10, "class", "fee-item__top");
            __builder.OpenElement(12, "div");
            __builder.AddAttribute(13, "class", "fee-item__name");
            __builder.AddContent(15, plan.ServiceFeePlan.PlanName);
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.AddMarkupContent(16, "\r\n\r\n                    ");
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "fee-item__middle");
            //账单费用
            __builder.OpenElement(20, "div");
            __builder.AddAttribute(21, "class", "fee-item__left");
            __builder.OpenElement(23, "div");
            __builder.AddAttribute(24, "class", "fee-item__fee-amount");
            // Applied fees show their stored OriginAmount. Plans not yet applied show a preview
            // from OrderLogic.CalcServiceFee for this order and plan.
            if (usedFee != null)
            {
                __builder.OpenElement(26, "span");
                __builder.AddAttribute(27, "class", "fee-item__fee-amount-number b-cn-money");
                __builder.AddContent(29, usedFee.OriginAmount);
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(30, "span");
                __builder.AddAttribute(31, "class", "fee-item__fee-amount-number b-cn-money");
                __builder.AddContent(33, OrderLogic.CalcServiceFee(order.Order.Id,plan));
                __builder.CloseElement();
            }

            __builder.CloseElement();

            __builder.AddMarkupContent(34, "\r\n\r\n                            ");
            __builder.OpenElement(35, "div");
            __builder.AddAttribute(36, "class", "fee-item__desc");
            if(usedFee != null && usedFee.ServiceFeeType == ServiceFeePlanType.Time)
            {
                // A paused timed fee with a stop duration set shows the time at which it resumes
                // by itself.
                if (usedFee.ServiceTimeRecord.Status == ServiceFeeTimeStatus.Stoped && usedFee.ServiceTimeRecord.StopDuration > 0)
                {
                    __builder.OpenElement(38, "span");
                    __builder.AddContent(40, usedFee.ServiceTimeRecord.AutoStartTime);
                    __builder.AddMarkupContent(41, "继续计时");
                    __builder.CloseElement();
                }
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(42, "\r\n\r\n                            ");
            __builder.OpenElement(43, "div");
            __builder.AddAttribute(44, "class", "fee-item__fee-enable");
            __builder.AddMarkupContent(46, "<span class=\"fee-item__fee-enable-text\">收取服务费</span>\r\n                                ");
            // The switch reflects whether the plan is applied. Changing it passes the new value,
            // with this card's order, applied fee and plan, to UseOrderFee.
            __builder.OpenComponent<BootstrapBlazor.Components.Switch>(47);
            __builder.AddComponentParameter(48, "Value", usedFee != null);
            __builder.AddComponentParameter(49, "ValueChanged",EventCallback.Factory.Create<bool>(this,v=> UseOrderFee(v,order, usedFee,plan)));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.AddMarkupContent(50, "\r\n                        ");
            __builder.OpenElement(51, "div");
            __builder.AddAttribute(52, "class", "fee-item__right");
            __builder.OpenElement(54, "div");
            __builder.AddAttribute(55, "class", "fee-item__btns");
            // Applied fees that are not timed get a button to change the amount. Stopping
            // propagation keeps the click from also selecting the card through the outer onclick.
            if (usedFee != null && usedFee.ServiceFeeType != ServiceFeePlanType.Time)
            {
                __builder.OpenElement(57, "button");
                __builder.AddAttribute(58, "class", "m-btn m-btn--xs m-btn--default fee-item__btn");
                __builder.AddAttribute(59, "onclick", EventCallback.Factory.Create(this,()=>ChangeServiceAmount(usedFee)));
                __builder.AddEventStopPropagationAttribute(60, "onclick", true);
                __builder.AddMarkupContent(62,@"
                                            修改费用
                                        ");
                __builder.CloseElement();
            }

            // Timed Auto fees get state buttons. When paused, they show a resume button whose
            // label depends on whether a stop duration is set; both variants request Started. When
            // running, they show one button to set a pause duration and one that requests Stoped.
            if(usedFee != null && usedFee.ServiceFeeType == ServiceFeePlanType.Time && usedFee.IsChangedAmount == OauthServiceChargeType.Auto)
            {
                if(usedFee.ServiceTimeRecord.Status == ServiceFeeTimeStatus.Stoped)
                {
                    if(usedFee.ServiceTimeRecord.StopDuration > 0)
                    {
                        __builder.OpenElement(63, "button");
                        __builder.AddAttribute(64, "class", "m-btn m-btn--xs m-btn--default fee-item__btn");
                        __builder.AddAttribute(65, "onclick", EventCallback.Factory.Create(this, () => ChangeTimeServiceFeeStatus(usedFee.Id, ServiceFeeTimeStatus.Started)));
                        __builder.AddEventStopPropagationAttribute(66, "onclick", true);
                        __builder.AddMarkupContent(68, @"
                                                    立即继续
                                                ");
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.OpenElement(69, "button");
                        __builder.AddAttribute(70, "class", "m-btn m-btn--xs m-btn--default fee-item__btn");
                        __builder.AddAttribute(71, "onclick", EventCallback.Factory.Create(this, () => ChangeTimeServiceFeeStatus(usedFee.Id, ServiceFeeTimeStatus.Started)));
                        __builder.AddEventStopPropagationAttribute(72, "onclick", true);
                        __builder.AddMarkupContent(74, "继续");
                        __builder.CloseElement();
                    }
                }
                else if (usedFee.ServiceTimeRecord.Status == ServiceFeeTimeStatus.Started)
                {
                    __builder.OpenElement(75, "button");
                    __builder.AddAttribute(76, "class", "m-btn m-btn--xs m-btn--default fee-item__btn");
                    __builder.AddAttribute(77, "onclick", EventCallback.Factory.Create(this, () => SetStopDuration(usedFee.Id)));
                    __builder.AddEventStopPropagationAttribute(78, "onclick", true);
                    __builder.AddMarkupContent(80, @"
                                                设置暂停时长
                                            ");
                    __builder.CloseElement();

                    __builder.AddMarkupContent(81, @"
                                            ");
                    __builder.OpenElement(82, "button");
                    __builder.AddAttribute(83, "class", "m-btn m-btn--xs m-btn--default fee-item__btn");
                    __builder.AddAttribute(84, "onclick", EventCallback.Factory.Create(this, () => ChangeTimeServiceFeeStatus(usedFee.Id, ServiceFeeTimeStatus.Stoped)));
                    __builder.AddEventStopPropagationAttribute(85, "onclick", true);
                    __builder.AddMarkupContent(87, @"
                                                暂停
                                            ");
                    __builder.CloseElement();
                }

            }
           
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }

    /// <summary>
    /// Renders the detail panel for selectFeeId. If the order has an applied service fee with that
    /// PlanId, its own FeeRuleVm supplies the plan data; otherwise the listed plan does.
    /// </summary>
    private void BuildFeeDetailComp(RenderTreeBuilder __builder, OrderModel? order, List<ServiceFeePlanVModel>? serviceFeePlans)
    {
        if (serviceFeePlans.IsNullOrEmpty()) return;

        var selectedPlan = serviceFeePlans.FirstOrDefault(t => t.ServiceFeePlan.PlanId == selectFeeId);
        var usedFee = order.OrderFees?.FirstOrDefault(t => t.FeeType == OrderFeeType.ServiceFee && t.FeeRuleVm?.ServiceFeePlan?.PlanId == selectFeeId)?.FeeRuleVm ?? selectedPlan;
        // Nothing is rendered when neither source has the selected PlanId.
        if (usedFee == null || order == null) return;

        __builder.OpenElement(88, "div");
        __builder.AddAttribute(89, "class", "fee-detail");
        __builder.OpenElement(91, "div");
        __builder.AddAttribute(92, "class", "fee-detail__header");
        __builder.OpenElement(94, "div");
        __builder.AddAttribute(95, "class", "fee-detail__title");
        __builder.OpenElement(97, "div");
        __builder.AddAttribute(98, "class", "detail-title");
        __builder.AddMarkupContent(100, "<span>服务费详情</span>");
        __builder.OpenElement(101, "span");
        __builder.AddMarkupContent(103, "【");
        __builder.AddContent(104, usedFee.ServiceFeePlan.PlanName);
        __builder.AddMarkupContent(105, "】");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(106, "\r\n                ");
        __builder.OpenElement(107, "div");
        __builder.AddAttribute(108, "class", "fee-detail__body");
        var planType = usedFee.ServiceFeePlan.ServiceFeeType;
        // Plan types numerically between 0 and Time show the plan's RuleDesc text, and Time shows
        // TimeFeeDetailComp. Any other value leaves the body empty.
        if (planType > 0 && planType < ServiceFeePlanType.Time)
        {
            __builder.OpenElement(116, "div");
            __builder.AddAttribute(117, "class", "detail-category");
            __builder.OpenElement(119, "div");
            __builder.AddAttribute(120, "class", "detail-category__item");
            __builder.AddMarkupContent(122, "<div class=\"detail-category__label\">收费规则</div>\r\n                                        ");
            __builder.OpenElement(123, "div");
            __builder.AddAttribute(124, "class", "detail-category__control");
            __builder.OpenElement(126, "div");
            __builder.AddAttribute(127, "class", "detail-category__value");
            __builder.AddContent(129, usedFee.ServiceFeePlan.RuleDesc);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else if (planType == ServiceFeePlanType.Time)
        {
            // timeFee is null when the timed plan is not applied to this order, and
            // TimeFeeDetailComp receives it as is.
            var timeFee = order.OrderFees.Find(t => t.FeeConfigId == usedFee.ServiceFeePlan.PlanId);
            __builder.OpenComponent<TimeFeeDetailComp>(110);
            __builder.AddComponentParameter(111, "TimeFee", timeFee);
            __builder.AddComponentParameter(112, "FeePlan", usedFee);
            __builder.AddComponentParameter(113, "OrderLogic", OrderLogic);
            // The child reports amount and begin-time changes back here as tuples. The dialog then
            // calls its own callbacks and replaces OrderLogic.
            __builder.AddComponentParameter(114, "ChangeAmountSuccess", EventCallback.Factory.Create<(long, decimal)>(this, OnChangeAmountSuccess));
            __builder.AddComponentParameter(115, "ChangeBeginTimeSuccess", EventCallback.Factory.Create<(long, string)>(this, OnChangeBeginTimeSuccess));
            // Keyed by PlanId, so selecting another timed plan creates a new TimeFeeDetailComp
            // instead of reusing the previous instance with its state.
            __builder.SetKey(usedFee.ServiceFeePlan.PlanId.ToString());
            __builder.CloseComponent();
        }
        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// Asks the parent to set a pause duration for the fee and shows the returned logic. The map is
    /// not rebuilt here.
    /// </summary>
    private async Task SetStopDuration(long feeId)
    {
        await Invoke(async () =>
        {
            var newLogic = await OnSetStopDuration(feeId);
            OrderLogic = newLogic;
            StateHasChanged();
        });

    }
    /// <summary>
    /// Moves a timed fee to Started or Stoped through the parent, then rebuilds the map from the
    /// returned logic before re-rendering.
    /// </summary>
    private async Task ChangeTimeServiceFeeStatus(long feeId,ServiceFeeTimeStatus status)
    {
        await Invoke(async () =>
        {
            var newLogic = await OnChangeTimeServiceFeeStatus(feeId, status);
            OrderLogic = newLogic;
            BuildOrderFeeMaps();
            StateHasChanged();
        });

    }
    /// <summary>
    /// Opens ChangeServiceFeeAmountDialog. A null result counts as cancelled and changes nothing;
    /// otherwise the entered model is sent along with the fee id.
    /// </summary>
    private async Task ChangeServiceAmount(OrderFeeData fee)
    {
        await Invoke(async () =>
        {
            var dialogOption = new DialogCompOption()
            {
                Title = "修改服务费金额",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    {"Title", "修改服务费金额" }
                }
            };
            var model = await AlertDialog.ShowDialog<ChangeServiceFeeAmountDialog, ChangeServiceFeeParamVModel>(dialogOption);

            if (model != null)
            {
                var newLogic = await OnChangeServiceFeeAmount(fee.Id, model);
                OrderLogic = newLogic;
                BuildOrderFeeMaps();
                StateHasChanged();
            }
        });
    }

    /// <summary>
    /// Handles TimeFeeDetailComp's amount change. The tuple's first value goes in as the id, and
    /// the amount becomes the only field set on a new ChangeServiceFeeParamVModel. The call runs
    /// under the loading indicator.
    /// </summary>
    private async Task OnChangeAmountSuccess((long value, decimal value1) data)
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            var newLogic = await OnChangeServiceFeeAmount(data.value, new() { Amount = data.value1 });
            OrderLogic = newLogic;
            BuildOrderFeeMaps();
            StateHasChanged();
        }, loadingMsg:"加载中，请稍候...");
    }
    /// <summary>
    /// Handles TimeFeeDetailComp's begin-time change. The string is converted with ToDateTime
    /// before the parent callback runs, under the loading indicator.
    /// </summary>
    private async Task OnChangeBeginTimeSuccess((long value, string value1) data)
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            var newLogic = await OnTimeFeeBeginTimeChanged(data.value, data.value1.ToDateTime());
            OrderLogic = newLogic;
            BuildOrderFeeMaps();
            StateHasChanged();
        }, loadingMsg: "加载中，请稍候...");
    }
}
