/*
 * Renders one order fee as a clickable row with a tag, the fee's type name, a timing status and
 * the original amount. Clicking anywhere on the row runs OrderFeeSelectEvent, which hands the
 * bound ServiceFee to the parent's OnOrderFeeSelectEvent function. The status cell is filled only
 * for time-billed fees whose amount has not been changed, and it reflects the stop or start state
 * of the fee's time record. A null ServiceFee renders nothing.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Common;
using DALLALIN.RMS.POS.Shared;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Log;
using System;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Components
{
    /// <summary>
    /// 订单服务费/押金组件（台位费）
    /// </summary>
    public class OrderServiceFeeComp : BaseComponent
    {
        /// <summary>
        /// 传入的服务费数据
        /// </summary>
        [Parameter]
        public OrderFeeData ServiceFee { get; set; }

        [Parameter]
        public ConsumptionLogic AmountLogic { get; set; }

        [Parameter]
        public Func<OrderFeeData, Task> OnOrderFeeSelectEvent { get; set; }

        /// <summary>
        /// Forwards the currently bound fee to the parent; when no handler is supplied, the click
        /// does nothing. Because it is wired through EventCallback.Factory, this component
        /// re-renders after the awaited handler finishes.
        /// </summary>
        private async Task OrderFeeSelectEvent()
        {
            if (OnOrderFeeSelectEvent == null)
            {
                return;
            }

            await OnOrderFeeSelectEvent.Invoke(this.ServiceFee);
        }
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if ((ServiceFee != null))
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "service");
                // The callback is created with this component as receiver. The click therefore
                // awaits OrderFeeSelectEvent and then re-renders this component.
                __builder.AddAttribute(2, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OrderFeeSelectEvent));
                __builder.AddAttribute(3, "b-hcncsmrxem");
                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "class", "service__tag");
                __builder.AddAttribute(6, "b-hcncsmrxem");
                // Only OrderFeeType.Deposit gets the deposit tag; every other fee type falls
                // through to the service tag.
                if ((ServiceFee.FeeType == OrderFeeType.Deposit))
                {
                    __builder.AddMarkupContent(7, "押金\r\n");
                }
                else
                {
                    __builder.AddMarkupContent(8, "服务\r\n");
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(9, "\r\n        ");
                __builder.OpenElement(10, "div");
                __builder.AddAttribute(11, "class", "service__label");
                __builder.AddAttribute(12, "b-hcncsmrxem");
                __builder.AddContent(13, ServiceFee.FeeTypeName);
                __builder.CloseElement();
                __builder.AddMarkupContent(14, "\r\n        ");
                __builder.OpenElement(15, "div");
                __builder.AddAttribute(16, "class", "service__status");
                __builder.AddAttribute(17, "b-hcncsmrxem");
                // Timing text appears only when the plan is ByTimeMinutes and IsChangedAmount is
                // 0. Any other plan, or a non-zero IsChangedAmount, leaves the status cell empty,
                // although the div itself is still written.
                if ((ServiceFee.ServiceFeeType == ServiceFeePlanType.ByTimeMinutes
                    && ServiceFee.IsChangedAmount == 0))
                {
                    if ((ServiceFee.ServiceTimeRecord.Status == ServiceFeeTimeStatus.Stop))
                    {
                        // With a positive StopDuration, the stopped state also shows AutoStartTime
                        // followed by the resume text. With 0 or less, only the paused text
                        // appears.
                        if (ServiceFee.ServiceTimeRecord.StopDuration > 0)
                        {
                            __builder.OpenElement(18, "span");
                            __builder.AddAttribute(19, "b-hcncsmrxem");
                            __builder.AddContent(20, ServiceFee.ServiceTimeRecord.AutoStartTime);
                            __builder.AddMarkupContent(21, "继续计时\r\n                            ");
                            __builder.CloseElement();
                        }
                        // The paused text is written for every stopped record, after the optional
                        // resume span.
                        __builder.AddMarkupContent(22, "已暂停\r\n");
                    }
                    else if ((ServiceFee.ServiceTimeRecord.Status == ServiceFeeTimeStatus.Start))
                    {
                        // A record in Start shows the running text; statuses other than Stop and
                        // Start add nothing to the cell.
                        __builder.AddMarkupContent(23, "计时中\r\n");
                    }
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(24, "\r\n        ");
                __builder.OpenElement(25, "div");
                __builder.AddAttribute(26, "class", "service__amount");
                __builder.AddAttribute(27, "b-hcncsmrxem");
                // OriginAmount is shown with the general 'g0' format and no currency sign, unlike
                // the amounts in the item lists.
                __builder.AddContent(28, ServiceFee.OriginAmount.ToString("g0"));
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }

    }
}
