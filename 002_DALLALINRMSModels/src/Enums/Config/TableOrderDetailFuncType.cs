/*
 * Lists the table detail page's functions, each with a Description label. They are numbered in
 * steps of ten, with None at 0 and a closing entry at 999.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.Config;
/// <summary>
/// 桌台详情页功能类型
/// </summary>
public enum TableOrderDetailFuncType
{
    /// <summary>
    /// Zero has no Description and is the default value of this type.
    /// </summary>
    None = 0,
    [Description("点单")]
    ToOrderDishPage = 10,
    [Description("付款")]
    ToSettlePage = 20,
    [Description("换台")]
    SwitTable = 30,
    [Description("并台")]
    MergeOrder = 40,
    [Description("打印留台单")]
    PrintTableBill = 50,
    [Description("预结")]
    PreSetted = 60,
    [Description("预结单")]
    PrintPreSetteBill = 70,
    [Description("会员登录")]
    MemberLogin = 80,
    [Description("拼桌")]
    ShareTable = 90,
    [Description("修改桌台信息")]
    ChangeTableOrder = 100,
    [Description("锁台")]
    LocalTable = 110,
    [Description("作废")]
    Repeal = 120,
    [Description("批量起菜")]
    BatchStartCooking = 130,
    [Description("批量催菜")]
    BatchUrgeDish = 140,
    /// <summary>
    /// The numbering skips 150, so CollectDeposit follows BatchUrgeDish at 140 with 160.
    /// </summary>
    [Description("收订金")]
    CollectDeposit = 160,
    [Description("操作日志")]
    SystemLog = 170,
    /// <summary>
    /// 自定义关闭：不参与按钮排序
    /// </summary>
    [Description("自定义关闭")]
    TableOrderDetailCustomFuncClosed = 999
}
