using Bunit;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Models.Entitys;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>The order centre's 退单 of a checked-out bill: its label in 其他信息, and a pay from the member's balance going back to the card.</summary>
public partial class PosBusinessJobTests
{
    private const long ReturnLabelTable = 990000000000402, ReturnMemberPayTable = 990000000000403;

    private static Task ReturnOrderAsync(long consumptionId) =>
        ConsumptionService.ReturnOrder(new ReturnOrderParamVModel { ConsumptionId = consumptionId, ReasonName = "Test return", OperatorId = StaffId, OperatorName = "Service test" });

    [Fact]
    public async Task ReturnedBill_ReadsReturnOrderInItsOtherInfo()
    {
        var bill = await CheckedOutTableBillAsync(ReturnLabelTable);
        await ReturnOrderAsync(bill.OrderLogic.Consumption.Id);

        var (context, root) = await ShowOrderCentreAsync(bill.OrderLogic.Consumption.SerialNumber);
        await using var _ = context;

        root.WaitForAssertion(() => Assert.Equal("退单", root.Find(".other-info__label").TextContent.Trim()), TimeSpan.FromSeconds(30));
    }

    [Fact]
    public async Task ReturnedBill_PaidFromTheMembersBalance_CreditsTheCard()
    {
        var card = await MemberAsync();
        var bill = await OpenTableWithDishAsync(ReturnMemberPayTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        await bill.MemberLogin(card);
        await bill.MemberPay(new MemberCardPayParamVModel { Amount = 12.5m, OperatorId = StaffId, OperatorName = "Service test" },
            new BiPaymentPatternInfo { PaymentPatternId = StoredPatternId, PaymentPatternType = 2, PaymentPatternName = "会员储值" });
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });

        await ReturnOrderAsync(bill.OrderLogic.Consumption.Id);

        Assert.Equal(card.TotalMoney, (await new MemberApi().GetMemberCardById(MemberCardId)).TotalMoney);
    }
}
