using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 就餐单据状态（消费单与桌台当前订单的状态）
/// <para>The order of the numbers matters: pages compare with &gt;= ClearPaid (99) for finished bills and &lt;= SnackOrdered for unpaid snack orders.</para>
/// </summary>
public enum DiningOrderStatus
{
    /// <summary>
    /// 无
    /// </summary>
    [Description("无")]
    None = 0,

    /// <summary>
    /// 待点单
    /// </summary>
    [Description("待点单")]
    TakeOrder = 1,

    /// <summary>
    /// 同 PrePay（已预结，可撤销预结）
    /// </summary>
    [Description("预结")]
    Pending = PrePay,

    /// <summary>
    /// 就餐中（开台即为此状态，可点单、下单、预结）
    /// </summary>
    [Description("就餐中")]
    Ordered = 3,

    /// <summary>
    /// 同 Ordered
    /// </summary>
    [Description("就餐中")]
    Dining = Ordered,

    /// <summary>
    /// 同 Ordered
    /// </summary>
    [Description("就餐中")]
    AlreadyEat = Ordered,

    /// <summary>
    /// 快餐已下单
    /// </summary>
    [Description("快餐已下单")]
    SnackOrdered = 6,

    /// <summary>
    /// 取餐中
    /// </summary>
    [Description("取餐中")]
    TakeMealIng = 7,

    /// <summary>
    /// 已打单
    /// </summary>
    [Description("已打单")]
    CheckBill = 8,

    /// <summary>
    /// 预结
    /// </summary>
    [Description("预结")]
    PrePay = 9,

    /// <summary>
    /// 已预付
    /// </summary>
    [Description("已预付")]
    PrePaid = 10,

    /// <summary>
    /// 待支付
    /// </summary>
    [Description("待支付")]
    AwaitPay = 11,

    /// <summary>
    /// 同 PrePay（已预结即结账中，可打预结单）
    /// </summary>
    [Description("预结")]
    Settling = PrePay,

    /// <summary>
    /// 已部分支付
    /// </summary>
    [Description("已部分支付")]
    已部分支付 = 13,

    /// <summary>
    /// 消费中
    /// </summary>
    [Description("消费中")]
    Consume = 14,

    /// <summary>
    /// 预订
    /// </summary>
    [Description("预订")]
    Reserve = 15,

    /// <summary>
    /// 已结账（99：其后的状态都视为已结束）
    /// </summary>
    [Description("已结账")]
    ClearPaid = 99,

    /// <summary>
    /// 已离台
    /// </summary>
    [Description("已离台")]
    LeftTable = 100,

    /// <summary>
    /// 已取消
    /// </summary>
    [Description("已取消")]
    Cancel = 101,

    /// <summary>
    /// 已退单
    /// </summary>
    [Description("已退单")]
    BackOrdered = 102,

    /// <summary>
    /// 同 TakeOrder
    /// </summary>
    [Description("待点单")]
    BeforeConsume = TakeOrder,

    /// <summary>
    /// 同 Dining
    /// </summary>
    [Description("就餐中")]
    Eating = Dining,

    /// <summary>
    /// 同 SnackOrdered
    /// </summary>
    [Description("快餐已下单")]
    SnackOrderd = SnackOrdered,

    /// <summary>
    /// 同 CheckBill
    /// </summary>
    [Description("已打单")]
    Billed = CheckBill,

    /// <summary>
    /// 同 PrePay
    /// </summary>
    [Description("预结")]
    PreSettled = PrePay,

    /// <summary>
    /// 同 AwaitPay
    /// </summary>
    [Description("待支付")]
    Unpaid = AwaitPay,

    /// <summary>
    /// 同 ClearPaid
    /// </summary>
    [Description("已结账")]
    Closed = ClearPaid,

    /// <summary>
    /// 同 ClearPaid
    /// </summary>
    [Description("已结账")]
    Close = ClearPaid,

    /// <summary>
    /// 同 ClearPaid
    /// </summary>
    [Description("已结账")]
    已结账 = ClearPaid,

    /// <summary>
    /// 同 ClearPaid
    /// </summary>
    [Description("已结账")]
    AlreadySettle = ClearPaid,

    /// <summary>
    /// 同 ClearPaid
    /// </summary>
    [Description("已结账")]
    Settled = ClearPaid,

    /// <summary>
    /// 同 ClearPaid
    /// </summary>
    [Description("已结账")]
    Completed = ClearPaid,

    /// <summary>
    /// 同 Cancel（作废）
    /// </summary>
    [Description("已取消")]
    Invalid = Cancel,

    /// <summary>
    /// 同 BackOrdered
    /// </summary>
    [Description("已退单")]
    Returned = BackOrdered,

    /// <summary>
    /// 同 BackOrdered
    /// </summary>
    [Description("已退单")]
    Return = BackOrdered,
}
