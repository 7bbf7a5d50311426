// Stand-in for SqlSugar: db.Utilities (JSON helpers and deep copies through Json.NET).
using Newtonsoft.Json;

namespace SqlSugar
{
    public class ContextMethods
    {
        public string SerializeObject(object value) => JsonConvert.SerializeObject(value);

        public T DeserializeObject<T>(string value) => JsonConvert.DeserializeObject<T>(value);

        /// <summary>A deep copy made by serialising and reading back.</summary>
        public T TranslateCopy<T>(T sourceObject)
            => sourceObject == null ? default : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(sourceObject));
    }
}
