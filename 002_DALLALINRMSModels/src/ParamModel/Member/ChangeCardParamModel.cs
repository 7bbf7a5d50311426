using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ParamModel.Member
{
    /// <summary>
    /// Moves the card with CardId to NewMemberCardNum. TerminalType and TerminalId record where the
    /// change was made.
    /// </summary>
    public class ChangeCardParamModel
    {
        /// <summary>
        /// 会员卡Id
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 新卡号
        /// </summary>
        public string NewMemberCardNum { get; set; }
        /// <summary>
        /// 流水号
        /// </summary>
        public string TradeNo { get; set; }
        /// <summary>
        /// 理由Id.
        /// </summary>
        public long ReasonId { get; set; }
        /// <summary>
        /// 理由.
        /// </summary>
        public string Reason { get; set; }
        /// <summary>
        /// 操作端
        /// </summary>
        public TerminalType TerminalType { get; set; }
        /// <summary>
        /// 操作端Id
        /// </summary>
        public long TerminalId { get; set; }
    }
}
