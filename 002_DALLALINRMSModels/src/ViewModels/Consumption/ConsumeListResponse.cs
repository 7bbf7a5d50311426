using DALLALIN.RMS.Models.ViewModels.Order;
using System;

namespace DALLALIN.RMS.Models.ViewModels.Consumption
{
    /// <summary>
    /// One consumption grouping several orders. MainOrderId is the first of them, and OrderNum
    /// should match the count of IDs in OrderIds.
    /// </summary>
    public class ConsumeListResponse
    {
        /// <summary>
        /// 消费流水id
        /// </summary>
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 消费流水编号（格式yyyyMMdd + 消费流水id）
        /// 后续交还器具上小程序、POS、小程序授权编号要求使用消费流水编号
        /// </summary>
        public string ConsumptionNumber { get; set; }
        /// <summary>
        /// 消费流水第一个订单的id
        /// </summary>
        public long MainOrderId { get; set; }


        /// <summary>
        /// 包含订单数量
        /// </summary>
        public int OrderNum {  get; set; }
        /// <summary>
        /// 包含订单ID
        /// </summary>
        public string OrderIds { get; set; }



        /// <summary>
        /// 订单编号
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public string MemberName { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardNo { get; set; }
        /// <summary>
        /// 会员手机号
        /// </summary>
        public string MemberMobile { get; set; }

        /// <summary>
        /// 已支付的消费金额（实收）
        /// </summary>
        public decimal PaidIncomeAmount { get; set; }

        /// <summary>
        /// 订单完成时间
        /// </summary>
        public DateTime EndTime { get; set; }

    }
}
