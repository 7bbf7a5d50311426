namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen
{
    /// <summary>
    /// 电子菜单图片元素属性
    /// </summary>
    public class EMenuImageProps
    {
        /// <summary>图片地址</summary>
        public string ImageUrl { get; set; }
        /// <summary>图片填充方式（cover/contain…）</summary>
        public string FitMode { get; set; }
    }
}
