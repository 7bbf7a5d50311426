using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 做法类别/做法的类型（bi_request_type.request_type、bi_request.request_type，值同 RomDishRequestType）
/// </summary>
public enum RequestType
{
    /// <summary>
    /// 点菜做法
    /// </summary>
    [Description("点菜做法")]
    DishRequest = RomDishRequestType.Cooking,
}
