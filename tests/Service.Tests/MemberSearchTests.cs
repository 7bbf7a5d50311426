using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Models.ParamModel.Member;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The member page's search (MemberSearchPage.OnSearchMember) in this process against the fixture's cloud stand-in:
/// the cards the key finds, then the first card's detail, whose 余额 (ActualMoney) and 累积积分 (TotalScore) the page shows.
/// </summary>
[Collection(ServiceCollection.Name)]
public class MemberSearchTests
{
    [Fact]
    public async Task SearchByMobile_GivesTheCardsBalanceAndTotalScore()
    {
        // the POS finds the cloud in settings/appconfig.json beside it
        Directory.CreateDirectory(Path.GetDirectoryName(ShopConfig.AppConfigFilePath)!);
        await File.WriteAllTextAsync(ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\",\"MqttHost\":\"127.0.0.1\"}");
        await DbConnectHelper.SaveSettingConnectionString(ConnectionString);
        await DbConnectHelper.Init();

        var cards = await new MemberApi().SearchMembers(new SearchMemberCardPageParam { SearchKeyWord = "13800001234" });
        var card = await new MemberApi().GetMemberCardById(cards.First().CardId);

        Assert.Equal((350m, 1200m), (card.ActualMoney, card.TotalScore));
    }
}
