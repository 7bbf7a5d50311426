/*
 * Parameters for opening tables from a booking: the booking info, the chosen table ids, the number
 * of tables, whether the user picked the tables, and the related deposit orders.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using System.Collections.Generic;

namespace DALLALIN.RMS.POS.Cores.Models
{
    public class BookOpenTableParamVModel
    {
        public BookOrderExtraVModel BookInfo { get; set; }

        public List<long> TableIds { get; set; }

        /// <summary>
        /// 是否用户选择的桌位，默认false。 1.定金界面预定金额选择桌位可以排除已经预定桌位，2.其余情况下不需要根据id排除已预定桌位信息。
        /// </summary>
        public bool IsSelectTable { get; set; }

        public int TableCount { get; set; }

        public List<DepositOrderListViewModel> DepositInfos { get; set; }
    }
}
