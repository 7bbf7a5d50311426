/*
 * Provides the main window background as a lazily created 1×1 bitmap in one fixed color. It is
 * cached in a static field, so every access after the first returns the same instance.
 */
using System.Drawing;

namespace DALLALIN.RMS.POS.Properties
{
    /// <summary>
    /// 程序内置资源
    /// </summary>
    internal static class Resources
    {
        private static Bitmap _backgroupImage;

        /// <summary>
        /// 主窗口背景图：与 WebView 默认背景同色（RGB 17,24,39）的空白图，绘制时按窗口大小拉伸
        /// </summary>
        internal static Bitmap backgroupImage
        {
            get
            {
                if (_backgroupImage == null)
                {
                    var image = new Bitmap(1, 1);
                    image.SetPixel(0, 0, Color.FromArgb(17, 24, 39));
                    _backgroupImage = image;
                }
                return _backgroupImage;
            }
        }
    }
}
