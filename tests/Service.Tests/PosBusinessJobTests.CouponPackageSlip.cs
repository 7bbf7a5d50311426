/*
 * Checks the coupon-package purchase slip. The test inserts two coupon templates and clears
 * DataCache so the templates are read afresh. It then prints a purchase whose GiftCoupon JSON maps
 * each template id to a count. Finally it reads the rendered print_content back from
 * pos_print_order_record by the trade number.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>The 券包购买凭证 names the package's coupons with their counts.</summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task CouponPackageSlip_NamesItsCouponsAndCounts()
    {
        const long firstTemplate = 990000000000904, secondTemplate = 990000000000905;
        // Each template row uses the same id for coupon_template_record_id and coupon_template_id.
        foreach (var (id, name) in new[] { (firstTemplate, "Test coupon A"), (secondTemplate, "Test coupon B") })
            await ExecuteAsync("INSERT INTO `mem_coupon_template_record` (`coupon_template_record_id`, `coupon_template_id`, `coupon_template_name`, `status_code`) VALUES (@id, @id, @name, 1)", ("@id", id), ("@name", name));
        // The cache is cleared after the inserts, so the print looks up the new template names.
        DataCache.Instance.ClearAll();
        try
        {
            // GiftCoupon is a JSON object keyed by template id as a string, here
            // {"first":1,"second":2}; TotalCouponCount 3 is the sum of those counts.
            await new PrintService().PrintCouponPackageBuy(new MemberBuyCouponPackageResponse
            {
                TradeNo = "TCP990000000000904", CouponPackageName = "Test package", GiftCoupon = $"{{\"{firstTemplate}\":1,\"{secondTemplate}\":2}}", TotalCouponCount = 3
            });

            // The record is found by the trade number inside print_model_data, the same string
            // passed as TradeNo above.
            var slip = (string)await ScalarAsync("SELECT `print_content` FROM `pos_print_order_record` WHERE `print_model_data` LIKE '%TCP990000000000904%'");
            // The slip must list each coupon as name×count, in the order of the GiftCoupon keys,
            // joined by 、.
            Assert.Contains("Test coupon A×1、Test coupon B×2", slip);
        }
        finally
        {
            // The finally block removes both templates and clears the cache again, so no later
            // test sees these names.
            await ExecuteAsync("DELETE FROM `mem_coupon_template_record` WHERE `coupon_template_record_id` IN (@a, @b)", ("@a", firstTemplate), ("@b", secondTemplate));
            DataCache.Instance.ClearAll();
        }
    }
}
