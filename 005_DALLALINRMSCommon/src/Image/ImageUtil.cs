using System.Buffers.Binary;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.Common.Image
{
    /// <summary>
    /// 本地图片：图片目录、按网址自动下载、读取为 Base64、取图片尺寸
    /// </summary>
    public static class ImageUtil
    {
        #region 本地目录

        /// <summary>
        /// 本地图片目录，默认为程序目录下的 LocalImages
        /// </summary>
        public static string LocalImageDirectory { get; set; } = Path.Combine(AppContext.BaseDirectory, "LocalImages");

        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private static bool IsOnlineUrl(string img) =>
            img.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || img.StartsWith("https://", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// 图片的本地完整路径：网址按“网址（不含查询串）的 MD5 + 原扩展名（没有时 .png）”命名；
        /// 文件名放在本地图片目录下；已是完整路径的原样返回；空值得空字符串
        /// </summary>
        public static string GetLocalImgFullName(string img)
        {
            if (string.IsNullOrWhiteSpace(img)) return string.Empty;
            img = img.Trim();
            if (IsOnlineUrl(img))
            {
                var path = img;
                var cut = path.IndexOfAny(new[] { '?', '#' });
                if (cut >= 0) path = path.Substring(0, cut);
                var ext = Path.GetExtension(Uri.TryCreate(path, UriKind.Absolute, out var uri) ? uri.AbsolutePath : path);
                if (string.IsNullOrEmpty(ext) || ext.Length > 5) ext = ".png";
                var hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(path))).ToLowerInvariant();
                return Path.Combine(LocalImageDirectory, hash + ext.ToLowerInvariant());
            }
            if (Path.IsPathRooted(img)) return img;
            return Path.Combine(LocalImageDirectory, Path.GetFileName(img));
        }

        /// <summary>
        /// 本地是否已有该图片（网址、文件名或完整路径）；fullName 返回本地完整路径
        /// </summary>
        public static bool IsImageExists(string img, out string fullName)
        {
            fullName = GetLocalImgFullName(img);
            return !string.IsNullOrEmpty(fullName) && File.Exists(fullName);
        }

        /// <summary>
        /// 保存图片到本地图片目录，返回完整路径；文件已存在且不覆盖时保留原文件
        /// </summary>
        /// <param name="imgName">文件名（或网址，按 GetLocalImgFullName 命名）</param>
        /// <param name="bytes">图片内容</param>
        /// <param name="isOverwrite">已存在时是否覆盖</param>
        public static async Task<string> SaveLocalImg(string imgName, byte[] bytes, bool isOverwrite)
        {
            var fullName = GetLocalImgFullName(imgName);
            if (string.IsNullOrEmpty(fullName)) throw new ArgumentException("图片名称不能为空", nameof(imgName));
            if (!isOverwrite && File.Exists(fullName)) return fullName;
            Directory.CreateDirectory(Path.GetDirectoryName(fullName));
            // 先写临时文件再改名，避免中途失败留下不完整的图片
            var tmp = fullName + ".tmp";
            await File.WriteAllBytesAsync(tmp, bytes ?? Array.Empty<byte>());
            File.Move(tmp, fullName, true);
            return fullName;
        }

        #endregion

        #region 读取与下载

        /// <summary>
        /// 读取图片为 Base64（不带 data: 前缀）：本地没有且是网址时先下载保存；空值或失败得空字符串
        /// </summary>
        public static async Task<string> GetLocalImgForBase64AndAutoDown(string img)
        {
            if (string.IsNullOrWhiteSpace(img)) return string.Empty;
            try
            {
                if (!IsImageExists(img, out var fullName))
                {
                    if (!IsOnlineUrl(img.Trim())) return string.Empty;
                    var data = await _httpClient.GetByteArrayAsync(img.Trim());
                    if (data.Length == 0) return string.Empty;
                    fullName = await SaveLocalImg(img, data, true);
                }
                var bytes = await File.ReadAllBytesAsync(fullName);
                return bytes.Length == 0 ? string.Empty : Convert.ToBase64String(bytes);
            }
            catch (Exception ex)
            {
                LogUtil.Error($"读取图片失败：{img}", ex);
                return string.Empty;
            }
        }

        #endregion

        #region 尺寸

        /// <summary>
        /// 从文件头读取图片宽高（PNG、JPEG、GIF、BMP、WebP）；无法识别时抛出 MessageException
        /// </summary>
        public static Task<Size> GetImageSize(byte[] bytes)
        {
            var size = ReadImageSize(bytes);
            if (size == null) throw new Exceptions.MessageException("无法识别的图片格式！");
            return Task.FromResult(size.Value);
        }

        private static Size? ReadImageSize(byte[] b)
        {
            if (b == null || b.Length < 10) return null;
            var s = b.AsSpan();
            // PNG：IHDR 中宽高为大端 32 位
            if (b.Length >= 24 && s.Slice(0, 8).SequenceEqual(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }))
                return new Size(BinaryPrimitives.ReadInt32BigEndian(s.Slice(16)), BinaryPrimitives.ReadInt32BigEndian(s.Slice(20)));
            // GIF：逻辑屏幕宽高为小端 16 位
            if (b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
                return new Size(BinaryPrimitives.ReadUInt16LittleEndian(s.Slice(6)), BinaryPrimitives.ReadUInt16LittleEndian(s.Slice(8)));
            // BMP：BITMAPINFOHEADER 宽高为小端 32 位，高度为负表示自上而下
            if (b[0] == 'B' && b[1] == 'M' && b.Length >= 26)
                return new Size(BinaryPrimitives.ReadInt32LittleEndian(s.Slice(18)), Math.Abs(BinaryPrimitives.ReadInt32LittleEndian(s.Slice(22))));
            // WebP
            if (b.Length >= 30 && b[0] == 'R' && b[1] == 'I' && b[2] == 'F' && b[3] == 'F' && b[8] == 'W' && b[9] == 'E' && b[10] == 'B' && b[11] == 'P')
            {
                var chunk = Encoding.ASCII.GetString(b, 12, 4);
                if (chunk == "VP8X")
                    return new Size(1 + (b[24] | b[25] << 8 | b[26] << 16), 1 + (b[27] | b[28] << 8 | b[29] << 16));
                if (chunk == "VP8L")
                {
                    var bits = BinaryPrimitives.ReadUInt32LittleEndian(s.Slice(21));
                    return new Size((int)(bits & 0x3FFF) + 1, (int)((bits >> 14) & 0x3FFF) + 1);
                }
                if (chunk == "VP8 ")
                    return new Size(BinaryPrimitives.ReadUInt16LittleEndian(s.Slice(26)) & 0x3FFF, BinaryPrimitives.ReadUInt16LittleEndian(s.Slice(28)) & 0x3FFF);
                return null;
            }
            // JPEG：找到 SOF 段（C0-CF，除 C4、C8、CC），高在前、宽在后，均为大端 16 位
            if (b[0] == 0xFF && b[1] == 0xD8)
            {
                var i = 2;
                while (i + 9 < b.Length)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    var marker = b[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    var len = BinaryPrimitives.ReadUInt16BigEndian(s.Slice(i + 2));
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        return new Size(BinaryPrimitives.ReadUInt16BigEndian(s.Slice(i + 7)), BinaryPrimitives.ReadUInt16BigEndian(s.Slice(i + 5)));
                    i += 2 + len;
                }
            }
            return null;
        }

        #endregion
    }
}
