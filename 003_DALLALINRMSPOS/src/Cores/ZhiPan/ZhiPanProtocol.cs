/*
 * Builds, checks and splits byte frames for a serial reader protocol. Encode lays out SOF, LEN,
 * address, command, status and data, then appends a CRC that Crc16 computes over LEN through the
 * last data byte, low byte first. VerifyCrc recomputes the same span on a received frame.
 * ExtractFrames cuts a receive buffer into candidate frames by SOF and LEN without checking the
 * CRC, and the hex helpers turn bytes into text and back for tests and logs.
 */
using System;

namespace DALLALIN.RMS.POS.Cores.ZhiPan
{
    /// <summary>
    /// 第三方设备通讯帧协议：封装/解包/校验。
    /// 线路格式：SOF | LEN | ADDR | CMD | STATUS | DATA | CRC（SOF=0xAA，CRC 低字节在前）。
    /// </summary>
    internal static class ZhiPanProtocol
    {
        /// <summary>帧起始字节</summary>
        public const byte Sof = 0xAA;

        /// <summary>设备地址 0xFF。</summary>
        public const byte BroadcastAddress = 0xFF;

        /// <summary>设备地址 0。</summary>
        public const byte DefaultAddress = 0x00;


        /// <summary>CRC16 初值（0xEEEE）</summary>
        private const ushort CrcPreset = 0xEEEE;

        /// <summary>CRC16 多项式（0x8408）</summary>
        private const ushort CrcPolynomial = 0x8408;

        #region 封包

        /// <summary>
        /// 封装一帧：计算 LEN + CRC，整帧填充成 [SOF][LEN][ADDR][CMD][STATUS][DATA...][CRC_L][CRC_H]。
        /// 纯逻辑，抽出来便于单测。
        /// </summary>
        public static byte[] Encode(byte address, byte cmd, byte status, byte[] data)
        {
            var dataLen = data?.Length ?? 0;
            var bodyLen = 1 + 1 + 1 + 1 + dataLen;       // LEN+ADDR+CMD+STATUS+DATA
            var frameLen = bodyLen + 2;                  // 整帧 = 1+bodyLen+2
            // LEN counts every byte after SOF. For empty data, frameLen is 6 and the array holds 7
            // bytes, with SOF at index 0 and the CRC at 5 and 6. LEN is a single byte, so it
            // matches the frame only while data is at most 249 bytes.
            var frame = new byte[frameLen + 1];

            frame[0] = Sof;
            frame[1] = (byte)frameLen;
            frame[2] = address;
            frame[3] = cmd;
            frame[4] = status;
            if (dataLen > 0)
            {
                Buffer.BlockCopy(data, 0, frame, 5, dataLen);
            }

            // Covers 4 + dataLen bytes from index 1: LEN, address, command, status and data, never
            // SOF or the CRC itself.
            var crc = Crc16(frame, 1, frameLen - 2);         // 从 LEN 到数据域尾
            frame[frameLen - 1] = (byte)(crc & 0xFF);        // CRC_L
            frame[frameLen] = (byte)((crc >> 8) & 0xFF);      // CRC_H
            return frame;
        }

        #endregion

        #region CRC16

        /// <summary>
        /// CRC16 自定义校验。
        /// 对 [offset, offset+len) 字节计算，供封包与收包 CRC 校验复用。
        /// </summary>
        public static ushort Crc16(byte[] buf, int offset, int len)
        {
            // Works least-significant bit first: each byte is XORed into the low bits, then
            // shifted out over eight steps, XORing the polynomial whenever a 1 bit leaves. With a
            // first byte of 0x00, 0xEEEE shifts to 0x7777, and 0x7777 becomes 0x3BBB ^ 0x8408 =
            // 0xBFB3.
            ushort crc = CrcPreset;
            for (var n = 0; n < len; n++)
            {
                crc ^= buf[offset + n];
                for (var i = 0; i < 8; i++)
                {
                    if ((crc & 1) != 0)
                    {
                        crc = (ushort)((crc >> 1) ^ CrcPolynomial);
                    }
                    else
                    {
                        crc >>= 1;
                    }
                }
            }
            return (ushort)(crc & 0xFFFF);
        }

