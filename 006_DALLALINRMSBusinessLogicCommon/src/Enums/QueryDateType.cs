using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 订单列表按哪种时间筛选（订单页的日期类型下拉：1 下单时间、2 结账时间、3 营业日期）
/// </summary>
public enum QueryDateType
{
    /// <summary>
    /// 下单（开台）时间
    /// </summary>
    [Description("下单时间")]
    OpenTableTime = 1,

    /// <summary>
    /// 结账时间
    /// </summary>
    [Description("结账时间")]
    BillTime = 2,

    /// <summary>
    /// 营业日期
    /// </summary>
    [Description("营业日期")]
    BusinessTime = 3,
}
