/*
 * Drives an ISO15693 RFID reader over a serial port: it connects, finds tags, reads and writes
 * 4-byte blocks and reads a tag's system information. Connect tries three sources in turn: the
 * configured port, then the last port found by auto-detection, then every system port. A scanned
 * port counts as the reader only if it answers a version query with a frame whose check bytes
 * verify. Each command goes through BuildCommand, a buffer discard, a write and a 20 ms pause. The
 * reply is then read and split into frames: 0xAA header, a LEN byte, total length 1+LEN, status at
 * index 5, data from index 6 and two trailing check bytes. The async wrappers serialize calls with
 * one semaphore; the synchronous methods take no lock themselves.
 */
using DALLALIN.RMS.Models.ViewModels.Configs;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DALLALIN.IntelligentHardware.Contre.Utils;


namespace DALLALIN.RMS.POS.Cores.ZhiPan;

/// <summary>
/// 易创达（YCD）智盘 RFID 读写器实现。
///
/// 这是一个基于 ISO15693 RFID 标签的读写器。
///
/// 传输层：串口，默认波特率 38400，8-E-1，无流控。
///
/// 支持的命令集：
/// <list type="bullet">
///   <item><description>Inventory               盘点标签（Type=254, Cmd=1）</description></item>
///   <item><description>ReadMultBlock           读块数据（Type=254, Cmd=35）</description></item>
///   <item><description>WriteMultBlock          写块数据（Type=254, Cmd=36）</description></item>
///   <item><description>GetSysInfo              系统信息（Type=254, Cmd=43）</description></item>
/// </list>
/// </summary>
public class YCDZhiPan : AbstractZhiPanReader
{
    // ---- 协议常量 ----
    /// <summary>默认波特率（设备固定）。</summary>
    private const int DefaultBaudRate = 38400;

    /// <summary>单条命令读取超时（毫秒）。</summary>
    private const int DefaultReadTimeout = 3000;

    /// <summary>用于探测设备的最大超时（毫秒）。</summary>
    private const int DetectTimeoutMs = 1000;

    /// <summary>
    /// 盘点响应静默超时（毫秒）：无新字节到达超过该时间即结束接收。
    /// </summary>
    private const int InventoryIdleTimeoutMs = 500;

    // ---- 命令对照表 ----
    private const byte CmdTypeIso15693 = 0xfe;   // 254（ISO15693 SRM 主帧）
    /// <summary>
    /// Used only by ProbeVersion, with command code 0, to ask the controller for its version during
    /// port auto-detection.
    /// </summary>
    private const byte CmdTypeController = 0x78; // 120（读写器内嵌控制器）

    /// <summary>
    /// Command codes for the ISO15693 frame type; Inventory, ReadBlock, WriteBlock and GetTagInfo
    /// each send one of them.
    /// </summary>
    private const byte CmdCodeInventory = 0x01;     // 1
    private const byte CmdCodeReadMultBlock = 0x23; // 35
    private const byte CmdCodeWriteMultBlock = 0x24; // 36
    private const byte CmdCodeGetSysInfo = 0x2b;     // 43

    /// <summary>
    /// GetTagInfo uses the non-addressed mode only when the uid is blank; the block commands always
    /// use the addressed mode.
    /// </summary>
    private const byte ModeNonAddressed = 0x00; // 非寻址
    private const byte ModeAddressed = 0x01;    // 寻址（数据段含 1 字节模式 + 8 字节 UID）

    /// <summary>
    /// ParseUidString accepts a UID only when it has exactly twice this many hex characters, so 16
    /// after spaces and colons are removed.
    /// </summary>
    private const int UidByteLength = 8; // ISO15693 UID 长度（UID 64-bit）
    /// <summary>
    /// WriteBlock turns every 8 decimal digits into one block of these 4 bytes, and ReadBlock sizes
    /// its parsing by the same width.
    /// </summary>
    private const int BlockByteLength = 4; // 每块字节数

    // ---- 响应状态码 ----
    private const byte StatusOk = 0x00;
    /// <summary>
    /// Inventory accepts this status as a normal end of the scan, but SendCommand treats it like
    /// any other non-zero status and fails.
    /// </summary>
    private const byte StatusNoTag = 0xe1;
    private const byte StatusUnknownError = 0x0f;

    // ---- 内部状态 ----
    private SerialPort _serialPort;
    /// <summary>
    /// Initial and maximum count of 1, so only one async wrapper runs its hardware call at a time.
    /// </summary>
    private readonly SemaphoreSlim _hardwareLock = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Set only after a successful auto-detection, and cleared when reopening it fails so the next
    /// Connect scans again.
    /// </summary>
    private string _lastDetectedPort = string.Empty; // 自动识别成功后的端口缓存，加速下次连接

    /// <summary>
    /// 构造智盘设备实例。构造函数不执行端口识别与打开，全部推迟到 <see cref="Connect"/>。
    /// </summary>
    /// <param name="setting">智能硬件配置（取其中的串口号与波特率）。</param>
    public YCDZhiPan(IntelligentSettingVModel setting) : base(setting)
    {
    }

    /// <inheritdoc />
    public override bool IsConnected
    {
        // IsOpen can throw on a port whose device has gone, so any exception is reported as not
        // connected.
        get
        {
            try
            {
                return _serialPort?.IsOpen ?? false;
            }
            catch
            {
                return false;
            }
        }
    }

