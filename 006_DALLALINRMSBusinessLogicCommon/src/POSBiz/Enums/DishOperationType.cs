using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;

/// <summary>
/// 菜品操作类型
/// </summary>
public enum DishOperationType
{
    /// <summary>
    /// 加菜
    /// </summary>
    [Description("加菜")]
    AddDish = 1,

    /// <summary>
    /// 合并菜品
    /// </summary>
    [Description("合并菜品")]
    MergeDish = 2,

    /// <summary>
    /// 退菜
    /// </summary>
    [Description("退菜")]
    ReturnOrder = 3,

    /// <summary>
    /// 取消退菜
    /// </summary>
    [Description("取消退菜")]
    CancelReturnOrder = 4,

    /// <summary>
    /// 单品手动折扣
    /// </summary>
    [Description("单品手动折扣")]
    ManualOrderItemDiscount = 5,

    /// <summary>
    /// 赠菜
    /// </summary>
    [Description("赠菜")]
    ManualOrderItemPresent = 6,

    /// <summary>
    /// 取消赠菜
    /// </summary>
    [Description("取消赠菜")]
    CancelPresentOrderItem = 7,

    /// <summary>
    /// 取消单品折扣
    /// </summary>
    [Description("取消单品折扣")]
    CancelItemManualDiscount = 8,

    /// <summary>
    /// 取消单品减价
    /// </summary>
    [Description("取消单品减价")]
    CancelItemManualReduce = 9,

    /// <summary>
    /// 改价
    /// </summary>
    [Description("改价")]
    ChangeDishPrice = 10,

    /// <summary>
    /// 核对加菜
    /// </summary>
    [Description("核对加菜")]
    CheckAddedItems = 11,

    /// <summary>
    /// 核对菜品
    /// </summary>
    [Description("核对菜品")]
    CheckDishes = 12,

    /// <summary>
    /// 同步菜品
    /// </summary>
    [Description("同步菜品")]
    SyncDishes = 13,

    /// <summary>
    /// 打包
    /// </summary>
    [Description("打包")]
    PackingBox = 14,

    /// <summary>
    /// 划菜
    /// </summary>
    [Description("划菜")]
    CrossDish = 15,

    /// <summary>
    /// 锁定菜品
    /// </summary>
    [Description("锁定菜品")]
    LockDishes = 16,

    /// <summary>
    /// 补打
    /// </summary>
    [Description("补打")]
    RepairPrintOrderItem = 17,

    /// <summary>
    /// 取消套餐菜
    /// </summary>
    [Description("取消套餐菜")]
    CancelSuitMenuOrderItem = 18,

    /// <summary>
    /// 拆分菜品
    /// </summary>
    [Description("拆分菜品")]
    SplitDish = 19,

    /// <summary>
    /// 复制菜品
    /// </summary>
    [Description("复制菜品")]
    CopyDish = 20,

    /// <summary>
    /// 修改提成人
    /// </summary>
    [Description("修改提成人")]
    ChangeDishCommissionStaff = 21,

    /// <summary>
    /// 转菜
    /// </summary>
    [Description("转菜")]
    MoveDish = 22,

    /// <summary>
    /// 修改称重
    /// </summary>
    [Description("修改称重")]
    EditOrderedDishWeight = 23,

    /// <summary>
    /// 留言
    /// </summary>
    [Description("留言")]
    Message = 24,

    /// <summary>
    /// 备注
    /// </summary>
    [Description("备注")]
    Remark = 25,

    /// <summary>
    /// 赠送
    /// </summary>
    [Description("赠送")]
    Gift = 26,

    /// <summary>
    /// 有偿退菜
    /// </summary>
    [Description("有偿退菜")]
    有偿退菜 = 27,

    /// <summary>
    /// 设为已上
    /// </summary>
    [Description("设为已上")]
    设为已上 = 28,

    /// <summary>
    /// 取消已上
    /// </summary>
    [Description("取消已上")]
    取消已上 = 29,

    /// <summary>
    /// 催菜
    /// </summary>
    [Description("催菜")]
    催菜 = 30,
}
