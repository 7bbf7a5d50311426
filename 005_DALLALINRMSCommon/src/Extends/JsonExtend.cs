/*
 * Serializes objects to JSON with Newtonsoft's global default settings; ToJson lets serializer
 * errors propagate, while ToJsonString catches them and falls back to ToString for logging.
 */
using Newtonsoft.Json;

namespace DALLALIN.RMS.Common.Extends
{
    /// <summary>
    /// JSON 扩展
    /// </summary>
    public static class JsonExtend
    {
        /// <summary>
        /// 按全局默认设置序列化为 JSON
        /// </summary>
        public static string ToJson(this object value) => JsonConvert.SerializeObject(value);

        /// <summary>
        /// 序列化为 JSON（用于日志），序列化失败时返回对象的 ToString
        /// </summary>
        public static string ToJsonString(this object value)
        {
            // Any serializer exception, such as a self-referencing object graph, ends up in the
            // catch below.
            try
            {
                return JsonConvert.SerializeObject(value);
            }
            catch (Exception)
            {
                return value?.ToString() ?? string.Empty;
            }
        }
    }
}
