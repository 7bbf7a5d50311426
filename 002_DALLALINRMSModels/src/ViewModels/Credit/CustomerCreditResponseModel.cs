using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using System;

namespace DALLALIN.RMS.Models.ViewModels.Credit
{
    /// <summary>
    /// 赊账操作响应模型
    /// </summary>
    public class CustomerCreditResponseModel
    {
        /// <summary>
        /// 赊账流水ID
        /// </summary>
        public long CreditOrderId { get; set; }
        /// <summary>
        /// 流水号
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// 消费单ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 操作类型 1开启赊账 2增加赊账 3部分还款 4全部还款 5调整信用额度
        /// </summary>
        public CreditTransactionType TransactionType { get; set; }

        /// <summary>
        /// 变更时间
        /// </summary>
        public DateTime TransactionTime { get; set; }

        /// <summary>
        /// 变更前剩余赊账金额
        /// </summary>
        public decimal BeforeCreditAmount { get; set; }

        /// <summary>
        /// 变更后剩余赊账金额
        /// </summary>
        public decimal AfterCreditAmount { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 变更前信用额度
        /// </summary>
        public decimal BeforeCreditLimitAmount { get; set; }
        /// <summary>
        /// 变更前未还款金额
        /// </summary>
        public decimal BeforePendingRepaymentAmount { get; set; }
        /// <summary>
        /// 变更前剩余可赊账金额
        /// </summary>
        public decimal BeforeRemainAmount { get; set; }
        /// <summary>
        /// 变更前的客户赊账信息
        /// </summary>
        public CreditCustomerListViewModel CreditCustomerInfo { get; set; }
    }

}
