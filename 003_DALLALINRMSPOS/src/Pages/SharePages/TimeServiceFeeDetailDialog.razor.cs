/*
 * Shows a dialog titled with a time-based service fee plan's name, with close buttons.
 * OnInitializedAsync picks the plan once: TimeFee.FeeRuleVm when TimeFee is supplied, otherwise
 * the DeepCloneByEmit result of FeePlan. Two private handlers close with a
 * TimeServiceFeeDetailDialogResult whose Type and Data carry either an amount or a start time. The
 * close icon and the 关闭 button close with no result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class TimeServiceFeeDetailDialog : BaseDialog<TimeServiceFeeDetailDialogResult>
{
    /// <summary>
    /// 点餐时间服务费
    /// </summary>
    [Parameter]
    public OrderFeeData TimeFee { set; get; }

    /// <summary>
    /// 时间服务费
    /// </summary>
    [Parameter]
    public ServiceFeePlanVModel FeePlan { set; get; }

    /// <summary>
    /// Set in OnInitializedAsync. The title reads it through null-conditionals, so an unset plan or
    /// ServiceFeePlan gives an empty title rather than an exception.
    /// </summary>
    private ServiceFeePlanVModel plan;

    [Parameter]
    public ConsumptionLogic OrderLogic { set; get; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // TimeFee takes precedence, and FeePlan is read only when TimeFee is null.
        if (TimeFee != null)
        {
            plan = TimeFee.FeeRuleVm;
        }
        else
        {
            plan = FeePlan.DeepCloneByEmit();
        }
    }

    /// <summary>
    /// Type 1 carries the amount converted with ToStr, so the caller has to parse Data back into a
    /// number.
    /// </summary>
    private Task OnChangeAmountSuccess(decimal amount)
    {
        return Close(new TimeServiceFeeDetailDialogResult { Type = 1, Data = amount.ToStr() });
    }

    /// <summary>
    /// Type 2 passes the date string through unchanged.
    /// </summary>
    private Task OnChangeBeginTimeSuccess(string date)
    {
        return Close(new TimeServiceFeeDetailDialogResult { Type = 2, Data = date });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal time-service-modal");
        builder.AddAttribute(2, "data-flag", "TimeServiceFeeDetailDialog");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal__header");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "m-modal__title");
        builder.AddContent(7, plan?.ServiceFeePlan?.PlanName);
        builder.CloseElement();
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddMarkupContent(11, "<i class=\"iconfont icon-modal-close\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(12, "<div class=\"m-modal__body time-service-modal__body\"></div>");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-modal__footer");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "m-modal__btns m-modal__btns--avg");
        builder.OpenElement(17, "button");
        builder.AddAttribute(18, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddContent(20, "关闭");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
