using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;

/// <summary>
/// 点单页操作按钮的排列模式（本地配置 OrderPageButtonCustomSortMode）
/// </summary>
public enum OrderPageFunctionSortMode
{
    /// <summary>
    /// 展开模式：从左到右排列，放不下的在“更多操作”中
    /// </summary>
    [Description("展开模式")]
    LeftToRight = 0,

    /// <summary>
    /// 滑动模式
    /// </summary>
    [Description("滑动模式")]
    Slide = 1,
}
