/*
 * Applies changes from mobile POS requests to an order and returns a result built from the updated
 * order. Each public method first gets a ConsumptionService, either the terminal's default snack
 * order or one found by consumption id and context type. It passes the change to that service and
 * returns BuildOrderLogicResult for that same service. The three methods that look an order up by
 * id call FlushPending after the change, except when the context type is 美团. AutoApplyPromos hands
 * the order's existing 满减优惠 and 单品折扣 promotions to ChangePromotionsAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.MPos;
using Newtonsoft.Json;
using Task = System.Threading.Tasks.Task;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

public partial class MPosService : BaseWebApiServiceFacade
{
    public async Task<OrderLogicResult> ChangeSnackTable(ChangeSnackTableRequest request)
    {
        ConsumptionService consumptionService = await GetDefaultConsumptionServiceAsync();
        // Snack operations work only on the terminal's default order, so when there is none the
        // request fails with a MessageException.
        if (consumptionService is null)
        {
            throw new MessageException("当前终端未找到快餐订单");
        }

        BiDiningTableInfo biDiningTable = null;
        // An id of zero or below leaves the table null, and ChangeSnackTable then receives that
        // null.
        if (request.DiningTableId > 0)
        {
            biDiningTable = DataCache.Instance.GetTableById(request.DiningTableId);
        }

        await consumptionService.ChangeSnackTable(biDiningTable);

        return BuildOrderLogicResult(consumptionService);
    }

    public async Task<OrderLogicResult> ChangeSnackTakeNo(ChangeSnackTakeNoRequest request)
    {
        ConsumptionService consumptionService = await GetDefaultConsumptionServiceAsync();
        if (consumptionService is null)
        {
            throw new MessageException("当前终端未找到快餐订单");
        }

        // The request's raw number is cast directly to SnackBrandNoType before it is passed on.
        var brandNoType = (SnackBrandNoType)request.BrandNoType;
        await consumptionService.ChangeSnackTakeNo(request.BrandNo, brandNoType);

        return BuildOrderLogicResult(consumptionService);
    }

    public async Task<OrderLogicResult> ChangeCommissionStaff(ChangeCommissionStaffRequest request)
    {
        if (request == null)
        {
            throw new MessageException("参数错误");
        }

        // The permission check runs before the order is loaded, so a caller without the 成功反结账
        // operation fails before anything changes.
        CheckRole(Role.PosOperateType.成功反结账, "");

        var consumptionService = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
        // A StaffId of zero or below passes null staff to ChangeShopCartCommissionStaff.
        var staffInfo = request.StaffId > 0 ? DataCache.Instance.GetStaffById(request.StaffId) : null;

        await consumptionService.ChangeShopCartCommissionStaff(staffInfo);

        // Pending changes are flushed for every context type other than 美团.
        if (request.OrderContextType != MPosOrderContextType.美团) await FlushPending();

        return BuildOrderLogicResult(consumptionService);
    }

    public async Task<OrderLogicResult> ChangeOrderInfo(ChangeOrderInfoRequest request)
    {
        if (request == null)
        {
            throw new MessageException("参数错误");
        }

        var consumptionService = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);

        await consumptionService.StandartChangeOrderInfo(request);

        if (request.OrderContextType != MPosOrderContextType.美团) await FlushPending();

        return BuildOrderLogicResult(consumptionService);
    }

    public async Task<OrderLogicResult> ChangeShopCartItemNum(ChangeShopCartItemNumRequest request)
    {
        // GroupUniFlag picks the cart group whose count changes, so a null request or a blank flag
        // is rejected before any lookup.
        if (request == null || request.GroupUniFlag.IsNullOrWhiteSpace())
        {
            throw new MessageException("参数错误");
        }

        var consumptionService = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);

        await consumptionService.ChangeShopCartItemNum(request.GroupUniFlag, request.ChangeNum);

        if (request.OrderContextType != MPosOrderContextType.美团) await FlushPending();

        return BuildOrderLogicResult(consumptionService);
    }

    async Task AutoApplyPromos(ConsumptionService service, List<ShowOrderItemVModel> submittedShowItems)
    {
        // Null or empty submitted items skip all promotion work.
        if (submittedShowItems.IsNullOrEmpty()) return;

        var submittedGroupFlags = submittedShowItems.Select(item => item.GroupUniFlag).ToHashSet();

        var consumptionId = service.OrderLogic.Consumption.Id;
        var consumptionPromos = service.OrderLogic.ConsumptionPromos;

        var fullReducePromos = consumptionPromos.Where(p => p.PromoCode == PromotionCode.满减优惠).ToList();

        var manualItemDiscPromos =
            consumptionPromos.Where(p => p.PromoCode == PromotionCode.单品折扣).ToList();

        // Returns early when the order has neither kind of promotion.
        if (fullReducePromos.IsNullOrEmpty() && manualItemDiscPromos.IsNullOrEmpty()) return;

        // Full-reduction promotions go through before item discounts. Each call receives the
        // order's full promotion list together with the subset for its own code.
        if (!fullReducePromos.IsNullOrEmpty())
        {
            await ChangePromotionsAsync(consumptionId, consumptionPromos, fullReducePromos,
                PromotionCode.满减优惠, true);
        }

        if (!manualItemDiscPromos.IsNullOrEmpty())
        {
            await ChangePromotionsAsync(consumptionId, consumptionPromos,
                manualItemDiscPromos, PromotionCode.单品折扣, false);
        }
    }
}
