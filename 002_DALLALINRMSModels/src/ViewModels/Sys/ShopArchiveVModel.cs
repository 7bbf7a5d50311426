namespace DALLALIN.RMS.Models.ViewModels.Sys
{
    /// <summary>
    /// 门店档案（副屏等处展示的门店名称与 Logo）
    /// </summary>
    public class ShopArchiveVModel
    {
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// Logo 图片地址
        /// </summary>
        public string LogoImgUrl { get; set; }
    }
}
