using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 出品方案明细的数据类型（出品明细 data_type：DataId 指向的对象）
/// </summary>
public enum DataType
{
    /// <summary>
    /// 菜品
    /// </summary>
    [Description("菜品")]
    Dish = 1,

    /// <summary>
    /// 菜品分类
    /// </summary>
    [Description("菜品分类")]
    Category = 2,

    /// <summary>
    /// 做法
    /// </summary>
    [Description("做法")]
    Request = 3,

    /// <summary>
    /// 设备
    /// </summary>
    [Description("设备")]
    Device = 4,

    /// <summary>
    /// 桌台
    /// </summary>
    [Description("桌台")]
    Table = 5,

    /// <summary>
    /// 楼层（区域）
    /// </summary>
    [Description("区域")]
    Floor = 6,

    /// <summary>
    /// 区域中排除的桌台
    /// </summary>
    [Description("排除桌台")]
    OutTable = 7,
}
