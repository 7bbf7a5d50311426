/*
 * Refunds the remaining deposit balance of the current consumption through a dialog, and hands off
 * navigation to checkout. The refund method reads a cached config policy to pick one of two dialog
 * components. It builds the same parameter model for either dialog from
 * Service.OrderLogic.ConsumptionDeposits: the remaining total, the table names, and one refund
 * item per deposit. It then returns the dialog's per-deposit responses to the caller. The checkout
 * method only raises an operation event through the shared ExecuteOpeation dispatcher.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.Print;
using Microsoft.Extensions.Localization;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using SqlSugar;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Pages.Deposit;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 点菜 交互基类
    /// </summary>
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        /// <summary>
        /// 退订金、退并桌（易生支付）
        /// </summary>
        /// <returns></returns>
        internal async Task<List<DepositRefundResponseModel>?> OnDepositRefundAndTransferForROrPOrS()
        {
            // Starts as an empty list but is always overwritten by the dialog result. That result
            // is nullable, so the method can return null; in that case no failure message is
            // shown.
            var responseModelList = new List<DepositRefundResponseModel>();

            // Read from the cached online config on every call, so a config change applies from
            // the next refund without rebuilding this object.
            var depositHandlingPolicyForRemainingBalance = DataCache.Instance.OnlineConfig.DepositHandlingPolicyForRemainingBalance;

            // Policies 2 and 3 use the dialog with the on-screen keyboard off, and only policy 3
            // sets IsOnlyTransfer. Any other value, including 0 or 1, falls to the else branch
            // with the keyboard on. Each item pre-fills RefundAmount and OperationAmount with that
            // deposit's full BalanceAmount. Example: deposits of 100 and 50 give RemainAmount 150
            // and two items of 100 and 50.
            if (depositHandlingPolicyForRemainingBalance == 2 || depositHandlingPolicyForRemainingBalance == 3)
            {
                // 易生支付 仅退订金 和 仅并桌退订金
                List<DepositRefundResponseModel>? responseList = await Container.AlertDialog.ShowDialog<DepositRefundOrTransferDialog, List<DepositRefundResponseModel>>(new DialogCompOption
                {
                    Title = "退订金",
                    IsKeyboard = false,
                    Size = Size.Medium,
                    ComponentParamters = new Dictionary<string, object>
                    {
                        {
                            "ParamModel",
                            new DepositOrderRefundAndTransferParamModel {
                                RemainAmount = Service.OrderLogic.ConsumptionDeposits.Sum(x => x.BalanceAmount),
                                TableNames = Service.OrderLogic.Consumption.TableNames,
                                IsOnlyTransfer = depositHandlingPolicyForRemainingBalance == 3,
                                Items = Service.OrderLogic.ConsumptionDeposits.Select(x => new DepositOrderRefundParamModel {
                                    BusinessId = x.DepositId,
                                    DepositSerial = x.DepositSerial,
                                    PaymentPatternName = x.PaymentName,
                                    RefundAmount = x.BalanceAmount,
                                    OperationAmount = x.BalanceAmount
                                }).ToList()
                            }
                        }
                    }
                });

                responseModelList = responseList;

                // The failure message appears when the list is not null and no entry has PayStatus
                // SUCCESS. An empty list therefore also shows it, because Any is false. If even
                // one deposit succeeds, the message is skipped, so partial failures stay silent
                // here.
                if(responseModelList != null && !responseModelList.Any(x => x.PayStatus == PayStatus.SUCCESS)) {
                    await Container.AlertDialog.ShowInfoMessage("退订金失败！");
                }
            }
            else
            {
                // 易生支付 退订金
                List<DepositRefundResponseModel>? responseList = await Container.AlertDialog.ShowDialog<DepositRefundAndTransferDialog, List<DepositRefundResponseModel>>(new DialogCompOption
                {
                    Title = "退订金",
                    IsKeyboard = true,
                    Size = Size.Medium,
                    ComponentParamters = new Dictionary<string, object>
                    {
                        {
                            "ParamModel",
                            new DepositOrderRefundAndTransferParamModel {
                                RemainAmount = Service.OrderLogic.ConsumptionDeposits.Sum(x => x.BalanceAmount),
                                TableNames = Service.OrderLogic.Consumption.TableNames,
                                Items = Service.OrderLogic.ConsumptionDeposits.Select(x => new DepositOrderRefundParamModel {
                                    BusinessId = x.DepositId,
                                    DepositSerial = x.DepositSerial,
                                    PaymentPatternName = x.PaymentName,
                                    RefundAmount = x.BalanceAmount,
                                    OperationAmount = x.BalanceAmount
                                }).ToList()
                            }
                        }
                    }
                });

                responseModelList = responseList;

                // Same rule as the first branch: shown for an empty list or when no entry
                // succeeded, and skipped for null or for at least one success.
                if(responseModelList != null && !responseModelList.Any(x => x.PayStatus == PayStatus.SUCCESS)) {
                    await Container.AlertDialog.ShowInfoMessage("退订金失败！");
                }
            }

            // The caller gets each deposit's response and must check PayStatus itself to learn
            // which refunds went through.
            return responseModelList;
        }

        /// <summary>
        /// 去结账页面
        /// </summary>
        /// <returns></returns>
        internal async Task OnToCheckoutPage()
        {
            // Navigation itself is done by the shared operation dispatcher. This method only tags
            // the event as ToCheckoutPage.
            await ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.ToCheckoutPage });
        }
    }
}
