/*
 * Collects the amount for one credit-account repayment, shows the figures, submits the payment and
 * returns a CreditRepaymentResponseModel when the dialog closes. The incoming
 * ParamModel.ActualAmount fills the input and also sets maxAmount, which is the base for
 * remainAmount. While the user types, OnAmountChanged writes the value back into ParamModel.
 * Submit checks the text and sets ActualAmount and RepaymentAmount. It then calls CreditService to
 * pay, and if that does not report success it looks up the result by ParamModel.TradeNo before
 * closing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Services.Credit;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.WinForms.Controls;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Credit
{
    /// <summary>
    /// 信用账户-还款-金额录入
    /// </summary>
    public partial class CreditRepaymentDialog : BaseDialog<CreditRepaymentResponseModel>
    {
        /// <summary>
        /// 请求参数
        /// </summary>
        [Parameter]
        public CreditRepaymentPayParamModel ParamModel { get; set; }
        /// <summary>
        /// 支付方式信息
        /// </summary>
        [Parameter]
        public BiPaymentPatternInfo Payment { get; set; }
        /// <summary>
        /// 标题文字
        /// </summary>
        string pageDesc = "";
        /// <summary>
        /// 确认按钮文字
        /// </summary>
        string buttonDesc = "";
        /// <summary>
        /// 输入金额
        /// </summary>
        string InputAmount = "";
        /// <summary>
        /// 最大支付金额
        /// </summary>
        decimal maxAmount = 0;
        /// <summary>
        /// 还差金额
        /// </summary>
        decimal remainAmount { get => maxAmount - ParamModel.ActualAmount; }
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
            // The starting amount fills both the input text and the cap, so for 120.50 the box
            // shows "120.50" and remainAmount starts at 0.
            InputAmount = ParamModel.ActualAmount.ToString();
            maxAmount = ParamModel.ActualAmount;
            // The stored number is cast to PaymentPatternType: Credit gets the collection wording,
            // PassCredit and Undefined get the bookkeeping wording, and any other value leaves
            // both texts empty.
            switch ((PaymentPatternType)Payment.PaymentPatternType)
            {
                case PaymentPatternType.Credit:
                    pageDesc = "本次收款金额";
                    buttonDesc = "收款";
                    break;
                case PaymentPatternType.PassCredit:
                case PaymentPatternType.Undefined:
                    pageDesc = "本次记账金额";
                    buttonDesc = "记账";
                    break;
            }
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 在渲染完成后触发的方法。
        /// </summary>
        /// <param name="firstRender">指示是否为首次渲染。</param>
        /// <returns></returns>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // After the first render the method waits 100 ms and then focuses the amount
                // input; the null check covers the case where the reference to the input has not
                // been set.
                await Task.Delay(100);
                if (inputComp != null)
                {
                    await inputComp.FocusAsync();
                }
            }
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
                // The JS function isTextFoucs reports whether a text box has focus; if none does,
                // focus goes back to the amount input so the key lands there.
                if (!await JSRuntime.InvokeAsync<bool>("isTextFoucs"))
                {
                    await inputComp.FocusAsync();
                }
            });
        }

        /// <summary>
        /// 处理金额变更
        /// </summary>
        void OnAmountChanged()
        {
            // Keeps ActualAmount in step with the typed text, so remainAmount = maxAmount -
            // ActualAmount; with a max of 100, typing 30 shows 70.
            ParamModel.ActualAmount = InputAmount.ToDecimal();
        }

        /// <summary>
        /// 提交支付
        /// </summary>
        /// <returns></returns>
        public override async Task Submit()
        {
            var result = new CreditRepaymentResponseModel();
            // Each failed check shows an error and then closes the dialog with an empty response
            // model, so the caller gets a result either way.
            if (string.IsNullOrEmpty(InputAmount))
            {
                await AlertDialog.ShowErrorMessage("金额不能为空");
                //关闭弹窗
                await Close(result);
                return;
            }
            if (InputAmount.ToDecimal() <= decimal.Zero)
            {
                await AlertDialog.ShowErrorMessage("金额必需大于0");
                //关闭弹窗
                await Close(result);
                return;
            }
            ParamModel.ActualAmount = InputAmount.ToDecimal();
            // RepaymentAmount includes the waived part, so paying 80 with a discount of 20 records
            // a repayment of 100.
            ParamModel.RepaymentAmount = ParamModel.ActualAmount + ParamModel.DiscountAmount;
            

            //支付
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                try
                {
                    // Only a Success status closes the dialog here; any other status, or an
                    // exception other than MessageException, falls through to the result query
                    // below.
                    result = await new CreditService().CreditRepaymentPayAsync(ParamModel);
                    if (result.PayStatus == PayStatus.Success)
                    {
                        //关闭弹窗
                        await Close(result);
                        return;
                    }
                }
                catch (MessageException msg)
                {
                    // A MessageException from the pay call shows its text and returns, so no query
                    // is made and no Close happens in this path.
                    await AlertDialog.ShowErrorMessage(msg.Message);
                    return;
                }
                catch (Exception)
                {
                }

                //查询支付结果
                try
                {
                    // The query by TradeNo supplies the final result, and the dialog closes with
                    // it whatever its status.
                    result = await new CreditService().CreditRepaymentPaySearchAsync(ParamModel.TradeNo);
                    //关闭弹窗
                    await Close(result);
                }
                catch (MessageException msg)
                {
                    await AlertDialog.ShowErrorMessage(msg.Message);
                    await Close(result);
                }
                catch (Exception)
                {
                    // Any other error shows a fixed message and closes with the result held so
                    // far, which is either the pay response or the empty model.
                    await AlertDialog.ShowErrorMessage("还款支付失败");
                    await Close(result);
                }
            }, "加载中，请稍候...");
        }
    }
}
