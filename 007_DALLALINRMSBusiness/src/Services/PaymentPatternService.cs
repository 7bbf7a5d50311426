/*
 * Saves a batch of payment-pattern rows in one transaction, either in full or only for the listed
 * columns. On success it drops the cached payment-pattern data so later reads reload it.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Pay;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 支付方式服务
    /// </summary>
    public class PaymentPatternService : CommonBusiness
    {
        /// <summary>
        /// 保存支付方式（如排序）；UpdateProperties 为空时保存全部列，否则只保存这些属性
        /// </summary>
        public async Task SavePaymentPatternAsync(PaymentPatternParamModel param)
        {
            // A null or empty request is a no-op, and the cache is left as it is.
            if (param?.Patterns == null || param.Patterns.Count == 0)
            {
                return;
            }

            var db = GetDb();
            var updateable = db.Updateable(param.Patterns);
            if (param.UpdateProperties != null && param.UpdateProperties.Length > 0)
            {
                // Only the named columns are written. Every other column keeps its database value.
                updateable = updateable.UpdateColumns(param.UpdateProperties);
            }
            // The update runs inside a transaction, and any failure comes back in the result
            // rather than as an exception. On failure the error is logged, a MessageException is
            // thrown and the cache is not cleared.
            var result = await db.UseTranAsync(async () => await updateable.ExecuteCommandAsync());
            if (!result.IsSuccess)
            {
                LogUtil.Error("保存支付方式失败", result.ErrorException);
                throw new MessageException("保存支付方式失败：" + result.ErrorMessage);
            }
            DataCache.Instance.RemoveCache<BiPaymentPatternInfo>();
        }
    }
}
