/*
 * Each handler here applies a dialog's result to the current order through Service, then reloads
 * the dishes with RefreshOrderDishes; all but the group-order handler also set isSuccess to true.
 * The three check methods each take one promotion mode (present, discounted or reduced price) and
 * keep the promotions whose ItemGroupUniFlag is in the given set and whose AuthId is positive.
 * From the last of these they look up the authorizing staff in DataCache, build login info with
 * AccountService, and pass it to a UIHelper check that can show Container.AlertDialog. They return
 * that helper's string, or an empty string when no promotion, staff or login info is found.
 */
using Flurl.Http;
using HF_ReaderLib;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Pages.Restaurant;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.Snack;
using DALLALIN.RMS.POS.Shared;
using DALLALIN.RMS.Print;
using SqlSugar;

namespace DALLALIN.RMS.POS.Cores;

public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    /// <summary>
    /// 修改前厅点单提交商品的营销员
    /// </summary>
    private async Task OnPosSubmitOrderDishStaffChangedInternal(ChangeItemCommissionStaffDialogResult staff)
    {
        // Only the Ids of the entries in the items field are sent, so items must already hold the
        // submitted dishes being changed.
        await Service.ChangeOrderedDishCommissionStaff(staff.SelectWaiter, items.Select(p => p.Id).ToList());
        // The reload comes after the service call so the dish list shows the new commission staff.
        await RefreshOrderDishes();
        isSuccess = true;
    }

    /// <summary>
    /// 修改前厅点单购物车商品的营销员
    /// </summary>
    private async Task OnPosShopCartCommissionStaffChangedInternal(ChangeItemCommissionStaffDialogResult staff)
    {
        // No item list is passed here; the service works on the shopping cart as a whole.
        await Service.ChangeShopCartCommissionStaff(staff.SelectWaiter);
        await RefreshOrderDishes();
        isSuccess = true;
    }

    /// <summary>
    /// 快餐设置或者取消取号
    /// </summary>
    private async Task OnSetConsumptionTakeNoInternal(InputBrandNoDialogResult result)
    {
        // A null or whitespace brand number removes the take number; otherwise the
        // OrderMultipleNumber setting picks the type. For example, "A5" with that setting off
        // gives Normal, and "  " gives Remove.
        await Service.ChangeSnackTakeNo(result.BrandNo, string.IsNullOrWhiteSpace(result.BrandNo) ? SnackBrandNoType.Remove : DataCache.Instance.OnlineConfig.OrderMultipleNumber ? SnackBrandNoType.MultipleNumber : SnackBrandNoType.Normal);
        await RefreshOrderDishes();
        isSuccess = true;
    }

    /// <summary>
    /// 快餐选择取号桌台
    /// </summary>
    private async Task OnSetConsumptionTakeTableInternal(SelectTableForBrandNoDialogResult table)
    {
        // The table chosen in the dialog is passed on as it is.
        await Service.ChangeSnackTable(table.SelectedTable);
        await RefreshOrderDishes();
        isSuccess = true;
    }

    /// <summary>
    /// 修改快餐用餐人数
    /// </summary>
    private async Task OnChangeSnackPeopleNumInternal(int peopleNum)
    {
        // peopleNum goes to the service unchanged, with no range check here.
        await Service.SnackChangePeopleNum(peopleNum);
        await RefreshOrderDishes();
        isSuccess = true;
    }

    /// <summary>
    /// 群索点单时修改订单的用餐分类
    /// </summary>
    private async Task OnSetGroupOrderRangeClassInternal(SelectGroupOrderDishTablesResult result)
    {
        // Unlike the other handlers, this one does not set isSuccess.
        await Service.SetGroupSaveOrderDishRange(result.OrderIds);
        await RefreshOrderDishes();
    }

    /// <summary>
    /// 检查特定优惠方案（赠送/折扣类）所关联商品中是否有被营销员修改过的情况。
    /// </summary>
    private async Task<string> CheckOrderInfoPromoSpecialPermission(List<string> orderedItemKeys, Dictionary<long, decimal> presentItems, ConsumptionData consumption, List<ConsumptionPromoData> filteredPresentPromos, List<OrderItemData> allItems, HashSet<string> presentGroupFlags, HashSet<long> presentPromoIds)
    {
        // LastOrDefault takes the last match in list order. For example, if present promotions
        // with AuthId 7 and then 9 both match, staff 9 is checked. An AuthId of 0 or less excludes
        // a promotion.
        var lastPresentPromo = filteredPresentPromos.LastOrDefault(bs => (PromoModeEnum)bs.PromoCode == PromoModeEnum.PresentPromo && presentGroupFlags.Contains(bs.ItemGroupUniFlag) && bs.AuthId > 0);
        if (lastPresentPromo != null)
        {
            var authId = lastPresentPromo.AuthId;
            var authStaff = DataCache.Instance.GetStaffById(authId);
            if (authStaff != null)
            {
                var loginBi = new AccountService().GenerateLoginInfo(authStaff);
                if (loginBi != null)
                {
                    // The whole filtered list is passed, not only the last promotion, along with
                    // the present item amounts.
                    return await UIHelper.CheckPresentItemsSpecialPermission(Container.AlertDialog, consumption, filteredPresentPromos, allItems, presentItems, loginBi);
                }
            }
        }
        // An empty string means no authorization check was run.
        return string.Empty;
    }

    /// <summary>
    /// 检查特定优惠方案（折扣/整单折扣类）所关联商品中是否有被营销员修改过的情况。
    /// </summary>

    private async Task<string> CheckOrderInfoPromoDiscountSpecialPermission(List<string> orderedItemKeys, ConsumptionData consumption, List<OrderItemData> allOrderItems, List<ConsumptionPromoData> allPromos, HashSet<string> submittedGroupFlags, HashSet<long> presentPromoIds, long consumptionId)
    {
        // Only discounted promotions in the submitted groups that carry an authorizer are kept;
        // their order decides which staff member authorizes.
        var discountPromos = allPromos.Where(bs => (PromoModeEnum)bs.PromoCode == PromoModeEnum.Discounted && submittedGroupFlags.Contains(bs.ItemGroupUniFlag) && bs.AuthId > 0).ToList();
        // 最后一笔折扣商品所关联营销员进行授权
        var lastDiscountFlag = discountPromos.LastOrDefault();
        if (lastDiscountFlag != null)
        {
            var lastDiscountAuthId = lastDiscountFlag.AuthId;
            var lastDiscountAuthStaff = DataCache.Instance.GetStaffById(lastDiscountAuthId);
            if (lastDiscountAuthStaff != null)
            {
                var loginBi = new AccountService().GenerateLoginInfo(lastDiscountAuthStaff);
                if (loginBi != null)
                {
                    // Both the full promotion list and the filtered discounted ones are passed,
                    // along with the consumption id.
                    return await UIHelper.CheckDiscountSpecialPermission(Container.AlertDialog, consumptionId, allPromos, discountPromos, loginBi);
                }

            }
        }
        return string.Empty;
    }

    /// <summary>
    /// 检查特定优惠方案（减价类）所关联商品中是否有被营销员修改过的情况。
    /// </summary>
    private async Task<string> CheckOrderInfoPromoReduceSpecialPermission(List<string> orderedItemKeys, ConsumptionData consumption, List<OrderItemData> allOrderItems, List<ConsumptionPromoData> allPromos, HashSet<string> submittedGroupFlags, HashSet<long> presentPromoIds, long consumptionId)
    {

        var reducePromos = allPromos.Where(p => (PromoModeEnum)p.PromoCode == PromoModeEnum.ReducedPrice && submittedGroupFlags.Contains(p.ItemGroupUniFlag) && p.AuthId > 0).ToList();
        // The pattern match handles an empty reducePromos list: the block is skipped and an empty
        // string is returned.
        if (reducePromos.LastOrDefault() is { } lastReducePromo)
        {
            var lastReduceAuthId = lastReducePromo.AuthId;
            var lastReduceAuthStaff = DataCache.Instance.GetStaffById(lastReduceAuthId);
            if (lastReduceAuthStaff != null)
            {
                var loginBi = new AccountService().GenerateLoginInfo(lastReduceAuthStaff);
                if (loginBi != null)
                {
                    // The reduced-price promotions are checked with the login info of the last
                    // one's authorizer.
                    return await UIHelper.CheckReduceSpecialPermission(Container.AlertDialog, consumptionId, allPromos, reducePromos, loginBi);
                }
            }
        }
        return string.Empty;
    }
}
