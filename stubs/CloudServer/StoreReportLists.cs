// Cloud stand-in: the Store's paged reports (report/*Data besides 营业概况 and 每日营业明细), each computed in its plainest form from what the POS
// uploaded (bills with their orders, dishes, pays, refunds and promos by sync/UploadConsumption; sell-out logs by sync/UploadDishSaleout) and from what
// the stand-in itself keeps (member cards and their balance flows, consumed third-party coupons and their verify records), in the shapes the report pages read.
using System.Text.Json.Nodes;

partial class Store
{
    /// <summary>A paged report by its action name: its rows numbered (RowNum), a page of them, and its totals row (the report's own where
    /// averages and rates are in it, else the numeric sums).</summary>
    public object Report(string name, JsonObject body, JsonObject shop)
    {
        JsonObject totals = null;
        var rows = name switch
        {
            "TimeSpanBusinessStatisticsData" => TimeSpanBusiness(body, out totals),
            "FloorTableStatisticsData" => FloorTable(body, out totals),
            "GetDishComprehensiveStatisticsData" => DishComprehensive(body, out totals),
            "GetReturnDishStatisticsData" => DishKind(body, d => Long(Get(d, "IsReturn")) != 0 && InList(body, "ReturnDishType", Get(d, "ReturnType")), "Return", out totals),
            "GetGiftDishStatisticsData" => DishKind(body, d => Long(Get(d, "IsReturn")) == 0 && Long(Get(d, "FreeType")) != 0, "Gift", out totals),
            "GetSpecSaleStatisticsData" => SpecSale(body),
            "GetDepartmentSaleStatisticsData" => DepartmentSale(body),
            "GetFeedingSaleStatisticsData" => FeedingSale(body),
            "GetPackageStatisticsData" => PackageSale(body),
            "GetDishSaleOutStatisticsData" => DishSaleOut(body),
            "GetPromoStatisticsData" => PromoSummary(body),
            "GetPromoStatisticsDetailData" => PromoDetail(body),
            "GetRechargeBalanceData" => RechargeBalance(body, shop),
            "GetRechargeDetailData" => RechargeDetail(body, shop),
            "ThirdCouponReconciliationData" => CouponReconciliationSummary(body, shop),
            "ThirdCouponReconciliationDetailData" => CouponReconciliationDetail(body, shop),
            "GetConsumptionExceptionData" => ConsumptionExceptions(body),
            "GetDishExceptionData" => DishExceptions(body),
            _ => new List<JsonObject>(),
        };
        for (var i = 0; i < rows.Count; i++) rows[i]["RowNum"] = (i + 1).ToString();
        return totals == null ? Paged(rows, body) : new { Items = Slice(rows, body), TotalCount = rows.Count, SummaryData = new[] { totals } };
    }

    // ---- shared steps ----

    /// <summary>The ids of the first list the body holds under one of the names (null when none is given).</summary>
    private static HashSet<long> IdSet(JsonObject body, params string[] names) =>
        names.Select(n => Get(body, n) as JsonArray).FirstOrDefault(a => a?.Count > 0)?.Select(Long).ToHashSet();

    /// <summary>Whether a value is in the body's list (true when the list is not given).</summary>
    private static bool InList(JsonObject body, string name, JsonNode value) => IdSet(body, name) is not { } set || set.Contains(Long(value));

    /// <summary>The live rows (StatusCode 1) of one part of an uploaded bill.</summary>
    private static List<JsonObject> Part(JsonObject upload, string name) =>
        (Get(upload, name) as JsonArray)?.OfType<JsonObject>().Where(r => Long(Get(r, "StatusCode")) == 1).ToList() ?? new();

    private static string S(JsonNode n) => n?.ToString() ?? "";

    /// <summary>A business day as the reports' BusinessStatisticsType groups it: 0 by day, 1 by month, 2 the whole range.</summary>
    private static string DayKey(DateTime day, long type) => type switch { 1 => day.ToString("yyyy-MM"), 2 => "汇总", _ => day.ToString("yyyy-MM-dd") };

    private static decimal Avg(decimal sum, decimal count) => count == 0 ? 0 : Math.Round(sum / count, 2);

    /// <summary>The uploaded bills of the asked days whatever their state (for the exception reports), with the upload.</summary>
    private IEnumerable<(JsonObject Upload, JsonObject C)> Uploads(JsonObject body) =>
        All("uploadedConsumptions").Select(u => (u, Get(u, "consumption") as JsonObject)).Where(t => InDays(Get(t.Item2, "BusinessDate"), body));

    /// <summary>The dish rows (ItemType 1 dishes, 2 feedings) of the checked-out and returned bills, filtered by the asked dishes, types, departments, tables, specs
    /// and SaleType (1 单品+套餐, 2 单品, 3 套餐, 4 套餐子菜, 5 单品+套餐子菜, otherwise all; PackageFlag 0 单品, 1 套餐, 2 套餐子菜).</summary>
    private List<(Bill Bill, JsonObject D)> DishRows(JsonObject body, long itemType = 1)
    {
        var flags = Long(Get(body, "SaleType")) switch { 1 => new long[] { 0, 1 }, 2 => new long[] { 0 }, 3 => new long[] { 1 }, 4 => new long[] { 2 }, 5 => new long[] { 0, 2 }, _ => new long[] { 0, 1, 2 } };
        var filters = new[] { ("DishIds", "ItemId"), ("DishTypeIds", "ItemTypeId"), ("BigDishTypeIds", "BigItemTypeId"), ("DepartmentIds", "DepartmentId"), ("TableIds", "TableId"), ("SpecIds", "SpecId"), ("RequestIds", "RequestId") };
        return Bills(body, true).SelectMany(b => b.Dishes.Select(d => (b, d)))
            .Where(t => Long(Get(t.d, "ItemType")) == itemType && flags.Contains(Long(Get(t.d, "PackageFlag"))) && filters.All(f => InList(body, f.Item1, Get(t.d, f.Item2))))
            .ToList();
    }

    /// <summary>Figures of a group of dish rows: all ordered (Dish), sold (not returned), returned and given; order-unit and unit numbers, origin amounts.</summary>
    private record DishSums(decimal OrderNum, decimal Num, decimal Amount, decimal SaleOrderNum, decimal SaleNum, decimal SaleAmount, decimal ReturnOrderNum, decimal ReturnNum,
        decimal ReturnAmount, decimal GiftOrderNum, decimal GiftNum, decimal GiftAmount, decimal Promo, decimal Income, decimal ServiceIncome, decimal Feeding, decimal Cook, decimal Box);

    /// <summary>A dish row's origin amount; a returned row keeps its price and number only (its amounts are zero).</summary>
    private static decimal Origin(JsonObject d) => Long(Get(d, "IsReturn")) != 0 ? Dec(Get(d, "ItemOriginPrice")) * Dec(Get(d, "ItemNum")) : Dec(Get(d, "ItemOriginAmount"));

