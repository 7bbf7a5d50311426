using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 消费单添加订金参数
/// </summary>
public class CreateConsumptionDepositParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 订金单Id
    /// </summary>
    public long DepositOrderId { get; set; }

    /// <summary>
    /// 订金单号
    /// </summary>
    public string SerialNumber { get; set; }

    /// <summary>
    /// 订金收款的支付方式名称
    /// </summary>
    public string PaymentName { get; set; }

    /// <summary>
    /// 订金原金额
    /// </summary>
    public decimal TotalAmount { get; set; }

    /// <summary>
    /// 订金余额
    /// </summary>
    public decimal RemainAmount { get; set; }

    /// <summary>
    /// 客户姓名
    /// </summary>
    public string CustomerName { get; set; }

    /// <summary>
    /// 客户电话
    /// </summary>
    public string CustomerPhone { get; set; }

    /// <summary>
    /// 订金类型
    /// </summary>
    public DepositType DepositType { get; set; }

    /// <summary>
    /// 订金创建时间
    /// </summary>
    public DateTime DepositCreateTime { get; set; }
}
