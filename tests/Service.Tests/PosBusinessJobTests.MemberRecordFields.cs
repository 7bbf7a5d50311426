using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ParamModel.Member;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// Fields the member pages show of the cloud stand-in's records: an equities card's 卡ID, tier and 卡有效期, the card header's 性别, 生日 and 开卡门店.
/// </summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task EquitiesCardBought_ShowsItsNumberTierAndDays()
    {
        await MemberAsync();
        var tradeNo = $"{ShopCode}{DateTime.Now.Ticks}";
        // 月享卡's 90天 tier, paid in cash, as the purchase dialog sends it
        await new BuyEquitiesCardService().OrderPayAsync(new BuyEquitiesCardParamModel
        {
            CardId = MemberCardId, EquitiesCardId = 61, EquitiesCardName = "月享卡", GearPositionId = 612, GearPositionName = "90天", OperationAmount = 80, PayActualAmount = 80,
            PaymentPatternId = CashPatternId, PaymentPatternName = "Test cash", PaymentPatternType = (int)PaymentPatternType.Cash, TradeNo = tradeNo
        });

        var held = (await new MemberApi().GetMemberEquitiesCards(new QueryMemberEquitiesCardListParamModel { CardId = MemberCardId })).Last(c => c.EquitiesCardId == 61);
        var order = await new MemberApi().QueryBuyEquitiesCardDetail(tradeNo);

        Assert.False(string.IsNullOrEmpty(held.CardNumber));
        Assert.Equal(("90天", 90L), (held.GearPositionName, order.Days));
    }

    [Fact]
    public async Task MemberCardHeader_ShowsSexBirthdayAndOpeningShop()
    {
        await CloudAsync();
        var card = await new MemberApi().GetMemberCardById(BillMemberCardId);

        Assert.Equal(("女", "1995-10-01", "测试门店"), (card.SexStr, card.GregorianCalendarBirthdayStr, card.OpenCardOrgName));
        Assert.StartsWith("农历", card.ChineseCalendarBirthdayStr);
    }
}
