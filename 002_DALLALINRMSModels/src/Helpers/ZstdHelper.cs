/*
 * Decompresses Zstandard data into a new byte array with ZstdSharp.
 */
using ZstdSharp;

namespace DALLALIN.RMS.Models.Helpers
{
    /// <summary>
    /// Zstd 解压辅助工具类
    /// </summary>
    internal static class ZstdHelper
    {
        /// <summary>
        /// 解压 Zstd 压缩的二进制数据
        /// </summary>
        public static byte[] Decompress(byte[] data)
        {
            using (var decompressor = new Decompressor())
            {
                // int.MaxValue is passed as the largest decompressed size Unwrap will accept.
                var result = decompressor.Unwrap(data, int.MaxValue);
                return result.ToArray();
            }
        }
    }
}