    /// <inheritdoc />
    public override bool Connect()
    {
        // Any exception thrown while connecting is turned into a Fail message, so callers only
        // ever see a bool.
        try
        {
            // An open port is closed first, so Connect also works as a reconnect.
            if (IsConnected)
            {
                Disconnect();
            }

            // A missing, non-numeric or non-positive setting falls back to 38400.
            int baudRate = ParseBaudRate(Setting.PortBaudRateSerial);
            string preferredPort = NormalizePortName(Setting.OCMSerial);

            // 优先级 1：用户在配置中显式指定了端口
            if (!string.IsNullOrEmpty(preferredPort))
            {
                // A configured port is final: if it will not open, Connect fails here and does not
                // fall back to the cached or scanned ports.
                if (TryOpenPort(preferredPort, baudRate, out string openError))
                {
                    return FinishConnect();
                }
                // The error message gets the result of a second, plain open attempt so the user
                // can tell a busy port from a missing one.
                string portDiag = DiagnosePortOpen(preferredPort, baudRate);
                return Fail($"连接 {preferredPort} 失败：{openError}。{portDiag}");
            }

            // 优先级 2：尝试使用上次成功的端口
            if (!string.IsNullOrEmpty(_lastDetectedPort))
            {
                // The cached port is only opened, not probed again with the version query.
                if (TryOpenPort(_lastDetectedPort, baudRate, out _))
                {
                    return FinishConnect();
                }
                // Forgetting the cached port makes the scan below the next source.
                _lastDetectedPort = string.Empty;
            }

            // 优先级 3：自动识别端口
            string foundPort = TryDetectAndOpen(baudRate, out string detectError);
            // detectError holds only the last port that failed to open; if every port opened but
            // none answered the probe, it stays empty and the generic message is used.
            if (string.IsNullOrEmpty(foundPort))
            {
                return Fail(string.IsNullOrEmpty(detectError) ? "未识别到智盘设备，请检查设备连接" : detectError);
            }

            // Only ports found by scanning are cached; a configured port never writes here.
            _lastDetectedPort = foundPort;
            return FinishConnect();
        }
        catch (Exception ex)
        {
            return Fail("连接异常：" + ex.Message);
        }
    }

    /// <inheritdoc />
    public override bool Disconnect()
    {
        // Closing keeps the SerialPort object, so IsConnected reads false afterwards through
        // IsOpen.
        try
        {
            // Disconnecting when nothing is open counts as success and clears LastError.
            if (_serialPort == null || !_serialPort.IsOpen)
            {
                LastError = string.Empty;
                return true;
            }

            _serialPort.Close();

            LastError = string.Empty;
            return true;
        }
        catch (Exception ex)
        {
            return Fail("断开连接异常：" + ex.Message);
        }
    }

    /// <inheritdoc />
    public override List<ZhiPanTagInfo> Inventory()
    {
        // Every exit returns this list, so not connected, no reply and an exception all give an
        // empty list; LastError shows which case it was.
        List<ZhiPanTagInfo> result = new List<ZhiPanTagInfo>();

        if (!EnsureConnected())
        {
            return result;
        }

        try
        {
            // 盘点命令：广播地址 0xff，data 段为 1 字节 0x00。
            byte[] command = YCDProtocolHelper.BuildCommand(0xff, CmdTypeIso15693, CmdCodeInventory, new byte[1]);

            // 清空输入缓冲，避免上一次残留数据干扰解析
            _serialPort.DiscardInBuffer();
            // Stale output is dropped too, so only the inventory command is on the line.
            _serialPort.DiscardOutBuffer();
            _serialPort.Write(command, 0, command.Length);
            // A short pause before reading gives the reader time to start answering.
            Thread.Sleep(20);

            // 读取到盘点结束帧或静默超时为止
            byte[] resp = ReadInventoryFrames(InventoryIdleTimeoutMs);
            // Silence within the idle window is treated as "no tags" rather than an error, so
            // LastError is cleared.
            if (resp == null || resp.Length == 0)
            {
                LastError = string.Empty;
                return result;
            }

            // The whole byte stream may hold several tag frames followed by one end frame; each is
            // handled separately by its start and length.
            List<(int start, int length)> frames = YCDProtocolHelper.SplitMultipleFrames(resp, resp.Length);
            // Ordinal comparison dedupes on the exact UID text produced by BytesToString.
            HashSet<string> seenUid = new HashSet<string>(StringComparer.Ordinal);

            // Frames are processed in arrival order, so tags are listed in the order the reader
            // reported them.
            foreach ((int start, int length) in frames)
            {
                byte[] frame = new byte[length];
                Buffer.BlockCopy(resp, start, frame, 0, length);

                // For example, a 17-byte frame has LEN 16, and the check covers those 16 bytes
                // after the header.
                int dataLen = length - 1; // LEN 字段值 = 全帧长度 - 帧头 0xAA
                // A frame that fails its check is skipped without failing the whole inventory.
                if (!YCDProtocolHelper.VerifyCrc(frame, dataLen))
                {
                    continue;
                }

                // The status byte sits at index 5, the same position SendCommand reads.
                byte status = frame[5];
                // LEN of 7 or less is the same end-frame test TryFindFrame uses, so the loop stops
                // at the frame that ended reception.
                if (dataLen <= 7)
                {
                    // 短帧为盘点结束帧：状态码为 0x00 / 0xe1 时正常结束，其余为异常。
                    if (status != StatusOk && status != StatusNoTag)
                    {
                        // An unexpected end status is reported through Fail, but the tags
                        // collected so far are still returned.
                        Fail("盘点结束但状态异常：" + DescribeStatus(status));
                    }
                    break;
                }

                // 标签数据帧：状态码之后依次为 DSFID(1) + UID(8) + 可选的附加字节。
                int s = 6;
                // This works out to LEN - 7: bytes from index 6 up to the two check bytes. For
                // example, LEN 16 gives 9 (DSFID plus UID) and LEN 17 gives 10 (one extra byte).
                int dataTotal = 1 + dataLen - 2 - s; // 不含尾部校验的标签数据长度
                // Frames too short to hold a DSFID and a full 8-byte UID are ignored.
                if (dataTotal < 1 + UidByteLength)
                {
                    continue;
                }

                // The DSFID at index 6 becomes a two-digit lowercase hex string.
                string dsfid = frame[s].ToString("x2");
                byte[] uidBytes = new byte[UidByteLength];
                // The UID occupies indexes 7 to 14 of the frame.
                Buffer.BlockCopy(frame, s + 1, uidBytes, 0, UidByteLength);
                string uid = YCDProtocolHelper.BytesToString(uidBytes);

                // HashSet.Add returns false for a UID already seen, so only its first frame is
                // kept.
                if (!seenUid.Add(uid))
                {
                    // 去重：同一 UID 只保留一条记录（防止残留帧导致重复）
                    continue;
                }

                // dataTotal > 9 表示 UID 后还有 1 字节附加信息（作为天线号）
                string antennaOdsr = string.Empty;
                // Only the first byte after the UID is used; any further bytes before the check
                // bytes are ignored.
                if (dataTotal > 1 + UidByteLength)
                {
                    antennaOdsr = frame[s + 1 + UidByteLength].ToString("x2");
                }

                // Inventory fills only Uid, Dsfid and AntennaId; GetTagInfo is the source of AFI
                // and memory details.
                result.Add(new ZhiPanTagInfo
                {
                    Uid = uid,
                    Dsfid = dsfid,
                    AntennaId = antennaOdsr
                });
            }

            // Reached after the end frame or after the last frame, and it clears any message set
            // inside the loop.
            LastError = string.Empty;
            return result;
        }
        catch (Exception ex)
        {
            Fail("扫描标签异常：" + ex.Message);
            return result;
        }
    }