    private static DishSums Sums(IEnumerable<JsonObject> rows)
    {
        var all = rows.ToList();
        var sold = all.Where(d => Long(Get(d, "IsReturn")) == 0).ToList();
        var back = all.Where(d => Long(Get(d, "IsReturn")) != 0).ToList();
        var gift = sold.Where(d => Long(Get(d, "FreeType")) != 0).ToList();
        decimal OrderNum(IEnumerable<JsonObject> r) => r.Sum(d => Dec(Get(d, "OrderUnitNum")) is var n && n > 0 ? n : Dec(Get(d, "ItemNum")));
        return new DishSums(OrderNum(all), Total(all, "ItemNum"), all.Sum(Origin), OrderNum(sold), Total(sold, "ItemNum"), sold.Sum(Origin),
            OrderNum(back), Total(back, "ItemNum"), back.Sum(Origin), OrderNum(gift), Total(gift, "ItemNum"), gift.Sum(Origin),
            Total(sold, "ItemTotalPromoAmount"), Total(sold, "ItemActualAmount") - Total(sold, "ItemPayPromoAmount"), Total(sold, "ServiceIncomeAmount"),
            Total(sold, "FeedingOriginAmount"), Total(sold, "CookOriginAmount"), Total(sold, "BoxOriginAmount"));
    }

    /// <summary>The name columns of a dish group from its first row.</summary>
    private static JsonObject DishNames(JsonObject d) => new()
    {
        ["DishId"] = Long(Get(d, "ItemId")), ["DishName"] = S(Get(d, "ItemName")), ["DishSerial"] = S(Get(d, "ItemSerial")), ["PackageFlag"] = Long(Get(d, "PackageFlag")),
        ["DishTypeId"] = Long(Get(d, "ItemTypeId")), ["DishTypeName"] = S(Get(d, "ItemTypeName")), ["SpecId"] = Long(Get(d, "SpecId")), ["SpecName"] = S(Get(d, "SpecName")),
        ["UnitId"] = Long(Get(d, "UnitId")), ["UnitName"] = S(Get(d, "UnitName")), ["OrderUnitId"] = Long(Get(d, "OrderUnitId")), ["OrderUnitName"] = S(Get(d, "OrderUnitName")),
    };

    // ---- 时段营业统计 ----

    /// <summary>Bills by business day (StatisticsType 0) or for the range (1), optionally by floor, and by time slot: the service period (TimeDimension 1)
    /// or the hour, half or quarter hour (TimeParticle 1-3) or the given ranges (4) of the order or checkout time (OrderTimeType 0/1).
    /// 堂食 figures are the table bills', 外带 the others'; the open-table and turnover rates are against the shop's tables.</summary>
    private List<JsonObject> TimeSpanBusiness(JsonObject body, out JsonObject totals)
    {
        var tables = All("sync_bi_dining_table").Count;
        var ranges = (Get(body, "TimeRangeList") as JsonArray)?.OfType<JsonObject>()
            .Select(r => (Begin: TimeSpan.TryParse(S(Get(r, "BeginTime")), out var b) ? b : TimeSpan.Zero, End: TimeSpan.TryParse(S(Get(r, "EndTime")), out var e) ? e : TimeSpan.FromDays(1))).ToList() ?? new();
        var size = Long(Get(body, "TimeParticle")) switch { 2 => 30, 3 => 15, _ => 60 };
        (string Slot, int Point) SlotOf(Bill b)
        {
            if (Long(Get(body, "TimeDimension")) == 1) return (S(Get(b.C, "BusinessTimespanName")), 0);
            var time = (Date(Get(b.C, Long(Get(body, "OrderTimeType")) == 1 ? "BillDate" : "CreatedOn")) ?? b.Day).TimeOfDay;
            string Hm(double minutes) => $"{(int)minutes / 60:00}:{(int)minutes % 60:00}";
            if (Long(Get(body, "TimeParticle")) == 4)
                return ranges.FirstOrDefault(r => time >= r.Begin && time <= r.End) is var r && r.End > TimeSpan.Zero ? ($"{Hm(r.Begin.TotalMinutes)}-{Hm(r.End.TotalMinutes)}", r.Begin.Hours) : ("", 0);
            var start = (int)time.TotalMinutes / size * size;
            return ($"{Hm(start)}-{Hm(start + size)}", start / 60);
        }
        var byFloor = Long(Get(body, "IsGroupByFloor")) == 1;
        JsonObject Figures(IEnumerable<Bill> bills)
        {
            var all = bills.Select(b => b.C).ToList();
            var room = all.Where(c => !string.IsNullOrEmpty(S(Get(c, "TableIds")))).ToList();
            var take = all.Except(room).ToList();
            var roomTables = room.SelectMany(c => S(Get(c, "TableIds")).Split(',', StringSplitOptions.RemoveEmptyEntries)).ToList();
            var (origin, income, roomPeople, takePeople) = (Total(all, "TotalOriginAmount"), Total(all, "TotalIncomeAmount"), Total(room, "PeopleNum"), Total(take, "PeopleNum"));
            return new JsonObject
            {
                ["OriginAmount"] = origin, ["IncomeAmount"] = income, ["PromoAmount"] = Total(all, "TotalPromoAmount"), ["OrderCount"] = all.Count,
                ["BeforeDiscountOrderAvgPrice"] = Avg(origin, all.Count), ["AfterDiscountOrderAvgPrice"] = Avg(income, all.Count),
                ["RoomOpenTableCount"] = roomTables.Count, ["OpenTableRateStr"] = Ratio(roomTables.Distinct().Count(), tables), ["TurnoverRateStr"] = Ratio(roomTables.Count, tables),
                ["RoomOriginAmount"] = Total(room, "TotalOriginAmount"), ["RoomIncomeAmount"] = Total(room, "TotalIncomeAmount"), ["RoomPeopleNum"] = (int)roomPeople,
                ["RoomBeforeDiscountPeopleAvgPrice"] = Avg(Total(room, "TotalOriginAmount"), roomPeople), ["RoomAfterDiscountPeopleAvgPrice"] = Avg(Total(room, "TotalIncomeAmount"), roomPeople),
                ["CustomerTakeOriginAmount"] = Total(take, "TotalOriginAmount"), ["CustomerTakeIncomeAmount"] = Total(take, "TotalIncomeAmount"), ["CustomerTakePeopleNum"] = (int)takePeople,
                ["CustomerTakeBeforeDiscountPeopleAvgPrice"] = Avg(Total(take, "TotalOriginAmount"), takePeople), ["CustomerTakeAfterDiscountPeopleAvgPrice"] = Avg(Total(take, "TotalIncomeAmount"), takePeople),
            };
        }
        var bills = Bills(body).Select(b => (Bill: b, Slot: SlotOf(b))).Where(t => t.Slot.Slot != "").ToList();
        totals = Figures(bills.Select(t => t.Bill));
        return bills.GroupBy(t => (Day: DayKey(t.Bill.Day, Long(Get(body, "StatisticsType")) == 1 ? 2 : 0), Floor: byFloor ? S(Get(t.Bill.C, "FloorNames")) : "", t.Slot))
            .OrderBy(g => g.Key.Day).ThenBy(g => g.Key.Floor).ThenBy(g => g.Key.Slot.Slot).Select(g =>
            {
                var row = Figures(g.Select(t => t.Bill));
                var c = g.First().Bill.C;
                row["BusinessDateStr"] = g.Key.Day; row["FloorId"] = byFloor ? Long(S(Get(c, "FloorIds")).Split(',')[0]) : 0; row["FloorName"] = g.Key.Floor;
                row["TimeSpan"] = g.Key.Slot.Slot; row["PointTime"] = g.Key.Slot.Point; row["BusinessTimespanId"] = Long(Get(c, "BusinessTimespanId")); row["BusinessTimespanName"] = S(Get(c, "BusinessTimespanName"));
                return row;
            }).ToList();
    }

    // ---- 区域桌台统计 ----

