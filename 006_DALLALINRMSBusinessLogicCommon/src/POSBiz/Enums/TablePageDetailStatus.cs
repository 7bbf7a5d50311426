using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;

/// <summary>
/// 桌台页详细状态的显示方式（由本地配置 HideTablePageDetailStatus、TablePageDetailShowMode 得出）
/// </summary>
public enum TablePageDetailStatus
{
    /// <summary>
    /// 不显示详细状态
    /// </summary>
    [Description("不显示")]
    Hide = 0,

    /// <summary>
    /// 只在已开台的桌台上显示
    /// </summary>
    [Description("已开台显示")]
    SelectOnly = 1,

    /// <summary>
    /// 全部显示
    /// </summary>
    [Description("全部显示")]
    All = 2,
}