    /// <summary>
    /// 收集盘点期间的所有响应字节，直到通过 <see cref="TryFindFrame"/> 定位到盘点结束帧
    /// 或静默期内没有新字节到达为止。结束帧之后的多余字节被丢弃。
    /// </summary>
    /// <param name="timeoutMs">静默超时（无新字节到达时即退出）。</param>
    /// <returns>收到的所有字节数组；未收到数据返回 null。</returns>
    private byte[] ReadInventoryFrames(int timeoutMs)
    {
        // Without an open port there is nothing to read, so the caller treats this like silence.
        if (_serialPort == null || !_serialPort.IsOpen)
        {
            return null;
        }

        // The port's timeout is changed only for this call and restored in finally, so later
        // SendCommand calls keep the 3000 ms from TryOpenPort.
        int originalTimeout = _serialPort.ReadTimeout;
        // Reads happen only when BytesToRead is positive, so this timeout is a guard and not the
        // exit condition.
        _serialPort.ReadTimeout = Math.Max(timeoutMs, InventoryIdleTimeoutMs);
        try
        {
            // Every byte received during the scan is kept, since tag frames and the end frame can
            // arrive split across reads.
            List<byte> buffer = new List<byte>(4096);
            // The idle clock starts before anything arrives, so a reader that needs more than
            // timeoutMs to send its first byte gives a null result.
            long lastArrivalMs = Environment.TickCount;
            // Tracks whether any bytes came at all, so a silent port can be told apart from an
            // empty buffer.
            bool anythingArrived = false;

            // Exits on idle timeout or when a complete end frame is in the buffer, whichever comes
            // first.
            while (true)
            {
                // 距最后一次收到数据已超过 timeoutMs 则退出
                if (Environment.TickCount - lastArrivalMs > timeoutMs)
                {
                    // With the 500 ms setting, the loop ends once half a second passes with no new
                    // byte.
                    break;
                }

                // 先把所有可用字节全部读入 buffer
                if (_serialPort.BytesToRead > 0)
                {
                    // Only bytes already buffered are requested, so Read returns at once instead
                    // of waiting.
                    int available = _serialPort.BytesToRead;
                    byte[] tmp = new byte[available];
                    int readCount = _serialPort.Read(tmp, 0, available);
                    // Read may return fewer bytes than requested; only the bytes actually read are
                    // appended.
                    if (readCount > 0)
                    {
                        if (readCount == available)
                        {
                            buffer.AddRange(tmp);
                        }
                        else
                        {
                            byte[] exact = new byte[readCount];
                            Buffer.BlockCopy(tmp, 0, exact, 0, readCount);
                            buffer.AddRange(exact);
                        }
                        // Each arrival restarts the idle clock, so a long stream of tag frames is
                        // never cut off mid-stream.
                        lastArrivalMs = Environment.TickCount;
                        anythingArrived = true;
                    }
                }

                // 找到盘点结束帧即停止接收
                if (TryFindFrame(buffer, out int frameEnd))
                {
                    // The end frame closes the reply, so any bytes after it belong to nothing and
                    // are dropped.
                    if (buffer.Count > frameEnd)
                    {
                        // 丢弃结束帧之后的多余字节
                        buffer.RemoveRange(frameEnd, buffer.Count - frameEnd);
                    }
                    break;
                }

                // 防止忙等
                Thread.Sleep(1);
            }

            if (!anythingArrived)
            {
                // Null here tells Inventory that no reply came, not that the reply was malformed.
                return null;
            }
            return buffer.ToArray();
        }
        catch
        {
            // Any read error discards everything collected and is seen by Inventory as no reply.
            return null;
        }
        finally
        {
            // Runs on every exit path, including the early null return from the catch block.
            _serialPort.ReadTimeout = originalTimeout;
        }
    }

    /// <summary>
    /// 在字节缓冲区里逐帧查找盘点结束帧（LEN ≤ 7 的短帧）。
    /// 枚举步骤：
    ///   1. 逐字节寻找 0xAA 帧头；
    ///   2. 检查 LEN 是否在合法范围（4..255），不合法则跳过这个 0xAA；
    ///   3. 帧不完整则返回 false 等待下一次读取；完整的标签数据帧整体跳过。
    /// </summary>
    /// <param name="buffer">当前累计的字节缓冲区。</param>
    /// <param name="frameEndExclusive">找到结束帧时，返回该帧之后第一个字节的下标。</param>
    private static bool TryFindFrame(List<byte> buffer, out int frameEndExclusive)
    {
        // Stays 0 unless an end frame is found; callers use it only when the result is true.
        frameEndExclusive = 0;
        // The scan restarts at index 0 on every call, since the buffer only grows between calls.
        int i = 0;
        while (i < buffer.Count)
        {
            // 逐字节寻找 0xAA 帧头
            if (buffer[i] != 0xaa)
            {
                // Bytes before a header, such as noise, are stepped over one at a time.
                i++;
                continue;
            }

            // 找到 0xAA，检查其后是否还有 LEN 字节
            if (i + 1 >= buffer.Count)
            {
                // A header at the very end cannot be judged yet, so the caller waits for more
                // bytes.
                return false; // 仅有 0xAA 还没有 LEN，继续等待
            }

            // LEN counts every byte after the header, so the frame is 1+LEN bytes long.
            int len = buffer[i + 1];
            if (len < 4 || len > 255)
            {
                // A LEN under 4 means this 0xAA is not a real header, so the search resumes at the
                // next byte.
                i++;
                continue;
            }

            // 整帧总字节数 = 0xAA(1) + LEN
            int frameLength = 1 + len;
            // If the frame's tail has not arrived yet, the scan stops here; tag frames after it
            // are not examined until more bytes come.
            if (i + frameLength > buffer.Count)
            {
                return false; // 尚未收满整帧，继续等待
            }

            // LEN ≤ 7 的短帧为盘点结束帧
            if (len <= 7)
            {
                // For example, a header at index 34 with LEN 6 gives 41, the index just past the
                // end frame.
                frameEndExclusive = i + frameLength;
                return true;
            }

            // 跳过完整的标签数据帧
            i += frameLength;
        }

        // The buffer held only complete tag frames or noise, so reception must continue.
        return false;
    }

