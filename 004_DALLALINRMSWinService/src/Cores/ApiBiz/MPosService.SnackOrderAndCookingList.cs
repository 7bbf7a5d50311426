/*
 * Serves three mobile POS requests: submitting snack-order cart lines, saving the temporary
 * cooking list into the offline POS config, and preparing a scanned coupon for the current
 * consumption. Snack orders load the drawer-order consumption, narrow its cart to the requested
 * group keys, run role and meal-time checks, attach gift and packing-box child items, then save
 * through the consumption. Coupon preparation looks up the coupon and then either refreshes the
 * logged-in member's coupons or logs in a card belonging to the coupon's owner. It may return
 * early to ask the client to choose a card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels.MPos;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

public partial class MPosService : BaseWebApiServiceFacade
{
    public async Task<SaveSnackOrderResult> SaveSnackOrder(SaveSnackOrderRequest request)
    {
        if (request == null)
        {
            throw new MessageException("参数错误");
        }
        // Only a SnackOrderdNotToSettlePage value of 0 gives true; any other value gives false,
        // and the same flag is both passed to the save and returned to the client.
        bool createNewOrder = DataCache.Instance.OnlineConfig.SnackOrderdNotToSettlePage == 0;
        ConsumptionService consumption = await GetConsumptionServiceAsync(request.ConsumptionId, MPosOrderContextType.DrawerOrderContext);
        // A null OrderLogic counts as an empty cart, so the request ends in the "no items" message
        // instead of a null dereference.
        List<OrderItemData> cartItems = consumption.OrderLogic?.GetShopCartItems() ?? new List<OrderItemData>();
        if (IEnumerableExtend.IsNullOrEmpty(cartItems))
        {
            throw new MessageException("没有要下单的商品！");
        }
        // The requested keys are matched against the cart, so keys that match no item produce an
        // empty list, and the second emptiness check rejects that case.
        List<string> groupKeys = CollectDistinctItemIds(request.GroupUniKeys, cartItems);
        List<ShowOrderItemVModel> orderItems = GetShowItemsByKeys(consumption, groupKeys);
        if (IEnumerableExtend.IsNullOrEmpty(orderItems))
        {
            throw new MessageException("没有要下单的商品！");
        }
        // The role check runs only after both item checks pass, so a request with nothing to order
        // fails on items before permission is checked.
        CheckRole(PosOperateType.Order_SaveOrder, "");
        // These preparation steps all run before the save, so an exception from any of them leaves
        // the consumption unsaved.
        BuildTableOrderVersionMap(orderItems);
        CheckMealTimeLimit(consumption);
        await ApplyPresentItemsAsync(consumption, orderItems);
        await GetPackingBoxChildItems(consumption, orderItems);
        // Without a current user, the order is saved with operator id 0 and an empty operator
        // name.
        var user = ServiceContext.Current?.User;
        OrderDishParam scanParam = new OrderDishParam
        {
            CheckSaleout = true,
            IsCrossDish = true,
            OperatorId = user?.StaffId ?? 0,
            OperatorName = user?.DisplayName ?? string.Empty,
            PrintKitBill = request.PrintKitchenOrder,
            IsOrderDish = true,
            GroupUniKeys = groupKeys
        };
        await consumption.SaveSnackOrder(scanParam, createNewOrder);
        return new SaveSnackOrderResult
        {
            CreateNewOrder = createNewOrder
        };
    }

    public async Task<SaveTempCookingListResult> SaveTempCookingList(SaveTempCookingListRequest request)
    {
        // The permission check comes before the configuration is read or written.
        CheckRole(PosOperateType.DrawerOrder_Offline_SaveOrder, "");
        PosGlobalConfigVModel configModel = DataCache.Instance.OfflineConfigClone;
        if (configModel == null)
        {
            // With no cached offline config, a default model is created, and only its
            // TempCookingList is set.
            configModel = new PosGlobalConfigVModel();
        }
        // A null request or list stores an empty list, which clears any saved cooking list.
        configModel.TempCookingList = request?.TempCookingList ?? new List<TempCookingVModel>();
        // Only the "TempCookingList" field is named for persisting.
        await new PosConfigService().SavePosConfigAsync(configModel, new[] { "TempCookingList" });
        return new SaveTempCookingListResult
        {
            TempCookingList = configModel.TempCookingList
        };
    }

    public async Task<MPosScanCouponPrepareResult> MPosScanCouponPrepare(MPosScanCouponPrepareRequest request)
    {
        CouponContext couponContext = new CouponContext();
        if (request == null || StringExtend.IsNullOrWhiteSpace(request.CouponCode) || request.ConsumptionId <= 0)
        {
            throw new MessageException("参数错误");
        }
        string couponCode = request.CouponCode.Trim();
        // Codes shorter than 15 characters after trimming are rejected before the remote lookup is
        // made.
        if (couponCode.Length < 15)
        {
            throw new MessageException("券码错误");
        }
        couponContext.coupon = await new CouponApi().QueryByNo(couponCode);
        if (couponContext.coupon == null)
        {
            throw new MessageException("券码不存在或无效的券码");
        }
        ConsumptionService consumption = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
        CardDetailVModel cardDetail = consumption.OrderLogic.CardInfo;
        // When a member is logged in, the coupon must belong to that member; the next branch is
        // therefore only the same-member case.
        if (cardDetail != null && couponContext.coupon.MemberId != cardDetail.MemberId)
        {
            throw new MessageException("查询到的票券不属于已登录会员，请退出会员登录再重试");
        }
        if (cardDetail != null && couponContext.coupon.MemberId == cardDetail.MemberId)
        {
            // Coupons are reloaded only when the scanned coupon is not already among the member's
            // coupons. The ids of coupons already used by coupon promos on this consumption are
            // passed to the query.
            if (!consumption.OrderLogic.MemberCoupons.Any(couponContext.IsSameCoupon))
            {
                List<long> promoCouponIds = consumption.OrderLogic.ConsumptionPromos
                    .Where(DelegateCache.Instance.IsCouponPromo)
                    .Select(DelegateCache.Instance.GetPromoCouponId)
                    .ToList();
                List<BaseCouponVModel> memberCoupons = await new CouponApi().QueryCouponList(cardDetail.MemberId, promoCouponIds, bSwitchMemberInfo: true);
                if (!IEnumerableExtend.IsNullOrEmpty(memberCoupons))
                {
                    await consumption.SaveCoupons(memberCoupons);
                }
            }
            return new MPosScanCouponPrepareResult
            {
                Coupon = couponContext.coupon,
                OrderLogic = BuildOrderLogicResult(consumption)
            };
        }
        // This point is reached only when no member card is logged in, so the coupon owner's cards
        // are looked up.
        List<CardVModel> ownerCards = await new MemberApi().GetMemberCardByMemberId(couponContext.coupon.MemberId);
        if (IEnumerableExtend.IsNullOrEmpty(ownerCards))
        {
            throw new MessageException("未找到对应的会员信息");
        }
        // With several cards and none chosen, the card list is returned without logging in; a
        // later call that carries SelectedCardId continues past this point.
        if (ownerCards.Count > 1 && !request.SelectedCardId.HasValue)
        {
            return new MPosScanCouponPrepareResult
            {
                Coupon = couponContext.coupon,
                NeedsCardSelection = true,
                CardList = ownerCards
            };
        }
        // Example: no selection and a single card with CardId 88 gives cardId 88. A selection of 0
        // or less, or a first card with no id, ends at the next check.
        long cardId = request.SelectedCardId ?? ownerCards.FirstOrDefault()?.CardId ?? 0;
        if (cardId <= 0)
        {
            throw new MessageException("未选择会员卡");
        }
        // A selected id must be one of the coupon owner's cards, so a card of another member
        // cannot be logged in this way.
        if (!ownerCards.Any(c => c.CardId == cardId))
        {
            throw new MessageException("所选会员卡不属于该票券的会员");
        }
        cardDetail = await new MemberApi().GetMemberCardById(cardId);
        if (cardDetail == null)
        {
            throw new MessageException("会员卡信息不存在");
        }
        // After the owner's card is logged in, all of the owner's coupons are loaded with an empty
        // id list and saved before the card is processed.
        await consumption.MemberLogin(cardDetail, MemberLoginType.SmallCoupon, bRefreshMemberInfo: false);
        List<BaseCouponVModel> ownerCoupons = await new CouponApi().QueryCouponList(cardDetail.MemberId, new List<long>(), bSwitchMemberInfo: true);
        if (!IEnumerableExtend.IsNullOrEmpty(ownerCoupons))
        {
            await consumption.SaveCoupons(ownerCoupons);
        }
        await ProcessCardAsync(consumption, cardDetail.CardId);
        return new MPosScanCouponPrepareResult
        {
            Coupon = couponContext.coupon,
            OrderLogic = BuildOrderLogicResult(consumption),
            NeedsCardSelection = false
        };
    }

}