    /// <summary>The table bills' orders by business day, month or range (StatisticsType 0/1/2) and by table (SelectType 0) or floor (1); a bill's amounts
    /// are shared among its orders by their origin amounts. Open-table rate: tables used of the row's tables; turnover: orders per table.</summary>
    private List<JsonObject> FloorTable(JsonObject body, out JsonObject totals)
    {
        var tables = All("sync_bi_dining_table");
        var byFloor = Long(Get(body, "SelectType")) == 1;
        var orders = Bills(body).SelectMany(b =>
        {
            var list = Part(b.Upload, "orders").Where(o => Long(Get(o, "TableId")) > 0).ToList();
            var origin = Total(list, "TotalOriginAmount");
            return list.Select(o => (Bill: b, O: o, Share: origin == 0 ? 1m / list.Count : Dec(Get(o, "TotalOriginAmount")) / origin));
        }).Where(t => InList(body, "TableIdList", Get(t.O, "TableId")) && InList(body, "FloorIdList", Get(t.O, "FloorId"))).ToList();
        JsonObject Figures(IEnumerable<(Bill Bill, JsonObject O, decimal Share)> group, List<JsonObject> own)
        {
            var g = group.ToList();
            decimal Share(string field) => Math.Round(g.Sum(t => Dec(Get(t.Bill.C, field)) * t.Share), 2);
            var (count, origin, income, people) = (g.Count(), Share("TotalOriginAmount"), Share("TotalIncomeAmount"), (decimal)g.Sum(t => Long(Get(t.O, "PeopleNum"))));
            var minutes = g.Count == 0 ? 0 : g.Select(t => (Date(Get(t.Bill.C, "BillDate")) - Date(Get(t.Bill.C, "CreatedOn")))?.TotalMinutes ?? 0).Average();
            return new JsonObject
            {
                ["TablePeopleNum"] = (int)own.Sum(t => Long(t["TablePeopleNum"])), ["OrderCount"] = count, ["OriginAmount"] = origin, ["IncomeAmount"] = income, ["PromoAmount"] = Share("TotalPromoAmount"),
                ["PeopleNum"] = (int)people, ["AvgMinutesStr"] = $"{minutes:0}分钟",
                ["BeforeDiscountTableAvgPrice"] = Avg(origin, count), ["AfterDiscountTableAvgPrice"] = Avg(income, count),
                ["BeforeDiscountPeopleAvgPrice"] = Avg(origin, people), ["AfterDiscountPeopleAvgPrice"] = Avg(income, people),
                ["OpenTableRateStr"] = Ratio(g.Select(t => Long(Get(t.O, "TableId"))).Distinct().Count(), Math.Max(own.Count, 1)), ["TurnoverRateStr"] = Ratio(count, Math.Max(own.Count, 1)),
            };
        }
        totals = Figures(orders, tables.Where(t => InList(body, "TableIdList", t["DiningTableId"]) && InList(body, "FloorIdList", t["FloorId"])).ToList());
        return orders.GroupBy(t => (Day: DayKey(t.Bill.Day, Long(Get(body, "StatisticsType"))), Floor: Long(Get(t.O, "FloorId")), Table: byFloor ? 0 : Long(Get(t.O, "TableId"))))
            .OrderBy(g => g.Key.Day).ThenBy(g => g.Key.Floor).ThenBy(g => g.Key.Table).Select(g =>
            {
                var row = Figures(g, tables.Where(t => Long(t["FloorId"]) == g.Key.Floor && (byFloor || Long(t["DiningTableId"]) == g.Key.Table)).ToList());
                row["BusinessDateStr"] = g.Key.Day; row["FloorId"] = g.Key.Floor; row["FloorName"] = S(Get(g.First().O, "FloorName"));
                row["TableId"] = g.Key.Table; row["TableName"] = byFloor ? "" : S(Get(g.First().O, "TableName"));
                return row;
            }).ToList();
    }

    // ---- 菜品报表 ----

    /// <summary>菜品综合统计: dish rows by business day, month or range (BusinessStatisticsType) and by dish (StatisticsType 0; by name when
    /// GroupBySameDishName is 1), big category (1), category (2) or dish and spec (3).</summary>
    private List<JsonObject> DishComprehensive(JsonObject body, out JsonObject totals)
    {
        var rows = DishRows(body);
        var type = Long(Get(body, "StatisticsType"));
        var totalIncome = Sums(rows.Select(t => t.D)).Income;
        object Key(JsonObject d) => type switch
        {
            1 => S(Get(d, "BigItemTypeName")),
            2 => S(Get(d, "ItemTypeName")),
            3 => (Long(Get(d, "ItemId")), Long(Get(d, "SpecId")), Long(Get(d, "PackageFlag"))),
            _ => Long(Get(body, "GroupBySameDishName")) == 1 ? (S(Get(d, "ItemName")), Long(Get(d, "PackageFlag"))) : (Long(Get(d, "ItemId")), Long(Get(d, "PackageFlag"))),
        };
        JsonObject Figures(IEnumerable<JsonObject> group)
        {
            var s = Sums(group);
            return new JsonObject
            {
                ["SaleOrderUnitNum"] = s.SaleOrderNum, ["SaleUnitNum"] = s.SaleNum, ["SaleAmount"] = s.SaleAmount, ["DishAvgPrice"] = Avg(s.SaleAmount, s.SaleNum),
                ["DishOrderUnitNum"] = s.OrderNum, ["DishUnitNum"] = s.Num, ["DishOrderAmount"] = s.Amount, ["PromoAmount"] = s.Promo, ["IncomeAmount"] = s.Income, ["IncomeRatio"] = Ratio(s.Income, totalIncome),
                ["ServiceIncomeAmount"] = s.ServiceIncome, ["SaleDishAmount"] = s.SaleAmount, ["SaleFeedingAmount"] = s.Feeding, ["SaleCookAmount"] = s.Cook, ["SaleBoxAmount"] = s.Box,
                ["GiftOrderUnitNum"] = s.GiftOrderNum, ["GiftUnitNum"] = s.GiftNum, ["GiftAmount"] = s.GiftAmount,
                ["ReturnOrderUnitNum"] = s.ReturnOrderNum, ["ReturnUnitNum"] = s.ReturnNum, ["ReturnAmount"] = s.ReturnAmount, ["ReturnRatio"] = Ratio(s.ReturnNum, s.Num),
            };
        }
        totals = Figures(rows.Select(t => t.D));
        return rows.GroupBy(t => (Day: DayKey(t.Bill.Day, Long(Get(body, "BusinessStatisticsType"))), Key: Key(t.D))).OrderBy(g => g.Key.Day).Select(g =>
        {
            var row = Figures(g.Select(t => t.D));
            var d = g.First().D;
            row["BusinessDate"] = g.First().Bill.Day.ToString("yyyy-MM-dd"); row["BusinessDateStr"] = g.Key.Day; row["PackageFlag"] = Long(Get(d, "PackageFlag"));
            row["DishName"] = type is 1 or 2 ? "" : S(Get(d, "ItemName")); row["DishBigTypeName"] = S(Get(d, "BigItemTypeName")); row["DishTypeName"] = S(Get(d, "ItemTypeName"));
            row["SpecName"] = type == 3 ? S(Get(d, "SpecName")) : "";
            return row;
        }).ToList();
    }

