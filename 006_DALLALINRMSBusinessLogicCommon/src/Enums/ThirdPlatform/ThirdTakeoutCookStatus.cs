using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

/// <summary>
/// 三方外卖制作状态
/// </summary>
public enum ThirdTakeoutCookStatus
{
    /// <summary>
    /// 待制作
    /// </summary>
    [Description("待制作")]
    Pending = 0,

    /// <summary>
    /// 制作中
    /// </summary>
    [Description("制作中")]
    Cooking = 1,

    /// <summary>
    /// 制作完成
    /// </summary>
    [Description("制作完成")]
    Cooked = 2,

    /// <summary>
    /// 同 Cooking
    /// </summary>
    [Description("制作中")]
    制作中 = Cooking,
}
