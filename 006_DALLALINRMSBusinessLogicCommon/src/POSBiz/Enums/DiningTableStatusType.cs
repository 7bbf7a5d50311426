using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;

/// <summary>
/// 餐台筛选状态
/// </summary>
public enum DiningTableStatusType
{
    /// <summary>
    /// 无
    /// </summary>
    [Description("无")]
    None = 0,

    /// <summary>
    /// 全部
    /// </summary>
    [Description("全部")]
    All = 1,

    /// <summary>
    /// 空闲
    /// </summary>
    [Description("空闲")]
    Free = 2,

    /// <summary>
    /// 已下单
    /// </summary>
    [Description("已下单")]
    OrderPlace = 3,

    /// <summary>
    /// 未下单
    /// </summary>
    [Description("未下单")]
    NotOrder = 4,

    /// <summary>
    /// 已预结
    /// </summary>
    [Description("已预结")]
    PrePaid = 5,

    /// <summary>
    /// 待清台
    /// </summary>
    [Description("待清台")]
    ClearTable = 6,

    /// <summary>
    /// 计时中
    /// </summary>
    [Description("计时中")]
    Charging = 7,
}
