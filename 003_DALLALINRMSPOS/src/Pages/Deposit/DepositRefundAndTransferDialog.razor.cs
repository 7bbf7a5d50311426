/*
 * Refunds a list of deposits one at a time, then closes with a response for each refund whose
 * outcome was confirmed or looked up. Each deposit gets its own trade number. That number is used
 * first for the refund request and then, if the request does not clearly succeed, for a status
 * lookup. Any response that ends as successful prints a refund ticket. A deposit rejected with a
 * business message is shown to the user and left out of the list passed to Close, and cancelling
 * closes with null.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Deposit;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Deposit
{
    /// <summary>
    /// 订金退款弹窗
    /// </summary>
    public partial class DepositRefundAndTransferDialog : BaseDialog<List<DepositRefundResponseModel>>
    {
        /// <summary>
        /// 参数模型(含菜品详情)
        /// </summary>
        [Parameter]
        public DepositOrderRefundAndTransferParamModel ParamModel { get; set; } = null!;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        public override async Task Close()
        {
            // Cancelling hands back null, whereas Submit closes with a list that may be empty.
            await base.Close(null);
        }

        public override async Task Submit()
        {
            var result = new DepositRefundResponseModel();
            // Collects the confirmed successes plus every looked-up response, including lookups
            // that failed or could not be made.
            var totalRes = new List<DepositRefundResponseModel>();

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                foreach (var item in ParamModel.Items)
                {
                    bool isError = false;
                    // Built before the request, so the same number can be used for the status
                    // lookup when the outcome is unclear.
                    var refundTradeNo = $"200{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}";

                    try
                    {
                        // Only OperationAmount is refunded, and the rest of RefundAmount is sent
                        // as TransferAmount. For example, an item with RefundAmount 100 and
                        // OperationAmount 30 sends RefundAmount 30 and TransferAmount 70.
                        result = await new DepositService().DepositOrderRefundAsync(new DepositOrderRefundParamModel
                        {
                            BusinessId = item.BusinessId,
                            RefundAmount = item.OperationAmount,
                            TransferAmount = item.RefundAmount - item.OperationAmount,
                            OperationAmount = item.OperationAmount,
                            IsOnlyRefund = false,
                            TradeNo = refundTradeNo,
                            Remark = "结账时退还多付的订金",
                        });

                        //退款成功, 打印小票
                        if (result.PayStatus == PayStatus.Successed)
                        {
                            totalRes.Add(result);
                            await OnRefundPrint(result);
                            // Skips the lookup, which is needed only when success was not
                            // confirmed.
                            continue;
                        }

                        // Any other status is confirmed through the lookup below.
                        isError = true;
                    }
                    catch (Exception ex)
                    {
                        // A business-rule message means the server rejected the refund, so the
                        // message is shown, no lookup is made and the deposit is left out of the
                        // results; any other error leaves the outcome unknown.
                        if (ex is not MessageException)
                        {
                            isError = true;
                        }
                        else
                        {
                            await AlertDialog.ShowErrorMessage(ex.Message);
                        }
                    }
                    
                    //请求报错, 则走查询接口
                    if (isError)
                    {
                        try
                        {
                            // Looks the refund up by the trade number sent above, so a refund that
                            // went through despite an error is still recorded and printed.
                            result = await new DepositService().DepositOrderRefundSearchAsync(refundTradeNo, null);
                        }
                        catch (Exception ex)
                        {
                            // A failed lookup still produces an entry that carries only the error
                            // message, which marks this deposit's outcome as unknown.
                            result = new DepositRefundResponseModel { ErrMsg = ex.Message };
                        }

                        totalRes.Add(result);

                        //退款成功, 打印小票
                        if (result.PayStatus == PayStatus.Successed)
                        {
                            await OnRefundPrint(result);
                        }
                    }
                }

                
                // Closes with the collected responses only after every deposit has been attempted.
                await Close(totalRes);
            });
        }

        /// <summary>
        /// 退订金打印小票
        /// </summary>
        Task OnRefundPrint(DepositRefundResponseModel depositRefundResponse)
        {
            // Runs inside its own loading wrapper. It queues one refund ticket and then saves the
            // queued print records.
            return InvokeInLoadingWithLoadingTimer(async () =>
            {
                var printService = new PrintService();

                // The ticket shows the refunded amount twice: once as the total and once against
                // the payment pattern named in the response.
                await printService.AddTicketPrintTask(new RefundDepositPrintModel
                {
                    OrgName = ShopConfig.Instance.ShopName,
                    TableNo = ParamModel.TableNames,
                    DepositNumber = depositRefundResponse.BusinessNumber,
                    DepositType = BusinessType.Deposit.GetDescription(),
                    RefundReason = depositRefundResponse.RefundReason,
                    OperatorName = ServiceContext.Current.User.DisplayName,
                    PayRecords =
                    [
                        new() { PayTotalAmount = depositRefundResponse.RefundAmount.DecimalToStr()},
                        new()
                        {
                            PaymentPatternName = depositRefundResponse.PaymentPatternName,
                            PayAmount = depositRefundResponse.RefundAmount.DecimalToStr()
                        }
                    ],
                }, PrintTicketType.Deposit_Order_Refund);

                await printService.BatchSaveRecord();
            });
        }
    }
}
