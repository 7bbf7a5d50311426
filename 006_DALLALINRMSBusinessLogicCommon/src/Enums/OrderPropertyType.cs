using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 订单属性（正餐、快餐、外卖等）
/// </summary>
public enum OrderPropertyType
{
    /// <summary>
    /// 普通（默认）
    /// </summary>
    [Description("普通")]
    Normal = 0,

    /// <summary>
    /// 正餐
    /// </summary>
    [Description("正餐")]
    Standard = 1,

    /// <summary>
    /// 快餐
    /// </summary>
    [Description("快餐")]
    Snack = 2,

    /// <summary>
    /// 外卖
    /// </summary>
    [Description("外卖")]
    WaiMai = 3,

    /// <summary>
    /// 快餐自助
    /// </summary>
    [Description("快餐自助")]
    QuickSelfService = 4,

    /// <summary>
    /// 单点
    /// </summary>
    [Description("单点")]
    Single = 5,

    /// <summary>
    /// 快餐免单
    /// </summary>
    [Description("快餐免单")]
    SnackFree = 6,

    /// <summary>
    /// 快餐点单
    /// </summary>
    [Description("快餐点单")]
    SnackOrder = 7,

    /// <summary>
    /// 吧台
    /// </summary>
    [Description("吧台")]
    Bar = 8,

    /// <summary>
    /// 堂吃
    /// </summary>
    [Description("堂吃")]
    Eat = 9,

    /// <summary>
    /// 切后
    /// </summary>
    [Description("切后")]
    切后 = 10,

    /// <summary>
    /// 通吃
    /// </summary>
    [Description("通吃")]
    通吃 = 11,

    /// <summary>
    /// 寄存
    /// </summary>
    [Description("寄存")]
    寄存 = 12,

    /// <summary>
    /// 自提
    /// </summary>
    [Description("自提")]
    自提 = 13,

    /// <summary>
    /// 点菜订单
    /// </summary>
    [Description("点菜订单")]
    点菜订单 = 14,

    /// <summary>
    /// 同 Standard
    /// </summary>
    [Description("正餐")]
    Dining = Standard,

    /// <summary>
    /// 同 Standard
    /// </summary>
    [Description("正餐")]
    Dinner = Standard,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("普通")]
    正常单 = Normal,

    /// <summary>
    /// 同 Snack
    /// </summary>
    [Description("快餐")]
    Snacks = Snack,

    /// <summary>
    /// 同 Snack
    /// </summary>
    [Description("快餐")]
    FastFood = Snack,

    /// <summary>
    /// 同 Eat
    /// </summary>
    [Description("堂吃")]
    堂吃 = Eat,

    /// <summary>
    /// 同 Eat
    /// </summary>
    [Description("堂吃")]
    堂食 = Eat,
}
