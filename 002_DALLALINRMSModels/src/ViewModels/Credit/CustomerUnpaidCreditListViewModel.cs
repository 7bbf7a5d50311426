using System;

namespace DALLALIN.RMS.Models.ViewModels.Credit
{
    /// <summary>
    /// 用户未支付赊账列表
    /// </summary>
    public class CustomerUnpaidCreditListViewModel
    {
        /// <summary>
        /// 赊账ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 流水号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 赊账消费金额
        /// </summary>
        public decimal CreditAmount { get; set; }
        /// <summary>
        /// 已还款金额
        /// </summary>
        public decimal CreditRepaymentAmount { get; set; }
        /// <summary>
        /// 未还款金额
        /// </summary>
        public decimal PendingRepaymentAmount { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// 用户未支付赊账列表参数
    /// </summary>
    public class CustomerUnpaidCreditListParamModel : BaseListParamModel
    {
        /// <summary>
        /// 赊账客户ID
        /// </summary>
        public long CustomerId { get; set; }



        /// <summary>
        /// 查询开始时间（如不传则默认最近1个月）
        /// </summary>
        public DateTime BeginTime { get; set; }



        /// <summary>
        /// 查询结束时间（如不传则默认当前时间）
        /// </summary>
        public DateTime EndTime { get; set; }
    }
}
