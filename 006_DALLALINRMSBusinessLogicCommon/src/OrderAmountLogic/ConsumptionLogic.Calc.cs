/*
 * Holds the amount state of a consumption (orders, pays, promos, deposits) and recomputes every
 * total. Order items, fees and payments are read through derived JsonIgnore properties that
 * rebuild their lists on each access. CalcConsumptionAmount is the one place that writes totals
 * into Consumption; factory creation calls it, and so does every method that changes items or
 * promos. DeepClone makes an independent copy for trial calculations.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;

using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单金额逻辑：菜品、费用、优惠、支付的金额计算
/// </summary>
public partial class ConsumptionLogic
{
    #region 数据

    /// <summary>
    /// 订金
    /// </summary>
    public List<ConsumptionDepositData> ConsumptionDeposits { get; set; } = new List<ConsumptionDepositData>();

    /// <summary>
    /// 登录的会员卡
    /// </summary>
    public CardDetailVModel CardInfo { get; set; }

    /// <summary>
    /// 雪花Id生成方法（服务启动时设为 SnowFlakeUtil.GetId）；未设置时用本地时间序号
    /// </summary>
    public static Func<long> GetSnowFlakeId { get; set; } = LocalId;

    /// <summary>
    /// The last id handed out by LocalId. It is shared by all instances and threads and is only
    /// touched through Interlocked.
    /// </summary>
    private static long _lastLocalId;

    /// <summary>
    /// Produces strictly increasing ids without a snowflake service.
    /// </summary>
    private static long LocalId()
    {
        while (true)
        {
            long last = Interlocked.Read(ref _lastLocalId);
            // Ticks are 100-nanosecond units, so after the fixed offset is subtracted, dividing by
            // 10 gives one step per microsecond. Taking the larger of the time value and last+1
            // keeps ids rising even if the clock stalls or goes back: with last=1000 and a time
            // value of 990, the next id is 1001.
            long next = Math.Max(last + 1, (DateTime.UtcNow.Ticks - 630822816000000000L) / 10);
            // If another thread changed the value between the read and the swap, the loop reads
            // again and retries, so no two callers get the same id.
            if (Interlocked.CompareExchange(ref _lastLocalId, next, last) == last) return next;
        }
    }

    #endregion

    #region 订单与菜品

    /// <summary>
    /// 主订单：消费单的主订单Id对应的订单，没有时取第一张
    /// </summary>
    [JsonIgnore]
    public OrderModel MainOrder
    {
        get
        {
            if (Orders == null || Orders.Count == 0) return null;
            long mainOrderId = Consumption?.MainOrderId ?? 0;
            // When MainOrderId is missing or matches no order (including when Consumption is null,
            // which gives id 0), the first order is used.
            return Orders.FirstOrDefault(t => t.Order != null && t.Order.Id == mainOrderId) ?? Orders[0];
        }
    }

    /// <summary>
    /// 是否团单（多张订单）
    /// </summary>
    [JsonIgnore]
    public bool IsGroupOrder => Orders != null && Orders.Count > 1;

    /// <summary>
    /// 全部订单的菜品（不含已移除的）
    /// </summary>
    [JsonIgnore]
    public List<OrderItemData> OrderItems => (Orders ?? new List<OrderModel>()).SelectMany(t => t.OrderItems ?? new List<OrderItemData>()).Where(t => !t.IsRemoved).ToList();

    /// <summary>
    /// 全部订单的有效费用
    /// </summary>
    [JsonIgnore]
    public List<OrderFeeData> OrderFees => (Orders ?? new List<OrderModel>()).SelectMany(t => t.OrderFees ?? new List<OrderFeeData>()).Where(t => t.StatusCode == 1).ToList();

    /// <summary>
    /// 购物车中（未下单）的菜品
    /// </summary>
    public List<OrderItemData> GetShopCartItems()
    {
        // OrderItems already leaves out removed lines, so removed cart lines never show up here.
        return OrderItems.Where(t => t.IsShopCart).ToList();
    }

    /// <summary>
    /// 清空购物车：移除未下单的菜品并重算金额
    /// </summary>
    public void ClearShopCart()
    {
        foreach (var order in Orders ?? new List<OrderModel>())
        {
            // Removes the lines from each order's own list, not from the derived OrderItems copy,
            // so the change lasts. The recalculation then drops them from the totals.
            order.OrderItems?.RemoveAll(t => t.IsShopCart);
        }
        CalcConsumptionAmount();
    }

    /// <summary>
    /// 按条目唯一标识找菜品（含子菜、做法、加料）
    /// </summary>
    public OrderItemData GetItemByGuid(string guid)
    {
        // Searches every top-level item that is not removed, depth-first, and returns the first
        // match.
        if (string.IsNullOrEmpty(guid)) return null;
        foreach (var item in OrderItems)
        {
            var found = FindItem(item, guid);
            if (found != null) return found;
        }
        return null;
    }

    private static OrderItemData FindItem(OrderItemData item, string guid)
    {
        if (item.Guid == guid) return item;
        // Recurses into whatever AllSubItems returns, so children of children are found as well.
        foreach (var child in item.AllSubItems())
        {
            var found = FindItem(child, guid);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// 显示用的菜品行：每个主菜品一行，子菜、做法、加料随其显示
    /// </summary>
    public List<ShowOrderItemVModel> GetShowItems()
    {
        // Builds one view model per top-level item; sub-items are left to ShowOrderItemVModel.
        return OrderItems.Select(t => new ShowOrderItemVModel(t)).ToList();
    }

    #endregion

    #region 金额

    /// <summary>
    /// 是否有成功的支付
    /// </summary>
    [JsonIgnore]
    public bool ExistsPay => (Pays ?? new List<ConsumptionPayVModel>()).Any(t => t.Pay != null && t.Pay.IsSuccessPay);

    /// <summary>
    /// 已收金额：成功支付的金额（支付金额为退款后余下的金额）
    /// </summary>
    [JsonIgnore]
    public decimal ReceivedAmount => (Pays ?? new List<ConsumptionPayVModel>()).Where(t => t.Pay != null && t.Pay.IsSuccessPay).Sum(t => t.Pay.PaidAmount);

    /// <summary>
    /// 应付金额（应收合计）
    /// </summary>
    [JsonIgnore]
    public decimal NeedPayAmount => Consumption?.TotalActualAmount ?? 0;

    /// <summary>
    /// 待付金额：应付减已收与支付优惠，不小于 0
    /// </summary>
    [JsonIgnore]
    public decimal TotalObligationAmount
    {
        get
        {
            // For example, with 100 due, 70 received and 10 of payment promos, 20 is still owed.
            // Overpayment is clamped to 0.
            decimal paidPromo = (Pays ?? new List<ConsumptionPayVModel>()).Where(t => t.Pay != null && t.Pay.IsSuccessPay).Sum(t => t.Pay.PaidPromoAmount);
            return Math.Max(0, NeedPayAmount - ReceivedAmount - paidPromo);
        }
    }

    /// <summary>
    /// 计算消费单金额：各菜品金额、费用、优惠、抹零、已付，结果写入消费单
    /// </summary>
    public void CalcConsumptionAmount()
    {
        // Results are written into Consumption, so it is created here if missing.
        Consumption ??= new ConsumptionData();
        var items = OrderItems;
        var promos = ConsumptionPromos ?? new List<ConsumptionPromoData>();
        foreach (var item in items)
        {
            // The item promo below is subtracted from the amounts RefreshAmount produces, so
            // RefreshAmount must run first on each pass.
            item.RefreshAmount();
            // 单品手动折扣与减免落在菜品上：从菜品实收中扣除
            if (item.IsReturn != 0) continue;
            string flag = ItemPromoFlag(item);
            // Only item-level manual promos keyed by the item's flag count here. For example, an
            // item with actual 50 and a 10 manual discount ends at 40.
            item.ItemPromoAmount = promos.Where(t => t.ItemGroupUniFlag == flag && IsItemManualPromo(t.PromoCode)).Sum(t => t.TotalPromoAmount);
            item.ItemActualAmount -= item.ItemPromoAmount;
            item.TotalActualAmount -= item.ItemPromoAmount;
        }

        var fees = OrderFees;
        // Returned items are left out of both origin and actual totals.
        decimal itemOrigin = items.Where(t => t.IsReturn == 0).Sum(t => t.TotalOriginAmount);
        decimal itemActual = items.Where(t => t.IsReturn == 0).Sum(t => t.TotalActualAmount);
        decimal serviceOrigin = fees.Sum(t => t.OriginAmount);
        decimal serviceActual = fees.Sum(t => t.ActualAmount);
        decimal roundOff = promos.Where(t => t.PromoCode == PromotionCode.PresentMaling).Sum(t => t.TotalPromoAmount);
        // Order-level promos leave out round-off, which is kept separately, and item manual
        // promos, which are already taken out of item actual amounts. Leaving them in would
        // subtract them twice.
        decimal promo = promos.Where(t => t.PromoCode != PromotionCode.PresentMaling && !IsItemManualPromo(t.PromoCode)).Sum(t => t.TotalPromoAmount);

        Consumption.ItemOriginSaleAmount = itemOrigin;
        Consumption.ItemActualAmount = itemActual;
        Consumption.ServiceOriginAmount = serviceOrigin;
        Consumption.ServiceActualAmount = serviceActual;
        Consumption.PresentAmount = items.Where(t => t.IsReturn == 0 && t.FreeType != 0).Sum(t => t.TotalOriginAmount);
        // Returned dishes are valued at origin price times quantity, rounded to cents.
        Consumption.ReturnDishAmount = items.Where(t => t.IsReturn == 1).Sum(t => Round(t.ItemOriginPrice * t.ItemNum));
        Consumption.AutoRoundoffAmount = roundOff;
        Consumption.TotalOriginAmount = itemOrigin + serviceOrigin;
        // For example, items 90 plus service 10, minus promos 5 and round-off 0.5, gives 94.5. The
        // result never goes below 0.
        Consumption.TotalActualAmount = Math.Max(0, itemActual + serviceActual - promo - roundOff);
        // 账单总优惠（含抹零，不含其它金额）
        Consumption.TotalPromoAmountExcludeOther = Consumption.TotalOriginAmount - Consumption.TotalActualAmount;
        // Origin minus actual, so this total includes item manual promos, order promos and
        // round-off.
        Consumption.TotalPromoAmount = Consumption.TotalOriginAmount - Consumption.TotalActualAmount;

        var successPays = (Pays ?? new List<ConsumptionPayVModel>()).Where(t => t.Pay != null && t.Pay.IsSuccessPay).ToList();
        Consumption.PaidAmount = successPays.Sum(t => t.Pay.PaidAmount);
        Consumption.PaidPromoAmount = successPays.Sum(t => t.Pay.PaidPromoAmount);
        // 退款的支付按未退部分计收入（全额退款的支付不计收入）
        Consumption.TotalIncomeAmount = successPays.Sum(t => t.Pay.PaidAmount + t.Pay.RefundAmount == 0 ? t.Pay.PaidIncomeAmount : Round(t.Pay.PaidIncomeAmount * t.Pay.PaidAmount / (t.Pay.PaidAmount + t.Pay.RefundAmount)));
    }

    /// <summary>
    /// 金额保留两位小数（四舍五入）
    /// </summary>
    public static decimal Round(decimal amount)
    {
        // Rounds midpoints away from zero: 2.345 becomes 2.35 and -2.345 becomes -2.35.
        return Math.Round(amount, 2, MidpointRounding.AwayFromZero);
    }

    #endregion

    #region 创建与复制

    /// <summary>
    /// 由消费单、支付、优惠、订金、订单组成金额逻辑，并计算金额
    /// </summary>
    public static ConsumptionLogic CreateConsumptionLogic(ConsumptionData consumption, List<ConsumptionPayVModel> pays,
        List<ConsumptionPromoData> promos, List<ConsumptionDepositData> deposits, List<OrderModel> orders)
    {
        // Null arguments become empty collections so later LINQ over them never hits null.
        var logic = new ConsumptionLogic
        {
            Consumption = consumption ?? new ConsumptionData(),
            Pays = pays ?? new List<ConsumptionPayVModel>(),
            ConsumptionPromos = promos ?? new List<ConsumptionPromoData>(),
            ConsumptionDeposits = deposits ?? new List<ConsumptionDepositData>(),
            Orders = orders ?? new List<OrderModel>()
        };
        // Totals are computed at once, so a new instance is consistent with its inputs.
        logic.CalcConsumptionAmount();
        return logic;
    }

    /// <summary>
    /// 深拷贝（试算用，不影响原逻辑）
    /// </summary>
    public ConsumptionLogic DeepClone()
    {
        // Round-trips through the class's own serializer, so only serialized state is carried
        // over. JsonIgnore properties are rebuilt from it on access.
        return DeserializeAmountLogic(SerializeAmountLogic(this));
    }

    /// <summary>
    /// 菜品是否还需选择必选做法/加料：某个要求最少选择数的做法类别，已选的做法与加料数量不足
    /// </summary>
    public static bool NeedMustSelectRequest(OrderItemData item)
    {
        var types = item?.MustRequestExtraVm?.MustRequestTypes;
        if (types == null || types.Count == 0) return false;
        // Returned cook and feed lines do not count toward the selection.
        var selected = (item.CookItems ?? new List<OrderItemData>()).Concat(item.FeedItems ?? new List<OrderItemData>()).Where(t => t.IsReturn == 0).ToList();
        // Types with MinNum 0 are ignored. For example, a type needing 2 with 1 cook line and 0
        // feed lines of that type returns true.
        return types.Where(t => t.MinNum > 0).Any(t => selected.Where(s => s.RequestTypeId == t.TypeId).Sum(s => s.ItemNum) < t.MinNum);
    }

    /// <summary>
    /// 优惠名称
    /// </summary>
    public static string GetPromoName(PromotionCode promoCode)
    {
        // The promo's display name is its enum description.
        return promoCode.GetDescription();
    }

    #endregion
}
