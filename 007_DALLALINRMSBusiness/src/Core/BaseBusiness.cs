/*
 * Turns stored dish image paths into absolute URLs for display, returning an empty string whenever
 * no usable address can be formed.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 业务基类
    /// </summary>
    public class BaseBusiness : CommonBusiness
    {
        #region 菜品图片

        /// <summary>
        /// 菜品大图的云端地址（没有图片时为空字符串）
        /// </summary>
        public static string GetDishImageCloudPath(BiDishInfo dish)
        {
            // A null dish flows through as a null path and yields an empty string.
            return GetCloudPath(dish?.ImageUrl);
        }

        /// <summary>
        /// 菜品略缩图的云端地址（没有图片时为空字符串）
        /// </summary>
        public static string GetDishThumbnailImageCloudPath(BiDishInfo dish)
        {
            return GetCloudPath(dish?.ThumbnailImageUrl);
        }

        /// <summary>
        /// 图片地址转云端完整地址：完整地址原样返回，“//”开头的补 https:，相对路径拼接云端地址
        /// </summary>
        private static string GetCloudPath(string url)
        {
            if (url.IsNullOrWhiteSpace()) return string.Empty;
            // Trimming first lets the scheme checks below match paths saved with surrounding
            // spaces.
            url = url.Trim();
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return url;
            }
            if (url.StartsWith("//"))
            {
                return "https:" + url;
            }

            var baseUrl = ShopConfig.Instance.AppConfig?.ApiUrl;
            // Without a configured API address a relative path cannot be resolved, so it is
            // treated like a missing image.
            if (baseUrl.IsNullOrWhiteSpace()) return string.Empty;
            // Trimming both sides leaves exactly one slash at the join, whether the base ends with
            // one or the path starts with one.
            return baseUrl.TrimEnd('/') + "/" + url.TrimStart('/');
        }

        #endregion
    }
}
