/*
 * Byte helpers for reader frames: a CRC-16 over a frame, parsing hex text into bytes, and
 * formatting bytes as spaced uppercase hex. GetCRC and HexStringToByteArray are extension methods,
 * while the handler calls ByteArrayToHexString directly.
 */
using System;
using System.Linq;
using System.Text;

namespace HF_ReaderLib.Tool
{
    static class Converter
    {
        internal static byte[] GetCRC(this byte[] pFrame)
        {
            // Reflected CRC-16 with polynomial 0x8408 and initial value 0xFFFF, no final XOR.
            ushort crc = 0xffff;
            for (int i = 0; i < pFrame.Length; i++)
            {
                crc = (ushort)(crc ^ pFrame[i]);
                // Each input byte is XORed into the low byte, and then its eight bits are shifted
                // out one at a time.
                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 1) != 0)
                    {
                        crc = (ushort)((crc >> 1) ^ 0x8408);
                    }
                    else
                    {
                        crc = (ushort)(crc >> 1);
                    }
                }
            }
            // BitConverter orders the two CRC bytes by host endianness, so on a little-endian host
            // 0x1234 gives {0x34, 0x12}.
            return BitConverter.GetBytes(crc);
        }

        /// <summary>
        /// 十六进制字节串 转 16进制字节数组字符串间隔（空格）
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        internal static byte[] HexStringToByteArray(this string s)
        {
            // Spaces are removed first, so "01 A2" and "01A2" both give {0x01, 0xA2}. An odd digit
            // count makes the last Substring throw.
            s = s.Replace(" ", "");
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);         //每两个字符是一个byte
            return buffer;
        }

        internal static string ByteArrayToHexString(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 3);
            foreach (byte b in data)
            {
                // Each byte becomes two hex digits plus a trailing space, so {0x0A, 0xFF} gives
                // "0A FF " with a final space that callers strip.
                sb.Append(Convert.ToString(b, 16).PadLeft(2, '0').PadRight(3, ' '));
            }
            return sb.ToString().ToUpper();
        }
    }
}
