using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.PrintModel
{
    /// <summary>
    /// 小票打印数据模型基类；带 [Description] 的字符串属性按“说明：值”打印
    /// </summary>
    public class BasePrintModel
    {
        /// <summary>
        /// 小票名称（为空时取小票类型名称）
        /// </summary>
        public string TicketName { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string OrgName { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        [Description("操作员")]
        public string OperatorName { get; set; }

        /// <summary>
        /// 支付记录
        /// </summary>
        public class PaymentRecord
        {
            /// <summary>
            /// 支付方式
            /// </summary>
            public string PaymentPatternName { get; set; }

            /// <summary>
            /// 支付金额
            /// </summary>
            public string PayAmount { get; set; }

            /// <summary>
            /// 合计金额
            /// </summary>
            public string PayTotalAmount { get; set; }
        }
    }
}
