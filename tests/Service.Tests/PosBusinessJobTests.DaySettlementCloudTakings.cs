using DALLALIN.RMS.Models.ViewModels.DaySettlement;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 日结 counts what the day took at the cloud beside the deposits: a member's top-up taken in cash is 会员收入 and in 收款合计.
/// </summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task TopUpTakenInCash_CountsAsMemberIncomeInTheDaySettlement()
    {
        await MemberAsync();
        var before = await DaySettlementAsync();
        await CashRechargeAsync(100);
        var after = await DaySettlementAsync();

        Assert.Equal((100m, 100m), (after.PayData.TotalPay.MemberAmount - before.PayData.TotalPay.MemberAmount, after.PayData.TotalPay.TotalAmount - before.PayData.TotalPay.TotalAmount));
        // 收款场景统计's 会员收款 and 会员收款组成's 充值收款 of the cash row
        decimal Scene(DaySettlementResultViewModel settlement) => settlement.PayData.PaySceneStatistics.Where(t => t.PaymentAccountTypeName == "Test cash").Sum(t => t.MemberPay.IncomeAmount);
        decimal Compose(DaySettlementResultViewModel settlement) => settlement.PayData.MemberPayComposes.Where(t => t.PaymentAccountTypeName == "Test cash").Sum(t => t.MemberRecharge.IncomeAmount);
        Assert.Equal((100m, 100m), (Scene(after) - Scene(before), Compose(after) - Compose(before)));
    }
}
