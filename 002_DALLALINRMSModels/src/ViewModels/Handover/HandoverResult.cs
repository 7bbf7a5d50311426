/*
 * Result of a handover: settled and unsettled order counts, an offline flag, payment records and
 * payment account types to exclude; both lists start empty.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels.Handover
{
    public class HandoverResult
    {
        public int SettledOrderNum { get; set; }
        public int NotSettledOrderNum { get; set; }
        public bool IsOffline { get; set; }

        /// <summary>
        /// 交班支付方式列表
        /// </summary>
        public List<HandoverPayRecordViewModel> PayRecords = new List<HandoverPayRecordViewModel>();

        /// <summary>
        /// 排除的支付方式
        /// </summary>
        public List<long> ExcludePayAccountType { get; set; } = new();
    }
}
