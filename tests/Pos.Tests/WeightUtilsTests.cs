using System.Reflection;
using System.Text;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Cores;

namespace Pos.Tests;

/// <summary>
/// 电子秤串口数据 → 重量/状态：WeightUtils 的接收处理（串口 DataReceived 所挂的 WeightUtils_DataReceived）
/// </summary>
public class WeightUtilsTests
{
    private static void Receive(WeightUtils scale, params byte[] chunk)
    {
        typeof(WeightUtils)
            .GetMethod("WeightUtils_DataReceived", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(scale, [null, new SerialPortEventArgs(chunk)]);
    }

    /// <summary>
    /// 耐克斯ADSP 一帧：26 字节，0x01 开头 0x04 结尾；第 13 字节为状态位（0x01 稳定，0x02 超载），
    /// 第 14 字节为符号，15..20 为重量
    /// </summary>
    private static byte[] AdspFrame(char sign, string weight, byte state)
    {
        var frame = new byte[26];
        frame[0] = 0x01;
        Encoding.ASCII.GetBytes(weight.PadLeft(7, '0')).CopyTo(frame, 3);
        frame[13] = state;
        frame[14] = (byte)sign;
        Encoding.ASCII.GetBytes(weight.PadLeft(6, '0')).CopyTo(frame, 15);
        Encoding.ASCII.GetBytes("00").CopyTo(frame, 21);
        frame[25] = 0x04;
        return frame;
    }

    [Fact]
    public void AdspFrame_SplitOverChunks_IsJoinedAfterNoiseAndGivesStableWeight()
    {
        var scale = new WeightUtils();
        var frame = AdspFrame('+', "1.250", 0x01);

        Receive(scale, 0x33, 0x34);
        Receive(scale, frame[..10]);
        Receive(scale, frame[10..]);

        Assert.Equal(WeightStatusEnum.稳定, scale.Status);
        Assert.Equal(1.25m, scale.Weight);
    }

    [Fact]
    public void AdspFrame_StatusOrder_MinusThenOverloadThenZeroThenStability()
    {
        var scale = new WeightUtils();

        Receive(scale, AdspFrame('-', "0.500", 0x03));
        Assert.Equal((WeightStatusEnum.负载, -0.5m), (scale.Status, scale.Weight));

        Receive(scale, AdspFrame('+', "0.500", 0x03));
        Assert.Equal(WeightStatusEnum.超载, scale.Status);

        Receive(scale, AdspFrame('+', "0.000", 0x01));
        Assert.Equal(WeightStatusEnum.待称重, scale.Status);

        Receive(scale, AdspFrame('+', "0.500", 0x00));
        Assert.Equal((WeightStatusEnum.称重中, 0.5m), (scale.Status, scale.Weight));
    }

    [Fact]
    public void CommandReplies_SetClearZeroPeelAndCashBoxResults_OnlyOnResultZero()
    {
        var scale = new WeightUtils();

        // 0x7E 之前的杂字节被跳过；第 2 字节命令码，第 3 字节结果
        Receive(scale, 0x20, 0x7E, 0x00, 0x13, 0x00, 0x6D, 0x7F);
        Receive(scale, 0x7E, 0x00, 0xE5, 0x00, 0x9B);
        Receive(scale, 0x7E, 0x00, 0xE8, 0x00, 0x96, 0x7F);
        Assert.True(scale.ClearZeroResult);
        Assert.True(scale.PeelSkinResult);
        Assert.True(scale.OpenCashBoxResult);

        Receive(scale, 0x7E, 0x00, 0xE4, 0x01, 0x9B, 0x7F);
        Receive(scale, 0x7E, 0x00, 0xE5, 0x01, 0x9A);
        // 开钱箱应答须恰为 6 字节
        Receive(scale, 0x7E, 0x00, 0xE8, 0x00, 0x96);
        Assert.False(scale.ClearZeroResult);
        Assert.False(scale.PeelSkinResult);
        Assert.False(scale.OpenCashBoxResult);
    }
}
