/*
 * Lists the dine-in settle page's functions with Description labels. Values are explicit and not
 * contiguous, with None at 0 and a closing entry at 999.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;
/// <summary>
/// 堂食结账功能类型
/// </summary>
public enum RestaurantSettleFuncType
{
    /// <summary>
    /// Zero has no Description and is the default value of this type.
    /// </summary>
    None = 0,
    [Description("操作日志")]
    SystemLog = 1,
    [Description("起菜")]
    StartCooking = 2,
    [Description("按类起菜")]
    StartCookingByType = 3,
    [Description("催菜")]
    ReminderDish = 4,
    [Description("批量催菜")]
    BatchReminderDish = 5,
    /// <summary>
    /// Values 6 and 7 are unused, so CrossDish follows BatchReminderDish at 5 with 8.
    /// </summary>
    [Description("划菜")]
    CrossDish = 8,
    [Description("移菜")]
    MoveDish = 9,
    [Description("退菜")]
    ReturnDish = 10,
    [Description("单品打折")]
    ItemDiscount = 11,
    [Description("赠送")]
    Give = 12,
    [Description("押金")]
    PrepareAmount = 13,
    [Description("打印押金单")]
    PrintPrepareAmountBill = 14,
    [Description("修改重量")]
    EditWeigh = 15,
    [Description("改价")]
    EditPrice = 16,
    [Description("拆菜")]
    DismantleDish = 17,
    [Description("复制菜品")]
    CopyDish = 18,
    /// <summary>
    /// Value 19 is unused, so RePrintKitchen follows CopyDish at 18 with 20.
    /// </summary>
    [Description("补打后厨单")]
    RePrintKitchen = 20,
    [Description("补打留台单")]
    RePrintCustomerView = 21,
    [Description("菜品提成人")]
    DishCommissionStaff = 22,
    [Description("服务费")]
    ServiceFee = 23,
    [Description("单品通知")]
    ItemKitNotice = 24,
    [Description("整单通知")]
    OrderKitNotice = 25,
    [Description("拼桌")]
    SpliceTable = 26,
    [Description("作废")]
    Repeal = 27,
    [Description("锁台")]
    LocalTable = 28,
    /// <summary>
    /// CollectDeposit, at 29, is the highest regular value below the closing entry.
    /// </summary>
    [Description("收订金")]
    CollectDeposit = 29,
    /// <summary>
    /// 自定义关闭：不参与按钮排序
    /// </summary>
    [Description("自定义关闭")]
    RestaurantSettleCustomFuncClosed = 999
}
