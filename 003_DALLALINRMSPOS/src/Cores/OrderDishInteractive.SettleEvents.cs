/*
 * Handles the checkout page's operation events: manual whole-order discounts, member actions,
 * scanned coupons, promotion activities, the print and invoice toggles, retrying a scan-pay
 * result, and moving a deposit to another table. Most handlers follow the same order. They check
 * login or permission first, then show a dialog and act on its result through Service. Last, they
 * call RefreshOrderDishes and sometimes RefreshMemberCardDetailInfo or AfterOrderDish, so the view
 * matches Service.OrderLogic. Dialog callbacks such as the estimate function, the permission
 * lambdas and the activity add and remove handlers reach back into the shared Service.OrderLogic.
 * Trial calculations always run on deep copies of it, so only confirmed actions change the live
 * order.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Member;
using DALLALIN.RMS.POS.Pages.Member.CouponPackage;
using DALLALIN.RMS.POS.Pages.Member.EquitiesCard;
using DALLALIN.RMS.POS.Pages.Member.Recharge;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using Size = BootstrapBlazor.Components.Size;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 结账页操作事件（ExecuteOpeation）：整单折扣减免、会员（注册、退出、详情、储值、权益卡、券包、会员价、会员日）、
/// 扫优惠券、促销活动、结账打印开关、扫码支付结果重试
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 整单折扣减免

    /// <summary>
    /// 整单折扣减免：已有整单手动折扣/减免时确认后取消；否则弹出整单手动打折窗口，提交时（AfterDiscountSetAsync）校验权限后保存
    /// </summary>
    private async Task OnDiscountAllBillEvent()
    {
        // The button works as a toggle. When a whole-order manual discount already exists, it
        // offers only to cancel it, and returns whether the user confirms or not.
        if (Service.OrderLogic.ExistsWholeOderManualDiscount())
        {
            if (await Container.AlertDialog.ShowConfirm("确认取消整单折扣减免?") == DialogResult.Yes)
            {
                await CancelWholeOrderDiscount();
            }
            return;
        }
        // The dialog gets live callbacks for the maximum discount and the estimated payable
        // amount. Saving happens through OnSubmit in AfterDiscountSetAsync, so the dialog result
        // itself is ignored.
        await Container.AlertDialog.ShowDialog<SetWholeManualDiscountDialog, DialogResult>(new DialogCompOption
        {
            Title = "整单手动打折",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["GetMaxDiscountPromoAmountFunc"] = new Func<bool, decimal>(isForce => Service.OrderLogic.GetOrderManualDiscountMaxAmount(isForce)),
                ["EstimateConsumptionAmountFunc"] = new Func<bool, int, decimal, decimal>(EstimateOrderManualDiscountAmount),
                ["OnSubmit"] = Microsoft.AspNetCore.Components.EventCallback.Factory.Create<ManualOrderDiscountEventArgs>(Container, AfterDiscountSetAsync)
            }
        });
        // The refresh runs after the dialog closes, whether or not a discount was submitted.
        await RefreshOrderDishes();
    }

    /// <summary>
    /// 整单手动打折后的预估应收：在订单副本上按折扣（promoType 1，折扣率）或减免（2，金额）试算；无法打折时为 0
    /// </summary>
    private decimal EstimateOrderManualDiscountAmount(bool isForce, int promoType, decimal discountOrAmount)
    {
        // The trial discount is applied to a deep copy, so moving the preview values in the dialog
        // never changes the live order.
        var logic = Service.OrderLogic.DeepClone();
        try
        {
            // Only promoType 1 maps to IsFixRate. Any other value, such as 2 or even 3, is treated
            // as IsReduceAmount.
            logic.SetOrderManualDiscount(new ManualOrderDiscountParamVModel
            {
                Type = promoType == 1 ? ManualOrderDiscountParamVModel.DiscountType.IsFixRate : ManualOrderDiscountParamVModel.DiscountType.IsReduceAmount,
                IsForce = isForce,
                DiscountOrAmount = discountOrAmount
            }, false);
        }
        catch (MessageException)
        {
            // A MessageException, which is how the logic rejects a discount, shows as a preview of
            // 0. Other exceptions still propagate to the dialog.
            return 0;
        }
        // The estimate is the copy's amount still to pay after the trial discount.
        return logic.NeedPayAmount;
    }

    /// <summary>
    /// 设置手动整单折扣/减免：先校验权限，存在优惠冲突时确认后再设置
    /// </summary>
    /// <param name="ev">手动整单折扣事件参数</param>
    private async Task AfterDiscountSetAsync(ManualOrderDiscountEventArgs ev)
    {
        // discount is the same object as ev.Data, so the stamping below changes the event's data as
        // well.
        var discount = ev.Data;
        // Promotion-type discounts are checked under SelectPromotionTypeDiscount with the discount
        // rule; every other type falls to SelectReduceTypeDiscount with the reduce rule.
        var hasPromoRight = ev.Data.Type == ManualOrderDiscountParamVModel.DiscountType.Promotion
            ? await Container.RightVerifyPower(Role.PosOperateType.SelectPromotionTypeDiscount,
                                               andOtherPower: () =>
                                               {
                                                   // The permission check works on deep copies of the
                                                   // order logic and the discount data, so applying the
                                                   // discount for the check never touches the live
                                                   // order; only the copy gets the discount and promo
                                                   // list that the special-permission rule inspects.
                                                   var orderLogicCopy = Service.OrderLogic.DeepClone();
                                                   var discountCopy = ObjectCopyUtil.DeepCloneByEmit(discount);
                                                   // The authorizer comes from LocalData.AuthStaffId
                                                   // while the operator is always the current staff, so
                                                   // the two names can differ when a supervisor
                                                   // authorizes for someone else.
                                                   discountCopy.AuthId      = LocalData.AuthStaffId;
                                                   discountCopy.AuthName    = DataCache.Instance.GetStaffDisplayNameById(discountCopy.AuthId);
                                                   discountCopy.OperatorId   = LocalData.CurrentStaffId;
                                                   discountCopy.OperatorName = DataCache.Instance.GetStaffDisplayNameById(discountCopy.OperatorId);
                                                   orderLogicCopy.SetOrderManualDiscount(discountCopy, false);
                                                   return UIHelper.CheckDiscountSpecialPermission(Container.AlertDialog,
                                                                                                  orderLogicCopy.Consumption.Id,
                                                                                                  orderLogicCopy.ConsumptionPromos,
                                                                                                  orderLogicCopy.ConsumptionPromos.Where(s => s.TotalPromoAmount > 0).ToList(),
                                                                                                  LocalData.CurrentUser);
                                               },
                                               checkOtherPower: loginInfo =>
                                               {
                                                   // This branch runs when another staff member logs in
                                                   // to authorize, so the copy is stamped with that
                                                   // staff member's id as AuthId and checked against
                                                   // their login info instead of the current user.
                                                   var orderLogicCopy = Service.OrderLogic.DeepClone();
                                                   var discountCopy = ObjectCopyUtil.DeepCloneByEmit(discount);
                                                   discountCopy.AuthId      = loginInfo.StaffId;
                                                   discountCopy.AuthName    = DataCache.Instance.GetStaffDisplayNameById(discountCopy.AuthId);
                                                   discountCopy.OperatorId   = LocalData.CurrentStaffId;
                                                   discountCopy.OperatorName = DataCache.Instance.GetStaffDisplayNameById(discountCopy.OperatorId);
                                                   orderLogicCopy.SetOrderManualDiscount(discountCopy, false);
                                                   return UIHelper.CheckDiscountSpecialPermission(Container.AlertDialog,
                                                                                                  orderLogicCopy.Consumption.Id,
                                                                                                  orderLogicCopy.ConsumptionPromos,
                                                                                                  orderLogicCopy.ConsumptionPromos.Where(s => s.TotalPromoAmount > 0).ToList(),
                                                                                                  loginInfo);
                                               })
            : await Container.RightVerifyPower(Role.PosOperateType.SelectReduceTypeDiscount,
                                               andOtherPower: () =>
                                               {
                                                   // This branch mirrors the promotion branch step for
                                                   // step and differs only in calling
                                                   // CheckReduceSpecialPermission. Any change to how
                                                   // copies are stamped has to be made in all four
                                                   // lambdas.
                                                   var orderLogicCopy = Service.OrderLogic.DeepClone();
                                                   var discountCopy = ObjectCopyUtil.DeepCloneByEmit(discount);
                                                   discountCopy.AuthId      = LocalData.AuthStaffId;
                                                   discountCopy.AuthName    = DataCache.Instance.GetStaffDisplayNameById(discountCopy.AuthId);
                                                   discountCopy.OperatorId   = LocalData.CurrentStaffId;
                                                   discountCopy.OperatorName = DataCache.Instance.GetStaffDisplayNameById(discountCopy.OperatorId);
                                                   orderLogicCopy.SetOrderManualDiscount(discountCopy, false);
                                                   return UIHelper.CheckReduceSpecialPermission(Container.AlertDialog,
                                                                                                orderLogicCopy.Consumption.Id,
                                                                                                orderLogicCopy.ConsumptionPromos,
                                                                                                orderLogicCopy.ConsumptionPromos.Where(s => s.TotalPromoAmount > 0).ToList(),
                                                                                                LocalData.CurrentUser);
                                               },
                                               checkOtherPower: loginInfo =>
                                               {
                                                   // This is the reduce-rule version of the other-staff
                                                   // check: the copy is stamped with the authorizing
                                                   // login's StaffId and checked against that login.
                                                   var orderLogicCopy = Service.OrderLogic.DeepClone();
                                                   var discountCopy = ObjectCopyUtil.DeepCloneByEmit(discount);
                                                   discountCopy.AuthId      = loginInfo.StaffId;
                                                   discountCopy.AuthName    = DataCache.Instance.GetStaffDisplayNameById(discountCopy.AuthId);
                                                   discountCopy.OperatorId   = LocalData.CurrentStaffId;
                                                   discountCopy.OperatorName = DataCache.Instance.GetStaffDisplayNameById(discountCopy.OperatorId);
                                                   orderLogicCopy.SetOrderManualDiscount(discountCopy, false);
                                                   return UIHelper.CheckReduceSpecialPermission(Container.AlertDialog,
                                                                                                orderLogicCopy.Consumption.Id,
                                                                                                orderLogicCopy.ConsumptionPromos,
                                                                                                orderLogicCopy.ConsumptionPromos.Where(s => s.TotalPromoAmount > 0).ToList(),
                                                                                                loginInfo);
                                               });

        // Without the right nothing is stamped, checked or saved.
        if (!hasPromoRight)
        {
            // Returning here leaves the discount dialog open, because ev.Sender.Close runs only in
            // the save path below.
            return;
        }

        // The real discount is stamped with the authorizer and operator only after the check
        // passes. The copies above were throwaway, so these values have to be set again here on
        // the object that is actually applied.
        discount.AuthId       = LocalData.AuthStaffId;
        // Display names come from the staff cache by id, for both the authorizer and the operator.
        discount.AuthName     = DataCache.Instance.GetStaffDisplayNameById(discount.AuthId);
        discount.OperatorId   = LocalData.CurrentStaffId;
        discount.OperatorName = DataCache.Instance.GetStaffDisplayNameById(discount.OperatorId);

        // A manual order discount can clash with promotions already on the order; an empty or null
        // result means there is no clash and the dialog is skipped.
        var manualDiscountPromoConflicts = Service.OrderLogic.CheckManualOrderDiscountPromoConflict(discount);
        if (!manualDiscountPromoConflicts.IsNullOrEmpty())
        {
            // Any answer other than Yes, including closing the dialog, leaves the order unchanged.
            // The dialog is told which manual promo code is being added so it can list what it
            // conflicts with.
            if (await Container.AlertDialog.ShowDialog<OrderPromoConflictMsgDialog, DialogResult>(new DialogCompOption
                                                                                                  {
                                                                                                      Title = "提醒",
                                                                                                      Size  = Size.Large,
                                                                                                      ComponentParamters = new Dictionary<string, object>
                                                                                                      {
                                                                                                          {
                                                                                                              nameof(OrderPromoConflictMsgDialog.CurrentPromoCode),
                                                                                                              discount.Type == ManualOrderDiscountParamVModel.DiscountType.Promotion ? PromotionCode.DISPLAY_MANUAL__DO__PROMOTION_DISC : PromotionCode.DISPLAY_MANUAL_REDUCE
                                                                                                          },
                                                                                                          {
                                                                                                              nameof(OrderPromoConflictMsgDialog.ConflictPromos), manualDiscountPromoConflicts
                                                                                                          }
                                                                                                      }
                                                                                                  }) != DialogResult.Yes)
            {
                // As with a failed permission check, declining keeps the discount dialog open so
                // the user can change the values and submit again.
                return;
            }
        }

        // The service call, closing the sender dialog and the refresh run in this order inside one
        // loading wrap, so the dialog closes only after the discount was saved. isSuccess is set
        // only if none of the earlier steps threw.
        await Container.InvokeInLoadingWithLoadingTimer(async () =>
                                                        {
                                                            // If the save throws, Close and the refresh are
                                                            // skipped and the dialog stays open.
                                                            await Service.SetOrderManualDiscount(discount);
                                                            await ev.Sender.Close();
                                                            await RefreshOrderDishes();
                                                            isSuccess = true;
                                                        });
    }

    #endregion

    #region 会员

    /// <summary>
    /// 订单已登录的会员卡，未登录时提示先登录会员
    /// </summary>
    private CardDetailVModel CheckIsLoginMember()
    {
        // Works both as a guard and as an accessor: callers that only need the check discard the
        // returned card.
        return Service.OrderLogic.CardInfo ?? throw new MessageException("请先登录会员");
    }

    /// <summary>
    /// 会员卡变化后（登录、退出、储值、购买权益卡或券包）：刷新结账页的会员卡与订单
    /// </summary>
    private async Task AfterMemberCardChanged(CardDetailVModel? card = null)
    {
        // The card detail is refreshed before the order dishes and AfterOrderDish, so later steps
        // see the current card.
        await RefreshMemberCardDetailInfo(card);
        await RefreshOrderDishes();
        await AfterOrderDish();
    }

    /// <summary>
    /// 注册会员：有开卡权限时选择卡类型开卡，开卡成功后用新卡登录订单；开卡时选了立即充值则打开储值窗口
    /// </summary>
    private async Task OnMemberRegisterEvent()
    {
        // The OpenMemberCard permission is checked before the card-type dialog opens; without it
        // nothing is shown.
        if (!await Container.RightVerifyPower(Role.PosOperateType.OpenMemberCard))
        {
            return;
        }
        var result = await Container.AlertDialog.ShowDialog<MemberCreateCardTypeSelectDialog, MemberOpenCardResponse>(new DialogCompOption
        {
            Title = "选择会员卡类型",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object?>()
        });
        // A null result means the dialog was closed without opening a card.
        if (result == null)
        {
            return;
        }
        var cardId = result.CardId;
        // Fallback when no card id comes back. The member's cards are fetched and the first with
        // the opened CardTypeId is used. For example, CardId 0, MemberId 12 and CardTypeId 3 pick
        // member 12's first card of type 3; with no match cardId stays 0 and the method returns
        // silently.
        if (cardId <= 0 && result.MemberId > 0)
        {
            // 没有带回卡Id时按开卡的卡类型找该会员的卡
            var cards = await new MemberApi().GetMemberCardByMemberId(result.MemberId);
            cardId = cards?.FirstOrDefault(t => t.CardTypeId == result.CardTypeId)?.CardId ?? 0;
        }
        if (cardId <= 0)
        {
            return;
        }
        // The full card is fetched by id before login, because MemberLogin takes the card detail
        // rather than the id.
        var card = await new MemberApi().GetMemberCardById(cardId);
        if (card == null)
        {
            throw new MessageException("会员卡不存在");
        }
        await Service.MemberLogin(card, MemberLoginType.None, false);
        await AfterMemberCardChanged(card);
        // Recharge runs only after login and refresh, because OnMemberRechargeEvent needs a
        // logged-in card on the order.
        if (result.IsGoRecharge)
        {
            await OnMemberRechargeEvent();
        }
    }

    /// <summary>
    /// 会员退出登录：去掉会员优惠与会员卡信息后刷新
    /// </summary>
    private async Task OnMemberLogoutEvent()
    {
        // Throws before anything is called when no member is logged in.
        CheckIsLoginMember();
        await Service.MemberLogout();
        await RefreshOrderDishes();
        await AfterOrderDish();
    }

    /// <summary>
    /// 会员详情：显示已登录会员卡的详情（可在详情中退出登录），关闭后刷新会员卡
    /// </summary>
    private async Task OnMemberDetailEvent()
    {
        var card = CheckIsLoginMember();
        await Container.AlertDialog.ShowDialog<MemberCardDetailDialog, bool>(new DialogCompOption
        {
            Title = "会员详情",
            Size = Size.ExtraExtraLarge,
            ComponentParamters = new Dictionary<string, object?>
            {
                [nameof(MemberCardDetailDialog.CardId)] = card.CardId,
                [nameof(MemberCardDetailDialog.ShowLogout)] = true,
                // 详情窗口确认退出登录后（窗口已关闭）按会员退出操作处理
                [nameof(MemberCardDetailDialog.MemberLogout)] = Microsoft.AspNetCore.Components.EventCallback.Factory.Create(Container, async () =>
                {
                    // Logout goes through ExecuteOpeation with the MemberLogout event, so it takes
                    // the same path as the toolbar logout.
                    await ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.MemberLogout });
                })
            }
        });
        // 退出登录后订单已没有会员卡，不再刷新会员卡
        if (Service.OrderLogic.CardInfo != null)
        {
            // CardInfo is read again after the dialog closes, because logout inside the dialog
            // clears it.
            await AfterMemberCardChanged();
        }
    }

    /// <summary>
    /// 会员储值：为已登录的会员卡充值，充值成功后重新读取会员卡
    /// </summary>
    private async Task OnMemberRechargeEvent()
    {
        var card = CheckIsLoginMember();
        var result = await Container.AlertDialog.ShowDialog<MemberRechargeDialog, MemberRechargeDialogResult>(new DialogCompOption
        {
            Title = "充值",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object?>
            {
                [nameof(MemberRechargeDialog.CurrentMemberCard)] = card
            }
        });
        // A null result (dialog closed) or an unsuccessful recharge leaves the card as it was.
        if (result != null && result.IsSuccess)
        {
            await ReloadMemberCard(card.CardId);
        }
    }

    /// <summary>
    /// 重新读取会员卡（余额、权益卡、券包有变化后），写回订单并刷新
    /// </summary>
    private async Task ReloadMemberCard(long cardId)
    {
        // When the API returns null, the order's card is not replaced, but
        // AfterMemberCardChanged(null) still refreshes the page.
        var newCard = await new MemberApi().GetMemberCardById(cardId);
        if (newCard != null)
        {
            await Service.OnlyUpdateMemberCard(newCard);
        }
        await AfterMemberCardChanged(newCard);
    }

    /// <summary>
    /// 会员权益卡：选择会员的权益卡使用或取消其促销活动（窗口内可购买权益卡），关闭后刷新
    /// </summary>
    private async Task OnMemberEquitiesCardEvent()
    {
        var card = CheckIsLoginMember();
        await Container.AlertDialog.ShowDialog<UseEquitiesCardDialog, DialogResult>(new DialogCompOption
        {
            Title = "付费权益卡",
            Size = Size.ExtraExtraLarge,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["CurrentMemberCard"] = card,
                ["AmountLogic"] = Service.OrderLogic,
                ["OnUseActivity"] = new Func<MemberEquitiesCardVModel, long, Task<ConsumptionLogic>>((equitiesCard, activityId) => AddOrderActivity(activityId, equitiesCard)),
                ["OnCancelUseActivity"] = new Func<long, Task<ConsumptionLogic>>(RemoveOrderActivity),
                ["OnCancelEquitiesCard"] = new Func<Task>(async () =>
                {
                    // 取消使用权益卡：去掉订单上全部权益卡活动的优惠
                    var activityIds = Service.OrderLogic.ConsumptionPromos.Where(t => t.EquitiesCardId > 0).Select(t => t.ActivityId).Distinct().ToList();
                    // Distinct stops an activity that appears on several promo rows from being
                    // passed more than once.
                    await Service.ClearPromoByActivityId(activityIds);
                    await RefreshOrderDishes();
                }),
                ["RefreshCardInfo"] = new Func<CardDetailVModel, Task>(async newCard =>
                {
                    // Only the order's card and the card display are updated here; the full order
                    // refresh waits until the dialog closes.
                    await Service.OnlyUpdateMemberCard(newCard);
                    await RefreshMemberCardDetailInfo(newCard);
                })
            }
        });
        // Runs whenever the dialog closes, whatever its result, so purchases or activity changes
        // made inside it are shown.
        await AfterMemberCardChanged();
    }

    /// <summary>
    /// 购买券包：为已登录的会员购买优惠券券包，购买成功后重新读取会员卡
    /// </summary>
    private async Task OnMemberBuyCouponPackageEvent()
    {
        var card = CheckIsLoginMember();
        var result = await Container.AlertDialog.ShowDialog<MemberBuyCouponPackageDialog, DialogResult>(new DialogCompOption
        {
            Title = "购买优惠券券包",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object?>
            {
                [nameof(MemberBuyCouponPackageDialog.CurrentMemberCard)] = card
            }
        });
        // Only a Yes result reloads the card; any other result leaves it unchanged.
        if (result == DialogResult.Yes)
        {
            await ReloadMemberCard(card.CardId);
        }
    }

    /// <summary>
    /// 使用/取消会员价：已使用时取消，否则使用可参与的会员价活动
    /// </summary>
    private async Task OnUseOrCancelMemberPriceEvent()
    {
        CheckIsLoginMember();
        // Works as a toggle: an active member-price activity is cleared, otherwise one is applied
        // through SetActivityMemberPriceMannual(0).
        if (Service.OrderLogic.HasUseMemberPriceActivity())
        {
            await Service.ClearMemberPriceActivity();
            await RefreshOrderDishes();
        }
        else
        {
            await SetActivityMemberPriceMannual(0);
        }
        // The member card detail is refreshed in both branches.
        await RefreshMemberCardDetailInfo();
    }

    /// <summary>
    /// 使用/取消会员日：已使用时取消，否则使用可参与的会员日活动
    /// </summary>
    private async Task OnUseOrCancelMemberDayEvent()
    {
        CheckIsLoginMember();
        // The same toggle pattern as the member-price handler, applied to member-day activities.
        if (Service.OrderLogic.HasUseMemberDayActivity())
        {
            await Service.ClearMemberDayActivity();
            await RefreshOrderDishes();
        }
        else
        {
            await SetActivityMemberDayMannual(0);
        }
        await RefreshMemberCardDetailInfo();
    }

    #endregion

    #region 扫优惠券

    /// <summary>
    /// 扫优惠券：扫码或输入券码查询券（未登录会员时以券所属会员的卡登录），把券加入会员可用券后选择使用
    /// </summary>
    private async Task OnCouponPayEvent()
    {
        // The current card is passed even when it is null, so the dialog can look up coupons
        // without a logged-in member.
        var result = await Container.AlertDialog.ShowDialog<ScanCouponPayDialog, ScanCouponPayDialogResult>(new DialogCompOption
        {
            Title = "扫优惠券",
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["CardInfo"] = Service.OrderLogic.CardInfo
            }
        });
        // A dialog closed without a coupon ends the flow with no login and no change to saved
        // coupons.
        if (result?.Coupon == null)
        {
            return;
        }
        // The coupon owner's card is used only when no member is logged in. A scanned card is
        // ignored if a member is already on the order.
        if (Service.OrderLogic.CardInfo == null && result.Card != null)
        {
            await Service.MemberLogin(result.Card, MemberLoginType.None, false);
            await AfterMemberCardChanged(result.Card);
        }
        // Any saved coupon with the same Id is replaced, so scanning twice never duplicates it.
        // For example, saved ids [5, 7] with a scan of 7 give [5, scanned 7]. A null list starts
        // empty.
        var coupons = (Service.OrderLogic.MemberCoupons ?? new List<BaseCouponVModel>())
            .Where(t => t.Id != result.Coupon.Id).ToList();
        coupons.Add(result.Coupon);
        await Service.SaveCoupons(coupons);
        // The dialog result is ignored; changes happen only through the UseCoupon callback.
        await Container.AlertDialog.ShowDialog<UseSingleCouponDialog, int>(new DialogCompOption
        {
            Title = "使用优惠券",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Coupon"] = result.Coupon,
                ["Service"] = Service,
                ["UseCoupon"] = new Func<UseSingleCouponDialog, UseCouponParamVModel, Task>(async (sender, param) =>
                {
                    // Only the scanned coupon's parameters are applied, as a one-item list.
                    await Service.UseCoupons(new List<UseCouponParamVModel> { param });
                    await RefreshOrderDishes();
                    // The sender is closed only after the coupon is applied and the order
                    // refreshed, so a failed apply keeps the dialog open.
                    await sender.Close();
                    await RefreshMemberCardDetailInfo();
                })
            }
        });
        // Refreshes whether or not the coupon was used, because SaveCoupons above already changed
        // the member's coupon list.
        await RefreshOrderDishes();
    }

    #endregion

    #region 促销活动

    /// <summary>
    /// 促销活动：选择使用或取消订单可参与的促销活动，关闭后刷新
    /// </summary>
    private async Task OnSelectPromoActivityEvent()
    {
        // The dialog gets the live order logic and the shared add and remove handlers; a null
        // equity card marks a plain promotion.
        await Container.AlertDialog.ShowDialog<SelectPromoActivityDialog, DialogResult>(new DialogCompOption
        {
            Title = "促销活动",
            Size = Size.ExtraExtraLarge,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["AmountLogic"] = Service.OrderLogic,
                ["OnUseActivity"] = new Func<long, Task<ConsumptionLogic>>(activityId => AddOrderActivity(activityId, null)),
                ["OnCancelUseActivity"] = new Func<long, Task<ConsumptionLogic>>(RemoveOrderActivity)
            }
        });
        await RefreshOrderDishes();
    }

    /// <summary>
    /// Shared by the promotion and equity-card dialogs. It returns null when the activity is not on
    /// the order, and the logic after the change otherwise.
    /// </summary>
    public async Task<ConsumptionLogic?> AddOrderActivity(long activityId, MemberEquitiesCardVModel? equitiesCard)
    {
        // The activity is looked up from the order logic, so only activities the order knows can
        // be applied.
        var activity = Service.OrderLogic.GetActivityById(activityId);
        if (activity is null)
        {
            await Container.AlertDialog.ShowErrorMessage("促销活动不存在！");
            return null;
        }
        //检查活动是否冲突
        List<string>? cConfilcts = equitiesCard is not null ? Service.OrderLogic.CheckPromoActivityPromoConflict(activityId, equitiesCard) :
            Service.OrderLogic.CheckPromoActivityPromoConflict(activityId);
        // A null or empty list means there is no conflict and no prompt.
        if (!cConfilcts.IsNullOrEmpty())
        {
            var result = await Container.AlertDialog.ShowDialog<OrderPromoConflictMsgDialog, DialogResult>(option: new DialogCompOption()
            {
                Title = "提醒",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, dynamic?>()
                {
                    {nameof(OrderPromoConflictMsgDialog.CurrentPromoCode), activity.PromoCode},
                    {nameof(OrderPromoConflictMsgDialog.ConflictPromos), cConfilcts}
                }
            });
            // Declining the conflict prompt returns the current logic rather than null, so a
            // caller can tell a cancelled add from a missing activity, which returns null.
            if (result != DialogResult.Yes)
                return Service.OrderLogic;
        }
        // With an equity card, the card-aware overload is used for both the conflict check and the
        // apply, so they always match.
        ConsumptionLogic? logic = await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            if (equitiesCard is not null)
            {
                await Service.ManualUsePromoActivity(activityId, equitiesCard);
            }
            else
            {
                await Service.ManualUsePromoActivity(activityId);
            }
            return Service.OrderLogic;
        });
        // Refresh and redraw run after the loading wrapper returns, whereas removal runs them
        // inside it.
        await RefreshOrderDishes();
        DishInteractive.ContainerStateHasChanged();
        return logic;
    }

    public async Task<ConsumptionLogic?> RemoveOrderActivity(long activityId)
    {
        // Unlike adding, the refresh and redraw run inside the loading wrapper, so the loading
        // indicator stays up until the view is rebuilt.
        var result = await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            // Clears the promos of the single given activity; the equity-card cancel path passes a
            // list instead.
            await Service.ClearPromoByActivityId(activityId);
            await RefreshOrderDishes();
            DishInteractive.ContainerStateHasChanged();
            return Service.OrderLogic;
        });
        // The success message shows only when the loading wrapper hands back a logic instance.
        if (result is not null)
            await Container.AlertDialog.ShowInfoMessage("操作成功！");
        return result;
    }

    #endregion

    #region 结账打印开关

    /// <summary>
    /// 结账页“打印结账单”开关：切换结账时是否打印结账单（CheckOut 按 PrintSetteBill 传 PrintSettleBill）
    /// </summary>
    private void OnPrintSettleBillEvent()
    {
        // Only a flag is flipped, so nothing is printed here; the redraw updates the switch on
        // screen.
        PrintSetteBill = !PrintSetteBill;
        DishInteractive.ContainerStateHasChanged();
    }

    /// <summary>
    /// 结账页“结账后开发票”开关
    /// </summary>
    private void OnInvoiceAfterSettleEvent()
    {
        // This toggle works the same way as the print switch: the flag is flipped and the
        // container redrawn.
        InvoiceAfterSettle = !InvoiceAfterSettle;
        DishInteractive.ContainerStateHasChanged();
    }

    #endregion

    #region 扫码支付结果

    /// <summary>
    /// 重试获取扫码支付结果：Arg 为待确认的扫码支付记录，按该记录重新获取支付结果（Alipay）
    /// </summary>
    private async Task OnTryGetScanPayResultEvent(OrderOpeationEventArg opeationEventArg)
    {
        // Arg must be a ConsumptionPayData; anything else, or null, throws a MessageException
        // before any payment call.
        var pay = opeationEventArg.Arg as ConsumptionPayData ?? throw new MessageException("支付记录为空");
        // The pending record's ids, payment pattern, status and amount are copied into a
        // PayInteractive for Alipay to act on.
        await Alipay(new PayInteractive
        {
            Id = pay.Id,
            ConsumptionId = pay.ConsumptionId,
            PaymentPatternId = pay.PaymentPatternId,
            PaymentPatternType = pay.PaymentPatternType,
            PayStatus = pay.PayStatus,
            PaidAmount = pay.PaidAmount,
            PayAmount = pay.PaidAmount
        });
    }

    #endregion

    #region 订金换桌

    /// <summary>
    /// 订金换桌：选择目标桌台（单选，本单桌台不可选），订金转到目标桌台订单所在的消费单，刷新本单与桌台
    /// </summary>
    private async Task OnDepositChangeConsumptionEvent(OrderOpeationEventArg opeationEventArg)
    {
        // The direct cast runs before the permission check, so an Arg of another type throws an
        // InvalidCastException before any prompt.
        var deposit = (ConsumptionDepositData)opeationEventArg.Arg;
        if (!await Container.RightVerifyPower(Role.PosOperateType.RestaurantOrderDish_ChangeDeposit))
        {
            return;
        }
        // The picker title includes the deposit serial, so the operator can see which deposit is
        // being moved.
        var table = await SelectOtherTable($"订金换桌-{deposit.DepositSerial}");
        if (table != null)
        {
            // The deposit moves to the chosen table's OrderId. A null selection (cancelled picker)
            // changes nothing.
            await Service.ChangeDepositConsumption(deposit.Id, table.OrderId);
            await RefreshOrderDishes();
            // The table refresh message is sent after the local refresh, so other views also
            // update the source and target tables.
            LocalData.LocalMessage.SendTableRefreshMsg();
        }
    }

    #endregion
}
