/*
 * Frame parsers for scale data, each with the shape SerialPortExtension.Open expects for its
 * reader. Every public method passes a matcher to ReadFrames. ReadFrames walks the buffer and asks
 * the matcher about each offset: a positive value is a complete frame of that length, 0 means wait
 * for more bytes, and -1 skips one byte. After each frame the callback gets the bytes that follow
 * the frame. When a frame is incomplete ReadFrames stops with no callback, so the partial frame
 * stays with the caller.
 */
namespace DALLALIN.RMS.Common.Extends
{
    /// <summary>
    /// 电子秤串口数据的帧解析：每个方法传入累积的数据，每找到一个完整帧就回调一次帧之后剩余的数据；
    /// 数据不完整时不回调（等待后续数据）
    /// </summary>
    public static class SteelyardReadUtil
    {
        #region 通用

        /// <summary>
        /// 判断 start 处是否为一帧的开头：返回帧长度；数据还不够判断时返回 0；不是帧头返回 -1
        /// </summary>
        private delegate int FrameMatcher(byte[] bytes, int start);

        /// <summary>
        /// Example with 15-byte frames: a 20-byte buffer holding one frame and 5 bytes of the next
        /// calls back once with those 5 bytes. The matcher then returns 0 at offset 15, and the
        /// loop stops.
        /// </summary>
        private static void ReadFrames(byte[] bytes, Action<byte[]> callback, FrameMatcher matcher)
        {
            if (bytes == null || bytes.Length == 0 || callback == null) return;
            var i = 0;
            while (i < bytes.Length)
            {
                var length = matcher(bytes, i);
                // Stopping here leaves the partial frame, and any bytes skipped since the last
                // frame, in the caller's pending data.
                if (length == 0) return;
                if (length < 0)
                {
                    i++;
                    continue;
                }
                i += length;
                // When the frame ends exactly at the end of the data, the callback gets an empty
                // array.
                callback(bytes.AsSpan(i).ToArray());
            }
        }

        /// <summary>
        /// 固定长度、首尾字节固定的帧
        /// </summary>
        private static int MatchFixed(byte[] b, int i, int length, byte first, byte? second, byte? last)
        {
            // A wrong first byte is rejected immediately, even when only one byte is present.
            if (b[i] != first) return -1;
            var left = b.Length - i;
            if (second.HasValue)
            {
                // The second byte can be rejected as soon as it arrives, but the last byte is
                // checked only after all length bytes are present.
                if (left < 2) return 0;
                if (b[i + 1] != second.Value) return -1;
            }
            if (left < length) return 0;
            if (last.HasValue && b[i + length - 1] != last.Value) return -1;
            return length;
        }

        /// <summary>
        /// 以 first 开头、以 end 结尾的帧（含结尾字节）
        /// </summary>
        private static int MatchUntil(byte[] b, int i, byte first, byte end)
        {
            if (b[i] != first) return -1;
            // Searches the rest of the buffer for end. For example, 7E 31 32 7F at offset 0 gives
            // 3 - 0 + 1 = 4; if end is not found yet, the result is 0.
            var index = Array.IndexOf(b, end, i + 1);
            return index < 0 ? 0 : index - i + 1;
        }

        #endregion

        #region 顶尖

        /// <summary>
        /// 顶尖 PS1X：重量帧 01 02 + 11 字节 + 03 04（共 15 字节）；命令应答为单字节 06（成功）或 15（失败）
        /// </summary>
        public static void PS1XReader(byte[] bytes, Action<byte[]> callback)
        {
            ReadFrames(bytes, callback, (b, i) =>
            {
                // The single-byte replies are checked before the weight frame, so a 06 or 15 byte
                // at any offset counts as a 1-byte frame.
                if (b[i] == 0x06 || b[i] == 0x15) return 1;
                var n = MatchFixed(b, i, 15, 0x01, 0x02, 0x04);
                // Byte 13 must be 03 (second to last). It is checked only when a full frame
                // matched, and a 0 result still passes through as wait.
                return n > 0 && b[i + 13] != 0x03 ? -1 : n;
            });
        }

        /// <summary>
        /// 顶尖 PBX / OS2：重量帧同 PS1X（01 02 … 03 04，15 字节）；去皮、清零的应答以 '&lt;' 开头，共 8 字节
        /// </summary>
        public static void PBXReader(byte[] bytes, Action<byte[]> callback)
        {
            ReadFrames(bytes, callback, (b, i) =>
            {
                // A '<' always yields 8 bytes once 8 are present, with no check of their content.
                if (b[i] == 0x3C) return b.Length - i >= 8 ? 8 : 0;
                var n = MatchFixed(b, i, 15, 0x01, 0x02, 0x04);
                return n > 0 && b[i + 13] != 0x03 ? -1 : n;
            });
        }

        #endregion

        #region 凯士

        /// <summary>
        /// 凯士 PRPLUS404：0A 0D 开头，共 25 字节
        /// </summary>
        public static void CasPRPLUS404Reader(byte[] bytes, Action<byte[]> callback)
        {
            // Only the first two bytes are checked; the frame has no end byte.
            ReadFrames(bytes, callback, (b, i) => MatchFixed(b, i, 25, 0x0A, 0x0D, null));
        }

