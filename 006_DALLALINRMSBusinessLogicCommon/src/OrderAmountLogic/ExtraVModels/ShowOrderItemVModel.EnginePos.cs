/*
 * Builds display rows for the main dish's box, cook, feed and cohere child entries from
 * FirstOriginItem's lists. Each access creates new row objects, so nothing is cached or shared
 * between calls.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

public partial class ShowOrderItemVModel
{

    /// <summary>
    /// 合并显示的各原始菜品行的菜品组标识（按原始行顺序）
    /// </summary>
    public List<string> GroupUniKeys => OriginItems.Select(t => t.GroupUniFlag).ToList();

    /// <summary>
    /// 餐盒（显示行）
    /// </summary>
    public List<ShowOrderItemVModel> BoxItems => ToShowItems(FirstOriginItem?.BoxItems);

    /// <summary>
    /// 做法（显示行）
    /// </summary>
    public List<ShowOrderItemVModel> CookItems => ToShowItems(FirstOriginItem?.CookItems);

    /// <summary>
    /// 加料（显示行）
    /// </summary>
    public List<ShowOrderItemVModel> FeedItems => ToShowItems(FirstOriginItem?.FeedItems);

    /// <summary>
    /// 拼菜子菜（子项中拼菜标记为子菜的）
    /// </summary>
    public List<ShowOrderItemVModel> CohereChildItems => (FirstOriginItem?.ChildItems ?? new List<OrderItemData>())
        .Where(t => t.CohereFlag == OrderDishCohereFlag.CohereItem).Select(t => new ShowOrderItemVModel(t)).ToList();

    /// <summary>
    /// Removed entries are dropped for box, cook and feed rows; CohereChildItems applies no such
    /// filter.
    /// </summary>
    private static List<ShowOrderItemVModel> ToShowItems(List<OrderItemData> items)
    {
        return (items ?? new List<OrderItemData>()).Where(t => !t.IsRemoved).Select(t => new ShowOrderItemVModel(t)).ToList();
    }
}
