using System.Collections.Generic;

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
        public List<decimal> EntireOrderDiscountFixedValue { get; set; }
        /// <summary>整单减免规则 1..3</summary>
        public int EntireOrderReduction { get; set; }
        /// <summary>整单常用减免</summary>
        public List<decimal> EntireOrderReductionFixedValue { get; set; }
        /// <summary>单品折扣规则 1..3</summary>
        public int SingleItemDiscount { get; set; }
        /// <summary>单品常用折扣</summary>
        public List<decimal> SingleItemDiscountFixedValue { get; set; }
        /// <summary>单品减免规则 1..3</summary>
        public int SingleItemReduction { get; set; }
        /// <summary>单品常用减免</summary>
        public List<decimal> SingleItemReductionFixedValue { get; set; }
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
    }
}
