/*
 * Checks which payment methods two screens offer. The first test adds a pattern whose pay_scene
 * holds only 110 and renders the settle view for a saved table bill. It expects the fixture's
 * "Test cash" button but not the new pattern. The second test snapshots every local
 * bi_payment_pattern row and replaces them with the shop's list through SyncDataService. It then
 * opens MemberRechargeDialog for a member card, and finally deletes all rows and reinserts the
 * snapshot.
 */
using Bunit;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Member.Recharge;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// Payment methods by scene (bi_payment_pattern.pay_scene, numbers joined by commas: 100 restaurant, 110 recharge, 120 repayment,
/// 130 deposit): the settle view offers those of the restaurant scene only; the shop's 银行卡 and 扫码支付 are offered for recharges too.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long SceneTable = 990000000000266, RechargeOnlyPatternId = 990000000000267;

    [Fact]
    public async Task SettleView_OffersTheRestaurantScenesMethods_NotARechargeOnlyOne()
    {
        // A pay_scene of '110' alone puts this method in the recharge scene and no other.
        await ExecuteAsync("INSERT INTO `bi_payment_pattern` (`id`, `payment_pattern_id`, `payment_pattern_type`, `payment_pattern_name`, `is_enable`, `pay_scene`, `pay_terminal`, `extra_config_json`, `status_code`) " +
                           "VALUES (@id, @id, 10, 'Test recharge cash', 1, '110', '100', '{}', 1)", ("@id", RechargeOnlyPatternId));
        // Cleared so that the settle view reads the new pattern.
        DataCache.Instance.ClearAll();
        try
        {
            var bill = await OpenTableWithDishAsync(SceneTable);
            await bill.StandartSaveOrder(SaveParam(), null);
            var (context, root, _) = await ShowOrderPageAsync(bill, true);
            await using var __ = context;

            // Waiting for a known method first proves the view has loaded its methods. A null
            // check on its own would also pass on an empty view.
            root.WaitForAssertion(() => Assert.NotNull(Button(root, "Test cash")));
            Assert.Null(Button(root, "Test recharge cash"));
        }
        finally
        {
            await ExecuteAsync("DELETE FROM `bi_payment_pattern` WHERE `id` = @id", ("@id", RechargeOnlyPatternId));
            DataCache.Instance.ClearAll();
        }
    }

    [Fact]
    public async Task RechargeDialog_WithTheShopsDownloadedMethods_OffersBankCardAndScanPay()
    {
        var card = await MemberAsync();
        // Every local payment pattern row is read first, so the finally block can put them all
        // back.
        var own = await DbConnectHelper.Db.Queryable<BiPaymentPatternInfo>().ToListAsync();
        try
        {
            // the login's download of the shop's 支付方式
            await new SyncDataService().SyncAllData(new SyncDataTypePackage(5, "支付方式", "bi_payment_pattern"));
            DataCache.Instance.ClearAll();
            var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<MemberRechargeDialog, MemberRechargeDialogResult>(new DialogCompOption
            {
                ComponentParamters = new Dictionary<string, object> { [nameof(MemberRechargeDialog.CurrentMemberCard)] = card }
            }), _ => { });
            await using var __ = context;

            // Both sides are sorted, so the on-screen order does not matter. The names must still
            // be exactly these three, with no duplicates and no extras.
            root.WaitForAssertion(() => Assert.Equal(new[] { "现金", "银行卡", "扫码支付" }.Order(), root.FindAll(".pay-methods__name").Select(t => t.TextContent.Trim()).Order()), TimeSpan.FromSeconds(30));
        }
        finally
        {
            // The 1=1 condition deletes every row, including those the sync added, before the
            // snapshot is reinserted.
            await DbConnectHelper.Db.Deleteable<BiPaymentPatternInfo>().Where("1=1").ExecuteCommandAsync();
            await DbConnectHelper.Db.Insertable(own).ExecuteCommandAsync();
            DataCache.Instance.ClearAll();
        }
    }
}
