using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// Generic order operation request; OperationType picks the action, and OperationParam holds
    /// the JSON of the matching *Param class below.
    /// </summary>
    public class OrderOperationRequest
    {
        /// <summary>
        /// 消费Id
        /// </summary>
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 订单Id
        /// </summary>
        public long OrderId { get; set; }
        /// <summary>
        /// 操作类型
        /// <para>1-编辑备注</para>
        /// <para>2-使用优惠活动</para>
        /// <para>3-撤销优惠活动</para>
        /// <para>4-换台</para>
        /// <para>5-并台</para>
        /// <para>6-拆单</para>
        /// <para>7-整单折扣</para>
        /// <para>8-整单免单</para>
        /// <para>9-开并台</para>
        /// <para>10-取消开并台</para>
        /// <para>11-换并台</para>
        /// </summary>
        public int OperationType { get; set; }
        /// <summary>
        /// 目标Id
        /// <para>执行操作的目标Id（如换台餐桌Id）</para>
        /// </summary>
        public long TargetId { get; set; }
        /// <summary>
        /// 操作值
        /// <para>操作相关的数值参数（如折扣金额）</para>
        /// </summary>
        public decimal OperationValue { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 操作参数
        /// <para>具体操作所需参数的JSON数据（用于复杂的操作）</para>
        /// </summary>
        public string OperationParam { get; set; }
        /// <summary>
        /// 订单上下文类型
        /// <para>0门店 1零售</para>
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 编辑订单备注参数
    /// </summary>
    public class EditOrderRemarkParam
    {
        /// <summary>
        /// Defaults to an empty list, so a param JSON without Remarks still yields a list.
        /// </summary>
        public List<string> Remarks { get; set; } = new List<string>();
    }

    /// <summary>
    /// 使用优惠活动参数
    /// </summary>
    public class UsePromoActivityParam
    {
        /// <summary>
        /// Id of the promotion activity to apply to the order.
        /// </summary>
        public long ActivityId { get; set; }
    }

    /// <summary>
    /// 撤销优惠活动参数
    /// </summary>
    public class RevokePromoParam
    {
        /// <summary>
        /// Id of the promotion to revoke.
        /// </summary>
        public long PromoId { get; set; }
    }

    /// <summary>
    /// 换台参数
    /// </summary>
    public class ChangeTableParam
    {
        /// <summary>
        /// Target table for a table change.
        /// </summary>
        public long TableId { get; set; }
    }

    /// <summary>
    /// 并台参数
    /// </summary>
    public class MergeOrderParam
    {
        /// <summary>
        /// Consumption that the current order is merged into.
        /// </summary>
        public long ToConsumptionId { get; set; }
        /// <summary>
        /// Order that the current order is merged into.
        /// </summary>
        public long ToOrderId { get; set; }
    }

    /// <summary>
    /// 整单折扣参数
    /// </summary>
    public class WholeOrderDiscountParam
    {
        /// <summary>
        /// Kind of discount; it decides how DiscountOrAmount is read.
        /// </summary>
        public int DiscountType { get; set; }
        /// <summary>
        /// Read as a discount or as an amount, depending on DiscountType.
        /// </summary>
        public decimal DiscountOrAmount { get; set; }
        /// <summary>
        /// Flag sent with the discount request that marks it as forced.
        /// </summary>
        public bool IsForce { get; set; }
        /// <summary>
        /// 折扣原因
        /// </summary>
        public long ReasonId { get; set; }
        /// <summary>
        /// Reason name sent together with ReasonId.
        /// </summary>
        public string ReasonName { get; set; }
    }

    /// <summary>
    /// 整单免单参数
    /// </summary>
    public class FreeOrderParam
    {
        /// <summary>
        /// 原因Id
        /// </summary>
        public long ReasonId { get; set; }
        /// <summary>
        /// 原因名称
        /// </summary>
        public string ReasonName { get; set; }
    }

    /// <summary>
    /// 开并台参数
    /// </summary>
    public class GroupOrderParam
    {
        /// <summary>
        /// Tables to group together; each entry pairs a table with an order.
        /// </summary>
        public List<GroupOrderTableParam> Tables { get; set; } = new List<GroupOrderTableParam>();
    }

    /// <summary>
    /// 开并台中单个桌台参数
    /// </summary>
    public class GroupOrderTableParam
    {
        /// <summary>
        /// Table to include in the group.
        /// </summary>
        public long TableId { get; set; }
        /// <summary>
        /// Order on that table.
        /// </summary>
        public long OrderId { get; set; }
    }

    /// <summary>
    /// 取消开并台参数
    /// </summary>
    public class CancelGroupOrderParam
    {
        /// <summary>
        /// Consumption whose grouping is cancelled.
        /// </summary>
        public long ConsumptionId { get; set; }
        /// <summary>
        /// Orders to remove from the group.
        /// </summary>
        public List<long> OrderIds { get; set; } = new List<long>();
    }

    /// <summary>
    /// 换并台参数
    /// </summary>
    public class ChangeGroupOrderParam
    {
        /// <summary>
        /// 当前并台消费Id
        /// </summary>
        public long CurrentConsumptionId { get; set; }
        /// <summary>
        /// 目标并台桌台列表
        /// </summary>
        public List<GroupOrderTableParam> Tables { get; set; } = new List<GroupOrderTableParam>();
    }
}
