/*
 * Inserts an enabled all-day business timespan and clears DataCache so the timespan is read. It
 * then opens a table bill with a dish and compares the bill's business_timespan_id with the period
 * the cache reports as current. The timespan row is deleted and the cache cleared again in
 * finally.
 */
using DALLALIN.RMS.Business;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>A bill opened without a service period (a booking, the handheld, the e-menu) takes the current one, as 餐段分布 counts it.</summary>
public partial class PosBusinessJobTests
{
    private const long NoPeriodTable = 990000000000503, AllDayPeriodId = 990000000000504;

    [Fact]
    public async Task ATableOpenedWithoutAPeriod_TakesTheCurrentOne()
    {
        // The range 00:00:00 to 23:59:59 means a current period exists at almost any time the test
        // runs.
        await ExecuteAsync("INSERT INTO `bi_business_timespan` (`id`, `business_timespan_id`, `business_timespan_name`, `start_time`, `end_time`, `is_enabled`, `status_code`) " +
                           "VALUES (@id, @id, 'Test all day', '00:00:00', '23:59:59', 1, 1)", ("@id", AllDayPeriodId));
        DataCache.Instance.ClearAll();
        try
        {
            var bill = await OpenTableWithDishAsync(NoPeriodTable);

            // The expected value is taken from the cache rather than from AllDayPeriodId, so
            // another enabled period covering the same time does not fail the test.
            var current = DataCache.Instance.GetCurrentBusinessTimespan().BusinessTimespanId;
            Assert.Equal(current, Convert.ToInt64(await ConsumptionColumnAsync(bill, "business_timespan_id")));
        }
        finally
        {
            await ExecuteAsync("DELETE FROM `bi_business_timespan` WHERE `id` = @id", ("@id", AllDayPeriodId));
            DataCache.Instance.ClearAll();
        }
    }
}