    /// <summary>退菜统计 (kind Return) and 赠菜统计 (kind Gift): per business day, month or range and dish, spec and package flag, the dishes with such rows:
    /// all ordered, the returned or given, and the sold numbers, the origin and the returned or given amounts, and their shares.</summary>
    private List<JsonObject> DishKind(JsonObject body, Func<JsonObject, bool> isKind, string kind, out JsonObject totals)
    {
        JsonObject Figures(IEnumerable<JsonObject> group)
        {
            var rows = group.ToList();
            var s = Sums(rows);
            var kindRows = rows.Where(isKind).ToList();
            var k = Sums(kindRows);
            var (num, orderNum, amount) = (Total(kindRows, "ItemNum"), kind == "Return" ? k.ReturnOrderNum : k.GiftOrderNum, kindRows.Sum(Origin));
            var row = new JsonObject();
            row["DishOrderUnitNum"] = s.OrderNum; row["DishUnitNum"] = s.Num; row["SaleOrderUnitNum"] = s.SaleOrderNum; row["SaleUnitNum"] = s.SaleNum; row["OriginAmount"] = s.Amount;
            row[kind + "OrderUnitNum"] = orderNum; row[kind + "UnitNum"] = num; row[kind + "Amount"] = amount;
            row[kind + "NumRatio"] = Ratio(num, s.Num); row[kind + "AmountRatio"] = Ratio(amount, s.Amount); row[kind + "Ratio"] = Ratio(num, s.Num);
            return row;
        }
        var groups = DishRows(body).GroupBy(t => (Day: DayKey(t.Bill.Day, Long(Get(body, "BusinessStatisticsType"))), Dish: Long(Get(t.D, "ItemId")), Spec: Long(Get(t.D, "SpecId")), Flag: Long(Get(t.D, "PackageFlag"))))
            .Where(g => g.Any(t => isKind(t.D))).OrderBy(g => g.Key.Day).ToList();
        totals = Figures(groups.SelectMany(g => g.Select(t => t.D)));
        return groups.Select(g =>
        {
            var row = DishNames(g.First().D);
            foreach (var (key, value) in Figures(g.Select(t => t.D))) row[key] = value?.DeepClone();
            row["BusinessDate"] = g.First().Bill.Day.ToString("yyyy-MM-dd");
            row["BusinessDateStr"] = g.Key.Day;
            return row;
        }).ToList();
    }

    /// <summary>规格销售统计: sold, returned, promo and income per spec (StatisticsType 0, 按规格汇总统计) or per dish and spec (1); SaleNumRatio is the spec's
    /// share of all sold (0) or of the dish's sold number (1).</summary>
    private List<JsonObject> SpecSale(JsonObject body)
    {
        var rows = DishRows(body);
        var bySpec = Long(Get(body, "StatisticsType")) == 0;
        return rows.GroupBy(t => (Dish: bySpec ? 0 : Long(Get(t.D, "ItemId")), Spec: Long(Get(t.D, "SpecId")))).Select(g =>
        {
            var s = Sums(g.Select(t => t.D));
            var dishSold = Sums(rows.Where(t => bySpec || Long(Get(t.D, "ItemId")) == g.Key.Dish).Select(t => t.D)).SaleNum;
            var d = g.First().D;
            return new JsonObject
            {
                ["DishId"] = g.Key.Dish, ["DishName"] = bySpec ? "" : S(Get(d, "ItemName")), ["DishTypeId"] = bySpec ? 0 : Long(Get(d, "ItemTypeId")), ["DishTypeName"] = bySpec ? "" : S(Get(d, "ItemTypeName")),
                ["SpecId"] = g.Key.Spec, ["SpecName"] = S(Get(d, "SpecName")), ["SaleNum"] = s.SaleNum, ["SaleAmount"] = s.SaleAmount, ["PromoAmount"] = s.Promo,
                ["ReturnNum"] = s.ReturnNum, ["ReturnAmount"] = s.ReturnAmount, ["IncomeAmount"] = s.Income, ["SaleNumRatio"] = Ratio(s.SaleNum, dishSold),
            };
        }).ToList();
    }

    /// <summary>部门菜品销售统计: per department (named as the shop's base data names it where the row doesn't), dish, spec and package flag.</summary>
    private List<JsonObject> DepartmentSale(JsonObject body)
    {
        return DishRows(body).GroupBy(t => (Dept: Long(Get(t.D, "DepartmentId")), Dish: Long(Get(t.D, "ItemId")), Spec: Long(Get(t.D, "SpecId")), Flag: Long(Get(t.D, "PackageFlag"))))
            .OrderBy(g => g.Key.Dept).Select(g =>
            {
                var s = Sums(g.Select(t => t.D));
                var row = DishNames(g.First().D);
                row["DepartmentId"] = g.Key.Dept; row["DepartmentName"] = S(Get(g.First().D, "DepartmentName")) is { Length: > 0 } name ? name : S(One("sync_bi_department", "DepartmentId", g.Key.Dept)?["DepartmentName"]);
                row["PackageFlagName"] = g.Key.Flag switch { 1 => "套餐主菜", 2 => "套餐子菜", _ => "普通菜品" };
                row["DishNum"] = s.Num; row["DishAmount"] = s.Amount; row["SaleNum"] = s.SaleNum; row["SaleAmount"] = s.SaleAmount;
                row["ReutrnNum"] = s.ReturnNum; row["ReutrnAmount"] = s.ReturnAmount; row["ReutrnRatio"] = Ratio(s.ReturnNum, s.Num);
                row["GiftNum"] = s.GiftNum; row["GiftAmount"] = s.GiftAmount; row["PromoAmount"] = s.Promo; row["IncomeAmount"] = s.Income; row["ServiceIncomeAmount"] = s.ServiceIncome;
                return row;
            }).ToList();
    }

    /// <summary>加料销售统计: the feeding rows (ItemType 2) per feeding, sold alone (no parent dish) and with a dish.</summary>
    private List<JsonObject> FeedingSale(JsonObject body)
    {
        return DishRows(body, 2).GroupBy(t => Long(Get(t.D, "RequestId")) is var r && r > 0 ? r : Long(Get(t.D, "ItemId"))).Select(g =>
        {
            var row = new JsonObject { ["FeedingId"] = g.Key, ["FeedingName"] = S(Get(g.First().D, "ItemName")) };
            void Put(string prefix, IEnumerable<JsonObject> rows)
            {
                var s = Sums(rows);
                row[prefix + "FeedingSaleNum"] = s.SaleNum; row[prefix + "FeedingReturnNum"] = s.ReturnNum; row[prefix + "FeedingSaleAmount"] = s.SaleAmount; row[prefix + "FeedingReturnAmount"] = s.ReturnAmount;
                row[prefix + "PromoAmount"] = s.Promo; row[prefix + "IncomeAmount"] = s.Income; row[prefix + "ServiceIncomeAmount"] = s.ServiceIncome;
            }
            row["FeedingTotalNum"] = Sums(g.Select(t => t.D)).Num;
            Put("", g.Select(t => t.D));
            Put("Alone", g.Select(t => t.D).Where(d => Long(Get(d, "ParentItemId")) == 0));
            Put("Related", g.Select(t => t.D).Where(d => Long(Get(d, "ParentItemId")) != 0));
            return row;
        }).ToList();
    }

