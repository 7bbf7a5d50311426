// Cloud stand-in: the Store's 营业概况 (report/BusinessOverview*Data) and 每日营业明细 (report/DayBusinessDetailData), computed from the bills uploaded by sync/UploadConsumption:
// totals, dishes, payments and members over the asked business days, in the shapes the POS's report pages read; the paged reports are in StoreReportLists.cs.
using System.Text.Json.Nodes;

partial class Store
{
    /// <summary>One checked-out bill: the consumption, its business day, its live dish rows, its paid pay rows and the whole upload.</summary>
    private record Bill(JsonObject C, DateTime Day, List<JsonObject> Dishes, List<JsonObject> Pays, JsonObject Upload);

    /// <summary>Whether a date lies on the business days BeginTime..EndTime (both days counted; the pages send midnights).</summary>
    private static bool InDays(JsonNode date, JsonObject body) =>
        Date(date)?.Date is { } d && d >= (Date(Get(body, "BeginTime"))?.Date ?? DateTime.MinValue) && d <= (Date(Get(body, "EndTime"))?.Date ?? DateTime.MaxValue);

    /// <summary>The uploaded bills checked out (ConsumptionStatus 99 结账, 100 离台; with <paramref name="returned"/> also the returned ones, 102 退单, whose
    /// dishes the dish reports count as returned) on the asked days, order sources and order types; rows count while live (StatusCode 1), pays when paid (PayStatus 3).</summary>
    private List<Bill> Bills(JsonObject body, bool returned = false)
    {
        var sources = IdSet(body, "OrderSourceList", "OrderSourceTypes", "OrderSourceItems");
        var types = IdSet(body, "OrderTypes", "OrderTypeList");
        var bills = new List<Bill>();
        foreach (var upload in All("uploadedConsumptions"))
        {
            var c = Get(upload, "consumption") as JsonObject;
            if (!InDays(Get(c, "BusinessDate"), body) || Long(Get(c, "ConsumptionStatus")) is not (99 or 100) && !(returned && Long(Get(c, "ConsumptionStatus")) == 102)) continue;
            if (sources?.Contains(Long(Get(c, "OrderSource"))) == false || types?.Contains(Long(Get(c, "OrderType"))) == false) continue;
            bills.Add(new Bill(c, Date(Get(c, "BusinessDate")).Value.Date, Dishes(upload), Part(upload, "pays").Where(p => Long(Get(p, "PayStatus")) == 3).ToList(), upload));
        }
        return bills;
    }

    /// <summary>A bill's live dish rows, each ordered dish (ParentItemId 0; its package dishes, feedings and cooking ways share its flag) with its share of the
    /// bill's promos: the promo rows whose ItemGroupUniFlag is its group flag (else its UId, else its Id); ItemTotalPromoAmount all of them, ItemPayPromoAmount
    /// those its ItemActualAmount still holds (all but the item discount and reduction, 10 and 11, and the gift, 17).</summary>
    private static List<JsonObject> Dishes(JsonObject upload)
    {
        var promos = Promos(upload);
        return Part(upload, "orderDishes").Select(d =>
        {
            var flag = Flag(d);
            var own = promos.Where(p => flag != null && Long(Get(d, "ParentItemId")) == 0 && S(Get(p, "ItemGroupUniFlag")) == flag).ToList();
            var copy = d.DeepClone().AsObject();
            copy["ItemTotalPromoAmount"] = Total(own, "TotalPromoAmount");
            copy["ItemPayPromoAmount"] = Total(own.Where(p => Long(Get(p, "PromoCode")) is not (10 or 11 or 17)), "TotalPromoAmount");
            return copy;
        }).ToList();
    }

    /// <summary>A dish row's group flag, by which the bill's promo rows name it: its GroupUniFlag, else its UId, else its Id.</summary>
    private static string Flag(JsonObject d) => new[] { "GroupUniFlag", "UId", "Id" }.Select(f => S(Get(d, f))).FirstOrDefault(f => f != "");

