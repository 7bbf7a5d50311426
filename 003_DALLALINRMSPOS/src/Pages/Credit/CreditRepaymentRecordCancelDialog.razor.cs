/*
 * Reverses a credit repayment from a dialog that requires a reason before submitting. On submit,
 * it builds a trade number from a fixed prefix, the shop code and a SnowFlake id, then asks the
 * credit service to reverse the repayment. If the service does not report the repayment as
 * reversed, or throws, it queries the reversal status by that same trade number. The dialog closes
 * with Yes only when a reversed status is seen; otherwise it shows an error and closes with No.
 */
using System.Threading.Tasks; // for Close() Task
using Microsoft.AspNetCore.Components;
using BootstrapBlazor.Components; // for DialogResult enum
using DALLALIN.RMS.Models.ViewModels.Credit; // for CreditRepaymentApplyResponseModel
using DALLALIN.RMS.POS.Components.Cores; // for BaseDialog
using DALLALIN.RMS.Business.Services.Credit; // for CreditService
using DALLALIN.RMS.Business.Infrastructure; // for ShopConfig
using DALLALIN.RMS.Common.SnowFlake; // for SnowFlakeUtil
using DALLALIN.RMS.BusinessLogicCommon.Enums; // for PayStatus enum
using System; // for Exception

namespace DALLALIN.RMS.POS.Pages.Credit
{
    public partial class CreditRepaymentRecordCancelDialog : BaseDialog<DialogResult>
    {
        [Parameter]
        public RepaymentReverseParamModel ParamModel { get; set; }

        /// <summary>
        /// Remark length, falling back to 0 when the parameter model or its remark is null.
        /// </summary>
        private int CurrentCharCount => ParamModel?.Remark?.Length ?? 0;

        /// <summary>
        /// 取消按钮事件(关闭弹窗)
        /// </summary>
        public override async Task Close()
        {
            await Close(DialogResult.No);
        }

        /// <summary>
        /// 提交按钮事件(调用还款撤销接口)
        /// </summary>
        public override async Task Submit()
        {
            // A null model or an empty remark stops the submit here, before a trade number is
            // created or any service is called.
            if (string.IsNullOrEmpty(ParamModel?.Remark))
            {
                await AlertDialog.ShowInfoMessage("请输入撤销还款理由");
                return;
            }

            // 1. 用于承接当前操作结果的变量
            CreditRepaymentResponseModel result = new CreditRepaymentResponseModel();

            // 2. 加载
            await InvokeInLoading(async () =>
            {
                // 生成交易流水号
                ParamModel.TradeNo = $"{200}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}";

                // 第一阶段撤销请求
                try
                {
                    // Exceptions from this call are swallowed, so the status query below still
                    // runs and can confirm a reversal the service completed.
                    result = await new CreditService().CreditRepaymentReserveAsync(ParamModel);

                    // 撤销已完成时直接关闭弹窗
                    if (result.PayStatus == PayStatus.Reversed)
                    {
                        await Close(DialogResult.Yes);
                        return;
                    }
                }
                catch (Exception)
                {
                }

                // 处理单据支付订单收款状态为撤销支付中的场合，转入第二阶段的撤销状态查询
                try
                {
                    // This looks up the trade number assigned above, so that number must not
                    // change between the two calls.
                    result = await new CreditService().CreditRepaymentReserveSearchAsync(ParamModel.TradeNo);

                    if (result?.PayStatus == PayStatus.Reversed)
                    {
                        await Close(DialogResult.Yes);
                        return;
                    }

                    // When the service gives no error text, the generic "not completed" message is
                    // shown instead.
                    await AlertDialog.ShowErrorMessage(string.IsNullOrEmpty(result?.ErrMsg) ? "撤销还款未完成" : result.ErrMsg);
                }
                catch (Exception ex)
                {
                    result.ErrMsg = ex.Message;
                    await AlertDialog.ShowErrorMessage(result.ErrMsg);
                }

                // The dialog closes with No when the reversal is not confirmed as completed.
                await Close(DialogResult.No);
            }, "加载中，请稍候...");
        }
    }
}
