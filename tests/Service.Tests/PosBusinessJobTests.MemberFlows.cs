using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ParamModel.Member;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The card's flows at the cloud stand-in as the member pages list them: a 积分调整 keeps its reason and raises 累积积分; a recharge by the
/// stand-in's staff member 店长 (101) names him as its flows' and its order's 经手人, and its flows' 余额账户 by name.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long CloudStaffId = 101;

    [Fact]
    public async Task ScoreAdjustment_KeepsItsReason_AndRaisesTheAccumulatedScore()
    {
        var before = await MemberAsync();
        var tradeNo = $"9{ShopCode}{DateTime.Now.Ticks}";
        await new BalanceChangeService().ScoreChangeAsync(true, new MemberCardScoreChangeParamModel { CardId = MemberCardId, Score = 50, Remark = "测试调整", TradeNo = tradeNo });

        var flows = await new MemberApi().GetScoreFlowPageList(new QueryAccountFlowPageListParamModel { CardId = MemberCardId, PageNum = 1, PageSize = 100, BusinessType = BusinessType.AllMethod });

        Assert.Equal("测试调整", flows.Items.Single(f => f.BusinessNo == tradeNo).Remark);
        Assert.Equal(before.TotalScore + 50, (await new MemberApi().GetMemberCardById(MemberCardId)).TotalScore);
    }

    [Fact]
    public async Task Recharge_NamesItsOperator_OnItsFlowsAndOrder_AndTheFlowsAccount()
    {
        await MemberAsync();
        var tradeNo = await CashRechargeAsync(30, staffId: CloudStaffId);

        var flow = (await new MemberApi().GetBalanceFlowPageList(new QueryAccountFlowPageListParamModel { CardId = MemberCardId, PageNum = 1, PageSize = 100, BusinessType = BusinessType.AllMethod }))
            .Items.Single(f => f.BusinessNo == tradeNo);
        var order = (await new MemberApi().RechargeQueryPageList(new QueryRechargePageListParamModel { OrderNo = tradeNo, PageNum = 1, PageSize = 20 })).Items.Single();

        Assert.Equal(("店长", "本金", "店长"), (flow.CreatedName, flow.BalanceAccountTypeStr, order.SalesName));
    }
}
