// Cloud stand-in: a member's bills as the member pages read them (会员消费明细, 消费详情, the card's 消费信息), from the bills uploaded by
// sync/UploadConsumption.
using System.Text.Json.Nodes;

partial class Store
{
    /// <summary>The member's uploaded bills checked out (ConsumptionStatus 99 结账, 100 离台), latest first.</summary>
    private List<JsonObject> MemberBills(long memberId) =>
        All("uploadedConsumptions").Where(u => memberId > 0 && Long(Get(Get(u, "consumption") as JsonObject, "MemberId")) == memberId && CheckedOut(u))
            .OrderByDescending(BillEndTime).ToList();

    /// <summary>When a bill ended: its EndTime, else when it was uploaded.</summary>
    private static DateTime BillEndTime(JsonObject upload) =>
        Date(Get(Get(upload, "consumption") as JsonObject, "EndTime")) is { Year: > 2000 } end ? end : Date(Get(upload, "UploadTime")) ?? DateTime.MinValue;

    /// <summary>会员消费明细: one row per bill of the member (ConsumeFlowListResponse), ended within BeginTime..EndTime when given.</summary>
    public object ConsumeFlowList(JsonObject body)
    {
        var begin = IsSet(Get(body, "BeginTime")) ? Date(Get(body, "BeginTime")) : null;
        var end = IsSet(Get(body, "EndTime")) ? Date(Get(body, "EndTime")) : null;
        var rows = MemberBills(Long(Get(body, "MemberId"))).Where(u => (begin == null || BillEndTime(u) >= begin) && (end == null || BillEndTime(u) <= end)).Select(u =>
        {
            var c = Get(u, "consumption") as JsonObject;
            return new JsonObject
            {
                ["Id"] = Long(u["CloudConsumptionId"]), ["OrgId"] = Long(Get(c, "OrgId")), ["ShopName"] = Get(c, "ShopName")?.ToString(), ["ConsumptionId"] = Long(u["CloudConsumptionId"]),
                ["SerialNumber"] = Get(c, "SerialNumber")?.ToString(), ["MemberId"] = Long(Get(c, "MemberId")), ["MemberName"] = Get(c, "MemberName")?.ToString(),
                ["MemberMobile"] = Get(c, "MemberMobile")?.ToString(), ["TotalActualAmount"] = Dec(Get(c, "TotalActualAmount")), ["EndTime"] = BillEndTime(u).ToString("yyyy-MM-dd HH:mm:ss"),
            };
        });
        return Page(rows, body);
    }

    /// <summary>消费详情: the uploaded bill (by its cloud id) as the POS's ConsumptionLogic json: the consumption, its orders with their dishes (package dishes,
    /// feedings and cooking ways under their dish) and fees, its pays with their refunds, its promos and deposits; live rows (StatusCode 1) only.</summary>
    public string ConsumptionDetail(long consumptionId, long orgId)
    {
        var upload = All("uploadedConsumptions").FirstOrDefault(u => Long(u["CloudConsumptionId"]) == consumptionId
            && (orgId == 0 || Long(Get(Get(u, "consumption") as JsonObject, "OrgId")) == orgId));
        if (upload == null) return null;
        var dishes = Part(upload, "orderDishes").OrderBy(d => Long(Get(d, "SortIndex"))).Select(d =>
        {
            var item = d.DeepClone().AsObject();
            item["Guid"] = S(Get(d, "UId")) is { Length: > 0 } uid ? uid : S(Get(d, "Id"));
            item["ItemPrice"] = Dec(Get(d, "ItemOriginPrice"));
            item["Quantity"] = Dec(Get(d, "ItemNum"));
            item["IsShopCart"] = false;
            item["FeedItems"] = new JsonArray(); item["CookItems"] = new JsonArray(); item["ChildItems"] = new JsonArray();
            return item;
        }).ToList();
        var byId = dishes.ToDictionary(d => Long(Get(d, "Id")));
        var roots = new List<JsonObject>();
        foreach (var d in dishes)
        {
            if (byId.TryGetValue(Long(Get(d, "ParentItemId")), out var parent) && Long(Get(d, "ParentItemId")) > 0)
                parent[Long(Get(d, "IsFeeding")) == 1 ? "FeedItems" : Long(Get(d, "RequestId")) > 0 ? "CookItems" : "ChildItems"]!.AsArray().Add(d);
            else
                roots.Add(d);
        }
        var fees = Part(upload, "orderFees");
        var refunds = Part(upload, "payRefunds");
        var logic = new JsonObject
        {
            ["Consumption"] = Get(upload, "consumption")?.DeepClone(),
            ["Orders"] = new JsonArray(Part(upload, "orders").OrderBy(o => Date(Get(o, "CreatedOn"))).Select(o => (JsonNode)new JsonObject
            {
                ["Order"] = o.DeepClone(),
                ["OrderItems"] = new JsonArray(roots.Where(d => Long(Get(d, "OrderId")) == Long(Get(o, "Id"))).Select(d => d.DeepClone()).ToArray()),
                ["OrderFees"] = new JsonArray(fees.Where(f => Long(Get(f, "OrderId")) == Long(Get(o, "Id"))).Select(f => f.DeepClone()).ToArray()),
            }).ToArray()),
            ["Pays"] = new JsonArray(Part(upload, "pays").Select(p => (JsonNode)new JsonObject
            {
                ["Pay"] = p.DeepClone(),
                ["Refunds"] = new JsonArray(refunds.Where(r => Long(Get(r, "PaymentId")) == Long(Get(p, "Id"))).Select(r => r.DeepClone()).ToArray()),
            }).ToArray()),
            ["ConsumptionPromos"] = new JsonArray(Part(upload, "promos").Select(p => { var x = p.DeepClone().AsObject(); x["Quantity"] = Dec(Get(p, "ItemNum")); return (JsonNode)x; }).ToArray()),
            ["ConsumptionDeposits"] = new JsonArray(Part(upload, "deposits").Select(d => d.DeepClone()).ToArray()),
        };
        return logic.ToJsonString();
    }