    /// <inheritdoc />
    public override ZhiPanResult ReadBlock(string uid, int blockIndex, int blockCount)
    {
        // ZhiPanResult carries the message EnsureConnected left in LastError.
        if (!EnsureConnected())
        {
            return ZhiPanResult.Fail(LastError);
        }

        // Zero or negative counts are refused before anything is sent, since the frame encodes
        // blockCount - 1.
        if (blockCount <= 0)
        {
            return ZhiPanResult.Fail("读取块数必须大于 0");
        }

        try
        {
            // 读块是寻址帧。data = 01(模式) + UID(8) + 起始块(1) + 块数-1(1)。
            byte[] uidBytes = ParseUidString(uid);
            // Null covers blank input, the wrong length and non-hex characters alike.
            if (uidBytes == null)
            {
                return ZhiPanResult.Fail("UID 格式无效：" + uid + "（需为 16 位十六进制字符串）");
            }

            // 11 bytes: mode, 8 UID bytes, start block and count byte.
            byte[] data = new byte[1 + UidByteLength + 2];
            data[0] = ModeAddressed;
            Buffer.BlockCopy(uidBytes, 0, data, 1, UidByteLength);
            // The cast keeps only the low 8 bits of blockIndex.
            data[1 + UidByteLength] = (byte)blockIndex;
            // The reader takes the count minus one, so reading 1 block sends 0.
            data[2 + UidByteLength] = (byte)(blockCount - 1);

            // Read, write and system-info commands use address 0x00, while inventory and the probe
            // use 0xff.
            byte[] resp = SendCommand(0x00, CmdTypeIso15693, CmdCodeReadMultBlock, data);
            if (resp == null)
            {
                // SendCommand has already set LastError for timeout, check-byte or status
                // failures.
                return ZhiPanResult.Fail(LastError);
            }

            // 块数据从数据段第 10 字节开始；带标记格式下每块前多 1 个标记字节。
            const int payloadOffset = 10;
            // For example, 2 blocks need 10 + 2*5 = 20 bytes in the marked layout and 10 + 2*4 =
            // 18 in the plain one.
            int parseLenMarked = payloadOffset + blockCount * (BlockByteLength + 1);
            int parseLenLegacy = payloadOffset + blockCount * BlockByteLength;

            // The longer, marked layout is tried first; a reply long enough for it is always
            // parsed that way.
            if (resp.Length >= parseLenMarked)
            {
                // 标记模式：跳过每块前的标记字节
                StringBuilder sb = new StringBuilder(blockCount * BlockByteLength * 2);
                for (int i = 0; i < blockCount; i++)
                {
                    // The +1 skips the marker byte, so block 0 starts at 11 and block 1 at 16.
                    int space = payloadOffset + i * (BlockByteLength + 1) + 1;
                    byte[] block = new byte[BlockByteLength];
                    Buffer.BlockCopy(resp, space, block, 0, BlockByteLength);
                    // Block hex strings are joined in order, 8 hex characters per block.
                    sb.Append(YCDProtocolHelper.BytesToString(block));
                }
                LastError = string.Empty;
                return ZhiPanResult.Ok(sb.ToString());
            }

            // Shorter than even the plain layout, so the reply cannot hold the requested blocks.
            if (resp.Length < parseLenLegacy)
            {
                return ZhiPanResult.Fail($"读取块响应数据长度异常：收到 {resp.Length} 字节，预期 ≥ {parseLenLegacy}");
            }

            // 无标记格式：直接拼接数据段
            byte[] payload = new byte[blockCount * BlockByteLength];
            // In the plain layout the blocks follow each other directly from offset 10.
            Buffer.BlockCopy(resp, payloadOffset, payload, 0, payload.Length);

            LastError = string.Empty;
            return ZhiPanResult.Ok(YCDProtocolHelper.BytesToString(payload));
        }
        catch (Exception ex)
        {
            return ZhiPanResult.Fail("读取块异常：" + ex.Message);
        }
    }

    /// <inheritdoc />
    public override bool WriteBlock(string uid, int blockIndex, string blockData)
    {
        // The written block count is discarded; callers who need it use the four-argument
        // overload.
        return WriteBlock(uid, blockIndex, blockData, out _);
    }