    /// <summary>套餐统计: packages (StatisticsType 1), packages with their child dishes (2) or child dishes with their packages (3).</summary>
    private List<JsonObject> PackageSale(JsonObject body)
    {
        var type = Long(Get(body, "StatisticsType"));
        var rows = Bills(body).SelectMany(b => b.Dishes).Where(d => Long(Get(d, "ItemType")) == 1 && Long(Get(d, "PackageFlag")) == (type == 1 ? 1 : 2)
            && InList(body, "DishTypeIds", Get(d, "ItemTypeId")) && InList(body, "DishIds", Get(d, "ItemId"))).ToList();
        return rows.GroupBy(d => type switch { 1 => S(Get(d, "ItemId")), 2 => S(Get(d, "PackageId")) + "/" + S(Get(d, "ItemId")), _ => S(Get(d, "ItemId")) }).Select(g =>
        {
            var s = Sums(g);
            var d = g.First();
            return new JsonObject
            {
                ["PackageName"] = type == 1 ? S(Get(d, "ItemName")) : string.Join("、", g.Select(x => S(Get(x, "PackageName"))).Distinct()),
                ["DishTypeName"] = S(Get(d, "ItemTypeName")), ["ChildDishName"] = type == 1 ? "" : S(Get(d, "ItemName")),
                ["SaleNum"] = s.SaleNum, ["SaleAmount"] = s.SaleAmount, ["PromoAmount"] = s.Promo, ["IncomeAmount"] = s.Income,
            };
        }).ToList();
    }

    /// <summary>菜品沽清统计: the uploaded sell-out logs of the asked days, one row each, named from the shop's dishes, types, units and staff.</summary>
    private List<JsonObject> DishSaleOut(JsonObject body)
    {
        var saleOutTypes = new Dictionary<long, string> { [1] = "长期沽清", [2] = "今日沽清", [3] = "按总数沽清", [4] = "按周期沽清" };
        var operations = new Dictionary<long, string> { [-2] = "修改售罄数量", [-1] = "修改启停状态", [1] = "增加" };
        return All("uploadedSaleoutLogs").Where(l => InDays(Get(l, "CreatedOn"), body) && InList(body, "DishIds", Get(l, "DishId"))
                && InList(body, "SaleOutTypes", Get(l, "SaleOutType")) && InList(body, "OperationTypes", Get(l, "OperationType")))
            .Select(l => (L: l, Dish: One("sync_bi_dish", "DishId", Long(Get(l, "DishId"))))).Where(t => InList(body, "DishTypeIds", t.Dish?["DishTypeId"]))
            .OrderBy(t => Date(Get(t.L, "CreatedOn"))).Select(t =>
            {
                var (l, dish) = t;
                return new JsonObject
                {
                    ["DishId"] = Long(Get(l, "DishId")), ["DishSerial"] = S(dish?["DishSerial"]), ["DishName"] = S(Get(l, "DishName")),
                    ["DishTypeId"] = Long(dish?["DishTypeId"]), ["DishTypeName"] = S(One("sync_bi_dish_type", "DishTypeId", Long(dish?["DishTypeId"]))?["DishTypeName"]),
                    ["SpecName"] = S(Get(l, "SpecName")), ["UnitId"] = Long(dish?["UnitId"]), ["UnitName"] = S(One("sync_bi_unit", "UnitId", Long(dish?["UnitId"]))?["UnitName"]),
                    ["SaleOutType"] = Long(Get(l, "SaleOutType")), ["SaleOutTypeStr"] = saleOutTypes.GetValueOrDefault(Long(Get(l, "SaleOutType")), ""),
                    ["OperationType"] = Long(Get(l, "OperationType")), ["OperationTypeStr"] = operations.GetValueOrDefault(Long(Get(l, "OperationType")), ""),
                    ["TotalSaleOutNum"] = Dec(Get(l, "TotalSaleNum")), ["OperationTimeStr"] = Date(Get(l, "CreatedOn"))?.ToString("yyyy-MM-dd HH:mm:ss"),
                    ["OperationId"] = Long(Get(l, "CreatedBy")), ["OperationName"] = S(One("sync_bi_staff", "StaffId", Long(Get(l, "CreatedBy")))?["StaffName"]),
                };
            }).ToList();
    }

    // ---- 优惠统计 ----

    /// <summary>The promo rows of the checked-out bills (with their gifts), filtered by the asked promotion codes and promo or activity name.</summary>
    private List<(Bill Bill, JsonObject P)> PromoRows(JsonObject body, string nameField) =>
        Bills(body).SelectMany(b => Promos(b.Upload).Select(p => (b, p)))
            .Where(t => InList(body, "PromotionCodeList", Get(t.p, "PromoCode")) && (S(Get(body, nameField)) is not { Length: > 0 } word || PromoName(t.p).Contains(word)))
            .ToList();

    private static string PromoName(JsonObject p) => S(Get(p, "ActivityName")) is { Length: > 0 } a ? a : S(Get(p, "PromoName"));

    /// <summary>优惠统计: the promo amounts per promotion code and promo (activity) name.</summary>
    private List<JsonObject> PromoSummary(JsonObject body) =>
        PromoRows(body, "PromoName").GroupBy(t => (Code: Long(Get(t.P, "PromoCode")), Name: PromoName(t.P))).OrderBy(g => g.Key.Code).Select(g => new JsonObject
        {
            ["PromotionCode"] = g.Key.Code, ["PromotionCodeTypeName"] = S(Get(g.First().P, "PromoName")), ["PromotionCodeName"] = g.Key.Name, ["ActivityName"] = S(Get(g.First().P, "ActivityName")),
            ["PromoAmount"] = Total(g.Select(t => t.P), "TotalPromoAmount"),
        }).ToList();

    /// <summary>The names of the order sources and order types: the descriptions of OrderSourceType and OrderType.</summary>
    private static readonly Dictionary<long, string> OrderSources = new()
    {
        [0] = "未知", [1] = "POS", [2] = "收银台", [3] = "移动POS", [4] = "扫码点餐", [5] = "小程序扫码点餐", [6] = "H5扫码点餐", [7] = "微信扫码点餐", [8] = "支付宝扫码点餐", [9] = "云闪付扫码点餐",
        [10] = "电子菜谱", [11] = "自助点餐机", [12] = "预订", [13] = "自助预订", [14] = "门店预约", [15] = "小程序预约", [16] = "小程序预订", [17] = "小程序收银", [18] = "小程序自提",
        [19] = "小程序桌边点餐", [20] = "小程序外卖", [21] = "POS点菜", [22] = "PC点菜", [23] = "排队", [24] = "美团", [25] = "饿了么", [26] = "京东", [27] = "淘宝闪购", [28] = "抖音",
        [29] = "抖音团购", [30] = "美团团购", [31] = "团餐配送", [32] = "自配送", [33] = "其他自配送", [34] = "开台", [35] = "MPOS开台",
    };
    private static readonly Dictionary<long, string> OrderTypes = new()
    {
        [0] = "未知", [1] = "堂食", [2] = "外卖", [3] = "自提", [4] = "预约送达", [7] = "外带", [8] = "团餐", [9] = "ERP订单", [10] = "会议餐", [11] = "草稿", [12] = "待处理", [13] = "已结账",
        [14] = "预付", [15] = "出售单", [16] = "员工餐", [17] = "宾客", [18] = "小程序", [19] = "店内外卖", [20] = "店内点餐", [21] = "扫码点单", [22] = "营销订单", [23] = "设备下单", [24] = "预点菜", [25] = "快餐订单",
    };

