/*
 * Resets the gift reason on order items so dishes are added at their normal price, handing each
 * changed extra info back through the item's RefreshBizExtra.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// 点单系统服务：加菜时的赠送原因
    /// </summary>
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// 清除菜品的赠送原因（菜品按原价加入购物车）；没有业务扩展信息的菜品跳过
        /// </summary>
        private static void ClearGiftReasons(List<OrderItemData> items)
        {
            if (items.IsNullOrEmpty())
            {
                return;
            }

            foreach (var item in items)
            {
                // Items whose BizExtraVm is null are skipped; a null or empty list returns at
                // once.
                if (item.BizExtraVm is not { } bizExtra)
                {
                    continue;
                }

                bizExtra.GiftReasonId = 0;
                bizExtra.GiftReasonName = string.Empty;
                item.RefreshBizExtra(bizExtra);
            }
        }
    }
}
