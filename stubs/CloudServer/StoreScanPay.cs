// Cloud stand-in: the Store's work for consumption scan pay (barcodePay: paying until the test hook sets 2 = paid or 3 = failed, refunds from the recorded pay), third-party coupon consume/revoke on data/thirdCoupons.json, and wine cabinet locations / expiry labels.
// Also wine deposits / take-outs on data/wineOrders.json (remaining quantities, status 1 saving, 2 all taken out), a record per dish and operation in wineRecords (OperateType 1 deposit, 2 take-out), and the wine dish list of data/wineDishes.json.
using System.Text.Json.Nodes;

partial class Store
{
    /// <summary>Pay results a test set for one trade (POST /test/SetPayResult with tradeNo); a trade without one takes PayResult.</summary>
    public readonly Dictionary<string, int> TradePayResults = new();

    /// <summary>The test hook: with tradeNo it sets that trade's result, without it the result of every payment (as before).</summary>
    public int SetPayResult(string tradeNo, int executeStatus) =>
        string.IsNullOrWhiteSpace(tradeNo) ? PayResult = executeStatus : TradePayResults[tradeNo.Trim()] = executeStatus;

    // ---- scan pay: ExecuteStatus 1 paying, 2 paid, 3 failed ----
    private const int ScanPaying = 1, ScanPaid = 2, ScanFailed = 3;

    /// <summary>A paying trade takes the result the test set (for the trade, else for all payments); paid or failed stays.</summary>
    private JsonObject Settle(JsonObject pay)
    {
        if (Long(pay["ExecuteStatus"]) != ScanPaying) return pay;
        var tradeNo = pay["TradeNo"]?.ToString();
        var result = TradePayResults.TryGetValue(tradeNo, out var r) ? r : PayResult;
        if (result == ScanPaid)
        {
            pay["ExecuteStatus"] = ScanPaid;
            pay["ExecuteErrorMsg"] = null;
            pay["ThirdTradeNo"] = "BP" + pay["Id"];
            pay["SuccessTime"] = Now();
        }
        else if (result == ScanFailed)
        {
            pay["ExecuteStatus"] = ScanFailed;
            pay["ExecuteErrorMsg"] = "顾客支付失败";
        }
        return pay;
    }

    public JsonObject BarcodePay(JsonObject body)
    {
        var tradeNo = TradeNo(body);
        if (One("barcodePays", "TradeNo", tradeNo) is { } old) return Settle(old);
        var barCode = S(body, "BarCode");
        if (string.IsNullOrWhiteSpace(barCode)) throw new Refused("付款码不能为空");
        var amount = Dec(Get(body, "PayActualAmount")) is var a && a > 0 ? a : Dec(Get(body, "OperationAmount"));
        if (amount <= 0) throw new Refused("支付金额必需大于0");
        return Settle(Add("barcodePays", new JsonObject
        {
            ["TradeNo"] = tradeNo, ["ExecuteStatus"] = ScanPaying, ["ExecuteErrorMsg"] = "等待顾客付款", ["Amount"] = amount, ["RefundedAmount"] = 0,
            ["BarCode"] = barCode, ["JhfMerchantCode"] = S(body, "JhfMerchantCode"), ["PaymentAccountType"] = Long(Get(body, "PaymentAccountType")),
            ["ConsumptionId"] = Long(Get(body, "ConsumptionId")), ["ConsumptionSerialNumber"] = S(body, "ConsumptionSerialNumber"), ["CreatedOn"] = Now(),
        }));
    }

    public JsonObject BarcodePayQuery(string tradeNo) =>
        Settle(One("barcodePays", "TradeNo", tradeNo ?? "") ?? throw new Refused("支付单不存在"));

