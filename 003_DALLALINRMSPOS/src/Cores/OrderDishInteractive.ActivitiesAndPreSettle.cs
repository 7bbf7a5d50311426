/*
 * Handlers for order-screen actions: applying member activities and coupons, changing order info,
 * reprinting kitchen bills and pre-settling. Each handler awaits one Service call and then
 * RefreshOrderDishes, so the shown order is reloaded only after the change is done. Some also show
 * a success message, requery table data or refresh member card info. An exception from the Service
 * call stops the handler before any later step runs.
 */
using BootstrapBlazor.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.POS.Pages.SharePages;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Cores;

public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    /// <summary>
    /// The activity is chosen by id and applied through Service, and the order is reloaded so its
    /// dishes reflect it.
    /// </summary>
    public async Task SetActivityMemberDayMannual(long activityId)
    {
        await Service.ManualUseMemberDayActivity(activityId);
        await RefreshOrderDishes();
    }
    public async Task SetActivityMemberPriceMannual(long activityId)
    {
        await Service.ManualUseMemberPriceActivity(activityId);
        await RefreshOrderDishes();
    }

    /// <summary>
    /// The coupons are saved and the order refreshed before OrderLogic is read, so the returned
    /// ConsumptionLogic reflects these coupons.
    /// </summary>
    public async Task<ConsumptionLogic> CalcuteOrderDiscount(List<BaseCouponVModel> coupons)
    {
        await Service.SaveCoupons(coupons);
        await RefreshOrderDishes();
        return Service.OrderLogic.DeepClone();
    }
    public async Task ConfirmChangeOrder(ChangeOrderVModel result)
    {
        // OrderId comes from the currently selected order, so SelectedOrder must be set; the other
        // fields come straight from the dialog result.
        await Service.StandartChangeOrderInfo(new StandartChangeOrderInfoParamVModel()
        {
            BanquetTypeId = result.BanquetTypeId,
            BanquetNum = result.BanquetNum,
            BanquetTypeName = result.BanquetTypeName,
            BusinessTimespanId = result.BusinessTimespanId,
            PeopleNum = result.PeopleNum,
            TableCardNo = result.TableCardNo,
            TableRemark = result.TableRemark,
            TableRemarkExtra = result.TableRemarkExtra,
            WaiterId = result.WaiterId,
            OrderId = Service.OrderLogic.SelectedOrder.Order.Id,
            IsBanquet = result.IsBanquet
        });

        await Container.AlertDialog.ShowInfoMessage("修改成功");

        // The order dishes, the table order data and then the table refresh message are updated in
        // this order after a change.
        await RefreshOrderDishes();
        //表格刷新
        await TableOrderDataManager.ManaulQuery();
        LocalData.LocalMessage.SendTableRefreshMsg();
    }

    public async Task RepairPrintKitBillAllAsync((bool IsEntire, bool IsByType)? result, List<ShowOrderItemVModel> selectItems)
    {
        // result must be non-null: .Value throws InvalidOperationException when no print option
        // was chosen. Only the selected items' GroupUniFlag values are sent for reprinting.
        await Service.RepairPrintKitBill(selectItems.Select(a => a.GroupUniFlag).ToList(), result.Value.IsByType, result.Value.IsEntire);

        await Container.AlertDialog.ShowInfoMessage("补打成功");
        await RefreshOrderDishes();
    }

    public async Task OrderSettlePreSettleAsync(bool isPreSettle)
    {
        // The same OrderPreSettle call is made whether pre-settling or undoing it; isPreSettle
        // only picks the message text.
        await Service.OrderPreSettle(new OrderPreSettleParam()
        {
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName
        });

        await Container.AlertDialog.ShowInfoMessage(isPreSettle ? "预结成功" : "撤销预结成功");

        await RefreshOrderDishes();
    }

    public async Task UseCouponsAsync(List<UseCouponParamVModel> coupons, UseCouponDialog sender)
    {
        await Service.UseCoupons(coupons);
        await RefreshOrderDishes();
        // The dialog is closed only after the coupons are used and the order is refreshed, so it
        // stays open if either step throws.
        await sender.Close();
        await RefreshMemberCardDetailInfo();
    }
}
