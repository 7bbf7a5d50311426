using System;

namespace DALLALIN.RMS.Models.ViewModels.Consumption
{
    /// <summary>
    /// One row in a consumption record list, scoped to a shop through OrgId and ShopName.
    /// </summary>
    public class ConsumeFlowListResponse
    {
        /// <summary>
        /// Row ID of this list entry, kept separate from ConsumptionId below.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Organisation that owns the record, paired with ShopName for display.
        /// </summary>
        public long OrgId { get; set; }
        public string ShopName { get; set; }

        /// <summary>
        /// 消费流水id
        /// </summary>
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 订单流水号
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
        /// 总消费金额（实收）
        /// </summary>
        public decimal TotalActualAmount { get; set; }

        /// <summary>
        /// 订单完成时间
        /// </summary>
        public DateTime EndTime { get; set; }

    }
}
