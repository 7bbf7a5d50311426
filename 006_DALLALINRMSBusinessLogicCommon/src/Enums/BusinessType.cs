using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 业务类型（会员储值、积分、售卡、订金、挂账等业务单据的类型）
/// <para>数值也用作业务单号的前缀，如 {(int)BusinessType.订金收款单}{门店编码}{雪花ID}。</para>
/// </summary>
public enum BusinessType
{
    /// <summary>
    /// 会员充值
    /// </summary>
    [Description("会员充值")]
    MemberRecharge = 1,

    /// <summary>
    /// 会员赠送
    /// </summary>
    [Description("会员赠送")]
    MemberSend = 2,

    /// <summary>
    /// 会员预收款
    /// </summary>
    [Description("会员预收款")]
    MemberDepositsReceived = 3,

    /// <summary>
    /// 会员预收赠送
    /// </summary>
    [Description("会员预收赠送")]
    MemberDepositsReceivedSend = 4,

    /// <summary>
    /// 会员分期充值
    /// </summary>
    [Description("会员分期充值")]
    MemberStageRecharge = 5,

    /// <summary>
    /// 会员套餐充值
    /// </summary>
    [Description("会员套餐充值")]
    MemberPackageRecharge = 6,

    /// <summary>
    /// 会员支付
    /// </summary>
    [Description("会员支付")]
    MemberPayment = 7,

    /// <summary>
    /// 会员消费支付
    /// </summary>
    [Description("会员消费支付")]
    MemberExpensePayment = 8,

    /// <summary>
    /// 积分调整
    /// </summary>
    [Description("积分调整")]
    MemberScoreChange = 9,

    /// <summary>
    /// 会员赠券
    /// </summary>
    [Description("会员赠券")]
    MemberGiveCoupon = 10,

    /// <summary>
    /// 余额调增
    /// </summary>
    [Description("余额调增")]
    Member_Balance_Stored = 11,

    /// <summary>
    /// 余额调减
    /// </summary>
    [Description("余额调减")]
    Member_Balance_Deducted = 12,

    /// <summary>
    /// 购买券包
    /// </summary>
    [Description("购买券包")]
    Member_BuyCouponPackage = 13,

    /// <summary>
    /// 会员卡购买券包
    /// </summary>
    [Description("会员卡购买券包")]
    BuyCouponPackageByCard = 14,

    /// <summary>
    /// 购买权益卡
    /// </summary>
    [Description("购买权益卡")]
    BuyMemEquitiesCard = 15,

    /// <summary>
    /// 充值
    /// </summary>
    [Description("充值")]
    Recharge = 16,

    /// <summary>
    /// 消费
    /// </summary>
    [Description("消费")]
    Cost = 17,

    /// <summary>
    /// 储值充值
    /// </summary>
    [Description("储值充值")]
    StoredValueRecharge = 18,

    /// <summary>
    /// 储值活动充值
    /// </summary>
    [Description("储值活动充值")]
    StoredValueActivityRecharge = 19,

    /// <summary>
    /// POS储值
    /// </summary>
    [Description("POS储值")]
    PosStoreValue = 20,

    /// <summary>
    /// POS储值活动充值
    /// </summary>
    [Description("POS储值活动充值")]
    PosStoreValueConsume = 21,

    /// <summary>
    /// 自定义储值
    /// </summary>
    [Description("自定义储值")]
    CustomStoreValue = 22,

    /// <summary>
    /// 售卡并储值
    /// </summary>
    [Description("售卡并储值")]
    PosStoreValueConsumeWithBuyCard = 23,

    /// <summary>
    /// 售礼品卡并储值
    /// </summary>
    [Description("售礼品卡并储值")]
    GiftCardStoreValueConsumeWithBuyCard = 24,

    /// <summary>
    /// 售卡
    /// </summary>
    [Description("售卡")]
    CombineBuyCard = 25,

    /// <summary>
    /// 售礼品卡
    /// </summary>
    [Description("售礼品卡")]
    CombineBuyGiftCard = 26,

    /// <summary>
    /// 礼品卡充值
    /// </summary>
    [Description("礼品卡充值")]
    PosRechargeGiftCard = 27,

