namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen
{
    /// <summary>
    /// 电子菜单轮播图元素属性
    /// </summary>
    public class EMenuCarouselProps
    {
        /// <summary>图片地址</summary>
        public List<string> ImageUrls { get; set; } = new List<string>();
        /// <summary>切换间隔（毫秒）</summary>
        public int IntervalMs { get; set; } = 3000;
        /// <summary>循环播放</summary>
        public bool Loop { get; set; }
        /// <summary>图片填充方式（cover/contain…）</summary>
        public string FitMode { get; set; }
    }
}
