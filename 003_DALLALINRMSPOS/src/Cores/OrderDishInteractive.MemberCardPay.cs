/*
 * Member-card payment actions for the order-dish interaction class. Stored-value payment and card
 * unbinding are passed straight to Service. Buying a card opens a payment dialog and calls
 * PaySuccess depending on what the dialog returns. A dish lookup returns a dish only when its
 * chosen spec is currently saleable.
 */
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 用于在 POS Blazor 页面中交互的菜品相关操作类
/// </summary>
/// <param name="deviceTag">设备号</param>
/// <param name="parent">父级容器组件</param>
public sealed partial class OrderDishInteractive(string deviceTag, IComponentWrapParent parent) : BaseOrderDishInteractive(deviceTag, parent), IAsyncDisposable
{
        /// <summary>
    /// 会员使用储值支付
    /// </summary>
    /// <param name="memberCard">会员卡</param>
    /// <param name="amount">支付金额</param>
    /// <returns></returns>
    private async Task<ConsumptionLogic> PayForMemberPointSaveCard(MemberEquitiesCardVModel memberCard, long amount)
    {
        // The ConsumptionLogic from Service is handed back unchanged for the caller to use.
        var logic = await Service.MemberPayForEquitiesCard(memberCard, amount);

        return logic;
    }

    /// <summary>
    /// 取消绑定储值会员卡
    /// </summary>
    private async Task CancelEquitiesCardAction()
    {
        await Service.CancelEquitiesCard();
    }

    /// <summary>
    /// 购买会员卡支付
    /// </summary>
    /// <param name="newCard"></param>
    /// <returns></returns>
    private async Task PayForBuyMemberCard(CardDetailVModel newCard)
    {
        var cb = new MemberPayForBuyCardDialog
        {
            NewMemberCard = newCard,
        };

        // A null result means the dialog closed with nothing to act on, so neither PaySuccess nor
        // the delay runs.
        var r = await DialogService.Show(cb,
                DialogOption.BaseDialog
                .HideHeader()
                .SetMaximizable(false)
                .SetWidth("900px")
                .SetMaxWidth("900px")
                );

        if (r != null)
        {
            // A cancelled credit-pay result skips PaySuccess but still reaches the delay below.
            if ((r is CreditPayDialogResult crr) && crr.IsCancel)
            {

            }
            else
            {
                // A "continue" string returns at once, skipping both PaySuccess and the delay.
                if ((r is string str) && "continue".Equals(str))
                {
                    return;
                }

                // Any other non-null result is treated as a completed purchase.
                await PaySuccess();
            }

            //减少点击过于频繁引起的问题，点击会员购卡结算后停顿1.5s
            await Task.Delay(1500);
        }
    }

    /// <summary>
    /// 获取可售的菜品（指定规格）副本
    /// </summary>
    /// <param name="dishId">菜品Id</param>
    /// <param name="specId">规格Id</param>
    /// <returns></returns>
    private DishPriceModel GetSaleableDish(long dishId, long specId)
    {
        // Null is returned in three cases: no dish with this id, no spec with this id on the dish,
        // or the spec is not saleable.
        var dish = AllDishList.FirstOrDefault(d => d.Id == dishId);
        if (dish == null)
        {
            return null;
        }

        var spec = dish.Specs.FirstOrDefault(s => s.Id == specId);
        if (spec == null)
        {
            return null;
        }

        if (!dish.GetSaleInfo(spec).CanSale)
        {
            return null;
        }

        // The whole dish is passed to DeepCloneByEmit, not only the matched spec.
        return ObjectCopyUtil.DeepCloneByEmit(dish);
    }
}
