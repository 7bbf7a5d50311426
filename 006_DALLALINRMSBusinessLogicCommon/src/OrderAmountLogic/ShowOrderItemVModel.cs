namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 显示用的菜品行（主菜品与其子菜、做法、加料）
/// </summary>
public class ShowOrderItemVModel
{
    /// <summary>
    /// 由主菜品生成
    /// </summary>
    public ShowOrderItemVModel(OrderItemData item)
    {
        FirstOriginItem = item;
        Items = new List<OrderItemData> { item };
        Items.AddRange(item.AllSubItems());
    }

    /// <summary>
    /// 菜品组标识（没有时为条目标识）
    /// </summary>
    public string Id => string.IsNullOrEmpty(FirstOriginItem.GroupUniFlag) ? FirstOriginItem.Guid : FirstOriginItem.GroupUniFlag;

    /// <summary>
    /// 唯一键（没有时为条目标识）
    /// </summary>
    public string UniKey => string.IsNullOrEmpty(FirstOriginItem.UniqueKey) ? FirstOriginItem.Guid : FirstOriginItem.UniqueKey;

    /// <summary>
    /// 主菜品
    /// </summary>
    public OrderItemData FirstOriginItem { get; }

    /// <summary>
    /// 主菜品（同 FirstOriginItem）
    /// </summary>
    public OrderItemData Item => FirstOriginItem;

    /// <summary>
    /// 主菜品与其子菜、做法、加料
    /// </summary>
    public List<OrderItemData> Items { get; }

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
