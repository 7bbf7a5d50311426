/*
 * Decides whether checkout opens the cash drawer, from the payment settings snapshotted on each
 * successful pay.
 */
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

public partial class ConsumptionLogic
{
    /// <summary>
    /// 结账后是否打开钱箱：有一笔支付成功的付款，其支付方式（下单时快照的支付方式扩展信息）允许开钱箱
    /// </summary>
    /// <param name="pays">订单的付款</param>
    public static bool CanOpenCashBox(IEnumerable<PosConsumptionPayInfo> pays)
    {
        if (pays == null)
        {
            return false;
        }
        // Null entries are skipped, and the flag must equal exactly 1.
        return pays.Any(t => t != null && t.IsSuccessPay && t.PaymentPatternExtraVm.IsAllowCashbox == 1);
    }
}