    public JsonObject BarcodePayRefund(JsonObject body)
    {
        var refundTradeNo = S(body, "RefundTradeNo");
        if (string.IsNullOrWhiteSpace(refundTradeNo)) throw new Refused("退款单号不能为空");
        if (One("barcodeRefunds", "TradeNo", refundTradeNo) is { } old) return old;
        var pay = One("barcodePays", "TradeNo", TradeNo(body)) ?? throw new Refused("支付单不存在");
        if (Long(Settle(pay)["ExecuteStatus"]) != ScanPaid) throw new Refused("原支付未完成，不能退款");
        var amount = Dec(Get(body, "RefundAmount"));
        if (amount <= 0) throw new Refused("退款金额必需大于0");
        var left = Dec(pay["Amount"]) - Dec(pay["RefundedAmount"]);
        if (amount > left) throw new Refused($"退款金额不能大于可退金额{left:0.##}");
        pay["RefundedAmount"] = Dec(pay["RefundedAmount"]) + amount;
        return Add("barcodeRefunds", new JsonObject
        {
            ["TradeNo"] = refundTradeNo, ["PayTradeNo"] = pay["TradeNo"]?.ToString(), ["ExecuteStatus"] = ScanPaid, ["Amount"] = amount,
            ["PayAccount"] = pay["PayAccount"]?.ToString(), ["Remark"] = S(body, "Remark"), ["SuccessTime"] = Now(),
        }, o => o["ThirdTradeNo"] = "BR" + o["Id"]);
    }

    // ---- third-party coupons: a code is consumed once (VerifyRecordDetailId set); revoke frees a consumed one ----
    private JsonObject ThirdCoupon(long platform, string code) =>
        All("thirdCoupons").FirstOrDefault(c => c["CouponCode"]?.ToString() == code && Long(c["ThirdPlatformType"]) == platform);

    public static bool IsConsumed(JsonObject coupon) => Long(coupon["VerifyRecordDetailId"]) > 0;

    public JsonObject ThirdCouponConsume(JsonObject body)
    {
        var tradeNo = TradeNo(body);
        if (One("thirdCouponVerifyRecords", "TradeNo", tradeNo) is { } old) return old;
        var platform = Long(Get(body, "ThirdPlatformType"));
        var codes = (Get(body, "CouponCodes") as JsonArray)?.Select(c => c?.ToString()).Where(c => !string.IsNullOrWhiteSpace(c)).ToList() ?? new();
        if (codes.Count == 0 && S(body, "CouponCode") is { Length: > 0 } code) codes.Add(code);
        if (codes.Count == 0) throw new Refused("券码不能为空");
        var num = Long(Get(body, "ConsumeNum")) is var n && n > 0 ? (int)n : codes.Count;
        if (num > codes.Count) throw new Refused($"可核销券码不足{num}张");
        var coupons = codes.Take(num).Select(c => ThirdCoupon(platform, c) ?? throw new Refused($"券码无效：{c}")).ToList();
        if (coupons.FirstOrDefault(IsConsumed) is { } used) throw new Refused($"券码已核销：{used["CouponCode"]}");
        var record = Add("thirdCouponVerifyRecords", new JsonObject
        {
            ["TradeNo"] = tradeNo, ["VerifyRequestId"] = S(body, "VerifyRequestId"), ["ThirdPlatformType"] = platform,
            ["ConsumptionId"] = Long(Get(body, "ConsumptionId")), ["ConsumptionSerialNumber"] = S(body, "ConsumptionSerialNumber"), ["CreatedOn"] = Now(),
            ["ThirdCouponTemplateVModel"] = coupons[0]["ThirdCouponTemplateVModel"]?.DeepClone(),
        }, o => o["ThirdCouponVerifyReordNo"] = "TV" + o["Id"]);
        var infos = new JsonArray();
        foreach (var c in coupons)
        {
            c["VerifyRecordDetailId"] = NewId();
            c["ConsumeTradeNo"] = tradeNo;
            c["ThirdCouponVerifyReordNo"] = record["ThirdCouponVerifyReordNo"]?.ToString();
            infos.Add(new JsonObject
            {
                ["VerifyRecordDetailId"] = Long(c["VerifyRecordDetailId"]), ["CouponCode"] = c["CouponCode"]?.ToString(), ["SalePrice"] = Dec(c["SalePrice"]),
                ["FaceAmount"] = Dec(c["FaceAmount"]), ["UserPayAmount"] = Dec(c["UserPayAmount"]), ["MerchantActualReceivedAmount"] = Dec(c["MerchantActualReceivedAmount"]),
            });
        }
        record["CouponInfos"] = infos;
        return record;
    }

