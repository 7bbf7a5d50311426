using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// Result of revoking a card consumption. The pre and after pairs record balances before and
    /// after the refund. PreAmount and AfterAmount are totals kept beside the principal and gift
    /// parts; this type does not sum them itself.
    /// </summary>
    public class RevokeCardConsumeResponse
    {
        /// <summary>
        /// 退款订单单号
        /// </summary>
        public string RefundTradeNo { get; set; }
    
        /// <summary>
        /// 券码
        /// </summary>
        public string VoucherNo { get; set; }
       
        /// <summary>
        /// 本金金额
        /// </summary>
        public decimal PrincipalAmount { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal GiftAmount { get; set; }
        
        /// <summary>
        /// 操作前本金
        /// </summary>
        public decimal PrePrincipalAmount { get; set; }
    
        /// <summary>
        /// 操作后本金
        /// </summary>
        public decimal AfterPrincipalAmount { get; set; }
    
        /// <summary>
        /// 操作前赠送余额
        /// </summary>
        public decimal PreGiftAmount { get; set; }
    
        /// <summary>
        ///操作后赠送余额
        /// </summary>
        public decimal AfterGiftAmount { get; set; }
    
        /// <summary>
        ///操作前总余额
        /// </summary>
        public decimal PreAmount { get; set; }
    
        /// <summary>
        /// 操作后总余额
        /// </summary>
        public decimal AfterAmount { get; set; }
    
        /// <summary>
        /// 操作前积分
        /// </summary>
        public decimal PreScore { get; set; }
    
        /// <summary>
        /// 操作后积分
        /// </summary>
        public decimal AfterScore { get; set; }
        /// <summary>
        /// 会员卡信息
        /// </summary>
        public CardVModel CardInfo { get; set; }
    }
}
