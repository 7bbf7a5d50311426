/*
 * Converts the deduction coupon basic config between json and the view model. It accepts either an
 * object or a string that holds object json, and always writes the object form.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.DeductionCoupon;

/// <summary>
/// 抵扣券基础配置的 JSON 读写：券设置表中保存为 JSON 字符串，视图模型中为对象，两种写法都可读入；写出为对象
/// </summary>
public class DeductionCouponBasicConfigConverter : JsonConverter<DeductionCouponBasicConfigVModel>
{
    public override DeductionCouponBasicConfigVModel ReadJson(JsonReader reader, Type objectType, DeductionCouponBasicConfigVModel existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var token = JToken.Load(reader);
        // String form: blank text or text that fails to parse gives null instead of an error.
        if (token.Type == JTokenType.String)
        {
            var text = token.Value<string>();
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            try
            {
                token = JToken.Parse(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }
        // Numbers, arrays and json null all give null.
        if (token is not JObject config)
        {
            return null;
        }
        // Missing or null fields default to 0 or an empty string, and other properties are
        // ignored. For example, the string {"FaceValue":10} gives FaceValue 10, CouponCost 0 and
        // an empty UseRuleDescription.
        return new DeductionCouponBasicConfigVModel
        {
            FaceValue = config["FaceValue"]?.ToObject<decimal?>() ?? 0,
            CouponCost = config["CouponCost"]?.ToObject<decimal?>() ?? 0,
            UseRuleDescription = config["UseRuleDescription"]?.ToString() ?? string.Empty,
        };
    }

    public override void WriteJson(JsonWriter writer, DeductionCouponBasicConfigVModel value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }
        // Always writes an object, so a value read from the string form is written back as an
        // object.
        writer.WriteStartObject();
        writer.WritePropertyName(nameof(DeductionCouponBasicConfigVModel.FaceValue));
        writer.WriteValue(value.FaceValue);
        writer.WritePropertyName(nameof(DeductionCouponBasicConfigVModel.CouponCost));
        writer.WriteValue(value.CouponCost);
        writer.WritePropertyName(nameof(DeductionCouponBasicConfigVModel.UseRuleDescription));
        writer.WriteValue(value.UseRuleDescription);
        writer.WriteEndObject();
    }
}
