/*
 * Settles an mPOS order from an existing deposit order. The steps run in order: check the request
 * and the caller's payment role, link the deposit to the consumption, add it as a consumption
 * deposit, and pay from it. A single consumption service carries the order state through every
 * step, and its order logic is returned.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using SqlSugar;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// mPOS基础服务类
    /// </summary>
    public partial class MPosService : BaseWebApiServiceFacade
    {
        public async Task<MPosSettlePayResult> MPosSettleDepositPayWithCreate(MPosDepositPayWithCreateRequest request)
        {
            // A missing request or a non-positive deposit order id stops the call before any role
            // check or data change.
            if (request == null || request.DepositOrderId <= 0)
            {
                throw new Common.Exceptions.MessageException("参数错误");
            }

            CheckRole(Role.PosOperateType.MPosPayment, "");

            var consumptionService = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            var authInfo = Business.Infrastructure.ServiceContext.Current.User;
            // With no current user, the payment is recorded under staff id 0 and an empty name.
            long authId = authInfo?.StaffId ?? 0;
            string authName = authInfo?.DisplayName ?? "";

            // The binding call runs first, with IsBindConsumption set to 0, before the deposit is
            // added to the consumption.
            await new DepositService().DepositBindConsumption(new DepositBindConsumptionParamModel
            {
                DepositOrderId = request.DepositOrderId,
                DepositSerial = request.DepositSerial,
                ConsumptionId = request.ConsumptionId,
                ConsumptionSerialNumber = request.ConsumptionSerialNumber,
                IsBindConsumption = 0,
            });

            // TotalAmount and RemainAmount both take request.RemainAmount. The null is cast so
            // that the overload taking a SqlSugarClient is chosen.
            await consumptionService.CreateConsumptionDeposit(new CreateConsumptionDepositParamVModel
            {
                DepositOrderId = request.DepositOrderId,
                SerialNumber = request.DepositSerial,
                PaymentName = request.PaymentName,
                TotalAmount = request.RemainAmount,
                RemainAmount = request.RemainAmount,
                CustomerName = request.CustomerName,
                CustomerPhone = request.CustomerPhone,
                DepositType = (DepositType)request.DepositType,
                DepositCreateTime = request.DepositCreateTime,
            }, (SqlSugarClient)null);

            // If no consumption deposit matches this deposit order id after creation, the method
            // throws, and no payment is made.
            var consumptionDeposit = consumptionService.OrderLogic.ConsumptionDeposits
                .FirstOrDefault(m => m.DepositOrderId == request.DepositOrderId);
            if (consumptionDeposit == null)
            {
                throw new Common.Exceptions.MessageException("订金数据不存在");
            }

            // The payment is capped at what is still owed. For example, a balance of 300 against
            // 120 owed pays 120.
            await consumptionService.DepositPay(new DepositPayParamVModel
            {
                Amount = Math.Min(consumptionDeposit.BalanceAmount, consumptionService.OrderLogic.TotalObligationAmount),
                AuthId = authId,
                AuthName = authName,
                DepositOrderId = request.DepositOrderId,
                DepositSerial = request.DepositSerial,
                OperatorId = authId,
                OperatorName = authName,
                ConsumptionDepositId = consumptionDeposit.Id,
            });

            // For the AfterPayment context, FlushPending is skipped.
            if (request.OrderContextType != Models.ViewModels.MPos.MPosOrderContextType.AfterPayment)
            {
                await FlushPending();
            }

            return new MPosSettlePayResult
            {
                Success = true,
                OrderLogic = BuildOrderLogicResult(consumptionService),
            };
        }
    }
}
