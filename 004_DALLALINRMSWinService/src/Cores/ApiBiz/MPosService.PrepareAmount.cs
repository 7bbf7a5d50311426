/*
 * Handles two cashier-side actions on the mobile POS. PrepareAmount collects a deposit on a
 * consumption: it validates input and permissions, records the prepare amount, and routes payment
 * by the payment pattern of the chosen method. It then prints a deposit ticket and, except for
 * extra-order contexts, flushes pending work before returning the serialized order logic.
 * PrintOrderMenuAgainAsync reprints a saved pre-order menu by deserializing its stored content
 * into a print model. Both queue print tasks and then call BatchSaveRecord on the same
 * PrintService instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Deposit;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels.MPos;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

public partial class MPosService : BaseWebApiServiceFacade
{
    /// <summary>
    /// 收取押金
    /// </summary>
    public async Task<OrderLogicResult> PrepareAmount(PrepareAmountRequest request)
    {
        // All three checks run before any permission check or lookup, so bad input never reaches
        // storage; zero counts as missing for ids and amounts.
        if (request == null || request.ConsumptionId <= 0)
        {
            throw new MessageException("参数错误");
        }
        if (request.Amount <= 0)
        {
            throw new MessageException("押金金额必须大于0");
        }
        if (request.PaymentPatternId <= 0)
        {
            throw new MessageException("请选择支付方式");
        }

        // The base permission is always checked; a second permission is needed only when the
        // amount differs from the one on file, see below.
        CheckRole(Role.PosOperateType.PaymentSingleAndPrepayment, "");

        var consumptionBatch = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);

        // Suppose the order already has a ReSetMembershipFee fee whose original amount is 200 and
        // 150 is requested; the operator then also needs EditPrepayAmount. When no such fee exists
        // or the amounts match, no extra check runs.
        var reSetServicefeePay = consumptionBatch.OrderLogic.OrderFees?.FirstOrDefault(r => r.FeeCode == OrderFeeCode.ReSetMembershipFee.ToString());
        if (reSetServicefeePay != null && reSetServicefeePay.OriginAmount != request.Amount)
        {
            CheckRole(Role.PosOperateType.EditPrepayAmount, "");
        }

        // Group orders are rejected after the permission checks but before anything is written.
        if (consumptionBatch.OrderLogic.IsGroupOrder)
        {
            throw new MessageException("团体台不支持收取押金");
        }
        // With no logged-in user the operator is recorded as id 0 with an empty name, and the same
        // operator is also used as the authorizer.
        var operatorId = ServiceContext.Current.User?.StaffId ?? 0;
        var operatorName = ServiceContext.Current.User?.DisplayName ?? "";

        var changeParam = new ChangeServiceFeeParamVModel
        {
            OperatorName = operatorName,
            OperatorId = operatorId,
            AuthId = operatorId,
            AuthName = operatorName,
            Amount = request.Amount
        };
        // The prepare amount is written to the consumption before the payment is taken.
        await consumptionBatch.CreateOrUpdatePrepareAmount(request.Amount, changeParam);

        // The payment method is looked up in the cached payment type list by PaymentPatternId, and
        // its PaymentPatternType selects the payment route.
        var paymentType = DataCache.Instance.PaymentTypes.FirstOrDefault(r => r.PaymentPatternId == request.PaymentPatternId);
        if (paymentType == null)
            throw new MessageException("支付方式不存在");
        var payPattern = (PaymentPatternType)paymentType.PaymentPatternType;
        switch (payPattern)
        {
            // Cash, bank card and other pay each post a payment of the full deposit amount,
            // flagged IsForPreparePay so it is booked as a prepayment.
            case PaymentPatternType.Cash:
                await consumptionBatch.CashPay(new CashPayParamVModel
                {
                    Amount = request.Amount,
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    IsForPreparePay = true
                }, paymentType);
                break;
            case PaymentPatternType.BankCart:
                await consumptionBatch.BankPay(new BankPayParamVModel
                {
                    Amount = request.Amount,
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    IsForPreparePay = true
                }, paymentType);
                break;
            case PaymentPatternType.OtherPay:
                await consumptionBatch.CustomPay(new CustomPayParamVModel
                {
                    Amount = request.Amount,
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    IsForPreparePay = true
                }, paymentType);
                break;
            case PaymentPatternType.ValnetecPay:
                // 扫码支付：已完成的扣款记录在 PosConsumptionPayInfo 里，此处只标记为押金
                if (request.PaidPayInfoId == null || request.PaidPayInfoId.Value <= 0)
                {
                    throw new MessageException("扫码支付请先通过消费单扫码支付完成扣款");
                }
                // Only the IsForDeposit column is updated. If no pay record is found for the id,
                // nothing is changed and no error is raised.
                var orderBusiness = new OrderBusiness();
                var payInfo = await orderBusiness.GetByIdAsync<PosConsumptionPayInfo>(request.PaidPayInfoId.Value);
                if (payInfo != null)
                {
                    payInfo.IsForDeposit = 1;
                    orderBusiness.Update(payInfo, ["IsForDeposit"]);
                }
                break;
            default:
                // Any other pattern fails with the method's display name in the message.
                throw new MessageException($"MPOS押金收取暂不支持该支付方式: {paymentType.PaymentPatternName}");
        }
        
        // 打印押金单
        try
        {
            // Printing errors are logged and swallowed, so the method still returns normally after
            // a payment has been taken.
            var printService = new PrintService();
            await printService.AddTicketPrintTask(new DepositPrintModel
            {
                OrgName = ShopConfig.Instance.ShopName,
                TableNo = consumptionBatch.OrderLogic?.Consumption?.TableNames??"",
                DepositNumber = consumptionBatch.OrderLogic.Consumption.SerialNumber,
                DepositType = "押金",
                CustomerName = string.Empty,
                CustomerPhone = string.Empty,
                Remark = string.Empty,
                OperatorName = operatorName,
                PayRecords = new List<BasePrintModel.PaymentRecord>(2)
                {
                    new BasePrintModel.PaymentRecord
                    {
                        // The first record carries only the total, and the second carries the
                        // method name and paid amount. Both use the request amount, since the
                        // deposit is taken as one payment.
                        PayTotalAmount = request.Amount.DecimalToStr()
                    },
                    new BasePrintModel.PaymentRecord
                    {
                        PaymentPatternName = paymentType.PaymentPatternName,
                        PayAmount = request.Amount.DecimalToStr()
                    }
                }
            }, PrintTicketType.DepositTicket);
            await printService.BatchSaveRecord();
        }
        catch (Exception ex)
        {
            LogUtil.Error("MPOS打印押金单错误", ex);
        }

        // Flushing pending work is skipped only for the Extra context.
        if (request.OrderContextType != MPosOrderContextType.Extra)
            await FlushPending();
        return BuildOrderLogicResult(consumptionBatch);
    }

    /// <summary>
    /// 再次打印
    /// </summary>
    public async Task PrintOrderMenuAgainAsync(long id)
    {
        CheckRole(Role.PosOperateType.Rerun, "");

        var preOrderMenuService = new PreOrderMenuService();
        var preOrderMenu = await preOrderMenuService.GetById(id);
        // A status code of 0 is treated the same as a missing menu.
        if (preOrderMenu == null || preOrderMenu.StatusCode == 0)
        {
            throw new MessageException("排菜单不存在");
        }

        // The stored menu content is read with the amount logic deserializer used for orders,
        // which gives the main order remark and the order items.
        var preOrderMenuData = ConsumptionLogic.DeserializeAmountLogic(preOrderMenu.Content);

        var printService = new PrintService();
        // The total amount uses the format 0.####, which drops trailing zeros and keeps at most
        // four decimals: 12.50 prints as 12.5, 12 as 12, and 3.14159 as 3.1416.
        var printModel = new PreOrderMenuPrintModel
        {
            TicketName = "排菜单",
            OrderMemo = preOrderMenuData.MainOrder.Order.RemakStr,
            PreOrderMenuMemo = preOrderMenu.MenuRemark,
            PreOrderMenuName = preOrderMenu.MenuName,
            OrgName = ServiceContext.Current.Shop.ShopName,
            Price = preOrderMenu.TotalAmount.ToString("0.####"),
            OrderItems = preOrderMenuData.OrderItems
        };
        // The ticket is queued first, and BatchSaveRecord then saves the queued print records.
        await printService.AddTicketPrintTask(printModel, PrintTicketType.PreorderMenu);
        await printService.BatchSaveRecord();
    }
}
