using Bunit;
using DALLALIN.RMS.Business;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// Payment methods by scene (bi_payment_pattern.pay_scene, numbers joined by commas: 100 restaurant, 110 recharge, 120 repayment,
/// 130 deposit): the settle view offers those of the restaurant scene only.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long SceneTable = 990000000000266, RechargeOnlyPatternId = 990000000000267;

    [Fact]
    public async Task SettleView_OffersTheRestaurantScenesMethods_NotARechargeOnlyOne()
    {
        await ExecuteAsync("INSERT INTO `bi_payment_pattern` (`id`, `payment_pattern_id`, `payment_pattern_type`, `payment_pattern_name`, `is_enable`, `pay_scene`, `pay_terminal`, `extra_config_json`, `status_code`) " +
                           "VALUES (@id, @id, 10, 'Test recharge cash', 1, '110', '100', '{}', 1)", ("@id", RechargeOnlyPatternId));
        DataCache.Instance.ClearAll();
        try
        {
            var bill = await OpenTableWithDishAsync(SceneTable);
            await bill.StandartSaveOrder(SaveParam(), null);
            var (context, root, _) = await ShowOrderPageAsync(bill, true);
            await using var __ = context;

            root.WaitForAssertion(() => Assert.NotNull(Button(root, "Test cash")));
            Assert.Null(Button(root, "Test recharge cash"));
        }
        finally
        {
            await ExecuteAsync("DELETE FROM `bi_payment_pattern` WHERE `id` = @id", ("@id", RechargeOnlyPatternId));
            DataCache.Instance.ClearAll();
        }
    }
}
