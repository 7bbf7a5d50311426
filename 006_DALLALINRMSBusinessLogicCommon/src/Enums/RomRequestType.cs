using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 做法类别的项目类型（bi_request_type.request_type：0 做法，其他为加料）
/// </summary>
public enum RomRequestType
{
    /// <summary>
    /// 做法
    /// </summary>
    [Description("做法")]
    Cooking = 0,

    /// <summary>
    /// 加料
    /// </summary>
    [Description("加料")]
    Feeding = 1,
}
