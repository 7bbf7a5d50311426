using System;

namespace DALLALIN.RMS.Models.ViewModels.Consumption
{
    /// <summary>
    /// Detail of one consumption record. Amounts are actual income, and ResettleCount must be zero
    /// before a resettlement is allowed.
    /// </summary>
    public class ConsumeFlowDetailResponse
    {
        /// <summary>
        /// 消费流水id
        /// </summary>

        public long ConsumptionId { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public string MemberName { get; set; }
        /// <summary>
        /// 会员手机号
        /// </summary>
        public string MemberMobile { get; set; }
        /// <summary>
        /// 会员卡名
        /// </summary>
        public string CardTypeName { get; set; }
        /// <summary>
        /// 总消费金额（实收）
        /// </summary>
        public decimal TotalActualAmount { get; set; }
        /// <summary>
        /// 消费状态
        /// </summary>
        public int ConsumptionStatus { get; set; }

        /// <summary>
        /// 0 可重结 ， 其他值 表示即将换台，需要先取消换台才可以重结
        /// </summary>
        public int ResettleCount { get; set; }

        /// <summary>
        /// 业务日
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 门店code
        /// </summary>
        public string? ShopCode { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string? ShopName { get; set; }
        /// <summary>
        /// 终端类型 枚举:TerminalType
        /// </summary>
        public int TerminalType { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedOn { get; set; }
    }
}
