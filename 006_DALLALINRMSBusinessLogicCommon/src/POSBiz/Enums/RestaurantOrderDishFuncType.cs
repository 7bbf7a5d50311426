using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;

/// <summary>
/// 正餐点菜页功能按钮类型
/// </summary>
public enum RestaurantOrderDishFuncType
{
    /// <summary>
    /// 无
    /// </summary>
    [Description("无")]
    None = 0,

    /// <summary>
    /// 关闭
    /// </summary>
    [Description("关闭")]
    CloseOrderPage = 1,

    /// <summary>
    /// 撤单
    /// </summary>
    [Description("撤单")]
    CancelOrder = 2,

    /// <summary>
    /// 加料做法
    /// </summary>
    [Description("加料做法")]
    SetFeedingAndCooking = 3,

    /// <summary>
    /// 删除
    /// </summary>
    [Description("删除")]
    DeleteDish = 4,

    /// <summary>
    /// 单品备注
    /// </summary>
    [Description("单品备注")]
    ChangeDishRemarks = 5,

    /// <summary>
    /// 单品折扣
    /// </summary>
    [Description("单品折扣")]
    ChangeDishDiscount = 6,

    /// <summary>
    /// 复制菜品
    /// </summary>
    [Description("复制菜品")]
    CopyDish = 7,

    /// <summary>
    /// 打包
    /// </summary>
    [Description("打包")]
    SetDishTakeout = 8,

    /// <summary>
    /// 打印消费单
    /// </summary>
    [Description("打印消费单")]
    PrintAmountBill = 9,

    /// <summary>
    /// 预览
    /// </summary>
    [Description("预览")]
    PreviewOrderInfo = 10,

    /// <summary>
    /// 押金
    /// </summary>
    [Description("押金")]
    PrepareAmount = 11,

    /// <summary>
    /// 拆菜
    /// </summary>
    [Description("拆菜")]
    SplitOrderDish = 12,

    /// <summary>
    /// 拼桌
    /// </summary>
    [Description("拼桌")]
    ShareTableOrder = 13,

    /// <summary>
    /// 分组
    /// </summary>
    [Description("分组")]
    SetDishOrderGroup = 14,

    /// <summary>
    /// 批量等叫
    /// </summary>
    [Description("批量等叫")]
    BatchCallUp = 15,

    /// <summary>
    /// 订金
    /// </summary>
    [Description("订金")]
    Deposit = 16,

    /// <summary>
    /// 操作日志
    /// </summary>
    [Description("操作日志")]
    OperationLog = 17,

    /// <summary>
    /// 改价
    /// </summary>
    [Description("改价")]
    ChangeDishPrice = 18,

    /// <summary>
    /// 整单备注
    /// </summary>
    [Description("整单备注")]
    OrderRemark = 19,

    /// <summary>
    /// 服务费
    /// </summary>
    [Description("服务费")]
    SetOrderFee = 20,

    /// <summary>
    /// 等叫
    /// </summary>
    [Description("等叫")]
    DishWaitCall = 21,

    /// <summary>
    /// 换规格
    /// </summary>
    [Description("换规格")]
    ChangeDishSpec = 22,

    /// <summary>
    /// 赠送/取消赠送
    /// </summary>
    [Description("赠送/取消赠送")]
    GiveDishOrCancelGive = 23,

    /// <summary>
    /// 锁单
    /// </summary>
    [Description("锁单")]
    LockOrder = 24,

    /// <summary>
    /// 起菜
    /// </summary>
    [Description("起菜")]
    CallUpDishItem = 25,

    /// <summary>
    /// 批量起菜品
    /// </summary>
    [Description("批量起菜品")]
    BatchCallUpDishItem = 26,

    /// <summary>
    /// 整单催菜
    /// </summary>
    [Description("整单催菜")]
    ReminderOrder = 27,

    /// <summary>
    /// 催菜
    /// </summary>
    [Description("催菜")]
    ReminderDishItem = 28,

    /// <summary>
    /// 退菜
    /// </summary>
    [Description("退菜")]
    ReturnDish = 29,

    /// <summary>
    /// 划菜
    /// </summary>
    [Description("划菜")]
    DishCross = 30,

    /// <summary>
    /// 换菜
    /// </summary>
    [Description("换菜")]
    ChangeDishOrder = 31,

    /// <summary>
    /// 多选
    /// </summary>
    [Description("多选")]
    MulDishOrder = 32,

    /// <summary>
    /// 重复点单
    /// </summary>
    [Description("重复点单")]
    RepeatOrder = 33,

    /// <summary>
    /// 加急
    /// </summary>
    [Description("加急")]
    AddIsUrgentItem = 34,

    /// <summary>
    /// 部分下单
    /// </summary>
    [Description("部分下单")]
    PartOrderDish = 35,

    /// <summary>
    /// 自由区
    /// </summary>
    [Description("自由区")]
    OrderPageFreeRange = 36,

    /// <summary>
    /// 功能顺序
    /// </summary>
    [Description("功能顺序")]
    功能顺序 = 37,

    /// <summary>
    /// 自定义关闭（不参与按钮排序）
    /// </summary>
    [Description("自定义关闭")]
    RestaurantOrderFuncCustomClosed = 38,
}