    public JsonObject ThirdCouponRevoke(JsonObject body)
    {
        var revokeTradeNo = S(body, "RevokeTradeNo");
        if (!string.IsNullOrWhiteSpace(revokeTradeNo) && One("thirdCouponRevokeRecords", "RevokeTradeNo", revokeTradeNo) is { } old) return old;
        var infos = (Get(body, "CouponRevokeInfos") as JsonArray)?.OfType<JsonObject>().ToList() ?? new();
        if (infos.Count == 0) throw new Refused("请选择撤销核销的券码");
        var platform = Long(Get(body, "ThirdPlatformType"));
        var results = new JsonArray();
        foreach (var info in infos)
        {
            var code = S(info, "CouponCode");
            var detailId = Long(Get(info, "VerifyRecordDetailId"));
            var coupon = ThirdCoupon(platform, code);
            var error = coupon == null ? "券码无效" : !IsConsumed(coupon) ? "券码未核销" : detailId > 0 && detailId != Long(coupon["VerifyRecordDetailId"]) ? "核销记录不符" : null;
            var consumeTradeNo = coupon?["ConsumeTradeNo"]?.ToString();
            if (error == null)
            {
                foreach (var f in new[] { "VerifyRecordDetailId", "ConsumeTradeNo", "ThirdCouponVerifyReordNo" }) coupon.Remove(f);
            }
            results.Add(new JsonObject { ["ConsumeTranId"] = consumeTradeNo, ["CouponCode"] = code, ["IsSuccess"] = error == null, ["ErrorMsg"] = error });
        }
        return Add("thirdCouponRevokeRecords", new JsonObject
        {
            ["RevokeTradeNo"] = revokeTradeNo, ["ConsumeTradeNo"] = S(body, "ConsumeTradeNo"), ["ConsumptionId"] = Long(Get(body, "ConsumptionId")), ["CreatedOn"] = Now(),
            ["ErrorMsg"] = results.Select(r => r["ErrorMsg"]?.ToString()).FirstOrDefault(e => e != null), ["CouponRevokeResults"] = results,
        });
    }

    // ---- wine: cabinet locations and expiry labels (data/wineLabs.json), a name once per list ----
    public JsonObject SaveWineLab(string items, JsonObject body)
    {
        var day = Long(Get(body, "Day"));
        var name = S(body, "Name")?.Trim() is { Length: > 0 } n ? n : items == "ExpiredLabItems" && day > 0 ? $"{day}天" : null;
        if (items == "ExpiredLabItems" && day <= 0) throw new Refused("天数必需大于0");
        if (name == null) throw new Refused("名称不能为空");
        if (!_data.ContainsKey("wineLabs")) _data["wineLabs"] = new JsonObject();
        var labs = Doc("wineLabs");
        if (labs[items] is not JsonArray list) labs[items] = list = new JsonArray();
        var id = Long(Get(body, "Id"));
        if (list.OfType<JsonObject>().Any(i => i["Name"]?.ToString() == name && Long(i["Id"]) != id)) throw new Refused($"名称已存在：{name}");
        if (id > 0 && list.OfType<JsonObject>().FirstOrDefault(i => Long(i["Id"]) == id) is { } old) list.Remove(old);
        var item = body.DeepClone().AsObject();
        item["Id"] = id > 0 ? id : NewId();
        item["Name"] = name;
        list.Add(item);
        return item;
    }

    // ---- wine: deposits and take-outs (data/wineOrders.json), one record per dish and operation in wineRecords ----
    private const int WineSaving = 1, WineAllTaken = 2, WineOpSave = 1, WineOpTakeOut = 2;

