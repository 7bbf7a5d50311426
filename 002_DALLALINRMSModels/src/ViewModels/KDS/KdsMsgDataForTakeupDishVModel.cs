using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.KDS;

/// <summary>
/// KDS payload for a take-up; when takeUpType is 1, dishTypeIds and dishTypeNames list the areas,
/// and when it is 0 the dish fields apply.
/// </summary>
public class KdsMsgDataForTakeupDishVModel
{
    /// <summary>
    /// Table for the take-up.
    /// </summary>
    public string tableName { set; get; }
    /// <summary>
    /// 催菜类型
    /// <para>0-菜品催菜</para>
    /// <para>1-区域催菜</para>
    /// </summary>
    public int takeUpType { get; set; }
    /// <summary>
    /// 区域ID列表
    /// </summary>
    public List<long> dishTypeIds { get; set; }
    /// <summary>
    /// 区域名称列表
    /// </summary>
    public List<string> dishTypeNames { get; set; }
    /// <summary>
    /// 菜品ID
    /// </summary>
    public long dishId { get; set; }
    /// <summary>
    /// 菜品名称
    /// </summary>
    public string dishName { get; set; }
    /// <summary>
    /// Ordered dish line id for a dish take-up.
    /// </summary>
    public long orderDishId { get; set; }
}
