// Cloud stand-in: the Store's business work for deposits, credit, recharge, balance/score changes, bookings, invoices, activities, expiry labels, second-screen plans and terminal info.
using System.Text.Json.Nodes;

partial class Store
{
    /// <summary>A payment's result: cash and bank card (PaymentPatternType 10, 40) are taken at the counter, paid (2) at once; other payments go through a payment
    /// service and take the result the test hook set for the trade, else for every payment (2 = paid; anything else leaves them unpaid).</summary>
    private int PayResultOf(JsonObject body) =>
        Long(Get(body, "PaymentPatternType")) is 10 or 40 ? 2 : TradePayResults.TryGetValue(S(body, "TradeNo") ?? "", out var r) ? r : PayResult;

    private bool IsPaid(JsonObject body) => PayResultOf(body) == 2;

    private static string S(JsonObject o, string name) => Get(o, name)?.ToString();
    private static JsonNode Copy(JsonObject o, string name) => Get(o, name)?.DeepClone();

    private string TradeNo(JsonObject body)
    {
        var tradeNo = S(body, "TradeNo");
        if (string.IsNullOrWhiteSpace(tradeNo)) throw new Refused("交易号不能为空");
        return tradeNo;
    }

    // ---- deposits ----
    public JsonObject DepositPay(JsonObject body)
    {
        var tradeNo = TradeNo(body);
        if (One("deposits", "TradeNo", tradeNo) is { } old) return SettleDeposit(old);
        var amount = Dec(Get(body, "OperationAmount")) is var a && a > 0 ? a : Dec(Get(body, "ReceiveAmount"));
        if (amount <= 0) throw new Refused("收款金额必需大于0");
        var deposit = Add("deposits", new JsonObject
        {
            ["TradeNo"] = tradeNo, ["Type"] = Long(Get(body, "Type")), ["DepositType"] = Long(Get(body, "Type")),
            ["Status"] = 0, ["PayStatus"] = 2, ["ErrMsg"] = "支付未完成",
            ["CustomerName"] = S(body, "CustomerName"), ["CustomerPhone"] = S(body, "CustomerPhone"),
            ["ReceiveAmount"] = amount, ["TotalAmount"] = amount, ["RemainAmount"] = 0,
            ["PaymentPatternId"] = Long(Get(body, "PaymentPatternId")), ["PaymentPatternName"] = S(body, "PaymentPatternName"), ["PaymentName"] = S(body, "PaymentPatternName"),
            ["PaymentPatternType"] = Long(Get(body, "PaymentPatternType")),
            ["BookingOrderId"] = Long(Get(body, "BookingOrderId")), ["BookingOrderNumber"] = S(body, "BookingOrderNumber"),
            ["ConsumptionId"] = Long(Get(body, "ConsumptionId")), ["ConsumptionNumber"] = S(body, "ConsumptionNumber"),
            ["TableName"] = S(body, "TableNames"), ["Remark"] = S(body, "Remark"), ["HandoverId"] = Long(Get(body, "HandoverId")),
            ["CreatedOn"] = Now(), ["DepositCreateTime"] = Now(), ["PaymentTime"] = null, ["CreatedBy"] = Operator.Id, ["CreatedByName"] = Operator.Name,
            ["BusinessDate"] = Date(Get(body, "BusinessDate"))?.ToString("yyyy-MM-dd"),
        }, o =>
        {
            o["SerialNumber"] = "D" + o["Id"];
            o["BusinessId"] = o["Id"]?.DeepClone();
            o["BusinessNumber"] = o["SerialNumber"]?.DeepClone();
        });
        return SettleDeposit(deposit);
    }

    /// <summary>A deposit paying (PayStatus 2) takes its payment's result: once paid it is usable and added to its booking.</summary>
    public JsonObject SettleDeposit(JsonObject deposit)
    {
        if (Long(deposit["PayStatus"]) != 2 || !IsPaid(deposit)) return deposit;
        (deposit["Status"], deposit["PayStatus"], deposit["ErrMsg"], deposit["RemainAmount"], deposit["PaymentTime"]) = (1, 3, null, Dec(deposit["ReceiveAmount"]), Now());
        var amount = Dec(deposit["ReceiveAmount"]);
        if (Long(deposit["BookingOrderId"]) is var bookingId && bookingId > 0 && One("bookings", "Id", bookingId) is { } booking)
        {
            booking["DepositAmount"] = Dec(booking["DepositAmount"]) + amount;
            booking["DepositRemainAmount"] = Dec(booking["DepositRemainAmount"]) + amount;
            booking["DepositOrderItems"] = new JsonArray(Where("deposits", "BookingOrderId", bookingId).Select(d => d.DeepClone()).ToArray());
        }
        return deposit;
    }

    private JsonObject Deposit(long id) => One("deposits", "Id", id) ?? throw new Refused("订金单不存在");

    public JsonObject DepositRefund(JsonObject body)
    {
        var tradeNo = TradeNo(body);
        if (One("depositRefunds", "TradeNo", tradeNo) is { } old) return old;
        var id = Long(Get(body, "BusinessId"));
        var deposit = id > 0 ? Deposit(id) : One("deposits", "SerialNumber", S(body, "DepositSerial")) ?? throw new Refused("订金单不存在");
        if (Long(deposit["Status"]) is not (1 or 2 or 3)) throw new Refused("订金单当前状态不能退款");
        var refund = Dec(Get(body, "RefundAmount"));
        var transfer = Dec(Get(body, "TransferAmount"));
        if (refund < 0 || transfer < 0 || refund + transfer <= 0) throw new Refused("退款金额必需大于0");
        var remain = Dec(deposit["RemainAmount"]);
        if (refund + transfer > remain) throw new Refused($"退款金额不能大于剩余金额{remain:0.##}");
        remain -= refund + transfer;
        deposit["RemainAmount"] = remain;
        deposit["Status"] = remain > 0 ? 3 : refund > 0 ? 4 : 5;
        // its booking's deposit goes down by what went back (the refund) and its remainder by all that left it
        if (Long(deposit["BookingOrderId"]) is var bookingId && bookingId > 0 && One("bookings", "Id", bookingId) is { } booking)
        {
            booking["DepositAmount"] = Dec(booking["DepositAmount"]) - refund;
            booking["DepositRemainAmount"] = Dec(booking["DepositRemainAmount"]) - refund - transfer;
            booking["DepositOrderItems"] = new JsonArray(Where("deposits", "BookingOrderId", bookingId).Select(d => d.DeepClone()).ToArray());
        }
        return Add("depositRefunds", new JsonObject
        {
            ["TradeNo"] = tradeNo, ["DepositOrderId"] = Long(deposit["Id"]), ["BusinessId"] = Long(deposit["Id"]), ["BusinessNumber"] = deposit["SerialNumber"]?.ToString(),
            ["PayStatus"] = 3, ["RefundAmount"] = refund, ["TransferAmount"] = transfer, ["RefundReason"] = S(body, "Remark"),
            ["PaymentPatternName"] = deposit["PaymentPatternName"]?.ToString(), ["CreatedOn"] = Now(),
        });
    }

    public JsonObject DepositTransfer(JsonObject body)
    {
        var deposit = Deposit(Long(Get(body, "DepositOrderId")));
        if (Long(deposit["Status"]) is not (1 or 2 or 3)) throw new Refused("订金单当前状态不能转结");
        var amount = Dec(Get(body, "TransferAmount"));
        var remain = Dec(deposit["RemainAmount"]);
        if (amount <= 0) throw new Refused("转结金额必需大于0");
        if (amount > remain) throw new Refused($"转结金额不能大于剩余金额{remain:0.##}");
        remain -= amount;
        deposit["RemainAmount"] = remain;
        deposit["Status"] = remain > 0 ? 2 : 5;
        deposit["TransferRecord"] = new JsonObject { ["OperateType"] = 3, ["OperateAmount"] = amount, ["OperateTime"] = Now(), ["Remark"] = S(body, "Remark") };
        deposit["ErrMsg"] = null;
        return deposit;
    }

    public bool DepositBind(JsonObject body)
    {
        var deposit = Deposit(Long(Get(body, "DepositOrderId")));
        if (Long(deposit["Status"]) is not (1 or 2 or 3)) throw new Refused("订金单当前状态不能使用");
        deposit["ConsumptionId"] = Long(Get(body, "ConsumptionId"));
        deposit["ConsumptionNumber"] = S(body, "ConsumptionSerialNumber");
        deposit["IsBindConsumption"] = Long(Get(body, "IsBindConsumption"));
        return true;
    }