    /// <summary>
    /// 写入块数据；若数据不足整块，则在右侧用 0 补足到整块。
    /// <para>实际写入的块数通过 <paramref name="writtenBlockCount"/> 传出。</para>
    /// </summary>
    /// <param name="blockData">
    /// 纯数字菜品编码，每 8 位数字写入 1 块，不足 8 位的部分右补 0。
    /// </param>
    public bool WriteBlock(string uid, int blockIndex, string blockData, out int writtenBlockCount)
    {
        // Stays 0 on every failure path, since it is set only after the reader accepts the write.
        writtenBlockCount = 0;
        if (!EnsureConnected())
        {
            return false;
        }

        // 去除空格后校验
        string trimmed = (blockData ?? string.Empty).Replace(" ", "").Trim();
        // Input of only spaces or null becomes empty and is refused.
        if (trimmed.Length == 0)
        {
            return Fail("写入数据不能为空");
        }

        // Only ASCII 0 to 9 pass, so each digit pair below is valid hex.
        if (!IsNumeric(trimmed))
        {
            return Fail("写入数据必须为纯数字（0-9）");
        }

        // This is the number of 4-byte blocks, rounding up: 8 digits give 1 block, 9 to 16 digits
        // give 2.
        int byteCount = (trimmed.Length + BlockByteLength * 2 - 1) / (BlockByteLength * 2);
        // 不足整块则右补 0
        string hex8 = trimmed.PadRight(byteCount * BlockByteLength * 2, '0');

        // The UID is checked after the data, so a bad UID with bad data reports the data error.
        byte[] uidBytes = ParseUidString(uid);
        if (uidBytes == null)
        {
            return Fail("UID 格式无效：" + uid + "（需为 16 位十六进制字符串）");
        }

        // data = 01(模式) + UID(8) + 块起始地址(1) + 块数-1(1) + 各块数据
        byte[] data = new byte[1 + UidByteLength + 2 + byteCount * BlockByteLength];
        // Running write index into data; the layout matches ReadBlock's request plus the block
        // bytes.
        int p = 0;
        data[p++] = ModeAddressed;
        Buffer.BlockCopy(uidBytes, 0, data, p, UidByteLength);
        p += UidByteLength;
        // Like ReadBlock, the start block keeps only its low 8 bits and the count is sent minus
        // one.
        data[p++] = (byte)blockIndex;
        data[p++] = (byte)(byteCount - 1);
        // Unlike ValidateBlockData, this accepts any number of digits and writes as many blocks as
        // they fill.
        for (int i = 0; i < byteCount; i++)
        {
            for (int j = 0; j < BlockByteLength; j++)
            {
                // Each digit pair is read as hex, so "12345678" is written as the bytes 0x12 0x34
                // 0x56 0x78.
                string half8 = hex8.Substring(i * 8 + j * 2, 2);
                data[p++] = Convert.ToByte(half8, 16);
            }
        }

        try
        {
            // SendCommand returns an empty array, not null, on success with no data, so only null
            // means failure.
            byte[] resp = SendCommand(0x00, CmdTypeIso15693, CmdCodeWriteMultBlock, data);
            if (resp == null)
            {
                return false;
            }
            // byteCount is the block count from above, for example 2 for a 12-digit code.
            writtenBlockCount = byteCount;
            LastError = string.Empty;
            return true;
        }
        catch (Exception ex)
        {
            return Fail("写入块异常：" + ex.Message);
        }
    }

    /// <inheritdoc />
    public override ZhiPanTagInfo GetTagInfo(string uid)
    {
        // Returns null, not an empty record, when the reader is not connected; the reason is in
        // LastError.
        if (!EnsureConnected())
        {
            return null;
        }

        try
        {
            // GetSysInfo data 段格式为
            //   指定目标标签模式：01(1) + UID(8) = 9 字节
            //   非寻址模式：      00(1) = 1 字节
            // 仅在 uid 为空时使用非寻址模式。
            byte[] data;
            // A blank uid asks whichever tag answers, in non-addressed mode.
            if (string.IsNullOrWhiteSpace(uid))
            {
                data = new byte[] { ModeNonAddressed };
            }
            else
            {
                byte[] uidBytes = ParseUidString(uid);
                if (uidBytes == null)
                {
                    // Fail records the message, and null tells the caller nothing was read.
                    Fail("UID 格式无效：" + uid + "（需为 16 位十六进制字符串）");
                    return null;
                }
                data = new byte[1 + UidByteLength];
                data[0] = ModeAddressed;
                Buffer.BlockCopy(uidBytes, 0, data, 1, UidByteLength);
            }

            // Any non-OK status, including "no tag", comes back as null with LastError set.
            byte[] resp = SendCommand(0x00, CmdTypeIso15693, CmdCodeGetSysInfo, data);
            if (resp == null)
            {
                return null;
            }

            // 响应数据段格式：
            // resp[0]           = 标志字节 FLAG
            // resp[1..8]        = UID (8 字节)
            // 之后依次：
            //   DSFID（FLAG & 1 时存在）
            //   AFI（FLAG & 2 时存在）
            //   块大小/块数（2 字节，FLAG & 4 时存在）
            //   IC 参考（FLAG & 8 时存在）
            if (resp.Length < 1 + UidByteLength)
            {
                // Fewer than 9 bytes cannot hold the flag byte and a full UID.
                Fail($"读取系统信息响应数据长度异常：{resp.Length}");
                return null;
            }
            // The reply's own UID is used, so a non-addressed query still reports which tag
            // answered.
            byte flag = resp[0];
            byte[] parsedUidBytes = new byte[UidByteLength];
            Buffer.BlockCopy(resp, 1, parsedUidBytes, 0, UidByteLength);
            string parsedUid = YCDProtocolHelper.BytesToString(parsedUidBytes);

            // Index just past the flag byte and UID, where the optional fields start.
            int p = 9;
            string dsfid = string.Empty;
            string afi = string.Empty;
            string memSize = string.Empty;
            string memN = string.Empty;
            string icRef = string.Empty;
            // Each optional field is read only if its flag bit is set and bytes remain, and the
            // fields are taken in a fixed order.
            if ((flag & 1) != 0 && p < resp.Length) dsfid = resp[p++].ToString("x2");
            if ((flag & 2) != 0 && p < resp.Length) afi = resp[p++].ToString("x2");
            // The memory field needs two bytes, so it is skipped when only one remains.
            if ((flag & 4) != 0 && p + 1 < resp.Length)
            {
                byte bl = resp[p++];
                byte odsr = resp[p++];
                // For example, bl = 0x23 and odsr = 0x03: width bits 3 give 4 bytes per block, and
                // (3 << 3) | 1 = 25 gives 26 blocks.
                int blockWidth = (bl & 0x1f);           // b0..b4 = 块宽度 - 1
                int blockCountMinus1 = (odsr << 3) | (bl >> 5); // 块数 - 1
                memSize = (blockWidth + 1).ToString();
                memN = (blockCountMinus1 + 1).ToString();
            }
            // Reported as two-digit lowercase hex, like DSFID and AFI.
            if ((flag & 8) != 0 && p < resp.Length) icRef = resp[p++].ToString("x2");

            // Fields whose flag bits are clear stay as empty strings in the result.
            LastError = string.Empty;
            return new ZhiPanTagInfo
            {
                Uid = parsedUid,
                Dsfid = dsfid,
                Afi = afi,
                MemSize = memSize,
                MemN = memN,
                IcRef = icRef
            };
        }
        catch (Exception ex)
        {
            Fail("读取系统信息异常：" + ex.Message);
            return null;
        }
    }

