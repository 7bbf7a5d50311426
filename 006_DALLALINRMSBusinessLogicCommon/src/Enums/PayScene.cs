using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 支付业务场景：支付方式按场景筛选（bi_payment_pattern.pay_scene 中的编号），退款单号以场景编号开头
/// </summary>
public enum PayScene
{
    /// <summary>
    /// 餐厅消费
    /// </summary>
    [Description("餐厅消费")]
    Resturant = 1,

    /// <summary>
    /// 挂账还款
    /// </summary>
    [Description("挂账还款")]
    挂账还款 = 2,

    /// <summary>
    /// 定金退款
    /// </summary>
    [Description("定金退款")]
    定金退款季候码 = 3,
}