    /// <summary>A bill's live promo rows, and a gift (17 赠送) for each ordered dish given (FreeType) without one: the POS marks a given dish on its row only
    /// (its ItemActualAmount 0, the bill's PresentAmount), so its promo is what it and its package dishes came to (TotalOriginAmount), by its operator.</summary>
    private static List<JsonObject> Promos(JsonObject upload)
    {
        var promos = Part(upload, "promos");
        var gifts = Part(upload, "orderDishes").Where(d => Long(Get(d, "ParentItemId")) == 0 && Long(Get(d, "IsReturn")) == 0 && Long(Get(d, "FreeType")) != 0
            && !promos.Any(p => Long(Get(p, "PromoCode")) == 17 && S(Get(p, "ItemGroupUniFlag")) == Flag(d)));
        return promos.Concat(gifts.Select(d => new JsonObject
        {
            ["PromoCode"] = 17, ["PromoName"] = "赠送", ["ItemGroupUniFlag"] = Flag(d), ["ItemId"] = Long(Get(d, "ItemId")), ["ItemName"] = S(Get(d, "ItemName")), ["ItemNum"] = Dec(Get(d, "ItemNum")),
            ["TotalPromoAmount"] = Dec(Get(d, "TotalOriginAmount")) is var total && total > 0 ? total : Dec(Get(d, "ItemOriginAmount")),
            ["CreatedName"] = S(Get(d, "CreatedName")), ["CreatedOn"] = Get(d, "ModifiedOn")?.DeepClone() ?? Get(d, "CreatedOn")?.DeepClone(), ["StatusCode"] = 1,
        })).ToList();
    }

    /// <summary>The recharge orders paid (OrderStatus 1) on the asked days.</summary>
    private List<JsonObject> PaidRecharges(JsonObject body) => All("rechargeOrders").Where(o => Long(o["OrderStatus"]) == 1 && InDays(o["CreatedOn"], body)).ToList();

    private static decimal Total(IEnumerable<JsonObject> rows, string field) => Math.Round(rows.Sum(r => Dec(Get(r, field))), 2);
    private static decimal PayAmount(JsonObject pay) => Dec(Get(pay, "PaidAmount"));
    private static string Ratio(decimal part, decimal whole) => whole == 0 ? "0%" : $"{part / whole * 100:0.##}%";

