using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Exceptions;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 管理测试单: bills paid by 会员储值 (and the other kinds its banner names) are left out of the list and can't be marked as test bills.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>A bill checked out on <paramref name="day"/>, paid 43.00 by one method of the given type (pay status 3); tracked, its id.</summary>
    private async Task<long> PaidBillAsync(DateTime day, int paymentPatternType)
    {
        var id = Random.Shared.NextInt64(1L << 60, long.MaxValue);
        _service.Track(id);
        await ExecuteAsync("INSERT INTO `pos_consumption` (`id`, `serial_number`, `consumption_status`, `business_date`, `total_actual_amount`, `is_test`, `status_code`) VALUES (@id, @serial, 99, @day, 43, 0, 1)",
            ("@id", id), ("@serial", "T" + id % 100000000), ("@day", day));
        await ExecuteAsync("INSERT INTO `pos_consumption_pay` (`id`, `consumption_id`, `payment_pattern_type`, `payment_name`, `paid_amount`, `pay_status`, `business_date`, `status_code`) " +
                           "VALUES (@id, @id, @type, 'Test pay', 43, 3, @day, 1)", ("@id", id), ("@type", paymentPatternType), ("@day", day));
        return id;
    }

    [Fact]
    public async Task TestBillList_LeavesOutTheBillPaidByTheMembersBalance()
    {
        var day = new DateTime(2001, 1, 1).AddDays(Random.Shared.Next(3650));
        var cash = await PaidBillAsync(day, 10);
        var member = await PaidBillAsync(day, 2);

        var (rows, total) = await OrderService.QueryMakingTestList(1, 50, false, day, day, null, null, null);

        Assert.Equal(new[] { cash }, rows.Select(r => r.ConsumptionId));
        Assert.Equal(1, total);
        var refused = await Assert.ThrowsAsync<MessageException>(() => OrderService.MakingTest(member, true));
        Assert.Contains("不支持设置测试单", refused.Message);
    }
}