    /// <summary>A deposit order with its dishes (remaining = saved); the same BusinessNo gives back the order it made.</summary>
    public JsonObject WineSave(JsonObject body, JsonObject shop)
    {
        var businessNo = S(body, "BusinessNo");
        var order = string.IsNullOrWhiteSpace(businessNo) ? null : One("wineOrders", "BusinessNo", businessNo);
        if (order == null)
        {
            var items = (Get(body, "DishItems") as JsonArray)?.OfType<JsonObject>().ToList() ?? new();
            if (items.Count == 0) throw new Refused("请选择寄存的商品");
            if (items.Any(i => Dec(Get(i, "SaveQuantity")) <= 0)) throw new Refused("寄存数量必需大于0");
            var id = NewId();
            order = new JsonObject
            {
                ["Id"] = id, ["SerialNumber"] = $"W{id}", ["BusinessNo"] = businessNo, ["MemberId"] = Long(Get(body, "MemberId")), ["CustomerName"] = S(body, "CustomerName"),
                ["CustomerPhone"] = S(body, "CustomerPhone"), ["Status"] = WineSaving, ["IsCorss"] = Long(Get(body, "IsCorss")), ["CreatedOn"] = Now(), ["Remark"] = S(body, "Remark"),
                ["DishItems"] = new JsonArray(), ["RecordItems"] = new JsonArray(),
            };
            foreach (var i in items)
            {
                var expire = Date(Get(i, "ExpireTime")) is { Year: > 1 } d ? d : DateTime.Now.AddDays(Long(Get(Get(i, "SelectedExpiredLab") as JsonObject, "Day")));
                var dish = new JsonObject
                {
                    ["Id"] = NewId(), ["WineSaveOrderId"] = id, ["DishId"] = Long(Get(i, "DishId")), ["DishName"] = S(i, "DishName"), ["SpecId"] = Long(Get(i, "SpecId")),
                    ["SpecName"] = S(i, "SpecName"), ["UnitId"] = Long(Get(i, "UnitId")), ["UnitName"] = S(i, "UnitName"), ["IsOpeningBottle"] = Long(Get(i, "IsSaleAsOpeningBottle")),
                    ["Location"] = S(Get(i, "SelectedLocation") as JsonObject, "Name"), ["SaveQuantity"] = Dec(Get(i, "SaveQuantity")), ["RemainQuantity"] = Dec(Get(i, "SaveQuantity")),
                    ["ExpireTime"] = expire.ToString("yyyy-MM-dd HH:mm:ss"), ["Status"] = WineSaving, ["IsOutside"] = Long(Get(i, "IsOutSide")),
                };
                order["DishItems"].AsArray().Add(dish);
                WineRecord(order, dish, WineOpSave, Dec(dish["SaveQuantity"]), businessNo, S(body, "Remark"), shop);
            }
            WineBaseInfo(order);
            List("wineOrders").Add(order);
        }
        return WineResult(order);
    }

    /// <summary>Takes quantities out of an order's dishes (none above what remains); a dish with nothing left, and an order with no dish left, become all taken out.</summary>
    public JsonObject WineTakeOut(JsonObject body, JsonObject shop)
    {
        var orderId = Long(Get(body, "WineSaveOrderId"));
        var order = (orderId > 0 ? One("wineOrders", "Id", orderId) : One("wineOrders", "SerialNumber", S(body, "WineSaveOrderNumber"))) ?? throw new Refused("存酒单不存在");
        var businessNo = S(body, "BusinessNo");
        if (!string.IsNullOrWhiteSpace(businessNo) && Where("wineRecords", "BusinessNo", businessNo).Any(x => Long(x["OperateType"]) == WineOpTakeOut)) return WineResult(order);
        var dishes = order["DishItems"]?.AsArray().OfType<JsonObject>().ToList() ?? new();
        var takes = (Get(body, "WineTakeOutDishItems") as JsonArray)?.OfType<JsonObject>().Select(t =>
        {
            var dish = dishes.FirstOrDefault(d => Long(d["Id"]) == Long(Get(t, "WineSaveOrderDishId"))) ?? throw new Refused($"存酒单中没有该商品：{S(t, "DishName")}");
            var quantity = Dec(Get(t, "TakeOutQuantity"));
            if (quantity <= 0 || quantity > Dec(dish["RemainQuantity"])) throw new Refused($"取出数量不正确：{dish["DishName"]}，剩余{Dec(dish["RemainQuantity"]):0.##}");
            return (Dish: dish, Quantity: quantity);
        }).ToList() ?? new();
        if (takes.Count == 0) throw new Refused("请选择取出的商品");
        foreach (var (dish, quantity) in takes)
        {
            dish["RemainQuantity"] = Dec(dish["RemainQuantity"]) - quantity;
            if (Dec(dish["RemainQuantity"]) <= 0) dish["Status"] = WineAllTaken;
            WineRecord(order, dish, WineOpTakeOut, quantity, businessNo, S(body, "Remark"), shop);
        }
        if (dishes.All(d => Dec(d["RemainQuantity"]) <= 0)) order["Status"] = WineAllTaken;
        WineBaseInfo(order);
        return WineResult(order);
    }

