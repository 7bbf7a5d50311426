/*
 * Shows one deposit order's details and lets the cashier reprint its receipt, refund it or
 * transfer it. On initialization the order is fetched by DepositOrderId into Detail, which every
 * later action reads without a null check. Reprint and refund printing each build a print model
 * with two payment records, queue it on a new PrintService and then call BatchSaveRecord. Refund
 * first applies the online refund restriction, then opens DepositRefundDialog, and only a
 * Completed result leads to printing and closing. Transfer opens DepositTransferDialog and closes
 * this dialog when that returns Yes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Deposit;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Deposit
{
    public partial class DepositDetailDialog
    {
        /// <summary>
        /// Set by the component that opens this dialog; it is the id sent to
        /// GetDepositOrderDetailAsync.
        /// </summary>
        [Parameter]
        public long DepositOrderId { get; set; }

        /// <summary>
        /// Filled once by ShowDetail. It is handed to child dialogs under the parameter name
        /// "Detail", so those components must declare a parameter with that exact name.
        /// </summary>
        public DepositOrderDetailViewModel Detail { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The detail is loaded before the base initialization runs, so the first render
            // already has Detail when the fetch succeeded.
            await ShowDetail();

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 显示订金详情
        /// </summary>
        private async Task ShowDetail()
        {
            // The wrapper's return value is the API result, so Detail holds whatever
            // GetDepositOrderDetailAsync returned.
            Detail = await InvokeInLoadingWithLoadingTimer(async () =>
            {
                return await new DepositApi().GetDepositOrderDetailAsync(DepositOrderId);
            });
        }

        /// <summary>
        /// 订金补打
        /// </summary>
        private Task OnReprint()
        {
            return InvokeInLoadingWithLoadingTimer(async () =>
            {
                PrintService printService = new PrintService();
                // The first record carries only the total and the second carries the payment
                // method. Both use ReceiveAmount, so a 200 deposit prints a total of 200 and one
                // method line of 200. The operator is the user currently logged in.
                await printService.AddTicketPrintTask(new DepositPrintModel
                {
                    OrgName = ShopConfig.Instance.ShopName,
                    TableNo = Detail.TableName,
                    DepositNumber = Detail.SerialNumber,
                    DepositType = Detail.TypeDes,
                    CustomerName = Detail.CustomerName,
                    CustomerPhone = Detail.CustomerPhone,
                    Remark = Detail.Remark,
                    OperatorName = ServiceContext.Current.User.DisplayName,
                    PayRecords = new List<BasePrintModel.PaymentRecord>(2)
                    {
                        new BasePrintModel.PaymentRecord()
                        {
                            PayTotalAmount = Detail.ReceiveAmount.DecimalToStr()
                        },
                        new BasePrintModel.PaymentRecord()
                        {
                            PaymentPatternName = Detail.PaymentPatternName,
                            PayAmount = Detail.ReceiveAmount.DecimalToStr()
                        }
                    }
                }, PrintTicketType.DepositReceiptsRetail);
                await printService.BatchSaveRecord();
            });
        }


        /// <summary>
        /// 退款
        /// </summary>
        public async Task Refund()
        {
            // Restriction mode 2 allows a refund only on the business day the deposit was created.
            // Mode 3 allows it only while creation lies within DaysUntilDepositCollection days of
            // the current clock time. Any other value skips both checks. For example, with mode 3,
            // 3 days and a deposit made 5 days ago, now minus 3 days is later than CreatedOn, so
            // the refund is blocked.
            var currentDate = DataCache.Instance.CurrentBusinessDate;
            if
            (
                (DataCache.Instance.OnlineConfig.RestrictPosDepositRefund == 2 && currentDate != Detail.CreatedOn.Date)
                ||
                (DataCache.Instance.OnlineConfig.RestrictPosDepositRefund == 3
                && DateTime.Now.AddDays(-DataCache.Instance.OnlineConfig.DaysUntilDepositCollection) > Detail.CreatedOn
                )
            )
            {
                // Returning here stops the refund dialog from opening at all.
                await AlertDialog.ShowErrorMessage("已超过收银设备可退时限");
                return;
            }

            var option = new DialogCompOption
            {
                Title = "退订金",
                IsKeyboard = true,
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>()
                            {
                                { nameof(Detail),Detail }
                            }
            };

            // A null response or a status other than Completed leaves this dialog open and prints
            // nothing.
            var depositRefundResponse = await AlertDialog.ShowDialog<DepositRefundDialog, DepositRefundResponseModel>(option);
            if (depositRefundResponse != null && depositRefundResponse.PayStatus == PayStatus.Completed)
            {
                // Printing is awaited before Close, so the caller receives Yes only after the
                // refund receipt has been queued and saved.
                await OnRefundPrint(depositRefundResponse);
                await Close(DialogResult.Yes);
            }
        }

        /// <summary>
        /// 订金退款打印
        /// </summary>
        /// <param name="depositRefundResponse">订金退款结果</param>
        private Task OnRefundPrint(DepositRefundResponseModel depositRefundResponse)
        {
            return InvokeInLoadingWithLoadingTimer(async () =>
            {
                PrintService printService = new PrintService();
                // Unlike reprint, both amounts come from RefundAmount, and the operator is the
                // deposit's creator (CreatedByName) rather than the current user.
                await printService.AddTicketPrintTask(new RefundDepositPrintModel
                {
                    OrgName = ShopConfig.Instance.ShopName,
                    TableNo = Detail.TableName,
                    DepositNumber = Detail.SerialNumber,
                    DepositType = Detail.TypeDes,
                    CustomerName = Detail.CustomerName,
                    CustomerPhone = Detail.CustomerPhone,
                    Remark = Detail.Remark,
                    RefundReason = depositRefundResponse.RefundReason,
                    OperatorName = Detail.CreatedByName,
                    PayRecords = new List<BasePrintModel.PaymentRecord>(2)
                    {
                        new BasePrintModel.PaymentRecord()
                        {
                            PayTotalAmount = depositRefundResponse.RefundAmount.DecimalToStr()
                        },
                        new BasePrintModel.PaymentRecord()
                        {
                            PaymentPatternName = Detail.PaymentPatternName,
                            PayAmount = depositRefundResponse.RefundAmount.DecimalToStr()
                        }
                    }
                }, PrintTicketType.DepositRetailRefundReceipt);
                await printService.BatchSaveRecord();
            });
        }

        /// <summary>
        /// Opens the transfer dialog with the same option shape and title as the refund dialog,
        /// passing Detail under the same key.
        /// </summary>
        public async Task Transfer()
        {
            var option = new DialogCompOption
            {
                Title = "退订金",
                IsKeyboard = true,
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>()
                {
                    { nameof(Detail),Detail }
                }
            };

            // This method prints nothing; it only closes with Yes when the transfer dialog reports
            // Yes.
            var result = await AlertDialog.ShowDialog<DepositTransferDialog, DialogResult>(option);
            if (result == DialogResult.Yes)
            {
                await Close(DialogResult.Yes);
            }
        }
    }
}
