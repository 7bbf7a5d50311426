/// 注意。 交互方法 SetXX
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Pages.SharePages;

namespace DALLALIN.RMS.POS.Cores;


public sealed partial class OrderDishInteractive:BaseOrderDishInteractive,IAsyncDisposable
{
    /// <summary>
    /// 使用订单已绑定的订金支付
    /// </summary>
    private async Task<ConsumptionLogic> PayWithConsumptionDeposit(ConsumptionDepositData deposit)
    {
        // The amount is capped at whichever is smaller, the deposit's balance or the order's
        // outstanding obligation. For example, a balance of 500 against 320 owed pays 320, and 180
        // stays on the deposit. The Auth fields come from the authorising staff member and the
        // Operator fields from the staff member currently logged in.
        await Service.DepositPay(new DepositPayParamVModel
        {
            Amount = Math.Min(deposit.BalanceAmount, Service.OrderLogic.TotalObligationAmount),
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            DepositOrderId = deposit.DepositId,
            DepositSerial = deposit.DepositSerial,
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            ConsumptionDepositId = deposit.Id
        });
        // The caller gets the OrderLogic held by Service as it stands after DepositPay has
        // finished.
        return Service.OrderLogic;
    }

    /// <summary>
    /// 订金绑定到当前单据，并用订金支付
    /// </summary>
    private async Task<ConsumptionLogic> BindDepositAndPay(DepositOrderListViewModel deposit)
    {
        // The deposit must be bound, then recorded on the consumption, then looked up, and only
        // then paid. This is because the payment needs the Id of the consumption deposit record
        // that is created next. IsBindConsumption is passed as 0.
        await new DepositService().DepositBindConsumption(new DepositBindConsumptionParamModel
        {
            DepositOrderId = deposit.Id,
            DepositSerial = deposit.SerialNumber,
            ConsumptionId = Service.OrderLogic.Consumption.Id,
            ConsumptionSerialNumber = Service.OrderLogic.Consumption.SerialNumber,
            IsBindConsumption = 0
        });

        // TotalAmount and RemainAmount are both set from the deposit's RemainAmount, so the new
        // record's total is the balance left on the deposit rather than its original amount. The
        // second argument is null.
        await Service.CreateConsumptionDeposit(new CreateConsumptionDepositParamVModel
        {
            CustomerName = deposit.CustomerName,
            CustomerPhone = deposit.CustomerPhone,
            DepositOrderId = deposit.Id,
            DepositType = deposit.Type,
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            PaymentName = deposit.PaymentPatternName,
            RemainAmount = deposit.RemainAmount,
            SerialNumber = deposit.SerialNumber,
            TotalAmount = deposit.RemainAmount,
            DepositCreateTime = deposit.CreatedOn
        }, null);

        // This lookup only succeeds if the record created above is already present in
        // OrderLogic.ConsumptionDeposits. If several records share this DepositId, the first one
        // is used.
        var consumptionDeposit = Service.OrderLogic.ConsumptionDeposits.FirstOrDefault(c => c.DepositId == deposit.Id);
        if (consumptionDeposit == null)
        {
            // This is thrown before any payment is made, but the bind and create calls above have
            // already run by this point.
            throw new MessageException("订金数据不存在");
        }

        // The same min cap applies here, using RemainAmount from the list view model. The payment
        // is tied to the consumption deposit record found above through its Id.
        await Service.DepositPay(new DepositPayParamVModel
        {
            Amount = Math.Min(deposit.RemainAmount, Service.OrderLogic.TotalObligationAmount),
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            DepositOrderId = deposit.Id,
            DepositSerial = deposit.SerialNumber,
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            ConsumptionDepositId = consumptionDeposit.Id
        });
        // The same OrderLogic that Service holds is returned once binding and payment have both
        // completed.
        return Service.OrderLogic;
    }
}
