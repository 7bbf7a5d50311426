/*
 * Builds the byte frames sent to the reader for each tag and reader operation, each one starting
 * from a fixed hex-text template. Every builder replaces its placeholder tokens (UU, BI, BL, NN,
 * II, PSD and the like) with caller values and converts the text to bytes. It then writes the
 * array length into byte 3, the antenna number into byte 4 where the command takes one, and in
 * many methods the command code into byte 5. Only after those writes does it compute a CRC over
 * all but the last two bytes and store it there, so the checksum covers the patched values. Any
 * exception raised along the way is rethrown wrapped in HFReaderException.
 */
using System;
using System.Linq;
using HF_ReaderLib.Tool;

namespace HF_ReaderLib.Handler
{
    /// <summary>
    /// 发送数据处理类
    /// </summary>
    static class SendDataHandler
    {
        /// <summary>
        /// 获取读写器信息
        /// </summary>
        private const string CmdInformation = "DD 33 EF 09 00 00 00 FF FF";
        /// <summary>
        /// 标签清点
        /// </summary>
        private const string CmdInventory = "DD 33 EF 09 00 01 00 FF FF";
        /// <summary>
        /// 标签失效
        /// </summary>
        private const string CmdStayQuiet = "DD 33 EF 11 00 02 01 UU FF FF";
        /// <summary>
        /// 块飞锁 - 无UID
        /// </summary>
        private const string CmdLockBlockNoUID = "DD 33 EF 0B 00 22 00 BI BL FF FF";
        /// <summary>
        /// 块飞锁 - 有UID
        /// </summary>
        private const string CmdLockBlockWithUID = "DD 33 EF 12 00 22 01 UU BI BL FF FF";
        /// <summary>
        /// 块读取 - 无UID
        /// </summary>
        private const string CmdReadBlockNoUID = "DD 33 EF 0B 00 23 00 BI BL FF FF";
        /// <summary>
        /// 块读取 - 有UID
        /// </summary>
        private const string CmdReadBlockWithUID = "DD 33 EF 14 00 23 01 UU BI BL FF FF";
        /// <summary>
        /// 块写入 - 无UID
        /// </summary>
        private const string CmdWriteBlockNoUID = "DD 33 EF 10 00 24 00 BI BL 04 NN FF FF";
        /// <summary>
        /// 块写入 - 有UID
        /// </summary>
        private const string CmdWriteBlockWithUID = "DD 33 EF 10 00 24 01 UU BI BL 04 NN FF FF";
        /// <summary>
        /// 指定UID
        /// </summary>
        private const string CmdSelectionByUID = "DD 33 EF 11 00 25 01 UU FF FF";
        /// <summary>
        /// 复位至就绪状态 - 无UID
        /// </summary>
        private const string CmdResetToReadyNoUID = "DD 33 EF 09 00 26 00 FF FF";
        /// <summary>
        /// 复位至就绪状态 - 有UID
        /// </summary>
        private const string CmdResetToReadyWithUID = "DD 33 EF 11 00 26 01 UU FF FF";
        /// <summary>
        /// 写AFI - 无UID
        /// </summary>
        private const string CmdWriteAFINoUID = "DD 33 EF 0A 00 27 00 II FF FF";
        /// <summary>
        /// 写AFI - 有UID
        /// </summary>
        private const string CmdWriteAFIWithUID = "DD 33 EF 12 00 27 01 UU II FF FF";
        /// <summary>
        /// 写AFI - 密码保护
        /// </summary>
        private const string CmdWriteAFIByPassword = "DD 33 EF 17 00 27 01 UU 10 PSD II FF FF";
        /// <summary>
        /// 锁定AFI - 无UID
        /// </summary>
        private const string CmdLockAFINoUID = "DD 33 EF 09 00 28 00 FF FF";
        /// <summary>
        /// 锁定AFI - 有UID
        /// </summary>
        private const string CmdLockAFIWithUID = "DD 33 EF 12 00 28 01 UU FF FF";
        /// <summary>
        /// 锁定AFI - 密码保护
        /// </summary>
        private const string CmdLockAFIByPassword = "DD 33 EF 17 00 28 01 UU 10 PSD FF FF";
        /// <summary>
        /// 获取系统信息 - 无UID
        /// </summary>
        private const string CmdGetBySystemInfoNoUID = "DD 33 EF 09 00 2B 00 FF FF";
        /// <summary>
        /// 获取系统信息 - 有UID
        /// </summary>
        private const string CmdGetBySystemInfoWithUID = "DD 33 EF 11 00 2B 01 UU FF FF";
        /// <summary>
        /// 获取多个块的安全状态 - 有UID
        /// </summary>
        private const string CmdGetMultBlockSecurityStatusWithUID = "DD 33 EF 13 00 2C 01 UU BI BL FF FF";
        /// <summary>
        /// 设置/清除/锁定/报警EAS - 无UID
        /// </summary>
        private const string CmdSetOrResetOrLockOrAlarmEASNoUID = "DD 33 EF 09 00 A2 00 FF FF";
        /// <summary>
        /// 设置/清除/锁定/报警EAS - 有UID
        /// </summary>
        private const string CmdSetOrResetOrLockOrAlarmEASWithUID = "DD 33 EF 11 00 A2 01 UU FF FF";
        /// <summary>
        /// 设置/清除/锁定/报警EAS - 密码保护
        /// </summary>
        private const string CmdSetOrResetOrLockEASByPassword = "DD 33 EF 16 00 A2 01 UU 10 PSD FF FF";
        /// <summary>
        /// 密码保护EAS或AF
        /// </summary>
        private const string CmdPasswordProtectEASOrAFI = "DD 33 EF 17 00 A6 01 UU 10 PSD PDM FF FF";
        /// <summary>
        /// 写密码(标签)
        /// </summary>
        private const string CmdWritePassword = "DD 33 EF 1A 00 B4 01 UU PDT OPSD NPSD FF FF";
        /// <summary>
        /// 锁密码(标签)
        /// </summary>
        private const string CmdLockPassword = "DD 33 EF 1A 00 B5 01 UU 10 PSD FF FF";
        /// <summary>
        /// Template with no placeholders. GetInfo sends it with only the length byte and the CRC
        /// patched, so byte 4 keeps its literal 00, because GetInfo takes no antenna number.
        /// </summary>
        private const string CmdGetInfo = "DD 33 EF 09 00 F9 00 FF FF";
        /// <summary>
        /// SetInfo fills TP and VE with its type and value arguments. Both are bytes, so
        /// ToString("X2") always gives exactly two hex digits and the frame size never changes:
        /// eleven tokens, so byte 3 becomes 0x0B.
        /// </summary>
        private const string CmdSetInfo = "DD 33 EF 0B 00 FA 00 TP VE FF FF";