    /// <inheritdoc />
    public override (bool Valid, string Error) ValidateBlockData(string blockData)
    {
        // 去空白 trim
        string trimmed = (blockData ?? string.Empty).Replace(" ", "").Trim();
        // Uses the same trimming and digit rules as WriteBlock, then adds this reader's length
        // limit.
        if (trimmed.Length == 0)
        {
            return (false, "写入数据不能为空");
        }
        if(!IsNumeric(trimmed))
        {
            return (false, "写入数据必须为纯数字（0-9）");
        }
        // 易创达智盘仅支持 8 位数字菜品编码
        if (trimmed.Length != 8)
        {
            // WriteBlock itself accepts longer codes; only this check limits them to exactly 8
            // digits, one block.
            return (false, "易创达智盘要求菜品编码为8位数字");
        }
        // 全 0 拒绝写入：全 0 代表无菜品码，写入无意义且容易误操作
        if (trimmed.PadRight(8, '0').All(c => c == '0'))
        {
            return (false, "写入数据不能全为 0");
        }
        return (true, string.Empty);
    }

    /// <inheritdoc />
    public override async Task<bool> ConnectAsync()
    {
        // The semaphore is taken before the worker thread starts and released in finally, even if
        // the call throws.
        await _hardwareLock.WaitAsync();
        try
        {
            // Task.Run keeps the blocking serial I/O and Thread.Sleep calls off the caller's
            // thread.
            return await Task.Run(() => Connect());
        }
        finally
        {
            _hardwareLock.Release();
        }
    }

    /// <inheritdoc />
    public override async Task<bool> DisconnectAsync()
    {
        await _hardwareLock.WaitAsync();
        try
        {
            // Takes the same lock, so it waits for an inventory or write that is still running.
            return await Task.Run(() => Disconnect());
        }
        finally
        {
            _hardwareLock.Release();
        }
    }

    /// <inheritdoc />
    public override async Task<List<ZhiPanTagInfo>> InventoryAsync()
    {
        await _hardwareLock.WaitAsync();
        try
        {
            // Serialized with every other async wrapper, since they all share the one semaphore.
            return await Task.Run(() => Inventory());
        }
        finally
        {
            _hardwareLock.Release();
        }
    }

    /// <inheritdoc />
    public override async Task<ZhiPanResult> ReadBlockAsync(string uid, int blockIndex, int blockCount)
    {
        await _hardwareLock.WaitAsync();
        try
        {
            // Argument checks happen inside ReadBlock, after the lock is taken.
            return await Task.Run(() => ReadBlock(uid, blockIndex, blockCount));
        }
        finally
        {
            _hardwareLock.Release();
        }
    }

    /// <inheritdoc />
    public override async Task<bool> WriteBlockAsync(string uid, int blockIndex, string blockData)
    {
        await _hardwareLock.WaitAsync();
        try
        {
            // Calls the three-argument overload, so the written block count is not available to
            // async callers.
            return await Task.Run(() => WriteBlock(uid, blockIndex, blockData));
        }
        finally
        {
            _hardwareLock.Release();
        }
    }

    /// <inheritdoc />
    public override async Task<ZhiPanTagInfo> GetTagInfoAsync(string uid)
    {
        await _hardwareLock.WaitAsync();
        try
        {
            // A null result passes straight through; LastError explains it.
            return await Task.Run(() => GetTagInfo(uid));
        }
        finally
        {
            _hardwareLock.Release();
        }
    }

    /// <summary>
    /// 检查串口是否已连接
    /// </summary>
    private bool EnsureConnected()
    {
        // Every hardware method starts here, so a closed port fails before any bytes are sent.
        if (IsConnected) return true;

        return Fail("读写器未连接，请先调用 Connect()");
    }

    /// <summary>
    /// 连接完成时的统一收尾处理
    /// </summary>
    private bool FinishConnect()
    {
        // Each successful Connect path ends here and clears old errors.
        LastError = string.Empty;
        return true;
    }

    /// <summary>
    /// 尝试打开指定端口
    /// </summary>
    private bool TryOpenPort(string portName, int baudRate, out string error)
    {
        // Empty unless opening throws.
        error = string.Empty;
        try
        {
            // The reader's settings: 8 data bits, even parity, 1 stop bit, no handshaking and
            // RTS/DTR off; SendCommand relies on the 3000 ms read timeout set here.
            _serialPort = new SerialPort(portName, baudRate)
            {
                DataBits = 8,
                Parity = Parity.Even,
                StopBits = StopBits.One,
                ReadTimeout = DefaultReadTimeout,
                WriteTimeout = DetectTimeoutMs,
                Handshake = Handshake.None,
                RtsEnable = false,
                DtrEnable = false
            };
            // Open can throw, for example when the port is in use or missing; the catch turns that
            // into a false result.
            _serialPort.Open();
            return true;
        }
        catch (Exception ex)
        {
            error = ex.Message;
            // Clearing the field on failure makes IsConnected report false.
            _serialPort = null;
            return false;
        }
    }

