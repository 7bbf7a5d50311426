/*
 * Exposes the shop info most recently fetched by ShopApi as a one-item list, built fresh on each
 * read, or an empty list before any fetch.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ViewModels.Sys;

namespace DALLALIN.RMS.Business
{
    public partial class DataCache
    {
        /// <summary>
        /// 门店档案：本次运行已从云端获取的门店信息（名称、OEM Logo）；尚未获取时为空列表
        /// </summary>
        public List<ShopArchiveVModel> ShopArchives
        {
            get
            {
                var shop = ShopApi.CachedShop;
                return shop == null
                    ? new List<ShopArchiveVModel>()
                    : new List<ShopArchiveVModel> { new ShopArchiveVModel { ShopName = shop.ShopName, LogoImgUrl = shop.OEM_LOGO } };
            }
        }
    }
}