        /// <summary>
        /// 同时获取多个066B卡片UID
        /// </summary>
        private const string CmdInventoryForAFI = "DD 33 EF 09 00 51 II FF FF";
        /// <summary>
        /// InventoryBlock fills BI and BL with the start block and block count. Unlike the block
        /// read, write and lock templates, this one has no UID variant and no mode byte after the
        /// command byte.
        /// </summary>
        private const string CmdInventoryForBlock = "DD 33 EF 0B 00 50 00 BI BL FF FF";

        /// <summary>
        /// 获取读写器信息
        /// </summary>
        internal static byte[] Information()
        {
            // The try covers parsing, patching and the CRC, so a failure in any step reaches the
            // caller as HFReaderException. This is the one builder here whose wrapper uses the
            // GetInformation type; every other catch below sets Inventory.
            try
            {
                // No substitution is needed. If HexStringToByteArray yields one byte per two-digit
                // token, the nine tokens give a nine-byte array.
                byte[] sendBytes = CmdInformation.HexStringToByteArray();
                // Byte 3 carries the frame length, converted through its decimal text: 9 becomes
                // "9" and then 0x09. A length above 255 would make byte.Parse throw
                // OverflowException, which the catch wraps.
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                // The CRC input is every byte except the two trailing slots, the freshly written
                // length byte included. For the nine-byte frame that means bytes 0 to 6.
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                // Only the first two elements of the GetCRC result are used. crc[0] goes to the
                // second-to-last byte and crc[1] to the last, replacing the template's FF FF
                // filler.
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, so the parse or overflow
                // error behind the wrapper stays visible to callers.
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.GetInformation
                };
            }
        }

