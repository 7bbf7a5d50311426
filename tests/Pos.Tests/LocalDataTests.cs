using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Cores;

namespace Pos.Tests;

/// <summary>
/// POS 本地设置规则：LocalData
/// </summary>
public class LocalDataTests
{
    [Fact]
    public void ElectronicScale_NeedsSwitchBrandPortAndBaudRate()
    {
        PosLocalConfigVModel Config() => new PosLocalConfigVModel
        {
            EnableElectronicScale = true,
            BalanceType = nameof(SteelyardBrandEnum.耐克斯ADSP),
            BalancePort = "/dev/ttyS0",
            BalanceBaudRate = "9600",
        };

        Assert.True(LocalData.IsEnableElectronic(Config()));
        Assert.False(LocalData.IsEnableElectronic(null));
        var off = Config(); off.EnableElectronicScale = false;
        var noBrand = Config(); noBrand.BalanceType = " ";
        var noPort = Config(); noPort.BalancePort = "";
        var noBaud = Config(); noBaud.BalanceBaudRate = null;
        Assert.All(new[] { off, noBrand, noPort, noBaud }, c => Assert.False(LocalData.IsEnableElectronic(c)));
    }

    [Fact]
    public void StaffName_IsTakenFromBracketsOfDisplayName()
    {
        Assert.Equal("张三", LocalData.GetStaffNameByDisplayName("001[张三]"));
        Assert.Equal("张三", LocalData.GetStaffNameByDisplayName("张三"));
    }
}
