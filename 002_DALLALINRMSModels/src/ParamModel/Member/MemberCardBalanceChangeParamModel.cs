/*
 * Carries a balance change for one card. Two string inputs are parsed into the decimal self and
 * gift balances at the moment they are assigned.
 */
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.Member
{
    /// <summary>
    /// 余额设置
    /// </summary>
    public class MemberCardBalanceChangeParamModel : BasePaymentParamModel
    {
        public long CardId { get; set; }

        public decimal SelfBalance { get; set; }

        private string _operateSelfBalanceStr;
        /// <summary>
        /// Setting this stores the raw text first. Null or whitespace then forces SelfBalance to 0.
        /// Text that parses in the current culture, such as "12.50", sets SelfBalance to 12.50.
        /// Text that does not parse, such as "abc", leaves SelfBalance as it was. Whichever of this
        /// property and SelfBalance is assigned last decides the final value.
        /// </summary>
        public string OperateSelfBalanceStr
        {
            get
            {
                return _operateSelfBalanceStr;
            }
            set
            {
                _operateSelfBalanceStr = value;
                var result = 0M;
                if (string.IsNullOrWhiteSpace(_operateSelfBalanceStr))
                {
                    SelfBalance = 0M;
                    return;
                }

                if (decimal.TryParse(_operateSelfBalanceStr, out result))
                {
                    SelfBalance = result;
                }
            }
        }

        public decimal GiveBalance { get; set; }

        private string _operateGiveBalanceStr;
        /// <summary>
        /// Same rules for GiveBalance: blank text gives 0, and unparsable text keeps the previous
        /// value.
        /// </summary>
        public string OperateGiveBalanceStr
        {
            get
            {
                return _operateGiveBalanceStr;
            }
            set
            {
                _operateGiveBalanceStr = value;
                if (string.IsNullOrWhiteSpace(_operateGiveBalanceStr))
                {
                    GiveBalance = 0M;
                    return;
                }
                var giveBalance = 0M;
                if (decimal.TryParse(_operateGiveBalanceStr, out giveBalance))
                {
                    GiveBalance = giveBalance;
                }
            }
        }
    }
}
