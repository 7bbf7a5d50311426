using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 订单费用数据（服务费、押金、预付款等）
/// </summary>
public partial class OrderFeeData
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
    /// 营业日期
    /// </summary>
    public DateTime BusinessDate { get; set; }

    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }

    /// <summary>
    /// 消费单Id
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 消费单号
    /// </summary>
    public string ConsumptionSerialNumber { get; set; }

    /// <summary>
    /// 费用配置Id
    /// </summary>
    public long FeeConfigId { get; set; }

    /// <summary>
    /// 费用规则（json）
    /// </summary>
    public string FeeRule { get; set; }

    /// <summary>
    /// 费用类型
    /// </summary>
    public OrderFeeType FeeType { get; set; }

    /// <summary>
    /// 费用类型名称
    /// </summary>
    public string FeeTypeName { get; set; }

    /// <summary>
    /// 服务费方式
    /// </summary>
    public int ServiceFeeType { get; set; }

    /// <summary>
    /// 原金额
    /// </summary>
    public decimal OriginAmount { get; set; }

    /// <summary>
    /// 实收金额
    /// </summary>
    public decimal ActualAmount { get; set; }

    /// <summary>
    /// 是否改过金额（1是）
    /// </summary>
    public int IsChangedAmount { get; set; }

    /// <summary>
    /// 优惠扩展（json）
    /// </summary>
    public string PromoExtra { get; set; }

    /// <summary>
    /// 数据状态（1正常，0删除）
    /// </summary>
    public int StatusCode { get; set; }

    /// <summary>
    /// 计时费用扩展（json）
    /// </summary>
    public string TimeFeeExtra { get; set; }

    /// <summary>
    /// 创建人Id
    /// </summary>
    public long CreatedBy { get; set; }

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
    /// Flags here are stored as ints, not bools, matching the dish table's convention.
    /// </summary>
    public int IsPrepareAmountRefund { get; set; }
}
