using System.Collections.Generic;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig
{
    /// <summary>
    /// 门店系统配置（线上配置，system_config 表 ShopSystemConfig 键的JSON）
    /// </summary>
    public class ShopSystemConfigVModel
    {
        /// <summary>是否开启交班 1是</summary>
        public int IsOpenHandover { get; set; }
        /// <summary>叫号取餐开关 1开启</summary>
        public int CallNumberPickupSwitch { get; set; }
        /// <summary>交班模式</summary>
        public int HandoverMode { get; set; } = 2;
        /// <summary>加菜时按宴会席数自动乘数量 1是</summary>
        public int AutoMultiplyByBanquetSeatsWhenAddingDishes { get; set; }
        /// <summary>自动锁台设置 1是</summary>
        public int AutoTableLockingSettings { get; set; }
        /// <summary>锁台 1是</summary>
        public int TableLocking { get; set; }
        /// <summary>结账默认勾选开发票 1是</summary>
        public int CheckoutDefaultCheckInvoice { get; set; }
        /// <summary>默认勾选打印结账单 1是</summary>
        public int DefaultCheckPrintBill { get; set; }
        /// <summary>默认勾选打印客看单 1是</summary>
        public int DefaultCheckPrintCustomerMenu { get; set; }
        /// <summary>默认勾选打印厨房单 1是</summary>
        public int DefaultCheckPrintKitchenOrder { get; set; }
        /// <summary>修改称重时默认勾选打印厨房单 1是</summary>
        public int DefaultCheckPrintKitchenOrderWhenModifyingWeight { get; set; }
        /// <summary>默认收款类型</summary>
        public int DefaultCollectionType { get; set; }
        /// <summary>押金收取后可退天数</summary>
        public int DaysUntilDepositCollection { get; set; }
        /// <summary>押金余额处理策略</summary>
        public int DepositHandlingPolicyForRemainingBalance { get; set; }
        /// <summary>限制POS退押金 1不限制 2仅当天 3按天数</summary>
        public int RestrictPosDepositRefund { get; set; }
        /// <summary>整单折扣规则 1..3</summary>
        public int EntireOrderDiscount { get; set; }
        /// <summary>整单常用折扣</summary>
        public List<decimal> EntireOrderDiscountFixedValue { get; set; } = new List<decimal>();
        /// <summary>整单减免规则 1..3</summary>
        public int EntireOrderReduction { get; set; }
        /// <summary>整单常用减免</summary>
        public List<decimal> EntireOrderReductionFixedValue { get; set; } = new List<decimal>();
        /// <summary>单品折扣规则 1..3</summary>
        public int SingleItemDiscount { get; set; }
        /// <summary>单品常用折扣</summary>
        public List<decimal> SingleItemDiscountFixedValue { get; set; } = new List<decimal>();
        /// <summary>单品减免规则 1..3</summary>
        public int SingleItemReduction { get; set; }
        /// <summary>单品常用减免</summary>
        public List<decimal> SingleItemReductionFixedValue { get; set; } = new List<decimal>();
        /// <summary>用餐时长限制（分钟）</summary>
        public int MealTimeLimitDuration { get; set; }
        /// <summary>会员资料生日必填校验 1是</summary>
        public int MemberDetailMustBirthdayInputVerify { get; set; }
        /// <summary>加入购物车时合并相同菜品 1是</summary>
        public int MergeSameDishesWhenAddingToCart { get; set; }
        /// <summary>多设备点餐控制 1是</summary>
        public int MultiDeviceOrderingControl { get; set; }
        /// <summary>无结账订单不允许日结 1是</summary>
        public int NotAllowDaySettlementWithNoSettlementOrder { get; set; }
        /// <summary>快餐牌号为多号</summary>
        public bool OrderMultipleNumber { get; set; }
        /// <summary>退单自动打印</summary>
        public bool OrderRefundAutoPrint { get; set; }
        /// <summary>订单支持宴会席数 0否</summary>
        public int OrderSupportBanquetSeatsCount { get; set; }
        /// <summary>点单支付方式显示需支付 1是</summary>
        public int OrderingPayTypeShowingNeedPay { get; set; }
        /// <summary>扫付款码查询并登录会员 1是</summary>
        public int ScanPaymentCodeQueryAndLoginMember { get; set; }
        /// <summary>快餐下单后不进入结账页 0否</summary>
        public int SnackOrderdNotToSettlePage { get; set; }
        /// <summary>支持临时做法 1是</summary>
        public int SupportTemporaryCookingMethods { get; set; }
        /// <summary>存酒设置 1开启</summary>
        public int WineStorageSettings { get; set; }
        /// <summary>营业日切换时间（HH:mm），为空时取最早市别的开始时间</summary>
        public string BusinessDayStartTime { get; set; }
        /// <summary>点餐模式（1 正餐 2 快餐 3 正餐+快餐）</summary>
        public int OrderingMode { get; set; }
        /// <summary>使用预订服务 1是</summary>
        public int UseReservationService { get; set; }
        /// <summary>使用押金服务 1是</summary>
        public int UseDepositService { get; set; }
        /// <summary>是否开启日结 0否</summary>
        public int IsOpenDaySettlement { get; set; }
        /// <summary>日结方式（DaySettlementMode）</summary>
        public int DaySettlementMode { get; set; }
        /// <summary>桌台支持预点菜 1是</summary>
        public int DishArrangementPreorder { get; set; }
        /// <summary>用餐时长超时提醒 1开启（时长见 MealTimeLimitDuration）</summary>
        public int MealTimeLimitReminder { get; set; }
        /// <summary>桌台卡片金额楼层显示方式（1、2）</summary>
        public int TableCardAmountFloorShow { get; set; }
        /// <summary>桌台卡片自定义配色与壁纸</summary>
        public TableBackgroupCardCustomColorVModel TableBackgroupCardCustomColor { get; set; }
        /// <summary>开台时先验证团购券 1是</summary>
        public int ValidateGroupBuyingVoucherWhenOpeningTable { get; set; }
        /// <summary>开台时先收押金 1是</summary>
        public int CollectDepositFirstOnTableOpening { get; set; }
        /// <summary>押金设置 1开启</summary>
        public int DepositSettings { get; set; }
        /// <summary>押金应用模块（多选，2 点菜页）</summary>
        public List<int> DepositApplicationModule { get; set; } = new List<int>();
        /// <summary>押金收取方式</summary>
        public int DepositCollectionMethod { get; set; }
        /// <summary>押金收取金额</summary>
        public decimal DepositCollectionAmount { get; set; }
        /// <summary>快餐建单时先选就餐人数 1是</summary>
        public int QuickOrderCreateBillSelectDinerCountFirst { get; set; }
        /// <summary>快餐支持先下单后付款 1是</summary>
        public int FastFoodSupportsOrderFirstPayLater { get; set; }
        /// <summary>快餐点餐页结算时允许直接结账 1是</summary>
        public int AllowDirectCheckoutWhenBalancingFastFoodOrderPage { get; set; }
        /// <summary>电子秤称重后自动加入的菜品Id（0 不加）</summary>
        public long AutoAddItemsOnScale { get; set; }
        /// <summary>现金闪付 1开启</summary>
        public int CashFlashPayment { get; set; }
        /// <summary>取餐方式（1、2、3）</summary>
        public int MealPickupMode { get; set; }
        /// <summary>外带取餐号类型（OrderTypeCodeType）</summary>
        public int PosTakeoutSerialNumberType { get; set; }
        /// <summary>堂食取餐号类型（OrderTypeCodeType）</summary>
        public int PosOrderSerialNumberType { get; set; }
        /// <summary>未输入取餐号时提醒 1是</summary>
        public int NotMealNumberRemind { get; set; }
        /// <summary>流水号类型（0、1）</summary>
        public int SerialNumberType { get; set; }
        /// <summary>流水号范围最小值</summary>
        public int SerialNumberRangeMin { get; set; }
        /// <summary>流水号范围最大值</summary>
        public int SerialNumberRangeMax { get; set; }
        /// <summary>外卖生成流水号</summary>
        public bool IsTakeoutGenerateSerialNumber { get; set; }
        /// <summary>叫号播报次数（0 按1次）</summary>
        public int CallNumberBroadcastCount { get; set; }
        /// <summary>语音叫号内容格式（{0} 为取餐号）</summary>
        public string VoiceCallContentFormat { get; set; } = "请{0}号取餐";
        /// <summary>叫号屏订单排序（2 升序）</summary>
        public int OrderDisplaySorting { get; set; }
        /// <summary>叫号屏份数单位（DishDisplayUnitEnum）</summary>
        public int DishDisplayUnit { get; set; }
        /// <summary>叫号屏自定义份数单位</summary>
        public string DishDisplayCustomUnit { get; set; }
        /// <summary>每份平均制作时长（分钟），用于计算等待时间</summary>
        public int CalculateByAverageCookingTimePerDish { get; set; }
        /// <summary>反结账时间限制（ReverseCheckoutRefundTimeLimitEnum）</summary>
        public int ReverseCheckoutRefundTimeLimitSettings { get; set; }
        /// <summary>反结账时间限制单位（ReverseCheckoutRefundTimeSettingsTypeEnum）</summary>
        public int ReverseCheckoutRefundTimeSettingsType { get; set; }
        /// <summary>反结账时间限制数值（小时或天）</summary>
        public int ReverseCheckoutRefundTimeSettings { get; set; }
        /// <summary>交班卡支付计入营业收入 1是</summary>
        public int IsHandoverCardPayInCludeBusinessPay { get; set; }
        /// <summary>交班挂账支付计入营业收入 1是</summary>
        public int IsHandoverCreditPayInCludeBusinessPay { get; set; }
        /// <summary>交班押金支付计入营业收入 1是</summary>
        public int IsHandoverDepositPayInCludeBusinessPay { get; set; }
        /// <summary>交班礼品卡支付计入营业收入 1是</summary>
        public int IsHandoverGiftCardPayInCludeBusinessPay { get; set; }
        /// <summary>预订默认时间方式</summary>
        public BookingTimeType DefaultReservationTimeMode { get; set; }
        /// <summary>预订必填项（1 姓名 2 电话）</summary>
        public List<int> AutoFillTableRemarksWithReservationName { get; set; } = new List<int>();
        /// <summary>预订桌台卡片显示跟进人</summary>
        public BookingFollowerShowType ShowReservationTableCardFollower { get; set; }
        /// <summary>售罄菜品自动排到最后 1是</summary>
        public int AutoArrangeSoldOutDishesToEnd { get; set; }
    }
}