        /// <summary>
        /// 校验一帧 CRC是否正确（供收包解析使用）。
        /// </summary>
        public static bool VerifyCrc(byte[] frame, int frameLen)
        {
            // frameLen is the LEN value, and SOF must sit at index 0, so a frame that
            // ExtractFrames found at a non-zero offset needs copying first. Any frame from Encode
            // passes with frameLen = frame[1].
            if (frameLen < 4 || frame.Length < frameLen + 1)
            {
                return false;
            }
            var calc = Crc16(frame, 1, frameLen - 2);
            var recv = (ushort)(frame[frameLen - 1] | (frame[frameLen] << 8));
            return calc == recv;
        }

        #endregion

        #region 收包拆帧

        /// <summary>
        /// 从字节流中扫描出所有完整帧（以 0xAA 开头、长度合法的连续帧）。
        /// 返回每帧在 data 中的 [offset, length]（含 SOF…CRC_H）。
        /// 只做拆帧，不做业务解析（各厂商解析保留在各自实现里）。
        /// </summary>
        public static System.Collections.Generic.List<(int offset, int length)> ExtractFrames(byte[] data, int length)
        {
            var list = new System.Collections.Generic.List<(int offset, int length)>();
            var pos = 0;

            while (pos < length)
            {
                // Bytes before a SOF are dropped as noise. A 0xAA inside an accepted frame is
                // never rescanned, because pos jumps past whole frames.
                if (data[pos] != Sof)
                {
                    pos++;
                    continue;
                }
                if (pos + 1 >= length)
                {
                    break; // 帧不足，等下一批数据
                }
                var frameLen = (int)data[pos + 1];
                if (frameLen < 4 || frameLen > 0xFF)
                {
                    pos++; // LEN 异常，跳过
                    continue;
                }
                // In 00 AA 06 00 01 00 c1 c2, the scan skips index 0, reads LEN 6 at index 2 and
                // returns (1, 7).
                var totalLen = 1 + frameLen; // SOF + (LEN 自身 1 字节 + 内容 frameLen - 1)
                if (pos + totalLen > length)
                {
                    // Nothing from pos onward is returned, so this partial frame appears only in a
                    // later call whose buffer holds it whole.
                    break; // 帧不完整，等下一批数据
                }
                list.Add((pos, totalLen));
                pos += totalLen;
            }

            return list;
        }

        #endregion

        #region 十六进制工具

        /// <summary>"AA 2B 00..." 形式十六进制串 → byte[]（供测试用例转换）</summary>
        public static byte[] FromHex(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return Array.Empty<byte>();
            }
            // Spaces and colons are removed first; odd-length or non-hex text makes
            // Convert.FromHexString throw FormatException.
            return Convert.FromHexString(hex.Replace(" ", "").Replace(":", ""));
        }

        /// <summary>byte[] → 不含空格的连续十六进制串（入库/日志用）</summary>
        public static string ToHexCompact(byte[] buf)
        {
            if (buf == null || buf.Length == 0)
            {
                return string.Empty;
            }
            // Lowercase with no separators, so { 0xAA, 0x06 } gives "aa06".
            return Convert.ToHexString(buf).ToLowerInvariant();
        }

        /// <summary>byte[] → "aa bb 00..." 十六进制串（带空格，便于调试日志）</summary>
        public static string ToHexString(byte[] buf)
        {
            if (buf == null || buf.Length == 0)
            {
                return string.Empty;
            }
            var sb = new System.Text.StringBuilder(buf.Length * 3);
            for (var i = 0; i < buf.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(' ');
                }
                sb.Append(buf[i].ToString("x2"));
            }
            return sb.ToString();
        }

        #endregion
    }
}
