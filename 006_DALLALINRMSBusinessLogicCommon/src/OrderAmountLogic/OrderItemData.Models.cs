using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

public partial class OrderItemData
{
    /// <summary>
    /// 所属订单的主键（OrderId）
    /// </summary>
    [JsonIgnore]
    public string OrderPkey => OrderId.ToString();

    /// <summary>
    /// 是否仍在购物车（未下单）：false 为已下单
    /// </summary>
    [JsonIgnore]
    public bool Sold => IsShopCart;

    /// <summary>
    /// 下单终端Id（pos_order_dish.terminal_id）；为 0 时不写回
    /// </summary>
    public long TerminalId { get; set; }

    /// <summary>
    /// 创建人Id（pos_order_dish.created_by）；为 0 时不写回，新菜品由保存时的操作员填写
    /// </summary>
    public long CreatedBy { get; set; }

    /// <summary>
    /// 终端Id为 0 时不参与序列化（不覆盖已保存的值）
    /// </summary>
    public bool ShouldSerializeTerminalId() => TerminalId != 0;

    /// <summary>
    /// 创建人Id为 0 时不参与序列化（不覆盖已保存的值）
    /// </summary>
    public bool ShouldSerializeCreatedBy() => CreatedBy != 0;
}
