using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 支付业务场景：支付方式按场景筛选（bi_payment_pattern.pay_scene 中的编号，多个以逗号分隔：100 餐厅消费，110 会员充值，120 挂账还款，130 定金），退款单号以场景编号开头
/// </summary>
public enum PayScene
{
    /// <summary>
    /// 餐厅消费
    /// </summary>
    [Description("餐厅消费")]
    Resturant = 100,

    /// <summary>
    /// 挂账还款
    /// </summary>
    [Description("挂账还款")]
    挂账还款 = 120,

    /// <summary>
    /// 定金（收取与退款）
    /// </summary>
    [Description("定金")]
    定金退款季候码 = 130,
}
