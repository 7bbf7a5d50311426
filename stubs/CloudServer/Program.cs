// Cloud stand-in: answers the cloud routes the Business.Apis classes call (POST /{area}/{action}, reply {status,msg,data}) from data/*.json and what clients post (kept in memory); cash and bank-card payments (PaymentPatternType 10, 40) are paid at once, other payments answer unpaid unless POST /test/SetPayResult sets it, shop registration (authorisation) is always refused.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var store = new Store(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"));

// ---- route table: "area/action" -> handler(request) ----
var routes = new Dictionary<string, Func<Req, object>>(StringComparer.OrdinalIgnoreCase)
{
    // shop
    ["shop/RegisterShop"] = r => throw new Refused("门店授权校验未通过，注册被拒绝"),
    ["shop/GetShop"] = r => Store.Without(r.Shop, "ShopKey", "Mqtt"),
    ["shop/GetMqttConfigInfo"] = r => r.Shop["Mqtt"]?.DeepClone(),
    ["shop/GetLoginQrCode"] = r => store.Add("loginTickets", new JsonObject { ["TicketId"] = Guid.NewGuid().ToString("N"), ["ShopCode"] = r.ShopCode, ["ExpiredTime"] = Store.Now(5) }, t => t["QrCodeContent"] = $"rmslogin://{t["TicketId"]}"),
    ["shop/LoginQuery"] = r => store.One("loginTickets", "TicketId", r.S("ticketId")) is { } t ? new JsonObject { ["ScanStatus"] = 3 } : throw new Refused("二维码不存在或已过期"),
    ["shop/UploadFile"] = r => store.SaveFile(r),
    ["upgrade/GetVersionDownloadUrl"] = r => store.All("upgrades").Where(u => Store.Long(u["VersionNo"]) > r.L("hostVersion")).OrderByDescending(u => Store.Long(u["VersionNo"])).Select(u => u["DownloadUrl"]?.ToString()).FirstOrDefault() ?? "",
    // member cards
    ["member/GetMemberCardById"] = r => store.WithAssets(store.One("cards", "CardId", r.L("cardId"))),
    ["member/GetMemberCardByMemberId"] = r => store.Where("cards", "MemberId", r.L("memberId")).Select(store.WithAssets).ToList(),
    ["member/GetMemberCardByPayAuthCode"] = r => store.One("payAuthCodes", "AuthCode", r.S("authCode")) is { } a ? new JsonObject { ["Status"] = 2, ["Card"] = store.One("cards", "CardId", Store.Long(a["CardId"])) } : new JsonObject { ["Status"] = 0 },
    ["member/SearchMembers"] = r => store.SearchCards(r.Body).Select(store.WithAssets).ToList(),
    ["member/SearchMemberByMobile"] = r => store.MemberOf(store.Where("cards", "Mobile", r.S("mobile")).ToList()),
    ["member/UpdateMember"] = r => store.UpdateMember(r.Body),
    ["member/UpdateMemberCardPwd"] = r => store.UpdatePwd(r.Body),
    ["member/VerifyCardPwd"] = r => (store.One("cards", "CardId", r.L("cardId")) ?? throw new Refused("会员卡不存在"))["Pwd"]?.ToString() == r.S("pwd"),
    ["member/GetCardLevels"] = r => store.One("cardTypes", "CardTypeId", r.L("cardTypeId"))?["Levels"]?.DeepClone() ?? new JsonArray(),
    ["member/GetMemberTags"] = r => store.All("memberTags"),
    ["member/SaveMemberTags"] = r => store.SaveTags(r.L("memberId"), r.Body["tagIds"]?.AsArray().Select(Store.Long).ToList() ?? new()),
    ["member/GetMemberCardOrgSettlement"] = r => store.OrgSettlement(r.L("cardId")),
    ["member/GetCanUseBalanceForConsume"] = r => store.CanUseBalance(r.Body),
    ["member/MemberOpenCard"] = r => store.OpenCard(r.Body, existingMember: true),
    ["member/NewMemberOpenCard"] = r => store.OpenCard(r.Body, existingMember: false),
    ["member/FastOpenCard"] = r => store.OpenCard(r.Body, existingMember: false),
    // physical cards
    ["member/QueryPhysicalCardList"] = r => store.Query("physicalCards", r.Body, eq: new[] { "CardTypeId", "GiftTemplateId:GiftCardTemplateId", "SalesStatus" }, keyword: ("SearchKey", new[] { "CardFaceNum", "CardName", "Mobile" })).ToList(),
    ["member/GetPhysicalCardByCardFaceNum"] = r => store.One("physicalCards", "CardFaceNum", r.S("cardFaceNum")),
    ["member/GetPhysicalCardByCardId"] = r => store.One("physicalCards", "CardId", r.L("cardId")),
    ["member/GetPhysicalCardDetail"] = r => store.One("physicalCards", "CardId", r.L("cardId")),
    ["member/ChangePhysicalCardLostStatus"] = r => store.Set("physicalCards", "CardId", r.L("CardId"), p => p["CardStatus"] = r.Body["CardStatus"]?.DeepClone()),
    ["member/PhysicalCardBindMember"] = r => store.BindMember(r.L("cardId"), r.L("memberId")),
    ["member/SaveExternalCardNumber"] = r => store.Set("physicalCards", "CardId", r.L("CardId"), p => p["ExternalCardNumber"] = r.S("ExternalCardNumber")) != null,
    ["member/ChangeCard"] = r => store.ChangeCard(r.Body),
    ["member/RevokeCard"] = r => store.Set("cards", "CardId", r.L("CardId"), c => c["CardStatus"] = Store.Revoked) is { } ? store.Add("refunds", new JsonObject { ["RefundTradeNo"] = r.S("TradeNo"), ["CardId"] = r.L("CardId") }, x => x["VoucherNo"] = "V" + x["Id"]) : throw new Refused("会员卡不存在"),
    // flows and orders
    ["member/GetBalanceFlowPageList"] = r => store.Page(store.Query("balanceFlows", r.Body, eq: new[] { "CardId", "BusinessType" }, range: "CreatedOn"), r.Body),
    ["member/GetScoreFlowPageList"] = r => store.Page(store.Query("scoreFlows", r.Body, eq: new[] { "CardId", "BusinessType" }, range: "CreatedOn"), r.Body),
    ["member/QueryConsumeFlowList"] = r => store.ConsumeFlowList(r.Body),
    ["member/GetConsumptionDetail"] = r => store.ConsumptionDetail(r.L("consumptionId"), r.L("orgId")),
    ["member/RechargeQueryPageList"] = r => store.Page(store.Query("rechargeOrders", r.Body, eq: new[] { "CardId", "MemberId", "OrderNo", "Mobile", "OrderStatus", "BusinessType", "SourceType", "HandoverId" }, range: "CreatedOn"), r.Body),
    ["member/RechargeDetail"] = r => store.One("rechargeOrders", "OrderNo", r.S("orderNo")),
    // coupons, packages, equities cards
    ["member/GetMemberCoupons"] = r => store.MemberCoupons(r.L("memberId"), new()).Select(Store.CouponListItem).ToList(),
    ["member/PushMemberCoupon"] = r => store.PushCoupons(r.L("MemberId"), r.Body["GiveCoupons"]?.AsArray().Select(g => (Store.Long(g?["CouponTemplateId"]), (int)Store.Long(g?["Count"] ?? g?["GiveCount"] ?? 1))).ToList(), r.S("TradeNo")),
    ["member/BuyCouponPackage"] = r => store.BuyCouponPackage(r.Body),
    ["couponPackage/OrderPay"] = r => store.BuyCouponPackage(r.Body),
    ["couponPackage/OrderRefund"] = r => store.Refund("couponPackageOrders", r.Body),
    ["member/CouponPackageBuyQueryPageList"] = r => store.Page(store.Query("couponPackageOrders", r.Body, eq: new[] { "CardId", "MemberId", "OrderNo", "Mobile", "OrderStatus", "SourceType", "HandoverId" }, keyword: ("PackageName", new[] { "CouponPackageName" }), range: "BuyDate"), r.Body),
    ["member/QueryBuyCouponPackageDetail"] = r => store.One("couponPackageOrders", "OrderNo", r.S("orderNo")),
    ["member/GetEquitiesCards"] = r => store.Query("equitiesCards", r.Body, eq: Array.Empty<string>()).ToList(),
    ["member/GetMemberEquitiesCards"] = r => store.Where("memberEquitiesCards", "CardId", r.L("CardId")),
    ["member/EquitiesCardBuyQueryPageList"] = r => store.Page(store.Query("equitiesCardOrders", r.Body, eq: new[] { "OrderNo", "Mobile", "OrderStatus", "SourceType", "HandoverId" }, keyword: ("EquitiesCardName", new[] { "EquitiesCardName" }), range: "BuyDate"), r.Body),
    ["member/QueryBuyEquitiesCard"] = r => store.One("equitiesCardOrders", "OrderNo", r.S("orderNo")),
    ["member/QueryBuyEquitiesCardDetail"] = r => store.One("equitiesCardOrders", "OrderNo", r.S("orderNo")),
    ["equitiesCard/QueryById"] = r => store.One("equitiesCards", "EquitiesCardId", r.L("equitiesCardId")),
    ["equitiesCard/OrderPay"] = r => store.BuyEquitiesCard(r.Body),
    ["equitiesCard/OrderRefund"] = r => store.Refund("equitiesCardOrders", r.Body),
    ["memberCardType/GetAllList"] = r => store.All("cardTypes").Select(t => Store.Without(t, "Levels")).ToList(),
    ["coupon/GetAllCouponPackage"] = r => store.All("couponPackages").Where(p => Store.Date(p["EndTime"]) >= DateTime.Now).Select(store.WithGiftConfig).ToList(),
    ["coupon/GetCouponTemplate"] = r => store.Query("couponTemplates", r.Body, eq: new[] { "couponType:CouponType" }, keyword: ("name", new[] { "CouponTemplateName" })).ToList(),
    ["coupon/GetCouponTemplateByPackageId"] = r => (store.One("couponPackages", "Id", r.L("packageId"))?["CouponTemplateIds"]?.AsArray().Select(Store.Long) ?? Enumerable.Empty<long>()).Select(id => store.One("couponTemplates", "CouponTemplateId", id)).Where(t => t != null).ToList(),
    ["coupon/QueryByNo"] = r => store.One("coupons", "CouponNo", r.S("couponNo")),
    ["coupon/QueryCouponList"] = r => store.MemberCoupons(r.L("memberId"), r.Body["usedCouponIds"]?.AsArray().Select(Store.Long).ToHashSet() ?? new()),
    // booking
    ["booking/GetBookingOrderDetail"] = r => store.One("bookings", "Id", r.L("id")),
    ["booking/GetBookingOrderList"] = r => store.BookingOrderList(r.Body),
    ["booking/GetBookingOrderMonthSimpleList"] = r => store.ByDay(store.Query("bookings", r.Body, eq: Array.Empty<string>(), range: "BookingTime"), withItems: true),
    ["booking/GetBookingOrderWeekSimpleList"] = r => store.ByDay(store.Query("bookings", r.Body, eq: Array.Empty<string>(), range: "BookingTime"), withItems: false),
    ["booking/GetMonthStatusCountSummary"] = r => Store.CountBy(store.Query("bookings", r.Body, eq: Array.Empty<string>(), range: "BookingTime"), "Status"),
    // credit
    ["credit/GetCreditCustomerDetail"] = r => store.One("creditCustomers", "Id", r.L("id")),
    ["credit/GetCreditCustomerSaveInfo"] = r => store.One("creditCustomers", "Id", r.L("id")),
    ["credit/GetCreditCustomerList"] = r => store.Summary(store.Query("creditCustomers", r.Body, eq: new[] { "SourceType", "Type" }, keyword: ("SearchKeyWord", new[] { "Name", "Phone" })), r.Body, "CustomerUseType", "StatusCountList"),
    ["credit/GetCreditTransactionList"] = r => store.Summary(store.Query("creditTransactions", r.Body, eq: new[] { "CustomerId:CreditCustomerId", "HandoverId" }, keyword: ("SearchKeyWord", new[] { "CreditCustomerName", "CreditCustomerPhone", "TransactionNumber" }), range: "CreatedOn"), r.Body, "TransactionType", "TypeCountList"),
    ["credit/GetCreditUnpaidList"] = r => store.Paged(store.Query("creditUnpaid", r.Body, eq: new[] { "CustomerId:CreditCustomerId" }, range: "CreatedOn").Where(o => Store.Dec(o["PendingRepaymentAmount"]) > 0), r.Body),
    ["credit/GetRepaymentDetail"] = r => store.One("creditTransactions", "Id", r.L("id")) is { } t ? store.One("creditRepayments", "Id", Store.Long(t["TransactionId"])) : null,
    // deposit
    ["deposit/GetDepositOrderList"] = r => store.Summary(store.Query("deposits", r.Body, eq: new[] { "Type", "CreateBy:CreatedBy", "ConsumptionId", "HandoverId" }, keyword: ("SearchKeyWord", new[] { "CustomerName", "CustomerPhone", "SerialNumber" }), range: "BusinessDate", except: ("ExceptDepositIds", "Id")).Where(d => !Store.Bool(r.Body["HasRemainAmount"]) || Store.Dec(d["RemainAmount"]) > 0), r.Body, "Status", "StatusCountList"),
    ["deposit/GetDepositOrderDetail"] = r => store.One("deposits", "Id", r.L("id")),
    ["deposit/QueryDeposit"] = r => store.One("deposits", "Id", r.L("id")),
    ["deposit/DepositPaySearch"] = r => store.One("deposits", "TradeNo", r.S("tradeNo")) is { } d ? store.SettleDeposit(d) : null,
    ["deposit/DepositRefundSearch"] = r => store.One("depositRefunds", "TradeNo", r.S("tradeNo")),
    // printers and ticket-outs
    ["printer/SavePrinter"] = r => store.Upsert("printers", "PrinterId", r.Body),
    ["printer/DeletePrinter"] = r => store.Delete("printerTicketOutMaps", "PrinterId", r.L("printerId")) | store.Delete("printers", "PrinterId", r.L("printerId")),
    ["printer/EnbalePrinter"] = r => store.Set("printers", "PrinterId", r.L("printerId"), p => p["IsEnable"] = r.L("enable")) != null,
    ["printer/RelatedTicketOut"] = r => store.Relate("printerTicketOutMaps", "PrinterId", r.L("printerId"), "TicketOutId", r.Body["ticketOutIds"]?.AsArray().Select(Store.Long).ToList()),
    ["ticketOut/SaveTicketOut"] = r => store.SaveTicketOut(r.Body),
    ["ticketOut/DeleteTicketOut"] = r => store.Delete("ticketOuts", "Id", r.L("id")),
    ["ticketOut/RelatedDish"] = r => store.RelateDishes(r.Body),
    // reports
    ["report/DayBusinessDetailData"] = r => store.DayBusinessDetail(r.Body),
    ["report/BusinessOverviewSummaryData"] = r => store.OverviewSummary(r.Body),
    ["report/BusinessOverviewDishSaleData"] = r => store.OverviewDishSale(r.Body),
    ["report/BusinessOverviewPaymentData"] = r => store.OverviewPayment(r.Body),
    ["report/BusinessOverviewMemberData"] = r => store.OverviewMember(r.Body),
    // sms
    ["sms/SendMemberVerifyCode"] = r => store.SendCode(r.S("mobile")),
    ["sms/ValidMemberVerifyCode"] = r => store.CheckCode(r.S("mobile"), r.S("code")),
    // others
    ["thirdCoupon/CouponPrepare"] = r => store.All("thirdCoupons").FirstOrDefault(c => c["CouponCode"]?.ToString() == r.S("CouponCode") && Store.Long(c["ThirdPlatformType"]) == r.L("ThirdPlatformType") && !Store.IsConsumed(c)) ?? throw new Refused("券码无效或已核销"),
    ["wct/UploadOrderImportStatus"] = r => store.Upsert("wctImportStatus", "Id", r.Body)["Id"]?.ToString(),
    ["wine/GetOrderDetail"] = r => store.One("wineOrders", "Id", r.L("id")),
    ["wine/GetOrderRecords"] = r => store.Summary(store.Query("wineRecords", r.Body, eq: r.L("IsCross") < 0 ? Array.Empty<string>() : new[] { "IsCross" }, keyword: ("CustomerName", new[] { "CustomerName" }), range: "BusinessDate"), r.Body, "OperateType", "OperateTypeCountList"),
    ["wine/GetWinLab"] = r => store.Doc("wineLabs"),
    // deposit payments (cash and bank card paid at once, others only when the test hook set the pay result), refunds, transfers, binding
    ["deposit/DepositOrderPay"] = r => store.DepositPay(r.Body),
    ["deposit/DepositOrderRefund"] = r => store.DepositRefund(r.Body),
    ["deposit/DepositOrderTransfer"] = r => store.DepositTransfer(r.Body),
    ["deposit/DepositBindConsumption"] = r => store.DepositBind(r.Body),
    // credit customers, repayments (cash and bank card paid at once, others only when set) and their reversal
    ["credit/CreditCustomerSave"] = r => store.CreditCustomerSave(r.Body),
    ["credit/CreditRepaymentPay"] = r => store.CreditRepay(r.Body),
    ["credit/CreditRepaymentPaySearch"] = r => store.One("creditRepayments", "TradeNo", r.S("tradeNo")) is { } p ? store.SettleRepayment(p) : null,
    ["credit/CreditRepaymentReverse"] = r => store.CreditReverse(r.Body),
    ["credit/CreditRepaymentReverseSearch"] = r => store.One("creditReversals", "TradeNo", r.S("tradeNo")),
    // member recharge (cash and bank card paid at once, others only when set), recharge refund, balance and score adjustments
    ["member/RechargeOrderPay"] = r => store.Recharge(r.Body, saleCard: false),
    ["member/PhysicalCardSaleAndRecharge"] = r => store.Recharge(r.Body, saleCard: true),
    ["member/RechargeOrderRefund"] = r => store.RechargeRefund(r.Body),
    ["member/BalanceChange"] = r => store.BalanceChange(Store.Bool(r["isStored"]), r["param"] as JsonObject),
    ["member/ScoreChange"] = r => store.ScoreChange(Store.Bool(r["isIncrease"]), r["param"] as JsonObject),
    // booking saves
    ["booking/BookingOrderSave"] = r => store.BookingSave(r.Body),
    ["booking/BookingOrderCancel"] = r => store.BookingStatus(r.L("BookingOrderId"), cancel: true, r.S("Reason")),
    ["booking/BookingOrderArrived"] = r => store.BookingStatus(r.L("BookingOrderId"), cancel: false, null),
    // invoices
    ["invoice/ApplyInvoice"] = r => store.ApplyInvoice(r.Body, r.Shop),
    ["invoice/InvoiceFlushRed"] = r => store.FlushRed(r.Body),
    // 开票状态 全部 (InvoiceStatus.All, -1) lists every status
    ["invoice/GetOpenInvoiceRecord"] = r => store.Query("invoiceRecords", r.Body, eq: new[] { "OrderType", "OrderId", "OrderNo:OrderSerial", "CardId" }, range: "InvoiceTime")
        .Where(i => r.L("InvoiceStatus") is -1 or 0 || Store.Long(i["InvoiceStatus"]) == r.L("InvoiceStatus")).ToList(),
    // stored-value activities
    ["activity/GetStoredValueActivities"] = r => store.Activities(r.L("activityType"), 0, 0),
    ["activity/GetStoredValueActivityList"] = r => store.Activities(0, r.L("cardLevelId"), r.L("cardTypeId")),
    // client versions
    ["upgrade/GetClientLastVersion"] = r => store.All("clientUpgrades").Where(u => Store.Long(u["ClientType"]) == r.L("clientType") && Store.Long(u["PublishStatus"]) == 1).OrderByDescending(u => Store.Long(u["VersionId"])).FirstOrDefault(),
    // expiry labels
    ["expiry/GetExpiryMaterailList"] = r => store.ExpiryMaterials(),
    ["expiry/SaveExpiryMaterailPrintRecord"] = r => store.SaveExpiryPrint(r["records"] as JsonArray),
    ["expiry/GetExpiryMaterailBatchPrintRecord"] = r => store.ExpiryBatches(r.Body),
    ["expiry/InvalidPrintRecord"] = r => store.ExpiryBatchOperate(r["items"] as JsonArray, invalid: true),
    ["expiry/UseupPrintRecord"] = r => store.ExpiryBatchOperate(r["items"] as JsonArray, invalid: false),
    ["expiry/GetExpiryMaterailPrintRecord"] = r => store.ExpiryPrintRecords(r.Body),
    ["expiry/GetExpiryMaterailPrintRecordSummary"] = r => store.ExpiryPrintSummary(r.Body),
    // shop config, terminal information
    ["shopConfig/SaveSecondScreenSetting"] = r => store.SaveSecondScreen(r.Body, r.Shop),
    ["shop/UploadTerminalInformation"] = r => store.SaveTerminal(r.Body),
    // gift cards, member by mobile, wine orders of a member
    ["member/GetMemberGiftCards"] = r => store.GiftCards(r.L("MemberId"), r.S("CardFaceNo")),
    ["member/GetMemberByMobile"] = r => store.Where("cards", "Mobile", r.S("mobile")).Select(c => new JsonObject { ["MemberId"] = Store.Long(c["MemberId"]), ["MemberName"] = c["MemberName"]?.ToString(), ["Mobile"] = c["Mobile"]?.ToString() }).FirstOrDefault(),
    ["wine/QueryWineOrders"] = r => store.Page(store.Query("wineOrders", r.Body, eq: new[] { "MemberId" }).OrderByDescending(o => Store.Date(o["CreatedOn"])), r.Body),
    ["member/GetMemberLevel"] = r => store.MemberLevel(r.L("mbrId")),
    ["shop/SaveShopConfig"] = r => store.SaveShopConfig(r.ShopCode, r.S("ShopConfig"), r["UpdateProperties"] as JsonArray),
    // data sync: shop base data rows per table (data/sync_<table>.json, changed after lastSyncTime), consumption uploads kept per consumption
    ["sync/DownloadData"] = r => store.DownloadData(r.S("tableName"), r["lastSyncTime"], (int)r.L("pageIndex"), (int)r.L("pageSize")),
    ["sync/UploadConsumption"] = r => store.UploadConsumption(r.Body),
    ["sync/UploadDishSaleout"] = r => store.KeepById("uploadedSaleouts", r["saleouts"] as JsonArray) + store.KeepById("uploadedSaleoutLogs", r["saleoutLogs"] as JsonArray),
    ["sync/UploadOtherData"] = r => store.KeepById("uploadedHandovers", r["handovers"] as JsonArray) + store.KeepById("uploadedDaySettlements", r["daySettlements"] as JsonArray),
    ["activity/GetGiftCardTemplate"] = r => store.One("giftCardTemplates", "Id", r.L("templateId")),
    ["thirdCoupon/CouponReconciliation"] = r => store.CouponReconciliation(r.S("tradeNo"), r["coupons"] as JsonArray),
    ["thirdTakeout/OperateOrder"] = r => store.OperateTakeoutOrder(r.L("thirdTakeoutOrderId"), (int)r.L("operationType")),
    // consumption scan pay (paying until the test hook sets the result), its refund; third-party coupon consume and revoke
    ["barcodePay/Pay"] = r => store.BarcodePay(r.Body),
    ["barcodePay/Query"] = r => store.BarcodePayQuery(r.S("tradeNo")),
    ["barcodePay/Refund"] = r => store.BarcodePayRefund(r.Body),
    ["thirdCoupon/CouponConsume"] = r => store.ThirdCouponConsume(r.Body),
    ["thirdCoupon/CouponRevoke"] = r => store.ThirdCouponRevoke(r.Body),
    // wine: order search, cabinet locations and expiry labels
    ["wine/GetOrderList"] = r => store.Page(store.Query("wineOrders", r.Body, eq: new[] { "MemberId", "Status" }, keyword: ("SearchKeyWord", new[] { "CustomerName", "CustomerPhone", "SerialNumber" })).OrderByDescending(o => Store.Date(o["CreatedOn"])), r.Body),
    ["wine/SaveLocation"] = r => store.SaveWineLab("LocationItems", r.Body),
    ["wine/SaveExpiredLab"] = r => store.SaveWineLab("ExpiredLabItems", r.Body),
    // wine: deposit, take-out (remaining quantities, a record per dish) and the dishes that can be deposited
    ["wine/WineSave"] = r => store.WineSave(r.Body, r.Shop),
    ["wine/WineTakeOut"] = r => store.WineTakeOut(r.Body, r.Shop),
    ["wineDishMenu/GetPagedWineSaveDishList"] = r => store.WineDishes(r.Body),
    // test hooks (a test's own call sets the payment outcome / reads the sms code it needs)
    ["test/SetPayResult"] = r => store.SetPayResult(r.S("tradeNo"), (int)r.L("executeStatus")),
    ["test/AddForwardRequest"] = r => store.Add("forwardRequests", r.Body.DeepClone().AsObject()),
    ["test/SmsCode"] = r => store.Codes.TryGetValue(r.S("mobile") ?? "", out var c) ? c.Code : null,
};
// every paged report, computed by the Store from the uploaded bills and its own data (StoreReportLists.cs)
foreach (var name in new[] { "FloorTableStatisticsData", "TimeSpanBusinessStatisticsData", "ThirdCouponReconciliationData", "ThirdCouponReconciliationDetailData", "GetConsumptionExceptionData", "GetDishExceptionData", "GetDepartmentSaleStatisticsData", "GetDishComprehensiveStatisticsData", "GetDishSaleOutStatisticsData", "GetFeedingSaleStatisticsData", "GetGiftDishStatisticsData", "GetPackageStatisticsData", "GetPromoStatisticsData", "GetPromoStatisticsDetailData", "GetRechargeBalanceData", "GetRechargeDetailData", "GetReturnDishStatisticsData", "GetSpecSaleStatisticsData" })
{
    routes[$"report/{name}"] = r => store.Report(name, r.Body, r.Shop);
}

