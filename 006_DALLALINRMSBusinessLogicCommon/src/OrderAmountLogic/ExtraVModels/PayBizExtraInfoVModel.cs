/*
 * Reads and updates only the GroupCouponTradeExtraInfo array inside the BusinessExtra json object.
 * Any other keys, such as the coupon pay extras, stay intact in the text that Write returns.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 支付记录的业务扩展信息（与券支付扩展信息同存于 BusinessExtra 列的 json）：团购券的核销与撤销记录
/// </summary>
public class PayBizExtraInfoVModel
{
    /// <summary>
    /// 团购券核销与撤销记录
    /// </summary>
    public List<GroupCouponTradeExtraInfoVModel> GroupCouponTradeExtraInfo { get; set; } = new List<GroupCouponTradeExtraInfoVModel>();

    /// <summary>
    /// 从 BusinessExtra 的 json 读出，为空或不是 json 对象时返回空对象
    /// </summary>
    public static PayBizExtraInfoVModel Read(string businessExtra)
    {
        var obj = ParseObject(businessExtra);
        var token = obj?[nameof(GroupCouponTradeExtraInfo)];
        var result = new PayBizExtraInfoVModel();
        // Anything other than an array, including a missing key, leaves the empty list.
        if (token is JArray)
        {
            result.GroupCouponTradeExtraInfo = token.ToObject<List<GroupCouponTradeExtraInfoVModel>>() ?? new List<GroupCouponTradeExtraInfoVModel>();
        }
        return result;
    }

    /// <summary>
    /// 写入 BusinessExtra 的 json（保留其中其他扩展信息），返回新的 json
    /// </summary>
    public static string Write(string businessExtra, PayBizExtraInfoVModel info)
    {
        // Blank text or text that is not an object starts a fresh object, so non-object text is
        // dropped.
        var obj = ParseObject(businessExtra) ?? new JObject();
        // A null info or null list is written as an empty array.
        obj[nameof(GroupCouponTradeExtraInfo)] = JArray.FromObject(info?.GroupCouponTradeExtraInfo ?? new List<GroupCouponTradeExtraInfoVModel>());
        return obj.ToString(Formatting.None);
    }

    private static JObject ParseObject(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return null;
        }
        try
        {
            // Valid json that is not an object, such as an array, gives null through the as cast.
            return JToken.Parse(json) as JObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
