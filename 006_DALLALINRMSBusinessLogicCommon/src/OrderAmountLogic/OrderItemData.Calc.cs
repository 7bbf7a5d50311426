/*
 * Extends a dish entry with production flags and json extra fields. Each extra field has a view
 * model parsed lazily and cached, plus a Refresh method that sets the cache and the text together;
 * assigning the text directly after a read leaves the stale cache. AllSubItems lists the direct
 * sub entries. RefreshAmount recursively computes origin, sale and receivable amounts for the
 * entry and everything under it.
 */
using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 菜品的金额计算与扩展信息
/// </summary>
public partial class OrderItemData
{
    #region 出品状态

    /// <summary>
    /// 是否已起菜（叫起的菜品已通知出品）：1 是
    /// </summary>
    public int IsCallUp { get; set; }

    /// <summary>
    /// 是否已划菜：1 是
    /// </summary>
    public int IsCrossed { get; set; }

    #endregion

    #region 扩展信息（json 字段与其视图模型）

    /// <summary>
    /// 业务扩展信息（json）
    /// </summary>
    public string BizExtra { get; set; }

    /// <summary>
    /// 价格扩展信息（json）
    /// </summary>
    public string PriceItemExtra { get; set; }

    /// <summary>
    /// 套餐信息（json）
    /// </summary>
    public string PackageExtra { get; set; }

    /// <summary>
    /// 做法类别Id（做法、加料条目）
    /// </summary>
    public long RequestTypeId { get; set; }

    /// <summary>
    /// 必选做法要求（json）
    /// </summary>
    public string DishMustRequestExtra { get; set; }

    /// <summary>
    /// 必选做法要求；没有要求时为 null
    /// </summary>
    [JsonIgnore]
    public DishMustRequestExtraVModel MustRequestExtraVm => string.IsNullOrWhiteSpace(DishMustRequestExtra) ? null : (_mustRequestExtraVm ??= Parse<DishMustRequestExtraVModel>(DishMustRequestExtra));

    /// <summary>
    /// The getter checks the text first, so clearing DishMustRequestExtra yields null even when a
    /// cache exists.
    /// </summary>
    private DishMustRequestExtraVModel _mustRequestExtraVm;

    /// <summary>
    /// 更新必选做法要求（null 为没有要求）
    /// </summary>
    public void RefreshMustRequestExtra(DishMustRequestExtraVModel extraVm)
    {
        _mustRequestExtraVm = extraVm;
        DishMustRequestExtra = extraVm == null ? null : JsonConvert.SerializeObject(extraVm);
    }

    /// <summary>
    /// 改价记录（json）
    /// </summary>
    public string ChangePriceExtra { get; set; }

    /// <summary>
    /// 是否改过价：1 是
    /// </summary>
    public int IsChangePrice { get; set; }

    /// <summary>
    /// 改价记录；没有改价时为 null
    /// </summary>
    [JsonIgnore]
    public ChangePriceExtraVModel ChangePriceExtraVm => string.IsNullOrWhiteSpace(ChangePriceExtra) ? null : (_changePriceExtraVm ??= Parse<ChangePriceExtraVModel>(ChangePriceExtra));

    private ChangePriceExtraVModel _changePriceExtraVm;

    /// <summary>
    /// 改价：售价与原价改为新价格，记录改价信息
    /// </summary>
    public void RefreshChangePriceExtra(ChangePriceExtraVModel extraVm)
    {
        _changePriceExtraVm = extraVm;
        ChangePriceExtra = extraVm == null ? null : JsonConvert.SerializeObject(extraVm);
        // A null record clears only the json; IsChangePrice and the prices stay as they were.
        if (extraVm == null) return;
        IsChangePrice = 1;
        // The manual flag stops RefreshAmount from refilling a zero ItemPrice from the origin
        // price.
        IsManualUpdateDishPrice = true;
        // Both prices take LastPrice. For example, LastPrice 25 with ItemNum 2 later gives an
        // origin amount of 50.
        ItemPrice = extraVm.LastPrice;
        ItemOriginPrice = extraVm.LastPrice;
    }

    /// <summary>
    /// 业务扩展信息
    /// </summary>
    [JsonIgnore]
    public OrderItemBizExtraVModel BizExtraVm => _bizExtraVm ??= Parse<OrderItemBizExtraVModel>(BizExtra);