// routes the program calls directly (raw JSON, no envelope): scan registration (authorisation: the ticket never gets authorised, it ends cancelled) and the cloud-forward pull/response
app.MapPost("/PosScan/GetRegistQrCode", () => { lock (store) return Results.Json(store.Add("registTickets", new JsonObject { ["TicketId"] = Guid.NewGuid().ToString("N"), ["ExpiredTime"] = Store.Now(5) }, t => t["QrCodeContent"] = $"rmsregist://{t["TicketId"]}"), (JsonSerializerOptions)null); });
app.MapGet("/PosScan/RegistQuery", (string ticketId) => { lock (store) return store.One("registTickets", "TicketId", ticketId) != null ? Results.Json(new { ScanStatus = 3 }) : Results.NotFound(); });
app.MapGet("/{shopCode}/api/mpos/pull/{requestId}", (string shopCode, string requestId) => { lock (store) return store.All("forwardRequests").FirstOrDefault(f => f["ShopCode"]?.ToString() == shopCode && f["RequestId"]?.ToString() == requestId) is { } f ? Results.Json(new { status = 0, data = f }) : Results.Json(new { status = 1, msg = "请求不存在" }); });
app.MapPost("/{shopCode}/api/mpos/response/{requestId}", async (HttpContext http, string shopCode, string requestId) => { var text = await new StreamReader(http.Request.Body).ReadToEndAsync(); lock (store) store.Add("forwardResponses", new JsonObject { ["ShopCode"] = shopCode, ["RequestId"] = requestId, ["Body"] = text }); return Results.Json(new { status = 0 }); });
app.MapGet("/files/{name}", (string name) => store.Files.TryGetValue(name, out var f) ? Results.File(f, "application/octet-stream", name) : Results.NotFound());
app.MapPost("/{area}/{action}", async (HttpContext http, string area, string action) =>
{
    var key = $"{area}/{action}";
    if (!routes.TryGetValue(key, out var handler)) return Results.Json(new { status = 404, msg = $"未知接口：{key}" }, statusCode: 404);
    try
    {
        var req = await Req.Read(http, store);
        if (!key.Equals("shop/RegisterShop", StringComparison.OrdinalIgnoreCase) && !key.StartsWith("test/", StringComparison.OrdinalIgnoreCase)) req.Authorize();
        object data;
        lock (store)
        {
            store.SetRequest(req.Body, req.Shop, req.User);
            data = handler(req);
        }
        return Results.Text(JsonSerializer.Serialize(new { status = 0, msg = "ok", data }), "application/json");
    }
    catch (Refused ex)
    {
        return Results.Json(new { status = 1, msg = ex.Message });
    }
});
app.Run();

