using System.Text;
using K4os.Compression.LZ4;
using ZstdSharp;

namespace DALLALIN.RMS.Common
{
    /// <summary>
    /// 压缩工具：Zstd 与 LZ4
    /// </summary>
    public static class CompressUtil
    {
        #region Zstd

        /// <summary>
        /// Zstd 压缩字节
        /// </summary>
        public static byte[] CompressByZstd(byte[] data)
        {
            using var compressor = new Compressor();
            return compressor.Wrap(data ?? Array.Empty<byte>()).ToArray();
        }

        /// <summary>
        /// Zstd 解压字节
        /// </summary>
        public static byte[] UnCompressByZstd(byte[] data)
        {
            if (data == null || data.Length == 0) return Array.Empty<byte>();
            using var decompressor = new Decompressor();
            return decompressor.Unwrap(data).ToArray();
        }

        /// <summary>
        /// 文本按 UTF-8 做 Zstd 压缩，再编码为 Base64 文本；null 或空串得空串
        /// </summary>
        public static string CompressByZstdEncoding(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            return Convert.ToBase64String(CompressByZstd(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>
        /// CompressByZstdEncoding 的逆运算：Base64 解码、Zstd 解压、按 UTF-8 还原文本；null 或空串得空串
        /// </summary>
        public static string UnCompressByZstdEncoding(string base64)
        {
            if (string.IsNullOrEmpty(base64)) return string.Empty;
            return Encoding.UTF8.GetString(UnCompressByZstd(Convert.FromBase64String(base64)));
        }

        #endregion

        #region LZ4

        /// <summary>
        /// LZ4 解压（带长度头的 LZ4 pickle 格式，即 LZ4Pickler.Pickle 的结果）
        /// </summary>
        public static byte[] UnCompressByLZ4(byte[] data)
        {
            if (data == null || data.Length == 0) return Array.Empty<byte>();
            return LZ4Pickler.Unpickle(data);
        }

        #endregion
    }
}
