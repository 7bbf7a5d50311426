using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The business day, which changes at the shop's hour and not at midnight: 反结账 of a bill of the current business day,
/// the shifts 交班记录 lists for a business day, the deposits 订金明细 lists for one.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long ReSettleTable = 990000000000420, ClosedShiftId = 990000000000421;

    /// <summary>Runs <paramref name="job"/> with the business day still on the calendar day before, as between midnight and
    /// the shop's hour: in memory, the business day starts at the calendar day's last instant.</summary>
    private static async Task BeforeTheShopsHourAsync(Func<Task> job)
    {
        var config = DataCache.Instance.OnlineConfig;
        var start = config.BusinessDayStartTime;
        config.BusinessDayStartTime = "23:59:59.9999999";
        try
        {
            await job();
        }
        finally
        {
            config.BusinessDayStartTime = start;
        }
    }

    [Fact]
    public async Task BillOfTheCurrentBusinessDay_ReSettlesBeforeTheShopsHour()
    {
        var consumptionId = (await CheckedOutTableBillAsync(ReSettleTable)).OrderLogic.Consumption.Id;
        // a bill of the business day that began yesterday
        var day = DateTime.Today.AddDays(-1);
        await ExecuteAsync("UPDATE `pos_consumption` SET `business_date` = @day WHERE `id` = @id", ("@day", day), ("@id", consumptionId));

        await BeforeTheShopsHourAsync(() => ConsumptionService.ReSettleForStandart(new ConsumptionReSettleParamVModel { ConsumptionId = consumptionId, ReasonName = "Test", OperatorId = StaffId, OperatorName = "Service test" }));

        Assert.Equal((int)DiningOrderStatus.Ordered, await StatusAsync(consumptionId));
        Assert.Equal(day, Convert.ToDateTime(await ScalarAsync("SELECT `current_business_date` FROM `pos_consumption_biz_snapshot` WHERE `consumption_id` = @id", ("@id", consumptionId))));
    }

    [Fact]
    public async Task ShiftClosedAfterMidnight_IsListedOnItsBusinessDay()
    {
        var day = DateTime.Today.AddDays(-1);
        await ExecuteAsync("INSERT INTO `pos_handover` (`id`, `business_date`, `is_close`, `open_handover_time`, `close_handover_time`, `status_code`) VALUES (@id, @day, 1, @open, @close, 1)",
            ("@id", ClosedShiftId), ("@day", day), ("@open", day.AddHours(22)), ("@close", day.AddDays(1).AddHours(1)));
        try
        {
            Assert.Contains(await HandoverService.FindHandoverLogAsync(true, -1, day, day), t => t.Id == ClosedShiftId);
        }
        finally
        {
            await ExecuteAsync("DELETE FROM `pos_handover` WHERE `id` = @id", ("@id", ClosedShiftId));
        }
    }

    [Fact]
    public async Task DepositTakenBeforeTheShopsHour_IsListedForItsBusinessDay()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ShopConfig.AppConfigFilePath)!);
        await File.WriteAllTextAsync(ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\",\"MqttHost\":\"127.0.0.1\"}");
        DepositOrderResponseModel deposit = null;
        // as the handheld takes one: the business date is left to the deposit service
        await BeforeTheShopsHourAsync(async () => deposit = await new DepositService().DepositOrderPayAsync(new DepositOrderCreateModel
        {
            Type = DepositType.Book, CustomerName = "Test guest", OperationAmount = 100m, PaymentPatternId = CashPatternId, PaymentPatternName = "Test cash"
        }));
        var day = DateTime.Today.AddDays(-1);

        // what 订金明细 asks for that business day
        var listed = await new DepositApi().GetDepositOrderListAsync(new DepositOrderListParamModel { BeginTime = day, EndTime = day.AddDays(1).AddSeconds(-1), PageSize = int.MaxValue });

        Assert.Contains(listed.PagedList.Items, t => t.SerialNumber == deposit.BusinessNumber);
    }
}