/// <summary>A refusal the cloud reports to the caller (status 1 with the message).</summary>
class Refused(string message) : Exception(message);

/// <summary>One request: JSON body (or multipart file), the calling shop from the headers.</summary>
class Req
{
    public JsonObject Body = new();
    public JsonObject Shop;
    public string ShopCode, Sign, SignText, Timestamp, FileName;
    /// <summary>The signed-in operator the caller names (headers UserId, UserName): { OperUserId, OperUserName }.</summary>
    public JsonObject User;
    public byte[] File;
    public string BaseUrl;

    public static async Task<Req> Read(HttpContext http, Store store)
    {
        var r = new Req { ShopCode = http.Request.Headers["ShopCode"], Sign = http.Request.Headers["Sign"], Timestamp = http.Request.Headers["Timestamp"], BaseUrl = $"{http.Request.Scheme}://{http.Request.Host}" };
        r.User = new JsonObject { ["OperUserId"] = long.TryParse(http.Request.Headers["UserId"], out var userId) ? userId : 0, ["OperUserName"] = Uri.UnescapeDataString(http.Request.Headers["UserName"].ToString()) };
        if (http.Request.HasFormContentType)
        {
            var file = (await http.Request.ReadFormAsync()).Files["file"];
            if (file != null)
            {
                using var ms = new MemoryStream();
                await file.CopyToAsync(ms);
                r.File = ms.ToArray();
                r.FileName = Path.GetFileName(file.FileName);
            }
            r.SignText = r.FileName ?? "";
        }
        else
        {
            r.SignText = await new StreamReader(http.Request.Body, Encoding.UTF8).ReadToEndAsync();
            r.Body = (r.SignText.Length > 0 ? JsonNode.Parse(r.SignText) as JsonObject : null) ?? new JsonObject();
        }
        r.Shop = store.One("shops", "ShopCode", r.ShopCode);
        return r;
    }

