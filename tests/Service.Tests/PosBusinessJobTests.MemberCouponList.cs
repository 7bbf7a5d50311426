/*
 * Runs the coupon path end to end. It sets up the cloud fixture and a logged-in staff user, saves
 * a table bill with one dish, signs a member on to it, and renders the order page through
 * ShowOrderPageAsync. The coupon panel is opened from the member card's operations, and the coupon
 * is picked and confirmed in the UI. The outcome is read back from pos_consumption_promo rather
 * than from the page.
 */
using AngleSharp.Dom;
using Bunit;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.POS.Cores;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 会员与优惠 → 优惠券 on the settle view: the member's coupon picked in the list is used on the bill, as 扫优惠券 uses it.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>
    /// A table id used only by this test, so its bill does not collide with the bills of other
    /// tests.
    /// </summary>
    private const long MemberCouponListTable = 990000000001600;

    [Fact]
    public async Task MembersCouponPickedFromTheList_IsUsedOnTheBill()
    {
        // CloudAsync runs first, since the member below is fetched through MemberApi.
        await CloudAsync();
        // A logged-in current user is set from the fixture's staff credentials before the bill is
        // opened.
        LocalData.SetCurrentUser(new AccountService().AccountLogin(StaffSerial, StaffPassword, false));
        var bill = await OpenTableWithDishAsync(MemberCouponListTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        // 张三, whose 全场9折券 (9102 of the stand-in) is unused
        await bill.MemberLogin(await new MemberApi().GetMemberCardById(5001));
        var (context, root, _) = await ShowOrderPageAsync(bill, true);
        await using var __ = context;

        // A local function, so each use queries the dialog afresh instead of holding an element
        // across re-renders.
        IElement Coupons() => root.Find("[data-flag=UseCouponDialog]");
        root.WaitForAssertion(() => Assert.Contains(root.FindAll(".card-operate__item"), i => i.TextContent.Contains("优惠券")), TimeSpan.FromSeconds(30));
        _ = root.InvokeAsync(() => root.FindAll(".card-operate__item").First(i => i.TextContent.Contains("优惠券")).ClickAsync(new MouseEventArgs()));
        root.WaitForAssertion(() => Assert.Contains("全场9折券", Coupons().TextContent), TimeSpan.FromSeconds(30));
        // Awaited, so the coupon is selected before 确定 is clicked.
        await root.InvokeAsync(() => Coupons().QuerySelectorAll("[data-type]").First(c => c.TextContent.Contains("全场9折券")).ClickAsync(new MouseEventArgs()));
        // Not awaited; the promo row is polled for below instead.
        _ = root.InvokeAsync(() => Coupons().QuerySelectorAll("button").Last(b => b.TextContent.Trim() == "确定").ClickAsync(new MouseEventArgs()));

        // 全场9折券 on 12.50: 1.25 off
        async Task<decimal> CouponPromo() => Convert.ToDecimal(await ScalarAsync("SELECT IFNULL(SUM(`total_promo_amount`), 0) FROM `pos_consumption_promo` " +
            "WHERE `consumption_id` = @id AND `coupon_id` = 9102 AND `status_code` = 1", ("@id", bill.OrderLogic.Consumption.Id)));
        // Polls up to 60 times at 500 ms, about 30 seconds, until a non-zero promo amount for
        // coupon 9102 appears on this bill.
        for (var i = 0; i < 60 && await CouponPromo() == 0; i++) await Task.Delay(500);
        // The rows are summed, so a coupon applied twice would give 2.50 and fail this equality.
        Assert.Equal(1.25m, await CouponPromo());
    }
}
