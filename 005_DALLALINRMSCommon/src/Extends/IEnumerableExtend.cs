/*
 * Helpers for sequences and byte arrays that tolerate null: emptiness checks, defaulting a null
 * list, splitting into fixed-size rows, joining to text and concatenating byte buffers. Each one
 * treats a null source as empty instead of throwing.
 */
namespace DALLALIN.RMS.Common.Extends
{
    /// <summary>
    /// 集合扩展
    /// </summary>
    public static class IEnumerableExtend
    {
        /// <summary>
        /// 集合为 null 或没有元素
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();

        /// <summary>
        /// 为 null 时返回新的空列表
        /// </summary>
        public static List<T> IfNullNewList<T>(this List<T> source) => source ?? new List<T>();

        /// <summary>
        /// 按每块 blockSize 个元素分块（最后一块可能不足），用于按行显示；blockSize 小于 1 按 1 计
        /// </summary>
        public static List<List<T>> GetBlockList<T>(this IEnumerable<T> source, int blockSize)
        {
            var result = new List<List<T>>();
            if (source == null) return result;
            if (blockSize < 1) blockSize = 1;
            // The block is created lazily, so an empty source gives an empty list rather than one
            // empty block. Seven items with blockSize 3 give blocks of 3, 3 and 1.
            List<T> block = null;
            foreach (var item in source)
            {
                if (block == null || block.Count >= blockSize)
                {
                    block = new List<T>(blockSize);
                    result.Add(block);
                }
                block.Add(item);
            }
            return result;
        }

        /// <summary>
        /// 用分隔符连接各元素的字符串
        /// </summary>
        public static string JoinString<T>(this IEnumerable<T> source, string separator = ",") => source == null ? string.Empty : string.Join(separator, source);

        /// <summary>
        /// 两段字节拼接为新数组（任一为 null 按空数组），例如串口分段收到的数据拼成完整帧
        /// </summary>
        public static byte[] Append(this byte[] source, byte[] bytes)
        {
            source ??= Array.Empty<byte>();
            bytes ??= Array.Empty<byte>();
            // The result is always a new array and neither input is changed. Two null inputs give
            // an empty array.
            var result = new byte[source.Length + bytes.Length];
            Buffer.BlockCopy(source, 0, result, 0, source.Length);
            Buffer.BlockCopy(bytes, 0, result, source.Length, bytes.Length);
            return result;
        }
    }
}
