using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.Handover;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 交班 counts what the shift took at the cloud: a deposit and a member's top-up taken in cash, with the shift's HandoverId as the POS sends it.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>A figure of the handover detail, summed over its business days (the detail dialog shows one day at a time).</summary>
    private static decimal Detail(HandoverResultViewModel result, Func<HandoverPayDataViewModel, decimal> figure) => result.BusinessDayPayDatas.Sum(t => figure(t.PayData));

    [Fact]
    public async Task DepositAndTopUpTakenInCash_CountInTheShiftsHandover()
    {
        await _service.SignInAsync(); // the shift is open
        await MemberAsync();
        var handover = await HandoverService.GetCurrentHandoverAsync();
        var before = await new HandoverService().GetResultViewByHandoverAsync(handover, true, true);

        // 收订金 60 and 充值 100, both in cash, as CollectDepositPage and MemberRechargeDialog send them
        await new DepositService().DepositOrderPayAsync(new DepositOrderCreateModel
        {
            Type = DepositType.Book, CustomerName = "Test guest", OperationAmount = 60m, PaymentPatternId = CashPatternId, PaymentPatternName = "Test cash",
            PaymentPatternType = (int)PaymentPatternType.Cash, HandoverId = handover.Id
        });
        await CashRechargeAsync(100, handover.Id);
        var after = await new HandoverService().GetResultViewByHandoverAsync(handover, true, true);

        // 收款场景统计: 订金收款 and 会员收款; 会员收款组成: 充值收款; the cash to hand over, in the total and in the detail
        decimal Change(Func<HandoverPayDataViewModel, decimal> figure) => Detail(after, figure) - Detail(before, figure);
        Assert.Equal(60m, Change(p => p.PaySceneStatistics.Where(t => t.PaymentAccountTypeName == "Test cash").Sum(t => t.DepositPay.IncomeAmount)));
        Assert.Equal(100m, Change(p => p.PaySceneStatistics.Where(t => t.PaymentAccountTypeName == "Test cash").Sum(t => t.MemberPay.IncomeAmount)));
        Assert.Equal(100m, Change(p => p.MemberPayComposes.Where(t => t.PaymentAccountTypeName == "Test cash").Sum(t => t.MemberRecharge.IncomeAmount)));
        Assert.Equal((160m, 160m), (after.TotalCashFee - before.TotalCashFee, Change(p => p.TotalPay.TotalCashFee)));
    }
}
