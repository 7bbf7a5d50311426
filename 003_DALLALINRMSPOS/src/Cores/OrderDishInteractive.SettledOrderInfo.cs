/*
 * Predicates decide whether a consumption payment record belongs to the card currently held by
 * Service.OrderLogic and matches a settlement pattern, and a helper logs the member in again and
 * then reloads and redraws the dishes. Each predicate reads only model.Pay and the current card,
 * and casts CardInfo to CardVModel, so that cast must succeed before any of them is called.
 */
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.POS.Cores
{
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        #region 声明字段
        #endregion

        /// <summary>
        /// 是否按菜品显示
        /// </summary>
        /// <returns></returns>
        private bool IsShowDishByPack()
        {
            // Any ContainerPageType of 1 or lower gives true, and 2 or above gives false.
            return DishInteractive.ContainerPageType < 2;
        }

        #region 处理已结账订单信息
        /// <summary>
        /// 严格判断挂单订单信息
        /// 
        /// 1.支付成功
        /// 2.支付模式是挂账
        /// 3.卡ID和当前卡ID一样
        /// </summary>
        /// <returns></returns>
        bool ConditionToDetermineReckoningOrderInfo(ConsumptionPayVModel model)
        {
            return model.Pay.IsSuccessPay
                && model.Pay.PaymentPatternType == PaymentPatternType.Reckoning
                && model.Pay.CardId == ((CardVModel)Service.OrderLogic.CardInfo).CardId;
        }

        /// <summary>
        /// 严格判断WIFI支付订单信息
        /// 
        /// 1.支付成功
        /// 2.支付模式是WIFI支付
        /// 3.卡ID和当前卡ID一样
        /// </summary>
        /// <returns></returns>
        bool ConditionToDetermineWifiOrderInfo(ConsumptionPayVModel model)
        {
            return model.Pay.IsSuccessPay
                && model.Pay.PaymentPatternType == PaymentPatternType.Wifi
                && model.Pay.CardId == ((CardVModel)Service.OrderLogic.CardInfo).CardId;
        }

        /// <summary>
        /// 严格判断信用支付订单信息
        /// 
        /// 1.支付成功或处于信用支付状态
        /// 2.支付模式是挂账或WIFI支付
        /// 3.卡ID和当前卡ID一样
        /// </summary>
        /// <returns></returns>
        bool ConditionToDetermineCreditOrderInfo(ConsumptionPayVModel model)
        {
            // Unlike the two checks above, a payment still in Credit status passes even when it
            // has not succeeded, and either pattern is allowed; for example, a Wifi payment with
            // IsSuccessPay false and PayStatus Credit passes here but fails the Wifi check.
            if (model.Pay.IsSuccessPay || model.Pay.PayStatus == PayStatus.Credit)
            {
                if (model.Pay.PaymentPatternType == PaymentPatternType.Reckoning || model.Pay.PaymentPatternType == PaymentPatternType.Wifi)
                {
                    return model.Pay.CardId == ((CardVModel)Service.OrderLogic.CardInfo).CardId;
                }
            }
            // Reached when neither the status nor the pattern condition holds, so the card is
            // never compared.
            return false;
        }

        /// <summary>
        /// 会员重新登录并刷新点菜页面
        /// </summary>
        /// <returns></returns>
        private async Task ReloginMemberAndRefreshDishes()
        {
            //刷新点菜页面菜品
            await Service.MemberLogin();
            // Runs only after login completes, and the container is redrawn last so it shows the
            // reloaded dishes.
            await RefreshOrderDishes();
            DishInteractive.ContainerStateHasChanged();
        }
        #endregion
    }
}
