/*
 * Code-behind for a Blazor component that shows one time-based service fee and lets the user
 * change either its amount or its start time through dialogs. On initialization it takes the fee
 * plan from the bound fee record, or from a deep clone of the FeePlan parameter when no record is
 * bound, and caches that plan's time rule. The edit actions only collect new values and report
 * them to the parent through event callbacks; the parent applies the change.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.SharePages;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public partial class TimeFeeDetailComp
    {
        public int tabtype = 1;
        [Parameter]
        public BusinessLogicCommon.OrderAmountLogic.OrderFeeData TimeFee { get; set; }

        [Parameter]
        public ServiceFeePlanVModel FeePlan { get; set; }
        [Parameter]
        public BusinessLogicCommon.OrderAmountLogic.ConsumptionLogic OrderLogic { get; set; }

        [Parameter]
        public EventCallback<(long feeId, decimal amount)> ChangeAmountSuccess { get; set; }
        [Parameter]
        public EventCallback<(long feeId, string beginTime)> ChangeBeginTimeSuccess { get; set; }

        /// <summary>
        /// Both fields are set once in OnInitializedAsync.
        /// </summary>
        ServiceTimeRuleConfig timeRule;
        ServiceFeePlanVModel plan;
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            if (TimeFee != null)
            {
                this.plan = this.TimeFee.FeeRuleVm;
            }
            else
            {
                this.plan = this.FeePlan.DeepCloneByEmit();
            }
            // Requires the chosen plan to have a non-null ServiceFeePlan.
            this.timeRule = this.plan.ServiceFeePlan.TimeRuleVm;
        }

        Task ChangeAmount()
        {
            return Invoke(async () =>
            {
                // The prompt warns that changing the amount clears all timing data; any answer
                // other than Yes aborts before the dialog opens.
                var r = await AlertDialog.ShowConfirm("修改计时金额将清除所有计时信息，是否继续？", "操作提示");
                if (r != BootstrapBlazor.Components.DialogResult.Yes)
                {
                    return;
                }
                DialogCompOption option = new DialogCompOption
                {
                    Title = "修改计时金额",
                    Size = BootstrapBlazor.Components.Size.Large,
                    ComponentParamters = new Dictionary<string, object>
                    {
                        {"Title","修改计时金额" }
                    }
                };
                // A null result means no amount was entered, so the parent is not notified.
                var feeRuleConfig = await AlertDialog.ShowDialog<ChangeServiceFeeAmountDialog, BusinessLogicCommon.OrderAmountLogic.BusinessParams.ChangeServiceFeeParamVModel>(option);
                if (feeRuleConfig != null)
                {
                    if (this.ChangeAmountSuccess.HasDelegate)
                    {
                        // TimeFee is read without a null check here, so this action assumes a
                        // bound fee record.
                        await this.ChangeAmountSuccess.InvokeAsync((this.TimeFee.Id, feeRuleConfig.Amount));
                    }
                }
            });
        }
        async Task ChangeBeginTime()
        {
            if (TimeFee == null) return;
            // The start-time change is permission-gated; a failed check ends the action silently.
            var exc = await RightVerifyPower(PosOperateType.POS_TIME_BEGIN_CHANGE);
            if (!exc)
            {
                return;
            }
            DialogCompOption option = new DialogCompOption
            {
                Title = "修改计时开始时间",
                Size = BootstrapBlazor.Components.Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    {"MinDateTime", this.OrderLogic.Orders.FirstOrDefault(t=>t.Order.Id==this.TimeFee.OrderId).Order.CreatedOn},
                    {"CurrentDateTime", this.TimeFee.ServiceTimeRecord.BeginTime },
                }
            };
            var newTime = await AlertDialog.ShowDialog<ChangeTimeServiceBeginTimeDialog, DateTime>(option);
            // A default DateTime counts as no selection, and an unchanged time is ignored, so the
            // parent only hears about real changes.
            if (!DateTimeCoreUtil.IsDefaultDateTime(newTime) && newTime != this.TimeFee.ServiceTimeRecord.BeginTime)
            {
                if (this.ChangeBeginTimeSuccess.HasDelegate)
                {
                    // The new time is sent as a formatted string, not a DateTime.
                    await this.ChangeBeginTimeSuccess.InvokeAsync((this.TimeFee.Id, newTime.ToDateTimeString()));
                }
            }

        }
    }
}
