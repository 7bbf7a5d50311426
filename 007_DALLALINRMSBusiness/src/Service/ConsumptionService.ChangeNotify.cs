/*
 * Gives the order service an internal entry point that forwards a changed consumption id to
 * NotifyUpload unchanged.
 */
namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：供订单服务（OrderService）在新建消费单后通知上传
    /// </summary>
    public partial class ConsumptionService
    {
        /// <summary>
        /// 消费单有变动：通知后台上传
        /// </summary>
        internal static void NotifyConsumptionChanged(long consumptionId)
        {
            NotifyUpload(consumptionId);
        }
    }
}
