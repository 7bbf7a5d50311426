using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 菜品必选做法/加料的要求（pos_order_dish.dish_must_request_extra）
/// </summary>
public class DishMustRequestExtraVModel
{
    /// <summary>
    /// 各做法类别的选择数量要求
    /// </summary>
    public List<DishMustRequestDetailVModel> MustRequestTypes { get; set; } = new List<DishMustRequestDetailVModel>();
}

/// <summary>
/// 一个做法类别的选择数量要求
/// </summary>
public class DishMustRequestDetailVModel
{
    /// <summary>
    /// 做法类别Id
    /// </summary>
    public long TypeId { get; set; }

    /// <summary>
    /// 做法或加料
    /// </summary>
    public RomRequestType Type { get; set; }

    /// <summary>
    /// 最少选择数
    /// </summary>
    public int MinNum { get; set; }

    /// <summary>
    /// 最多选择数
    /// </summary>
    public int MaxNum { get; set; }
}
