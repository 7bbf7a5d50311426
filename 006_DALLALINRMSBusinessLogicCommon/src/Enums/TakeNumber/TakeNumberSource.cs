using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.TakeNumber;

/// <summary>
/// 取号来源
/// </summary>
public enum TakeNumberSource
{
    /// <summary>
    /// 全部
    /// </summary>
    [Description("全部")]
    All = 0,

    /// <summary>
    /// 扫码点餐
    /// </summary>
    [Description("扫码点餐")]
    ScanCode = 1,

    /// <summary>
    /// 收银台
    /// </summary>
    [Description("收银台")]
    DineIn = 2,

    /// <summary>
    /// 同 All
    /// </summary>
    [Description("全部")]
    initialization = All,

    /// <summary>
    /// 同 ScanCode
    /// </summary>
    [Description("扫码点餐")]
    scanCode = ScanCode,

    /// <summary>
    /// 同 DineIn
    /// </summary>
    [Description("收银台")]
    cashier = DineIn,
}
