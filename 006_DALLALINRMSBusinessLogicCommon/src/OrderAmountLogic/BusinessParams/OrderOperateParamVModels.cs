namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 订单操作参数的公共部分：操作人与授权人
/// </summary>
public abstract class OrderOperateParamVModel
{
    /// <summary>
    /// 操作人Id
    /// </summary>
    public long OperatorId { get; set; }

    /// <summary>
    /// 操作人
    /// </summary>
    public string OperatorName { get; set; }

    /// <summary>
    /// 授权人Id
    /// </summary>
    public long AuthId { get; set; }

    /// <summary>
    /// 授权人
    /// </summary>
    public string AuthName { get; set; }
}

/// <summary>
/// 退单参数
/// </summary>
public class ReturnOrderParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 消费单Id
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 是否打印退菜单（厨房）
    /// </summary>
    public bool PrintKitBill { get; set; }

    /// <summary>
    /// 原因Id
    /// </summary>
    public long ReasonId { get; set; }

    /// <summary>
    /// 原因
    /// </summary>
    public string ReasonName { get; set; }
}

/// <summary>
/// 反结账参数
/// </summary>
public class ConsumptionReSettleParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 消费单Id
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 机台Id
    /// </summary>
    public long TerminalId { get; set; }

    /// <summary>
    /// 设备号
    /// </summary>
    public string DeviceSn { get; set; }

    /// <summary>
    /// 原因Id
    /// </summary>
    public long ReasonId { get; set; }

    /// <summary>
    /// 原因
    /// </summary>
    public string ReasonName { get; set; }

    /// <summary>
    /// 是否跨营业日反结账
    /// </summary>
    public bool IsCrossDayReSettle { get; set; }
}

/// <summary>
/// 联台的桌台与订单
/// </summary>
public class GroupOrdersTableParamVModel
{
    /// <summary>
    /// 桌台Id
    /// </summary>
    public long TableId { get; set; }

    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
}

/// <summary>
/// 联台参数（第一个桌台为主台）
/// </summary>
public class GroupOrdersParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 联台的桌台
    /// </summary>
    public List<GroupOrdersTableParamVModel> Tables { get; set; } = new List<GroupOrdersTableParamVModel>();
}

/// <summary>
/// 联台加台参数
/// </summary>
public class GroupAddOrdersParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 主台
    /// </summary>
    public GroupOrdersTableParamVModel MainOrder { get; set; }

    /// <summary>
    /// 加入的桌台
    /// </summary>
    public List<GroupOrdersTableParamVModel> Tables { get; set; } = new List<GroupOrdersTableParamVModel>();
}

/// <summary>
/// 结账参数
/// </summary>
public class CheckoutParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 是否打印结账单
    /// </summary>
    public bool PrintSettleBill { get; set; }
}

/// <summary>
/// 现金支付参数
/// </summary>
public class CashPayParamVModel
{
    /// <summary>
    /// 支付金额
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// 实收金额（大于支付金额时找零）
    /// </summary>
    public decimal PaidAmount { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }

    /// <summary>
    /// 是否预付
    /// </summary>
    public bool IsForPreparePay { get; set; }

    /// <summary>
    /// 操作人Id
    /// </summary>
    public long OperatorId { get; set; }

    /// <summary>
    /// 操作人
    /// </summary>
    public string OperatorName { get; set; }
}

/// <summary>
/// 抹零参数
/// </summary>
public class ConsumptionRoundOffParam
{
    /// <summary>
    /// 抹零金额
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// 按金额创建
    /// </summary>
    public static ConsumptionRoundOffParam CreateInstance(decimal amount)
    {
        return new ConsumptionRoundOffParam { Amount = amount };
    }
}

/// <summary>
/// 已结账订单部分退菜参数
/// </summary>
public class OrderItemPartReturnParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 消费单Id
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 退款合计
    /// </summary>
    public decimal RefundAmount { get; set; }

    /// <summary>
    /// 各支付（支付Id）的退款金额
    /// </summary>
    public Dictionary<long, decimal> RefundPayMaps { get; set; } = new Dictionary<long, decimal>();

    /// <summary>
    /// 要退的菜品（条目Id → 退菜数量）
    /// </summary>
    public Dictionary<long, decimal> ItemIdNumMaps { get; set; } = new Dictionary<long, decimal>();

    /// <summary>
    /// 是否打印退菜单（厨房）
    /// </summary>
    public bool PrintKitBill { get; set; }

    /// <summary>
    /// 是否打印结账单
    /// </summary>
    public bool PrintSettleBill { get; set; }

    /// <summary>
    /// 原因Id
    /// </summary>
    public long ReasonId { get; set; }

    /// <summary>
    /// 原因
    /// </summary>
    public string ReasonName { get; set; }
}

/// <summary>
/// 快餐退预付（押金）参数
/// </summary>
public class SnackRefundPrepareAmountParam : OrderOperateParamVModel
{
    /// <summary>
    /// 消费单Id
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 退款合计
    /// </summary>
    public decimal RefundAmount { get; set; }

    /// <summary>
    /// 各支付（支付Id）的退款金额
    /// </summary>
    public Dictionary<long, decimal> RefundPayMaps { get; set; } = new Dictionary<long, decimal>();
}

/// <summary>
/// 银行卡支付参数
/// </summary>
public class BankPayParamVModel : CashPayParamVModel
{
}

/// <summary>
/// 自定义支付方式支付参数
/// </summary>
public class CustomPayParamVModel : CashPayParamVModel
{
}

/// <summary>
/// 手动抹零参数
/// </summary>
public class ManualRoundoffParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 抹零金额（0 为取消抹零）
    /// </summary>
    public decimal Amount { get; set; }
}

/// <summary>
/// 锁单参数
/// </summary>
public class LockOrderParamVModel : OrderOperateParamVModel
{
}

/// <summary>
/// 换台参数（当前选中的订单换到目标桌台）
/// </summary>
public class ChangeOrderTableParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 目标桌台Id
    /// </summary>
    public long TableId { get; set; }
}

/// <summary>
/// 赠菜参数
/// </summary>
public class ManualPresentParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 所选菜品行的菜品组标识
    /// </summary>
    public string UniFlag { get; set; }

    /// <summary>
    /// 要赠送的菜品（条目Id → 赠送数量）
    /// </summary>
    public Dictionary<long, decimal> ItemIdNumMaps { get; set; } = new Dictionary<long, decimal>();

    /// <summary>
    /// 原因Id
    /// </summary>
    public long ReasonId { get; set; }

    /// <summary>
    /// 原因
    /// </summary>
    public string ReasonName { get; set; }
}