    /// <summary>优惠统计明细: the bills with such promos (and the asked bill number), their origin and these promos' amounts.</summary>
    private List<JsonObject> PromoDetail(JsonObject body) =>
        PromoRows(body, "ActivityName").Where(t => S(Get(body, "OrderNo")) is not { Length: > 0 } no || S(Get(t.Bill.C, "SerialNumber")).Contains(no))
            .GroupBy(t => t.Bill).Select(g =>
            {
                var c = g.Key.C;
                return new JsonObject
                {
                    ["TableInfo"] = S(Get(c, "TableNames")), ["FlowNo"] = S(Get(c, "FlowNo")), ["OrderNo"] = S(Get(c, "SerialNumber")),
                    ["OriginAmount"] = Dec(Get(c, "TotalOriginAmount")), ["PromoAmount"] = Total(g.Select(t => t.P), "TotalPromoAmount"),
                    ["OrderType"] = S(Get(c, "OrderType")), ["OrderTypeStr"] = OrderTypes.GetValueOrDefault(Long(Get(c, "OrderType")), ""),
                    ["OrderSource"] = S(Get(c, "OrderSource")), ["OrderSourceStr"] = OrderSources.GetValueOrDefault(Long(Get(c, "OrderSource")), ""),
                    ["BusinessDate"] = g.Key.Day.ToString("yyyy-MM-dd"), ["BusinessDateStr"] = g.Key.Day.ToString("yyyy-MM-dd"),
                    ["BillDate"] = Date(Get(c, "BillDate"))?.ToString("yyyy-MM-dd HH:mm:ss"), ["BillDateStr"] = Date(Get(c, "BillDate"))?.ToString("yyyy-MM-dd HH:mm:ss"),
                };
            }).ToList();

    // ---- 储值报表 ----

    /// <summary>储值余额汇总: the member cards' balances (self, given, total) by the shop (SumarryType 0) or by card type (otherwise).</summary>
    private List<JsonObject> RechargeBalance(JsonObject body, JsonObject shop) =>
        All("cards").Where(c => InList(body, "CardTypeList", 1)).GroupBy(c => Long(Get(body, "SumarryType")) == 0 ? "" : S(c["CardTypeName"])).Select(g => new JsonObject
        {
            ["CardType"] = 1, ["CardTypeName"] = g.Key == "" ? "会员卡" : g.Key, ["OrgName"] = S(shop?["ShopName"]),
            ["SelfAmount"] = Total(g, "Money"), ["GiveAmount"] = Total(g, "PresentMoney"), ["RechargeAmount"] = Total(g, "TotalMoney"),
        }).ToList();

    /// <summary>The stand-in's balance-flow business types as the 储值明细 filter names them (储值_现金充值 31 … 储值_其他充值 36 recharges, 37 use, 40 adjustment).</summary>
    private static readonly Dictionary<long, string> FlowTypes = new() { [1] = "会员充值", [7] = "会员支付", [8] = "会员消费支付", [11] = "余额调增", [12] = "余额调减" };

    private static bool FlowTypeAsked(JsonObject body, long type) => IdSet(body, "BusinessTypeList") is not { } asked
        || asked.Any(a => a switch { >= 31 and <= 36 => type is 1 or 16 or 18 or 19 or 20 or 21 or 22 or 23 or 27 or 28, 37 => type is 7 or 8 or 17, 40 => type is 11 or 12, _ => a == type });

    /// <summary>储值明细: one row per card and business number of the balance flows on the asked days: the self and given balances before, the change and after.</summary>
    private List<JsonObject> RechargeDetail(JsonObject body, JsonObject shop)
    {
        var word = S(Get(body, "MemberInfo"));
        return All("balanceFlows").Where(f => InDays(Get(f, "CreatedOn"), body) && FlowTypeAsked(body, Long(Get(f, "BusinessType")))
                && (S(Get(body, "OrderNo")) is not { Length: > 0 } no || S(Get(f, "BusinessNo")).Contains(no)))
            .GroupBy(f => (Card: Long(Get(f, "CardId")), No: S(Get(f, "BusinessNo")), Type: Long(Get(f, "BusinessType"))))
            .Select(g => (G: g, Card: One("cards", "CardId", g.Key.Card)))
            .Where(t => t.Card != null && InList(body, "CardTypeList", 1) && (S(Get(body, "CardNo")) is not { Length: > 0 } cardNo || S(t.Card["CardFaceNo"]) == cardNo)
                && (word == "" || S(t.Card["MemberName"]).Contains(word) || S(t.Card["Mobile"]).Contains(word)))
            .OrderBy(t => Date(Get(t.G.First(), "CreatedOn"))).Select(t =>
            {
                var (g, card) = t;
                JsonObject Flow(int account) => g.FirstOrDefault(f => Long(Get(f, "BalanceAccountType")) == account);
                decimal Change(JsonObject f) => f == null ? 0 : (Long(Get(f, "IsAdd")) == 1 ? 1 : -1) * Dec(Get(f, "ChangeMoney"));
                var (self, gift) = (Flow(1), Flow(2));
                var when = Date(Get(g.First(), "CreatedOn")) ?? DateTime.MinValue;
                var row = new JsonObject
                {
                    ["CardNo"] = S(card["CardFaceNo"]), ["CardType"] = 1, ["MemberName"] = S(card["MemberName"]), ["CardTypeName"] = S(card["CardTypeName"]), ["Phone"] = S(card["Mobile"]),
                    ["OpenCardOrgName"] = S(shop?["ShopName"]), ["OrgName"] = S(shop?["ShopName"]), ["OrderNo"] = g.Key.No, ["BusinessType"] = g.Key.Type,
                    ["BusinessTypeStr"] = FlowTypes.GetValueOrDefault(g.Key.Type, ""), ["Description"] = FlowTypes.GetValueOrDefault(g.Key.Type, ""), ["OperatorName"] = S(Get(g.First(), "CreatedName")),
                    ["BeforeSelfBalance"] = self == null ? Dec(card["Money"]) : Dec(Get(self, "PreBalance")), ["BeforeGiveAmount"] = gift == null ? Dec(card["PresentMoney"]) : Dec(Get(gift, "PreBalance")),
                    ["ChangeSelfBalance"] = Change(self), ["ChangeGiveAmount"] = Change(gift), ["ChangeRechargeAmount"] = Change(self) + Change(gift),
                    ["OperatorTime"] = when.ToString("yyyy-MM-dd HH:mm:ss"), ["OperatorTimeStr"] = when.ToString("yyyy-MM-dd HH:mm:ss"),
                };
                row["AfterSelfBalance"] = Dec(row["BeforeSelfBalance"]) + Change(self);
                row["AfterGiveAmount"] = Dec(row["BeforeGiveAmount"]) + Change(gift);
                row["AfterRechargeAmount"] = Dec(row["AfterSelfBalance"]) + Dec(row["AfterGiveAmount"]);
                return row;
            }).ToList();
    }

    // ---- 团购券对账 ----

    private static readonly Dictionary<long, string> Platforms = new() { [5] = "饿了么", [6] = "美团", [25] = "抖音", [29] = "自有平台", [30] = "饿了么多券", [31] = "美团多券", [32] = "抖音多券", [33] = "抖音生活服务券" };

