using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.Booking;
/// <summary>
/// 整桌查询类型
/// </summary>
public enum BookingTableSearchType
{
    /// <summary>
    /// 全部
    /// </summary>
    [Description("全部")]
    All,
    /// <summary>
    /// 空桌
    /// </summary>
    [Description("空桌")]
    Free,
    /// <summary>
    /// 散客：在餐
    /// </summary>
    [Description("散客")]
    DuringMeal,
    /// <summary>
    /// 普通：预定单
    /// </summary>
    [Description("普通预订")]
    Normal ,
    /// <summary>
    /// 宴会：预定单
    /// </summary>
    [Description("宴会")]
    Banquet,
    /// <summary>
    /// 到店
    /// </summary>
    [Description("到店")]
    Arrived,
    /// <summary>
    /// 未点餐
    /// </summary>
    [Description("未点餐")]
    NotOrderDish,
    /// <summary>
    /// 已点餐
    /// </summary>
    [Description("已点餐")]
    HasOrderDish
}
