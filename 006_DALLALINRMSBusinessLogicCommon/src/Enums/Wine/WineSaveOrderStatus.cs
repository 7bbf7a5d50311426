using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;

/// <summary>
/// 存酒单状态
/// </summary>
public enum WineSaveOrderStatus
{
    /// <summary>
    /// 寄存中
    /// </summary>
    [Description("寄存中")]
    Saving = 1,

    /// <summary>
    /// 已取完
    /// </summary>
    [Description("已取完")]
    AllTakenOut = 2,
}
