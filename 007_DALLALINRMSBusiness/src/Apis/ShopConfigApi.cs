/*
 * Posts second screen settings to "shopConfig/SaveSecondScreenSetting" and returns the plan as the
 * cloud saved it.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 门店配置接口（云端）
    /// </summary>
    public partial class ShopConfigApi : BaseApi
    {
        private const string Area = "shopConfig";

        /// <summary>
        /// 保存副屏设置方案（Id 为 0 时新增），返回云端保存后的方案
        /// </summary>
        public async Task<BiSecondScreenSettingPlanInfo> SaveSecondScreenSettingAsync(SecondScreenConfig config)
        {
            // The config object is posted unchanged, with no local checks.
            return await PostAsync<BiSecondScreenSettingPlanInfo>($"{Area}/SaveSecondScreenSetting", config);
        }
    }
}
