using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

/// <summary>
/// 预订桌台卡片跟进人显示方式（大于 1 时显示姓名：创建人或客户经理）
/// </summary>
public enum BookingFollowerShowType
{
    /// <summary>
    /// 不显示
    /// </summary>
    [Description("不显示")]
    Hide = 1,

    /// <summary>
    /// 显示创建人
    /// </summary>
    [Description("创建人")]
    CreatedBy = 2,

    /// <summary>
    /// 同 Hide
    /// </summary>
    [Description("不显示")]
    NotShow = Hide,

    /// <summary>
    /// 同 CreatedBy
    /// </summary>
    [Description("创建人")]
    Creator = CreatedBy,
}
