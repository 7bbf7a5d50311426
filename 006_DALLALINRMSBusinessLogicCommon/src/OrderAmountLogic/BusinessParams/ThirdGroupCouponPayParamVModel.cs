using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 团购券支付参数（验券准备后核销）
/// </summary>
public class ThirdGroupCouponPayParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 支付金额（0 时按核销结果计算）
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// 团购券信息（券模板、可用张数、使用张数）
    /// </summary>
    public ThirdGroupCouponPayExtraVModel CouponInfo { get; set; }

    /// <summary>
    /// 使用张数
    /// </summary>
    public int UsedCouponNum { get; set; }

    /// <summary>
    /// 可核销张数
    /// </summary>
    public int AvailableNum { get; set; }

    /// <summary>
    /// 扫描的券码
    /// </summary>
    public string CouponCode { get; set; }

    /// <summary>
    /// 验券准备返回的待核销券码
    /// </summary>
    public List<string> CouponCodes { get; set; } = new List<string>();

    /// <summary>
    /// 团购平台
    /// </summary>
    public ThirdPlatformType PlatformType { get; set; }

    /// <summary>
    /// 三方券商品Id
    /// </summary>
    public string ThirdCouponItemId { get; set; }

    /// <summary>
    /// 核销请求单号（验券准备返回）
    /// </summary>
    public string VerifyRequestId { get; set; }
}
