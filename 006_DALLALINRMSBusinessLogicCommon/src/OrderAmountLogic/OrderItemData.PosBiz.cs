/*
 * Extends the order item with display helpers and two order-position fields. The cook and feeding
 * amount views build a new object from the row's own totals on every read. They are marked
 * JsonIgnore, so they never reach JSON. SortIndex and CreatedOn are written only once they hold a
 * value, through the conditional ShouldSerialize methods.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

public partial class OrderItemData
{
    /// <summary>
    /// 做法行的加价金额（本行的原价与实收合计）
    /// </summary>
    [JsonIgnore]
    public OrderItemAmountVModel CookAmountVm => new OrderItemAmountVModel { OriginAmount = TotalOriginAmount, ActualAmount = TotalActualAmount };

    /// <summary>
    /// 加料行的金额（本行的原价与实收合计）
    /// </summary>
    [JsonIgnore]
    public OrderItemAmountVModel FeedingAmountVm => new OrderItemAmountVModel { OriginAmount = TotalOriginAmount, ActualAmount = TotalActualAmount };

    /// <summary>
    /// 做法与加料的描述：做法名称在前，加料为“名称x数量”（数量为 1 时只写名称），以逗号分隔；都没有时为空
    /// </summary>
    public string GetFeedingOrCookingDesc()
    {
        var parts = new List<string>();
        // Removed rows are skipped, and a null list counts as empty, so the result is an empty
        // string when neither list has live rows.
        parts.AddRange((CookItems ?? new List<OrderItemData>()).Where(t => !t.IsRemoved).Select(t => t.ItemName));
        // Example: a feeding named Egg with ItemNum 2.5 gives Eggx2.5, with 2 gives Eggx2, and
        // with 1 just Egg; the 0.## format drops trailing zeros. Blank names are filtered out
        // before joining.
        parts.AddRange((FeedItems ?? new List<OrderItemData>()).Where(t => !t.IsRemoved)
            .Select(t => t.ItemNum == 1 ? t.ItemName : $"{t.ItemName}x{t.ItemNum:0.##}"));
        return string.Join(",", parts.Where(t => !string.IsNullOrWhiteSpace(t)));
    }

    /// <summary>
    /// 下单顺序（pos_order_dish.sort_index，保存新菜品时按下单顺序填写）；为 0 时不写回
    /// </summary>
    public int SortIndex { get; set; }

    /// <summary>
    /// 下单时间（pos_order_dish.created_on）；未保存的菜品为默认值，不写回
    /// </summary>
    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// 下单顺序为 0 时不参与序列化（不覆盖已保存的值）
    /// </summary>
    public bool ShouldSerializeSortIndex() => SortIndex != 0;

    /// <summary>
    /// 下单时间未设置时不参与序列化（不覆盖已保存的值）
    /// </summary>
    public bool ShouldSerializeCreatedOn() => CreatedOn != default;
}
