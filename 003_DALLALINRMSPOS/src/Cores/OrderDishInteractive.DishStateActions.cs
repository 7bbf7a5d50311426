/// 注意。 交互方法 SetXX

using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.Interface;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessResult;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.YcwConsumptions;
using DALLALIN.RMS.Common.Capability;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.ViewModels.AiSearch;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components.Dialogs;
using DALLALIN.RMS.POS.Components.Dialogs.ChangeDish;
using DALLALIN.RMS.POS.Components.Dialogs.TableConsumption;
using DALLALIN.RMS.POS.Cores.FastOperations.OrderOrConsumptAi;
using DALLALIN.RMS.POS.Models;
using DALLALIN.RMS.POS.Models.Stock;
using DALLALIN.RMS.POS.Pages.FrontDesks.MergeOrder;
using DALLALIN.RMS.POS.Pages.Operate.OrderOpr;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.Print.VModels;
using static DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon.ConsumptionCouponLogic;
using DALLALIN.RMS.POS.Pages.Customer;

using Place = DALLALIN.RMS.BusinessLogicCommon.Models.Contexts.Place;
using Consumption = DALLALIN.RMS.Models.Consumption;

namespace DALLALIN.RMS.POS.Cores;


public sealed partial class OrderDishInteractive:BaseOrderDishInteractive,IAsyncDisposable
{
    /// <summary>
    /// 赠送菜 SetPresentMemberDish
    /// </summary>
    public async Task<ConsumptionLogic> SetGiftDish(OrderDishData dish, bool isVip)
    {
        // After the container marks the dish as a gift, the service, member card and fees are
        // refreshed for the consumption's client card code. This lets the returned logic reflect
        // the gift.
        await Container.SetGiftDish(dish, isVip);
        await RefreshServiceAndMemberCardAndOrderFees(Container.Service.OrderLogic.Consumption.ClientCardCode);
        var logic = Container.Service.OrderLogic;
        return logic;
    }

    public async Task UseCoupons(List<UseCouponParamVModel> coupons)
    {
        // Everything inside runs under the container's loading wrapper, including the confirmation
        // dialog.
        await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            try
            {
                // This is a trial run whose result is shown to the user for confirmation. The
                // coupons are only actually applied by the second call below.
                var testResult = await Service.TestUseCoupons(coupons);
                // 取消或确定
                var ok = await Container.ConfirmCouponResult(testResult);
                // If the user cancels, the method returns without applying anything.
                if (!ok)
                {
                    // 取消请求
                    return;
                }
                // 重新发送请求，才使用卡券
                await Service.UseCoupons(coupons);

            }
            catch (Exception ex)
            {
                // Errors are shown as a message and logged but not rethrown. A caller therefore
                // cannot tell a failure apart from a cancellation or a success.
                Container.MessageServices.MessageError(ex.Message);
                LogService.Error($"使用卡券异常:{ex}");
            }
        });

    }
    public async Task<ConsumptionLogic> PaymentSetPresent(List<OrderDishData> dishs,OrderSharePlateData sharePlate=null) {

        // Only the dish ids (CaiPinId) are sent, and sharePlate may be null. Unlike SetGiftDish,
        // no refresh follows.
        await Container.PaymentSetPresent(dishs.Select(c=>c.CaiPinId).ToList(), sharePlate);
        var logic = Container.Service.OrderLogic;
        return logic;
    }
    public async Task<ConsumptionLogic> SetPresentMemberDish(OrderDishData dish, MemberCardDetailInfo memberCardDetailInfo) {


        var result=  await Container.SetPresentMemberDish(dish,memberCardDetailInfo);
        // A refresh happens only when the container reports that one is needed. Otherwise the
        // logic is returned as it is.
        if (result.IsRefresh)
        {
            await RefreshServiceAndMemberCardAndOrderFees(Container.Service.OrderLogic.Consumption.ClientCardCode);

        }
        var logic = Container.Service.OrderLogic;
        return logic; 
    }

    public async Task<ConsumptionLogic> CallItem(OrderDishData dish)
    {
        // This and the next two methods only delegate to the container and return the current
        // logic, with no refresh.
        await Container.CallItem(dish);
        var logic = Container.Service.OrderLogic;
        return logic;
    }

    public async Task<ConsumptionLogic> ResetDishOrderState(OrderDishData dish)
    {
        await Container.ResetDishOrderState(dish);
        var logic = Container.Service.OrderLogic;
        return logic;
    }

    public async Task<ConsumptionLogic> OrderCancelCallItem(OrderDishData dish)
    {
        await Container.OrderCancelCallItem(dish);
        var logic = Container.Service.OrderLogic;
        return logic;
    }
    /// <summary>
    /// 付款重算
    /// </summary>
    public async Task<ObligationRecalculationPackageVMode> ObligationRecalculationPackage()
    {
        // The container recalculates against the current OrderLogic and returns the package that
        // is later enriched and handed back.
        var pack= await Container.ObligationRecalculationPackage(Service.OrderLogic);

        var logic = Container.Service.OrderLogic;
        // Previous is a list copy of the order fees, read after the recalculation call has
        // returned. Each entry uses the same OrderFeeData for both Origin and Now. Total.Now is
        // taken from the last FeeResult entry, so an empty FeeResult makes Last() throw
        // InvalidOperationException.
        var feePack = new FeeRecalculationPackage
        {
            Previous = logic.Logic.OrderFees.ToList(),
            List = pack.FeeResult.Select(x => new FeeRecalculation
            {
                Origin = x.OrderFeeData,
                Now = x.OrderFeeData
            }).ToList(),

            Total = new FeeProgress
            {
                Previous = logic.Logic.OrderFees.ToList(),
                Now = pack.FeeResult.Last().OrderFeeData
            }
        };
        // The fee comparison is attached to the container's package, and that same package object
        // is returned.
        pack.FeeRecalculationPackage = feePack;
        return pack;
    }

    public async Task<ConsumptionLogic> SetServePrintDish(OrderDishData dish)
    {
        // Delegates the serve-print state change and returns the logic without a refresh.
        await Container.SetServePrintDish(dish);
        var logic = Container.Service.OrderLogic;
        return logic;
    }


    #region 刷新订单信息

    /// <summary>
    /// 刷新订单、会员信息和费用
    /// 服务费减免立刻刷新
    /// 优惠券组件
    /// </summary>
    /// <param name="isRefreshServiceConsumption">是否刷新单据，贵宾厅减免时需要修改服务费，此时需要刷新单据</param>
    /// <returns></returns>
    public async Task<ConsumptionLogic> RefreshServiceAndMemberCardAndOrderFees(string memberCardCode,bool isRefreshServiceConsumption=true)
    {

        // The arguments are passed to the service in the reverse order, with the flag first and
        // the card code second. The default value true refreshes the consumption as well.
        var logic=await Service.RefreshServiceAndMemberCard(isRefreshServiceConsumption, memberCardCode);
        return logic;
    }
    #endregion
}
