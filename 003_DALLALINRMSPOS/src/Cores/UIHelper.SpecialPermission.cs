/*
 * Wraps ConsumptionService's limit checks for discounts, price reductions, gifted items and manual
 * round-off so that each one returns a failure reason as text. All four go through
 * CheckSpecialPermission. It turns a null result into an empty string, meaning a pass. It turns
 * any exception into a logged, displayed error whose text is returned as the failure reason.
 */
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 界面公共方法：授权额度（特殊权限）校验
    /// </summary>
    public static partial class UIHelper
    {
        #region 特殊权限

        /// <summary>
        /// 手动折扣的授权额度校验（用于 RightVerifyPower 的其它条件校验）
        /// </summary>
        /// <returns>空字符串为通过，否则为不通过的原因</returns>
        public static Task<string> CheckDiscountSpecialPermission(AlertDialog alertDialog, long consumptionId, List<ConsumptionPromoData> allPromos, List<ConsumptionPromoData> currentPromos, LoginInfo authUser)
        {
            // The service call is wrapped in a lambda so that it starts inside
            // CheckSpecialPermission's try block. An exception the service throws synchronously is
            // therefore caught there too.
            return CheckSpecialPermission(alertDialog, () => ConsumptionService.CheckDiscountSpecialPermission(consumptionId, allPromos, currentPromos, authUser));
        }

        /// <summary>
        /// 手动减价的授权额度校验
        /// </summary>
        /// <returns>空字符串为通过，否则为不通过的原因</returns>
        public static Task<string> CheckReduceSpecialPermission(AlertDialog alertDialog, long consumptionId, List<ConsumptionPromoData> allPromos, List<ConsumptionPromoData> currentPromos, LoginInfo authUser)
        {
            return CheckSpecialPermission(alertDialog, () => ConsumptionService.CheckReduceSpecialPermission(consumptionId, allPromos, currentPromos, authUser));
        }

        /// <summary>
        /// 赠菜的授权额度校验（presentItems：订单条目Id → 赠送数量）
        /// </summary>
        /// <returns>空字符串为通过，否则为不通过的原因</returns>
        public static Task<string> CheckPresentItemsSpecialPermission(AlertDialog alertDialog, ConsumptionData consumption, List<ConsumptionPromoData> allPresentPromos, List<OrderItemData> allItems, Dictionary<long, decimal> presentItems, LoginInfo authUser)
        {
            return CheckSpecialPermission(alertDialog, () => ConsumptionService.CheckPresentItemsSpecialPermission(consumption, allPresentPromos, allItems, presentItems, authUser));
        }

        /// <summary>
        /// 手动抹零的授权额度校验
        /// </summary>
        /// <returns>空字符串为通过，否则为不通过的原因</returns>
        public static Task<string> CheckManualRoundOffSpecialPermission(AlertDialog alertDialog, long consumptionId, decimal roundOffAmount, LoginInfo authUser)
        {
            return CheckSpecialPermission(alertDialog, () => ConsumptionService.CheckManualRoundOffSpecialPermission(consumptionId, roundOffAmount, authUser));
        }

        /// <summary>
        /// 执行额度校验；校验出错时提示错误并按不通过处理（返回错误信息）
        /// </summary>
        private static async Task<string> CheckSpecialPermission(AlertDialog alertDialog, Func<Task<string>> check)
        {
            try
            {
                // A null result becomes an empty string, so the caller treats it as a pass.
                return await check() ?? string.Empty;
            }
            catch (Exception ex)
            {
                LogUtil.Error("授权额度校验出错", ex);
                await alertDialog.ShowErrorMessage(ex);
                // An exception always counts as a failure. The exception message is returned, or a
                // fixed text when the message is blank, so a failed check never reads as empty.
                return string.IsNullOrWhiteSpace(ex.Message) ? "授权额度校验出错" : ex.Message;
            }
        }

        #endregion
    }
}
