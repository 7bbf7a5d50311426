using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 点菜用菜品：菜品、所属类别及其规格价格
/// </summary>
public class DishPriceModel
{
    /// <summary>
    /// 菜品
    /// </summary>
    public DishModel Dish { get; set; }

    /// <summary>
    /// 菜品类别
    /// </summary>
    public DishTypeModel DishType { get; set; }

    /// <summary>
    /// 规格（价格）列表
    /// </summary>
    public List<DishSpecModel> Specs { get; set; } = new List<DishSpecModel>();

    /// <summary>
    /// 各规格的售卖信息（加载菜品时按售卖时段算出；没有的规格按原价可售）
    /// </summary>
    public List<DishSpecSaleResult> SpecSaleInfos { get; set; } = new List<DishSpecSaleResult>();

    /// <summary>
    /// 默认规格的售卖信息（加载菜品时设置，未设置时为空）
    /// </summary>
    public DishSpecSaleResult DefaultSpecSaleInfo { get; set; }

    /// <summary>
    /// 加载时的售卖时段状态
    /// </summary>
    public DishPriceModelInitSaleStatus InitSaleStatus { get; set; }

    /// <summary>
    /// 菜品参与的促销活动
    /// </summary>
    public List<DishPromoActivityVModel> PromoActivites { get; set; }

    /// <summary>
    /// 取某规格的售卖信息：有加载时算出的信息用它，否则按规格原价可售
    /// </summary>
    /// <param name="spec">规格</param>
    public DishSpecSaleResult GetSaleInfo(DishSpecModel spec)
    {
        if (spec == null)
        {
            return new DishSpecSaleResult { CanSale = false };
        }
        var info = SpecSaleInfos?.FirstOrDefault(t => t.Spec != null && t.Spec.SpecId == spec.SpecId);
        return info ?? new DishSpecSaleResult { Spec = spec, SalePrice = spec.OriginPrice, CanSale = true };
    }
}