    /// <summary>The card's 消费信息: its member's checked-out bills, how many, their amount, the last one's time.</summary>
    private void WithConsumeInfo(JsonObject card, JsonObject copy)
    {
        var bills = MemberBills(Long(card["MemberId"]));
        copy["ConsumeTimes"] = bills.Count;
        copy["ConsumeAmount"] = bills.Sum(u => Dec(Get(Get(u, "consumption") as JsonObject, "TotalActualAmount")));
        copy["LastConsumeTime"] = bills.Count > 0 ? BillEndTime(bills[0]).ToString("yyyy-MM-dd HH:mm:ss") : null;
    }

    /// <summary>The card header's texts: the member's sex (1 男, 2 女) and birthday, in the Gregorian and the Chinese calendar.</summary>
    private static void WithHeader(JsonObject card, JsonObject copy)
    {
        copy["SexStr"] = Long(card["Sex"]) switch { 1 => "男", 2 => "女", _ => "未知" };
        if (Date(card["Birthday"]) is not { Year: > 1900 } birthday) return;
        var lunar = new System.Globalization.ChineseLunisolarCalendar();
        var (year, month, day) = (lunar.GetYear(birthday), lunar.GetMonth(birthday), lunar.GetDayOfMonth(birthday));
        var leap = lunar.GetLeapMonth(year);
        var isLeap = leap > 0 && month == leap;
        if (leap > 0 && month >= leap) month--;
        string[] months = { "正", "二", "三", "四", "五", "六", "七", "八", "九", "十", "冬", "腊" }, tens = { "初", "十", "廿", "三" }, ones = { "十", "一", "二", "三", "四", "五", "六", "七", "八", "九" };
        copy["GregorianCalendarBirthdayStr"] = birthday.ToString("yyyy-MM-dd");
        copy["ChineseCalendarBirthdayStr"] = $"农历{(isLeap ? "闰" : "")}{months[month - 1]}月{(day == 10 ? "初十" : day == 20 ? "二十" : day == 30 ? "三十" : tens[day / 10] + ones[day % 10])}";
    }
}

partial class Store
{
    /// <summary>The staff member working the request being answered and the remark it gives (a change's reason), set by SetRequest before each route runs;
    /// the flows and orders the request writes keep them.</summary>
    public (long Id, string Name) Operator;
    public string Remark;
    public string ShopName;

    /// <summary>The request's staff member, its StaffId (recharges, card sales, equities cards, invoices; named from the shop's staff, else by the headers
    /// when it is the signed-in staff) else the signed-in staff its headers name, and its Remark: the body's own fields or those of its "param".</summary>
    public void SetRequest(JsonObject body, JsonObject shop, JsonObject user)
    {
        ShopName = shop?["ShopName"]?.ToString();
        var param = Get(body, "param") as JsonObject ?? body;
        var staffId = Long(Get(param, "StaffId"));
        var signedIn = (Id: Long(user?["OperUserId"]), Name: user?["OperUserName"]?.ToString());
        Operator = staffId > 0 ? (staffId, One("sync_bi_staff", "StaffId", staffId)?["StaffName"]?.ToString() ?? (staffId == signedIn.Id ? signedIn.Name : null)) : signedIn;
        Remark = Get(param, "Remark")?.ToString();
    }
}
