/*
 * Carries a score change for one card. The score can be given as text, which is parsed into the
 * decimal Score on assignment.
 */
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.Member
{
    public class MemberCardScoreChangeParamModel : BasePaymentParamModel
    {
        /// <summary>
        /// 会员卡Id
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 操作积分/操作后的积分.
        /// </summary>
        public decimal Score { get; set; }
        /// <summary>
        /// 操作积分，兼容前端输入修改积分值.
        /// </summary>
        private string _operateScoreStr;
        /// <summary>
        /// Only parsable text, such as "30", updates Score. Null, blank or bad text such as "x" is
        /// stored but leaves Score unchanged; blank never resets it to 0.
        /// </summary>
        public string OperateScoreStr
        {
            get
            {
                return _operateScoreStr;
            }
            set
            {
                _operateScoreStr = value;
                var result = 0M;
                if (decimal.TryParse(_operateScoreStr, out result))
                {
                    Score = result;
                }
            }
        }
    }
}
