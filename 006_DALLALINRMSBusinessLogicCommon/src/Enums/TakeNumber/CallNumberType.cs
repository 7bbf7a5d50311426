using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.TakeNumber;

/// <summary>
/// 叫号类型
/// </summary>
public enum CallNumberType
{
    /// <summary>
    /// 本机叫号
    /// </summary>
    [Description("本机叫号")]
    Self = 1,

    /// <summary>
    /// 其他
    /// </summary>
    [Description("其他")]
    Other = 2,

    /// <summary>
    /// 取消取餐
    /// </summary>
    [Description("取消取餐")]
    takeMeelCancel = 3,
}
