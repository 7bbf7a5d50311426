/*
 * Json.NET converter for the coupon class hierarchy. Writing emits every readable, non-indexed
 * property of the runtime type, VType included, through the serializer. Reading looks up VType in
 * a case-insensitive map of concrete subclasses from the same assembly, then populates a new
 * instance of the matching class.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;

/// <summary>
/// 读写抽象的 <see cref="BaseCouponVModel"/>：写出时带上 VType（实际类型名），读入时按 VType 还原为对应子类。
/// </summary>
public class BaseCouponVModelJsonConverter : JsonConverter
{
    /// <summary>
    /// Built once per process. Keys are simple class names compared ignoring case, and ToDictionary
    /// throws if two concrete subclasses share a name.
    /// </summary>
    private static readonly Dictionary<string, Type> CouponTypes = typeof(BaseCouponVModel).Assembly.GetTypes()
        .Where(t => t.IsClass && !t.IsAbstract && typeof(BaseCouponVModel).IsAssignableFrom(t))
        .ToDictionary(t => t.Name, StringComparer.OrdinalIgnoreCase);

    public override bool CanConvert(Type objectType) => typeof(BaseCouponVModel).IsAssignableFrom(objectType);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null) return null;
        var json = JObject.Load(reader);
        var vType = json.GetValue(nameof(BaseCouponVModel.VType), StringComparison.OrdinalIgnoreCase)?.ToString();
        Type target = objectType;
        // The VType match is used only if it can be assigned to the requested type. Otherwise the
        // requested type is kept, and an abstract requested type leads to the exception below.
        if (!string.IsNullOrEmpty(vType) && CouponTypes.TryGetValue(vType, out var found) && objectType.IsAssignableFrom(found))
        {
            target = found;
        }
        if (target.IsAbstract)
        {
            throw new JsonSerializationException($"优惠券缺少可识别的 VType：{vType}");
        }
        // Activator needs a public parameterless constructor on the chosen class.
        var coupon = Activator.CreateInstance(target);
        using var subReader = json.CreateReader();
        serializer.Populate(subReader, coupon);
        return coupon;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }
        var json = new JObject();
        // Properties are read by reflection, so JsonIgnore attributes and ShouldSerialize methods
        // on coupon classes are not consulted here. Null values are written as explicit nulls.
        foreach (var property in value.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
        {
            var propertyValue = property.GetValue(value);
            json[property.Name] = propertyValue == null ? JValue.CreateNull() : JToken.FromObject(propertyValue, serializer);
        }
        json.WriteTo(writer);
    }
}
