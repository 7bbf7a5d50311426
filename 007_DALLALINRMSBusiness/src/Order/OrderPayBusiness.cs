/*
 * Reads one consumption payment record by primary key, returning null when absent; no StatusCode
 * filter is applied.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 消费单支付记录（pos_consumption_pay）的数据访问
    /// </summary>
    public class OrderPayBusiness : CommonBusiness
    {
        /// <summary>
        /// 按Id读取支付记录（扫码支付轮询支付状态用），没有时为 null
        /// </summary>
        public async Task<PosConsumptionPayInfo> GetById(long payId)
        {
            return await GetDb().Queryable<PosConsumptionPayInfo>().InSingleAsync(payId);
        }
    }
}
