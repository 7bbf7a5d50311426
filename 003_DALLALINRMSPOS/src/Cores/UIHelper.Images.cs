/*
 * Keeps an in-memory map from dish id to thumbnail bytes and MIME type, and shows global alerts.
 * InitDishImages reads only thumbnail files already present on disk for the cached dishes into a
 * new dictionary, then swaps that dictionary into the static field in one assignment. Readers
 * calling GetDishImageBytes therefore see either the previous set or the complete new one, never a
 * half-filled one. Alert sends a message to the dialog service when one is registered, and writes
 * it to the log otherwise.
 */
using System.Collections.Concurrent;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Components.Cores;
using Microsoft.Extensions.DependencyInjection;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 界面公共方法：菜品图片缓存、全局提示
    /// </summary>
    public static partial class UIHelper
    {
        #region 菜品图片

        /// <summary>
        /// 菜品图片（内存中的图片内容）
        /// </summary>
        public class DishImageBytesItem
        {
            /// <summary>
            /// 图片内容
            /// </summary>
            public byte[] Bytes { get; set; }

            /// <summary>
            /// 图片类型（如 image/png）
            /// </summary>
            public string MimeType { get; set; }
        }

        /// <summary>
        /// 菜品Id → 已下载到本地的缩略图
        /// </summary>
        private static ConcurrentDictionary<long, DishImageBytesItem> dishImages = new ConcurrentDictionary<long, DishImageBytesItem>();

        /// <summary>
        /// 初始化菜品图片：读取已下载到本地的菜品缩略图（见“下载图片”），放入内存供点菜页显示
        /// </summary>
        public static async Task InitDishImages()
        {
            // A fresh dictionary is filled instead of clearing dishImages, so concurrent readers
            // keep the old images until loading ends.
            var images = new ConcurrentDictionary<long, DishImageBytesItem>();
            // ToList takes a snapshot of the cached dish list before the awaits in the loop.
            var dishes = DataCache.Instance.Dishes.Where(t => !t.ThumbnailImageUrl.IsNullOrWhiteSpace()).ToList();
            foreach (var dish in dishes)
            {
                var url = BaseBusiness.GetDishThumbnailImageCloudPath(dish);
                if (url.IsNullOrWhiteSpace())
                {
                    continue;
                }
                try
                {
                    // Only files that were already downloaded are loaded; a missing file is
                    // skipped without logging, and that dish has no image until the next call.
                    var fn = ImageUtil.GetLocalImgFullName(url);
                    if (!File.Exists(fn))
                    {
                        continue;
                    }
                    // The indexer is used rather than Add, so a repeated DishId keeps the last
                    // file read instead of throwing.
                    images[dish.DishId] = new DishImageBytesItem
                    {
                        Bytes = await File.ReadAllBytesAsync(fn),
                        MimeType = GetImageMimeType(fn)
                    };
                }
                catch (Exception ex)
                {
                    // A read failure for one dish is logged under its name, and the loop goes on
                    // with the remaining dishes.
                    LogUtil.Error($"读取菜品图片失败：{dish.DishName}", ex);
                }
            }
            // This is a single reference swap, and it is the only point where the new images
            // become visible.
            dishImages = images;
        }

        /// <summary>
        /// 取菜品图片，没有本地图片时返回 null
        /// </summary>
        /// <param name="dishId">菜品Id</param>
        public static DishImageBytesItem GetDishImageBytes(long dishId)
        {
            return dishImages.TryGetValue(dishId, out var item) ? item : null;
        }

        /// <summary>
        /// 按文件扩展名取图片类型
        /// </summary>
        private static string GetImageMimeType(string fileName)
        {
            // The extension is lowercased first, so ".PNG" gives image/png; ".jpg", ".jpeg", any
            // unlisted extension or no extension all fall through to image/jpeg.
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".png":
                    return "image/png";
                case ".gif":
                    return "image/gif";
                case ".bmp":
                    return "image/bmp";
                case ".webp":
                    return "image/webp";
                default:
                    return "image/jpeg";
            }
        }

        #endregion

        #region 提示

        /// <summary>
        /// 全局提示（WindowsHelper.AlertAction）：由弹框服务显示提示信息
        /// </summary>
        /// <param name="msg">提示内容</param>
        public static void Alert(string msg)
        {
            // When ServiceProvider is null, the null-conditional also gives null, and the message
            // goes to the log instead.
            var alertDialog = WindowsHelper.ServiceProvider?.GetService<AlertDialog>();
            if (alertDialog == null)
            {
                LogUtil.Info($"提示：{msg}");
                return;
            }
            // The task is discarded, so Alert returns at once without waiting for the user to
            // close the box.
            _ = alertDialog.ShowInfoMessage(msg);
        }

        #endregion
    }
}
