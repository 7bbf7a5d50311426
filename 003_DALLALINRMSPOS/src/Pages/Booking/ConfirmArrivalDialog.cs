/*
 * Shows a modal for one booking order, named by BookingOrderId, with two actions: confirm that the
 * guest has arrived, or confirm arrival and open the table in one step. Each action first checks
 * the operator's POS rights and returns without acting if a check fails. On success the dialog
 * closes with DialogResult.Yes. The close icon calls the parameterless Close instead.
 * BuildRenderTree builds the markup by hand and puts the CssScope attribute on every element.
 */
#pragma warning disable 1591

namespace DALLALIN.RMS.POS.Pages.Booking
{
    using BootstrapBlazor.Components;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using DALLALIN.RMS.BusinessLogicCommon.Enums;
    using DALLALIN.RMS.Models.Entitys;
    using DALLALIN.RMS.POS.Components;
    using DALLALIN.RMS.POS.Components.Cores;
    using DALLALIN.RMS.POS.Cores;
    using System.Collections.Concurrent;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;

    public class ConfirmArrivalDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// This attribute name is added to each element and is also written literally inside the
        /// markup strings below; both must match for the scoped styles to reach the elements.
        /// </summary>
        private const string CssScope = "b-zs6lppx00x";

        [Parameter]
        public long BookingOrderId { get; set; }

        /// <summary>
        /// Only the arrival right is checked. The server call, the info message and Close run in
        /// that order inside the loading wrapper, so if BookConfirmArrival throws, no success
        /// message is shown and the dialog stays open.
        /// </summary>
        private async Task ConfirmArrivalOnly()
        {
            if (!await RightVerifyPower(Role.PosOperateType.BookingOrderConfirmArrival))
                return;

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                await DALLALIN.RMS.POS.Cores.UIHelper.BookConfirmArrival(BookingOrderId);
                await AlertDialog.ShowInfoMessage("确认到店成功");
                await Close(DialogResult.Yes);
            }, "加载中，请稍候...", null, null, 200);
        }

        /// <summary>
        /// Both rights must pass, checked in this order: arrival, then table opening. If either
        /// fails, the lambda returns before BookOpenTable, so nothing changes and the dialog stays
        /// open. Unlike ConfirmArrivalOnly, this path shows no success message of its own and runs
        /// its checks inside Invoke.
        /// </summary>
        private async Task ConfirmArrivalAndOpenTable()
        {
            await Invoke(async () =>
            {
                // 到店权限
                if (!await RightVerifyPower(Role.PosOperateType.BookingOrderConfirmArrival))
                    return;
                // 开台权限
                if (!await RightVerifyPower(Role.PosOperateType.TableOpenTable))
                    return;

                await DALLALIN.RMS.POS.Cores.UIHelper.BookOpenTable(AlertDialog,BookingOrderId);

                await Close(DialogResult.Yes);

            });
        }

        /// <summary>
        /// The sequence numbers are fixed literals that Blazor uses to diff renders, so each call
        /// site keeps its own number, and a new element needs a number that is not already used.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal m-modal--confirm confirm-arrival-modal");
            builder.AddAttribute(2, "data-flag", "ConfirmArrivalDialog");
            builder.AddAttribute(3, CssScope);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-zs6lppx00x>到店开台</div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // The explicit Func<Task> selects the parameterless Close overload, because Close is
            // also called with a result value.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-zs6lppx00x></i>");
            builder.CloseElement();
            builder.CloseElement();

            // 提示内容
            builder.AddMarkupContent(14, "<div class=\"m-modal__body\" b-zs6lppx00x><div class=\"m-modal__message\" b-zs6lppx00x>若仅确认顾客到店,并释放桌台预订标记,可点击\"到店,暂不开台\"</div></div>");

            // 按钮栏
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "m-modal__footer");
            builder.AddAttribute(17, CssScope);
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(20, CssScope);

            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "class", "m-modal__btn m-modal__btn--default");
            // The secondary button confirms arrival only and leaves the table closed.
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmArrivalOnly));
            builder.AddAttribute(24, CssScope);
            builder.AddMarkupContent(25, "到店,暂不开台");
            builder.CloseElement();

            builder.OpenElement(27, "button");
            builder.AddAttribute(28, "class", "m-modal__btn m-modal__btn--primary");
            // The primary button does both steps through ConfirmArrivalAndOpenTable.
            builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmArrivalAndOpenTable));
            builder.AddAttribute(30, CssScope);
            builder.AddMarkupContent(31, "快速开台");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
