/*
 * Collects a reason for reversing a credit repayment and submits the reversal for the parent
 * component. OnConfirm requires a non-empty Remark on the passed ParamModel, stamps it with a
 * fresh TradeNo and sends the reversal request. If that request throws or does not report success,
 * a follow-up query by the same TradeNo decides whether to show an error and keep the dialog open,
 * or to close it with Yes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.Credit;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.POS.Pages.Credit
{
    /// <summary>
    /// 撤销还款原因对话框
    /// </summary>
    public partial class CreditRepaymentReverseDialog
    {
        /// <summary>
        /// 接收父组件传过来的撤销还款参数
        /// </summary>
        [Parameter]
        public RepaymentReverseParamModel ParamModel { get; set; }

        /// <summary>
        /// 当前输入字数统计属性
        /// </summary>
        private int CurrentCharCount => ParamModel?.Remark?.Length ?? 0;

        /// <summary>
        /// 自定义关闭方法
        /// </summary>
        /// <returns></returns>
        public async Task Cancel()
        {
            // The No result tells the caller that nothing was submitted.
            await Close(DialogResult.No);
        }

        /// <summary>
        /// 确定按钮执行方法
        /// </summary>
        /// <returns></returns>
        private async Task OnConfirm()
        {
            // A null ParamModel also lands here, so the code below can assume ParamModel is set.
            if (string.IsNullOrEmpty(ParamModel?.Remark))
            {
                await AlertDialog.ShowInfoMessage("请输入撤销还款理由");
                return;
            }

            var result = new CreditRepaymentResponseModel();
            await InvokeInLoading(async () =>
            {
                 // TradeNo is "200", then the shop code, then a snowflake id. It is set before the
                 // call so the later query can look up the same trade even if the first request
                 // throws.
                 ParamModel.TradeNo = $"{200}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}";
                 try
                 {
                     var service = new CreditService();
                     // Any result other than Success falls through to the query below, as an
                     // exception does.
                     result = await service.CreditRepaymentReserveAsync(ParamModel);
                     if (result.PayStatus == PayStatus.Success)
                     {
                         await Close(DialogResult.Yes);
                         return;
                     }
                 }
                 catch (Exception)
                 {
                     // 捕获异常，继续执行后续的查询逻辑
                 }
                 try
                 {
                     var service = new CreditService();
                     result = await service.CreditRepaymentReserveSearchAsync(ParamModel.TradeNo);
                     // Only Reversed counts as confirmed here. Any other status shows the error
                     // and returns, leaving the dialog open so the user can retry.
                     if (result.PayStatus != PayStatus.Reversed)
                     {
                         await AlertDialog.ShowErrorMessage(result.ErrMsg ?? "撤销还款失败");
                         return;
                     }
                 }
                 catch (Exception ex)
                 {
                     // result may still hold the earlier response here, so only its ErrMsg is
                     // overwritten.
                     result.ErrMsg = ex.Message;
                     await AlertDialog.ShowErrorMessage(result.ErrMsg);
                 }
                 // The dialog closes with Yes when the query confirms success or cannot answer, so
                 // the caller should refresh rather than trust the outcome.
                 await Close(DialogResult.Yes);
             }, @"加载中，请稍候...");
        }
    }
}
