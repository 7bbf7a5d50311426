using DALLALIN.RMS.BusinessLogicCommon.Enums;
 
namespace DALLALIN.RMS.Models.ParamModel.Member
{
    /// <summary>
    /// 注销卡参数
    /// </summary>
    public class RevokeCardParamModel
    {
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public long CardId { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string TradeNo { get; set; }
        /// <summary>
        /// 注销原因ID
        /// </summary>
        public long ReasonId { get; set; }
        /// <summary>
        /// 原因名称
        /// </summary>
        public string Reason { get;set; }
        /// <summary>
        /// 注销终端类型
        /// </summary>
        public TerminalType TerminalType { get; set; }
        /// <summary>
        /// 中台注销门店Id
        /// </summary>
        public long TerminalId { get; set; }
    }
}
