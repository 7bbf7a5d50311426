using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 沽清日志的操作类型（pos_dish_sale_out_log.operation_type）
/// </summary>
public enum DishSaleoutLogOperationType
{
    /// <summary>
    /// 修改售罄数量
    /// </summary>
    [Description("修改售罄数量")]
    ChangeNum = -2,

    /// <summary>
    /// 修改启停状态
    /// </summary>
    [Description("修改启停状态")]
    ChangeStatus = -1,

    /// <summary>
    /// 增加
    /// </summary>
    [Description("增加")]
    Add = 1,
}
