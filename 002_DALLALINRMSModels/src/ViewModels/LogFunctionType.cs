using System.ComponentModel;

namespace DALLALIN.RMS.Models.ViewModels;
/// <summary>
/// 操作日志功能类型
/// </summary>
public enum LogFunctionType
{
    /// <summary>
    /// 桌台
    /// </summary>
    [Description("桌台")]
    Table =101,
    /// <summary>
    /// 点单
    /// </summary>
    [Description("点单")]
    OrderDish = 105,
    /// <summary>
    /// 结账
    /// </summary>
    [Description("结账")]
    Settle = 110,
    /// <summary>
    /// 会员
    /// </summary>
    [Description("会员")]
    Member = 115,
    /// <summary>
    /// 订单
    /// </summary>
    [Description("订单")]
    Order = 120,
    /// <summary>
    /// 菜品沽清
    /// </summary>
    [Description("沽清")]
    SaleOut=125,
    /// <summary>
    /// 预订
    /// </summary>
    [Description("预订")]
    Book = 130,
    /// <summary>
    /// 报表统计
    /// </summary>
    [Description("报表")]
    Report = 135,
    /// <summary>
    /// 挂账还款
    /// </summary>
    [Description("挂账还款")]
    CreditRepayment = 140,
    /// <summary>
    /// 打印
    /// </summary>
    [Description("打印")]
    Print = 145,
    /// <summary>
    /// 设置
    /// </summary>
    [Description("设置")]
    Setting = 150,
    /// <summary>
    /// 订金
    /// </summary>
    [Description("订金")]
    Deposit = 155,
    /// <summary>
    /// 日结
    /// </summary>
    [Description("日结")]
    DaySettlement = 160,

    /// <summary>
    /// 外卖
    /// </summary>
    [Description("外卖")]
    Takeout = 170,

    /// <summary>
    /// 寄存
    /// </summary>
    [Description("寄存")]
    WineSave = 175,
    /// <summary>
    /// 其他
    /// </summary>
    [Description("其他")]
    Other =199
}
