/*
 * Builds the ordering configuration by taking the cached SaleoutConfig object from DataCache and
 * filling its SaleOuts with the current list from DishSaleOutBusiness.
 */
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.DTOs.SaleOutGetConfig;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 点餐配置服务
    /// </summary>
    public class SaleoutConfigService
    {
        private static readonly Lazy<SaleoutConfigService> _instance = new Lazy<SaleoutConfigService>(() => new SaleoutConfigService());

        /// <summary>
        /// 服务实例
        /// </summary>
        public static SaleoutConfigService Instance => _instance.Value;

        private SaleoutConfigService()
        {
        }

        /// <summary>
        /// 点餐配置：缓存中的门店、营业日期、市别、支付方式，以及数据库中当前有效的售罄
        /// </summary>
        public async Task<SaleoutConfigDTO> GetSaleoutConfigData()
        {
            var config = DataCache.Instance.SaleoutConfig;
            // The object returned by the cache is modified in place before being returned.
            config.SaleOuts = await new DishSaleOutBusiness().GetAllSaleOutList();
            return config;
        }
    }
}
