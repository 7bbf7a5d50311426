namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 菜品某规格当前的售卖信息（售价、能否售卖及不能售卖的说明）
/// </summary>
public class DishSpecSaleResult
{
    /// <summary>
    /// 规格
    /// </summary>
    public DishSpecModel Spec { get; set; }

    /// <summary>
    /// 售价
    /// </summary>
    public decimal SalePrice { get; set; }

    /// <summary>
    /// 当前能否售卖（不在售卖时段时为 false，点菜需确认）
    /// </summary>
    public bool CanSale { get; set; } = true;

    /// <summary>
    /// 不能售卖的说明（标签, 内容），如售卖时段
    /// </summary>
    public List<Tuple<string, string>> DisabledSaleDesc { get; set; } = new List<Tuple<string, string>>();
}
