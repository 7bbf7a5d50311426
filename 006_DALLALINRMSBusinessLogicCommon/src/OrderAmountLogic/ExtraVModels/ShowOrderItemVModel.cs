/*
 * Display wrapper around one main dish entry. Setting Item records it as FirstOriginItem and
 * rebuilds Items as the entry plus its direct sub entries. OriginItems is the main entry alone
 * unless a list of merged rows is assigned. Most properties read FirstOriginItem directly, so an
 * instance made with the parameterless constructor throws on them until Item is set.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 显示用的菜品行（主菜品与其子菜、做法、加料）
/// </summary>
public partial class ShowOrderItemVModel
{
    /// <summary>
    /// 由主菜品生成
    /// </summary>
    public ShowOrderItemVModel(OrderItemData item)
    {
        // Goes through the Item setter, so Items is built here.
        Item = item;
    }

    /// <summary>
    /// 空行，由 Item 赋主菜品
    /// </summary>
    public ShowOrderItemVModel()
    {
    }

    /// <summary>
    /// An assigned Id overrides the derived one.
    /// </summary>
    private string _id;
    /// <summary>
    /// When rows are merged, the quantity and amount properties still reflect FirstOriginItem only.
    /// </summary>
    private List<OrderItemData> _originItems;

    /// <summary>
    /// 菜品组标识（没有时为条目标识）
    /// </summary>
    public string Id
    {
        // Derived from GroupUniFlag, falling back to Guid when the flag is empty.
        get => _id ?? (string.IsNullOrEmpty(FirstOriginItem.GroupUniFlag) ? FirstOriginItem.Guid : FirstOriginItem.GroupUniFlag);
        set => _id = value;
    }

    /// <summary>
    /// 唯一键（没有时为条目标识）
    /// </summary>
    public string UniKey => string.IsNullOrEmpty(FirstOriginItem.UniqueKey) ? FirstOriginItem.Guid : FirstOriginItem.UniqueKey;

    /// <summary>
    /// 主菜品
    /// </summary>
    public OrderItemData FirstOriginItem { get; private set; }

    /// <summary>
    /// 主菜品（同 FirstOriginItem）
    /// </summary>
    public OrderItemData Item
    {
        get => FirstOriginItem;
        set
        {
            FirstOriginItem = value;
            // Items is replaced, not appended, on every set; setting null leaves it empty.
            Items = new List<OrderItemData>();
            if (value != null)
            {
                Items.Add(value);
                // Only one level deep: the sub entries of sub entries are not included.
                Items.AddRange(value.AllSubItems());
            }
        }
    }

    /// <summary>
    /// 主菜品与其子菜、做法、加料
    /// </summary>
    public List<OrderItemData> Items { get; private set; } = new List<OrderItemData>();

    /// <summary>
    /// 合并显示的原始菜品行（未合并时只有主菜品）
    /// </summary>
    public List<OrderItemData> OriginItems
    {
        // When unset, each read returns a new list, so items added to it are lost.
        get => _originItems ?? (FirstOriginItem == null ? new List<OrderItemData>() : new List<OrderItemData> { FirstOriginItem });
        set => _originItems = value;
    }

    /// <summary>
    /// 是否由多行合并显示
    /// </summary>
    public bool IsMerge => OriginItems.Count > 1;

    /// <summary>
    /// 套餐子菜行
    /// </summary>
    public List<ShowOrderItemVModel> PackageChildItems => (FirstOriginItem?.ChildItems ?? new List<OrderItemData>())
        .Where(t => t.PackageFlag == OrderDishPackageFlag.PackageItem).Select(t => new ShowOrderItemVModel(t)).ToList();

    /// <summary>
    /// 一品多吃子菜行
    /// </summary>
    public List<ShowOrderItemVModel> MutilChildItems => (FirstOriginItem?.ChildItems ?? new List<OrderItemData>())
        .Where(t => t.MultiFlag == OrderDishMultiFlag.MultiItem).Select(t => new ShowOrderItemVModel(t)).ToList();

    /// <summary>
    /// 名称
    /// </summary>
    public string ItemName => FirstOriginItem.ItemName;

    /// <summary>
    /// 数量
    /// </summary>
    public decimal ItemNum => FirstOriginItem.ItemNum;

    /// <summary>
    /// 原价合计
    /// </summary>
    public decimal TotalOriginAmount => FirstOriginItem.TotalOriginAmount;

    /// <summary>
    /// 应收合计
    /// </summary>
    public decimal TotalActualAmount => FirstOriginItem.TotalActualAmount;

    /// <summary>
    /// 是否在购物车（未下单）
    /// </summary>
    public bool IsShopCart => FirstOriginItem.IsShopCart;
}
