namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen
{
    /// <summary>
    /// 电子菜单设计（副屏无订单时配置 EMenuDesignJson 解压后的 json）
    /// </summary>
    public class EMenuDesignData
    {
        /// <summary>画布上的元素</summary>
        public List<EMenuElementData> Elements { get; set; } = new List<EMenuElementData>();
        /// <summary>画布宽度（像素）</summary>
        public int CanvasWidth { get; set; } = 1920;
        /// <summary>画布高度（像素）</summary>
        public int CanvasHeight { get; set; } = 1080;
        /// <summary>页面背景图片地址</summary>
        public string BackgroundImage { get; set; }
        /// <summary>页面背景图片尺寸方式（cover/contain…）</summary>
        public string BackgroundSize { get; set; }
        /// <summary>页面背景颜色</summary>
        public string BackgroundColor { get; set; }
    }
}