    /// <summary>营业概况-营业汇总: income = origin - promo of the checked-out bills, and the same per service period, floor, order type and order source;
    /// 未结账: the uploaded bills still open (neither checked out nor cancelled or returned), what they are to take (TotalActualAmount: an open bill's income is
    /// set at checkout), their guests and tables; 营业指标: the bills' order and table
    /// figures; 优惠明细: the checked-out bills' promos (gifts among them) by type and name; 敏感操作统计: the count and amount of each kind of the bill and
    /// dish exception reports; 其它业务收入: the paid recharges (their own money) and the credit repayments of the days, the cards' balances and the customers' debts.</summary>
    public JsonObject OverviewSummary(JsonObject body)
    {
        var recharges = PaidRecharges(body);
        var repayments = All("creditTransactions").Where(t => Long(t["TransactionType"]) == 2 && InDays(t["CreatedOn"], body)).ToList();
        var checkedOut = Bills(body);
        var bills = checkedOut.Select(b => b.C).ToList();
        var origin = Total(bills, "TotalOriginAmount");
        var promo = Total(bills, "TotalPromoAmount");
        var sources = IdSet(body, "OrderSourceList", "OrderSourceTypes", "OrderSourceItems");
        var types = IdSet(body, "OrderTypes", "OrderTypeList");
        var open = Uploads(body).Select(u => u.C).Where(c => Long(Get(c, "ConsumptionStatus")) is > 0 and < 99 && Long(Get(c, "StatusCode")) == 1
            && sources?.Contains(Long(Get(c, "OrderSource"))) != false && types?.Contains(Long(Get(c, "OrderType"))) != false).ToList();
        var tables = All("sync_bi_dining_table").Count;
        var roomTables = bills.SelectMany(c => S(Get(c, "TableIds")).Split(',', StringSplitOptions.RemoveEmptyEntries)).ToList();
        var people = Total(bills, "PeopleNum");
        JsonObject Metric(string name, object data, string desc = "") => new() { ["MetricsName"] = name, ["MetricsData"] = data.ToString(), ["MetricsDesc"] = desc };
        JsonObject Metrics(int id, string name, params JsonObject[] details) => new() { ["MetricsTypeId"] = id, ["MetricsTypeName"] = name, ["Detials"] = new JsonArray(details) };
        JsonObject Exceptions(string name, Func<JsonObject, List<JsonObject>> report, params (long Type, string Name)[] kinds) => new()
        {
            ["TypeName"] = name,
            ["Details"] = new JsonArray(kinds.Select(k =>
            {
                var asked = body.DeepClone().AsObject();
                asked["ExceptionType"] = k.Type;
                var rows = report(asked);
                return (JsonNode)new JsonObject
                {
                    ["ExceptionTypeName"] = k.Name, ["CountPrefix"] = "次数", ["Count"] = rows.Count, ["AmountPrefix"] = "金额", ["Amount"] = Total(rows, "ExceptionAmount"), ["Desc"] = k.Name + "的次数与金额",
                };
            }).ToArray()),
        };
        var promoTypes = checkedOut.SelectMany(b => Promos(b.Upload)).GroupBy(p => Long(Get(p, "PromoCode"))).OrderBy(g => g.Key).Select(g => (JsonNode)new JsonObject
        {
            ["PromoTypeName"] = S(Get(g.First(), "PromoName")), ["PromoTypeDesc"] = S(Get(g.First(), "PromoName")), ["PromoTypeAmount"] = Total(g, "TotalPromoAmount"),
            ["GroupList"] = new JsonArray(g.GroupBy(PromoName).Select(n => (JsonNode)new JsonObject { ["GroupName"] = n.Key, ["GroupAmount"] = Total(n, "TotalPromoAmount") }).ToArray()),
        }).ToArray();
        JsonArray By(Func<JsonObject, string> name) => new(bills.Where(c => !string.IsNullOrEmpty(name(c))).GroupBy(name).Select(g => (JsonNode)new JsonObject
        {
            ["TypeName"] = g.Key, ["IncomeAmount"] = Total(g, "TotalIncomeAmount"), ["OrderCount"] = g.Count(), ["PeopleNum"] = (int)Total(g, "PeopleNum"),
        }).ToArray());
        return new JsonObject
        {
            ["BusinessSummary"] = new JsonObject
            {
                ["IncomeAmount"] = Total(bills, "TotalIncomeAmount"), ["OrginAmount"] = origin, ["PromoAmount"] = promo, ["PromoRatio"] = Ratio(promo, origin), ["OrderCount"] = bills.Count,
                ["TakeIncomeAmount"] = Total(open, "TotalActualAmount"), ["TakeOrginAmount"] = Total(open, "TotalOriginAmount"), ["TakePromoAmount"] = Total(open, "TotalPromoAmount"),
                ["TakeOrderCount"] = open.Count, ["TakePeopleNum"] = (int)Total(open, "PeopleNum"),
                ["TakeTableStr"] = string.Join("、", open.Select(c => S(Get(c, "TableNames"))).Where(t => t != "")),
            },
            ["MetricsTypes"] = new JsonArray(
                Metrics(1, "订单指标", Metric("订单数", bills.Count), Metric("就餐人数", people), Metric("单均消费", Avg(Total(bills, "TotalIncomeAmount"), bills.Count), "营业收入/订单数"),
                    Metric("人均消费", Avg(Total(bills, "TotalIncomeAmount"), people), "营业收入/就餐人数")),
                Metrics(2, "桌台指标", Metric("开台数", roomTables.Count), Metric("开台率", Ratio(roomTables.Distinct().Count(), tables), "使用的桌台/门店桌台"),
                    Metric("翻台率", Ratio(roomTables.Count, tables), "开台数/门店桌台"))),
            ["BusinessExceptions"] = new JsonArray(
                Exceptions("订单", ConsumptionExceptions, (1, "反结账"), (2, "整单退款"), (3, "部分退款"), (4, "折扣"), (6, "优惠销售")),
                Exceptions("菜品", DishExceptions, (7, "菜品赠送"), (8, "菜品废弃"), (4, "折扣"), (9, "改价"))),
            ["BusinessPromo"] = new JsonObject { ["BusinessPromoAmount"] = promo, ["PromoTypeList"] = new JsonArray(promoTypes) },
            ["TimeSpanStatistics"] = By(c => Get(c, "BusinessTimespanName")?.ToString()),
            ["FloorStatistics"] = By(c => Get(c, "FloorNames")?.ToString()),
            ["OrderTypeStatistics"] = By(c => OrderTypes.GetValueOrDefault(Long(Get(c, "OrderType")), "")),
            ["OrderSourceStatistics"] = By(c => OrderSources.GetValueOrDefault(Long(Get(c, "OrderSource")), "")),
            ["MemberRecharge"] = new JsonObject { ["PayAmount"] = Total(recharges, "SelfAmount"), ["IncomeAmount"] = Total(recharges, "SelfAmount"), ["BillCount"] = recharges.Count, ["Blance"] = Total(All("cards"), "TotalMoney") },
            ["BusinessCredit"] = new JsonObject
            {
                ["TransactionAmount"] = Total(repayments, "TransactionAmount"), ["CouponAmount"] = Total(repayments, "CouponAmount"),
                ["IncomeAmount"] = Total(repayments, "TransactionAmount") - Total(repayments, "CouponAmount"), ["PendingRepaymentAmount"] = Total(All("creditCustomers"), "PendingRepaymentAmount"),
            },
        };
    }

