using System.Globalization;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Common.Json
{
    /// <summary>
    /// 长整数 JSON 转换：写出为字符串（避免前端与 JS 丢失精度），读取时接受数字或数字字符串；
    /// 空串或 null 读为 0（long?为 null）
    /// </summary>
    public class LongJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(long) || objectType == typeof(long?);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var nullable = objectType == typeof(long?);
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return nullable ? null : 0L;
                case JsonToken.Integer:
                    return Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.Float:
                    return (long)Convert.ToDecimal(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.String:
                    var text = (reader.Value as string)?.Trim();
                    if (string.IsNullOrEmpty(text)) return nullable ? null : 0L;
                    if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value)) return value;
                    throw new JsonSerializationException($"无法把 \"{text}\" 转换为长整数，路径：{reader.Path}");
                default:
                    throw new JsonSerializationException($"无法把 {reader.TokenType} 转换为长整数，路径：{reader.Path}");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
        }
    }
}