    // ---- credit ----
    public long CreditCustomerSave(JsonObject body)
    {
        var name = S(body, "Name");
        if (string.IsNullOrWhiteSpace(name)) throw new Refused("客户名称不能为空");
        var id = Long(Get(body, "Id"));
        var phone = S(body, "Phone");
        if (!string.IsNullOrWhiteSpace(phone) && All("creditCustomers").Any(c => c["Phone"]?.ToString() == phone && Long(c["Id"]) != id)) throw new Refused("该手机号已是挂账客户");
        var customer = id > 0 ? One("creditCustomers", "Id", id) ?? throw new Refused("挂账客户不存在")
            : Add("creditCustomers", new JsonObject { ["SourceType"] = 1, ["CustomerUseType"] = 1, ["PendingRepaymentAmount"] = 0, ["CreatedOn"] = Now() });
        foreach (var f in new[] { "Name", "Phone", "IsCheck", "CheckType", "CreditLimitAmount", "CustomerType", "Password", "Remark" })
            customer[f] = Copy(body, f);
        customer["Type"] = Long(Get(body, "CustomerType"));
        customer["ModifiedOn"] = Now();
        return Long(customer["Id"]);
    }

    public JsonObject CreditRepay(JsonObject body)
    {
        var tradeNo = TradeNo(body);
        if (One("creditRepayments", "TradeNo", tradeNo) is { } old) return SettleRepayment(old);
        var customer = One("creditCustomers", "Id", Long(Get(body, "CreditCustomerId"))) ?? throw new Refused("挂账客户不存在");
        var amount = Dec(Get(body, "RepaymentAmount"));
        if (amount <= 0) throw new Refused("还款金额必需大于0");
        var pending = Dec(customer["PendingRepaymentAmount"]);
        if (amount > pending) throw new Refused($"还款金额不能大于待还金额{pending:0.##}");
        var repayment = Add("creditRepayments", new JsonObject
        {
            ["TradeNo"] = tradeNo, ["CreditCustomerId"] = Long(customer["Id"]), ["CreditCustomerName"] = customer["Name"]?.ToString(), ["CreditCustomerPhone"] = customer["Phone"]?.ToString(),
            ["RepaymentType"] = Long(Get(body, "RepaymentType")), ["CreditRepaymentAmount"] = amount, ["CouponAmount"] = Dec(Get(body, "DiscountAmount")), ["ActualAmount"] = Dec(Get(body, "ActualAmount")),
            ["PaymentPatternName"] = S(body, "PaymentPatternName"), ["PaymentPatternType"] = Long(Get(body, "PaymentPatternType")), ["HandoverId"] = Long(Get(body, "HandoverId")), ["OrgName"] = ShopName, ["Status"] = 0, ["PayStatus"] = 2, ["ErrMsg"] = "支付未完成",
            ["TransactionType"] = 2, ["TransactionAmount"] = amount, ["Remark"] = S(body, "Remark"), ["CreatedOn"] = Now(), ["Details"] = new JsonArray(), ["CreditOrderIds"] = Copy(body, "CreditOrderIds"),
        }, o =>
        {
            o["SerialNumber"] = "HK" + o["Id"];
            o["TransactionId"] = o["Id"]?.DeepClone();
            o["BusinessId"] = o["Id"]?.DeepClone();
            o["BusinessNumber"] = o["SerialNumber"]?.DeepClone();
        });
        repayment["CustomerPendingRepaymentAmount"] = pending;
        repayment["RemainAmount"] = pending;
        return SettleRepayment(repayment);
    }

    /// <summary>A repayment paying (PayStatus 2) takes its payment's result: once paid it lowers the customer's debt and its credit orders'.</summary>
    public JsonObject SettleRepayment(JsonObject repayment)
    {
        if (Long(repayment["PayStatus"]) != 2 || !IsPaid(repayment)) return repayment;
        (repayment["Status"], repayment["PayStatus"], repayment["ErrMsg"]) = (1, 3, null);
        var customer = One("creditCustomers", "Id", Long(repayment["CreditCustomerId"]));
        var amount = Dec(repayment["CreditRepaymentAmount"]);
        var orderIds = (repayment["CreditOrderIds"] as JsonArray)?.Select(Long).ToHashSet() ?? new();
        var pending = Dec(customer["PendingRepaymentAmount"]) - amount;
        customer["PendingRepaymentAmount"] = pending;
        var left = amount;
        var details = repayment["Details"].AsArray();
        foreach (var order in Where("creditUnpaid", "CreditCustomerId", Long(customer["Id"])).Where(u => Dec(u["PendingRepaymentAmount"]) > 0 && (orderIds.Count == 0 || orderIds.Contains(Long(u["Id"])))).OrderBy(u => Date(u["CreatedOn"])))
        {
            if (left <= 0) break;
            var pay = Math.Min(Dec(order["PendingRepaymentAmount"]), left);
            order["PendingRepaymentAmount"] = Dec(order["PendingRepaymentAmount"]) - pay;
            order["CreditRepaymentAmount"] = Dec(order["CreditRepaymentAmount"]) + pay;
            left -= pay;
            details.Add(new JsonObject { ["CreditOrderId"] = Long(order["Id"]), ["CreditOrderNumber"] = order["SerialNumber"]?.ToString(), ["CreditAmount"] = Dec(order["CreditAmount"]), ["ActualAmount"] = pay, ["CreditTime"] = order["CreatedOn"]?.DeepClone() });
        }
        Add("creditTransactions", new JsonObject
        {
            ["TransactionId"] = Long(repayment["Id"]), ["TransactionType"] = 2, ["CreditCustomerId"] = Long(customer["Id"]), ["CreditCustomerName"] = customer["Name"]?.ToString(),
            ["CreditCustomerPhone"] = customer["Phone"]?.ToString(), ["TransactionNumber"] = repayment["SerialNumber"]?.ToString(), ["TransactionAmount"] = amount, ["CreatedOn"] = Now(),
            ["CouponAmount"] = repayment["CouponAmount"]?.DeepClone(), ["PaymentPatternName"] = repayment["PaymentPatternName"]?.DeepClone(),
            ["PaymentPatternType"] = repayment["PaymentPatternType"]?.DeepClone(), ["HandoverId"] = repayment["HandoverId"]?.DeepClone(), ["CustomerPendingRepaymentAmount"] = pending,
        });
        repayment["CustomerPendingRepaymentAmount"] = pending;
        repayment["RemainAmount"] = pending;
        return repayment;
    }

