/*
 * Three pre-checks run before an order is submitted, each reading the shopping-cart state held by
 * Service.OrderLogic. The first blocks submission while items still lack mandatory selections. The
 * other two ask Container.RightVerifyPower to authorise discount, reduction or present promotions.
 * Each authorisation has two callbacks: one builds a comma-separated description of the promotion,
 * and one records the verifying account through IAccountService. A false result from the
 * verification methods means the caller should stop.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Database.Models;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Customer;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Tables;
using DALLALIN.RMS.BusinessLogicCommon.LogicModel;
using DALLALIN.RMS.BusinessLogicCommon.MenuLogic.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.ViewModels;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Pages.SharePages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.DAL;

namespace DALLALIN.RMS.POS.Cores
{
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        /// <summary>
        /// 检查购物车中是否存在未选完做法或加料的菜品, 存在时提示并返回true
        /// </summary>
        /// <returns></returns>
        private async Task<bool> CheckIsAcceptAutoPromoConfirmOrder(List<string> groupUniKeys)
        {
            // The return value is inverted compared to the other checks: true means an unfinished
            // item was found and the error dialog was shown.
            var notAcceptItems = Service.OrderLogic.GetNeedMustSelectRequest();
            // A null or empty key list leaves every pending item in scope, so the whole cart is
            // checked.
            if(!groupUniKeys.IsNullOrEmpty())
            {
                notAcceptItems = notAcceptItems.Where(it => groupUniKeys.Contains(it.GroupUnikey)).ToList();
            }
            if(!notAcceptItems.IsNullOrEmpty())
            {
                await Container.AlertDialog.ShowErrorMessage("购物车存在未选完做法或加料的菜品，请选择后下单");
                return true;
            }

            return false;
        }

        /// <summary>
        /// 检查购物车的单号是否需要验证用户权限
        /// </summary>
        /// <param name="orderedItemKeys">已下单项目UniKey</param>
        /// <returns>是否继续操作</returns>
        private async Task<bool> CheckOrderIsReadyOrderedItemKeysAsync(List<string> orderedItemKeys)
        {
            // Soft-deleted lines are excluded so removed items cannot trigger a verification.
            var showItems = Service.OrderLogic.GetShowItems().Where(it => it.ItemState != ItemState.SoftDelete);

            if (!orderedItemKeys.IsNullOrEmpty()) { showItems = showItems.Where(it => orderedItemKeys.Contains(it.UniKey)); }

            // ToHashSet runs the deferred query here, so the key filter is applied once and
            // duplicate group keys collapse into one.
            var submittedGroupFlags = showItems.Select(it => it.GroupUnikey).ToHashSet();

            var allPromos = Service.OrderLogic.ConsumptionPromos;
            // The consumption id is read before any dialog opens, and the recording callbacks use
            // this captured value.
            var consumptionId = Service.OrderLogic.Consumption.Id;
            var discountPromos = allPromos.Where(consumption => consumption.IsDiscount).ToList();
            var reducePromos = allPromos.Where(consumption => consumption.IsReduce).ToList();
            if (!discountPromos.IsNullOrEmpty())
            {
                // Only the AuthId of the first discount promotion is passed, even when several
                // discount promotions exist.
                var lastDiscountAuthId = discountPromos.First().AuthId;
                var isValid = await Container.RightVerifyPower(PosOperateType.Res205_2, lastDiscountAuthId, "", async () =>
                {
                    var result = await GetOrderUnikey(submittedGroupFlags, false);
                    return $",{result.consumptionId},{result.promoObjId},{result.promoName},{result.promoPrice}";
                }, async loginInfo =>
                {
                    var accountService = GetPOSService().GetSqlSugarScope().ResolveType<IAccountService>();
                    return await accountService.RecordVerification(consumptionId, loginInfo.Account.Id.Value, loginInfo.Account.Name, VerificationType.Promotion, ConsumptionOperationType.UseMarketingPlan);
                });

                // A rejected discount verification returns immediately, so the reduction check
                // never runs.
                if (!isValid) { return false; }
            }

            // The reduction check runs only after any discount check has passed, so both may
            // prompt in turn for the same submission.
            if (!reducePromos.IsNullOrEmpty())
            {
                var lastReduceAuthId = reducePromos.First().AuthId;
                var isValid = await Container.RightVerifyPower(PosOperateType.Res205_3, lastReduceAuthId, "", async () =>
                {
                    var result = await GetOrderUnikey(submittedGroupFlags, false);
                    return $",{result.consumptionId},{result.promoObjId},{result.promoName},{result.promoPrice}";
                }, async loginInfo =>
                {
                    var accountService = GetPOSService().GetSqlSugarScope().ResolveType<IAccountService>();
                    return await accountService.RecordVerification(consumptionId, loginInfo.Account.Id.Value, loginInfo.Account.Name, VerificationType.Promotion, ConsumptionOperationType.UseMarketingPlan);
                });

                if (!isValid) { return false; }
            }

            return true;
        }

        /// <summary>
        /// 检查购物车的单号是否需要验证用户权限
        /// </summary>
        /// <param name="orderedItemKeys">已下单项目UniKey</param>
        /// <returns>是否继续操作</returns>
        private async Task<bool> CheckOrderIsPayPriceOrderedItemKeysAsync(List<string> orderedItemKeys)
        {
            // Only present (free-dish) lines whose free state is still Pending need authorisation.
            var presentItems = Service.OrderLogic.GetShowItems().Where(it => it.ItemState != ItemState.SoftDelete).Where(it => it.UsedFreeTypes == FreeDishType.Pending).ToList();

            if (!orderedItemKeys.IsNullOrEmpty()) { presentItems = presentItems.Where(it => orderedItemKeys.Contains(it.UniKey)).ToList(); }

            // With no pending present lines, nothing needs approval and submission continues.
            if (presentItems.IsNullOrEmpty()) { return true; }

            // ToDictionary throws if two lines share a UniKey.
            var presentItemSubmitCounts = presentItems.ToDictionary(it => it.UniKey, it => it.Quantity);

            var allItems = ObjectCopyUtil.DeepCloneByEmit(Service.OrderLogic.OrderItems);

            foreach (var item in allItems.Where(x => presentItemSubmitCounts.ContainsKey(x.UniKey))) { item.FreeType = FreeDishType.NoFree; }

            var consumption = Service.OrderLogic.Consumption;

            var allPromos = Service.OrderLogic.ConsumptionPromos;
            var presentGroupFlags = presentItems.Select(it => it.GroupUnikey).ToHashSet();
            // If no present promotion belongs to the groups of the pending lines, no verification
            // is requested and the method returns true.
            var lastPresentPromo = allPromos.FirstOrDefault(cp => cp.IsPresent && presentGroupFlags.Contains(cp.GroupFlag));
            if (lastPresentPromo is null) { return true; }
            // The promotion object ids are collected from the first matching promotion's group
            // only.
            var presentPromoIds = allPromos.Where(cp => cp.IsPresent && cp.GroupFlag == lastPresentPromo.GroupFlag).Select(it => it.PromoObjId).ToHashSet();
            // This widens the set again to every present promotion with one of those ids, whatever
            // its group, so each one gets a verification record.
            var filteredPresentPromos = allPromos.Where(cp => cp.IsPresent && presentPromoIds.Contains(cp.PromoObjId)).ToList();

            // One authorisation covers all of them, and its result is returned directly as the
            // continue or stop decision.
            return await Container.RightVerifyPower(PosOperateType.Res205_1, lastPresentPromo.AuthId, "", async () =>
            {
                // The description reflects only the first matching promotion, even when several
                // are recorded below.
                return$"{lastPresentPromo.Id},{lastPresentPromo.PromoObjId},{lastPresentPromo.PromoName},{lastPresentPromo.PromoPrice}";
            }, async loginInfo =>
            {
                var accountService = GetPOSService().GetSqlSugarScope().ResolveType<IAccountService>();
                // One PresentProduct verification is written per promotion, and each describes the
                // product name and its original price.
                foreach (var item in filteredPresentPromos)
                {
                    await accountService.RecordVerification(consumption.Id, loginInfo.Account.Id.Value, loginInfo.Account.Name, VerificationType.PresentProduct, ConsumptionOperationType.PresentProduct,
                    $"{item.Info.PresentProductName}个，原价：{item.Info.PresentProductOriginalPrice}");
                }
                // Unlike the discount and reduction callbacks, the individual record results are
                // discarded and an empty string is returned.
                return string.Empty;
            });
        }
    }
}
