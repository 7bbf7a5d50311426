/*
 * Carries the inputs of one payment request: which business record is being paid, the terminal it
 * came from, the chosen payment pattern, any scanned code or trade number, the amounts, and the
 * business date and handover it belongs to.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using System;

namespace DALLALIN.RMS.Models.ViewModels
{
    /// <summary>
    /// 支付参数
    /// </summary>
    public class BasePaymentParamModel
    {
        /// <summary>
        /// 交易ID
        /// </summary>
        public long BusinessId { get; set; }

        public BusinessType BusinessType { get; set; }



        /// <summary>
        /// 创建终端类型。1:POS(台卡机) ，2:PC/网站
        /// </summary>
        public TerminalType TerminalType { get; set; }

        /// <summary>
        /// 终端ID
        /// </summary>
        public long TerminalId { get; set; }
        public string Remark { get; set;}
        public long PaymentPatternId { get; set; }
        public string PaymentPatternName { get; set; }

        public int PaymentPatternType { get; set; }


        public long PaymentAccountType { get; set; }

        /// <summary>
        /// 支付码
        /// </summary>
        public string BarCode { get; set; }
        /// <summary>
        /// 支付宝|微信商户号
        /// </summary>
        public string JhfMerchantCode { get; set; }

        public string TradeNo { get; set; }


        public decimal OperationAmount { get; set; }

        /// <summary>
        /// Computed on each read rather than stored. It is whatever the operation amount exceeds
        /// the amount actually paid, e.g. 100 − 95 = 5. It goes negative when PayActualAmount is
        /// larger.
        /// </summary>
        public decimal PayPromoAmount => OperationAmount - PayActualAmount;
        public decimal PayActualAmount { get; set; }

        public DateTime BusinessDate { get; set; }
        public long HandoverId { get; set; }

    }
}
