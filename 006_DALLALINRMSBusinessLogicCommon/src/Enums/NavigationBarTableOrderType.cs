using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 导航栏按钮类型（桌台点餐/快速点餐页）；Propery 的 DisplayType 为默认展示方式（0 不展示，1 下拉，2 外露）：点餐外露，其余下拉
/// </summary>
public enum NavigationBarTableOrderType
{
    /// <summary>
    /// 桌台点餐（同 MenuDiningTable：桌台页显示为“快餐”）
    /// </summary>
    [Description("桌台点餐"), Propery(DisplayType = 2)]
    RestaurantPage = MenuDiningTable,

    /// <summary>
    /// 快速点餐（同 MenuDiningTable：快速点餐页显示为“正餐”）
    /// </summary>
    [Description("快速点餐"), Propery(DisplayType = 2)]
    FastOrder = MenuDiningTable,

    /// <summary>
    /// 封签
    /// </summary>
    [Description("封签"), Propery(DisplayType = 1)]
    MenuPrintSeal = 3,

    /// <summary>
    /// 沽清
    /// </summary>
    [Description("沽清"), Propery(DisplayType = 1)]
    MenuSaleout = 4,

    /// <summary>
    /// 效期
    /// </summary>
    [Description("效期"), Propery(DisplayType = 1)]
    MenuExpired = 5,

    /// <summary>
    /// 叫号
    /// </summary>
    [Description("叫号"), Propery(DisplayType = 1)]
    MenuTakeNumber = 6,

    /// <summary>
    /// 预订
    /// </summary>
    [Description("预订"), Propery(DisplayType = 1)]
    MenuBill = 7,

    /// <summary>
    /// 订金
    /// </summary>
    [Description("订金"), Propery(DisplayType = 1)]
    MenuDeposit = 8,

    /// <summary>
    /// 订单
    /// </summary>
    [Description("订单"), Propery(DisplayType = 1)]
    MenuOrders = 9,

    /// <summary>
    /// 会员
    /// </summary>
    [Description("会员"), Propery(DisplayType = 1)]
    MenuMember = 10,

    /// <summary>
    /// 菜品码
    /// </summary>
    [Description("菜品码"), Propery(DisplayType = 1)]
    MenuPrintCode = 11,

    /// <summary>
    /// 点餐（桌台页与快速点餐页互相切换；最小值，排在默认列表最前）
    /// </summary>
    [Description("点餐"), Propery(DisplayType = 2)]
    MenuDiningTable = 1,

    /// <summary>
    /// 挂账
    /// </summary>
    [Description("挂账"), Propery(DisplayType = 1)]
    MenuCreditManagement = 13,
}
