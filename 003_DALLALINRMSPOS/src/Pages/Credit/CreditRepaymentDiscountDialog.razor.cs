/*
 * Asks for a waiver amount and returns it as a decimal when the dialog closes, with
 * MaxDiscountAmount as the shown limit. RemainAmount and ShowText are worked out again on each
 * read from the parameter and the current text. Submit rejects a missing or non-positive value by
 * throwing MessageException inside Invoke.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Credit
{
    public partial class CreditRepaymentDiscountDialog : BaseDialog<decimal>
    {
        /// <summary>
        /// 最大减免金额
        /// </summary>
        [Parameter] public decimal MaxDiscountAmount { get; set; }

        /// <summary>
        /// 减免金额
        /// </summary>
        private string DiscountAmountStr { get; set; }

        /// <summary>
        /// 还差金额计算
        /// </summary>
        private decimal RemainAmount => MaxDiscountAmount - DiscountAmountStr.ToDecimal();

        /// <summary>
        /// 描述文字动态显示
        /// </summary>
        private string ShowText => $"不能超过{MaxDiscountAmount}元";

        /// <summary>
        /// 输入框
        /// </summary>
        DallalinInput inputComp;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 发送按键前的触发方法
        /// </summary>
        /// <returns></returns>
        private async Task OnBeforSendKey()
        {
            //发送按键前的触发方法
            await Invoke(async () =>
            {
                // If no text box has focus (per isTextFoucs), focus goes back to the discount
                // input before the key is sent.
                if (!await JSRuntime.InvokeAsync<bool>("isTextFoucs"))
                {
                    await inputComp.FocusAsync();
                }
            });
        }

        public override Task Submit()
        {
            return Invoke(async () =>
            {
                // Null text, "0" or "-5" throws and the dialog stays open; "12.5" closes it with
                // 12.5.
                if (DiscountAmountStr == null || DiscountAmountStr.ToDecimal() <= 0)
                {
                    throw new MessageException("请输入正确的支付金额！");
                }
                
                await Close(DiscountAmountStr.ToDecimal());
            });
        }

    }
}
