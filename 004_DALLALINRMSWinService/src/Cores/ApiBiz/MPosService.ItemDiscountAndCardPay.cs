/*
 * Checks whether a staff member may authorize manual item discounts, coupons, reductions,
 * round-off and presented (free) items on an order. It also tells the POS whether a member card
 * payment needs a password. Most checks follow one pattern. A LoginInfo is built from the staff
 * recorded on the relevant promos through the staff cache, and a ConsumptionService check is asked
 * for a message. A blank message ends the check. Otherwise the check runs again with the current
 * authorized login, and ThrowIfAuthorizationFailed judges that message. Order data is cloned
 * before it is changed, so the live order logic in the service stays unchanged.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Features;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Helpers;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using System.Linq;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// Records the authorized login as the authorizer on the parameters, then applies the
        /// discount to a copy of the order logic only to see which promos it would create.
        /// </summary>
        private async Task ApplyManualItemDiscountAsync(ConsumptionService service, ManualItemDiscountParamVModel param)
        {
            string result;
            LoginInfo authUser = GetAuthorizedLoginInfo();
            param.AuthId = authUser.StaffId;
            param.AuthName = authUser.DisplayName;
            // The copy keeps SetItemManualDiscount from altering the service's order while
            // permission is still unchecked.
            ConsumptionLogic orderLogic = service.OrderLogic.DeepClone();
            orderLogic.SetItemManualDiscount(param);
            // A Discount type maps to ItemManualDiscount and is checked with the discount rule.
            // Every other type maps to ItemManualCoupon and is checked with the reduce rule.
            PromotionCode promoCode = ((param.Type == ManualItemDiscountParamVModel.DiscountType.Discount) ? PromotionCode.ItemManualDiscount : PromotionCode.ItemManualCoupon);
            // If applying the parameters produced no promo with that code, there is nothing to
            // authorize.
            if (orderLogic.ConsumptionPromos.Where((ConsumptionPromoData c) => c.PromoCode == promoCode).ToList().IsNullOrEmpty())
            {
                return;
            }
            // Passes all promos on the copy and the subset with the matching code, so the rule can
            // judge the new promos against the whole order.
            result = ((param.Type == ManualItemDiscountParamVModel.DiscountType.Discount) ? (await ConsumptionService.CheckDiscountSpecialPermission(orderLogic.Consumption.Id, orderLogic.ConsumptionPromos, orderLogic.ConsumptionPromos.Where((ConsumptionPromoData c) => c.PromoCode == promoCode).ToList(), authUser)) : (await ConsumptionService.CheckReduceSpecialPermission(orderLogic.Consumption.Id, orderLogic.ConsumptionPromos, orderLogic.ConsumptionPromos.Where((ConsumptionPromoData c) => c.PromoCode == promoCode).ToList(), authUser)));
            // In this file a blank message is the success result, as the early returns in the
            // other checks show.
            ThrowIfAuthorizationFailed(result);
        }

        /// <summary>
        /// Runs the role check for the operation type first. Then it tries the staff who already
        /// authorized the current promos. If that staff does not pass, it falls back to the current
        /// authorized login.
        /// </summary>
        private async Task CheckPromoSpecialPermissionAsync(List<ConsumptionPromoData> currentPromos, List<ConsumptionPromoData> allPromos, long consumptionId, bool isDiscount)
        {
            PosOperateType operateType = isDiscount ? PosOperateType.ManualDiscount : PosOperateType.ManualReduce;
            CheckRole(operateType, "");
            // FirstOrDefault yields 0 when no promo carries an authorizer, so the cache lookup is
            // skipped.
            long authStaffId = currentPromos.Where((ConsumptionPromoData p) => p.AuthStaffId > 0).Select((ConsumptionPromoData p) => p.AuthStaffId).FirstOrDefault();
            LoginInfo authUser = null;
            if (authStaffId > 0)
            {
                BiStaffInfo staffById = DataCache.Instance.GetStaffById(authStaffId);
                if (staffById != null)
                {
                    authUser = new AccountService().GenerateLoginInfo(staffById);
                }
            }
            // A missing staff id, or an id not found in DataCache, leaves authUser null and goes
            // straight to the fallback.
            if (authUser != null)
            {
                string result = isDiscount
                    ? await ConsumptionService.CheckDiscountSpecialPermission(consumptionId, allPromos, currentPromos, authUser)
                    : await ConsumptionService.CheckReduceSpecialPermission(consumptionId, allPromos, currentPromos, authUser);
                if (result.IsNullOrWhiteSpace())
                {
                    return;
                }
            }
            // A non-blank result from the recorded authorizer is discarded, and the current
            // authorized login must pass instead.
            LoginInfo loginInfo = GetAuthorizedLoginInfo();
            string message = isDiscount
                ? await ConsumptionService.CheckDiscountSpecialPermission(consumptionId, allPromos, currentPromos, loginInfo)
                : await ConsumptionService.CheckReduceSpecialPermission(consumptionId, allPromos, currentPromos, loginInfo);
            ThrowIfAuthorizationFailed(message);
        }

        /// <summary>
        /// A null authUser means the current authorized login is checked.
        /// </summary>
        private async Task CheckManualRoundOffPermissionAsync(decimal roundOffAmount, LoginInfo authUser, long consumptionId)
        {
            if (authUser == null)
            {
                authUser = GetAuthorizedLoginInfo();
            }
            string mesage = await ConsumptionService.CheckManualRoundOffSpecialPermission(consumptionId, roundOffAmount, authUser);
            ThrowIfAuthorizationFailed(mesage);
        }

        /// <summary>
        /// Only submitted rows with a positive SaleQty count as presented items. For example, rows
        /// with quantities 2 and 0 give a single entry.
        /// </summary>
        private async Task ApplyPresentItemsAsync(ConsumptionService service, List<ShowOrderItemVModel> submittedShowItems)
        {
            if (submittedShowItems.IsNullOrEmpty())
            {
                return;
            }
            List<ShowOrderItemVModel> presentShowItems = submittedShowItems.Where((ShowOrderItemVModel s) => s.SaleQty > 0.0m).ToList();
            if (presentShowItems.IsNullOrEmpty())
            {
                return;
            }
            // Keys on ItemId and is matched against OrderItemData.Id below. ToDictionary throws if
            // two presented rows share an ItemId.
            Dictionary<long, decimal> presentItems = presentShowItems.ToDictionary((ShowOrderItemVModel s) => s.ItemId, (ShowOrderItemVModel s) => s.SaleQty);
            // Works on a copy, so the FreeType change below never reaches the live order items.
            List<OrderItemData> items = DALLALIN.RMS.BusinessLogicCommon.ObjectCopyUtil.DeepCloneByEmit<List<OrderItemData>>(service.OrderLogic.OrderItems);
            foreach (OrderItemData item in items.Where((OrderItemData item) => presentItems.ContainsKey(item.Id)))
            {
                // Gives each presented item on the copy the Normal free type before the copy is
                // passed to the permission check.
                item.FreeType = FreeDishType.Normal;
            }
            ConsumptionData consumption = service.OrderLogic.Consumption;
            List<ConsumptionPromoData> consumptionPromos = service.OrderLogic.ConsumptionPromos;
            HashSet<string> presentGroupFlags = presentShowItems.Select((ShowOrderItemVModel s) => s.GroupTag).ToHashSet();
            // Selects promos whose GroupTag matches the GroupTag of any presented row.
            HashSet<long> presentPromoIds = consumptionPromos.Where((ConsumptionPromoData p) => presentGroupFlags.Contains(p.GroupTag)).Select((ConsumptionPromoData p) => p.Id).ToHashSet();
            List<ConsumptionPromoData> allPresentPromos = consumptionPromos.Where((ConsumptionPromoData p) => presentPromoIds.Contains(p.Id)).ToList();
            // Takes the first promo in those groups that records an authorizer. A result of 0
            // means there is none.
            long authStaffId = consumptionPromos.Where((ConsumptionPromoData p) => presentGroupFlags.Contains(p.GroupTag) && p.AuthStaffId > 0).Select((ConsumptionPromoData p) => p.AuthStaffId).FirstOrDefault();
            LoginInfo authUser = null;
            if (authStaffId > 0)
            {
                BiStaffInfo staffById = DataCache.Instance.GetStaffById(authStaffId);
                if (staffById != null)
                {
                    authUser = new AccountService().GenerateLoginInfo(staffById);
                }
            }
            if (authUser != null)
            {
                string result = await ConsumptionService.CheckPresentItemsSpecialPermission(consumption, allPresentPromos, items, presentItems, authUser);
                if (result.IsNullOrWhiteSpace())
                {
                    return;
                }
            }
            // Passing null makes the helper check with the current authorized login.
            await CheckPresentItemsPermissionAsync(consumption, allPresentPromos, items, presentItems, null);
        }

        private async Task CheckPresentItemsPermissionAsync(ConsumptionData consumption, List<ConsumptionPromoData> allPresentPromos, List<OrderItemData> allItems, Dictionary<long, decimal> presentItems, LoginInfo authUser)
        {
            if (authUser == null)
            {
                authUser = GetAuthorizedLoginInfo();
            }
            string result = await ConsumptionService.CheckPresentItemsSpecialPermission(consumption, allPresentPromos, allItems, presentItems, authUser);
            ThrowIfAuthorizationFailed(result);
        }

        /// <summary>
        /// A null request is rejected with a MessageException.
        /// </summary>
        [HttpPost("om.mpos.pay/check-member-card-pay")]
        public async Task<MPosCheckMemberCardPayResult> CheckMemberCardPayAsync(MPosCheckMemberCardPayRequest request)
        {
            if (request == null)
            {
                throw new MessageException("参数错误");
            }
            // Loads the consumption service for the order and context. CardPayNeedCheckPassword
            // returns the main answer and sets two out flags, and all three are copied into the
            // result unchanged.
            bool needCheckPassword = (await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType)).CardPayNeedCheckPassword(request.PayAmount, out bool isFreeCheckAmountPay, out bool forceCheckMemberPwd);
            return new MPosCheckMemberCardPayResult
            {
                NeedCheckPassword = needCheckPassword,
                IsFreeCheckAmountPay = isFreeCheckAmountPay,
                ForceCheckMemberPwd = forceCheckMemberPwd
            };
        }
    }
}
