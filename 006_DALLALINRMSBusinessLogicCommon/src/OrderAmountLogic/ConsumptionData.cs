using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单数据（金额计算使用的消费单）
/// </summary>
public partial class ConsumptionData
{
    /// <summary>
    /// Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 品牌Id
    /// </summary>
    public long BrandId { get; set; }

    /// <summary>
    /// 门店Id
    /// </summary>
    public long OrgId { get; set; }

    /// <summary>
    /// 门店编码
    /// </summary>
    public string ShopCode { get; set; }

    /// <summary>
    /// 门店名称
    /// </summary>
    public string ShopName { get; set; }

    /// <summary>
    /// 消费单号
    /// </summary>
    public string SerialNumber { get; set; }

    /// <summary>
    /// 流水号
    /// </summary>
    public string FlowNo { get; set; }

    /// <summary>
    /// 营业日期
    /// </summary>
    public DateTime BusinessDate { get; set; }

    /// <summary>
    /// 结账时间
    /// </summary>
    public DateTime BillDate { get; set; }

    /// <summary>
    /// 消费单状态
    /// </summary>
    public DiningOrderStatus ConsumptionStatus { get; set; }

    /// <summary>
    /// 订单属性
    /// </summary>
    public OrderPropertyType OrderProperty { get; set; }

    /// <summary>
    /// 订单来源
    /// </summary>
    public OrderSourceType OrderSource { get; set; }

    /// <summary>
    /// 订单类型
    /// </summary>
    public OrderType OrderType { get; set; }

    /// <summary>
    /// 人数
    /// </summary>
    public int PeopleNum { get; set; }

    /// <summary>
    /// 桌台名称
    /// </summary>
    public string TableNames { get; set; }

    /// <summary>
    /// 快餐取餐号
    /// </summary>
    public string SnackTakeNumber { get; set; }

    /// <summary>
    /// 会员Id
    /// </summary>
    public long MemberId { get; set; }

    /// <summary>
    /// 会员姓名
    /// </summary>
    public string MemberName { get; set; }

    /// <summary>
    /// 会员手机号
    /// </summary>
    public string MemberMobile { get; set; }

    /// <summary>
    /// 会员卡Id
    /// </summary>
    public long CardId { get; set; }

    /// <summary>
    /// 原价合计
    /// </summary>
    public decimal TotalOriginAmount { get; set; }

    /// <summary>
    /// 菜品原价合计
    /// </summary>
    public decimal ItemOriginSaleAmount { get; set; }

    /// <summary>
    /// 优惠合计（不含其他优惠）
    /// </summary>
    public decimal TotalPromoAmountExcludeOther { get; set; }

    /// <summary>
    /// 应收合计
    /// </summary>
    public decimal TotalActualAmount { get; set; }

    /// <summary>
    /// 已付金额
    /// </summary>
    public decimal PaidAmount { get; set; }

    /// <summary>
    /// 支付优惠金额
    /// </summary>
    public decimal PaidPromoAmount { get; set; }

    /// <summary>
    /// 实收合计
    /// </summary>
    public decimal TotalIncomeAmount { get; set; }

    /// <summary>
    /// 开票状态
    /// </summary>
    public int InvoiceStatus { get; set; }

    /// <summary>
    /// 发票类型
    /// </summary>
    public int InvoiceType { get; set; }

    /// <summary>
    /// 开票金额
    /// </summary>
    public decimal InvoiceMoney { get; set; }

    /// <summary>
    /// 开票结果
    /// </summary>
    public string InvoiceResult { get; set; }

    /// <summary>
    /// 开票人
    /// </summary>
    public string OpenInvoiceStaffName { get; set; }

    /// <summary>
    /// 权益卡Id
    /// </summary>
    public long EquitiesCardId { get; set; }

    /// <summary>
    /// 积分
    /// </summary>
    public decimal Score { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>
    public string CreatedName { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    public DateTime ModifiedOn { get; set; }

    /// <summary>
    /// 主订单Id
    /// </summary>
    public long MainOrderId { get; set; }

    /// <summary>
    /// 桌台Id（逗号分隔）
    /// </summary>
    public string TableIds { get; set; }

    /// <summary>
    /// 菜品应收合计
    /// </summary>
    public decimal ItemActualAmount { get; set; }

    /// <summary>
    /// 服务费原价合计
    /// </summary>
    public decimal ServiceOriginAmount { get; set; }

    /// <summary>
    /// 服务费应收合计
    /// </summary>
    public decimal ServiceActualAmount { get; set; }

    /// <summary>
    /// 赠送金额
    /// </summary>
    public decimal PresentAmount { get; set; }

    /// <summary>
    /// 退菜金额
    /// </summary>
    public decimal ReturnDishAmount { get; set; }

    /// <summary>
    /// 抹零金额
    /// </summary>
    public decimal AutoRoundoffAmount { get; set; }

    /// <summary>
    /// 优惠合计
    /// </summary>
    public decimal TotalPromoAmount { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }

    /// <summary>
    /// 结账员工Id
    /// </summary>
    public long CheckoutStaffId { get; set; }

    /// <summary>
    /// 结账员工
    /// </summary>
    public string CheckoutStaffName { get; set; }

    /// <summary>
    /// 筵席桌数
    /// </summary>
    public int TableBanquetNum { get; set; }

    /// <summary>
    /// 重算账单次数
    /// </summary>
    public int ResettleCount { get; set; }

    /// <summary>
    /// 账单是否跨天重算
    /// </summary>
    public int IsCrossDayResettle { get; set; }

    /// <summary>
    /// 测试标识
    /// </summary>
    public int IsTest { get; set; }

    /// <summary>
    /// 筵席类型Id
    /// </summary>
    public long BanquetType { get; set; }
}
