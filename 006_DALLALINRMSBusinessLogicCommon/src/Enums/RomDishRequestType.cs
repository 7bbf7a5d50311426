using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 做法/加料项目类型（request_type：0 做法，其他为加料）
/// </summary>
public enum RomDishRequestType
{
    /// <summary>
    /// 做法
    /// </summary>
    [Description("做法")]
    Cooking = 0,
}
