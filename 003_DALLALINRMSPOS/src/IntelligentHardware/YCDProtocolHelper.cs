using System;
using System.Collections.Generic;
using System.Text;

namespace DALLALIN.IntelligentHardware.Contre.Utils
{
    /// <summary>
    /// 易创达（YCD）智盘读写器的串口帧：
    /// <code>
    /// 0xAA | LEN | ADDR | TYPE | CMD | [STATUS] | DATA... | CRC_L | CRC_H
    /// </code>
    /// LEN 为帧头 0xAA 之后的全部字节数（含 LEN 自身和两个校验字节），整帧 = 1 + LEN；
    /// 命令帧没有 STATUS，响应帧在 CMD 之后带 1 字节状态码。
    /// 校验为 CRC16（预置 0xEEEE，多项式 0x8408，低位在前），范围从 LEN 到数据域末尾，低字节在前。
    /// </summary>
    public static class YCDProtocolHelper
    {
        /// <summary>帧头</summary>
        public const byte FrameHeader = 0xAA;

        private const ushort CrcPreset = 0xEEEE;
        private const ushort CrcPolynomial = 0x8408;

        /// <summary>
        /// 组命令帧
        /// </summary>
        /// <param name="address">读写器地址（0xFF 广播）</param>
        /// <param name="type">命令类型（0xFE ISO15693、0x78 控制器）</param>
        /// <param name="cmd">命令码</param>
        /// <param name="data">数据域，可为空</param>
        public static byte[] BuildCommand(byte address, byte type, byte cmd, byte[] data)
        {
            int dataLen = data?.Length ?? 0;
            // LEN + ADDR + TYPE + CMD + DATA + CRC(2)
            int len = 1 + 1 + 1 + 1 + dataLen + 2;
            if (len > 0xFF)
            {
                throw new ArgumentException($"数据域过长：{dataLen} 字节", nameof(data));
            }

            byte[] frame = new byte[1 + len];
            frame[0] = FrameHeader;
            frame[1] = (byte)len;
            frame[2] = address;
            frame[3] = type;
            frame[4] = cmd;
            if (dataLen > 0)
            {
                Buffer.BlockCopy(data, 0, frame, 5, dataLen);
            }

            ushort crc = Crc16(frame, 1, len - 2);
            frame[len - 1] = (byte)(crc & 0xFF);
            frame[len] = (byte)(crc >> 8);
            return frame;
        }

        /// <summary>
        /// CRC16（预置 0xEEEE，多项式 0x8408，低位在前）
        /// </summary>
        public static ushort Crc16(byte[] buffer, int offset, int count)
        {
            ushort crc = CrcPreset;
            for (int n = 0; n < count; n++)
            {
                crc ^= buffer[offset + n];
                for (int i = 0; i < 8; i++)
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
            return crc;
        }

        /// <summary>
        /// 校验帧的 CRC
        /// </summary>
        /// <param name="frame">从 0xAA 开始的整帧</param>
        /// <param name="len">LEN 字段值（= 整帧长度 - 1）</param>
        public static bool VerifyCrc(byte[] frame, int len)
        {
            if (frame == null || len < 4 || frame.Length < len + 1)
            {
                return false;
            }
            ushort calc = Crc16(frame, 1, len - 2);
            ushort recv = (ushort)(frame[len - 1] | (frame[len] << 8));
            return calc == recv;
        }

        /// <summary>
        /// 把一次收到的字节拆成多个帧（盘点时每个标签一帧，最后是结束帧）。
        /// 帧头之前的杂字节跳过；LEN 不合法的 0xAA 跳过；末尾不完整的帧不返回。只拆帧，不校验 CRC。
        /// </summary>
        /// <param name="data">收到的字节</param>
        /// <param name="length">有效长度</param>
        /// <returns>每帧的起始下标和长度（含帧头）</returns>
        public static List<(int start, int length)> SplitMultipleFrames(byte[] data, int length)
        {
            var frames = new List<(int start, int length)>();
            int pos = 0;
            while (pos < length)
            {
                if (data[pos] != FrameHeader)
                {
                    pos++;
                    continue;
                }
                if (pos + 1 >= length)
                {
                    break;
                }
                int len = data[pos + 1];
                if (len < 4)
                {
                    pos++;
                    continue;
                }
                int total = 1 + len;
                if (pos + total > length)
                {
                    break;
                }
                frames.Add((pos, total));
                pos += total;
            }
            return frames;
        }

        /// <summary>
        /// 字节转紧凑的十六进制串（大写，无分隔），如 E0 04 01 → "E00401"
        /// </summary>
        public static string BytesToString(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return string.Empty;
            }
            return Convert.ToHexString(bytes);
        }

        /// <summary>
        /// 字节转带空格的十六进制串（日志、错误信息用），如 "AA 07 00 FE"
        /// </summary>
        public static string BytesToHexString(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return string.Empty;
            }
            var sb = new StringBuilder(bytes.Length * 3);
            for (int i = 0; i < bytes.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(' ');
                }
                sb.Append(bytes[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 十六进制串转字节（忽略空格），长度为奇数或含非十六进制字符时抛出 FormatException
        /// </summary>
        public static byte[] HexStringToBytes(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return Array.Empty<byte>();
            }
            return Convert.FromHexString(hex.Replace(" ", ""));
        }
    }
}
