/*
 * Gift card template response. Its time, scope, give and advanced settings are held as JSON text,
 * and typed views parse that text on demand.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.GiftCard;
using Newtonsoft.Json;


namespace DALLALIN.RMS.Models.ResponseModel.Activity
{
    public class GiftCardTemplateResponse
    {
        public long Id { get; set; }
        public long BrandId { get; set; }
        public long OrgId { get; set; }
        public string CardName { get; set; }
        public string TimeConfig { get; set; }
        public string ScopeConfig { get; set; }
        /// <summary>
        /// Each read parses ScopeConfig afresh with Newtonsoft.Json, so edits to the returned
        /// object are not kept. Null or empty text yields a new default object, and malformed JSON
        /// throws.
        /// </summary>
        public GiftCardScopeRuleConfig ScopeRuleConfigModel
        {
            get
            {
                if (string.IsNullOrEmpty(ScopeConfig))
                    return new GiftCardScopeRuleConfig();
                return JsonConvert.DeserializeObject<GiftCardScopeRuleConfig>(ScopeConfig);
            }
        }

        public string GiveConfig { get; set; }
        /// <summary>
        /// Same on-demand parse, applied to GiveConfig, with the same default for empty text.
        /// </summary>
        public GiftCardGiveConfig GiveConfigModel
        {
            get
            {
                if (string.IsNullOrEmpty(GiveConfig))
                    return new GiftCardGiveConfig();
                return JsonConvert.DeserializeObject<GiftCardGiveConfig>(GiveConfig);
            }
        }
        public string AdvancedConfig { get; set; }
        /// <summary>
        /// Same on-demand parse, applied to AdvancedConfig.
        /// </summary>
        public GiftCardAdvancedConfig AdvancedConfigModel
        {
            get
            {
                if (string.IsNullOrEmpty(AdvancedConfig))
                    return new GiftCardAdvancedConfig();
                return JsonConvert.DeserializeObject<GiftCardAdvancedConfig>(AdvancedConfig);
            }
        }
        public long CreatedOrg { get; set; }
    }
}