    /// <summary>营业概况-菜品销售: the dish rows (ItemType 1) summed, and one ranking row per dish; returned rows (IsReturn) and gifts (FreeType) apart;
    /// 菜品销售汇总指标: the sale, promo and income amounts, each also per dish category.</summary>
    public JsonObject OverviewDishSale(JsonObject body)
    {
        var dishes = Bills(body, true).SelectMany(b => b.Dishes).Where(d => Long(Get(d, "ItemType")) == 1).ToList();
        (decimal Count, decimal Origin, decimal Income, decimal Promo, decimal ReturnCount, decimal ReturnAmount, decimal GiftCount, decimal GiftAmount) Figures(IEnumerable<JsonObject> rows)
        {
            var sold = rows.Where(d => Long(Get(d, "IsReturn")) == 0).ToList();
            var back = rows.Where(d => Long(Get(d, "IsReturn")) != 0).ToList();
            var gift = sold.Where(d => Long(Get(d, "FreeType")) != 0).ToList();
            return (Total(sold, "ItemNum"), Total(sold, "ItemOriginAmount"), Total(sold, "ItemActualAmount") - Total(sold, "ItemPayPromoAmount"), Total(sold, "ItemTotalPromoAmount"),
                Total(back, "ItemNum"), back.Sum(Origin), Total(gift, "ItemNum"), Total(gift, "ItemOriginAmount"));
        }
        var all = Figures(dishes);
        var ranking = dishes.GroupBy(d => (Long(Get(d, "ItemId")), Long(Get(d, "PackageFlag")))).Select(g =>
        {
            var f = Figures(g);
            var first = g.First();
            return (JsonNode)new JsonObject
            {
                ["DishName"] = Get(first, "ItemName")?.ToString(), ["PackageFlag"] = g.Key.Item2,
                ["CategoryName"] = Get(first, "BigItemTypeName")?.ToString() ?? Get(first, "ItemTypeName")?.ToString() ?? "", ["SubCategoryName"] = Get(first, "ItemTypeName")?.ToString() ?? "",
                ["SaleCount"] = f.Count, ["SaleOriginAmount"] = f.Origin, ["SaleIncomeAmount"] = f.Income, ["SalePromoAmount"] = f.Promo,
                ["ReturnCount"] = f.ReturnCount, ["ReturnOriginAmount"] = f.ReturnAmount, ["ReturnRatio"] = Ratio(f.ReturnCount, f.Count + f.ReturnCount),
                ["GiftCount"] = f.GiftCount, ["GiftOriginAmount"] = f.GiftAmount, ["GiftRatio"] = Ratio(f.GiftCount, f.Count),
            };
        }).OrderByDescending(r => Dec(r["SaleCount"])).ToArray();
        return new JsonObject
        {
            ["DishSummary"] = new JsonObject
            {
                ["SaleCount"] = all.Count, ["SaleIncomeAmount"] = all.Income, ["PromoAmount"] = all.Promo, ["OriginAmount"] = all.Origin,
                ["ReturnCount"] = all.ReturnCount, ["ReturnAmount"] = all.ReturnAmount, ["GiftCount"] = all.GiftCount, ["GiftAmount"] = all.GiftAmount,
            },
            ["DishSummaryMetrics"] = new JsonArray(new (string Name, Func<(decimal Count, decimal Origin, decimal Income, decimal Promo, decimal, decimal, decimal, decimal), decimal> Amount)[]
            {
                ("菜品销售金额", f => f.Origin), ("菜品优惠金额", f => f.Promo), ("菜品收入", f => f.Income),
            }.Select(m => (JsonNode)new JsonObject
            {
                ["Name"] = m.Name, ["Amount"] = m.Amount(all).ToString("0.00"),
                ["Children"] = new JsonArray(dishes.GroupBy(d => S(Get(d, "ItemTypeName"))).Select(g => (JsonNode)new JsonObject { ["Name"] = g.Key, ["Amount"] = m.Amount(Figures(g)).ToString("0.00") }).ToArray()),
            }).ToArray()),
            ["DishRankingList"] = new JsonArray(ranking),
        };
    }

