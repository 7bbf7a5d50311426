namespace DALLALIN.RMS.POS.WinForms
{
    /// <summary>
    /// The values are explicit, so a stored or configured number keeps its meaning if members are
    /// reordered; Auto is 0, the enum default.
    /// </summary>
    public enum KeyboardPosition
    {
        /// <summary>
        /// 自动布局
        /// </summary>
        Auto = 0,

        /// <summary>
        /// 左侧显示
        /// </summary>
        Left = 1,

        /// <summary>
        /// 右侧显示
        /// </summary>
        Right = 2,

        /// <summary>
        /// 左下角显示
        /// </summary>
        DownLeft = 3,

        /// <summary>
        /// 按照屏幕中心偏下
        /// </summary>
        ScreenBottomCenter = 4,

        /// <summary>
        /// 屏幕下方右半区显示
        /// </summary>
        ScreenBottomRight = 5,

        /// <summary>
        /// 屏幕下方左半区显示
        /// </summary>
        ScreenBottomLeft = 6,
    }
}
