/*
 * Passes hand-built byte chunks straight to WeightUtils' private serial receive handlers through
 * reflection and checks the Status and Weight they leave, one test per scale protocol. Frames are
 * split across chunks, or preceded by stray bytes or the tail of an earlier frame, to pin how each
 * handler buffers, aligns and parses. One test calls the private timer handler to count unanswered
 * ticks. Two tests start the real engine on a socat pseudo-terminal pair, with the test playing
 * the scale on the device end.
 */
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
    /// <summary>
    /// Invokes the handler with a null sender and the chunk wrapped in SerialPortEventArgs, as the
    /// port's DataReceived event would.
    /// </summary>
    private static void Receive(WeightUtils scale, params byte[] chunk)
    {
        typeof(WeightUtils)
            .GetMethod("WeightUtils_DataReceived", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(scale, [null, new SerialPortEventArgs(chunk)]);
    }

    /// <summary>
    /// Works like Receive, but picks the handler by name and sends an ASCII string, for the scale
    /// models that have their own handler.
    /// </summary>
    private static void Feed(WeightUtils scale, string handler, string chunk)
    {
        typeof(WeightUtils)
            .GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(scale, [null, new SerialPortEventArgs(Encoding.ASCII.GetBytes(chunk))]);
    }

    /// <summary>
    /// 耐克斯ADSP 一帧：26 字节，0x01 开头 0x04 结尾；第 13 字节为状态位（0x01 稳定，0x02 超载），
    /// 第 14 字节为符号，15..20 为重量
    /// </summary>
    private static byte[] AdspFrame(char sign, string weight, byte state)
    {
        var frame = new byte[26];
        frame[0] = 0x01;
        // A second copy of the weight, padded to seven characters, goes at offset 3. For example,
        // "1.250" is written as "001.250" there and as "01.250" at offset 15. Bytes that are not
        // set stay zero.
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

        // Two noise bytes arrive first, then the frame as a 10-byte chunk and a 16-byte chunk. The
        // handler must drop the noise and keep the first part until the closing 0x04 arrives.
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

        // State 0x03 carries both the stable bit and the overload bit. A minus sign still wins and
        // gives 负载 with a negative weight.
        Receive(scale, AdspFrame('-', "0.500", 0x03));
        Assert.Equal((WeightStatusEnum.负载, -0.5m), (scale.Status, scale.Weight));

        // With a plus sign the overload bit outranks the stable bit.
        Receive(scale, AdspFrame('+', "0.500", 0x03));
        Assert.Equal(WeightStatusEnum.超载, scale.Status);

        // A zero weight gives 待称重 even when the stable bit is set. With no state bits, a nonzero
        // weight gives 称重中.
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
        // This reply ends without 0x7F and still counts as a success.
        Receive(scale, 0x7E, 0x00, 0xE5, 0x00, 0x9B);
        Receive(scale, 0x7E, 0x00, 0xE8, 0x00, 0x96, 0x7F);
        Assert.True(scale.ClearZeroResult);
        Assert.True(scale.PeelSkinResult);
        Assert.True(scale.OpenCashBoxResult);

        // Result byte 01 sets the first two flags back to false. The five-byte cash-box reply that
        // follows leaves OpenCashBoxResult false even though its result byte is 00.
        Receive(scale, 0x7E, 0x00, 0xE4, 0x01, 0x9B, 0x7F);
        Receive(scale, 0x7E, 0x00, 0xE5, 0x01, 0x9A);
        // 开钱箱应答须恰为 6 字节
        Receive(scale, 0x7E, 0x00, 0xE8, 0x00, 0x96);
        Assert.False(scale.ClearZeroResult);
        Assert.False(scale.PeelSkinResult);
        Assert.False(scale.OpenCashBoxResult);
    }

    /// <summary>
    /// 大华各型号以起始标记对齐一帧：同一块里标记前的上一帧残尾被丢掉。
    /// ACS 为 0x02 开头、第 8..10 字节 " KG"、第 3..7 字节重量；ACS-A 与 15 型为 LF CR 开头、至少 22 字节；
    /// 15 型第 2 字节为空格时整数只有一位（" 1250" 为 1.250），否则两位（"12345" 为 12.345）
    /// </summary>
    [Fact]
    public void DaHuaFrames_AlignOnStartMarker_AndAcs15SplitsIntegerDigits()
    {
        var acs = new WeightUtils();
        // After the 0x02 marker, the weight field holds "+ 1.250" and " KG" follows, which gives a
        // stable 1.25.
        Feed(acs, "WeightUtils_Receive_DaHuaACS", "KG\r\n\u0002+ 1.250 KG\r\n");
        Assert.Equal((WeightStatusEnum.稳定, 1.25m), (acs.Status, acs.Weight));

        var acsA = new WeightUtils();
        // PadRight(24) makes the part from LF CR exactly 22 bytes, the minimum frame length.
        Feed(acsA, "WeightUtils_Receive_DaHuaACSAOf", "kg\n\r2.500kg".PadRight(24, ' '));
        Assert.Equal((WeightStatusEnum.稳定, 2.5m), (acsA.Status, acsA.Weight));

        var acs15 = new WeightUtils();
        // " 1250" starts with a space, so one integer digit is taken and the result is 1.25.
        Feed(acs15, "WeightUtils_Receive_DaHuaACS15Of", "kg\n\r 1250kg".PadRight(24, ' '));
        Assert.Equal((WeightStatusEnum.稳定, 1.25m), (acs15.Status, acs15.Weight));
        // Here "12345" starts with a digit, so two integer digits are taken: 12.345. The chunk
        // starts right at LF CR with no leftover tail.
        Feed(acs15, "WeightUtils_Receive_DaHuaACS15Of", "\n\r12345kg".PadRight(22, ' '));
        Assert.Equal(12.345m, acs15.Weight);
    }

    /// <summary>
    /// 大华地磅：13 字节一帧，'w' 开头、0x0A 结尾，第 2..7 字节重量，第 8 字节 '-' 为负；可分块到达，块中 'w' 前的字节丢掉
    /// </summary>
    [Fact]
    public void DaHuaWeighbridge_FrameOverChunks_MinusSignGivesNegativeLoad()
    {
        var scale = new WeightUtils();

        // The frame arrives as 6 + 7 bytes. The second chunk completes the 13 bytes, and the
        // digits 001200 with a '-' give 负载 and -1200.
        Feed(scale, "WeightUtils_Receive_DaHua_DaBangOf", "wn0012");
        Feed(scale, "WeightUtils_Receive_DaHua_DaBangOf", "00-00\r\n");
        Assert.Equal((WeightStatusEnum.负载, -1200m), (scale.Status, scale.Weight));

        // A zero weight with a plus sign gives 待称重.
        Feed(scale, "WeightUtils_Receive_DaHua_DaBangOf", "wn000000+00\r\n");
        Assert.Equal((WeightStatusEnum.待称重, 0m), (scale.Status, scale.Weight));

        // the tail of the last frame before the next one
        Feed(scale, "WeightUtils_Receive_DaHua_DaBangOf", "0\r\nwn000500+00\r\n");
        // The "0\r\n" before 'w' is dropped, and the frame after it gives a stable 500.
        Assert.Equal((WeightStatusEnum.稳定, 500m), (scale.Status, scale.Weight));
    }

    /// <summary>
    /// 定时器每拍计一次未应答；满 5 拍后的下一拍上报异常、重量归零；其间收到任何数据则重新计数
    /// （主动发送的秤：不发查询命令，只计数）
    /// </summary>
    [Fact]
    public void SilentScale_ReportsErrorOnSixthTick_AndAnyReceivedDataRestartsTheCount()
    {
        var scale = new WeightUtils();
        // Sets the private steelyardParam directly, without opening a port, so WeightUtils_Elapsed
        // runs as it would for this model.
        typeof(WeightUtils).GetField("steelyardParam", BindingFlags.Instance | BindingFlags.NonPublic)!
            .SetValue(scale, new SteelyardParam { Name = SteelyardBrandEnum.顶尖PBX一秤主动发 });
        var tick = typeof(WeightUtils).GetMethod("WeightUtils_Elapsed", BindingFlags.Instance | BindingFlags.NonPublic)!;
        // Calls the timer handler n times with a null sender and null arguments.
        void Ticks(int n) { for (var i = 0; i < n; i++) tick.Invoke(scale, [null, null]); }

        Ticks(5);
        // A lone byte resets the count, so the five ticks that follow leave the status at 未启用.
        Receive(scale, 0x06);
        Ticks(5);
        Assert.Equal(WeightStatusEnum.未启用, scale.Status);

        // The sixth tick since the last data reports 异常 and sets the weight to 0.
        Ticks(1);
        Assert.Equal((WeightStatusEnum.异常, 0m), (scale.Status, scale.Weight));
    }

    /// <summary>
    /// 启动称重：按秤的型号挂上它的解析。大华ACS 启动时收到 'P'，之后从串口读到的帧给出重量（socat 的一对 pty 当作串口）
    /// </summary>
    [Fact]
    public async Task StartEngine_DaHuaAcs_SendsItsCommandAndReadsWeightsFromThePort()
    {
        await OnPtyPairAsync(async (app, device) =>
        {
            var scale = new WeightUtils();

            // StartEngine opens the app end at 9600 baud and sends the model's start command,
            // which the test reads on the device end.
            Assert.True(await scale.StartEngine(new SteelyardParam { Name = SteelyardBrandEnum.大华ACS, Port = app, Baud = 9600 }));
            var command = new byte[1];
            // The blocking read runs on a pool thread, so a missing command fails the test after
            // five seconds instead of hanging it.
            Assert.True(Task.Run(() => device.Read(command, 0, 1)).Wait(5000));
            device.Write(Encoding.ASCII.GetBytes("\u0002+ 1.250 KG\r\n"));
            device.Flush();
            // Polls for up to 300 × 10 ms, about three seconds, for the port handler to parse the
            // frame.
            for (var i = 0; i < 300 && scale.Weight != 1.25m; i++) await Task.Delay(10);
            await scale.CloseEngine();

            Assert.Equal((byte)'P', command[0]);
            Assert.Equal((WeightStatusEnum.稳定, 1.25m), (scale.Status, scale.Weight));
        });
    }

    /// <summary>
    /// 启动称重后定时器每秒向秤查询一次：顶尖PS1X 启动时不发命令，串口上收到的 ENQ(5) 只能来自定时器
    /// </summary>
    [Fact]
    public async Task StartEngine_StartsTheQueryTimer()
    {
        await OnPtyPairAsync(async (app, device) =>
        {
            var scale = new WeightUtils();

            Assert.True(await scale.StartEngine(new SteelyardParam { Name = SteelyardBrandEnum.顶尖PS1X, Port = app, Baud = 9600 }));
            var query = new byte[1];
            // The wait is three seconds against a timer that queries once per second, so the first
            // query should arrive within it.
            var read = Task.Run(() => device.Read(query, 0, 1)).Wait(3000);
            await scale.CloseEngine();

            Assert.True(read);
            Assert.Equal(5, query[0]);
        });
    }

    /// <summary>Runs <paramref name="test"/> with the app's end of a socat pty pair (the scale's serial port) and the device's end opened</summary>
    private static async Task OnPtyPairAsync(Func<string, FileStream, Task> test)
    {
        // A fresh temp directory holds the two pty links: "app" for WeightUtils and "dev" for the
        // test.
        var dir = Directory.CreateTempSubdirectory("scale").FullName;
        string app = Path.Combine(dir, "app"), dev = Path.Combine(dir, "dev");
        // socat joins two raw pseudo-terminals without echo and links each one to a path, so bytes
        // written on one end are read on the other.
        using var socat = System.Diagnostics.Process.Start("socat", [$"pty,raw,echo=0,link={app}", $"pty,raw,echo=0,link={dev}"]);
        try
        {
            // socat creates the links asynchronously, so this waits up to 500 × 10 ms for both to
            // exist.
            for (var i = 0; i < 500 && !(File.Exists(app) && File.Exists(dev)); i++) await Task.Delay(10);
            using var device = new FileStream(dev, FileMode.Open, FileAccess.ReadWrite);
            await test(app, device);
        }
        finally
        {
            // Killing socat closes both ptys. The directory and its links are removed even if the
            // test threw.
            socat.Kill();
            Directory.Delete(dir, true);
        }
    }
}