    /// <summary>One row per consumed third-party coupon: its platform, item, amounts, verify record and bill; reconciled (1) once its bill was uploaded
    /// checked out, else not (2). The day is the bill's business day (DateType 0) or the verify day (1).</summary>
    private List<JsonObject> CouponRows(JsonObject body, JsonObject shop)
    {
        return All("thirdCoupons").Where(IsConsumed).Select(c =>
        {
            var record = One("thirdCouponVerifyRecords", "ThirdCouponVerifyReordNo", S(c["ThirdCouponVerifyReordNo"]));
            var upload = One("uploadedConsumptions", "LocalConsumptionId", Long(record?["ConsumptionId"]));
            var bill = Get(upload, "consumption") as JsonObject;
            var verified = Date(record?["CreatedOn"]) ?? DateTime.Now;
            var settled = Long(Get(bill, "ConsumptionStatus")) is 99 or 100;
            var template = c["ThirdCouponTemplateVModel"] as JsonObject;
            var (face, sale, userPay, received) = (Dec(c["FaceAmount"]), Dec(c["SalePrice"]), Dec(c["UserPayAmount"]), Dec(c["MerchantActualReceivedAmount"]));
            var platform = Long(c["ThirdPlatformType"]);
            return new JsonObject
            {
                ["ThirdPlatformType"] = platform, ["ThirdPlatformName"] = Platforms.GetValueOrDefault(platform, ""), ["CouponItemId"] = S(template?["ThirdCouponItemId"]),
                ["CouponItemName"] = S(template?["ThirdCouponItemName"]) is { Length: > 0 } n ? n : S(template?["ThirdCouponItemId"]), ["ShopName"] = S(shop?["ShopName"]), ["OrgName"] = S(shop?["ShopName"]),
                ["BusinessDate"] = (Date(Get(bill, "BusinessDate")) ?? verified.Date).ToString("yyyy-MM-dd"), ["VerifyDate"] = verified.ToString("yyyy-MM-dd HH:mm:ss"),
                ["BusinessDateStr"] = (Date(Get(bill, "BusinessDate")) ?? verified.Date).ToString("yyyy-MM-dd"), ["VerifyDateStr"] = verified.ToString("yyyy-MM-dd HH:mm:ss"),
                ["CouponCode"] = S(c["CouponCode"]), ["VerifyRecordNum"] = 1, ["VerifyNum"] = 1, ["RecordType"] = 1, ["RecordTypeStr"] = "核销",
                ["CouponFaceAmount"] = face, ["CouponSalePrice"] = sale, ["CouponDeductAmount"] = face, ["MerchantDiscountAmount"] = face - sale, ["UserPayAmount"] = userPay,
                ["PlatformPromoAmount"] = sale - userPay, ["MerchantPromoAmount"] = face - sale, ["MerchantActualReceivedAmount"] = received,
                ["PlatformCommissionAmount"] = userPay - received > 0 ? userPay - received : 0, ["EstimatedActualReceivedAmount"] = received,
                ["ReconciliationStatus"] = settled ? 1 : 2, ["ReconciliationStatusStr"] = settled ? "已对账" : "未对账", ["ReconciliationErrMsg"] = settled ? "" : "账单未结账",
                ["ConsumptionId"] = Long(record?["ConsumptionId"]), ["ConsumptionSerialNumber"] = S(record?["ConsumptionSerialNumber"]),
                ["ConsumptionStatus"] = Long(Get(bill, "ConsumptionStatus")), ["ConsumptionStatusStr"] = settled ? "已结账" : "", ["OrderSource"] = Long(Get(bill, "OrderSource")),
                ["OrderSourceDesc"] = OrderSources.GetValueOrDefault(Long(Get(bill, "OrderSource")), ""),
            };
        }).Where(r => InDays(r[Long(Get(body, "DateType")) == 1 ? "VerifyDate" : "BusinessDate"], body) && InList(body, "CouponSourceList", r["ThirdPlatformType"])
            && (Long(Get(body, "ReconciliationStatus")) is var status && (status == 0 || (status == 1) == (Long(r["ReconciliationStatus"]) == 1)))
            && (S(Get(body, "CouponName")) is not { Length: > 0 } name || S(r["CouponItemName"]).Contains(name))).ToList();
    }

    /// <summary>团购券对账: the consumed coupons per day (StatisticalPeriod 1) or for the range (2), platform and coupon item (StatisticsType 1) or sale price (2).</summary>
    private List<JsonObject> CouponReconciliationSummary(JsonObject body, JsonObject shop)
    {
        var amounts = new[] { "VerifyRecordNum", "VerifyNum", "CouponFaceAmount", "CouponDeductAmount", "MerchantDiscountAmount", "UserPayAmount", "PlatformPromoAmount", "MerchantPromoAmount", "MerchantActualReceivedAmount", "PlatformCommissionAmount", "EstimatedActualReceivedAmount" };
        return CouponRows(body, shop).GroupBy(r => (Day: Long(Get(body, "StatisticalPeriod")) == 2 ? "" : S(r["BusinessDate"]), Platform: Long(r["ThirdPlatformType"]),
                Key: Long(Get(body, "StatisticsType")) == 2 ? S(r["CouponSalePrice"]) : S(r["CouponItemId"]))).Select(g =>
            {
                var row = g.First().DeepClone().AsObject();
                foreach (var a in amounts) row[a] = g.Sum(r => Dec(r[a]));
                row["ReconciliationStatus"] = g.All(r => Long(r["ReconciliationStatus"]) == 1) ? 1 : 2;
                return row;
            }).ToList();
    }

    /// <summary>团购券对账明细: the consumed coupons one by one, filtered by platform, item, code and reconciliation state.</summary>
    private List<JsonObject> CouponReconciliationDetail(JsonObject body, JsonObject shop) =>
        CouponRows(body, shop).Where(r => (Long(Get(body, "ThirdPlatformType")) is var p && (p == 0 || p == Long(r["ThirdPlatformType"])))
            && (S(Get(body, "CouponItemId")) is not { Length: > 0 } item || S(r["CouponItemId"]) == item) && (S(Get(body, "CouponCode")) is not { Length: > 0 } code || S(r["CouponCode"]).Contains(code))).ToList();

    // ---- 经营报表：账单异常、菜品异常 ----

    /// <summary>账单异常统计 by ExceptionType: 1 反结账 (bills settled again; the refunds made), 2 整单退款 (returned bills, status 102), 3 部分退款 (bills with
    /// part returns; their refunds), 4 折扣 (whole-bill and item manual discounts and reductions), 5 功能组件 (抹零), 6 优惠销售 (免单 and gifts, given dishes among them).</summary>
    private List<JsonObject> ConsumptionExceptions(JsonObject body)
    {
        var type = Long(Get(body, "ExceptionType")) is var t && t > 0 ? t : 1;
        var names = new Dictionary<long, string> { [1] = "反结账", [2] = "整单退款", [3] = "部分退款", [4] = "折扣", [5] = "功能组件", [6] = "优惠销售" };
        var codes = new Dictionary<long, long[]> { [4] = new long[] { 10, 11, 14, 15 }, [5] = new long[] { 18 }, [6] = new long[] { 16, 17 } };
        var rows = new List<JsonObject>();
        foreach (var (upload, c) in Uploads(body).Where(u => S(Get(body, "OrderNo")) is not { Length: > 0 } no || S(Get(u.C, "SerialNumber")).Contains(no)))
        {
            JsonObject Row(decimal amount, string reason, string auth, string op, JsonNode when) => new()
            {
                ["BusinessDate"] = Date(Get(c, "BusinessDate"))?.ToString("yyyy-MM-dd"), ["BusinessDateStr"] = Date(Get(c, "BusinessDate"))?.ToString("yyyy-MM-dd"),
                ["ExceptionType"] = type, ["ExceptionTypeStr"] = names[type], ["ExceptionAmount"] = amount, ["Reason"] = reason, ["Authorizer"] = auth, ["OperatorName"] = op,
                ["OperatorTime"] = Date(when)?.ToString("yyyy-MM-dd HH:mm:ss"), ["OperatorTimeStr"] = Date(when)?.ToString("yyyy-MM-dd HH:mm:ss"), ["OrderNo"] = S(Get(c, "SerialNumber")),
                ["BillDate"] = Date(Get(c, "BillDate"))?.ToString("yyyy-MM-dd HH:mm:ss"), ["BillDateStr"] = Date(Get(c, "BillDate"))?.ToString("yyyy-MM-dd HH:mm:ss"),
                ["OriginAmount"] = Dec(Get(c, "TotalOriginAmount")), ["IncomeAmount"] = Dec(Get(c, "TotalIncomeAmount")),
            };
            var refunds = Part(upload, "payRefunds");
            var refunded = Total(refunds, "RefundAmount");
            if (type == 1 && Long(Get(c, "ResettleCount")) > 0) rows.Add(Row(refunded, "", "", S(Get(c, "LastCheckoutStaffName")), Get(c, "LastResettleTime")));
            // a returned bill: its refunds, and as sold what its dishes came to before they were returned (the bill's own amounts are what is left, 0)
            if (type == 2 && Long(Get(c, "ConsumptionStatus")) == 102)
            {
                var row = Row(refunded, S(Get(c, "CancelReason")), S(refunds.FirstOrDefault()?["AuthName"]), S(Get(c, "CheckoutStaffName")), Get(c, "CancelTime"));
                row["OriginAmount"] = Part(upload, "orderDishes").Where(d => Long(Get(d, "ParentItemId")) == 0).Sum(Origin);
                rows.Add(row);
            }
            if (type == 3 && Long(Get(c, "ReturnStatus")) == 2) rows.Add(Row(refunded, "", S(refunds.FirstOrDefault()?["AuthName"]), S(refunds.FirstOrDefault()?["CreatedName"]), refunds.FirstOrDefault()?["CreatedOn"]));
            if (codes.TryGetValue(type, out var promoCodes))
                rows.AddRange(Promos(upload).Where(p => promoCodes.Contains(Long(Get(p, "PromoCode"))))
                    .Select(p => Row(Dec(Get(p, "TotalPromoAmount")), S(Get(p, "Reason")), S(Get(p, "AuthName")), S(Get(p, "CreatedName")), Get(p, "CreatedOn"))));
        }
        return rows.OrderBy(r => S(r["OperatorTime"])).ToList();
    }