    /// <summary>营业概况-收款方式: the paid amounts (less refunds) per payment; pays of money taken elsewhere (PaymentAccountType 10 储值, 11 挂账, 12 订金,
    /// 13 礼品卡) are business income only when IncludeAdvancePayment is 1, and are summed apart (the header's Desc).</summary>
    public JsonObject OverviewPayment(JsonObject body)
    {
        var include = Long(Get(body, "IncludeAdvancePayment")) == 1;
        var pays = Bills(body).SelectMany(b => b.Pays).ToList();
        bool IsAdvance(JsonObject p) => Long(Get(p, "PaymentAccountType")) is 10 or 11 or 12 or 13;
        decimal Advance(long account) => pays.Where(p => Long(Get(p, "PaymentAccountType")) == account).Sum(PayAmount);
        var rows = pays.GroupBy(p => Long(Get(p, "PaymentPatternId"))).Select((g, i) => new JsonObject
        {
            ["RowNum"] = (i + 1).ToString(), ["PaymentPatternId"] = g.Key, ["PaymentPatternName"] = Get(g.First(), "PaymentName")?.ToString(),
            ["TotalIncomeAmount"] = g.Sum(PayAmount), ["BusinessIncomeAmount"] = g.Where(p => include || !IsAdvance(p)).Sum(PayAmount),
        }).ToList();
        var (member, credit, deposit, giftCard) = (Advance(10), Advance(11), Advance(12), Advance(13));
        return new JsonObject
        {
            ["TotalIncomeAmount"] = Total(rows, "TotalIncomeAmount"), ["BusinessIncomeAmount"] = Total(rows, "BusinessIncomeAmount"), ["SummaryDataList"] = new JsonArray(rows.ToArray<JsonNode>()),
            ["MemberConsumptionAmount"] = member, ["CreditConsumptionAmount"] = credit, ["DepositConsumptionAmount"] = deposit, ["GiftCardConsumptionAmount"] = giftCard,
            ["Desc"] = $"会员卡储值消费{member:0.##}，挂账{credit:0.##}，订金抵扣{deposit:0.##}，礼品卡余额消费{giftCard:0.##}，{(include ? "已计入" : "未计入")}营业收款",
        };
    }

