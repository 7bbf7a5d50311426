/*
 * Applies and removes coupons, changes a dish's price, checks a quantity change against stock, and
 * records cash, custom and credit prepayments for the order held by amwf. Each handler changes the
 * order through amwf.Service and then calls RefreshOrderDishes so the dish list shows the
 * recalculated order. Coupon handlers then close the calling dialog and call
 * RefreshMemberCardDetailInfo, in that order. Several handlers set the shared isSuccess flag only
 * after every awaited step has finished. A failed check throws MessageException, so none of the
 * steps after it run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.SubrogationLogic;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.Enum;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Pages.Common;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;
using DALLALIN.RMS.POS.Service.Models.Vo.Response.Order;
using DALLALIN.RMS.POS.Service.Models.Vo.Response.PartnerPromo;
using DALLALIN.RMS.POS.ViewModels;
using DALLALIN.RMS.Common.Utils.ConvertUtils;

namespace DALLALIN.RMS.POS.Cores;

public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    /// <summary>
    /// 取消使用优惠券
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="coupon"></param>
    /// <returns></returns>
    public async Task UnUseCoupon(UseCouponDialog sender, UseCouponParamVModel coupon)
    {
        // The passed coupon goes in first, so its UsedNum wins over the current count for the same
        // id. Every other used coupon is sent again with its current count. For example, used A×2
        // and B×1 with a passed A×0 gives [A×0, B×1].
        var coupons = (new List<UseCouponParamVModel>(1) { coupon });
        var result = await amwf.Service.GetUsedCoupons();
        if (!result.IsNullOrEmpty())
            foreach (var item in result)
            {
                if (!coupons.Any(bs => bs.CouponId == item.CouponId))
                    coupons.Add(new() { CouponId = item.CouponId, UsedNum = item.UsedNum });
            }
        // The service gets the whole coupon set in one call, not only the changed coupon.
        await amwf.Service.UseCoupons(coupons);
        await amwf.RefreshOrderDishes();
        await sender.Close();
        await amwf.RefreshMemberCardDetailInfo();

        // This is reached only if none of the awaited calls above threw.
        isSuccess = true;
    }

    /// <summary>
    /// 使用优惠券
    /// 弹出优惠券对话框
    /// </summary>
    /// <param name="coupon"></param>
    /// <param name="sender"></param>
    /// <returns></returns>
    public async Task UseCoupon(BaseCouponVModel coupon, UseCouponDialog sender)
    {
        // If even one selected dish has IsUpgradeMember set to true, the flag is set to false on
        // every selected dish before the coupon is applied.
        if (amwf.selectedDishes.Any(bs => bs.IsUpgradeMember.HasValue && bs.IsUpgradeMember.Value))
        {
            amwf.selectedDishes.ForEach(bs => bs.IsUpgradeMember = false);
        }

        await SelectCoupon(coupon, sender);
    }

    private async Task SelectCoupon(BaseCouponVModel coupon, UseCouponDialog sender)
    {
        // This runs before MemberId and OrderId are read from OrderLogic for the coupon
        // parameters.
        await amwf.GetMemberInfoByOrder();
        var selectCoupon = new UseCouponParamVModel()
        {
            CouponId = coupon.CouponId,
            UsedNum = coupon.UseNum,
            MemberId = amwf.Service.OrderLogic.MemberId,
            OrderId = amwf.Service.OrderLogic.OrderId,
        };
        // Coupons that are not random, and any coupon when IsOverMemberDish is true, are applied
        // directly. Only a RandomCouponVModel with IsOverMemberDish false goes through the checks
        // below.
        if (coupon is not RandomCouponVModel randomCoupon || amwf.Service.OrderLogic.IsOverMemberDish)
        {
            await amwf.Service.UseCoupons([selectCoupon]);
        }
        else
        {
            // A random coupon is rejected unless its UseConditions is NotGift.
            if (randomCoupon.UseConditions != ECouponCondition.NotGift)
                throw new MessageException("撞大运优惠券不可叠加");
            // An Invalid result from the subrogation check is rejected with the same message as
            // the condition check.
            var useConditions = await amwf.Service.CheckOrderCouponSubrogation([selectCoupon]);
            if (useConditions.Status == EStatus.Invalid)
                throw new MessageException("撞大运优惠券不可叠加");
            // The id change and the UseCoupons call run inside the delegate given to
            // ExBeforeRefreshOrderDishes, not directly in this method.
            await ExBeforeRefreshOrderDishes(async () =>
            {
                // Assigns the real coupon id from the subrogation check to the coupon object and
                // to selectCoupon, so the UseCoupons call below sends the real id.
                randomCoupon.CouponId = useConditions.RealCouponId;
                selectCoupon.CouponId = useConditions.RealCouponId;
                await amwf.Service.UseCoupons([selectCoupon]);
            });
        }
        // Both branches end the same way: refresh the dishes, close the dialog, then refresh the
        // member card details.
        await amwf.RefreshOrderDishes();
        await sender.Close();
        await amwf.RefreshMemberCardDetailInfo();
    }

    public async Task ConfirmCouponSelect(List<BaseCouponVModel> coupons, UseCouponDialog sender)
    {
        // ToDictionary throws if two passed coupons share a CouponId.
        var selectCoupons = coupons.ToDictionary(k => k.CouponId, k => new UseCouponParamVModel()
        {
            CouponId = k.CouponId,
            UsedNum = k.UseNum,
            MemberId = amwf.Service.OrderLogic.MemberId,
            OrderId = amwf.Service.OrderLogic.OrderId,
        });
        // Each disabled random coupon gets a new count. If it is also selected and the selected
        // count is larger, the new count is the difference, otherwise 0. For example, selected 3
        // and disabled 1 gives 2, selected 1 and disabled 1 gives 0, and not selected gives 0.
        var disableRandoms = await amwf.Service.GetDisableRandomOrderCoupons();
        List<UseCouponParamVModel> u = [];
        if (!disableRandoms.IsNullOrEmpty())
        {
            UseCouponParamVModel p;
            foreach (var randomCoupon in disableRandoms)
            {
                p = new()
                {
                    CouponId = randomCoupon.CouponId,
                    MemberId = amwf.Service.OrderLogic.MemberId,
                    OrderId = amwf.Service.OrderLogic.OrderId,
                };
                // When disableRandoms repeats an id, only its first entry is used.
                if (u.Any(bs => bs.CouponId == randomCoupon.CouponId)) continue;
                if (selectCoupons.TryGetValue(randomCoupon.CouponId, out var select) && select.UsedNum - randomCoupon.UsedNum > 0)
                    p.UsedNum = select.UsedNum - randomCoupon.UsedNum;
                else
                {
                    p.UsedNum = 0;
                }
                u.Add(p);
            }
        }
        // UseCoupons is called only when at least one count was adjusted. SaveCoupons then always
        // receives the full passed list.
        if (!u.IsNullOrEmpty())
            await amwf.Service.UseCoupons(u);
        await amwf.Service.SaveCoupons(coupons);
        await amwf.RefreshOrderDishes();
        await sender.Close();
        await amwf.RefreshMemberCardDetailInfo();
    }

    /// <summary>
    /// 改价
    /// </summary>
    /// <param name="dish"></param>
    /// <param name="result"></param>
    /// <returns></returns>
    public async Task ChangeDishPrice(ShowOrderItemVModel dish, ChangePriceExtraVModel result)
    {
        await amwf.Service.ChangeItemPrice(dish.Id, result);
        await amwf.RefreshOrderDishes();

        isSuccess = true;
    }

    /// <summary>
    /// 改数量
    /// </summary>
    /// <param name="oriDishes"></param>
    /// <param name="checkDish"></param>
    /// <returns></returns>
    public async Task<(List<OrderItemData> ItemData, OrderItemData InputItemData)?> CheckOrderItemData(List<OrderItemData> oriDishes, OrderItemData checkDish)
    {
        // When IsIf is true, each returned item is checked on a copy from DeepCloneByEmit. The
        // copy's quantity is the requested ItemNum times its MultipleNum, so 2 × 3 checks 6
        // against ListSaleOutDishes. The first item that is short throws.
        var result = await amwf.Service.CheckOrderItemData(oriDishes, checkDish);
        if (result.IsIf)
        {
            result.ItemData.ForEach(bs =>
            {
                var dish = ObjectCopyUtil.DeepCloneByEmit(bs);
                dish.ItemNum = checkDish.ItemNum * dish.MultipleNum;
                if (amwf.Service.OrderLogic.IsDishSaleOut(dish, amwf.ListSaleOutDishes))
                    throw new MessageException($"商品[{dish.ItemName}]销售数量不足");
            });
        }
        // Returns null whenever IsAdd is false, even if the stock check passed.
        return result.IsAdd ? (result.ItemData, result.InputItemData) : null;
    }

    /// <summary>
    /// 重新提价
    /// </summary>
    /// <param name="coupons"></param>
    /// <param name="sender"></param>
    /// <returns></returns>
    public async Task RefreshConsumptionCoupons(List<BaseCouponVModel> coupons, ConfirmSelectCoupons sender)
    {
        await amwf.Service.SaveCoupons(coupons);
        await amwf.RefreshOrderDishes();
        await sender.Close();
        await amwf.RefreshMemberCardDetailInfo();
    }

    /// <summary>
    /// 使用优惠券
    /// </summary>
    /// <param name="coupons"></param>
    /// <param name="sender"></param>
    /// <returns></returns>
    public async Task UseCoupons(List<UseCouponParamVModel> coupons, UseCouponDialog sender)
    {
        await amwf.Service.UseCoupons(coupons);

        await amwf.RefreshOrderDishes();
        await sender.Close();
        await amwf.RefreshMemberCardDetailInfo();
    }

    /// <summary>
    /// 使用兑换券
    /// </summary>
    /// <param name="coupon"></param>
    /// <param name="sender"></param>
    /// <returns></returns>
    public async Task UseExchangeCoupon(ExchangeCouponVModel coupon, UseCouponDialog sender)
    {
        // The check sends only the CouponId. It passes only if the result is truthy, its Coupon is
        // a NormalCouponVModel, and that coupon has an ExchangeAction.
        var couponInfo = await amwf.Service.CheckOrderCoupon(new UseCouponParamVModel() { CouponId = coupon.CouponId });
        if (!couponInfo || couponInfo.Coupon == null || couponInfo.Coupon is not NormalCouponVModel normalCoupon)
            throw new MessageException("该优惠券无效");
        var exchange = normalCoupon.ExchangeAction;
        if (exchange == null)
            throw new MessageException("该优惠券无兑换券信息");

        // This calls SelectCoupon directly, so unlike UseCoupon it does not clear the
        // IsUpgradeMember flags.
        await SelectCoupon(coupon, sender);
    }

    public async Task<ConsumptionLogic> CheckUnOuprtCoupon(List<BaseCouponVModel> coupons)
    {
        // Saves and recalculates without closing any dialog. It returns a DeepClone of OrderLogic
        // so the caller can read the result apart from the live object.
        await amwf.Service.SaveCoupons(coupons);
        await amwf.RefreshOrderDishes();

        return amwf.Service.OrderLogic.DeepClone();
    }

    public async Task DoCashPay(Pages.Order.OrderDetail sender, CashPayEventArgs args)
    {
        // The cash payment type comes from BasicDesktopEnum.CashPay. A payment whose Id is already
        // in selectedPayments is rejected before any amount is recorded.
        var payment = BasicDesktopEnum.CashPay.GetPayPayment();
        var tmpPayInfo = amwf.selectedPayments.FirstOrDefault(bs => bs.PaymentId == payment.Id);
        if (tmpPayInfo != null)
            throw new MessageException("支付方式已在选列表中重复添加，请重新选择！");

        // The amount is recorded as a prepayment (IsForPreparePay), with the current staff as
        // operator.
        await amwf.Service.CashPay(new() { Amount = args.PrepareAmount, OperatorId = LocalData.CurrentStaffId, OperatorName = LocalData.CurrentStaffName, IsForPreparePay = true }, payment);
        await amwf.RefreshOrderDishes();
        isSuccess = true;
    }

    public async Task DoCustomPay(Pages.Order.OrderDetail sender, CustomPayEventArgs args)
    {
        var payment = args.SelectPayment;
        if (payment == null)
            throw new MessageException("请先选择营销方式");
        // The duplicate check matches on the chosen payment's Id, as in the cash path.
        var tmpPayInfo = amwf.selectedPayments.FirstOrDefault(bs => bs.PaymentId == payment.Id);
        if (tmpPayInfo != null)
            throw new MessageException("支付方式已在选列表中重复添加，请重新选择！");

        await amwf.Service.SetConsumptionPatternCustomPay(payment, args.PrepareAmount);
        await amwf.RefreshOrderDishes();
        isSuccess = true;
    }

    public async Task DoCreditPay(Pages.Order.OrderDetail sender, CreditPayDialogEventArgs args)
    {
        var payment = args.PaymentInfo;
        if (payment == null)
            throw new MessageException("请先选择支付方式");
        // The credit path matches selectedPayments against PaymentId rather than Id.
        var tmpPayInfo = amwf.selectedPayments.FirstOrDefault(bs => bs.PaymentId == payment.PaymentId);
        if (tmpPayInfo != null)
            throw new MessageException("支付方式已在选列表中重复添加，请重新选择！");

        // The IsGiveChange setting from the dialog is passed to the service along with the amount
        // and operator.
        await amwf.Service.CreditPay(new() { Amount = args.PrepareAmount, IsGiveChange = args.PayParam.IsGiveChange, OperatorId = LocalData.CurrentStaffId, OperatorName = LocalData.CurrentStaffName }, payment);
        await amwf.RefreshOrderDishes();
        isSuccess = true;
    }
}
