/*
 * Checks the day-settlement (日结) and handover (交班) figures. A cash deposit must raise the deposit
 * income. An empty snack bill must not count as unsettled, and one left from an earlier business
 * day must be moved to the current one. The settlement detail dialog must read its own record's
 * day, and the settlement page must open with no shift open. Most tests take a snapshot before and
 * after the action and compare the two, so bills and payments left by other tests cancel out.
 */
using Bunit;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services.DaySettlement;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 日结 and 交班 counts: a deposit taken in the cloud counts as 订金收款; the empty bill the snack page keeps open
/// for its next customer is no unsettled bill; 日结详情 opened from 日结记录 reads the settled day; the 日结 page opens with no shift open.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>
    /// Computes the settlement result for DataCache's current business date; the same call is made
    /// before and after each action.
    /// </summary>
    private static Task<DALLALIN.RMS.Models.ViewModels.DaySettlement.DaySettlementResultViewModel> DaySettlementAsync() =>
        DaySettlementService.CreateService().GetResultByBusinessDateAsync(DataCache.Instance.CurrentBusinessDate, null, true);

    [Fact]
    public async Task DepositTakenInCash_CountsAsDepositIncomeInTheDaySettlement()
    {
        // The directory is created first, because File.WriteAllTextAsync does not create missing
        // folders.
        Directory.CreateDirectory(Path.GetDirectoryName(ShopConfig.AppConfigFilePath)!);
        await File.WriteAllTextAsync(ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\",\"MqttHost\":\"127.0.0.1\"}");
        var before = await DaySettlementAsync();
        var deposit = new DepositOrderCreateModel
        {
            Type = DepositType.Book, CustomerName = "Test guest",
            OperationAmount = 100m, PaymentPatternId = CashPatternId, PaymentPatternName = "Test cash", PaymentPatternType = (int)PaymentPatternType.Cash
        };
        // taken in cash: the stand-in records it paid at once
        await new DepositService().DepositOrderPayAsync(deposit);
        var after = await DaySettlementAsync();

        // Only the difference is checked: if DepositAmount read 300 before and 400 after, the cash
        // deposit of 100 counted in full.
        Assert.Equal(100m, after.PayData.TotalPay.DepositAmount - before.PayData.TotalPay.DepositAmount);
    }

    [Fact]
    public async Task DaySettlementOpenedFromItsRecord_ReadsItsBusinessDay()
    {
        // a day settled long ago, as 日结记录 lists it
        var settled = new PosDaySettlementInfo
        {
            Id = 990000000003701, BusinessDate = new DateTime(1950, 6, 1), DaySettlementMode = 1, BeginTime = new DateTime(1950, 6, 1, 5, 0, 0),
            EndTime = new DateTime(1950, 6, 2, 4, 59, 59), CreatedOn = DateTime.Now, SyncStatus = 1
        };
        // The business date lies decades back, so no real settlement shares it, and the dialog can
        // show 1950-06-01 only by reading this record.
        await DbConnectHelper.Db.Insertable(settled).ExecuteCommandAsync();
        try
        {
            // 查看详情 hands on the record's id alone
            var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<DALLALIN.RMS.POS.Pages.DaySettlement.DaySettlementDetailDialog, BootstrapBlazor.Components.DialogResult>(
                new DialogCompOption { ComponentParamters = new Dictionary<string, object> { ["DaySettlementId"] = settled.Id } }));
            await using var __ = context;

            // Single requires exactly one basic-info item that mentions 营业日; its text must contain
            // the record's date.
            root.WaitForAssertion(() => Assert.Contains("1950-06-01", root.FindAll(".basic-info__item").Single(t => t.TextContent.Contains("营业日")).TextContent), TimeSpan.FromSeconds(30));
        }
        finally
        {
            // The inserted settlement row is deleted even if the dialog assertion fails.
            await ExecuteAsync("DELETE FROM `pos_day_settlement` WHERE `id` = @id", ("@id", settled.Id));
        }
    }

    [Fact]
    public async Task EmptySnackBillAwaitingTheNextCustomer_IsNoUnsettledBillForDaySettlementOrHandover()
    {
        // Signing in opens the shift, so GetCurrentHandoverAsync returns a handover whose results
        // can be compared.
        await _service.SignInAsync(); // the shift is open
        var handover = await HandoverService.GetCurrentHandoverAsync();
        var daysBefore = await DaySettlementAsync();
        var shiftBefore = await new HandoverService().GetResultViewByHandoverAsync(handover, true, true);

        // Only opening the snack bill happens between the two snapshots; nothing is added to it.
        var snack = await OrderService.CreatePOSSnackSettle(DevicePrefix + "pos-empty", TerminalId);
        Track(snack.OrderLogic.Consumption.Id);
        var daysAfter = await DaySettlementAsync();
        var shiftAfter = await new HandoverService().GetResultViewByHandoverAsync(handover, true, true);

        // The unsettled-bill counts must not move in either the day settlement or the shift
        // result.
        Assert.Equal(daysBefore.NotSettledOrderNum, daysAfter.NotSettledOrderNum);
        Assert.Equal(shiftBefore.NotSettledOrderNum, shiftAfter.NotSettledOrderNum);
    }

    [Fact]
    public async Task EmptySnackBillLeftOverADaySettlement_MovesToTheCurrentBusinessDay()
    {
        const string device = DevicePrefix + "pos-overnight";
        var snack = await OrderService.CreatePOSSnackSettle(device, TerminalId);
        var consumptionId = snack.OrderLogic.Consumption.Id;
        Track(consumptionId);
        // the business day it was opened on has been settled since
        await ExecuteAsync("UPDATE `pos_consumption` SET `business_date` = DATE_SUB(`business_date`, INTERVAL 1 DAY) WHERE `id` = @id", ("@id", consumptionId));

        // A second CreatePOSSnackSettle on the same device must return the same empty bill, not a
        // new one.
        var next = await OrderService.CreatePOSSnackSettle(device, TerminalId);

        Assert.Equal(consumptionId, next.OrderLogic.Consumption.Id);
        // The stored business_date, compared by date only, must have been moved forward to the
        // current business date.
        Assert.Equal(DataCache.Instance.CurrentBusinessDate.Date, Convert.ToDateTime(await ScalarAsync("SELECT `business_date` FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId))).Date);
    }

    [Fact]
    public async Task DaySettlementPageAfterTheDaysLastHandover_OpensWithoutAnError()
    {
        // Closing the test handovers leaves no shift open when the page loads.
        await CloseTestHandoversAsync(); // 交班 closed the shift
        var errors = new List<object>();
        // Every ShowErrorMessage raised while the page loads is collected, so the test can require
        // that there were none.
        Action<object, MsgEventArgs> listen = (_, e) => errors.Add(e.Data); // Main shows these
        MsgEvent.Receive("ShowErrorMessage", listen);
        try
        {
            var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b => { b.OpenComponent<DALLALIN.RMS.POS.Pages.DaySettlement.DaySettlementPage>(0); b.CloseComponent(); });
            await using var __ = context;

            // The markup shows " 至 " once the page has rendered its period, which tells the test
            // the load has finished before errors are checked.
            root.WaitForAssertion(() => Assert.Contains(" 至 ", root.Markup), TimeSpan.FromSeconds(30));
            Assert.Empty(errors);
        }
        finally
        {
            // The listener is removed in finally, because MsgEvent is static and a leftover
            // listener would keep collecting other tests' messages.
            MsgEvent.RemoveListener("ShowErrorMessage", listen);
        }
    }
}
