using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;

/// <summary>
/// 快餐点菜页功能按钮类型
/// </summary>
public enum SnackOrderDishFuncType
{
    /// <summary>
    /// 无
    /// </summary>
    [Description("无")]
    None = 0,

    /// <summary>
    /// 多选
    /// </summary>
    [Description("多选")]
    TogleMultiSelect = 1,

    /// <summary>
    /// 删除
    /// </summary>
    [Description("删除")]
    Delete = 2,

    /// <summary>
    /// 退菜
    /// </summary>
    [Description("退菜")]
    Return = 3,

    /// <summary>
    /// 换规格
    /// </summary>
    [Description("换规格")]
    ChangeSpec = 4,

    /// <summary>
    /// 加料做法
    /// </summary>
    [Description("加料做法")]
    FeedingAndCooking = 5,

    /// <summary>
    /// 单品备注
    /// </summary>
    [Description("单品备注")]
    ItemRemark = 6,

    /// <summary>
    /// 改价
    /// </summary>
    [Description("改价")]
    ChangeItemPrice = 7,

    /// <summary>
    /// 打包
    /// </summary>
    [Description("打包")]
    SetItemTakeOut = 8,

    /// <summary>
    /// 单品折扣/减免
    /// </summary>
    [Description("单品折扣/减免")]
    ItemDiscountOrReduce = 9,

    /// <summary>
    /// 赠送
    /// </summary>
    [Description("赠送")]
    JustGift = 10,

    /// <summary>
    /// 拆菜
    /// </summary>
    [Description("拆菜")]
    SplitOrderItem = 11,

    /// <summary>
    /// 整单备注
    /// </summary>
    [Description("整单备注")]
    OrderRemark = 12,

    /// <summary>
    /// 挂单
    /// </summary>
    [Description("挂单")]
    HangBill = 13,

    /// <summary>
    /// 提成人
    /// </summary>
    [Description("提成人")]
    CommissionStaff = 14,

    /// <summary>
    /// 押金
    /// </summary>
    [Description("押金")]
    PrepareAmount = 15,

    /// <summary>
    /// 多份点菜
    /// </summary>
    [Description("多份点菜")]
    OrderMutilDish = 16,

    /// <summary>
    /// 加急
    /// </summary>
    [Description("加急")]
    IsUrgent = 17,

    /// <summary>
    /// 未用
    /// </summary>
    [Description("未用")]
    未用_占位容错 = 18,

    /// <summary>
    /// 自定义关闭（不参与按钮排序）
    /// </summary>
    [Description("自定义关闭")]
    SnackOrderFuncCustomClosed = 19,
}