    /// <summary>营业概况-会员: the stored-value pays (PaymentPatternType 2) of the days' bills, what members paid from their balances (储值消费); members, balances
    /// and paid recharges from the member cards.</summary>
    public JsonObject OverviewMember(JsonObject body)
    {
        var bills = Bills(body);
        var stored = bills.SelectMany(b => b.Pays).Where(p => Long(Get(p, "PaymentPatternType")) == 2).ToList();
        var end = Date(Get(body, "EndTime"))?.Date ?? DateTime.MaxValue;
        var cards = All("cards").Where(c => Date(c["OpenCardTime"])?.Date <= end).ToList();
        var recharges = PaidRecharges(body);
        int Members(IEnumerable<JsonObject> list) => list.Select(c => Long(c["MemberId"])).Distinct().Count();
        JsonObject Amounts(decimal total, decimal self, decimal give) => new() { ["RechargeAmount"] = total, ["SelfAmount"] = self, ["GiveAmount"] = give };
        return new JsonObject
        {
            ["MemberSummary"] = new JsonObject
            {
                ["MemberCount"] = Members(cards), ["RechargeBalance"] = Total(cards, "TotalMoney"), ["RechargeAmount"] = Total(recharges, "TotalRechargeAmount"),
                ["ConsumptionAmount"] = stored.Sum(PayAmount),
            },
            ["MemberCount"] = new JsonObject
            {
                ["TotalMemberCount"] = Members(cards), ["NewTotalMemberCount"] = Members(cards.Where(c => InDays(c["OpenCardTime"], body))),
                ["RechargeMemberCount"] = Members(cards.Where(c => Bool(c["IsStored"]))), ["NewRechargeMemberCount"] = Members(cards.Where(c => Bool(c["IsStored"]) && InDays(c["OpenCardTime"], body))),
            },
            ["MemberBalance"] = Amounts(Total(cards, "TotalMoney"), Total(cards, "Money"), Total(cards, "PresentMoney")),
            ["MemberRecharge"] = Amounts(Total(recharges, "TotalRechargeAmount"), Total(recharges, "RechargeAmount"), Total(recharges, "GiftAmount")),
            ["MemberConsumption"] = Amounts(Total(stored, "PaidAmount") + Total(stored, "RefundAmount"), Total(stored, "PrincipalPaidAmount"), Total(stored, "GiftPaidAmount")),
        };
    }

    /// <summary>每日营业明细: one row per business day (SumType 0), month (1) or for the whole range (2), a page of them, and the totals row;
    /// the cells are texts under the columns' keys.</summary>
    public JsonObject DayBusinessDetail(JsonObject body)
    {
        var bills = Bills(body);
        var payNames = bills.SelectMany(b => b.Pays).GroupBy(p => Long(Get(p, "PaymentPatternId"))).ToDictionary(g => g.Key, g => Get(g.First(), "PaymentName")?.ToString());
        var columns = new List<(string Title, string Key)> { ("营业日期", "Day"), ("账单数", "BillCount"), ("就餐人数", "PeopleNum"), ("营业额", "OriginAmount"), ("优惠金额", "PromoAmount"), ("营业收入", "IncomeAmount") };
        columns.AddRange(payNames.Select(p => (p.Value, "Pay" + p.Key)));
        JsonObject Row(string day, List<Bill> group)
        {
            var c = group.Select(b => b.C).ToList();
            var row = new JsonObject
            {
                ["Day"] = day, ["BillCount"] = group.Count.ToString(), ["PeopleNum"] = Total(c, "PeopleNum").ToString("0"), ["OriginAmount"] = Total(c, "TotalOriginAmount").ToString("0.00"),
                ["PromoAmount"] = Total(c, "TotalPromoAmount").ToString("0.00"), ["IncomeAmount"] = Total(c, "TotalIncomeAmount").ToString("0.00"),
            };
            foreach (var id in payNames.Keys) row["Pay" + id] = group.SelectMany(b => b.Pays).Where(p => Long(Get(p, "PaymentPatternId")) == id).Sum(PayAmount).ToString("0.00");
            return row;
        }
        var rows = bills.GroupBy(b => Long(Get(body, "SumType")) switch { 1 => b.Day.ToString("yyyy-MM"), 2 => "汇总", _ => b.Day.ToString("yyyy-MM-dd") })
            .OrderBy(g => g.Key).Select(g => Row(g.Key, g.ToList())).ToList();
        return new JsonObject
        {
            ["TotalCount"] = rows.Count,
            ["Columns"] = new JsonArray(columns.Select(c => (JsonNode)new JsonObject { ["Title"] = c.Title, ["Key"] = c.Key }).ToArray()),
            ["RowDatas"] = new JsonArray(Slice(rows, body).ToArray<JsonNode>()),
            ["SumDatas"] = Row("合计", bills),
        };
    }
}
