namespace DALLALIN.RMS.POS.Cores
{
    public static partial class UIHelper
    {
        /// <summary>
        /// 当前主题名（images/theme/{主题名}/ 下的图片；页面样式为 theme-dark）
        /// </summary>
        public static string CurrentThemeName { get; set; } = "dark";
    }
}
