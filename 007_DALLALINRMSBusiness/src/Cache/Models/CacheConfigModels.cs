using System;
using System.Collections.Generic;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig
{
    /// <summary>
    /// 门店系统配置（线上配置，system_config 表 ShopSystemConfig 键的JSON）
    /// </summary>
    public class ShopSystemConfigVModel
    {
        /// <summary>是否开启交班 1是</summary>
        public int IsOpenHandover { get; set; }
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

    /// <summary>
    /// 展示配置（system_config 表 PosShowConfig 键的JSON）
    /// </summary>
    public class PosShowConfigVModel
    {
        /// <summary>POS菜品展示方案ID</summary>
        public long PosDishShowPlanId { get; set; }
    }
}

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS
{
    /// <summary>
    /// POS全局配置（离线配置，system_config 表 PosGlobalConfig 键的JSON）
    /// </summary>
    public class PosGlobalConfigVModel
    {
        /// <summary>接口运行标识（运行接口的终端）</summary>
        public string ApiRunFlag { get; set; }
        /// <summary>条码秤类型 0不启用</summary>
        public int BarcodeScaleType { get; set; }
        /// <summary>条码秤标识位</summary>
        public string BarcodeScaleFlag { get; set; }
        /// <summary>条码秤金额小数位</summary>
        public string BarcodeScaleAmountDegree { get; set; }
        /// <summary>条码秤重量小数位</summary>
        public string BarcodeScaleWeightDegree { get; set; }
        /// <summary>主机地址</summary>
        public string HostUrl { get; set; }
        /// <summary>主机版本号</summary>
        public int HostVersion { get; set; }
        /// <summary>主机版本名</summary>
        public string HostVersionName { get; set; }
        /// <summary>图片服务地址</summary>
        public string ImageHost { get; set; }
        /// <summary>OEM联系方式</summary>
        public string OEM_CONTACT { get; set; }
        /// <summary>对内服务端口</summary>
        public string ServerHostPort { get; set; }
        /// <summary>服务IP列表</summary>
        public List<string> ServiceIPList { get; set; }
        /// <summary>临时做法</summary>
        public List<TempCookingVModel> TempCookingList { get; set; }
        /// <summary>对外服务端口</summary>
        public string WebAPIPort { get; set; }
    }
}

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen
{
    /// <summary>
    /// 副屏配置（取自启用的副屏设置方案）
    /// </summary>
    public class SecondScreenConfig
    {
        /// <summary>方案ID，0为未保存</summary>
        public long Id { get; set; }
        /// <summary>方案名称</summary>
        public string SettingPlanName { get; set; }
        /// <summary>无订单时展示类型</summary>
        public int WhitoutOrderShowType { get; set; }
        /// <summary>无订单时展示配置JSON</summary>
        public string WhitoutOrderConfig { get; set; }
        /// <summary>点餐中展示类型</summary>
        public int OrderingShowType { get; set; }
        /// <summary>点餐中展示配置JSON</summary>
        public string OrderingConfig { get; set; }
        /// <summary>是否启用 1是</summary>
        public int IsEnable { get; set; }
    }
}

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MemberSetting
{
    /// <summary>
    /// 会员业务设置（mem_member_setting 的业务设置JSON）
    /// </summary>
    public class BusinessSettingConfig
    {
        /// <summary>未注册会员时显示引导</summary>
        public bool IsUnregisterShowGuide { get; set; }
        /// <summary>注册需验证手机号的门店</summary>
        public List<BiOrganizationInfo> RegisterPhoneNumberVerifyOrgs { get; set; }
    }
}

namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 服务费方案（发布的方案与明细）
    /// </summary>
    public class ServiceFeePlanVModel
    {
        /// <summary>方案</summary>
        public BmServiceFeePlanPublishedInfo ServiceFeePlan { get; set; }
        /// <summary>方案明细</summary>
        public List<BmServiceFeePlanDetailPublishedInfo> Details { get; set; } = new List<BmServiceFeePlanDetailPublishedInfo>();
        /// <summary>方案ID</summary>
        public long PlanId => ServiceFeePlan?.PlanId ?? 0;
    }

    /// <summary>
    /// 菜品展示方案
    /// </summary>
    public class DishShowPlanVModel
    {
        /// <summary>方案ID</summary>
        public long PlanId { get; set; }
        /// <summary>方案名称</summary>
        public string PlanName { get; set; }
        /// <summary>展示分类</summary>
        public List<DishShowTypeVModel> ShowTypes { get; set; } = new List<DishShowTypeVModel>();
    }

    /// <summary>
    /// 菜品展示分类
    /// </summary>
    public class DishShowTypeVModel
    {
        /// <summary>分类ID</summary>
        public long ShowTypeId { get; set; }
        /// <summary>分类名称</summary>
        public string ShowTypeName { get; set; }
        /// <summary>上级分类ID</summary>
        public long ParentId { get; set; }
        /// <summary>排序</summary>
        public long Sort { get; set; }
        /// <summary>分类下的菜品</summary>
        public List<long> DishIds { get; set; } = new List<long>();
    }
}
