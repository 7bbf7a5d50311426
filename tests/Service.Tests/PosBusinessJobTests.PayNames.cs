using Bunit;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The settle view's 已收明细 names each pay of the bill.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long PayNamesTable = 990000000000603;

    [Fact]
    public async Task ReceivedPays_AreNamedInTheSettleView()
    {
        var bill = await OpenTableWithDishAsync(PayNamesTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        // a pay in cash and a 免单 for the rest
        await bill.CashPay(new CashPayParamVModel { Amount = 5m, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await bill.FreeOfCost("Service test");

        var (context, root, _) = await ShowOrderPageAsync(bill, true);
        await using var __ = context;

        root.WaitForAssertion(() => Assert.Equal(new[] { "Test cash", "免单" }, root.FindAll(".received__name").Select(t => t.TextContent.Trim()).Order(StringComparer.Ordinal).ToArray()), TimeSpan.FromSeconds(30));
    }
}
