/*
 * Fetches images over HTTP with Flurl and a 30-second timeout, either saving them through
 * ImageUtil into the local image folder or returning the raw bytes. Both public methods go through
 * DownloadAsync and both treat an empty response as a failure. They differ in how failures
 * surface: DownloadOnlineImage logs and then throws or returns an empty string, while
 * GetOnlineImageBytes logs and returns null.
 */
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using DALLALIN.RMS.Common.Log;
using Flurl.Http;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 文件服务：下载网络图片到本地图片目录、读取网络图片内容
    /// </summary>
    public static class FileService
    {
        /// <summary>
        /// 下载图片的超时时间（秒）
        /// </summary>
        private const int DownloadTimeoutSeconds = 30;

        /// <summary>
        /// 下载网络图片并保存到本地图片目录（按 ImageUtil 的规则命名）
        /// </summary>
        /// <param name="url">图片网址</param>
        /// <param name="isThrowException">下载失败时是否抛出异常（否则记录日志并返回空字符串）</param>
        /// <param name="isOverwrite">本地已存在时是否覆盖</param>
        /// <returns>本地完整路径</returns>
        public static async Task<string> DownloadOnlineImage(string url, bool isThrowException, bool isOverwrite)
        {
            // Everything, including the blank-url check, sits inside the try, so every failure is
            // logged and then thrown or turned into an empty string by the same handler.
            try
            {
                if (url.IsNullOrWhiteSpace())
                {
                    throw new MessageException("图片地址为空");
                }
                // Without overwrite, an existing local copy skips the download and its name is
                // returned instead.
                if (!isOverwrite && ImageUtil.IsImageExists(url, out var existsName))
                {
                    return existsName;
                }
                var bytes = await DownloadAsync(url);
                if (bytes.Length == 0)
                {
                    throw new MessageException("下载的图片为空：" + url);
                }
                return await ImageUtil.SaveLocalImg(url, bytes, isOverwrite);
            }
            catch (Exception ex)
            {
                LogUtil.Error($"下载图片失败：{url}", ex);
                if (isThrowException)
                {
                    // A MessageException is rethrown as it is; any other exception is wrapped in a
                    // MessageException with the original kept as the inner exception.
                    throw ex as MessageException ?? new MessageException("下载图片失败：" + ex.Message, ex);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 读取网络图片内容（不保存），失败时返回 null
        /// </summary>
        public static async Task<byte[]> GetOnlineImageBytes(string url)
        {
            // A blank url returns null before any network call and without logging.
            if (url.IsNullOrWhiteSpace())
            {
                return null;
            }
            try
            {
                var bytes = await DownloadAsync(url);
                return bytes.Length == 0 ? null : bytes;
            }
            catch (Exception ex)
            {
                LogUtil.Error($"读取网络图片失败：{url}", ex);
                return null;
            }
        }

        private static async Task<byte[]> DownloadAsync(string url)
        {
            // The url is trimmed before the request so stray whitespace does not reach the HTTP
            // call.
            return await url.Trim().WithTimeout(DownloadTimeoutSeconds).GetBytesAsync();
        }
    }
}
