/*
 * Waives the whole bill of the current order and settles it, as one partial piece of
 * OrderDishInteractive. FreeOrderCheckOut runs in a fixed order: a yes/no confirmation, a
 * permission check for the free-amount operation, building the free-order parameters, a promotion
 * conflict check with an optional second confirmation, then settlement through
 * Service.StandartFreeOrder. Any of the prompts can end the method before settlement is called.
 */
using BootstrapBlazor.Components;
using Microsoft.Extensions.Configuration;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Print;
using SkiaSharp;
using SqlSugar;
using System.Collections.Concurrent;
using System.Drawing;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using Size = BootstrapBlazor.Components.Size;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// OrderDishInteractive。 不可重写，重写会丢失数据的。可以按需求重新方法，并赋值即可。
    /// </summary>
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        /// <summary>
        /// ev is dynamic, so ReasonId and ReasonText are bound only at run time; if the object
        /// lacks them, building freeParam throws instead of failing to compile.
        /// </summary>
        public async Task FreeOrderCheckOut(dynamic ev)
        {
            if (await Container!.AlertDialog.ShowConfirm("确定要免单并结账吗？") == DialogResult.Yes)
            {
                decimal inputAmount = TryConvertUtil.ToDecimal(Service!.OrderLogic.Consumption.TotalOriginAmount);
                // Settlement goes ahead only when this check for OrderSettlementFreeAmount returns
                // true; otherwise the method returns without building any parameters.
                if (await Container!.RightVerifyPower(Role.PosOperateType.OrderSettlementFreeAmount, 0, "",
                    async () =>
                    {
                        return "";
                    }, async (t) =>
                    {
                        return "";
                    }))
                {
                    // The authorizing staff comes from LocalData.AuthStaff fields and the operator
                    // from the current staff, so the record can name two different people.
                    var freeParam = new FreeOrderParamVModel()
                    {
                        ReasonId = ev.ReasonId,
                        ReasonName = ev.ReasonText,
                        AuthId = LocalData.AuthStaffId,
                        AuthName = LocalData.AuthStaffName,
                        OperatorId = LocalData.CurrentStaffId,
                        OperatorName = LocalData.CurrentStaffName,
                        PrintSettleBill = PrintSetteBill
                    };
                    // The conflict check runs on the same freeParam that is later passed to
                    // StandartFreeOrder.
                    List<string> conflictPromotions = Service.OrderLogic.CheckManualFreeOrderPromoConflict(freeParam);
                    if (conflictPromotions.IsNullOrEmpty() == false)
                    {
                        // The dialog shows the manual free-order promotion against the conflicting
                        // ones; any result other than Yes, including closing it, cancels the
                        // checkout.
                        if (await Container.AlertDialog.ShowDialog<OrderPromoConflictMsgDialog, DialogResult>(new DialogCompOption
                        {
                            Title = "提醒",
                            Size = Size.Large,
                            ComponentParamters = new Dictionary<string, object>
                            {
                                ["CurrentPromoCode"] = PromotionCode.ManualFreeOrderAmountPromo,
                                ["ConflictPromos"] = conflictPromotions,
                            }
                        }) != DialogResult.Yes)
                        {
                            return;
                        }
                    }
                    // Checkout runs inside the loading wrapper so the indicator and timer stay up
                    // until StandartFreeOrder finishes. The waiver is settled through the free-order
                    // path of the service, using freeParam.
                    await Container.InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        await Service.StandartFreeOrder(freeParam);
                    });
                }
            }
        }
    }
}