        /// <summary>
        /// 凯士 PRPLUS216：0A 0D 开头，共 7 字节
        /// </summary>
        public static void CasPRPLUS216Reader(byte[] bytes, Action<byte[]> callback)
        {
            ReadFrames(bytes, callback, (b, i) => MatchFixed(b, i, 7, 0x0A, 0x0D, null));
        }

        #endregion

        #region 大华

        /// <summary>
        /// 大华 ACS：02 开头，第 8-10 字节为 " KG"，共 11 字节
        /// </summary>
        public static void DHACSReader(byte[] bytes, Action<byte[]> callback)
        {
            ReadFrames(bytes, callback, (b, i) =>
            {
                var n = MatchFixed(b, i, 11, 0x02, null, null);
                if (n <= 0) return n;
                // Bytes 8 to 10 must be 20 4B 47, which is space, 'K', 'G' in ASCII. A 0 or -1
                // from MatchFixed is returned unchanged above.
                return b[i + 8] == 0x20 && b[i + 9] == 0x4B && b[i + 10] == 0x47 ? n : -1;
            });
        }

        /// <summary>
        /// 大华 ACS-A 系列、ACS-30Ab、TCS-300Ab 及建宇 TCS-15：按行分帧，每行以 0A 0D 结尾
        /// </summary>
        public static void DHReader(byte[] bytes, Action<byte[]> callback)
        {
            ReadFrames(bytes, callback, (b, i) =>
            {
                // This matcher never returns -1, so any byte can start a line. Example: 31 32 0A
                // 0D at offset 0 finds the pair at j = 2 and returns 2 + 2 - 0 = 4. Without a
                // pair, everything waits.
                for (var j = i; j + 1 < b.Length; j++)
                {
                    if (b[j] == 0x0A && b[j + 1] == 0x0D) return j + 2 - i;
                }
                return 0;
            });
        }

        /// <summary>
        /// 大华地磅：'w'(77) 开头、0A 结尾，共 13 字节
        /// </summary>
        public static void DHDBReader(byte[] bytes, Action<byte[]> callback)
        {
            // The first byte must be 77 and byte 12 must be 0A; the 11 bytes between them are not
            // checked.
            ReadFrames(bytes, callback, (b, i) => MatchFixed(b, i, 13, 0x77, null, 0x0A));
        }

        #endregion

        #region 耐克斯、映拓、迪宝

        /// <summary>
        /// 耐克斯 ADSP：重量帧 01 开头、04 结尾，共 26 字节；命令应答为单字节 06，或 7E 开头、7F 结尾
        /// </summary>
        public static void ADSPReader(byte[] bytes, Action<byte[]> callback)
        {
            ReadFrames(bytes, callback, (b, i) =>
            {
                if (b[i] == 0x06) return 1;
                if (b[i] == 0x7E) return MatchUntil(b, i, 0x7E, 0x7F);
                // A 06 byte is taken as a reply and a 7E starts a delimited reply. Anything else
                // must be a 26-byte weight frame.
                return MatchFixed(b, i, 26, 0x01, null, 0x04);
            });
        }

        /// <summary>
        /// 映拓：55 AA 开头、0D 结尾，共 10 或 18 字节
        /// </summary>
        public static void YTReader(byte[] bytes, Action<byte[]> callback)
        {
            ReadFrames(bytes, callback, (b, i) =>
            {
                if (b[i] != 0x55) return -1;
                var left = b.Length - i;
                if (left < 2) return 0;
                if (b[i + 1] != 0xAA) return -1;
                if (left < 10) return 0;
                // The position of 0D picks the length. If 0D is at offset 9 the frame is 10 bytes;
                // otherwise the parser waits for 18 bytes and requires 0D at offset 17.
                if (b[i + 9] == 0x0D) return 10;
                if (left < 18) return 0;
                return b[i + 17] == 0x0D ? 18 : -1;
            });
        }

        /// <summary>
        /// 迪宝 G 系列（ASCII）：重量为一行 ASCII 数字，以回车或换行结尾（紧随的另一换行符一并算入）；
        /// 命令应答为 7E 开头、7F 结尾
        /// </summary>
        public static void DBASCGReader(byte[] bytes, Action<byte[]> callback)
        {
            ReadFrames(bytes, callback, (b, i) =>
            {
                if (b[i] == 0x7E) return MatchUntil(b, i, 0x7E, 0x7F);
                var c = b[i];
                // Only the first character is checked; later bytes up to the line end are taken as
                // they are.
                var isWeightChar = (c >= '0' && c <= '9') || c == '.' || c == '-' || c == '+' || c == ' ';
                if (!isWeightChar) return -1;
                for (var j = i + 1; j < b.Length; j++)
                {
                    if (b[j] != 0x0D && b[j] != 0x0A) continue;
                    // 回车换行成对时一并算入；另一半稍后才到时，下一帧前的它会被当作无效字节略过
                    var pair = j + 1 < b.Length && (b[j + 1] == 0x0D || b[j + 1] == 0x0A) && b[j + 1] != b[j];
                    return (pair ? j + 2 : j + 1) - i;
                }
                // No line end has arrived yet, so the parser waits for more data.
                return 0;
            });
        }

        #endregion
    }
}
