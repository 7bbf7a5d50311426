using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 取餐号类型
/// </summary>
public enum OrderTypeCodeType
{
    /// <summary>
    /// 流水号取餐
    /// </summary>
    [Description("流水号取餐")]
    SequentialNumbers = 1,

    /// <summary>
    /// 手机号取餐
    /// </summary>
    [Description("手机号取餐")]
    PhoneNumbers = 2,

    /// <summary>
    /// 口令取餐
    /// </summary>
    [Description("口令取餐")]
    CommandWords = 3,
}