        /// <summary>
        /// 标签盘点
        /// </summary>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] Inventory(int antID)
        {
            try
            {
                // Same nine-token layout as the information request. This template differs only in
                // its command byte at index 5.
                byte[] sendBytes = CmdInventory.HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                // Byte 4 is the antenna number. Values 0 to 255 are stored as they are (antenna 3
                // becomes 0x03); anything outside that range, such as -1 or 300, silently becomes
                // 0x00 rather than throwing.
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // The CRC is computed after the length and antenna bytes are written. Computing it
                // earlier would leave a checksum that does not match the bytes actually sent.
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                // Every builder from here on tags its wrapper with the Inventory exception type,
                // whatever command it builds.
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 标签失效
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] StayQuiet(string uid, int antID)
        {
            try
            {
                // uid is spliced into the text as given, with no check on its length or format,
                // and whatever bytes HexStringToByteArray makes of it become the UID field. With
                // an eight-byte UID the frame has 7 + 8 + 2 = 17 bytes.
                byte[] sendBytes = CmdStayQuiet.Replace("UU", uid).HexStringToByteArray();
                // Continuing the eight-byte example, byte 3 becomes 17 (0x11). With a UID of
                // another size the computed length is written instead, so the length byte always
                // follows the real array.
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                // Out-of-range antenna numbers fall back to 0x00 here as well, so a bad antID
                // still produces a frame rather than an error.
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 块飞锁 - 无UID
        /// </summary>
        /// <param name="blockIndex">起始块号</param>
        /// <param name="blockCount">块个数</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] LockMultBlockNoUID(int blockIndex, int blockCount, int antID)
        {
            try
            {
                // X2 formatting turns blockIndex 10 and blockCount 4 into "0A" and "04". Values
                // above 255 give three or more digits (256 becomes "100") and negative ints give
                // eight, so both arguments need to stay within 0 to 255 to fill one byte each.
                byte[] sendBytes = CmdLockBlockNoUID.Replace("BI", blockIndex.ToString("X2")).Replace("BL", blockCount.ToString("X2")).HexStringToByteArray();
                // Without a UID the frame has 11 bytes, so byte 3 becomes 0x0B.
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                // The antenna byte is written before the CRC is taken, as in every builder that
                // has one.
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 块飞锁 - 有UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="blockIndex">起始块号</param>
        /// <param name="blockCount">块个数</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] LockMultBlockWithUID(string uid, int blockIndex, int blockCount, int antID)
        {
            try
            {
                // UU is replaced first. Each placeholder contains at least one letter that is not
                // a hex digit (U, I, L), so a hex UID cannot contain BI or BL and be altered by
                // the later Replace calls.
                byte[] sendBytes = CmdLockBlockWithUID.Replace("UU", uid).Replace("BI", blockIndex.ToString("X2")).Replace("BL", blockCount.ToString("X2")).HexStringToByteArray();
                // With an eight-byte UID the frame is 7 + 8 + 2 + 2 = 19 bytes, so byte 3 becomes
                // 0x13. Whatever the template held at that position is overwritten.
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                // Byte 4 is the same antenna slot in the UID and UID-less forms. The byte at index
                // 6 (00 or 01 in the templates) is left as the template has it.
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 块读取 - 无UID
        /// </summary>
        /// <param name="blockIndex">起始块号</param>
        /// <param name="blockCount">块个数</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] ReadMultBlockNoUID(int blockIndex, int blockCount, int antID)
        {
            try
            {
                // Same token layout as the UID-less block lock: the start block and count fill the
                // two bytes after the mode byte. Only the command byte at index 5 differs.
                byte[] sendBytes = CmdReadBlockNoUID.Replace("BI", blockIndex.ToString("X2")).Replace("BL", blockCount.ToString("X2")).HexStringToByteArray();
                // Eleven tokens again, so byte 3 is 0x0B regardless of the block values, because
                // BI and BL each add exactly one byte when they are within 0 to 255.
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 块读取 - 有UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="blockIndex">起始块号</param>
        /// <param name="blockCount">块个数</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] ReadMultBlockWithUID(string uid, int blockIndex, int blockCount, int antID)
        {
            try
            {
                // The UID goes in between the mode byte and the block range, so the start block
                // and count land at indexes 15 and 16 for an eight-byte UID.
                byte[] sendBytes = CmdReadBlockWithUID.Replace("UU", uid).Replace("BI", blockIndex.ToString("X2")).Replace("BL", blockCount.ToString("X2")).HexStringToByteArray();
                // With an eight-byte UID this frame is also 19 bytes, so byte 3 becomes 0x13
                // whatever the template literal says.
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 块写入 - 无UID
        /// </summary>
        /// <param name="blockIndex">起始块号</param>
        /// <param name="blockCount">块个数</param>
        /// <param name="blockData">块数据内容</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] WriteMultBlockNoUID(int blockIndex, int blockCount, string[] blockData, int antID)
        {
            try
            {
                // NN becomes the blockData elements joined by single spaces. For example {"11 22
                // 33 44", "55 66 77 88"} becomes "11 22 33 44 55 66 77 88". blockData is not
                // checked against blockCount, and a null array makes string.Join throw, which the
                // catch wraps.
                byte[] sendBytes = CmdWriteBlockNoUID.Replace("BI", blockIndex.ToString("X2")).Replace("BL", blockCount.ToString("X2")).Replace("NN", string.Join(" ", blockData)).HexStringToByteArray();
                // The length grows with the data. There are 12 fixed bytes plus the data bytes, so
                // two four-byte blocks give 20 (0x14). More than 255 bytes in total makes
                // byte.Parse overflow and the call fails through the catch.
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                // The fixed 04 token between the block count and the data is left exactly as
                // written in the template.
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 块写入 - 有UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="blockIndex">起始块号</param>
        /// <param name="blockCount">块个数</param>
        /// <param name="blockData">块数据内容</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] WriteMultBlockWithUID(string uid, int blockIndex, int blockCount, string[] blockData, int antID)
        {
            try
            {
                // The same substitution chain as the UID-less write, with UU replaced first. The
                // joined data still comes last, so a short or long UID only shifts the data, not
                // the order of the fields.
                byte[] sendBytes = CmdWriteBlockWithUID.Replace("UU", uid).Replace("BI", blockIndex.ToString("X2")).Replace("BL", blockCount.ToString("X2")).Replace("NN", string.Join(" ", blockData)).HexStringToByteArray();
                // An eight-byte UID and two four-byte blocks give 12 + 8 + 8 = 28 bytes, so byte 3
                // becomes 0x1C.
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 指定标签UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] SelectionByUID(string uid, int antID)
        {
            try
            {
                // Only the UID is substituted; the mode byte 01 stays from the template. An
                // eight-byte UID gives a 17-byte frame.
                byte[] sendBytes = CmdSelectionByUID.Replace("UU", uid).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                // The antenna clamp is identical to the other builders: 0 to 255 passes through,
                // anything else becomes 0.
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 复位至就绪状态 - 无UID
        /// </summary>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] ResetToReadyNoUID(int antID)
        {
            try
            {
                // A nine-byte frame with no variable fields. Only the length, the antenna and the
                // CRC are patched.
                byte[] sendBytes = CmdResetToReadyNoUID.HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 复位至就绪状态 - 有UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] ResetToReadyWithUID(string uid, int antID)
        {
            try
            {
                // The UID form of the reset frame; an eight-byte UID gives 17 bytes and byte 3 =
                // 0x11.
                byte[] sendBytes = CmdResetToReadyWithUID.Replace("UU", uid).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 写AFI - 无UID
        /// </summary>
        /// <param name="afi">AFI值</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] WriteAFINoUID(string afi, int antID)
        {
            try
            {
                // afi is a string spliced in as hex text; the caller supplies the digits. A
                // one-byte value such as "07" gives a 10-byte frame, so byte 3 becomes 0x0A.
                byte[] sendBytes = CmdWriteAFINoUID.Replace("II", afi).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 写AFI - 有UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="afi">AFI值</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] WriteAFIWithUID(string uid, string afi, int antID)
        {
            try
            {
                // With an eight-byte UID and a one-byte AFI the frame is 7 + 8 + 1 + 2 = 18 bytes
                // (0x12). The AFI follows the UID directly.
                byte[] sendBytes = CmdWriteAFIWithUID.Replace("UU", uid).Replace("II", afi).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 写AFI - 密码保护
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="afi">AFI值</param>
        /// <param name="password">密码</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] WriteAFIByPassword(string uid, string afi, string password, int antID)
        {
            try
            {
                // The fixed 10 token between the UID and the password is kept as written. With an
                // eight-byte UID, a four-byte password and a one-byte AFI the frame is 7 + 8 + 1 +
                // 4 + 1 + 2 = 23 bytes (0x17).
                byte[] sendBytes = CmdWriteAFIByPassword.Replace("UU", uid).Replace("II", afi).Replace("PSD", password).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 锁定AFI - 无UID
        /// </summary>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] LockAFINoUID(int antID)
        {
            try
            {
                // This nine-byte template has no placeholders. LockDSFIDNoUID parses the same
                // template and changes only byte 5.
                byte[] sendBytes = CmdLockAFINoUID.HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // Writing 0x28 leaves the template's own command byte unchanged. The explicit
                // write keeps this method in step with the DSFID builders, which use the same
                // template but write 0x2A here.
                sendBytes[5] = 0x28;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 锁定AFI - 有UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] LockAFIWithUID(string uid, int antID)
        {
            try
            {
                // The UID form of the AFI lock; an eight-byte UID gives 17 bytes and byte 3 =
                // 0x11.
                byte[] sendBytes = CmdLockAFIWithUID.Replace("UU", uid).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // The write again repeats the template's 0x28. It has to come before the CRC, as
                // every patch here must.
                sendBytes[5] = 0x28;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 锁定AFI - 密码保护
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="password">密码</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] LockAFIByPassword(string uid, string password, int antID)
        {
            try
            {
                // An eight-byte UID and a four-byte password give 7 + 8 + 1 + 4 + 2 = 22 bytes
                // (0x16), with the fixed 10 token kept before the password.
                byte[] sendBytes = CmdLockAFIByPassword.Replace("UU", uid).Replace("PSD", password).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                sendBytes[5] = 0x28;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 写DSFID - 无UID
        /// </summary>
        /// <param name="dSFID">DSFID值</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] WriteDSFIDNoUID(string dSFID, int antID)
        {
            try
            {
                // Reuses the UID-less write-AFI template, with dSFID filling the II slot. The
                // frame is byte-for-byte the AFI write except for the command byte changed below.
                byte[] sendBytes = CmdWriteAFINoUID.Replace("II", dSFID).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // Byte 5 changes from the template's 0x27 to 0x29. This must happen before the
                // CRC, so the checksum covers 0x29 and not the template value.
                sendBytes[5] = 0x29;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 写DSFID - 有UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="dSFID">DSFID值</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] WriteDSFIDWithUID(string uid, string dSFID, int antID)
        {
            try
            {
                // Builds on the UID form of the write-AFI template: the UID first, then the DSFID
                // value in the II slot.
                byte[] sendBytes = CmdWriteAFIWithUID.Replace("UU", uid).Replace("II", dSFID).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // The same 0x27-to-0x29 change as the UID-less DSFID write, done before the
                // checksum.
                sendBytes[5] = 0x29;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 锁定DSFID - 无UID
        /// </summary>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] LockDSFIDNoUID(int antID)
        {
            try
            {
                // Parses the AFI-lock template, which has no placeholders. The only DSFID-specific
                // part is the command byte written next.
                byte[] sendBytes = CmdLockAFINoUID.HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0x2A replaces the template's 0x28, so this frame differs from LockAFINoUID's
                // only in this byte and in the resulting CRC.
                sendBytes[5] = 0x2A;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 锁定DSFID - 有UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] LockDSFIDWithUID(string uid, int antID)
        {
            try
            {
                // The UID form of the AFI-lock template, reused for DSFID; an eight-byte UID gives
                // 17 bytes.
                byte[] sendBytes = CmdLockAFIWithUID.Replace("UU", uid).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0x2A overrides the AFI-lock command byte before the CRC is taken.
                sendBytes[5] = 0x2A;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 获取系统信息 - 无UID
        /// </summary>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] GetBySystemInfoNoUID(int antID)
        {
            try
            {
                // A nine-byte request with no variable fields apart from the antenna.
                byte[] sendBytes = CmdGetBySystemInfoNoUID.HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0x2B equals the template's existing command byte, so the frame bytes come out
                // the same as without this write.
                sendBytes[5] = 0x2B;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 获取系统信息 - 有UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] GetBySystemInfoWithUID(string uid, int antID)
        {
            try
            {
                // With an eight-byte UID the frame is 17 bytes; byte 3 becomes 0x11.
                byte[] sendBytes = CmdGetBySystemInfoWithUID.Replace("UU", uid).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                sendBytes[5] = 0x2B;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 获取多个块的安全状态 - 无UID
        /// </summary>
        /// <param name="blockIndex">起始块号</param>
        /// <param name="blockCount">块个数</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] GetMultBlockSecurityStatusNoUID(int blockIndex, int blockCount, int antID)
        {
            try
            {
                // There is no UID-less template for this request, so the UID template is reused.
                // Removing "UU " together with its trailing space drops the UID slot and keeps
                // single spacing between tokens, leaving 11 bytes, so byte 3 becomes 0x0B.
                byte[] sendBytes = CmdGetMultBlockSecurityStatusWithUID.Replace("UU ", "").Replace("BI", blockIndex.ToString("X2")).Replace("BL", blockCount.ToString("X2")).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                sendBytes[5] = 0x2C;
                // The borrowed UID template has 01 at byte 6. It is cleared to 00 here, the value
                // the other UID-less templates carry in that position.
                sendBytes[6] = 0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 获取多个块的安全状态 - 有UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="blockIndex">起始块号</param>
        /// <param name="blockCount">块个数</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] GetMultBlockSecurityStatusWithUID(string uid, int blockIndex, int blockCount, int antID)
        {
            try
            {
                // The UID is placed before the block range, as in the block read. With an
                // eight-byte UID the frame is 19 bytes (0x13).
                byte[] sendBytes = CmdGetMultBlockSecurityStatusWithUID.Replace("UU", uid).Replace("BI", blockIndex.ToString("X2")).Replace("BL", blockCount.ToString("X2")).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                sendBytes[5] = 0x2C;
                // Writes the same 01 the template already holds at byte 6, so the UID and UID-less
                // builders set this byte explicitly in both cases.
                sendBytes[6] = 0x01;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 设置EAS - 无UID
        /// </summary>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] SetEASNoUID(int antID)
        {
            try
            {
                // The four UID-less EAS builders share this template and differ only in byte 5:
                // 0xA2 here, 0xA3 in ResetEASNoUID, 0xA4 in LockEASNoUID and 0xA5 in
                // AlarmEASNoUID.
                byte[] sendBytes = CmdSetOrResetOrLockOrAlarmEASNoUID.HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0xA2 matches the template's own command byte. The sibling EAS builders overwrite
                // this same position with their own codes.
                sendBytes[5] = 0xA2;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 设置EAS - 有UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] SetEASWithUID(string uid, int antID)
        {
            try
            {
                // The shared UID EAS template; an eight-byte UID gives 17 bytes. The Reset, Lock
                // and Alarm UID builders parse the same text.
                byte[] sendBytes = CmdSetOrResetOrLockOrAlarmEASWithUID.Replace("UU", uid).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // The set variant keeps 0xA2. Changing this byte is the only thing that turns the
                // frame into a reset, lock or alarm.
                sendBytes[5] = 0xA2;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 设置EAS - 密码保护
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="password">密码</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] SetEASWithUIDByPassword(string uid, string password, int antID)
        {
            try
            {
                // An eight-byte UID and a four-byte password give 7 + 8 + 1 + 4 + 2 = 22 bytes
                // (0x16). The password-protected reset and lock builders reuse this exact
                // template.
                byte[] sendBytes = CmdSetOrResetOrLockEASByPassword.Replace("UU", uid).Replace("PSD", password).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                sendBytes[5] = 0xA2;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 清除EAS - 无UID
        /// </summary>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] ResetEASNoUID(int antID)
        {
            try
            {
                // Parses the same text as SetEASNoUID; only the command byte below makes it a
                // reset.
                byte[] sendBytes = CmdSetOrResetOrLockOrAlarmEASNoUID.HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0xA3 replaces the template's 0xA2 before the checksum, so the CRC covers the
                // reset code.
                sendBytes[5] = 0xA3;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 清除EAS - 有UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] ResetEASWithUID(string uid, int antID)
        {
            try
            {
                // The same UID template as SetEASWithUID; the UID lands in the same place for all
                // four EAS UID builders.
                byte[] sendBytes = CmdSetOrResetOrLockOrAlarmEASWithUID.Replace("UU", uid).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0xA3 marks this UID frame as the reset variant.
                sendBytes[5] = 0xA3;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 清除EAS - 密码保护
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="password">密码</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] ResetEASWithUIDByPassword(string uid, string password, int antID)
        {
            try
            {
                // The password template shared with the set and lock EAS builders: UID first, then
                // the fixed 10 token, then the password.
                byte[] sendBytes = CmdSetOrResetOrLockEASByPassword.Replace("UU", uid).Replace("PSD", password).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0xA3 is written over the template's 0xA2 here as well, so only this byte and the
                // CRC differ from SetEASWithUIDByPassword.
                sendBytes[5] = 0xA3;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 锁定EAS - 无UID
        /// </summary>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] LockEASNoUID(int antID)
        {
            try
            {
                // The shared nine-byte EAS template with no placeholders.
                byte[] sendBytes = CmdSetOrResetOrLockOrAlarmEASNoUID.HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0xA4 selects the lock variant. It is written before the CRC like every other
                // command-byte patch.
                sendBytes[5] = 0xA4;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 锁定EAS - 有UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] LockEASWithUID(string uid, int antID)
        {
            try
            {
                // The UID EAS template; an eight-byte UID gives 17 bytes.
                byte[] sendBytes = CmdSetOrResetOrLockOrAlarmEASWithUID.Replace("UU", uid).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0xA4 turns the shared UID frame into the lock variant.
                sendBytes[5] = 0xA4;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 锁定EAS - 密码保护
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="password">密码</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] LockEASWithUIDByPassword(string uid, string password, int antID)
        {
            try
            {
                // Same substitutions as the other password-protected EAS builders; an eight-byte
                // UID and a four-byte password give 22 bytes.
                byte[] sendBytes = CmdSetOrResetOrLockEASByPassword.Replace("UU", uid).Replace("PSD", password).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0xA4 differs from the set and reset password frames only at this position.
                sendBytes[5] = 0xA4;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 报警EAS - 无UID
        /// </summary>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] AlarmEASNoUID(int antID)
        {
            try
            {
                // The UID-less EAS template once more; the alarm variant has no password form in
                // this class.
                byte[] sendBytes = CmdSetOrResetOrLockOrAlarmEASNoUID.HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0xA5 is the alarm code written into the shared template.
                sendBytes[5] = 0xA5;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 报警EAS - 有UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] AlarmEASWithUID(string uid, int antID)
        {
            try
            {
                // The UID form of the alarm frame, 17 bytes with an eight-byte UID.
                byte[] sendBytes = CmdSetOrResetOrLockOrAlarmEASWithUID.Replace("UU", uid).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0xA5 overrides the template's 0xA2 before the checksum.
                sendBytes[5] = 0xA5;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 密码保护EAS
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="password">密码</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] PasswordProtectEAS(string uid, string password, int antID)
        {
            try
            {
                // PDM is filled with the fixed text "01". PasswordProtectAFI builds the same frame
                // with "11" there, so that token is the only input difference between the two. An
                // eight-byte UID and a four-byte password give 23 bytes (0x17).
                byte[] sendBytes = CmdPasswordProtectEASOrAFI.Replace("UU", uid).Replace("PSD", password).Replace("PDM", "01").HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0xA6 repeats the template's command byte; both password-protect builders use it.
                sendBytes[5] = 0xA6;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 密码保护AFI
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="password">密码</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] PasswordProtectAFI(string uid, string password, int antID)
        {
            try
            {
                // Identical to PasswordProtectEAS except that PDM becomes "11". Both produce
                // frames of the same length for the same UID and password.
                byte[] sendBytes = CmdPasswordProtectEASOrAFI.Replace("UU", uid).Replace("PSD", password).Replace("PDM", "11").HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // The command byte stays 0xA6, so the two password-protect frames differ only in
                // the PDM byte and the CRC.
                sendBytes[5] = 0xA6;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 写密码
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="pDType">密码类型</param>
        /// <param name="oldPassword">旧密码</param>
        /// <param name="newPassword">新密码</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] WritePassword(string uid, PDType pDType, string oldPassword, string newPassword, int antID)
        {
            try
            {
                // PDT is the enum's integer value as two hex digits: a member with value 1 becomes
                // "01", and values above 255 would give more digits. OPSD and NPSD are separate
                // tokens, and no plain PSD exists in this template, so the two replacements cannot
                // touch each other. An eight-byte UID and two four-byte passwords give 7 + 8 + 1 +
                // 4 + 4 + 2 = 26 bytes (0x1A).
                byte[] sendBytes = CmdWritePassword.Replace("UU", uid).Replace("PDT", ((int)pDType).ToString("X2")).Replace("OPSD", oldPassword).Replace("NPSD", newPassword).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0xB4 equals the template's command byte. It is written before the CRC like the
                // other patches.
                sendBytes[5] = 0xB4;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex) { ExceptionType = HFReaderExceptionType.Inventory };
            }
        }

        /// <summary>
        /// 锁密码
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="password">密码</param>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] LockPassword(string uid, string password, int antID)
        {
            try
            {
                // An eight-byte UID and a four-byte password give 7 + 8 + 1 + 4 + 2 = 22 bytes, so
                // byte 3 is written as 0x16 whatever the template literal holds.
                byte[] sendBytes = CmdLockPassword.Replace("UU", uid).Replace("PSD", password).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // 0xB5 matches the template's command byte at index 5.
                sendBytes[5] = 0xB5;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex) { ExceptionType = HFReaderExceptionType.Inventory };
            }
        }

        /// <summary>
        /// 获取LED ACOUSTO开关状态
        /// </summary>
        internal static byte[] GetInfo()
        {
            try
            {
                // No antenna byte is written, so index 4 keeps the template's 00. The nine-byte
                // frame gets byte 3 = 0x09.
                byte[] sendBytes = CmdGetInfo.HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 设置LED ACOUSTO开关状态
        /// </summary>
        /// <param name="type">0x00：led，0x01：ACOUSTO</param>
        /// <param name="value">0x00：off，0x01：ON</param>
        internal static byte[] SetInfo(byte type, byte value)
        {
            try
            {
                // type and value go in as two hex digits each. For example type 0x01 and value
                // 0x00 give "01" and "00", and the 11-byte frame gets byte 3 = 0x0B. Neither
                // argument is range-checked against the 0x00/0x01 values in the parameter docs.
                byte[] sendBytes = CmdSetInfo.Replace("TP", type.ToString("X2")).Replace("VE", value.ToString("X2")).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                // As in GetInfo, no antenna is involved: the CRC covers the length byte and the
                // two substituted bytes.
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }

        /// <summary>
        /// 标签盘点
        /// </summary>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] InventoryAFI(string aFI, int antID)
        {
            try
            {
                // aFI fills II at index 6. A one-byte value keeps the frame at nine bytes (byte 3
                // = 0x09). Byte 5 is not patched, so the command byte comes straight from the
                // template.
                byte[] sendBytes = CmdInventoryForAFI.Replace("II", aFI).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                // The antenna clamp still applies, even though the frame has no UID or mode byte
                // before the AFI.
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }


        /// <summary>
        /// 标签盘点
        /// </summary>
        /// <param name="antID">天线号：00 ~ FF</param>
        internal static byte[] InventoryBlock(int blockIndex,int blockCount,int antID)
        {
            try
            {
                // BI and BL are X2-formatted like the other block builders. For example blockIndex
                // 0 and blockCount 8 give "00" and "08" in an 11-byte frame with byte 3 = 0x0B.
                byte[] sendBytes = CmdInventoryForBlock.Replace("BI", blockIndex.ToString("X2")).Replace("BL", blockCount.ToString("X2")).HexStringToByteArray();
                sendBytes[3] = byte.Parse(sendBytes.Length.ToString());
                sendBytes[4] = (antID >= 0 && antID <= 255) ? Convert.ToByte(antID) : (byte)0x00;
                // The CRC is taken last, after both the length and the antenna byte, so it matches
                // the final frame.
                var crc = sendBytes.Take(sendBytes.Length - 2).ToArray().GetCRC();
                sendBytes[sendBytes.Length - 2] = crc[0];
                sendBytes[sendBytes.Length - 1] = crc[1];
                return sendBytes;
            }
            catch (Exception ex)
            {
                throw new HFReaderException("发送指令校验异常。", ex)
                {
                    ExceptionType = HFReaderExceptionType.Inventory
                };
            }
        }
    }
}
