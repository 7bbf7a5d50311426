/*
 * Pins the computed members of the restaurant models and view models. It covers page counts,
 * deposit and payment records built by ModelHelper, and booking table cards. It also covers coupon
 * and equities card texts parsed from their JSON configs, and local drag-drop configs. Takeout
 * status texts, printer, wine and card display values, and order logic rebuilt from JSON come
 * last. Each test sets plain properties and reads the derived ones, so a change to a formula or
 * text shows up here.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Activity;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Enums.Coupon;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.Enums.Config;
using DALLALIN.RMS.Models.Enums.ThirdPlatform;
using DALLALIN.RMS.Models.ParamModel.Coupon;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.Models.ViewModels.ThirdTakeout;
using DALLALIN.RMS.Models.ViewModels.Wine;
using Newtonsoft.Json;

namespace Models.Tests;

/// <summary>
/// Rules of models whose members compute something.
/// </summary>
public class ModelRulesTests
{
    #region 分页、押金、支付记录

    [Theory]
    [InlineData(45, 20, 3)]
    [InlineData(40, 20, 2)]
    [InlineData(0, 20, 0)]
    [InlineData(45, 0, 0)]
    public void PageData_rounds_the_page_count_up_and_gives_zero_for_page_size_zero(int total, int pageSize, int expected)
    {
        // 45 rows at 20 a page need 3 pages, since 2.25 is rounded up. A page size of 0 gives 0
        // instead of dividing by zero.
        var page = new PageData<PageData<object>> { TotalCount = total, PageSize = pageSize };
        Assert.Equal(expected, page.TotalPage);
    }

    [Theory]
    [InlineData(1, 4, 50, 200)]
    [InlineData(2, 4, 50, 50)]
    [InlineData(1, 0, 50, 0)]
    public void Deposit_fee_is_per_person_for_type_1_and_flat_otherwise(int depositType, int people, decimal amount, decimal expected)
    {
        var order = new PosOrderInfo { Id = 11, OrgId = 2, ConsumptionId = 33, ShopCode = "S1", ShopName = "店" };
        // Type 1 multiplies the amount by the people: 4 times 50 is 200, and 0 people give 0. Type
        // 2 keeps the flat 50. The null creator name becomes an empty string.
        var fee = ModelHelper.CreateDepositFee(people, order, new PosConsumptionInfo { SerialNumber = "C-1" }, depositType, amount, 99, 5, null, new DateTime(2024, 1, 1));

        Assert.Equal(expected, fee.OriginAmount);
        // The actual amount starts equal to the original one.
        Assert.Equal(fee.OriginAmount, fee.ActualAmount);
        Assert.Equal((int)OrderFeeType.DepositType, fee.FeeType);
        Assert.Equal(string.Empty, fee.CreatedName);
        Assert.Equal("C-1", fee.ConsumptionSerialNumber);
        // FeeRule holds the deposit type and amount as JSON of DepositRuleVModel.
        var rule = JsonConvert.DeserializeObject<DepositRuleVModel>(fee.FeeRule);
        Assert.Equal(depositType, rule.DepositType);
        Assert.Equal(amount, rule.DepositAmount);
    }

    [Fact]
    public void Deposit_fee_for_order_data_maps_back_with_the_deposit_fee_type()
    {
        var order = new OrderData { Id = 11, OrgId = 2, BrandId = 3, ConsumptionId = 33, ShopCode = "S1", BusinessDate = new DateTime(2024, 1, 1) };
        // The OrderData overload builds a fee whose FeeType is the enum itself, not an int; 3
        // people at 20 give 60.
        var fee = ModelHelper.CreateDepositFee(3, order, new ConsumptionData { SerialNumber = "C-9" }, 1, 20m, 7, 5, "收银员", DateTime.Now);

        Assert.Equal(OrderFeeType.DepositType, fee.FeeType);
        Assert.Equal(60m, fee.OriginAmount);
        Assert.Equal(11, fee.OrderId);
        Assert.Equal("C-9", fee.ConsumptionSerialNumber);
        Assert.Equal("押金", fee.FeeTypeName);
    }

    [Theory]
    [InlineData(OnlinePaymentAccountType.WeChat, "微信")]
    [InlineData(OnlinePaymentAccountType.None, "现金")]
    [InlineData((OnlinePaymentAccountType)12345, "现金")]
    public void Temp_payment_starts_conformed_and_names_its_sub_payment_or_falls_back_to_the_pattern_name(OnlinePaymentAccountType accountType, string expectedSubName)
    {
        var pattern = new BiPaymentPatternInfo { PaymentPatternId = 4, PaymentPatternName = "现金", IsAllowScore = 1, RealIncomeRatio = 0.5m };
        var consumption = new ConsumptionData { Id = 1, OrgId = 2, SerialNumber = "C-1", ShopCode = "S1" };

        // The payment copies RealIncomeRatio and IsAllowScore from the pattern into
        // PaymentPatternExtraVm.
        var pay = ModelHelper.CreateTempPaymentInfo(pattern, consumption, accountType, DateTime.Today, 8, 9, "P-1", DateTime.Now);

        Assert.Equal(PayStatus.Conformed, pay.PayStatus);
        // Conformed is neither 3 nor 8, so the payment does not count as successful.
        Assert.False(pay.IsSuccessPay);
        // A named account type gives its own name, while None and an undefined value fall back to
        // the pattern's name.
        Assert.Equal(expectedSubName, pay.PaymentSubName);
        Assert.Equal(string.Empty, pay.PaymentPatternSerial);
        Assert.Equal(0.5m, pay.PaymentPatternExtraVm.RealIncomeRatio);
        Assert.Equal(1, pay.PaymentPatternExtraVm.IsAllowScore);
    }

    [Theory]
    [InlineData(3, true)]
    [InlineData(8, true)]
    [InlineData(1, false)]
    public void Only_pay_status_3_and_8_count_as_a_successful_payment(int status, bool expected)
    {
        // Status 3 and 8 count as successful; status 1 does not.
        Assert.Equal(expected, new PosConsumptionPayInfo { PayStatus = (PayStatus)status }.IsSuccessPay);
    }

    #endregion

    #region 预订桌台

    [Fact]
    public void Booking_card_shows_last_four_phone_digits_title_and_time_by_type()
    {
        var table = new BookingTableViewModel();
        var normal = new BookingOrderLisViewModel
        {
            CustomerName = "张三", CustomerGender = 1, CustomerPhone = "13812345678", Type = BookingOrderType.Normal,
            Status = BookingOrderStatus.NotArrive, BookingTime = new DateTime(2024, 1, 1, 18, 30, 0), DepositRemainAmount = 0, IsOrderDish = 1,
        };
        // For gender 1 the name gets a suffix, and the phone is cut to its last four digits. A
        // normal booking shows its time as HH:mm.
        var card = table.GetBookingTableShowInfo(normal);
        Assert.Equal("张三先生", card.CustomerName);
        Assert.Equal("5678", card.Phone);
        Assert.Equal("18:30", card.BookingTimeDesc);
        Assert.Equal("normal-booking", card.TableCardClass);
        Assert.False(card.IsPayDeposit);
        // IsOrderDish 1 maps to true, and a remaining deposit of 0 means no deposit is paid.
        Assert.True(card.IsOrderDish);

        var banquet = new BookingOrderLisViewModel
        {
            CustomerGender = 2, CustomerPhone = "123", Type = BookingOrderType.Banquet, Status = BookingOrderStatus.NotArrive,
            BusinessTimespanName = "晚市", DepositRemainAmount = 100,
        };
        card = table.GetBookingTableShowInfo(banquet);
        // An empty name shows as anonymous, and a phone shorter than four characters stays whole.
        // A banquet shows its time span name instead of a time.
        Assert.Equal("匿名", card.CustomerName);
        Assert.Equal("123", card.Phone);
        Assert.Equal("晚市", card.BookingTimeDesc);
        Assert.Equal("banquet-booking", card.TableCardClass);
        Assert.True(card.IsPayDeposit);

        banquet.Status = BookingOrderStatus.HasArrived;
        // Arrival overrides the type-based class, and a cancelled booking has no class at all.
        Assert.Equal("arrived", table.GetBookingTableShowInfo(banquet).TableCardClass);
        banquet.Status = BookingOrderStatus.Cancel;
        Assert.Null(table.GetBookingTableShowInfo(banquet).TableCardClass);
    }

    [Fact]
    public void Booking_table_flags_follow_its_bookings()
    {
        var table = new BookingTableViewModel();
        table.BookingOrderItems.Add(new BookingOrderLisViewModel { Type = BookingOrderType.Banquet, Status = BookingOrderStatus.HasArrived });
        table.BookingOrderItems.Add(new BookingOrderLisViewModel { Type = BookingOrderType.Banquet, Status = BookingOrderStatus.NotArrive, IsOrderDish = 1 });

        // Each flag is true if any booking on the table matches it.
        Assert.Equal(2, table.BookingOrderCount);
        Assert.True(table.HasArrived);
        Assert.True(table.HasNotArrived);
        Assert.True(table.HasBanquet);
        Assert.False(table.HasNormal);
        Assert.True(table.HasOrderDish);
    }

    #endregion

    #region 优惠券

    [Theory]
    [InlineData(CouponType.Voucher, "{\"PreferentialType\":1,\"SatisfyAmount\":100,\"PreferentialAmount\":20}", "满100可用", "20")]
    [InlineData(CouponType.Voucher, "{\"PreferentialType\":2,\"SatisfyAmount\":50,\"PreferentialAmount\":5}", "每满50可用", "5")]
    [InlineData(CouponType.Voucher, "{\"PreferentialType\":0,\"PreferentialAmount\":5}", "无门槛", "5")]
    [InlineData(CouponType.Discount, "{\"PreferentialType\":2,\"SatisfyAmount\":50,\"PreferentialDiscount\":8.5}", "无门槛", "8.5折")]
    [InlineData(CouponType.Discount, "{\"PreferentialType\":1,\"SatisfyAmount\":30,\"PreferentialDiscount\":9}", "满30可用", "9折")]
    [InlineData(CouponType.Good, "{\"PreferentialType\":2,\"SatisfyAmount\":10}", "每满10可用", "")]
    [InlineData(CouponType.WhichNumDiscount, "{\"SatisfyNum\":2}", "指定菜品满2份可用", "")]
    public void Coupon_threshold_and_preferential_text_follow_the_coupon_type(CouponType type, string config, string threshold, string preferential)
    {
        var template = new CouponTemplateResponse { CouponType = type, PreferentialConfig = config };
        // PreferentialType 1 gives a threshold from the satisfy amount, 2 gives a per-each
        // threshold, and 0 gives none. Discount coupons show no threshold for type 2, and goods
        // coupons show no preferential text. WhichNumDiscount uses SatisfyNum instead.
        Assert.Equal(threshold, template.CouponThreshold);
        Assert.Equal(preferential, template.PreferentialStr);

        // A member coupon shows the same texts for the same rule.
        var memberCoupon = new MemberCouponListResponse { CouponType = type, PreferentialRuleConfig = config };
        Assert.Equal(threshold, memberCoupon.CouponThreshold);
        Assert.Equal(preferential, memberCoupon.PreferentialStr);
    }

    [Fact]
    public void Coupon_texts_are_empty_without_a_rule_and_goods_coupons_count_their_verifications()
    {
        // Without a config both texts are empty.
        Assert.Equal(string.Empty, new CouponTemplateResponse { CouponType = CouponType.Voucher }.CouponThreshold);
        Assert.Equal(string.Empty, new MemberCouponListResponse { CouponType = CouponType.Voucher }.PreferentialStr);
        // TotalNum is 1 for a goods coupon without a verify count, VerifyNum when IsVerifyNum is
        // set, and 0 for other coupon types.
        Assert.Equal(1, new CouponTemplateResponse { CouponType = CouponType.Good, PreferentialConfig = "{\"IsVerifyNum\":false,\"VerifyNum\":5}" }.TotalNum);
        Assert.Equal(5, new CouponTemplateResponse { CouponType = CouponType.Good, PreferentialConfig = "{\"IsVerifyNum\":true,\"VerifyNum\":5}" }.TotalNum);
        Assert.Equal(0, new CouponTemplateResponse { CouponType = CouponType.Voucher, PreferentialConfig = "{}" }.TotalNum);
    }

    [Fact]
    public void Coupon_dish_scope_text_describes_exclusions_for_all_dishes_and_inclusions_otherwise()
    {
        var dish = new List<CouponDishMapResponse> { new CouponDishMapResponse() };
        var allDish = new CouponTemplateResponse { CouponType = CouponType.Discount, ScopeConfig = "{\"IsAllDish\":true}" };
        Assert.Equal("全部菜品可用", allDish.DishStr);
        // For an all-dish coupon the text lists what is excluded, joining the dish part and the
        // dish type part with a slash.
        allDish.ExcludeDishList = dish;
        allDish.ExcludeDishTypeList = dish;
        Assert.Equal("部分菜品不可用/部分菜品类型不可用", allDish.DishStr);

        // Without IsAllDish the text names what is included, here only dish types.
        var some = new CouponTemplateResponse { CouponType = CouponType.Voucher, ScopeConfig = "{\"IsAllDish\":false}", DishTypeList = dish };
        Assert.Equal("部分菜品类型可用", some.DishStr);
    }

    [Fact]
    public void Coupon_time_config_texts()
    {
        var config = new CouponTimeConfigVModel
        {
            ValidityPeriodType = ValidityPeriodType.FixedTime, BeginDate = new DateTime(2024, 1, 1), EndDate = new DateTime(2024, 2, 1),
            Cycle = MemCycleType.Week, WeekDays = new List<int> { 0, 1 },
            IsAllDay = false, TimePeriods = new List<CouponTimePeriod> { new CouponTimePeriod { BeginHour = 9, BeginMinute = 5, EndHour = 13, EndMinute = 30 } },
            IsDisableStatutoryHoliday = true,
        };
        // A fixed period joins both dates, written as yyyy-MM-dd, with a tilde.
        Assert.Equal("2024-01-01~2024-02-01", config.ValidityPeriodStr);
        // Weekday 0 is shown as Sunday.
        Assert.Equal("每周星期日、一可用", config.CycleStr);
        // Hours and minutes are padded to two digits.
        Assert.Equal("09:05~13:30", config.TimePeriodStr);
        Assert.Equal("节假日禁用", config.DisableDateStr);

        config.DisableDates = new List<CouponDisableDate> { new CouponDisableDate { BeginTime = new DateTime(2024, 5, 1), EndTime = new DateTime(2024, 5, 3) } };
        // Explicit disable dates replace the holiday text, even though the holiday flag is still
        // set.
        Assert.Equal("2024-05-01~2024-05-03", config.DisableDateStr);

        config.ValidityPeriodType = ValidityPeriodType.Day;
        config.EffectiveDay = 30;
        config.Cycle = MemCycleType.Month;
        config.MonthDays = new List<int> { 1, 15 };
        config.IsAllDay = true;
        config.IsDisableStatutoryHoliday = false;
        config.DisableDates = null;
        // A day-based validity counts 30 days from the gift, and a monthly cycle lists day
        // numbers. With no dates and no holiday flag, nothing is disabled.
        Assert.Equal("赠送后30天内有效", config.ValidityPeriodStr);
        Assert.Equal("每月1、15号可用", config.CycleStr);
        Assert.Equal("全天可用", config.TimePeriodStr);
        Assert.Equal("不限制", config.DisableDateStr);
        config.ValidityPeriodType = ValidityPeriodType.None;
        // ValidityPeriodType.None means the coupon never expires.
        Assert.Equal("永久有效", config.ValidityPeriodStr);
    }

    [Fact]
    public void Scanned_coupon_keeps_its_concrete_type_through_json()
    {
        var result = new MPosScanCouponPrepareResult
        {
            Coupon = new GoodsCouponVModel
            {
                CouponId = 5, CouponType = CouponType.Good, TotalNum = 3, UseNum = 1,
                PromoRuleVm = new CouponGoodPreferentialRuleConfig { IsVerifyNum = true, VerifyNum = 3 },
            },
        };

        var json = JsonConvert.SerializeObject(result);
        // The concrete class travels as a VType field holding its class name.
        Assert.Contains("\"VType\":\"GoodsCouponVModel\"", json);

        var back = JsonConvert.DeserializeObject<MPosScanCouponPrepareResult>(json);
        var goods = Assert.IsType<GoodsCouponVModel>(back.Coupon);
        Assert.Equal(5, goods.CouponId);
        // UnusedNum is TotalNum minus UseNum, 3 - 1 = 2.
        Assert.Equal(2, goods.UnusedNum);
        Assert.Equal(3, goods.PromoRuleVm.VerifyNum);

        var unknown = "{\"Coupon\":{\"VType\":\"NoSuchCoupon\",\"CouponId\":1}}";
        // A VType that names no known class makes deserialization throw.
        Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<MPosScanCouponPrepareResult>(unknown));
    }

    #endregion

    #region 权益卡

    [Fact]
    public void Equities_card_sold_out_only_when_sales_are_limited_and_none_remain()
    {
        var limited = new DALLALIN.RMS.Models.ResponseModel.Member.EquitiesCardListResponse { ScopeConfig = "{\"IsLimitSaleNum\":true}", RemainSaleNum = 0 };
        // Sold out needs both IsLimitSaleNum in ScopeConfig and no remaining sales.
        Assert.True(limited.IsSoldOut);
        Assert.Equal("已售罄", limited.SoldDesc);

        var unlimited = new DALLALIN.RMS.Models.ResponseModel.Member.EquitiesCardListResponse { RemainSaleNum = 0 };
        // Without a sale limit, zero remaining is not sold out, and the text shows the remaining
        // count.
        Assert.False(unlimited.IsSoldOut);
        Assert.Equal("剩余0份", unlimited.SoldDesc);
    }

    [Fact]
    public void Equities_card_reward_texts()
    {
        var card = new DALLALIN.RMS.Models.ResponseModel.Member.EquitiesCardListResponse
        {
            RewardConfig = JsonConvert.SerializeObject(new
            {
                OpenCard = new
                {
                    IsGiveScore = true, GiveScore = 100, IsGiveCoupon = true, GiveType = 2, Cycle = (int)MemCycleType.Week,
                    WeekDays = new[] { 1, 3 }, GiveTime = "10:00", GiveCoupons = new[] { new { GiveCount = 2 }, new { GiveCount = 3 } },
                },
                Periodicity = new { IsPeriodicityReward = true, Cycle = 99, PeriodsNum = 4 },
            }),
        };

        // The open-card coupon count sums GiveCount, 2 + 3 = 5, and the periodicity reward adds
        // its fixed label.
        Assert.Equal("开卡赠送积分100,开卡赠送5张券,周期好礼", card.RewardConfigRule);
        // GiveType 2 with a weekly cycle lists the weekdays as numbers, followed directly by
        // GiveTime.
        Assert.Equal("每周星期1、310:00发放", card.OpenCardGiveCouponRule);
        // Cycle 99 matches no cycle, so only the total-count part remains.
        Assert.Equal(",发放总次数4", card.PeriodicityGiveCouponRule);

        card.RewardConfig = "{\"OpenCard\":{\"IsGiveCoupon\":true,\"GiveType\":1}}";
        // GiveType 1 gives the one-time text, with no cycle or time.
        Assert.Equal("一次性发放", card.OpenCardGiveCouponRule);
    }

    #endregion

    #region 本地配置、外卖、打印、存酒、实体卡

    [Fact]
    public void Drag_drop_config_is_filled_from_enum_members_then_pruned_and_appended_after_the_largest_index()
    {
        var members = new List<Enum> { TableOrderDetailFuncType.ToOrderDishPage, TableOrderDetailFuncType.ToSettlePage };
        // With no saved config, one item is made per enum member in list order, with SortIndex
        // counting from 0.
        var filled = PosLocalConfigVModel.InitLocalConfig(null, members);
        Assert.Equal(new long[] { 10, 20 }, filled.DragDropItems.Select(t => t.Id));
        Assert.Equal(new[] { 0, 1 }, filled.DragDropItems.Select(t => t.SortIndex));
        Assert.Equal("付款", filled.DragDropItems[1].Name);

        var saved = new TableCardInformationVModel
        {
            DragDropItems = new List<DragDropItemVModel>
            {
                new DragDropItemVModel { Id = 20, SortIndex = 5, IsShow = false },
                new DragDropItemVModel { Id = 999999, SortIndex = 9 },
            },
        };
        // The saved config is kept and changed in place. Item 999999 matches no member and is
        // dropped. Saved item 20 keeps its SortIndex 5 and IsShow. The missing member 10 is
        // appended after the largest index, at 6.
        var merged = PosLocalConfigVModel.InitLocalConfig(saved, members);
        Assert.Same(saved, merged);
        Assert.Equal(new long[] { 20, 10 }, merged.DragDropItems.Select(t => t.Id));
        Assert.Equal(new[] { 5, 6 }, merged.DragDropItems.Select(t => t.SortIndex));
        Assert.False(merged.DragDropItems[0].IsShow);
    }

    [Fact]
    public void Takeout_status_display_and_tab_follow_the_status_fields_in_order()
    {
        var order = new ThirdTakeoutOrderVModel { OrderStatus = ThirdTakeoutOrderStatus.Pending, AcceptStatus = ThirdTakeoutAcceptStatus.Unaccepted };
        // A pending, unaccepted order lands on the WatingAcceptOrder tab.
        Assert.Equal("待接单", order.OrderStatusDisplay);
        Assert.Equal(ThirdTakeoutOrderTab.WatingAcceptOrder, order.OrderStatusTab);

        order = new ThirdTakeoutOrderVModel
        {
            OrderStatus = ThirdTakeoutOrderStatus.Confirmed, AcceptStatus = ThirdTakeoutAcceptStatus.Accepted, CookStatus = ThirdTakeoutCookStatus.Cooked,
            MealStatus = ThirdTakeoutMealStatus.Ready, DeliveryStatus = ThirdTakeoutDeliveryStatus.Delivering,
            OrderInfoJson = "{\"DeliveryInfo\":{\"RiderName\":\"李四\"}}",
        };
        // While the order is being delivered, the display takes the rider's name from DeliveryInfo
        // inside OrderInfoJson and matches DeliveryInfoDisplay.
        Assert.Equal("骑手:李四配送中", order.OrderStatusDisplay);
        Assert.Equal("骑手:李四配送中", order.DeliveryInfoDisplay);

        order = new ThirdTakeoutOrderVModel { OrderStatus = ThirdTakeoutOrderStatus.Completed, RefundStatus = ThirdTakeoutRefundStatus.Refunded };
        // The Refunded refund status outranks the completed order status and moves the order to
        // the refund tab; with no refund, the order goes to history.
        Assert.Equal("待退款", order.OrderStatusDisplay);
        Assert.Equal(ThirdTakeoutOrderTab.WatingRefund, order.OrderStatusTab);
        order.RefundStatus = ThirdTakeoutRefundStatus.None;
        Assert.Equal("已完成", order.OrderStatusDisplay);
        Assert.Equal(ThirdTakeoutOrderTab.HistoryOrder, order.OrderStatusTab);
    }

    [Fact]
    public void Printer_connect_name_and_reverse_print_flag()
    {
        Assert.Equal("网口", new PrinterViewModel { ConnectType = PrinterConnectType.Net }.PrinterConnectName);
        Assert.Equal("USB", new PrinterViewModel { ConnectType = PrinterConnectType.Usb }.PrinterConnectName);
        Assert.Equal("驱动", new PrinterViewModel { ConnectType = PrinterConnectType.Driver }.PrinterConnectName);
        // A connect type outside the three named ones gives an empty name.
        Assert.Equal(string.Empty, new PrinterViewModel { ConnectType = default }.PrinterConnectName);

        var printer = new PrinterViewModel { IsReversePrint = 2 };
        // 2 reads as false, and setting true stores 1.
        Assert.False(printer.IsReversePrintValue);
        printer.IsReversePrintValue = true;
        Assert.Equal(1, printer.IsReversePrint);
    }

    [Theory]
    [InlineData(1, 0.35, "35%")]
    [InlineData(0, 2, "2")]
    public void Wine_quantity_shows_opened_bottles_as_a_percentage(int isOpening, double quantity, string expected)
    {
        // For an opened bottle, 0.35 is shown as 35%; otherwise the plain quantity is shown.
        var item = new WineOrderRecordItem { IsOpeningBottle = isOpening, OperateQuantity = (decimal)quantity };
        Assert.Equal(expected, item.OperateQuantityDesc);
    }

    [Theory]
    [InlineData(CardSalesStatus.UnSold, "unsold")]
    [InlineData(CardSalesStatus.Sold, "sold")]
    [InlineData(CardSalesStatus.Deleted, "status-invalidated")]
    [InlineData(CardSalesStatus.SalePending, "")]
    public void Physical_card_sale_status_class(CardSalesStatus status, string expected)
    {
        // SalePending has no class and gives an empty string.
        Assert.Equal(expected, new PhysicalCardResponse { SalesStatus = status }.SalesStatusClass);
    }

    #endregion

    #region 金额逻辑数据

    [Fact]
    public void Order_logic_result_rebuilds_the_logic_from_its_json_and_runs_the_activity_hook()
    {
        // Blank OrderLogicData yields null.
        Assert.Null(new OrderLogicResult { OrderLogicData = " " }.OrderLogic);

        var logic = new ConsumptionLogic
        {
            Consumption = new ConsumptionData { Id = 7, ConsumptionStatus = DiningOrderStatus.ClearPaid, OrderProperty = OrderPropertyType.Snack },
            Orders = { new OrderModel { Order = new OrderData { Id = 70 }, OrderItems = { new OrderItemData { ItemName = "鱼", ItemNum = 2 } } } },
        };
        // SerializeAmountLogic produces the JSON that OrderLogic reads back.
        var result = new OrderLogicResult { OrderLogicData = ConsumptionLogic.SerializeAmountLogic(logic) };

        var hooked = 0;
        // The hook is static and shared, so it is reset in finally to leave other tests
        // unaffected.
        OrderLogicResult.SetOrderLogicActivitiesAction = l => hooked++;
        try
        {
            var back = result.OrderLogic;
            // Reading OrderLogic once runs the hook once.
            Assert.Equal(1, hooked);
            Assert.Equal(DiningOrderStatus.ClearPaid, back.Consumption.ConsumptionStatus);
            // ClearPaid survives the round trip as the number 99.
            Assert.Equal(99, (int)back.Consumption.ConsumptionStatus);
            Assert.Equal("鱼", back.Orders.Single().OrderItems.Single().ItemName);
            // Each read deserializes a new ConsumptionLogic, so the second read returns a
            // different object.
            Assert.NotSame(back, result.OrderLogic);
        }
        finally
        {
            OrderLogicResult.SetOrderLogicActivitiesAction = null;
        }
    }

    [Fact]
    public void Snapshot_with_unreadable_consumption_data_gives_no_logic_instead_of_throwing()
    {
        // Unparsable or null data yields null instead of an exception.
        Assert.Null(new PosConsumptionBizSnapshotInfo { ConsumptionData = "{not json" }.OrderLogic);
        Assert.Null(new PosConsumptionBizSnapshotInfo { ConsumptionData = null }.OrderLogic);

        var snapshot = new PosConsumptionBizSnapshotInfo { ConsumptionData = "{\"Consumption\":{\"Id\":3}}" };
        Assert.Equal(3, snapshot.OrderLogic.Consumption.Id);
        // Unlike OrderLogicResult, the snapshot keeps the object it built and returns the same
        // instance on every read.
        Assert.Same(snapshot.OrderLogic, snapshot.OrderLogic);
    }

    #endregion
}
