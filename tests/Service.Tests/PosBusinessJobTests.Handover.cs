using Bunit;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Handover;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// Shifts: what 交班 (and 日结) count of the bills, and the 开班 dialog on a shop whose shifts came with the login's download.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>
    /// A table id used only by the handover clearing test.
    /// </summary>
    private const long HandoverClearedTable = 990000000000264;

    [Fact]
    public async Task BillCheckedOutAndCleared_CountsAsSettledInTheHandoverAndDaySettlement()
    {
        await _service.SignInAsync(); // the shift is open
        var handover = await HandoverService.GetCurrentHandoverAsync();
        // The handover and day-settlement snapshots are both taken before the bill is opened.
        var before = await new HandoverService().GetResultViewByHandoverAsync(handover, true, true);
        var daysBefore = await DaySettlementAsync();
        var bill = await OpenTableWithDishAsync(HandoverClearedTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        // The cash amount 12.5 is the price of the single dish the bill holds.
        await bill.CashPay(new CashPayParamVModel { Amount = 12.5m, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });
        // A fresh service loaded from the shop cart clears the table after checkout, as the table
        // page does.
        await (await ConsumptionService.CreateConsumptionServiceFromShopCart(bill.OrderLogic.Consumption.Id)).ClearTable();

        var after = await new HandoverService().GetResultViewByHandoverAsync(handover, true, true);
        var daysAfter = await DaySettlementAsync();

        // Settled must go up by exactly one while unsettled stays the same, for example 4 and 2
        // before, 5 and 2 after.
        Assert.Equal((before.SettledOrderNum + 1, before.NotSettledOrderNum), (after.SettledOrderNum, after.NotSettledOrderNum));
        Assert.Equal((daysBefore.SettledOrderNum + 1, daysBefore.NotSettledOrderNum), (daysAfter.SettledOrderNum, daysAfter.NotSettledOrderNum));
    }

    [Fact]
    public async Task FirstLoginDownload_GivesTheOpenShiftDialogItsShift()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ShopConfig.AppConfigFilePath)!);
        // The config has ApiUrl only, enough for the sync below.
        await File.WriteAllTextAsync(ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\"}");
        try
        {
            // the login's download of the shop's shifts (SyncDataService's 组织与员工 package)
            await new SyncDataService().SyncAllData(new SyncDataTypePackage(1, "组织与员工", "bi_handover_shift"));
            // Polls for up to 5 seconds until the cache holds exactly one shift.
            Assert.True(await _service.EventuallyAsync(() => Task.FromResult(DataCache.Instance.HandoverShifts.Count == 1), TimeSpan.FromSeconds(5)));
            var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<OpenHandoverDialog, DialogResult>(new DialogCompOption { Title = "开班" }));
            await using var __ = context;

            // the shop's only shift is chosen, so 确定开班 opens it
            root.WaitForAssertion(() => Assert.Contains("selected", root.Find(".shift-options__item").ClassName), TimeSpan.FromSeconds(10));
        }
        finally
        {
            // Every shift row is deleted, not only the downloaded ones, and the cache is cleared
            // so no later test sees them.
            await ExecuteAsync("DELETE FROM `bi_handover_shift`");
            DataCache.Instance.ClearAll();
        }
    }
}