    public JsonObject CreditReverse(JsonObject body)
    {
        var tradeNo = TradeNo(body);
        if (One("creditReversals", "TradeNo", tradeNo) is { } old) return old;
        var repayment = One("creditRepayments", "Id", Long(Get(body, "CreditRepaymentOrderId"))) ?? throw new Refused("还款单不存在");
        if (Long(repayment["PayStatus"]) != 3) throw new Refused("还款未成功，不能撤销");
        if (Bool(repayment["IsReversed"])) throw new Refused("还款单已撤销");
        var customer = One("creditCustomers", "Id", Long(repayment["CreditCustomerId"])) ?? throw new Refused("挂账客户不存在");
        var amount = Dec(repayment["CreditRepaymentAmount"]);
        var pending = Dec(customer["PendingRepaymentAmount"]) + amount;
        customer["PendingRepaymentAmount"] = pending;
        foreach (var d in repayment["Details"]?.AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
        {
            if (One("creditUnpaid", "Id", Long(d["CreditOrderId"])) is { } order)
            {
                order["PendingRepaymentAmount"] = Dec(order["PendingRepaymentAmount"]) + Dec(d["ActualAmount"]);
                order["CreditRepaymentAmount"] = Dec(order["CreditRepaymentAmount"]) - Dec(d["ActualAmount"]);
            }
        }
        repayment["IsReversed"] = true;
        repayment["Status"] = 2;
        repayment["CancelFlowId"] = NewId();
        Add("creditTransactions", new JsonObject
        {
            ["TransactionId"] = Long(repayment["Id"]), ["TransactionType"] = 4, ["CreditCustomerId"] = Long(customer["Id"]), ["CreditCustomerName"] = customer["Name"]?.ToString(),
            ["CreditCustomerPhone"] = customer["Phone"]?.ToString(), ["TransactionNumber"] = repayment["SerialNumber"]?.ToString(), ["TransactionAmount"] = amount, ["Remark"] = S(body, "Remark"), ["CreatedOn"] = Now(),
            ["CustomerPendingRepaymentAmount"] = pending,
        });
        return Add("creditReversals", new JsonObject
        {
            ["TradeNo"] = tradeNo, ["CreditRepaymentOrderId"] = Long(repayment["Id"]), ["BusinessId"] = Long(repayment["Id"]), ["BusinessNumber"] = repayment["SerialNumber"]?.ToString(),
            ["PayStatus"] = 6, ["CustomerPendingRepaymentAmount"] = pending, ["RemainAmount"] = pending, ["CreatedOn"] = Now(),
        });
    }

    // ---- member recharge, balance and score ----
    private JsonObject Card(long cardId) => One("cards", "CardId", cardId) ?? throw new Refused("会员卡不存在");

    private void Flow(string name, JsonObject card, long businessType, string businessNo, int accountType, bool isAdd, decimal pre, decimal change, decimal after) =>
        Add(name, new JsonObject
        {
            ["CardId"] = Long(card["CardId"]), ["MemberId"] = Long(card["MemberId"]), ["BalanceAccountType"] = accountType, ["BusinessType"] = businessType, ["BusinessNo"] = businessNo,
            ["IsAdd"] = isAdd ? 1 : 0, [name == "scoreFlows" ? "PreScore" : "PreBalance"] = pre, [name == "scoreFlows" ? "ChangeScore" : "ChangeMoney"] = change,
            [name == "scoreFlows" ? "AfterScore" : "AfterBalance"] = after, ["CreatedOn"] = Now(), ["CreatedBy"] = Operator.Id, ["CreatedName"] = Operator.Name, ["Remark"] = Remark,
        });

    private void SetMoney(JsonObject card, decimal self, decimal gift)
    {
        card["Money"] = self;
        card["PresentMoney"] = gift;
        card["TotalMoney"] = self + gift;
        card["Balance"] = self + gift;
        card["ActualMoney"] = self + gift;
        // the card's physical card (same CardId) holds the same account
        if (One("physicalCards", "CardId", Long(card["CardId"])) is { } physical)
        {
            physical["SelfBalance"] = self;
            physical["GiveBalance"] = gift;
        }
    }

    private static void SetScore(JsonObject card, decimal score)
    {
        card["Score"] = score;
        card["Integral"] = score;
    }

    /// <summary>A recharge order's type (BusinessType.MemberRecharge, 会员充值); the POS's trade type (储值充值, 售卡并储值 ...) is its RechargeType.</summary>
    private const int MemberRecharge = 1;

    public JsonObject Recharge(JsonObject body, bool saleCard)
    {
        var tradeNo = TradeNo(body);
        if (One("rechargeOrders", "TradeNo", tradeNo) is { } old) return old;
        var cardId = Long(Get(body, "CardId"));
        var physical = saleCard ? One("physicalCards", "CardId", cardId) ?? throw new Refused("实体卡不存在") : One("physicalCards", "CardId", cardId);
        if (saleCard && Long(physical["SalesStatus"]) != 4) throw new Refused("该卡已售出"); // only a card for sale (待售, 4) is sold
        var card = saleCard ? One("cards", "CardId", cardId) : Card(cardId);
        var holder = card ?? physical;
        if (holder["IsStored"] is { } stored && !Bool(stored)) throw new Refused("该卡不支持储值");
        if (Long(holder["CardStatus"]) == Revoked) throw new Refused("会员卡已退卡");
        var amount = Dec(Get(body, "Amount"));
        if (amount < 0 || (amount == 0 && !saleCard)) throw new Refused("充值金额必需大于0");
        var gift = Dec(Get(body, "GiftAmount"));
        var giftScore = Dec(Get(body, "GiftScore"));
        var preSelf = card != null ? Dec(card["Money"]) : Dec(physical["SelfBalance"]);
        var preGift = card != null ? Dec(card["PresentMoney"]) : Dec(physical["GiveBalance"]);
        var preScore = Dec(card?["Score"]);
        var paid = IsPaid(body);
        var faceNo = card?["CardFaceNo"]?.ToString() ?? physical?["CardFaceNum"]?.ToString();
        var order = Add("rechargeOrders", new JsonObject
        {
            ["OrderNo"] = tradeNo, ["TradeNo"] = tradeNo, ["BusinessType"] = MemberRecharge, ["RechargeType"] = Long(Get(body, "BusinessType")),
            ["CardId"] = cardId, ["MemberId"] = Long(holder["MemberId"]), ["Mobile"] = holder["Mobile"]?.ToString(), ["Name"] = holder["MemberName"]?.ToString(), ["MemberName"] = holder["MemberName"]?.ToString(),
            ["CardFaceNo"] = faceNo, ["CardNumber"] = faceNo, ["CardFaceNumber"] = faceNo,
            ["CardTypeName"] = card?["CardTypeName"]?.ToString() ?? physical?["CardName"]?.ToString(), ["LevelName"] = card?["LevelName"]?.ToString(),
            ["RechargeDate"] = Now(), ["CreatedOn"] = Now(), ["OperateTime"] = Now(), ["RechargeAmount"] = amount, ["RechargeSelfAmount"] = amount, ["SelfAmount"] = amount, ["RechargeGiftAmount"] = gift, ["GiftAmount"] = gift,
            ["RechargeTotalAmount"] = amount + gift, ["TotalRechargeAmount"] = amount + gift, ["GiftScore"] = giftScore, ["NominalFee"] = saleCard ? Dec(Get(body, "NominalFee")) : 0,
            ["PreAmount"] = preSelf + preGift, ["PreSeftAmount"] = preSelf, ["PreGiftAmount"] = preGift, ["PreScore"] = preScore,
            ["ExecuteStatus"] = PayResultOf(body), ["ExecuteErrorMsg"] = paid ? null : "支付未完成", ["OrderStatus"] = paid ? 1 : 0, ["SourceType"] = Long(Get(body, "TerminalType")),
            ["PaymentPatternName"] = S(body, "PaymentPatternName"), ["PaymentPatternType"] = Long(Get(body, "PaymentPatternType")), ["HandoverId"] = Long(Get(body, "HandoverId")), ["ActivityId"] = Long(Get(body, "ActivityId")), ["TapPositionId"] = Long(Get(body, "TapPositionId")), ["Remark"] = S(body, "Remark"),
            ["SettlementSelfAmount"] = paid ? amount : 0, ["SettlementGiveAmount"] = paid ? gift : 0, ["SalesName"] = Operator.Name,
        }, o =>
        {
            o["OrderId"] = o["Id"]?.DeepClone();
            o["VoucherNo"] = "V" + o["Id"];
        });
        var (afterSelf, afterGift, afterScore) = (preSelf, preGift, preScore);
        if (paid)
        {
            (afterSelf, afterGift, afterScore) = (preSelf + amount, preGift + gift, preScore + giftScore);
            if (card != null)
            {
                SetMoney(card, afterSelf, afterGift);
                SetScore(card, afterScore);
                if (giftScore > 0) Flow("scoreFlows", card, Long(order["BusinessType"]), tradeNo, 3, true, preScore, giftScore, afterScore);
            }
            // a card for sale has no member card: its flows are its physical card's (same CardId); a card sold without a top-up has none
            if (amount > 0) Flow("balanceFlows", holder, Long(order["BusinessType"]), tradeNo, 1, true, preSelf, amount, afterSelf);
            if (gift > 0) Flow("balanceFlows", holder, Long(order["BusinessType"]), tradeNo, 2, true, preGift, gift, afterGift);
            if (physical != null)
            {
                physical["SelfBalance"] = afterSelf;
                physical["GiveBalance"] = afterGift;
                if (saleCard)
                {
                    physical["SalesStatus"] = 2;
                    physical["SalesDate"] = Now();
                    physical["OperateTime"] = Now();
                    physical["SalesChannel"] = Long(Get(body, "TerminalType"));
                    physical["SourceType"] = Long(Get(body, "TerminalType"));
                    physical["OrderNo"] = tradeNo;
                    // the member the sale named (the dialog's 绑定会员) owns the card from now on
                    if (Long(Get(body, "MemberId")) is var memberId && memberId > 0) BindMember(cardId, memberId);
                }
            }
        }
        order["AfterAmount"] = afterSelf + afterGift;
        order["AfterSeftAmount"] = afterSelf;
        order["AfterGiftAmount"] = afterGift;
        order["AfterScore"] = afterScore;
        return order;
    }

    public JsonObject RechargeRefund(JsonObject body)
    {
        var voucher = S(body, "VoucherNo");
        var order = (!string.IsNullOrWhiteSpace(voucher) ? One("rechargeOrders", "VoucherNo", voucher) : One("rechargeOrders", "Id", Long(Get(body, "OrderId")))) ?? throw new Refused("充值单不存在");
        if (Long(order["OrderStatus"]) != 1) throw new Refused("该充值单未支付或已退款");
        var all = Bool(Get(body, "IsRefundAllAmount"));
        var leftSelf = Dec(order["SettlementSelfAmount"]);
        var leftGift = Dec(order["SettlementGiveAmount"]);
        var self = all ? leftSelf : Dec(Get(body, "SelfAmount"));
        var gift = all ? leftGift : Dec(Get(body, "GiveAmount"));
        var score = all ? Dec(order["GiftScore"]) - Dec(order["RefundScore"]) : Dec(Get(body, "RefundScore"));
        if (self < 0 || gift < 0 || score < 0 || self + gift + score <= 0) throw new Refused("退款金额必需大于0");
        if (self > leftSelf || gift > leftGift) throw new Refused("退款金额不能大于可退金额");
        if (One("cards", "CardId", Long(order["CardId"])) is { } card)
        {
            var (money, present, points) = (Dec(card["Money"]), Dec(card["PresentMoney"]), Dec(card["Score"]));
            if (money < self || present < gift) throw new Refused("卡内余额不足，无法退款");
            SetMoney(card, money - self, present - gift);
            SetScore(card, Math.Max(0, points - score));
            Flow("balanceFlows", card, Long(order["BusinessType"]), S(body, "TradeNo") ?? order["TradeNo"]?.ToString(), 1, false, money, self, money - self);
            if (gift > 0) Flow("balanceFlows", card, Long(order["BusinessType"]), S(body, "TradeNo") ?? order["TradeNo"]?.ToString(), 2, false, present, gift, present - gift);
        }
        order["SettlementSelfAmount"] = leftSelf - self;
        order["SettlementGiveAmount"] = leftGift - gift;
        order["RefundSelfAmount"] = Dec(order["RefundSelfAmount"]) + self;
        order["RefundGiveAmount"] = Dec(order["RefundGiveAmount"]) + gift;
        order["RefundScore"] = Dec(order["RefundScore"]) + score;
        order["RefundTime"] = Now();
        order["RefundTradeNo"] = S(body, "TradeNo");
        order["RefundVoucherNo"] = "R" + order["Id"];
        if (leftSelf - self <= 0 && leftGift - gift <= 0) order["OrderStatus"] = 3;
        return order;
    }

    private JsonObject ChangeResult(JsonObject card, JsonObject param, long recordId, decimal preBalance, decimal self, decimal gift, decimal preScore, decimal score) => new()
    {
        ["RecordId"] = recordId, ["TradeNo"] = S(param, "TradeNo"), ["VoucherNo"] = "V" + recordId, ["CardNumber"] = card["CardFaceNo"]?.ToString(), ["CardFaceNo"] = card["CardFaceNo"]?.ToString(),
        ["CardId"] = Long(card["CardId"]), ["Mobile"] = card["Mobile"]?.ToString(), ["Name"] = card["MemberName"]?.ToString(),
        ["PreBalance"] = preBalance, ["SelfBalance"] = self, ["GiftBalance"] = gift, ["AfterBalance"] = Dec(card["TotalMoney"]),
        ["PreScore"] = preScore, ["Score"] = score, ["AfterScore"] = Dec(card["Score"]), ["ChangeDate"] = Now(),
    };

    /// <summary>Days an equities card runs: those of the bought price tier (SaleConfig's Positions, by GearPositionId), a year without one.</summary>
    private static int TierDays(JsonObject equities, JsonObject body) =>
        (JsonNode.Parse(equities["SaleConfig"]?.ToString() ?? "{}")?["Positions"] as JsonArray)?.FirstOrDefault(p => Long(p?["GearPositionId"]) == Long(Get(body, "GearPositionId")))?["Days"] is { } days ? (int)Long(days) : 365;

    /// <summary>The card's balances this shop may settle (and so deduct): its principal and gift balances.</summary>
    public JsonObject OrgSettlement(long cardId)
    {
        var card = Card(cardId);
        return new JsonObject { ["CardId"] = cardId, ["SelfBalance"] = Dec(card["Money"]), ["GiveBalance"] = Dec(card["PresentMoney"]) };
    }

    public JsonObject BalanceChange(bool isStored, JsonObject param)
    {
        if (param == null) throw new Refused("参数错误");
        // a sold gift card keeps its balances on the physical card (SelfBalance, GiveBalance)
        var giftCard = SoldGiftCard(Long(Get(param, "CardId")));
        var card = giftCard ?? Card(Long(Get(param, "CardId")));
        var (selfName, giftName) = giftCard != null ? ("SelfBalance", "GiveBalance") : ("Money", "PresentMoney");
        var self = Dec(Get(param, "SelfBalance"));
        var gift = Dec(Get(param, "GiveBalance"));
        if (self < 0 || gift < 0 || self + gift <= 0) throw new Refused("调整金额必需大于0");
        var (money, present) = (Dec(card[selfName]), Dec(card[giftName]));
        if (!isStored && (money < self || present < gift)) throw new Refused("卡内余额不足");
        var sign = isStored ? 1 : -1;
        if (giftCard != null) (giftCard["SelfBalance"], giftCard["GiveBalance"]) = (money + sign * self, present + sign * gift);
        else SetMoney(card, money + sign * self, present + sign * gift);
        // the flow's type is the business the caller names (8 会员消费支付 for a bill's balance pay), else 余额调增 11 / 余额调减 12
        var type = Long(Get(param, "BusinessType")) is var asked && asked > 0 ? asked : isStored ? 11 : 12;
        if (self > 0) Flow("balanceFlows", card, type, S(param, "TradeNo"), 1, isStored, money, self, Dec(card[selfName]));
        if (gift > 0) Flow("balanceFlows", card, type, S(param, "TradeNo"), 2, isStored, present, gift, Dec(card[giftName]));
        var result = ChangeResult(card, param, NewId(), money + present, self, gift, Dec(card["Score"]), 0);
        if (giftCard != null) (result["CardNumber"], result["CardFaceNo"], result["AfterBalance"]) = (S(giftCard, "CardFaceNum"), S(giftCard, "CardFaceNum"), Dec(giftCard["SelfBalance"]) + Dec(giftCard["GiveBalance"]));
        return result;
    }

    public JsonObject ScoreChange(bool isIncrease, JsonObject param)
    {
        if (param == null) throw new Refused("参数错误");
        var card = Card(Long(Get(param, "CardId")));
        var score = Dec(Get(param, "Score"));
        if (score <= 0) throw new Refused("调整积分必需大于0");
        var pre = Dec(card["Score"]);
        if (!isIncrease && pre < score) throw new Refused("卡内积分不足");
        SetScore(card, isIncrease ? pre + score : pre - score);
        if (isIncrease) card["TotalScore"] = Dec(card["TotalScore"]) + score;
        Flow("scoreFlows", card, 9, S(param, "TradeNo"), 3, isIncrease, pre, score, Dec(card["Score"]));
        return ChangeResult(card, param, NewId(), Dec(card["TotalMoney"]), 0, 0, pre, score);
    }

    // ---- bookings ----
    public JsonObject BookingSave(JsonObject body)
    {
        var id = Long(Get(body, "Id"));
        var old = id > 0 ? One("bookings", "Id", id) ?? throw new Refused("预订单不存在") : null;
        if (old != null && Long(old["Status"]) is 2 or 4) throw new Refused("预订单已到店或已取消，不能修改");
        if (Date(Get(body, "BookingTime")) is not { } time || time.Year < 2000) throw new Refused("请选择预订时间");
        var booking = body.DeepClone().AsObject();
        booking.Remove("DishItems");
        if (old == null)
        {
            booking["Id"] = id = NewId();
            booking["SerialNumber"] = $"B{DateTime.Now:yyMMdd}{id % 100000:00000}";
            booking["Status"] = 1;
            booking["CreatedOn"] = Now();
        }
        else
        {
            foreach (var f in new[] { "SerialNumber", "Status", "CreatedOn", "CreatedBy", "CreatedByName", "DepositAmount", "DepositRemainAmount" })
                booking[f] = old[f]?.DeepClone();
            List("bookings").Remove(old);
        }
        booking["DepositOrderItems"] = new JsonArray(Where("deposits", "BookingOrderId", id).Select(d => d.DeepClone()).ToArray());
        booking["ModifiedOn"] = Now();
        List("bookings").Add(booking);
        return booking;
    }

    public JsonObject BookingStatus(long id, bool cancel, string reason)
    {
        var booking = One("bookings", "Id", id) ?? throw new Refused("预订单不存在");
        var status = Long(booking["Status"]);
        if (status == 4) throw new Refused("预订单已取消");
        if (cancel)
        {
            if (status == 2) throw new Refused("预订单已到店，不能取消");
            booking["Status"] = 4;
            booking["CancelTime"] = Now();
            booking["CancelRemark"] = reason;
        }
        else if (status != 2)
        {
            booking["Status"] = 2;
            booking["ActualArriveTime"] = Now();
        }
        return booking;
    }

    // ---- invoices ----
    public JsonObject ApplyInvoice(JsonObject body, JsonObject shop)
    {
        var amount = Dec(Get(body, "InvoiceAmount"));
        if (amount <= 0) throw new Refused("开票金额必需大于0");
        var orderType = Long(Get(body, "OrderType"));
        var orderId = Long(Get(body, "OrderId"));
        var orderAmount = Dec(Get(body, "OrderAmount"));
        var issued = All("invoiceRecords").Where(i => orderId > 0 && Long(i["OrderType"]) == orderType && Long(i["OrderId"]) == orderId && Long(i["InvoiceStatus"]) is 1 or 2 or 4).Sum(i => Dec(i["InvoiceAmount"]));
        if (orderAmount > 0 && issued + amount > orderAmount) throw new Refused($"可开票金额不足，剩余可开{orderAmount - issued:0.##}");
        var record = Add("invoiceRecords", new JsonObject
        {
            ["OrderType"] = orderType, ["OrderId"] = orderId, ["OrderSerial"] = S(body, "OrderSerial"), ["CardId"] = Long(Get(body, "CardId")), ["StaffId"] = Long(Get(body, "StaffId")),
            ["InvoiceType"] = Long(Get(body, "InvoiceType")), ["InvoiceStatus"] = 1, ["InvoiceTime"] = Now(), ["InvoiceAmount"] = amount, ["InvoiceShopName"] = shop?["ShopName"]?.ToString(),
            ["InvoiceStaffName"] = Operator.Name,
        }, o =>
        {
            o["InvoiceRecordId"] = o["Id"]?.DeepClone();
            o["QrCode"] = $"rmsinvoice://{o["Id"]}";
        });
        return new JsonObject { ["InvoiceRecrods"] = new JsonArray(record.DeepClone()) };
    }

    public bool FlushRed(JsonObject body)
    {
        var ids = (Get(body, "InvoiceRecordIds") as JsonArray)?.Select(Long).ToList() ?? new();
        if (ids.Count == 0) throw new Refused("请选择要红冲的发票");
        var records = ids.Select(id => One("invoiceRecords", "InvoiceRecordId", id) ?? throw new Refused($"发票记录不存在：{id}")).ToList();
        if (records.Any(r => Long(r["OrderId"]) != Long(Get(body, "OrderId")) || Long(r["InvoiceStatus"]) is not (1 or 2))) throw new Refused("发票不属于该单据或不能红冲");
        foreach (var r in records)
        {
            r["InvoiceStatus"] = 3;
            r["FlushRedTime"] = Now();
        }
        return true;
    }

    // ---- activities ----
    public List<JsonObject> Activities(long activityType, long cardLevelId, long cardTypeId) =>
        All("activities").Where(a => (activityType == 0 || Long(a["MemberActivityType"]) == activityType)
            && Date(a["EndDate"]) >= DateTime.Now
            && (cardLevelId == 0 || a["CardLevelIds"] is not JsonArray levels || levels.Count == 0 || levels.Select(Long).Contains(cardLevelId))
            && (cardTypeId == 0 || a["CardTypeIds"] is not JsonArray types || types.Count == 0 || types.Select(Long).Contains(cardTypeId))).ToList();

    // ---- expiry labels ----
    private static DateTime AddExpiry(DateTime from, long time, long type) => type switch
    {
        1 => from.AddHours(time),
        3 => from.AddMonths((int)time),
        4 => from.AddYears((int)time),
        _ => from.AddDays(time),
    };

    private static DateTime SubWarning(DateTime from, long time, long type) => type switch
    {
        1 => from.AddMinutes(-time),
        2 => from.AddHours(-time),
        _ => from.AddDays(-time),
    };

    /// <summary>0 开封启用中, 1 即将过期, 2 已过期</summary>
    private static int ExpiredStatusOf(JsonObject batch) =>
        Date(batch["ExpirationTime"]) <= DateTime.Now ? 2 : Date(batch["RemainingTime"]) <= DateTime.Now ? 1 : 0;

    private static readonly string[] ExpiryUnits = { "", "小时", "天", "个月", "年" };
    private static string ShelfLife(JsonObject b) => $"{Long(b["ExpiryTime"])}{(Long(b["ExpiryTimeType"]) is var t && t is >= 1 and <= 4 ? ExpiryUnits[t] : "")}";

    private IEnumerable<JsonObject> InUseBatches() => All("expiryBatches").Where(b => Long(b["MaterialCount"]) > 0);

    public List<JsonObject> ExpiryMaterials()
    {
        var batches = InUseBatches().ToList();
        return All("expiryMaterials").Select(m =>
        {
            var copy = m.DeepClone().AsObject();
            foreach (var rule in copy["MaterialRules"]?.AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
                rule["Records"] = new JsonArray(batches.Where(b => Long(b["MaterialId"]) == Long(m["MaterialId"]) && Long(b["RuleId"]) == Long(rule["RuleId"]))
                    .GroupBy(ExpiredStatusOf).Select(g => (JsonNode)new JsonObject
                    {
                        ["ExpiredStatus"] = g.Key, ["MaterialCount"] = g.Sum(b => Long(b["MaterialCount"])), ["ExpiryTime"] = Long(rule["ExpiryTime"]),
                        ["ExpiryTimeType"] = Long(rule["ExpiryTimeType"]), ["WarningTime"] = Long(rule["WarningTime"]), ["WarningTimeType"] = Long(rule["WarningTimeType"]),
                    }).ToArray());
            return copy;
        }).ToList();
    }

    public List<JsonObject> SaveExpiryPrint(JsonArray records)
    {
        if (records == null || records.Count == 0) throw new Refused("请选择物料");
        var saved = new List<JsonObject>();
        foreach (var rec in records.OfType<JsonObject>())
        {
            var material = One("expiryMaterials", "MaterialId", Long(Get(rec, "MaterialId"))) ?? throw new Refused($"物料不存在：{Get(rec, "MaterialId")}");
            var rule = material["MaterialRules"]?.AsArray().OfType<JsonObject>().FirstOrDefault(x => Long(x["RuleId"]) == Long(Get(rec, "RuleId"))) ?? throw new Refused($"{material["MaterialName"]}没有该效期规则");
            var count = Long(Get(rec, "PrintCount"));
            if (count <= 0) throw new Refused("打印数量必需大于0");
            var printTime = Date(Get(rec, "PrintTime")) is { Year: > 2000 } p ? p : DateTime.Now;
            var expiration = AddExpiry(printTime, Long(rule["ExpiryTime"]), Long(rule["ExpiryTimeType"]));
            var remind = SubWarning(expiration, Long(rule["WarningTime"]), Long(rule["WarningTimeType"]));
            saved.Add(Add("expiryBatches", new JsonObject
            {
                ["MaterialId"] = Long(material["MaterialId"]), ["MaterialRuleId"] = Long(rule["Id"]), ["MaterialName"] = material["MaterialName"]?.ToString(), ["MaterialTypeId"] = Long(material["MaterialTypeId"]),
                ["MaterialTypeName"] = material["MaterialTypeName"]?.ToString(), ["RuleId"] = Long(rule["RuleId"]), ["RuleName"] = rule["RuleName"]?.ToString(),
                ["ExpiryTime"] = Long(rule["ExpiryTime"]), ["ExpiryTimeType"] = Long(rule["ExpiryTimeType"]), ["WarningTime"] = Long(rule["WarningTime"]), ["WarningTimeType"] = Long(rule["WarningTimeType"]),
                ["MaterialCount"] = count, ["PrintCount"] = count, ["UseupCount"] = 0, ["InvalidCount"] = 0, ["Status"] = 0,
                ["PrintTime"] = printTime.ToString("yyyy-MM-dd HH:mm:ss"), ["ExpirationTime"] = expiration.ToString("yyyy-MM-dd HH:mm:ss"), ["RemainingTime"] = remind.ToString("yyyy-MM-dd HH:mm:ss"), ["CreatedOn"] = Now(),
            }, o =>
            {
                o["BatchId"] = o["Id"]?.DeepClone();
                o["PrintNo"] = $"EX{o["Id"]}";
            }));
        }
        return saved;
    }

    private IEnumerable<JsonObject> InTime(IEnumerable<JsonObject> rows, JsonObject body, string field)
    {
        var begin = Date(Get(body, "BeginTime")) is { Year: > 2000 } b ? b : (DateTime?)null;
        var end = Date(Get(body, "EndTime")) is { Year: > 2000 } e ? e : (DateTime?)null;
        var name = S(body, "MaterialName");
        return rows.Where(r => (begin == null || Date(r[field]) >= begin) && (end == null || Date(r[field]) <= end)
            && (string.IsNullOrWhiteSpace(name) || r["MaterialName"]?.ToString()?.Contains(name) == true));
    }

    public List<JsonObject> ExpiryBatches(JsonObject body) =>
        InTime(InUseBatches(), body, Long(Get(body, "SelectTimeType")) == 1 ? "ExpirationTime" : "PrintTime").OrderBy(b => Date(b["ExpirationTime"])).Select(b =>
        {
            var c = b.DeepClone().AsObject();
            c["ExpiredStatus"] = ExpiredStatusOf(b);
            c["RuleNameStr"] = $"{b["RuleName"]}（{ShelfLife(b)}）";
            var left = Date(b["ExpirationTime"]).Value - DateTime.Now;
            c["RemainingStr"] = left <= TimeSpan.Zero ? "已过期" : left.TotalHours >= 24 ? $"{(int)left.TotalDays}天{left.Hours}小时" : $"{(int)left.TotalHours}小时{left.Minutes}分钟";
            return c;
        }).ToList();

    public bool ExpiryBatchOperate(JsonArray items, bool invalid)
    {
        if (items == null || items.Count == 0) throw new Refused("请选择批次");
        var ops = items.OfType<JsonObject>().Select(i => (Batch: One("expiryBatches", "BatchId", Long(Get(i, "BatchId"))) ?? throw new Refused($"批次不存在：{Get(i, "BatchId")}"), Num: Long(Get(i, "Num")))).ToList();
        if (ops.Any(o => o.Num <= 0 || o.Num > Long(o.Batch["MaterialCount"]))) throw new Refused("数量必需大于0且不能超过剩余数量");
        foreach (var (batch, num) in ops)
        {
            batch["MaterialCount"] = Long(batch["MaterialCount"]) - num;
            batch[invalid ? "InvalidCount" : "UseupCount"] = Long(batch[invalid ? "InvalidCount" : "UseupCount"]) + num;
            batch[invalid ? "InvalidTime" : "UseupTime"] = Now();
            if (Long(batch["MaterialCount"]) == 0) batch["Status"] = invalid ? 1 : 2;
        }
        return true;
    }

    public object ExpiryPrintRecords(JsonObject body)
    {
        var types = (Get(body, "MaterialTypeIds") as JsonArray)?.Select(Long).ToHashSet();
        var handling = (Get(body, "Statues") as JsonArray)?.Select(Long).ToHashSet();
        var expired = (Get(body, "ExpiredStatues") as JsonArray)?.Select(Long).ToHashSet();
        var names = new[] { "开封启用中", "即将过期", "已过期" };
        var rows = InTime(All("expiryBatches"), body, "PrintTime")
            .Where(b => (types == null || types.Count == 0 || types.Contains(Long(b["MaterialTypeId"])))
                && (handling == null || handling.Count == 0 || (handling.Contains(1) && Long(b["InvalidCount"]) > 0) || (handling.Contains(2) && Long(b["UseupCount"]) > 0))
                && (expired == null || expired.Count == 0 || expired.Contains(ExpiredStatusOf(b) + 1)))
            .OrderByDescending(b => Date(b["PrintTime"])).Select((b, i) => new JsonObject
            {
                ["RowNum"] = (i + 1).ToString(), ["PrintNo"] = b["PrintNo"]?.ToString(), ["MaterialName"] = b["MaterialName"]?.ToString(), ["RuleName"] = b["RuleName"]?.ToString(),
                ["MaterialTypeName"] = b["MaterialTypeName"]?.ToString(), ["PrintTime"] = b["PrintTime"]?.ToString(), ["ExpirationTimeStr"] = b["ExpirationTime"]?.ToString(),
                ["ExpiredStatus"] = names[ExpiredStatusOf(b)], ["ShelfLife"] = ShelfLife(b),
                ["HandlingMethod"] = string.Join("/", new[] { Long(b["InvalidCount"]) > 0 ? "废弃" : null, Long(b["UseupCount"]) > 0 ? "用完" : null }.Where(x => x != null)),
                ["HandlingTime"] = (b["UseupTime"] ?? b["InvalidTime"])?.ToString(),
            });
        return Page(rows, body);
    }

    public object ExpiryPrintSummary(JsonObject body)
    {
        var rows = InTime(All("expiryBatches"), body, "PrintTime").GroupBy(b => (Long(b["MaterialId"]), Long(b["RuleId"]))).Select((g, i) =>
        {
            var first = g.First();
            var print = g.Sum(b => Long(b["PrintCount"]));
            var useup = g.Sum(b => Long(b["UseupCount"]));
            var invalid = g.Sum(b => Long(b["InvalidCount"]));
            var expiredLeft = g.Where(b => ExpiredStatusOf(b) == 2).Sum(b => Long(b["MaterialCount"]));
            string Rate(long n) => print == 0 ? "0%" : $"{Math.Round(n * 100m / print, 2)}%";
            return new JsonObject
            {
                ["RowNum"] = (i + 1).ToString(), ["MaterialId"] = g.Key.Item1, ["MaterialName"] = first["MaterialName"]?.ToString(), ["RuleId"] = g.Key.Item2, ["RuleName"] = first["RuleName"]?.ToString(),
                ["MaterialTypeId"] = Long(first["MaterialTypeId"]), ["MaterialTypeName"] = first["MaterialTypeName"]?.ToString(), ["ExpiryTime"] = Long(first["ExpiryTime"]), ["ExpiryTimeType"] = Long(first["ExpiryTimeType"]),
                ["PrintCount"] = print, ["UseupCount"] = useup, ["InvalidCount"] = invalid, ["ExpiredNoInvalidCount"] = expiredLeft, ["ExpiredCount"] = expiredLeft + invalid,
                ["NoExpiredCount"] = g.Where(b => ExpiredStatusOf(b) != 2).Sum(b => Long(b["MaterialCount"])),
                ["UseupRate"] = Rate(useup), ["InvalidRate"] = Rate(invalid), ["ExpiredNoInvalidRate"] = Rate(expiredLeft), ["ShelfLife"] = ShelfLife(first),
            };
        });
        return Page(rows, body);
    }

    // ---- second-screen plans, terminals ----
    public JsonObject SaveSecondScreen(JsonObject body, JsonObject shop)
    {
        var plan = Upsert("secondScreenPlans", "Id", body);
        plan["OrgId"] = Long(shop?["OrgId"]);
        plan["StatusCode"] = 1;
        plan["CreatedOn"] ??= Now();
        return plan;
    }

    public bool SaveTerminal(JsonObject body)
    {
        var deviceId = S(body, "DeviceId");
        if (string.IsNullOrWhiteSpace(deviceId)) throw new Refused("设备号不能为空");
        foreach (var old in Where("terminals", "DeviceId", deviceId).ToList()) List("terminals").Remove(old);
        var terminal = body.DeepClone().AsObject();
        terminal["UploadTime"] = Now();
        List("terminals").Add(terminal);
        return true;
    }
    // ---- gift cards ----
    /// <summary>A sold gift card (physicalCards, IsGiftCard 1, SalesStatus 2) by its CardId, else null.</summary>
    private JsonObject SoldGiftCard(long cardId) =>
        All("physicalCards").FirstOrDefault(p => Long(p["CardId"]) == cardId && Long(p["IsGiftCard"]) == 1 && Long(p["SalesStatus"]) == 2);
    public List<JsonObject> GiftCards(long memberId, string cardFaceNo)
    {
        if (memberId <= 0 && string.IsNullOrWhiteSpace(cardFaceNo)) throw new Refused("请输入会员或卡号");
        return All("physicalCards").Where(p => Long(p["IsGiftCard"]) == 1 && Long(p["SalesStatus"]) == 2
                && (memberId <= 0 || Long(p["MemberId"]) == memberId) && (string.IsNullOrWhiteSpace(cardFaceNo) || p["CardFaceNum"]?.ToString() == cardFaceNo.Trim()))
            .Select(p => new JsonObject
            {
                ["CardId"] = Long(p["CardId"]), ["MemberId"] = Long(p["MemberId"]), ["CardFaceNo"] = p["CardFaceNum"]?.ToString(), ["CardNumber"] = p["CardFaceNum"]?.ToString(),
                ["TemplateName"] = p["CardName"]?.ToString(), ["ExpiredDate"] = p["ExpiredDate"]?.ToString() ?? "3099-01-01 00:00:00",
                ["Money"] = Dec(p["SelfBalance"]), ["PresentMoney"] = Dec(p["GiveBalance"]), ["ActualMoney"] = Dec(p["SelfBalance"]) + Dec(p["GiveBalance"]),
                ["IsStored"] = Bool(p["IsStored"]), ["CardStatus"] = Long(p["CardStatus"]),
            }).ToList();
    }
    // ---- member level ----
    public JsonObject MemberLevel(long memberId)
    {
        var card = One("cards", "MemberId", memberId);
        if (card == null) return null;
        return new JsonObject
        {
            ["MbrId"] = memberId,
            ["MbrRank"] = Long(card["LevelId"]) > 0 ? new JsonObject { ["MbrRankId"] = Long(card["LevelId"]), ["MbrRankName"] = card["LevelName"]?.ToString() } : null,
        };
    }

    // ---- shop system config (JSON, UTF-8, zstd, base64); UpdateProperties names the fields to replace, none = all ----
    public bool SaveShopConfig(string shopCode, string packed, JsonArray updateProperties)
    {
        if (string.IsNullOrWhiteSpace(packed)) throw new Refused("门店配置为空");
        JsonObject config;
        try
        {
            using var decompressor = new ZstdSharp.Decompressor();
            config = JsonNode.Parse(System.Text.Encoding.UTF8.GetString(decompressor.Unwrap(Convert.FromBase64String(packed)).ToArray())) as JsonObject;
        }
        catch (Exception ex) when (ex is FormatException or ZstdSharp.ZstdException or System.Text.Json.JsonException)
        {
            throw new Refused("门店配置格式错误");
        }
        if (config == null) throw new Refused("门店配置格式错误");
        var names = updateProperties?.Select(n => n?.ToString()).Where(n => !string.IsNullOrWhiteSpace(n)).ToList() ?? new();
        var saved = One("shopConfigs", "ShopCode", shopCode);
        if (saved == null || names.Count == 0 || saved["Config"] is not JsonObject old)
        {
            if (saved != null) List("shopConfigs").Remove(saved);
            Add("shopConfigs", new JsonObject { ["ShopCode"] = shopCode, ["Config"] = config, ["ModifiedOn"] = Now() });
            return true;
        }
        foreach (var name in names)
        {
            var key = config.Select(p => p.Key).FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
            var oldKey = old.Select(p => p.Key).FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
            if (oldKey != null) old.Remove(oldKey);
            if (key != null) old[key] = config[key]?.DeepClone();
        }
        saved["ModifiedOn"] = Now();
        return true;
    }
    // ---- data sync ----
    public JsonObject DownloadData(string tableName, JsonNode lastSyncTime, int pageIndex, int pageSize)
    {
        if (string.IsNullOrWhiteSpace(tableName)) throw new Refused("表名不能为空");
        var since = lastSyncTime == null ? null : Date(lastSyncTime);
        var rows = All("sync_" + tableName).Where(o => since == null || (Date(Get(o, "ModifiedOn")) ?? DateTime.MaxValue) > since).ToList();
        pageIndex = Math.Max(pageIndex, 1);
        pageSize = pageSize <= 0 ? 500 : pageSize;
        return new JsonObject
        {
            ["Rows"] = new JsonArray(rows.Skip((pageIndex - 1) * pageSize).Take(pageSize).Select(o => o.DeepClone()).ToArray()),
            ["Total"] = rows.Count,
            ["SyncTime"] = Now(),
        };
    }

    public JsonObject UploadConsumption(JsonObject body)
    {
        var consumption = Get(body, "consumption") as JsonObject ?? throw new Refused("消费单为空");
        var localId = Long(Get(consumption, "Id"));
        if (localId <= 0) throw new Refused("消费单Id为空");
        var old = One("uploadedConsumptions", "LocalConsumptionId", localId);
        var cloudId = old != null ? Long(old["CloudConsumptionId"]) : NewId();
        // a coupon the checked-out bill used is used up (once per bill, however often the bill comes again): coupon/QueryByNo and QueryCouponList tell it
        var usedBefore = old != null ? UsedCoupons(old) : new();
        foreach (var (couponNo, num) in UsedCoupons(body).Where(c => !usedBefore.ContainsKey(c.Key)))
            if (One("coupons", "CouponNo", couponNo) is { } coupon) coupon["UseNum"] = Long(coupon["UseNum"]) + num;
        // a creditor pay (挂账) is booked on its customer and a deposit's use taken from its remainder, once per bill: what changed since the bill's last upload
        // (a pay revoked, a bill returned give back what they took)
        var creditsBefore = old != null ? BillCredits(old) : new();
        foreach (var (customerId, amount) in BillCredits(body)) creditsBefore[customerId] = creditsBefore.GetValueOrDefault(customerId) - amount;
        foreach (var (customerId, change) in creditsBefore) BookCredit(consumption, customerId, -change);
        var depositsBefore = old != null ? DepositUses(old) : new();
        foreach (var (depositId, amount) in DepositUses(body)) depositsBefore[depositId] = depositsBefore.GetValueOrDefault(depositId) - amount;
        foreach (var (depositId, change) in depositsBefore) UseDeposit(depositId, -change);
        if (old != null) List("uploadedConsumptions").Remove(old);
        var saved = body.DeepClone().AsObject();
        saved["LocalConsumptionId"] = localId;
        saved["CloudConsumptionId"] = cloudId;
        saved["UploadTime"] = Now();
        List("uploadedConsumptions").Add(saved);
        return new JsonObject { ["CloudConsumptionId"] = cloudId };
    }
    /// <summary>The coupons a checked-out (99, 100) uploaded bill used: the codes on its live promo rows with an amount, and the number used of each.</summary>
    private static Dictionary<string, long> UsedCoupons(JsonObject upload) =>
        !CheckedOut(upload) ? new() :
        Part(upload, "promos").Where(p => !string.IsNullOrEmpty(S(p, "CouponNo")) && Dec(Get(p, "TotalPromoAmount")) > 0)
            .GroupBy(p => S(p, "CouponNo")).ToDictionary(g => g.Key, g => Math.Max(1, g.Max(p => Long(Get(p, "CurrentUseNum")))));
    /// <summary>Whether an uploaded bill is checked out (ConsumptionStatus 99 结账, 100 离台).</summary>
    private static bool CheckedOut(JsonObject upload) => Long(Get(Get(upload, "consumption") as JsonObject, "ConsumptionStatus")) is 99 or 100;
    /// <summary>The credit a checked-out (99, 100) uploaded bill puts on each customer: its successful (3, 8) creditor pays (挂账, 1000) less their refunds.</summary>
    private static Dictionary<long, decimal> BillCredits(JsonObject upload) =>
        !CheckedOut(upload) ? new() :
        Part(upload, "pays").Where(p => Long(Get(p, "PaymentPatternType")) == 1000 && Long(Get(p, "PayStatus")) is (3 or 8) && Long(Get(p, "CreditorId")) > 0)
            .GroupBy(p => Long(Get(p, "CreditorId"))).ToDictionary(g => g.Key, g => g.Sum(p => Dec(Get(p, "PaidAmount")) - Dec(Get(p, "RefundAmount"))));
    /// <summary>Books a change of a bill's credit on its customer: the debt, the bill's credit order (挂账还款 lists and repays it) and a 挂账 (1) or 撤销挂账 (3) transaction.</summary>
    private void BookCredit(JsonObject consumption, long customerId, decimal change)
    {
        if (change == 0 || One("creditCustomers", "Id", customerId) is not { } customer) return;
        var consumptionId = Long(Get(consumption, "Id"));
        var order = Where("creditUnpaid", "ConsumptionId", consumptionId).FirstOrDefault(u => Long(u["CreditCustomerId"]) == customerId)
            ?? Add("creditUnpaid", new JsonObject { ["SerialNumber"] = S(consumption, "SerialNumber"), ["CreditCustomerId"] = customerId, ["ConsumptionId"] = consumptionId, ["CreatedOn"] = Now() });
        order["CreditAmount"] = Dec(order["CreditAmount"]) + change;
        order["PendingRepaymentAmount"] = Dec(order["PendingRepaymentAmount"]) + change;
        customer["PendingRepaymentAmount"] = Dec(customer["PendingRepaymentAmount"]) + change;
        Add("creditTransactions", new JsonObject
        {
            ["TransactionId"] = Long(order["Id"]), ["TransactionType"] = change > 0 ? 1 : 3, ["CreditCustomerId"] = customerId, ["CreditCustomerName"] = customer["Name"]?.ToString(),
            ["CreditCustomerPhone"] = customer["Phone"]?.ToString(), ["TransactionNumber"] = S(consumption, "SerialNumber"), ["TransactionAmount"] = Math.Abs(change), ["CreatedOn"] = Now(),
            ["CustomerPendingRepaymentAmount"] = customer["PendingRepaymentAmount"]?.DeepClone(),
        });
    }
    /// <summary>What a checked-out (99, 100) uploaded bill used of each deposit: its live deposit rows' PaidAmount.</summary>
    private static Dictionary<long, decimal> DepositUses(JsonObject upload) =>
        !CheckedOut(upload) ? new() :
        Part(upload, "deposits").Where(d => Long(Get(d, "StatusCode")) == 1 && Long(Get(d, "DepositId")) > 0)
            .GroupBy(d => Long(Get(d, "DepositId"))).ToDictionary(g => g.Key, g => g.Sum(d => Dec(Get(d, "PaidAmount"))));
    /// <summary>Takes a bill's use of a deposit from its remainder (and its booking's): 部分使用 (2) while some is left, 已转出 (5) when none, 未使用 (1) when all is back.</summary>
    private void UseDeposit(long depositId, decimal used)
    {
        if (used == 0 || One("deposits", "Id", depositId) is not { } deposit) return;
        var remain = Dec(deposit["RemainAmount"]) - used;
        deposit["RemainAmount"] = remain;
        if (Long(deposit["Status"]) is 1 or 2 or 5) deposit["Status"] = remain <= 0 ? 5 : remain < Dec(deposit["TotalAmount"]) ? 2 : 1;
        if (Long(deposit["BookingOrderId"]) is var bookingId && bookingId > 0 && One("bookings", "Id", bookingId) is { } booking)
            booking["DepositRemainAmount"] = Dec(booking["DepositRemainAmount"]) - used;
    }
    /// <summary>Keeps uploaded rows by their Id (a row uploaded again replaces the old one); returns how many were kept.</summary>
    public int KeepById(string name, JsonArray rows)
    {
        var count = 0;
        foreach (var row in rows?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
        {
            var id = Long(Get(row, "Id"));
            if (id <= 0) throw new Refused($"上传数据缺少Id：{name}");
            Delete(name, "Id", id);
            var copy = row.DeepClone().AsObject();
            copy["UploadTime"] = Now();
            List(name).Add(copy);
            count++;
        }
        return count;
    }

    // ---- third-party coupons: local coupon payments checked against the platform's verified coupons ----
    public List<JsonObject> CouponReconciliation(string tradeNo, JsonArray coupons)
    {
        var results = new List<JsonObject>();
        foreach (var c in coupons?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
        {
            var couponNo = S(c, "couponNo");
            var verified = All("thirdCoupons").FirstOrDefault(t => t["CouponCode"]?.ToString() == couponNo);
            results.Add(Add("couponReconciliations", new JsonObject
            {
                ["TradeNo"] = tradeNo, ["PayNo"] = S(c, "payNo"), ["ConsumptionId"] = Long(Get(c, "consumptionId")), ["CouponNo"] = couponNo,
                ["PaidAmount"] = Dec(Get(c, "paidAmount")), ["IsMatched"] = verified != null, ["CheckTime"] = Now(),
            }));
        }
        return results;
    }

    // ---- orders pushed to the shop: third-party takeout orders (data/sync_tp_third_takeout_order.json) and 扫码点餐 orders (data/sync_pos_wct_order.json),
    //      downloaded by sync/DownloadData; an order without a time was placed when the stand-in started ----
    private void StampPlacedOrders()
    {
        foreach (var o in All("sync_tp_third_takeout_order"))
        {
            o["CreatedOn"] ??= Now();
            o["ExpectTime"] ??= Now(45);
            o["ModifiedOn"] ??= Now();
            // paid on the platform when it was placed (OrderInfoJson's Payment.SuccessTime)
            if (JsonNode.Parse(o["OrderInfoJson"]?.ToString() ?? "{}") is JsonObject info && info["Payment"] is JsonObject pay && pay["SuccessTime"] == null)
            {
                pay["SuccessTime"] = o["CreatedOn"]?.DeepClone();
                o["OrderInfoJson"] = info.ToJsonString();
            }
        }
        // the takeout's bill (its ConsumptionId; data/sync_pos_consumption.json, sync_pos_order.json, sync_pos_order_dish.json, sync_pos_consumption_pay.json):
        // made, paid online and checked out (BillDate, SuccessTime) when it was placed, on the shop's business day (BusinessDay)
        foreach (var o in new[] { "sync_pos_consumption", "sync_pos_order", "sync_pos_order_dish", "sync_pos_consumption_pay" }.SelectMany(All))
        {
            o["BusinessDate"] ??= BusinessDay();
            o["CreatedOn"] ??= Now();
            o["ModifiedOn"] ??= Now();
            foreach (var name in new[] { "BillDate", "SuccessTime" }.Where(o.ContainsKey)) o[name] ??= Now();
        }
        // the bill and its order are in the service period their time falls in (one that passes midnight runs on into the next day); the cloud counts the bill
        // among the shop's bills as an upload of it would (a later upload of the bill replaces it)
        foreach (var o in All("sync_pos_consumption").Concat(All("sync_pos_order")))
        {
            var time = Date(o["CreatedOn"])?.TimeOfDay ?? TimeSpan.Zero;
            var period = All("sync_bi_business_timespan").FirstOrDefault(t => TimeSpan.TryParse(S(t, "StartTime"), out var start) && TimeSpan.TryParse(S(t, "EndTime"), out var end)
                && (start <= end ? time >= start && time < end : time >= start || time < end));
            o["BusinessTimespanId"] ??= Long(period?["BusinessTimespanId"]);
            o["BusinessTimespanName"] ??= S(period, "BusinessTimespanName") ?? "";
        }
        foreach (var c in All("sync_pos_consumption"))
        {
            JsonArray Rows(string table) => new(Where(table, "ConsumptionId", Long(c["Id"])).Select(r => r.DeepClone()).ToArray());
            List("uploadedConsumptions").Add(new JsonObject
            {
                ["consumption"] = c.DeepClone(), ["orders"] = Rows("sync_pos_order"), ["orderDishes"] = Rows("sync_pos_order_dish"), ["pays"] = Rows("sync_pos_consumption_pay"),
                ["LocalConsumptionId"] = Long(c["Id"]), ["CloudConsumptionId"] = Long(c["Id"]), ["UploadTime"] = Now(),
            });
        }
        foreach (var o in All("sync_pos_wct_order"))
        {
            o["OrderTime"] ??= Now();
            o["BusinessDate"] ??= BusinessDay();
            o["CreatedOn"] ??= Now();
            o["ModifiedOn"] ??= Now();
        }
    }

    // ---- third-party takeout operations: operation = ThirdTakeoutOperationType (1 接单, 2 拒单, 3 下单制作, 4 制作完成, 5 出餐, 6 开始配送, 7 配送完成, 8 完结, 9 同意退单, 10 拒绝退单, 11 作废);
    //      OrderStatus = ThirdTakeoutOrderStatus (1 待接单, 2 已接单, 3 已完成, 4 已取消, 5 已拒单, 8 已退款); answers as ThirdOrderOperateResponseModel with the changed order ----
    public JsonObject OperateTakeoutOrder(long orderId, int operationType)
    {
        var order = One("sync_tp_third_takeout_order", "Id", orderId) ?? throw new Refused("外卖订单不存在");
        var status = Long(order["OrderStatus"]);
        if (status is 4 or 5 or 8) throw new Refused("外卖订单已取消");
        if (operationType is 1 or 2 && status != 1) throw new Refused("外卖订单已接单");
        switch (operationType)
        {
            case 1: order["OrderStatus"] = 2; order["AcceptStatus"] = 1; order["AcceptTime"] = Now(); break;
            case 2: order["OrderStatus"] = 5; break;
            case 3: order["CookStatus"] = 1; break;
            case 4: order["CookStatus"] = 2; break;
            case 5: order["MealStatus"] = 1; break;
            case 6: order["DeliveryStatus"] = 1; order["DeliveryTime"] = Now(); break;
            case 7: order["DeliveryStatus"] = 2; break;
            case 8: order["OrderStatus"] = 3; order["FinishTime"] = Now(); break;
            case 9: order["OrderStatus"] = 8; order["RefundStatus"] = 1; order["RefundTime"] = Now(); break;
            case 10: break;
            case 11: order["OrderStatus"] = 4; break;
            default: throw new Refused($"不支持的操作：{operationType}");
        }
        order["ModifiedOn"] = Now();
        return new JsonObject
        {
            ["IsSuccess"] = true, ["Message"] = "", ["ThirdOrderId"] = order["ThirdOrderId"]?.ToString() ?? "", ["ThirdTakeoutOrder"] = order.DeepClone(),
            ["OperateType"] = operationType, ["OperateTime"] = Now(), ["NewOrderStatus"] = Long(order["OrderStatus"]),
        };
    }
}
