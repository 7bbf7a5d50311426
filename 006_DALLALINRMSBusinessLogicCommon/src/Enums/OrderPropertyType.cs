using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 订单属性（正餐、快餐、外卖等）：桌台单（POS 开台、手持机开台、预订开台）都是正餐 1，快餐单都是快餐 3，外卖 4
/// （订单中心的订单类别筛选与列表按 1、3、4 区分，没有 2）
/// </summary>
public enum OrderPropertyType
{
    /// <summary>
    /// 正餐
    /// </summary>
    [Description("正餐")]
    Standard = 1,

    /// <summary>
    /// 快餐
    /// </summary>
    [Description("快餐")]
    Snack = 3,

    /// <summary>
    /// 外卖
    /// </summary>
    [Description("外卖")]
    WaiMai = 4,

    /// <summary>
    /// 快餐自助
    /// </summary>
    [Description("快餐自助")]
    QuickSelfService = 7,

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
    /// 同 Standard（普通单：手持机开台）
    /// </summary>
    [Description("正餐")]
    Normal = Standard,

    /// <summary>
    /// 同 Standard
    /// </summary>
    [Description("正餐")]
    正常单 = Standard,

    /// <summary>
    /// 同 Standard（预订开台的点菜订单）
    /// </summary>
    [Description("正餐")]
    点菜订单 = Standard,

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
    /// 同 Snack（快餐点单）
    /// </summary>
    [Description("快餐")]
    SnackOrder = Snack,

    /// <summary>
    /// 同 Snack（吧台单按快餐单反结账）
    /// </summary>
    [Description("快餐")]
    Bar = Snack,

    /// <summary>
    /// 同 Standard（堂吃：桌台开台）
    /// </summary>
    [Description("正餐")]
    Eat = Standard,

    /// <summary>
    /// 同 Standard
    /// </summary>
    [Description("正餐")]
    堂吃 = Standard,

    /// <summary>
    /// 同 Standard
    /// </summary>
    [Description("正餐")]
    堂食 = Standard,
}
