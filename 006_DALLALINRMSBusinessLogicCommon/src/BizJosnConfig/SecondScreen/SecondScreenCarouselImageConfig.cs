/*
 * Holds the carousel image settings for the second screen and maps the interval preset to a number
 * of seconds.
 */
namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen
{
    /// <summary>
    /// 副屏轮播图配置（无订单时配置 WhitoutOrderConfig 的 json，及点单时配置的图片部分）
    /// </summary>
    public class SecondScreenCarouselImageConfig
    {
        /// <summary>轮播图片地址（多张以逗号分隔）</summary>
        public string CarouselImageUrl { get; set; }
        /// <summary>轮播间隔方式（1 3秒 2 5秒 3 10秒 4 自定义）</summary>
        public int IntervalType { get; set; }
        /// <summary>轮播间隔（秒）</summary>
        public int IntervalSeconds { get; set; }
        /// <summary>轮播组件参数（json）</summary>
        public string SwiperOptionsJson { get; set; }
        /// <summary>电子菜单设计（zstd 压缩的 json）</summary>
        public string EMenuDesignJson { get; set; }

        /// <summary>
        /// 按间隔方式设置间隔秒数（自定义时保留已填的秒数）
        /// </summary>
        public void SetIntervalSeconds()
        {
            // Changing IntervalType does not update IntervalSeconds, so this must be called
            // afterwards. Types 1, 2 and 3 map to 3, 5 and 10 seconds. Any other value, such as 4
            // for a custom interval, leaves the seconds already set, so a custom interval must be
            // filled in beforehand.
            switch (IntervalType)
            {
                case 1:
                    IntervalSeconds = 3;
                    break;
                case 2:
                    IntervalSeconds = 5;
                    break;
                case 3:
                    IntervalSeconds = 10;
                    break;
            }
        }
    }
}
