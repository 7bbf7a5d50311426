using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 是否（启用、餐位费菜品等 0/1 标记）
/// </summary>
public enum EnumIsEnable
{
    /// <summary>
    /// 否
    /// </summary>
    [Description("否")]
    Disable = 0,

    /// <summary>
    /// 是
    /// </summary>
    [Description("是")]
    Enable = 1,
}
