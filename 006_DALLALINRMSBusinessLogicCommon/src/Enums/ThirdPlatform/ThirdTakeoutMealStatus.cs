using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

/// <summary>
/// 三方外卖出餐状态
/// </summary>
public enum ThirdTakeoutMealStatus
{
    /// <summary>
    /// 待出餐
    /// </summary>
    [Description("待出餐")]
    Pending = 0,

    /// <summary>
    /// 已出餐
    /// </summary>
    [Description("已出餐")]
    Ready = 1,
}
