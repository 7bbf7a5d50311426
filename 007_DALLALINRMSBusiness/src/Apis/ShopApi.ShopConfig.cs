using DALLALIN.RMS.Models.ViewModels.ShopConfig;

namespace DALLALIN.RMS.Business.Apis
{
    public partial class ShopApi
    {
        /// <summary>
        /// 保存门店系统配置（线上配置）到云端：ShopConfig 为 JSON 经 UTF-8、Zstd 压缩、Base64 编码；UpdateProperties 为要更新的字段，空为全部
        /// </summary>
        public async Task<bool> SaveShopConfig(ShopConfigViewModel model)
        {
            return await PostAsync<bool>($"{Area}/SaveShopConfig", model);
        }
    }
}
