/*
 * Defines data-only print models for credit repayment slips and wine storage slips, placed in two
 * namespaces. The repayment model nests its single detail block as an inner class, and that block
 * starts non-null. The wine model holds a list of stored items that starts empty. All printed
 * values are preformatted strings labelled by [Description].
 */
using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.PrintModel.Credit
{
    /// <summary>
    /// 挂账还款单打印模型
    /// </summary>
    public class CreditRepaymentPrintModel : BasePrintModel
    {
        [Description("单号")]
        public string CreditNumber { get; set; }

        [Description("支付方式")]
        public string PaymentPatternName { get; set; }

        /// <summary>
        /// The repayment time is text, so its date format is decided by the filler.
        /// </summary>
        [Description("还款时间")]
        public string RepaymentTime { get; set; }

        /// <summary>
        /// 还款明细
        /// </summary>
        public CreditRepaymentDetailPrintModel RepaymentDetail { get; set; } = new CreditRepaymentDetailPrintModel();

        /// <summary>
        /// 还款明细
        /// </summary>
        public class CreditRepaymentDetailPrintModel
        {
            [Description("挂账客户")]
            public string CustomerName { get; set; }

            /// <summary>
            /// Nothing here computes ActualAmount or RemainAmount from the other amounts. Each of
            /// the four amounts prints exactly as assigned, so the filler must keep them
            /// consistent.
            /// </summary>
            [Description("还款金额")]
            public string RepaymentAmount { get; set; }

            [Description("优惠金额")]
            public string DiscountAmount { get; set; }

            [Description("实收金额")]
            public string ActualAmount { get; set; }

            [Description("剩余挂账")]
            public string RemainAmount { get; set; }
        }
    }
}

namespace DALLALIN.RMS.BusinessLogicCommon.PrintModel.Wine
{
    /// <summary>
    /// 存酒单打印模型
    /// </summary>
    public class WineSavePrintModel : BasePrintModel
    {
        [Description("存酒单号")]
        public string WineSaveOrderNumber { get; set; }

        [Description("客户")]
        public string CustomerName { get; set; }

        [Description("电话")]
        public string CustomerPhone { get; set; }

        [Description("备注")]
        public string Remark { get; set; }

        /// <summary>
        /// CreatedOn and OperatorTime are separate strings: the storage date and the time of this
        /// operation are supplied independently.
        /// </summary>
        [Description("存酒日期")]
        public string CreatedOn { get; set; }

        [Description("操作时间")]
        public string OperatorTime { get; set; }

        /// <summary>
        /// 存酒明细
        /// </summary>
        public List<WineSaveDishPrintModel> Dishs { get; set; } = new List<WineSaveDishPrintModel>();
    }

    /// <summary>
    /// 存酒明细
    /// </summary>
    public class WineSaveDishPrintModel
    {
        [Description("酒品")]
        public string DishName { get; set; }

        /// <summary>
        /// OperateQuantity is text, so any unit or sign is part of the assigned value.
        /// </summary>
        [Description("数量")]
        public string OperateQuantity { get; set; }

        /// <summary>
        /// Expiry is held per stored item, so items on one slip can show different expiry times.
        /// </summary>
        [Description("到期")]
        public string ExpireTime { get; set; }
    }
}
