/*
 * Bundles one consumption and its related records into one upload payload: orders, order dishes,
 * payments, deposits, exceptions, payment refunds, promotions, order fees and operation logs.
 */
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Models.ViewModels.SyncData.Upload
{
    public class UploadConsumptionVModel
    {
        public int DataVersion { get; set; } //客户端数据结构版本
        public PosConsumptionInfo Consumption { get; set; }
        /// <summary>
        /// None of these lists is initialised, so any section left unset is null and a consumer has
        /// to handle that.
        /// </summary>
        public List<PosOrderInfo> Orders { get; set; }
        public List<PosOrderDishInfo> OrderDishes { get; set; }
        public List<PosConsumptionPayInfo> ConsumptionPays { get; set; }
        public List<PosConsumptionDepositInfo> ConsumptionDeposits { get; set; }
        public List<PosConsumptionExceptionInfo> ConsumptionExceptions { get; set; }
        public List<PosConsumptionPayRefundInfo> ConsumptionPayRefunds { get; set; }
        public List<PosConsumptionPromoInfo> ConsumptionPromos { get; set; }
        public List<PosOrderFeeInfo> OrderFees { get; set; }
        public List<PosOrderOperationLogInfo> ConsumptionLogs { get; set; }
    }
}
