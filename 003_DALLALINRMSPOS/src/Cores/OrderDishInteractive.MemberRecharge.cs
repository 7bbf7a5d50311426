/*
 * Wraps the two member-deposit service calls, a card recharge and a deposit item reward, in the
 * container's loading-timer call so the screen shows a busy indicator while each one awaits the
 * service, and hands the resulting ConsumptionLogic back to the caller unchanged.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;

namespace DALLALIN.RMS.POS.Cores;

public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    /// <summary>
    /// Runs the deposit payment under the loading timer so the screen shows progress until the
    /// service returns.
    /// </summary>
    private async Task<ConsumptionLogic> RechargePay(ConsumptionDepositData deposit)
    {
        var result = await Container.InvokeInLoadingWithLoadingTimer<ConsumptionLogic>(() =>
            Service.MemberDeposit(deposit.AddDeposit, deposit.Card, deposit.PayParam), "支付中...");
        return result;
    }

    /// <summary>
    /// Follows the same pattern as RechargePay, but for a deposit order entry: the whole view model
    /// goes to DepositItemReward, and its ConsumptionLogic is passed straight back.
    /// </summary>
    private async Task<ConsumptionLogic> RechargeReward(DepositOrderListViewModel deposit)
    {
        var result = await Container.InvokeInLoadingWithLoadingTimer<ConsumptionLogic>(() =>
            Service.DepositItemReward(deposit), "支付中...");
        return result;
    }
}