    /// <summary>
    /// Never null: blank or bad text gives an empty model. It is cached but not written back to
    /// BizExtra.
    /// </summary>
    private OrderItemBizExtraVModel _bizExtraVm;

    /// <summary>
    /// 菜品类别扩展信息
    /// </summary>
    [JsonIgnore]
    public ItemTypeExtraVModel ItemTypeExtraVm => _itemTypeExtraVm ??= Parse<ItemTypeExtraVModel>(ItemTypeExtra);

    private ItemTypeExtraVModel _itemTypeExtraVm;

    /// <summary>
    /// 价格扩展信息
    /// </summary>
    [JsonIgnore]
    public PriceItemExtraVModel PriceItemExtraVm => _priceItemExtraVm ??= Parse<PriceItemExtraVModel>(PriceItemExtra);

    private PriceItemExtraVModel _priceItemExtraVm;

    /// <summary>
    /// 套餐信息；不是套餐时为 null
    /// </summary>
    [JsonIgnore]
    public PosPackageInfoVModel PosPackageInfo => string.IsNullOrWhiteSpace(PackageExtra) ? null : (_posPackageInfo ??= Parse<PosPackageInfoVModel>(PackageExtra));

    /// <summary>
    /// Null whenever PackageExtra is blank, even if a parsed value was cached before.
    /// </summary>
    private PosPackageInfoVModel _posPackageInfo;

    /// <summary>
    /// 更新业务扩展信息
    /// </summary>
    public void RefreshBizExtra(OrderItemBizExtraVModel extraVm)
    {
        _bizExtraVm = extraVm;
        BizExtra = extraVm == null ? null : JsonConvert.SerializeObject(extraVm);
    }

    /// <summary>
    /// 更新菜品类别扩展信息
    /// </summary>
    public void RefreshItemTypeExtra(ItemTypeExtraVModel extraVm)
    {
        _itemTypeExtraVm = extraVm;
        ItemTypeExtra = extraVm == null ? null : JsonConvert.SerializeObject(extraVm);
    }

    /// <summary>
    /// 更新价格扩展信息
    /// </summary>
    public void RefreshPriceItemExtra(PriceItemExtraVModel extraVm)
    {
        _priceItemExtraVm = extraVm;
        PriceItemExtra = extraVm == null ? null : JsonConvert.SerializeObject(extraVm);
    }

    /// <summary>
    /// 更新套餐信息
    /// </summary>
    public void RefreshPackageInfo(PosPackageInfoVModel packageInfo)
    {
        _posPackageInfo = packageInfo;
        PackageExtra = packageInfo == null ? null : JsonConvert.SerializeObject(packageInfo);
    }

    /// <summary>
    /// Shared by the lazy getters. Blank text, json null and malformed json all give a new empty T;
    /// only JsonException is caught.
    /// </summary>
    private static T Parse<T>(string json) where T : new()
    {
        if (string.IsNullOrWhiteSpace(json)) return new T();
        try
        {
            return JsonConvert.DeserializeObject<T>(json) ?? new T();
        }
        catch (JsonException)
        {
            return new T();
        }
    }

    #endregion

    #region 金额

    /// <summary>
    /// 子菜、做法、加料、餐盒
    /// </summary>
    public IEnumerable<OrderItemData> AllSubItems()
    {
        // Order: child, cook, feed, then box entries. Null lists are skipped, and only direct sub
        // entries are yielded.
        foreach (var t in ChildItems ?? new List<OrderItemData>()) yield return t;
        foreach (var t in CookItems ?? new List<OrderItemData>()) yield return t;
        foreach (var t in FeedItems ?? new List<OrderItemData>()) yield return t;
        foreach (var t in BoxItems ?? new List<OrderItemData>()) yield return t;
    }

