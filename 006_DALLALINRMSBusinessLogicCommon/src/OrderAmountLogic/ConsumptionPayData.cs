/*
 * Adds typed views over the pay record's BusinessExtra json. The two coupon views are parsed
 * lazily and cached per instance. Each view's setter replaces the whole column with that one
 * object's json and leaves the other view's cache as it was. BizExtraInfo is parsed again on every
 * access.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Models.Entitys;
using Newtonsoft.Json;
using SqlSugar;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单的一笔支付（支付记录及券支付的扩展信息，扩展信息存于 BusinessExtra 列的 json）
/// </summary>
public class ConsumptionPayData : PosConsumptionPayInfo
{
    private CouponPayExtraVModel _couponExtraVm;
    private ThirdGroupCouponPayExtraVModel _thirdCouponExtraVm;

    /// <summary>
    /// 抵扣券支付扩展信息（非抵扣券支付时为空对象）
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public CouponPayExtraVModel CouponExtraVm
    {
        // The first read is cached, so later changes to BusinessExtra made without the setters are
        // not seen.
        get => _couponExtraVm ??= ReadExtra<CouponPayExtraVModel>();
        set
        {
            _couponExtraVm = value;
            // A null value clears the column.
            BusinessExtra = value == null ? null : JsonConvert.SerializeObject(value);
        }
    }

    /// <summary>
    /// 团购券支付扩展信息（非团购券支付时为空对象）
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public ThirdGroupCouponPayExtraVModel ThirdCouponExtraVm
    {
        get => _thirdCouponExtraVm ??= ReadExtra<ThirdGroupCouponPayExtraVModel>();
        set
        {
            _thirdCouponExtraVm = value;
            BusinessExtra = value == null ? null : JsonConvert.SerializeObject(value);
        }
    }

    /// <summary>
    /// 业务扩展信息（团购券核销与撤销记录，与券扩展信息同存于 BusinessExtra 的 json）
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public PayBizExtraInfoVModel BizExtraInfo => PayBizExtraInfoVModel.Read(BusinessExtra);

    /// <summary>
    /// 从 BusinessExtra 读出扩展信息，为空或不是该类型的 json 时返回空对象
    /// </summary>
    private T ReadExtra<T>() where T : new()
    {
        if (string.IsNullOrWhiteSpace(BusinessExtra))
        {
            return new T();
        }
        try
        {
            // The json literal null yields a new empty object instead of null.
            return JsonConvert.DeserializeObject<T>(BusinessExtra) ?? new T();
        }
        catch (JsonException)
        {
            // Malformed json gives an empty object instead of throwing; only JsonException is
            // caught.
            return new T();
        }
    }
}
