using DALLALIN.RMS.BusinessLogicCommon.Enums;
using System;

namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// 服务费操作请求
    /// </summary>
    public class ServiceFeeOperationRequest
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
        /// 服务费Id
        /// <para>编辑/删除场景使用</para>
        /// </summary>
        public long FeeId { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        public ServiceFeeOperationType OperationType { get; set; }

        /// <summary>
        /// 服务费类型
        /// </summary>
        public OrderFeeType FeeType { get; set; }

        /// <summary>
        /// 收费方案Id
        /// <para>按次收费/自定义收费场景使用</para>
        /// </summary>
        public long PlanId { get; set; }

        /// <summary>
        /// 收费金额
        /// <para>按人收费场景使用</para>
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 时间状态
        /// <para>计时收费场景使用：正计时/倒计时</para>
        /// </summary>
        public ServiceFeeTimeStatus TimeStatus { get; set; }

        /// <summary>
        /// 暂停时长
        /// <para>计时收费场景使用（分钟）</para>
        /// </summary>
        public int StopDuration { get; set; }

        /// <summary>
        /// 计时开始时间
        /// </summary>
        public DateTime BeginTime { get; set; }

        /// <summary>
        /// 订单上下文类型
        /// <para>0门店 1零售</para>
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }
}