    /// <summary>
    /// 自动识别智盘所在的串口
    /// </summary>
    /// <param name="baudRate">串口波特率</param>
    /// <param name="error">识别失败时输出最后一个打不开的端口的错误消息</param>
    /// <returns>识别成功返回端口名，失败返回空字符串</returns>
    private string TryDetectAndOpen(int baudRate, out string error)
    {
        // Stays empty when listing ports fails, when there are none, or when every port opens but
        // none answers.
        error = string.Empty;
        string[] ports;
        try
        {
            // If listing ports throws, detection gives up quietly and Connect uses its generic
            // message.
            ports = SerialPort.GetPortNames();
        }
        catch
        {
            return string.Empty;
        }

        if (ports.Length == 0)
        {
            return string.Empty;
        }

        // Ports are tried in the order GetPortNames returns; the first one that answers the probe
        // wins.
        foreach (string port in ports)
        {
            if (!TryOpenPort(port, baudRate, out string openError))
            {
                string portDiag = DiagnosePortOpen(port, baudRate);
                // Each failure overwrites the last, so only the final unopenable port is reported.
                error = $"连接 {port} 失败：{openError}。{portDiag}";
                continue;
            }

            bool ok;
            try
            {
                // Probe exceptions count as a non-matching port and do not stop the scan.
                ok = ProbeVersion();
            }
            catch
            {
                ok = false;
            }

            if (ok)
            {
                // The matching port is left open in _serialPort for Connect to use.
                return port;
            }

            // 不符合预期则关闭后继续尝试下一个端口
            try
            {
                // Closing before the next attempt keeps a non-matching port from staying held,
                // since TryOpenPort replaces the field.
                _serialPort?.Close();
                _serialPort = null;
            }
            catch
            {
                // ignore
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// 发送版本查询命令验证端口是否为智盘设备
    /// </summary>
    private bool ProbeVersion()
    {
        // TryDetectAndOpen calls this only after a successful open, but the guard keeps a closed
        // port from throwing.
        if (_serialPort == null || !_serialPort.IsOpen)
        {
            return false;
        }

        try
        {
            // Broadcast address, controller frame type and empty data: a query that any reader on
            // the line should answer.
            byte[] command = YCDProtocolHelper.BuildCommand(
                0xff,
                CmdTypeController,
                0x00, // 版本查询 cmd=0
                Array.Empty<byte>());

            // Stale bytes from whatever device owns the port must not be taken for a reply.
            _serialPort.DiscardInBuffer();
            _serialPort.DiscardOutBuffer();
            _serialPort.Write(command, 0, command.Length);
            Thread.Sleep(20);

            // The 1000 ms limit keeps scanning fast on ports with no device.
            byte[] resp = ReadFrame(DetectTimeoutMs);
            // Fewer than 7 bytes cannot hold a header, LEN, status and check bytes.
            if (resp == null || resp.Length < 7)
            {
                return false;
            }

            // 只要响应帧通过了 CRC 校验，就视为匹配。
            return YCDProtocolHelper.VerifyCrc(resp, resp.Length - 1);
        }
        catch
        {
            // Any error means the port is not the reader.
            return false;
        }
    }

    /// <summary>
    /// 诊断端口打开失败的原因：用原生 SerialPort 以相同参数试开一次端口，
    /// 将结果追加到错误消息里。
    /// </summary>
    private static string DiagnosePortOpen(string failedPort, int baudRate)
    {
        // Runs only after a failure, so it never holds the port past the open and close below.
        try
        {
            // A separate, throwaway instance, so the reader's own _serialPort is not touched.
            SerialPort probe = new SerialPort(failedPort, baudRate);
            probe.DataBits = 8;
            probe.Parity = Parity.Even;
            probe.StopBits = StopBits.One;
            probe.WriteTimeout = DetectTimeoutMs;
            probe.ReadTimeout = DetectTimeoutMs;
            // Disposing closes the handle even if Open throws.
            using (SerialPort port = probe)
            {
                port.Open();
                port.Close();
                // Opening works on the second try, so the first failure was likely transient or
                // caused by a port still held.
                return "诊断：端口可被原生 SerialPort 打开，疑为前次实例未释放或时序问题";
            }
        }
        catch (Exception ex)
        {
            // The exception type is included so failures like access denied and missing port can
            // be told apart.
            return "诊断：原生 SerialPort 打开失败：[" + ex.GetType().Name + "] " + ex.Message;
        }
    }

    /// <summary>
    /// 发送一条命令并校验响应，返回 data 段（已剥离帧头、状态码和校验）
    /// </summary>
    private byte[] SendCommand(byte address, byte type, byte cmd, byte[] data)
    {
        // Assumes an open port; every caller checks EnsureConnected first.
        byte[] command = YCDProtocolHelper.BuildCommand(address, type, cmd, data);

        // Leftover bytes from an earlier command, such as extra frames after an inventory, would
        // otherwise be read as this reply.
        _serialPort.DiscardInBuffer();
        _serialPort.DiscardOutBuffer();
        _serialPort.Write(command, 0, command.Length);
        // A short pause before reading, as in Inventory and the probe.
        Thread.Sleep(20);

        // Uses the 3000 ms idle limit for the reply.
        byte[] resp = ReadFrame(DefaultReadTimeout);
        // A message is recorded here, so callers can just return null.
        if (resp == null || resp.Length < 7)
        {
            Fail("读取响应超时或数据不完整");
            return null;
        }

        // CRC 校验
        int len = resp.Length - 1;
        // The second argument equals LEN, matching how Inventory and ProbeVersion check frames.
        if (!YCDProtocolHelper.VerifyCrc(resp, resp.Length - 1))
        {
            Fail("响应帧 CRC 校验失败：" + YCDProtocolHelper.BytesToHexString(resp));
            return null;
        }

        // Only 0x00 is success; "no tag" and any other code are failures described by
        // DescribeStatus.
        byte status = resp[5];
        if (status != StatusOk)
        {
            Fail("命令执行失败：" + DescribeStatus(status));
            return null;
        }

        // 响应帧格式：AA LEN ... status(下标 5) data... 校验(2)
        // 实际数据段从下标 6 开始。
        int s = 6;
        // Equals LEN - 7. For example, an 11-byte frame (LEN 10) yields 3 data bytes at indexes 6
        // to 8, and the last 2 are check bytes.
        int dataLen = 1 + len - 2 - s;
        if (dataLen <= 0)
        {
            // An empty array, not null, so callers treat a reply with no data as success.
            return Array.Empty<byte>();
        }

        byte[] payload = new byte[dataLen];
        Buffer.BlockCopy(resp, s, payload, 0, dataLen);
        return payload;
    }

    /// <summary>
    /// 从串口读取一帧完整响应（按协议 LEN 字段确定长度）
    /// </summary>
    private byte[] ReadFrame(int timeoutMs)
    {
        // Callers test for null, so a closed port looks the same as a timeout.
        if (_serialPort == null || !_serialPort.IsOpen)
        {
            return null;
        }

        // Changed only for this read and restored in finally.
        int originalTimeout = _serialPort.ReadTimeout;
        _serialPort.ReadTimeout = Math.Max(timeoutMs, DetectTimeoutMs);
        try
        {
            List<byte> accumulator = new List<byte>(256);
            // TickCount64 avoids the 32-bit wraparound of TickCount.
            long startMs = Environment.TickCount64;

            // 不断读取直到：读到完整 1 帧 or 超时
            while (true)
            {
                // 检查超时
                if (Environment.TickCount64 - startMs > timeoutMs)
                {
                    // The clock restarts on every arrival, so this fires after timeoutMs with no
                    // new byte, not after timeoutMs in total.
                    return null;
                }

                // 尝试读取所有可用字节以便完整一帧
                if (_serialPort.BytesToRead > 0)
                {
                    // Only bytes already buffered are requested, so Read returns at once.
                    int available = _serialPort.BytesToRead;
                    byte[] tmp = new byte[available];
                    int readCount = _serialPort.Read(tmp, 0, available);
                    // A partial read appends only the bytes actually read.
                    if (readCount > 0)
                    {
                        if (readCount == available)
                        {
                            accumulator.AddRange(tmp);
                        }
                        else
                        {
                            byte[] exact = new byte[readCount];
                            Buffer.BlockCopy(tmp, 0, exact, 0, readCount);
                            accumulator.AddRange(exact);
                        }
                        startMs = Environment.TickCount64; // 收到数据刷新计时
                    }
                }

                // 尝试从缓冲区中定位一帧
                if (TryParseFrame(accumulator, out int consumed))
                {
                    // TryParseFrame has already moved the header to index 0, so this copies
                    // exactly one frame; any bytes after it are dropped with the accumulator.
                    return accumulator.GetRange(0, consumed).ToArray();
                }

                // 尚未凑成一帧，短暂等待后继续
                Thread.Sleep(1);
            }
        }
        catch
        {
            return null;
        }
        finally
        {
            _serialPort.ReadTimeout = originalTimeout;
        }
    }

    /// <summary>
    /// 尝试从累加器中提取首个完整帧。
    /// 返回 true 表示找到一帧；consumed 为该帧的总字节数（包含帧头 0xAA 和校验）。
    /// </summary>
    private static bool TryParseFrame(List<byte> buffer, out int consumed)
    {
        // Only meaningful when the result is true.
        consumed = 0;

        // 寻找帧头 0xAA
        int start = 0;
        // Finds the first possible frame header.
        while (start < buffer.Count && buffer[start] != 0xaa)
        {
            start++;
        }

        // No header anywhere, so the whole buffer is noise.
        if (start >= buffer.Count)
        {
            // 未找到帧头：丢弃非 0xAA 字节以防止缓冲区无限增长
            if (start > 0)
            {
                // Dropping the noise keeps the buffer from growing while garbage streams in.
                buffer.RemoveRange(0, start);
            }
            return false;
        }

        // Moving the header to index 0 lets the caller copy the frame from the start.
        if (start > 0)
        {
            buffer.RemoveRange(0, start);
        }

        // 等待收到完整 LEN 字段
        if (buffer.Count < 2)
        {
            // Needs at least the header and LEN byte to know the frame size.
            return false;
        }

        // LEN counts everything after the header, check bytes included.
        int len = buffer[1];
        // A LEN under 4 cannot be a valid frame, so this 0xAA is taken to be noise.
        if (len < 4 || len > 255)
        {
            // 异常的 LEN，丢弃当前帧头继续搜索
            buffer.RemoveAt(0);
            // Removing only the bad header lets the next call search the remaining bytes for
            // another 0xAA.
            return false;
        }

        int total = 1 + len;
        // For example, LEN 10 needs 11 bytes in the buffer before the frame is reported.
        if (buffer.Count < total)
        {
            return false;
        }

        // Only the frame's length is checked here; ReadFrame's callers verify the check bytes.
        consumed = total;
        return true;
    }

    /// <summary>
    /// 将响应状态码转换为可读描述
    /// </summary>
    private static string DescribeStatus(byte status)
    {
        // Used in both the SendCommand and Inventory error messages.
        switch (status)
        {
            case StatusOk:
                return "操作成功";
            case StatusNoTag:
                return "没有发现指定的标签";
            case StatusUnknownError:
                return "未知错误类型";
            default:
                // Unknown codes are shown as two-digit hex, such as 0x1a.
                return $"未知状态码：0x{status:x2}";
        }
    }

    /// <summary>
    /// 解析波特率字符串
    /// </summary>
    private static int ParseBaudRate(string baudRate)
    {
        // Null, text and values of 0 or less all fall through to 38400.
        if (int.TryParse(baudRate, out int value) && value > 0)
        {
            return value;
        }
        return DefaultBaudRate;
    }

    /// <summary>
    /// 规范化端口名（补全 "COM" 前缀）
    /// </summary>
    private static string NormalizePortName(string port)
    {
        // Blank means "no configured port", which makes Connect use the cached port or scan.
        if (string.IsNullOrWhiteSpace(port))
        {
            return string.Empty;
        }

        string trimmed = port.Trim();
        // The case-insensitive test means "com3" is kept as typed and "3" becomes "COM3".
        if (!trimmed.ToUpperInvariant().StartsWith("COM"))
        {
            return "COM" + trimmed;
        }
        return trimmed;
    }

    /// <summary>
    /// 解析 UID 字符串，接受 16 位纯 16 进制字符串（允许含空格或冒号）
    /// </summary>
    private static byte[] ParseUidString(string uid)
    {
        // Null tells callers the UID is unusable; they turn that into a format error message.
        if (string.IsNullOrWhiteSpace(uid))
        {
            return null;
        }

        // Allows separators such as "E0:04:..." or space-grouped hex, but not dashes.
        string normalized = uid.Replace(" ", "").Replace(":", "");
        // After separators are removed, exactly 16 characters are required.
        if (normalized.Length != UidByteLength * 2)
        {
            return null;
        }

        try
        {
            // Any exception from HexStringToBytes, such as for non-hex characters, becomes null.
            return YCDProtocolHelper.HexStringToBytes(normalized);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// 检查字符串是否全部为十进制数字
    /// </summary>
    private static bool IsNumeric(string str)
    {
        // Empty input is not numeric, so callers refuse it even if they skip their own empty
        // check.
        if (string.IsNullOrEmpty(str))
        {
            return false;
        }
        foreach (char c in str)
        {
            // Only ASCII digits pass; full-width or other Unicode digits are refused, so every
            // pair is valid hex for WriteBlock.
            if (c < '0' || c > '9')
            {
                return false;
            }
        }
        return true;
    }
}
