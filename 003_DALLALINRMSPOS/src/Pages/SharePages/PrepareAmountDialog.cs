/*
 * Shows the deposit for each order in OrderLogic as a row with the amount, a description of the
 * deposit rule and an on/off switch. Each order is paired with its existing Deposit-type fee, or
 * with a new fee built from the online shop config and set to StatusCode 0. Toggling the switch or
 * editing the amount calls a parent-supplied callback. The ConsumptionLogic that callback returns
 * becomes the new OrderLogic, and the dialog redraws. After the first render, ShouldRender returns
 * false, so the dialog only redraws when a handler briefly turns rendering back on around its own
 * StateHasChanged call.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class PrepareAmountDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Added as a valueless attribute on every element so that the scoped style rules keyed on it
    /// apply.
    /// </summary>
    private const string CssScope = "b-pawgvowxtc";

    /// <summary>
    /// Keyed by each order's OrderData instance. InitFeeData replaces the whole map whenever it
    /// runs.
    /// </summary>
    private Dictionary<OrderData, OrderFeeData> orderFeeMaps = new();

    [Parameter] public ConsumptionLogic OrderLogic { get; set; }

    /// <summary>
    /// Each callback receives a fee Id or fee and returns the refreshed ConsumptionLogic, which the
    /// handlers store as the new OrderLogic.
    /// </summary>
    [Parameter] public Func<long, Task<ConsumptionLogic>> OnCancelOrderFee { get; set; }
    [Parameter] public Func<long, ChangeServiceFeeParamVModel, Task<ConsumptionLogic>> OnChangeServiceFeeAmount { get; set; }
    [Parameter] public Func<OrderFeeData, Task<ConsumptionLogic>> OnCreateOrderFee { get; set; }

    private ShopSystemConfigVModel onlineConfig;

    /// <summary>
    /// Starts true so the first render happens. OnAfterRenderAsync then clears it, which suppresses
    /// the automatic re-render Blazor does after event handlers.
    /// </summary>
    private bool shouldRender = true;
    protected override bool ShouldRender()
    {
        return shouldRender;
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Must be read before InitFeeData, which passes its deposit collection method and amount
        // to CreateDepositFee.
        onlineConfig = DataCache.Instance.OnlineConfig;

        InitFeeData();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            shouldRender = false;
        }
    }

    private void InitFeeData()
    {
        orderFeeMaps = new();
        foreach (var order in OrderLogic.Orders)
        {
            // Only the first Deposit fee of an order is used. Orders with no Deposit fee get a
            // freshly built one.
            var fee = order.OrderFees.FirstOrDefault(t => t.FeeType == BusinessLogicCommon.Enums.OrderFeeType.Deposit);
            if (fee == null)
            {
                fee = BaseService.CreateDepositFee(order.Order.PeopleNum, order.Order, OrderLogic.Consumption, onlineConfig.DepositCollectionMethod, onlineConfig.DepositCollectionAmount);
                // With StatusCode 0 the fee renders with the switch off and without the edit
                // button until it is created through OnCreateOrderFee.
                fee.StatusCode = 0;

                // Dictionary.Add throws ArgumentException if two orders share the same OrderData
                // instance.
                orderFeeMaps.Add(order.Order, fee);
            }
            else
            {
                orderFeeMaps.Add(order.Order, fee);
            }
        }
    }

    private async Task ChangeFeeAmount(OrderFeeData fee)
    {
        await Invoke(async () =>
        {
            var par = new DialogCompOption
            {
                Title = "修改押金金额",
                Size = Size.Large,
                ComponentParamters = new()
                {
                    ["Title"] = "修改押金金额"
                }
            };

            var result = await AlertDialog.ShowDialog<ChangeServiceFeeAmountDialog, ChangeServiceFeeParamVModel>(par);
            // On a null result, the fee and the view stay as they are.
            if (result != null)
            {
                // The parent applies the new amount to fee.Id. The map is then rebuilt from the
                // returned logic so the row shows the new amount.
                var logic = await OnChangeServiceFeeAmount.Invoke(fee.Id, result);
                OrderLogic = logic;

                InitFeeData();

                // ShouldRender is checked when StateHasChanged queues the render, so the flag is
                // true only for this call. It is cleared straight after to keep other re-renders
                // suppressed.
                shouldRender = true;

                StateHasChanged();

                shouldRender = false;
            }
        });

    }

    private async Task ChangePrepareFeeUseStatus(bool isUsed, OrderFeeData fee)
    {
        await Invoke(async () =>
        {
            // isUsed is the switch's new value. On creates the fee through the parent; off cancels
            // it by Id and rebuilds the map.
            if (isUsed)
            {
                var logic = await OnCreateOrderFee.Invoke(fee);

                OrderLogic = logic;
            }
            else
            {
                var logic = await OnCancelOrderFee.Invoke(fee.Id);

                OrderLogic = logic;

                InitFeeData();
            }

            shouldRender = true;

            StateHasChanged();

            shouldRender = false;
        });
    }

    private void BuildFeeContent(RenderTreeBuilder builder, OrderFeeData fee)
    {
        // FeeRule holds the JSON of a DepositRuleVModel. DepositType 1 renders as a per-person
        // amount, and any other value as a fixed amount per order.
        var feeRule = JsonConvert.DeserializeObject<DepositRuleVModel>(fee.FeeRule);

        // Sequence numbers 0–42 here don't overlap the 50–93 used by BuildRenderTree, which calls
        // this method from inside its own elements.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "service");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "service__left");
        builder.AddAttribute(5, CssScope);

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "service__desc");
        builder.AddAttribute(8, CssScope);
        // A manually changed amount takes precedence over the rule text. For example, DepositType
        // 1 with DepositAmount 20 reads as 20 per person, but once IsChangedAmount is 1 it reads
        // as a custom deposit.
        if (fee.IsChangedAmount == 1)
        {
            builder.AddMarkupContent(9, "自定义押金\r\n");
        }
        else if (feeRule.DepositType == 1)
        {
            builder.AddMarkupContent(10, "按用餐人数收取￥");
            builder.AddContent(11, feeRule.DepositAmount.ToString("g0"));
            builder.AddMarkupContent(12, "元/人\r\n");
        }
        else
        {
            builder.AddMarkupContent(13, "固定收取￥");
            builder.AddContent(14, feeRule.DepositAmount.ToString("g0"));
            builder.AddMarkupContent(15, "元/单\r\n");
        }
        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "service__amount-row");
        builder.AddAttribute(18, CssScope);
        // StatusCode 0 shows only the amount. Any other status also shows an edit button, which
        // opens ChangeFeeAmount for this fee.
        if (fee.StatusCode == 0)
        {
            builder.OpenElement(19, "span");
            builder.AddAttribute(20, "class", "service__amount b-cn-money");
            builder.AddAttribute(21, CssScope);
            builder.AddContent(22, fee.OriginAmount);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(23, "span");
            builder.AddAttribute(24, "class", "service__amount b-cn-money");
            builder.AddAttribute(25, CssScope);
            builder.AddContent(26, fee.OriginAmount);
            builder.CloseElement();

            builder.OpenElement(27, "button");
            builder.AddAttribute(28, "class", "service__amount-update-btn");
            builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeFeeAmount(fee)));
            builder.AddAttribute(30, CssScope);
            builder.AddMarkupContent(31, "修改");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "service__right");
        builder.AddAttribute(34, CssScope);

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "service__enalble");
        builder.AddAttribute(37, CssScope);
        builder.AddMarkupContent(38, $"<span class=\"service__enalble-label\" {CssScope}>收取押金</span>");

        builder.OpenComponent<Switch>(39);
        builder.AddComponentParameter(40, "TValue", "bool");
        // The switch is on only for StatusCode 1. Its change handler passes the new value on as
        // isUsed.
        builder.AddComponentParameter(41, "Value", fee.StatusCode == 1);
        builder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => ChangePrepareFeeUseStatus(v, fee)));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "m-modal prepare-amount-modal");
        builder.AddAttribute(52, "data-flag", "PrepareAmountDialog");
        builder.AddAttribute(53, CssScope);

        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "m-modal__header");
        builder.AddAttribute(56, CssScope);
        builder.AddMarkupContent(57, $"<div class=\"m-modal__title\" {CssScope}>押金</div>");

        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "m-modal__close-btn");
        builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(61, CssScope);
        builder.AddMarkupContent(62, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "m-modal__body prepare-amount-modal__body j-mouse-y-scroll");
        builder.AddAttribute(65, CssScope);
        if (OrderLogic != null)
        {
            // With several orders, each fee gets a heading with its table name. A single order is
            // shown without a heading.
            if (orderFeeMaps.Count > 1)
            {
                foreach (var (order, fee) in orderFeeMaps)
                {
                    builder.OpenElement(66, "div");
                    builder.AddAttribute(67, "class", "category");
                    builder.AddAttribute(68, CssScope);

                    builder.OpenElement(69, "div");
                    builder.AddAttribute(70, "class", "category__title");
                    builder.AddAttribute(71, CssScope);
                    builder.AddMarkupContent(72, "桌台:");
                    builder.AddContent(73, order.DisplayTableName);
                    builder.CloseElement();

                    builder.OpenElement(74, "div");
                    builder.AddAttribute(75, "class", "category__content");
                    builder.AddAttribute(76, CssScope);
                    BuildFeeContent(builder, fee);
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            else
            {
                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "category");
                builder.AddAttribute(79, CssScope);

                builder.OpenElement(80, "div");
                builder.AddAttribute(81, "class", "category__content");
                builder.AddAttribute(82, CssScope);

                // Takes the fee from the map's first entry. The order itself isn't needed when
                // there is no heading.
                var (_, fee) = orderFeeMaps.FirstOrDefault();
                BuildFeeContent(builder, fee);

                builder.CloseElement();
                builder.CloseElement();
            }
        }
        builder.CloseElement();

        builder.OpenElement(83, "div");
        builder.AddAttribute(84, "class", "m-modal__footer");
        builder.AddAttribute(85, CssScope);

        builder.OpenElement(86, "div");
        builder.AddAttribute(87, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(88, CssScope);

        builder.OpenElement(89, "button");
        builder.AddAttribute(90, "class", "m-modal__btn m-modal__btn--default");
        // Both this button and the header close icon call the parameterless Close.
        builder.AddAttribute(91, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(92, CssScope);
        builder.AddMarkupContent(93, "关闭");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
