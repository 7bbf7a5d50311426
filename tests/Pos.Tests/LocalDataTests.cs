/*
 * Checks LocalData's static rules for POS local settings. It covers when the electronic scale
 * counts as enabled and how a staff name is taken from a display name. It also covers how
 * LocalMessage turns order messages from the local service into named MsgEvent events. The message
 * test subscribes to shared named events and removes its listener in finally, so the listener
 * cannot leak into other tests.
 */
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Models.ViewModels;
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
        // Config builds a fresh, fully filled config on each call. Each case below then changes
        // exactly one field from a baseline that passes.
        PosLocalConfigVModel Config() => new PosLocalConfigVModel
        {
            EnableElectronicScale = true,
            BalanceType = nameof(SteelyardBrandEnum.耐克斯ADSP),
            BalancePort = "/dev/ttyS0",
            BalanceBaudRate = "9600",
        };

        Assert.True(LocalData.IsEnableElectronic(Config()));
        // A null config counts as disabled instead of throwing.
        Assert.False(LocalData.IsEnableElectronic(null));
        var off = Config(); off.EnableElectronicScale = false;
        var noBrand = Config(); noBrand.BalanceType = " ";
        var noPort = Config(); noPort.BalancePort = "";
        var noBaud = Config(); noBaud.BalanceBaudRate = null;
        // A whitespace brand, an empty port and a null baud rate each disable the scale, just as
        // turning the switch off does.
        Assert.All(new[] { off, noBrand, noPort, noBaud }, c => Assert.False(LocalData.IsEnableElectronic(c)));
    }

    [Fact]
    public void StaffName_IsTakenFromBracketsOfDisplayName()
    {
        Assert.Equal("张三", LocalData.GetStaffNameByDisplayName("001[张三]"));
        // A name without brackets is returned as it is.
        Assert.Equal("张三", LocalData.GetStaffNameByDisplayName("张三"));
    }

    /// <summary>
    /// 本地服务推来的订单已提交/已结账消息：数据为正整数订单号时转成对应事件（带 long 订单号），
    /// 空、非数字、0 或负数的不发事件
    /// </summary>
    [Fact]
    public async Task OrderSubmittedAndCheckedOutMessages_RaiseEventsOnlyForPositiveOrderIds()
    {
        var got = new List<(string, object)>();
        // One listener records the name and payload of both events, so the final assertion checks
        // their order and payload types together.
        Action<object, MsgEventArgs> listen = (_, e) => got.Add((e.EventName, e.Data));
        MsgEvent.Receive("ORDER_SUBMITTED_EVENT", listen);
        MsgEvent.Receive("ORDER_CHECKED_OUT_EVENT", listen);
        Task Handle(MessageBusinessType type, string data) =>
            LocalData.LocalMessage.HandleMsg(new InteralMessageVModel { Data = new InteralMessageDataVModel { BizType = type, Data = data } });

        try
        {
            await Handle(MessageBusinessType.LOCAL_ORDER_SUBMITTED, "42");
            await Handle(MessageBusinessType.LOCAL_ORDER_CHECKED_OUT, "43");
            // None of these payloads should raise an event: empty, non-numeric, zero and negative.
            foreach (var bad in new[] { "", "abc", "0", "-5" })
                await Handle(MessageBusinessType.LOCAL_ORDER_SUBMITTED, bad);
        }
        finally
        {
            MsgEvent.RemoveListener("ORDER_SUBMITTED_EVENT", listen);
            MsgEvent.RemoveListener("ORDER_CHECKED_OUT_EVENT", listen);
        }

        // The payloads are boxed longs, so the expected values must be 42L and 43L. A boxed int 42
        // would not compare equal.
        Assert.Equal([("ORDER_SUBMITTED_EVENT", (object)42L), ("ORDER_CHECKED_OUT_EVENT", 43L)], got);
    }
}
