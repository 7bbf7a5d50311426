/*
 * Renders the available payment methods as a horizontal strip of clickable items and tracks which
 * one is current. When the parent passes no list, the methods are taken from
 * DataCache.Instance.PaymentTypes during initialization. Clicking an item stores it as
 * CurrentPayment and raises CurrentPaymentChanged, a pair suited to two-way binding with the
 * parent. The item whose PaymentPatternId matches the current one carries the selected class.
 */
using Microsoft.AspNetCore.Components;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Components
{
    /// <summary>
    /// 支付方式列表
    /// </summary>
    public class PaymentListComp : BaseComponent
    {
        /// <summary>
        /// 数据源
        /// </summary>
        [Parameter]
        public List<BiPaymentPatternInfo> PaymentList { get; set; }

        /// <summary>
        /// 当前选中的类型
        /// </summary>
        [Parameter]
        public BiPaymentPatternInfo CurrentPayment { get; set; }

        /// <summary>
        /// 选中类型改变事件
        /// </summary>
        [Parameter]
        public EventCallback<BiPaymentPatternInfo> CurrentPaymentChanged { get; set; }

        protected override Task OnInitializedAsync()
        {
            // The cache fallback runs only once, at initialization. A list supplied by the parent
            // is kept as is, and an empty list passed later is not replaced from the cache.
            if (PaymentList.IsNullOrEmpty())
            {
                PaymentList = DataCache.Instance.PaymentTypes;
            }
            return base.OnInitializedAsync();
        }        

        private async Task OnPayChanged(BiPaymentPatternInfo payInfo)
        {
            // The local assignment comes first, so the highlight moves on the next render even if
            // the parent does not pass the new value back.
            this.CurrentPayment = payInfo;
            await this.CurrentPaymentChanged.InvokeAsync(payInfo);
        }

        private string GetImgUrl(BiPaymentPatternInfo paymentInfo)
        {
            string img = "支付方式_自定义_2x";
            switch (paymentInfo.PaymentPatternType)
            {
                case 10: img = "images/pay_method/cash-icon.png"; break;
                case 20: img = "images/pay_method/member-icon.png"; break;
                case 40: img = "images/pay_method/backcard-icon.png"; break;
                case 50: img = "images/pay_method/credit-icon.png"; break;
                case 70: img = "images/pay_method/deposit-icon.png"; break;
                case 60: img = "images/pay_method/alipay-icon.png"; break;
                case 100: img = "images/pay_method/custom-icon.png"; break;
                case 101: img = "images/pay_method/custom-icon.png"; break;
                case 102: img = "images/pay_method/custom-icon.png"; break;
                default:break;
            }

            return img;
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "pay-methods j-mouse-x-scroll");
            __builder.AddAttribute(2, "b-fmers0y6v5");
            foreach (var payInfo in PaymentList)
            {
                // Selection is decided by id. With no CurrentPayment the comparison falls back to
                // 0L, so only a method whose PaymentPatternId is 0 would be highlighted.
                string selectedClass = payInfo.PaymentPatternId == (CurrentPayment?.PaymentPatternId ?? 0L) ? "selected" : "";
                __builder.OpenElement(3, "div");
                __builder.AddAttribute(4, "class", "pay-methods__item " + selectedClass);
                // The lambda captures this iteration's payInfo, so each item's click reports its
                // own method to OnPayChanged.
                __builder.AddAttribute(5, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => this.OnPayChanged(payInfo)));
                __builder.AddAttribute(6, "b-fmers0y6v5");
                __builder.OpenElement(7, "div");
                // The icon is chosen purely by CSS: the numeric PaymentPatternType is appended as
                // a modifier class. For example, type 10 gives pay-methods__icon--10.
                __builder.AddAttribute(8, "class", "pay-methods__icon pay-methods__icon--" + payInfo.PaymentPatternType.ToString());
                __builder.AddAttribute(9, "b-fmers0y6v5");
                __builder.CloseElement();
                __builder.AddMarkupContent(10, "\r\n            ");
                __builder.OpenElement(11, "span");
                __builder.AddAttribute(12, "class", "pay-methods__name");
                __builder.AddAttribute(13, "b-fmers0y6v5");
                __builder.AddContent(14, payInfo.PaymentPatternName);
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
    }
}
