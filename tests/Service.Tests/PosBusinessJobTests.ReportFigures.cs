using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ParamModel.Report;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 储值明细 over a member's balance pay as a bill's member pay sends it to the cloud stand-in (member/BalanceChange).
/// </summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task BalancePayOfABill_ReadsInTheStoredValueDetail_AsTheMembersConsumption()
    {
        // 1.00 paid from 张三's balance as a bill's member pay sends it (会员消费支付), then put back
        Directory.CreateDirectory(Path.GetDirectoryName(ShopConfig.AppConfigFilePath)!);
        await File.WriteAllTextAsync(ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\",\"MqttHost\":\"127.0.0.1\"}");
        var no = $"8{ShopCode}{DateTime.Now.Ticks}";
        await new BalanceChangeService().BalanceChangeAsync(false, new MemberCardBalanceChangeParamModel { CardId = 5001, SelfBalance = 1, BusinessType = BusinessType.MemberExpensePayment, TradeNo = no });
        await new BalanceChangeService().BalanceChangeAsync(true, new MemberCardBalanceChangeParamModel { CardId = 5001, SelfBalance = 1, BusinessType = BusinessType.Member_Balance_Stored, TradeNo = "9" + no[1..] });

        var flows = await new ReportApi().GetRechargeDetailData(new MemRechargeDetailParamModel { BeginTime = DateTime.Today.AddDays(-1), EndTime = DateTime.Today.AddDays(1), OrderNo = no, PageSize = 20 });

        Assert.Equal(("会员消费支付", -1m), (flows.Items.Single().BusinessTypeStr, flows.Items.Single().ChangeSelfBalance));
    }
}
