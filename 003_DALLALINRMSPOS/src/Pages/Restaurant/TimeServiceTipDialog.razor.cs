/*
 * Asks before checkout whether running time-based service fees should be stopped, listing each
 * order's table name and timer fee. The list is built once at initialization from the supplied
 * ConsumptionLogic. The three buttons close the dialog with Status 1, with Status 2, or with no
 * result object, which tells the caller which choice the user made.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using System.ComponentModel.DataAnnotations;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    public class TimeServiceTipDialog : BaseDialog<TimeServiceTipDialogResult>
    {
        private const string cssScope = "b-gid3nad3fx";

        /// <summary>
        /// Must be set before initialization, since OnInitializedAsync iterates its Orders
        /// directly.
        /// </summary>
        [Parameter]
        public ConsumptionLogic OrderLogic { get; set; }

        /// <summary>
        /// Pairs of an order and its time-fee entry, at most one pair per order.
        /// </summary>
        List<(OrderData, OrderFeeData)> timerFees = new List<(OrderData, OrderFeeData)>();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            foreach (var item in OrderLogic.Orders)
            {
                // Only the first time-fee entry of each order is listed; orders without one are
                // skipped.
                var timerFee=item.OrderFees.Where(t=>t.ServiceFeeType== ServiceFeePlanType.TimeFee).FirstOrDefault();
                if (timerFee!=null)
                {
                    timerFees.Add((item.Order,timerFee));
                }
            }
        }
        private Task DoStop()
        {
            // Status 1 means stop the timers and collect payment, matching the primary button.
            return Close(new TimeServiceTipDialogResult() { Status = 1 });
        }

        private Task NoStop()
        {
            // Status 2 means collect payment while the timers keep running.
            return Close(new TimeServiceTipDialogResult() { Status = 2 });
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal m-modal--confirm tst-modal");
            builder.AddAttribute(2, "data-flag", "TimeServiceTipDialog");
            builder.AddAttribute(3, cssScope);
            // The static header is added as raw markup, so it carries the scope attribute inline
            // instead of through AddAttribute; its title asks whether to stop the listed timers
            // before checkout.
            builder.AddMarkupContent(4, "<div class=\"m-modal__header\" b-gid3nad3fx><div class=\"m-modal__title\" b-gid3nad3fx>以下计时正在进行中，收银前是否停止计时？</div></div>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-modal__body tst-modal__body");
            builder.AddAttribute(7, cssScope);
            // With no running timers the body stays empty, but all three buttons still render.
            if (!timerFees.IsNullOrEmpty())
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "timerfee-list");
                builder.AddAttribute(10, cssScope);
                foreach (var (order, fee) in timerFees)
                {
                    builder.OpenElement(11, "div");
                    builder.AddAttribute(12, "class", "timerfee-list__item");
                    builder.AddAttribute(13, cssScope);
                    builder.AddContent(14, order.DisplayTableName);
                    builder.AddContent(15, " -- ");
                    builder.AddContent(16, fee.FeeTypeName);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(17, " ");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "m-modal__footer");
            builder.AddAttribute(20, cssScope);
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "m-modal__btns m-modal__btns--avg footer-btns");
            builder.AddAttribute(23, cssScope);

            builder.OpenElement(24, "button");
            builder.AddAttribute(25, "class", "m-modal__btn m-modal__btn--default footer-btns__btn");
            // Cancel calls the base Close without a result object, unlike the other two buttons.
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(27, cssScope);
            builder.AddContent(28, "取消");
            builder.CloseElement();
            builder.AddMarkupContent(29, " ");

            builder.OpenElement(30, "button");
            builder.AddAttribute(31, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NoStop));
            builder.AddAttribute(33, cssScope);
            builder.AddContent(34, "不停止,先收款");
            builder.CloseElement();
            builder.AddMarkupContent(35, " ");

            builder.OpenElement(36, "button");
            builder.AddAttribute(37, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DoStop));
            builder.AddAttribute(39, cssScope);
            builder.AddContent(40, "停止并收款");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Result returned by the dialog. Status is 1 for stop-and-collect and 2 for
    /// collect-without-stopping; this code sets no other value.
    /// </summary>
    public class TimeServiceTipDialogResult
    {
        public int Status { get; set; }
    }
}
