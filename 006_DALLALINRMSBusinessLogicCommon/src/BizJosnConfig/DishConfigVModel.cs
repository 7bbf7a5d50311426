namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;

/// <summary>
/// 菜品扩展配置
/// <para>Parsed from BiDishInfo.ExtraConfigJson.</para>
/// </summary>
public class DishConfigVModel
{
    /// <summary>
    /// 是否允许单独售卖（0-否 1-是；否时只作为套餐子菜）
    /// </summary>
    public int IsAllowAloneSale { get; set; }
}