    /// <summary>菜品异常统计 by ExceptionType: 7 菜品赠送 (given dish rows), 8 菜品废弃 (returned rows), 4 折扣 (item manual discount promos), 9 改价 (dishes whose price
    /// was changed: the price before the change over the last one, from ChangePriceExtra).</summary>
    private List<JsonObject> DishExceptions(JsonObject body)
    {
        var type = Long(Get(body, "ExceptionType")) is var t && t > 0 ? t : 7;
        var names = new Dictionary<long, string> { [4] = "折扣", [7] = "菜品赠送", [8] = "菜品废弃", [9] = "改价", [10] = "时价菜品调整" };
        var rows = new List<JsonObject>();
        // a dish row's json text field (its business extra, its price change) as an object, empty when unset
        static JsonObject Extra(JsonObject d, string name) => JsonNode.Parse(S(Get(d, name)) is { Length: > 0 } x ? x : "{}") as JsonObject;
        foreach (var (upload, c) in Uploads(body).Where(u => S(Get(body, "OrderNo")) is not { Length: > 0 } no || S(Get(u.C, "SerialNumber")).Contains(no)))
        {
            var dishes = Part(upload, "orderDishes").Where(d => Long(Get(d, "ItemType")) == 1 && InList(body, "DishIds", Get(d, "ItemId"))).ToList();
            JsonObject Row(JsonObject d, decimal amount, string reason, string auth, string op, JsonNode when) => new()
            {
                ["BusinessDate"] = Date(Get(c, "BusinessDate"))?.ToString("yyyy-MM-dd"), ["BusinessDateStr"] = Date(Get(c, "BusinessDate"))?.ToString("yyyy-MM-dd"),
                ["ExceptionType"] = type, ["ExceptionTypeStr"] = names.GetValueOrDefault(type, ""), ["DishName"] = S(Get(d, "ItemName")), ["DishNum"] = Dec(Get(d, "ItemNum")),
                ["DishOriginAmount"] = Origin(d), ["ExceptionAmount"] = amount, ["Reason"] = reason, ["Authorizer"] = auth, ["OperatorName"] = op,
                ["OperatorTime"] = Date(when)?.ToString("yyyy-MM-dd HH:mm:ss"), ["OperatorTimeStr"] = Date(when)?.ToString("yyyy-MM-dd HH:mm:ss"), ["OrderNo"] = S(Get(c, "SerialNumber")),
                ["BillDate"] = Date(Get(c, "BillDate"))?.ToString("yyyy-MM-dd HH:mm:ss"), ["BillDateStr"] = Date(Get(c, "BillDate"))?.ToString("yyyy-MM-dd HH:mm:ss"),
            };
            // a gift's reason is kept in its row's business extra (GiftReasonName)
            if (type == 7) rows.AddRange(dishes.Where(d => Long(Get(d, "IsReturn")) == 0 && Long(Get(d, "FreeType")) != 0)
                .Select(d => Row(d, Dec(Get(d, "ItemOriginAmount")), S(Get(Extra(d, "BusinessExtra"), "GiftReasonName")), "", S(Get(d, "CreatedName")), Get(d, "CreatedOn"))));
            // a returned bill (退单) marks its rows returned only: its reason and time are the bill's
            if (type == 8) rows.AddRange(dishes.Where(d => Long(Get(d, "IsReturn")) != 0)
                .Select(d => Row(d, Origin(d), S(Get(d, "ReturnReason")) is { Length: > 0 } reason ? reason : S(Get(c, "CancelReason")), S(Get(d, "ReturnAuthName")),
                    S(Get(d, "ReturnStaffName")), Date(Get(d, "ReturnTime")) is { Year: > 1 } ? Get(d, "ReturnTime") : Get(c, "CancelTime"))));
            if (type == 9) rows.AddRange(dishes.Where(d => Long(Get(d, "IsChangePrice")) == 1).Select(d => (D: d, X: Extra(d, "ChangePriceExtra")))
                .Select(t => Row(t.D, (Dec(Get(t.X, "OriginalPrice")) - Dec(Get(t.X, "LastPrice"))) * Dec(Get(t.D, "ItemNum")), S(Get(t.X, "Reason")), "", S(Get(t.X, "OperatorName")), Get(t.X, "LastChangeTime"))));
            // an item discount names its dish by the dish's group flag (ItemGroupUniFlag; the POS leaves its ItemId 0)
            if (type == 4) rows.AddRange(Part(upload, "promos").Where(p => Long(Get(p, "PromoCode")) is 10 or 11)
                .Select(p => (P: p, D: dishes.FirstOrDefault(d => Flag(d) == S(Get(p, "ItemGroupUniFlag"))) ?? dishes.FirstOrDefault(d => Long(Get(p, "ItemId")) > 0 && Long(Get(d, "ItemId")) == Long(Get(p, "ItemId")))))
                .Where(t => InList(body, "DishIds", t.D?["ItemId"] ?? Get(t.P, "ItemId")))
                .Select(t => Row(t.D ?? new JsonObject { ["ItemName"] = S(Get(t.P, "ItemName")), ["ItemNum"] = Dec(Get(t.P, "ItemNum")) },
                    Dec(Get(t.P, "TotalPromoAmount")), S(Get(t.P, "Reason")), S(Get(t.P, "AuthName")), S(Get(t.P, "CreatedName")), Get(t.P, "CreatedOn"))));
        }
        return rows.OrderBy(r => S(r["OperatorTime"])).ToList();
    }
}