    /// <summary>The shop must be known and the sign SHA256(shopCode+timestamp+body+shopKey) must match.</summary>
    public void Authorize()
    {
        if (Shop == null) throw new Refused("门店未注册");
        var expect = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes($"{ShopCode}{Timestamp}{SignText}{Shop["ShopKey"]}"))).ToLowerInvariant();
        if (!string.Equals(expect, Sign, StringComparison.OrdinalIgnoreCase)) throw new Refused("签名错误");
    }

    public JsonNode this[string name] => Store.Get(Body, name);
    public long L(string name) => Store.Long(Store.Get(Body, name));
    public string S(string name) => Store.Get(Body, name)?.ToString();
}

/// <summary>The data: one list of JSON records per collection (data/{name}.json), changed in memory by posts.</summary>
partial class Store
{
    public const int Revoked = 3;
    private readonly Dictionary<string, JsonNode> _data = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, byte[]> Files = new();
    public readonly Dictionary<string, (string Code, DateTime Expire)> Codes = new();
    public int PayResult;
    private long _nextId = 900000;

    public Store(string dir)
    {
        foreach (var f in Directory.Exists(dir) ? Directory.GetFiles(dir, "*.json") : Array.Empty<string>())
            _data[Path.GetFileNameWithoutExtension(f)] = JsonNode.Parse(System.IO.File.ReadAllText(f));
        StampPlacedOrders();
    }

