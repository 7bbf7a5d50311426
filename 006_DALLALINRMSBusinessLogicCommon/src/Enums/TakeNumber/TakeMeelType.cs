using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.TakeNumber;

/// <summary>
/// 取餐方式
/// </summary>
public enum TakeMeelType
{
    /// <summary>
    /// 全部
    /// </summary>
    [Description("全部")]
    initialization = 0,

    /// <summary>
    /// 叫号取餐
    /// </summary>
    [Description("叫号取餐")]
    Default = 1,

    /// <summary>
    /// 指定窗口取餐
    /// </summary>
    [Description("指定窗口取餐")]
    Take = 2,
}
