/*
 * A second-screen plan stores its two display configurations as raw JSON strings. The Obj
 * properties deserialize those strings again on every access. They are excluded from Newtonsoft
 * serialization, so only the raw strings are written out. Changes made to a returned object are
 * lost unless the caller serializes it back into the matching string property.
 */
namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen
{
    /// <summary>
    /// 副屏配置（取自启用的副屏设置方案）
    /// </summary>
    public class SecondScreenConfig
    {
        /// <summary>方案ID，0为未保存</summary>
        public long Id { get; set; }
        /// <summary>方案名称</summary>
        public string SettingPlanName { get; set; }
        /// <summary>无订单时展示类型</summary>
        public SecondScreenWithoutOrderShowType WhitoutOrderShowType { get; set; }
        /// <summary>无订单时展示配置JSON</summary>
        public string WhitoutOrderConfig { get; set; }
        /// <summary>点餐中展示类型</summary>
        public SecondScreenOrderingShowType OrderingShowType { get; set; }
        /// <summary>点餐中展示配置JSON</summary>
        public string OrderingConfig { get; set; }
        /// <summary>是否启用 1是</summary>
        public int IsEnable { get; set; }
    

        /// <summary>
        /// 无订单时配置（由 WhitoutOrderConfig 解析，json 为空或无效时为 null）
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public SecondScreenCarouselImageConfig WhitoutOrderConfigObj => Parse<SecondScreenCarouselImageConfig>(WhitoutOrderConfig);

        /// <summary>
        /// 点单时配置（由 OrderingConfig 解析，json 为空或无效时为 null）
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public SecondScreenOrderingConfig OrderingConfigObj => Parse<SecondScreenOrderingConfig>(OrderingConfig);

        /// <summary>
        /// Shared by both Obj properties; returns null for empty or unparsable input instead of
        /// throwing.
        /// </summary>
        private static T Parse<T>(string json) where T : class
        {
            // Null, empty or whitespace-only JSON returns null without calling the parser.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                // Only Newtonsoft JSON errors are swallowed, so callers cannot tell malformed JSON
                // from a missing value; other exception types still propagate.
                return null;
            }
        }
    }
}
