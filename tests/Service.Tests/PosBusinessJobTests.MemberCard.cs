using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ParamModel.Member;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The member card as the member page shows it (MemberApi.GetMemberCardById): 赵六's 权益卡 and 充值 after a 月享卡 and a top-up of 100, both in
/// cash, and 李四's 优惠券 before and after a checked-out bill used his 满100减20 (202600000000009104 of the cloud stand-in).
/// </summary>
public partial class PosBusinessJobTests
{
    private const long CouponMemberCardId = 5002;

    [Fact]
    public async Task MembersCard_ShowsItsEquitiesCardsRechargesAndUnusedCoupons()
    {
        var before = await MemberAsync();
        await CashRechargeAsync(100);
        await new BuyEquitiesCardService().OrderPayAsync(new BuyEquitiesCardParamModel
        {
            CardId = MemberCardId, EquitiesCardId = 61, GearPositionId = 611, OperationAmount = 30, BusinessType = BusinessType.BuyMemEquitiesCard, PaymentPatternId = CashPatternId,
            PaymentPatternName = "Test cash", PaymentPatternType = (int)PaymentPatternType.Cash, TradeNo = $"{(int)BusinessType.BuyMemEquitiesCard}{ShopCode}{DateTime.Now.Ticks}"
        });
        var unused = (await new MemberApi().GetMemberCardById(CouponMemberCardId)).CouponCount;
        // a bill checked out on a day of its own with 20.00 off by the coupon, uploaded by the service
        var id = Random.Shared.NextInt64(1L << 60, long.MaxValue - 1);
        Track(id);
        await ExecuteAsync("INSERT INTO `pos_consumption` (`id`, `consumption_status`, `business_date`, `total_origin_amount`, `total_promo_amount`, `total_income_amount`, `status_code`) " +
                           "VALUES (@id, 99, @day, 120, 20, 100, 1)", ("@id", id), ("@day", new DateTime(2001, 1, 1).AddDays(Random.Shared.Next(3650))));
        await ExecuteAsync("INSERT INTO `pos_consumption_promo` (`id`, `consumption_id`, `promo_code`, `coupon_id`, `coupon_no`, `total_promo_amount`, `status_code`) " +
                           "VALUES (@promo, @id, 8, 9104, '202600000000009104', 20, 1)", ("@promo", id + 1), ("@id", id));
        await _service.UploadForReportsAsync(id);

        var after = await new MemberApi().GetMemberCardById(MemberCardId);
        Assert.Equal((before.EquitiesCardCount + 1, before.RechargeAmount + 100), (after.EquitiesCardCount, after.RechargeAmount));
        Assert.Equal((1, 0), (unused, (await new MemberApi().GetMemberCardById(CouponMemberCardId)).CouponCount));
    }
}