    private void WineRecord(JsonObject order, JsonObject dish, int operateType, decimal quantity, string businessNo, string remark, JsonObject shop)
    {
        var record = Add("wineRecords", new JsonObject
        {
            ["OperateType"] = operateType, ["WineSaveOrderId"] = Long(order["Id"]), ["WineSaveOrderNumber"] = order["SerialNumber"]?.ToString(), ["BusinessNo"] = businessNo,
            ["DishId"] = Long(dish["DishId"]), ["DishName"] = dish["DishName"]?.ToString(), ["SpecId"] = Long(dish["SpecId"]), ["SpecName"] = dish["SpecName"]?.ToString(),
            ["UnitId"] = Long(dish["UnitId"]), ["UnitName"] = dish["UnitName"]?.ToString(), ["OperateQuantity"] = quantity, ["IsOpeningBottle"] = Long(dish["IsOpeningBottle"]),
            ["CreatedOn"] = Now(), ["OperateTime"] = Now(), ["BusinessDate"] = BusinessDay(), ["OperOrgName"] = shop?["ShopName"]?.ToString(), ["CustomerName"] = order["CustomerName"]?.ToString(),
            ["CustomerPhone"] = order["CustomerPhone"]?.ToString(), ["ExpireTime"] = dish["ExpireTime"]?.ToString(), ["Remark"] = remark, ["IsCross"] = Long(order["IsCorss"]),
            ["OperUserId"] = Operator.Id, ["OperUserName"] = Operator.Name,
        });
        order["RecordItems"].AsArray().Add(record.DeepClone());
    }

    /// <summary>The shop's business day now: it starts with the earliest service period (data/sync_bi_business_timespan.json).</summary>
    private string BusinessDay() =>
        (DateTime.Now - All("sync_bi_business_timespan").Select(t => TimeSpan.TryParse(S(t, "StartTime"), out var start) ? start : TimeSpan.Zero).DefaultIfEmpty().Min()).ToString("yyyy-MM-dd");

    private static void WineBaseInfo(JsonObject order) =>
        order["WineOrderBaseInfo"] = new JsonObject(new[] { "Id", "SerialNumber", "CustomerName", "CustomerPhone", "Status", "IsCorss", "CreatedOn", "Remark" }.Select(f => KeyValuePair.Create(f, order[f]?.DeepClone())));

    private static JsonObject WineResult(JsonObject order) =>
        new() { ["WineSaveOrderId"] = Long(order["Id"]), ["WineSaveOrderNumber"] = order["SerialNumber"]?.ToString(), ["Status"] = Long(order["Status"]) };

    /// <summary>Wine dishes of data/wineDishes.json for the scene (UseScenario) and keyword (name or spec), page PageIndex of PageSize: { Data, TotalCount }.</summary>
    public JsonObject WineDishes(JsonObject body)
    {
        var rows = Query("wineDishes", body, eq: new[] { "UseScenario" }, keyword: ("KeyWord", new[] { "DishName", "SpecName" })).ToList();
        var size = Long(Get(body, "PageSize")) is var s && s > 0 ? (int)Math.Min(s, int.MaxValue) : 20;
        var index = Math.Max(Long(Get(body, "PageIndex")), 1);
        return new JsonObject
        {
            ["Data"] = new JsonArray(rows.Skip((int)Math.Min((index - 1) * size, int.MaxValue)).Take(size).Select(o => o.DeepClone()).ToArray()),
            ["TotalCount"] = rows.Count,
        };
    }
}