    // ---- value helpers ----
    public static JsonNode Get(JsonObject o, string name) => o == null ? null : o.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
    public static long Long(JsonNode n) => n == null ? 0 : n is JsonValue v && v.TryGetValue<long>(out var l) ? l : long.TryParse(n.ToString(), out l) ? l : (long)Dec(n);
    public static decimal Dec(JsonNode n) => n == null ? 0 : n is JsonValue v && v.TryGetValue<decimal>(out var d) ? d : decimal.TryParse(n.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d : 0;
    public static bool Bool(JsonNode n) => n != null && (n.ToString().Equals("true", StringComparison.OrdinalIgnoreCase) || Long(n) != 0);
    public static DateTime? Date(JsonNode n) => n != null && DateTime.TryParse(n.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
    public static string Now(int addMinutes = 0) => DateTime.Now.AddMinutes(addMinutes).ToString("yyyy-MM-dd HH:mm:ss");
    public static JsonObject Without(JsonObject o, params string[] names) { var c = o?.DeepClone().AsObject(); foreach (var n in names) c?.Remove(n); return c; }
    private static bool IsSet(JsonNode n) => n != null && n.ToString() is var s && s != "" && s != "0" && s != "false" && !s.StartsWith("0001-01-01");

    // ---- collection access ----
    public JsonArray List(string name) => (_data.TryGetValue(name, out var n) ? n : _data[name] = new JsonArray()).AsArray();
    public JsonObject Doc(string name) => _data.TryGetValue(name, out var n) ? n.AsObject() : new JsonObject();
    public List<JsonObject> All(string name) => List(name).OfType<JsonObject>().ToList();
    public IEnumerable<JsonObject> Where(string name, string field, object value) => All(name).Where(o => Get(o, field)?.ToString() == value?.ToString() && value != null);
    public JsonObject One(string name, string field, object value) => Where(name, field, value).FirstOrDefault();
    public long NewId() => ++_nextId;

    public JsonObject Add(string name, JsonObject o, Action<JsonObject> init = null)
    {
        if (Long(Get(o, "Id")) == 0) o["Id"] = NewId();
        init?.Invoke(o);
        List(name).Add(o);
        return o;
    }

    public JsonObject Set(string name, string field, object value, Action<JsonObject> change)
    {
        var o = One(name, field, value);
        if (o != null) change(o);
        return o;
    }

    public JsonObject Upsert(string name, string key, JsonObject body)
    {
        var id = Long(Get(body, key));
        var old = id == 0 ? null : One(name, key, id);
        if (old != null) List(name).Remove(old);
        var o = body.DeepClone().AsObject();
        o[key] = id == 0 ? NewId() : id;
        o["ModifiedOn"] = Now();
        List(name).Add(o);
        return o;
    }

    public bool Delete(string name, string field, long value)
    {
        var hits = Where(name, field, value).ToList();
        foreach (var h in hits) List(name).Remove(h);
        return hits.Count > 0;
    }

    /// <summary>Filter a collection by the request: equal fields ("bodyField:recordField"), a keyword over fields, a date range (BeginTime/EndTime), excluded ids.</summary>
    public IEnumerable<JsonObject> Query(string name, JsonObject body, string[] eq, (string Body, string[] Fields)? keyword = null, string range = null, (string Body, string Field)? except = null)
    {
        IEnumerable<JsonObject> q = All(name);
        foreach (var spec in eq)
        {
            var parts = spec.Split(':');
            var v = Get(body, parts[0]);
            if (IsSet(v)) q = q.Where(o => Get(o, parts.Length > 1 ? parts[1] : parts[0])?.ToString() == v.ToString());
        }
        if (keyword is { } k && Get(body, k.Body)?.ToString() is { Length: > 0 } word)
            q = q.Where(o => k.Fields.Any(f => Get(o, f)?.ToString()?.Contains(word, StringComparison.OrdinalIgnoreCase) == true));
        if (range != null)
        {
            var begin = IsSet(Get(body, "BeginTime")) ? Date(Get(body, "BeginTime")) : null;
            var end = IsSet(Get(body, "EndTime")) ? Date(Get(body, "EndTime")) : null;
            q = q.Where(o => Date(Get(o, range)) is { } d && (begin == null || d >= begin) && (end == null || d <= end));
        }
        if (except is { } x && Get(body, x.Body) is JsonArray ids)
        {
            var set = ids.Select(Long).ToHashSet();
            q = q.Where(o => !set.Contains(Long(Get(o, x.Field))));
        }
        return q.ToList();
    }

    private static (int Num, int Size) PageOf(JsonObject body)
    {
        var size = (int)Math.Min(Long(Get(body, "PageSize")), int.MaxValue);
        var num = (int)Long(Get(body, "PageNum"));
        return (Math.Max(num, 1), size <= 0 ? 20 : size);
    }

    private static List<JsonObject> Slice(List<JsonObject> rows, JsonObject body)
    {
        var (num, size) = PageOf(body);
        return rows.Skip((int)Math.Min((long)(num - 1) * size, int.MaxValue)).Take(size).Select(o => o.DeepClone().AsObject()).ToList();
    }

    /// <summary>PageData: Items, TotalCount, PageSize, PageIndex.</summary>
    public object Page(IEnumerable<JsonObject> rows, JsonObject body)
    {
        var list = rows.ToList();
        var (num, size) = PageOf(body);
        return new { Items = Slice(list, body), TotalCount = list.Count, PageSize = size, PageIndex = num };
    }

    /// <summary>PagedList: Items, TotalCount, SummaryData (one row of the numeric column sums, ids left out).</summary>
    public object Paged(IEnumerable<JsonObject> rows, JsonObject body)
    {
        var list = rows.ToList();
        return new { Items = Slice(list, body), TotalCount = list.Count, SummaryData = new[] { Sum(list) } };
    }

    private static JsonObject Sum(List<JsonObject> rows)
    {
        var sum = new JsonObject();
        foreach (var p in rows.SelectMany(r => r).Where(p => p.Value is JsonValue v && v.GetValueKind() == JsonValueKind.Number && !p.Key.EndsWith("Id")).GroupBy(p => p.Key))
            sum[p.Key] = p.Sum(x => Dec(x.Value));
        return sum;
    }

    public static List<JsonObject> CountBy(IEnumerable<JsonObject> rows, string field) =>
        rows.GroupBy(o => Long(Get(o, field))).OrderBy(g => g.Key).Select(g => new JsonObject { [field] = g.Key, ["Count"] = g.Count() }).ToList();

    /// <summary>{ PagedList (filtered by the status field too), countName: counts per status over the rows before that filter }.</summary>
    public object Summary(IEnumerable<JsonObject> rows, JsonObject body, string statusField, string countName)
    {
        var list = rows.ToList();
        var status = Get(body, statusField);
        var shown = IsSet(status) ? list.Where(o => Long(Get(o, statusField)) == Long(status)).ToList() : list;
        return new Dictionary<string, object> { ["PagedList"] = Paged(shown, body), [countName] = CountBy(list, statusField) };
    }

    public List<JsonObject> ByDay(IEnumerable<JsonObject> rows, bool withItems) =>
        rows.GroupBy(o => Date(Get(o, "BookingTime")).Value.Date).OrderBy(g => g.Key).Select(g =>
        {
            var day = new JsonObject { ["Date"] = g.Key.ToString("yyyy-MM-dd"), ["BookingCount"] = g.Count() };
            if (withItems) day["Items"] = new JsonArray(g.Select(o => o.DeepClone()).ToArray());
            return day;
        }).ToList();

    // ---- member work ----
    public List<JsonObject> SearchCards(JsonObject body)
    {
        var word = Get(body, "SearchKeyWord")?.ToString()?.Trim() ?? "";
        var types = (Get(body, "CardTypeIds") as JsonArray)?.Select(Long).ToHashSet();
        var ids = (Get(body, "CardIds") as JsonArray)?.Select(Long).ToHashSet();
        return All("cards").Where(c =>
            (word == "" || c["Mobile"]?.ToString() == word || (word.Length == 4 && c["Mobile"]?.ToString()?.EndsWith(word) == true)
             || c["CardFaceNo"]?.ToString() == word || c["MemberName"]?.ToString()?.Contains(word) == true)
            && (types == null || types.Count == 0 || types.Contains(Long(c["CardTypeId"])))
            && (ids == null || ids.Count == 0 || ids.Contains(Long(c["CardId"])))).ToList();
    }

    public JsonObject MemberOf(List<JsonObject> cards) => cards.Count == 0 ? null : new JsonObject
    {
        ["MemberId"] = Long(cards[0]["MemberId"]),
        ["MemberName"] = cards[0]["MemberName"]?.ToString(),
        ["CardTypes"] = new JsonArray(cards.Select(c => (JsonNode)new JsonObject { ["Value"] = Long(c["CardTypeId"]), ["Text"] = c["CardTypeName"]?.ToString() }).ToArray()),
    };

    /// <summary>The card with what it holds: the member's unused coupons (those coupon/QueryCouponList lists), its equities cards, its recharges (the
    /// paid recharge orders' amounts less what was refunded of them, and what of them can still be invoiced) and its member's bills (消费信息).</summary>
    public JsonObject WithAssets(JsonObject card)
    {
        if (card == null) return null;
        var copy = card.DeepClone().AsObject();
        copy["CouponCount"] = MemberCoupons(Long(card["MemberId"]), new()).Sum(c => Long(c["TotalNum"]) - Long(c["UseNum"]));
        copy["EquitiesCardCount"] = Where("memberEquitiesCards", "CardId", Long(card["CardId"])).Count();
        copy["RechargeAmount"] = Where("rechargeOrders", "CardId", Long(card["CardId"])).Where(o => Long(o["OrderStatus"]) > 0).Sum(o => Dec(o["RechargeAmount"]) - Dec(o["RefundSelfAmount"]));
        WithConsumeInfo(card, copy);
        WithHeader(card, copy);
        // 储值开票: what the recharges hold less the recharge invoices (OrderType 2) issued on the card and not flushed red; its 储值开票记录 counts them all
        var invoices = All("invoiceRecords").Where(i => Long(i["CardId"]) == Long(card["CardId"]) && Long(i["OrderType"]) == 2).ToList();
        copy["InvoiceQuota"] = Math.Max(0, Dec(copy["RechargeAmount"]) - invoices.Where(i => Long(i["InvoiceStatus"]) is 1 or 2 or 4).Sum(i => Dec(i["InvoiceAmount"])));
        copy["InvoiceRecordCount"] = invoices.Count;
        return copy;
    }

    public JsonObject UpdateMember(JsonObject body)
    {
        var cards = Where("cards", "MemberId", Long(Get(body, "MemberId"))).ToList();
        if (cards.Count == 0) throw new Refused("会员不存在");
        foreach (var c in cards)
        {
            foreach (var f in new[] { "MemberName", "Mobile", "Sex", "Birthday", "Address" })
                if (Get(body, f) is { } v) c[f] = v.DeepClone();
            if (Long(c["CardId"]) == Long(Get(body, "CardId")) && Long(Get(body, "CardLevelId")) > 0) c["LevelId"] = Long(Get(body, "CardLevelId"));
        }
        if (Get(body, "TagIds") is JsonArray tags) SaveTags(Long(Get(body, "MemberId")), tags.Select(Long).ToList());
        return MemberOf(cards);
    }

    public bool UpdatePwd(JsonObject body)
    {
        var card = One("cards", "CardId", Long(Get(body, "CardId"))) ?? throw new Refused("会员卡不存在");
        var old = card["Pwd"]?.ToString();
        if (!string.IsNullOrEmpty(old) && old != Get(body, "OldPwd")?.ToString()) throw new Refused("原密码错误");
        card["Pwd"] = Get(body, "NewPwd")?.ToString();
        card["IsEmptyPwd"] = string.IsNullOrEmpty(card["Pwd"]?.ToString());
        return true;
    }

    public bool SaveTags(long memberId, List<long> tagIds)
    {
        var names = All("memberTags").Where(t => tagIds.Contains(Long(t["Value"]))).Select(t => (JsonNode)t["Text"]?.ToString()).ToArray();
        var cards = Where("cards", "MemberId", memberId).ToList();
        foreach (var c in cards)
        {
            c["TagIds"] = new JsonArray(tagIds.Select(i => (JsonNode)i).ToArray());
            c["Tags"] = new JsonArray(names.Select(n => n?.DeepClone()).ToArray());
        }
        return cards.Count > 0;
    }

    public decimal CanUseBalance(JsonObject body)
    {
        var giftCard = SoldGiftCard(Long(Get(body, "cardId")));
        var card = giftCard != null ? null : One("cards", "CardId", Long(Get(body, "cardId"))) ?? throw new Refused("会员卡不存在");
        var limit = Math.Min(Dec(Get(body, "payAmount")), Dec(Get(body, "consumeAmount")) - Dec(Get(body, "notAllowCardPayDishAmount")));
        return Math.Max(0, Math.Min(card != null ? Dec(card["TotalMoney"]) : Dec(giftCard["SelfBalance"]) + Dec(giftCard["GiveBalance"]), limit));
    }

    public JsonObject OpenCard(JsonObject body, bool existingMember)
    {
        JsonObject member = existingMember ? One("cards", "MemberId", Long(Get(body, "MemberId"))) ?? throw new Refused("会员不存在") : null;
        var mobile = member?["Mobile"]?.ToString() ?? Get(body, "Mobile")?.ToString();
        if (string.IsNullOrWhiteSpace(mobile)) throw new Refused("手机号不能为空");
        var typeId = Long(Get(body, "CardTypeId"));
        var type = (typeId > 0 ? One("cardTypes", "CardTypeId", typeId) : All("cardTypes").FirstOrDefault(t => Bool(t["IsDefault"]))) ?? throw new Refused("会员卡类型不存在");
        typeId = Long(type["CardTypeId"]);
        if (Where("cards", "Mobile", mobile).Any(c => Long(c["CardTypeId"]) == typeId)) throw new Refused("该手机号已开过此类会员卡");
        member ??= Where("cards", "Mobile", mobile).FirstOrDefault();
        var levels = type["Levels"]?.AsArray();
        var levelId = Long(Get(body, "CardLevelId")) is var l && l > 0 ? l : Long(levels?.FirstOrDefault()?["Value"]);
        var card = new JsonObject
        {
            ["CardId"] = NewId(), ["MemberId"] = member != null ? Long(member["MemberId"]) : NewId(),
            ["MemberName"] = member?["MemberName"]?.ToString() ?? Get(body, "MemberName")?.ToString(), ["Mobile"] = mobile,
            ["CardTypeId"] = typeId, ["CardTypeName"] = type["CardTypeName"]?.ToString(), ["LevelId"] = levelId,
            ["LevelName"] = levels?.FirstOrDefault(x => Long(x?["Value"]) == levelId)?["Text"]?.ToString(),
            ["CardFaceNo"] = $"{DateTime.Now:yyMMdd}{_nextId % 100000:00000}", ["Pwd"] = Get(body, "Password")?.ToString(),
            ["Money"] = 0, ["PresentMoney"] = 0, ["TotalMoney"] = 0, ["Score"] = 0, ["OpenCardTime"] = Now(), ["OpenCardOrgName"] = ShopName,
            ["Sex"] = Long(member?["Sex"] ?? Get(body, "Sex")), ["Birthday"] = (member?["Birthday"] ?? Get(body, "Birthday"))?.ToString(),
        };
        List("cards").Add(card);
        return new JsonObject
        {
            ["MemberId"] = card["MemberId"]?.DeepClone(), ["MemberName"] = card["MemberName"]?.DeepClone(), ["CardId"] = card["CardId"]?.DeepClone(),
            ["CardFaceNo"] = card["CardFaceNo"]?.DeepClone(), ["Mobile"] = mobile, ["CardTypeId"] = typeId, ["CardTypeName"] = card["CardTypeName"]?.DeepClone(),
            ["CardLevelId"] = levelId, ["CardLevelName"] = card["LevelName"]?.DeepClone(),
        };
    }

    public JsonObject BindMember(long cardId, long memberId)
    {
        var member = One("cards", "MemberId", memberId) ?? throw new Refused("会员不存在");
        return Set("physicalCards", "CardId", cardId, p =>
        {
            p["MemberId"] = memberId;
            p["Mobile"] = member["Mobile"]?.ToString();
            p["MemberName"] = member["MemberName"]?.ToString();
        }) ?? throw new Refused("实体卡不存在");
    }

    public JsonObject ChangeCard(JsonObject body)
    {
        var card = One("cards", "CardId", Long(Get(body, "CardId"))) ?? throw new Refused("会员卡不存在");
        var face = Get(body, "NewMemberCardNum")?.ToString();
        if (string.IsNullOrWhiteSpace(face)) throw new Refused("请输入新卡号");
        if (One("cards", "CardFaceNo", face) != null) throw new Refused("新卡号已被使用");
        card["CardFaceNo"] = face;
        return Add("cardChanges", new JsonObject { ["CardId"] = Long(card["CardId"]), ["ChangeTradeNo"] = Get(body, "TradeNo")?.ToString(), ["NewCardFaceNo"] = face }, x => x["VoucherNo"] = "V" + x["Id"]);
    }

    /// <summary>A member coupon as the member's coupon list shows it (one row per coupon).</summary>
    public static JsonObject CouponListItem(JsonObject c) => new()
    {
        ["MemberId"] = Long(c["MemberId"]), ["CouponName"] = S(c, "CouponName"), ["CouponStatus"] = 1, ["ExpireTime"] = S(c, "EndTime"), ["CouponTemplateId"] = Long(c["TemplateRecordId"]),
        ["CouponTemplateRecordId"] = Long(c["TemplateRecordId"]), ["GroupId"] = Long(c["GroupId"]), ["CouponType"] = Long(c["CouponType"]),
        ["TotalNum"] = Long(c["TotalNum"]), ["UsedNum"] = Long(c["UseNum"]), ["UnusedNum"] = Long(c["TotalNum"]) - Long(c["UseNum"]), ["Count"] = Long(c["TotalNum"]) - Long(c["UseNum"]),
    };

    public List<JsonObject> MemberCoupons(long memberId, HashSet<long> used) =>
        Where("coupons", "MemberId", memberId).Where(c => used.Contains(Long(c["Id"])) || (Long(c["UseNum"]) < Long(c["TotalNum"]) && Date(c["EndTime"]) > DateTime.Now)).ToList();

    public JsonObject PushCoupons(long memberId, List<(long TemplateId, int Count)> gives, string tradeNo)
    {
        var card = One("cards", "MemberId", memberId) ?? throw new Refused("会员不存在");
        foreach (var (templateId, count) in gives ?? new())
        {
            var t = One("couponTemplates", "CouponTemplateId", templateId) ?? throw new Refused($"券模板不存在：{templateId}");
            for (var i = 0; i < count; i++)
                Add("coupons", new JsonObject
                {
                    ["VType"] = S(t, "VType"), ["CouponName"] = S(t, "CouponTemplateName"), ["TemplateRecordId"] = templateId, ["GroupId"] = templateId, ["MemberId"] = memberId,
                    ["CouponType"] = Long(t["CouponType"]), ["EndTime"] = DateTime.Now.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss"), ["TotalNum"] = 1, ["UseNum"] = 0, ["PromoRuleVm"] = t["PromoRuleVm"]?.DeepClone(),
                }, c => { c["CouponId"] = Long(c["Id"]); c["CouponNo"] = $"{DateTime.Now.Year}{Long(c["Id"]):D14}"; });
        }
        return new JsonObject { ["RecordId"] = NewId(), ["TradeNo"] = tradeNo, ["Mobile"] = card["Mobile"]?.ToString(), ["Name"] = card["MemberName"]?.ToString(), ["PushDate"] = Now() };
    }

    /// <summary>Payment: the order is recorded with ExecuteStatus = the payment's result (PayResultOf: cash and bank card paid, others as the test set them); coupons are given only when paid (2).</summary>
    public JsonObject BuyCouponPackage(JsonObject body)
    {
        var card = One("cards", "CardId", Long(Get(body, "CardId"))) ?? throw new Refused("会员卡不存在");
        var package = One("couponPackages", "Id", Long(Get(body, "CouponPackageId"))) ?? throw new Refused("券包不存在");
        var gives = PackageCoupons(package);
        var given = IsPaid(body) ? gives.Sum(g => g.Count) : 0;
        var order = Pay("couponPackageOrders", body, card, o =>
        {
            o["CouponPackageName"] = package["PackageName"]?.ToString();
            o["PackageName"] = package["PackageName"]?.ToString();
            o["PayAmount"] = Dec(Get(body, "PayAmount"));
            o["GiftCoupon"] = new JsonObject(gives.Select(g => KeyValuePair.Create(g.TemplateId.ToString(), (JsonNode)g.Count))).ToJsonString();
            o["TotalCouponCount"] = given; o["UsedCouponCount"] = 0; o["UnusedNumCouponCount"] = given;
        });
        if (IsPaid(body))
            PushCoupons(Long(card["MemberId"]), gives, order["TradeNo"]?.ToString());
        return order;
    }

    /// <summary>A coupon package's coupons: one of each template it holds (CouponTemplateIds), as a purchase gives them.</summary>
    private static List<(long TemplateId, int Count)> PackageCoupons(JsonObject package) =>
        package["CouponTemplateIds"]?.AsArray().Select(i => (Long(i), 1)).ToList() ?? new();

    /// <summary>The package as the POS lists it: its coupons as the GiftConfig json (GiveCoupons with the templates' names, types and counts).</summary>
    public JsonObject WithGiftConfig(JsonObject package)
    {
        var copy = package.DeepClone().AsObject();
        copy["GiftConfig"] = new JsonObject
        {
            ["GiveCoupons"] = new JsonArray(PackageCoupons(package).Select(g => (g, Template: One("couponTemplates", "CouponTemplateId", g.TemplateId))).Select(t => (JsonNode)new JsonObject
            {
                ["CouponTemplateId"] = t.g.TemplateId, ["CouponTemplateName"] = t.Template?["CouponTemplateName"]?.ToString(),
                ["CouponType"] = Long(t.Template?["CouponType"]), ["GiveCount"] = t.g.Count,
            }).ToArray()),
        }.ToJsonString();
        return copy;
    }

    public JsonObject BuyEquitiesCard(JsonObject body)
    {
        var card = One("cards", "CardId", Long(Get(body, "CardId"))) ?? throw new Refused("会员卡不存在");
        var equities = One("equitiesCards", "EquitiesCardId", Long(Get(body, "EquitiesCardId"))) ?? throw new Refused("权益卡不存在");
        var order = Pay("equitiesCardOrders", body, card, o =>
        {
            o["EquitiesCardName"] = equities["EquitiesName"]?.ToString();
            o["GearPositionName"] = Get(body, "GearPositionName")?.ToString();
            o["ExpireTime"] = DateTime.Now.AddDays(TierDays(equities, body)).ToString("yyyy-MM-dd HH:mm:ss");
            o["Days"] = TierDays(equities, body);
            o["PayAmount"] = Dec(Get(body, "PayActualAmount")) > 0 ? Dec(Get(body, "PayActualAmount")) : Dec(Get(body, "OperationAmount"));
        });
        if (IsPaid(body))
            List("memberEquitiesCards").Add(new JsonObject { ["CardId"] = Long(card["CardId"]), ["EquitiesCardId"] = Long(equities["EquitiesCardId"]), ["EquitiesName"] = equities["EquitiesName"]?.ToString(), ["BeginDate"] = Now(), ["EndDate"] = DateTime.Now.AddDays(TierDays(equities, body)).ToString("yyyy-MM-dd HH:mm:ss"),
                ["CardNumber"] = $"E{NewId()}", ["GearPositionId"] = Long(Get(body, "GearPositionId")), ["GearPositionName"] = order["GearPositionName"]?.ToString() });
        return order;
    }

    private JsonObject Pay(string name, JsonObject body, JsonObject card, Action<JsonObject> fill) =>
        Add(name, new JsonObject
        {
            ["OrderNo"] = Get(body, "TradeNo")?.ToString(), ["TradeNo"] = Get(body, "TradeNo")?.ToString(), ["CardId"] = Long(card["CardId"]), ["MemberId"] = Long(card["MemberId"]),
            ["Mobile"] = card["Mobile"]?.ToString(), ["Name"] = card["MemberName"]?.ToString(), ["MemberName"] = card["MemberName"]?.ToString(), ["CardFaceNo"] = card["CardFaceNo"]?.ToString(),
            ["CardFaceNumber"] = card["CardFaceNo"]?.ToString(), ["CreatedOn"] = Now(), ["OperateTime"] = Now(),
            ["BuyDate"] = Now(), ["ExecuteStatus"] = PayResultOf(body), ["ExecuteErrorMsg"] = IsPaid(body) ? null : "支付未完成", ["OrderStatus"] = IsPaid(body) ? 1 : 0,
            ["PaymentPatternName"] = Get(body, "PaymentPatternName")?.ToString(), ["SourceType"] = Long(Get(body, "TerminalType")),
            ["PaymentPatternType"] = Long(Get(body, "PaymentPatternType")), ["HandoverId"] = Long(Get(body, "HandoverId")), ["CreatedBy"] = Operator.Id, ["CreatedName"] = Operator.Name,
        }, o => { o["VoucherNo"] = "V" + o["Id"]; fill(o); });

    public JsonObject Refund(string name, JsonObject body)
    {
        var voucher = Get(body, "VoucherNo")?.ToString();
        var order = All(name).FirstOrDefault(o => o["VoucherNo"]?.ToString() == voucher) ?? throw new Refused("购买单不存在");
        if (Long(order["OrderStatus"]) != 1) throw new Refused("该单未支付或已退款");
        order["OrderStatus"] = 2;
        order["RefundTime"] = Now();
        order["RefundTradeNo"] = Get(body, "TradeNo")?.ToString();
        order["RefundVoucherNo"] = "R" + order["Id"];
        return order;
    }

    // ---- printers / ticket-outs ----
    public List<JsonObject> Relate(string name, string ownerField, long owner, string itemField, List<long> items)
    {
        Delete(name, ownerField, owner);
        foreach (var i in items ?? new()) Add(name, new JsonObject { [ownerField] = owner, [itemField] = i });
        return Where(name, ownerField, owner).ToList();
    }

    public JsonObject SaveTicketOut(JsonObject body)
    {
        var info = Upsert("ticketOuts", "Id", body);
        if (Long(info["TicketOutId"]) == 0) info["TicketOutId"] = info["Id"]?.DeepClone();
        if (Long(info["StatusCode"]) == 0) info["StatusCode"] = 1;
        var id = Long(info["TicketOutId"]);
        var dishes = (Get(body, "RelatedDishIds") as JsonArray)?.Select(Long).ToList() ?? new();
        Delete("ticketOutDetails", "TicketOutId", id);
        foreach (var d in dishes) Add("ticketOutDetails", new JsonObject { ["TicketOutId"] = id, ["DataType"] = 1, ["DataId"] = d, ["CreatedOn"] = Now() });
        return new JsonObject
        {
            ["TicketOutInfo"] = info.DeepClone(),
            ["TicketOutDetailInfos"] = new JsonArray(Where("ticketOutDetails", "TicketOutId", id).Select(x => x.DeepClone()).ToArray()),
            ["PrinterTicketOutMapInfos"] = new JsonArray(Where("printerTicketOutMaps", "TicketOutId", id).Select(x => x.DeepClone()).ToArray()),
        };
    }

    public List<JsonObject> RelateDishes(JsonObject body)
    {
        var dishes = (Get(body, "DishIds") as JsonArray)?.Select(Long).ToHashSet() ?? new();
        var outs = (Get(body, "TicketOutIds") as JsonArray)?.Select(Long).ToList() ?? new();
        foreach (var old in All("ticketOutDetails").Where(d => Long(d["DataType"]) == 1 && dishes.Contains(Long(d["DataId"])))) List("ticketOutDetails").Remove(old);
        return outs.SelectMany(t => dishes.Select(d => Add("ticketOutDetails", new JsonObject { ["TicketOutId"] = t, ["DataType"] = 1, ["DataId"] = d, ["CreatedOn"] = Now() }))).ToList();
    }

    // ---- sms / files ----
    public bool SendCode(string mobile)
    {
        if (string.IsNullOrWhiteSpace(mobile)) throw new Refused("手机号不能为空");
        Codes[mobile] = (RandomNumberGenerator.GetInt32(100000, 1000000).ToString(), DateTime.Now.AddMinutes(5));
        return true;
    }

    public bool CheckCode(string mobile, string code)
    {
        if (mobile == null || !Codes.TryGetValue(mobile, out var c) || c.Expire < DateTime.Now || c.Code != code) return false;
        Codes.Remove(mobile);
        return true;
    }

    public string SaveFile(Req r)
    {
        if (r.File == null) throw new Refused("没有上传文件");
        var name = $"{NewId()}{Path.GetExtension(r.FileName)}";
        Files[name] = r.File;
        return $"{r.BaseUrl}/files/{name}";
    }
}