    /// <summary>
    /// 实体卡充值
    /// </summary>
    [Description("实体卡充值")]
    POSPhysicalCardRecharge = 28,

    /// <summary>
    /// 全部（流水查询不按交易类型筛选）
    /// </summary>
    [Description("全部")]
    AllMethod = 0,

    /// <summary>
    /// 订金
    /// </summary>
    [Description("订金")]
    Deposit = 30,

    /// <summary>
    /// 现金充值
    /// </summary>
    [Description("现金充值")]
    储值_现金充值 = 31,

    /// <summary>
    /// 刷卡充值
    /// </summary>
    [Description("刷卡充值")]
    储值_刷卡充值 = 32,

    /// <summary>
    /// 微信充值
    /// </summary>
    [Description("微信充值")]
    储值_微信充值 = 33,

    /// <summary>
    /// 支付宝充值
    /// </summary>
    [Description("支付宝充值")]
    储值_支付宝充值 = 34,

    /// <summary>
    /// 闪礼支付
    /// </summary>
    [Description("闪礼支付")]
    储值_闪礼支付 = 35,

    /// <summary>
    /// 其他充值
    /// </summary>
    [Description("其他充值")]
    储值_其他充值 = 36,

    /// <summary>
    /// 使用储值
    /// </summary>
    [Description("使用储值")]
    储值_使用储值 = 37,

    /// <summary>
    /// 后台推送支付
    /// </summary>
    [Description("后台推送支付")]
    储值_后台推送支付 = 38,

    /// <summary>
    /// 后台推送退款
    /// </summary>
    [Description("后台推送退款")]
    储值_后台推送退款 = 39,

    /// <summary>
    /// 会员调账
    /// </summary>
    [Description("会员调账")]
    储值_会员调账 = 40,

    /// <summary>
    /// 开卡
    /// </summary>
    [Description("开卡")]
    储值_开卡 = 41,

    /// <summary>
    /// 续费
    /// </summary>
    [Description("续费")]
    储值_续费 = 42,

    /// <summary>
    /// 修改有效期
    /// </summary>
    [Description("修改有效期")]
    储值_修改有效期 = 43,

    /// <summary>
    /// 工本费退款
    /// </summary>
    [Description("工本费退款")]
    储值_工本费退款 = 44,

    /// <summary>
    /// 虚拟币充值老会员处理
    /// </summary>
    [Description("虚拟币充值老会员处理")]
    储值_虚拟币充值老会员处理 = 45,

    /// <summary>
    /// 挂账还款
    /// </summary>
    [Description("挂账还款")]
    挂账还款 = 46,

    /// <summary>
    /// 订金收款单
    /// </summary>
    [Description("订金收款单")]
    订金收款单 = 47,

    /// <summary>
    /// 订金管理
    /// </summary>
    [Description("订金管理")]
    订金管理 = 48,

    /// <summary>
    /// POS人工发放优惠券
    /// </summary>
    [Description("POS人工发放优惠券")]
    POS人工发放优惠券 = 49,

    /// <summary>
    /// 会员储值
    /// </summary>
    [Description("会员储值")]
    会员储值 = 50,

    /// <summary>
    /// 会员活动充值
    /// </summary>
    [Description("会员活动充值")]
    会员活动充值 = 51,

    /// <summary>
    /// 订金
    /// </summary>
    [Description("订金")]
    订金 = 52,

    /// <summary>
    /// 会员卡激活
    /// </summary>
    [Description("会员卡激活")]
    BT400_CARD_ACTIVATE = 400,

    /// <summary>
    /// 会员卡充值
    /// </summary>
    [Description("会员卡充值")]
    BT403_MEMBER_RECHARGE = 403,

    /// <summary>
    /// 礼品卡充值
    /// </summary>
    [Description("礼品卡充值")]
    BT404_CARD_RECHARGE_PHYSIC = 404,

    /// <summary>
    /// 礼品卡激活
    /// </summary>
    [Description("礼品卡激活")]
    BT432_CARD_ACTIVATE = 432,
}