    /// <summary>
    /// 计算本菜品及其子菜、做法、加料的金额：
    /// 原价金额 = 原价 × 数量；售价金额 = 售价 × 数量；应收 = 售价金额 × 折扣(百分比, 0 视为 100)；
    /// 赠送的应收为 0；退菜的各金额为 0；合计 = 本身 + 子项合计。
    /// </summary>
    public void RefreshAmount()
    {
        // Fills whichever price is missing from the other. For example, origin 0 with price 12
        // makes origin 12. A manually set zero price stays zero.
        if (ItemOriginPrice == 0 && ItemPrice != 0) ItemOriginPrice = ItemPrice;
        if (ItemPrice == 0 && ItemOriginPrice != 0 && !IsManualUpdateDishPrice) ItemPrice = ItemOriginPrice;
        Quantity = ItemNum;
        // Promo amount is reset on every refresh.
        ItemPromoAmount = 0;

        decimal subOrigin = 0, subActual = 0;
        foreach (var sub in AllSubItems())
        {
            // Sub entries are refreshed first; returned ones are skipped in the sums.
            sub.RefreshAmount();
            if (sub.IsReturn == 1) continue;
            subOrigin += sub.TotalOriginAmount;
            subActual += sub.TotalActualAmount;
        }

        // A returned entry zeroes its own amounts after its sub entries have already been
        // refreshed.
        if (IsReturn == 1)
        {
            ItemAmount = ItemOriginAmount = ItemActualAmount = 0;
            TotalOriginAmount = TotalActualAmount = 0;
            return;
        }

        // Discount is a percentage, and 0 means none. For example, price 30, ItemNum 2 and
        // Discount 80 give an ItemAmount of 60 and an ItemActualAmount of 48.
        decimal rate = Discount == 0 ? 100m : Discount;
        ItemOriginAmount = ConsumptionLogic.Round(ItemOriginPrice * ItemNum);
        ItemAmount = ConsumptionLogic.Round(ItemPrice * ItemNum);
        ItemActualAmount = FreeType != 0 ? 0 : ConsumptionLogic.Round(ItemAmount * rate / 100m);
        TotalOriginAmount = ItemOriginAmount + subOrigin;
        // A gifted entry also zeroes the receivable of its sub entries in the total, while the
        // origin total still includes them.
        TotalActualAmount = FreeType != 0 ? 0 : ItemActualAmount + subActual;
    }

    #endregion
}

/// <summary>
/// 菜品业务扩展信息
/// </summary>
public class OrderItemBizExtraVModel
{
    /// <summary>
    /// 称重单位
    /// </summary>
    public string WeighUnit { get; set; }

    /// <summary>
    /// 设备称重单位
    /// </summary>
    public string DeviceWeightUnit { get; set; }

    /// <summary>
    /// 包装重量
    /// </summary>
    public decimal PackageWeight { get; set; }

    /// <summary>
    /// 树形父级条目Id
    /// </summary>
    public string TreeParentItemId { get; set; }

    /// <summary>
    /// 是否称重托盘菜品
    /// </summary>
    public bool IsWeightTrayItem { get; set; }

    /// <summary>
    /// 智盘标签Uid
    /// </summary>
    public string ZhiPanTagUid { get; set; }

    /// <summary>
    /// 是否来自电子秤
    /// </summary>
    public bool FromElecScale { get; set; }

    /// <summary>
    /// 点菜时选择的赠送原因Id（大于 0 表示加入购物车时赠送）
    /// </summary>
    public long GiftReasonId { get; set; }

    /// <summary>
    /// 点菜时选择的赠送原因
    /// </summary>
    public string GiftReasonName { get; set; }
}

/// <summary>
/// 菜品类别扩展信息
/// </summary>
public class ItemTypeExtraVModel
{
    /// <summary>
    /// 大类Id
    /// </summary>
    public long BigDishTypeId { get; set; }

    /// <summary>
    /// 大类名称
    /// </summary>
    public string BigDishTypeName { get; set; }

    /// <summary>
    /// 小类Id
    /// </summary>
    public long SmallDishTypeId { get; set; }

    /// <summary>
    /// 小类名称
    /// </summary>
    public string SmallDishTypeName { get; set; }
}

/// <summary>
/// 价格扩展信息
/// </summary>
public class PriceItemExtraVModel
{
    /// <summary>
    /// 加减数量的步长
    /// </summary>
    public decimal StepNum { get; set; } = 1;
}

/// <summary>
/// 套餐信息
/// </summary>
public class PosPackageInfoVModel
{
    /// <summary>
    /// 套餐Id
    /// </summary>
    public string ProPackId { get; set; }

    /// <summary>
    /// 套餐菜品数
    /// </summary>
    public int ItemCount { get; set; }
}
