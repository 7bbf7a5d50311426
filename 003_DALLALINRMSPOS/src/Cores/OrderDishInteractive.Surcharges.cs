/*
 * Handles point-of-sale actions on an order's service fees and the coupons applied to it. Each fee
 * action checks the staff's table-operation right through the container before doing anything. It
 * then runs the matching service call inside the container's loading indicator and finishes with
 * AfterOrderDishInteractive, which clears a member price activity and refreshes the order's
 * dishes. Every method returning ConsumptionLogic hands back Service.OrderLogic whether the action
 * ran or was refused, so callers always receive the current order state.
 */
using BootstrapBlazor.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 开台点菜业务交互接口
    /// </summary>
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        /// <summary>
        /// Adds a service fee plan to a loaded order. The plan must be available on the order's
        /// floor, and the staff must hold the table-operation right.
        /// </summary>
        public async Task<ConsumptionLogic?> SurchargeAddToOrder(long orderId, ServiceFeePlanVModel plan)
        {
            // Looks up the order among those already loaded in the order logic by its id.
            var order = Service.OrderLogic.Orders.FirstOrDefault(x => x.Order.Id == orderId);

            // A plan counts as available only if its id appears among the plans returned for the
            // order's floor, called with a second argument of 0. Any other plan is rejected with
            // an error dialog.
            if (!DataCache.GetServiceFeePlans(order.Order.FloorId, 0).Any(x => x.ServiceFeePlan.Id == plan.ServiceFeePlan.Id))
            {
                await Container.AlertDialog.ShowErrorMessage($"服务费【{plan.ServiceFeePlan.PlanName}】不可用");

                return Service.OrderLogic;
            }

            // The right check runs after the availability check, so an unavailable plan shows its
            // error even to staff who lack the right.
            if (!await Container.RightVerifyPower(PosOperateType.OpTable))
            {
                return Service.OrderLogic;
            }

            await ((BaseComponent)Container).InvokeInLoadingWithLoadingTimer(async () =>
            {
                // The fee is created first, and the refresh runs afterwards so the shown dishes
                // and amounts include the new fee.
                await Service.CreateOrderServiceFee(orderId, plan);

                await AfterOrderDishInteractive();
            });

            return Service.OrderLogic;
        }

        public async Task<ConsumptionLogic?> SurchargeRemoveFromOrder(long feeId)
        {
            if (!await Container.RightVerifyPower(PosOperateType.OpTable))
            {
                return Service.OrderLogic;
            }

            await ((BaseComponent)Container).InvokeInLoadingWithLoadingTimer(async () =>
            {
                await Service.RemoveOrderServiceFee(feeId);

                await AfterOrderDishInteractive();
            });

            return Service.OrderLogic;
        }

        /// <summary>
        /// Changes the time status of a single fee. The id is wrapped in a one-element collection
        /// because the service call accepts several fees at once.
        /// </summary>
        public async Task<ConsumptionLogic?> SurchargeTimeStatusChange(long feeId, ServiceFeeTimeStatus status)
        {
            if (!await Container.RightVerifyPower(PosOperateType.OpTable))
            {
                return Service.OrderLogic;
            }

            await ((BaseComponent)Container).InvokeInLoadingWithLoadingTimer(async () =>
            {
                await Service.ChangeTimeServiceFeeStatus([feeId], status);

                await AfterOrderDishInteractive();
            });

            return Service.OrderLogic;
        }

        /// <summary>
        /// Asks for a pause duration in minutes through a number-input dialog, then applies it to a
        /// timed fee.
        /// </summary>
        public async Task<ConsumptionLogic?> EditSurchargeDuration(long feeId)
        {
            if (!await Container.RightVerifyPower(PosOperateType.OpTable))
            {
                return Service.OrderLogic;
            }

            var option = new DialogCompOption()
            {
                Title = "",
                FullScreen = false,
                Size = BootstrapBlazor.Components.Size.ExtraLarge,
                ComponentParamters = new Dictionary<string, object?>()
                {
                    [nameof(InputIntNumDialog.Title)] = "修改暂停时长",
                    [nameof(InputIntNumDialog.InputLabel)] = $"暂停时长(分钟)",
                }
            };

            var stopDuration = await Container.AlertDialog.ShowDialog<InputIntNumDialog, int>(option);

            // Only a positive number of minutes is applied. A dialog result of 0 or less leaves
            // the fee untouched and skips the refresh.
            if (stopDuration > 0)
            {
                await ((BaseComponent)Container).InvokeInLoadingWithLoadingTimer(async () =>
                {
                    await Service.TimerServiceStopDuration(feeId, stopDuration);

                    await AfterOrderDishInteractive();
                });
            }

            return Service.OrderLogic;
        }

        public async Task<ConsumptionLogic?> ChangeServiceFee(long feeId, ChangeServiceFeeParamVModel param)
        {
            if (!await Container.RightVerifyPower(PosOperateType.OpTable))
            {
                return Service.OrderLogic;
            }

            // Stamps the operating staff and the authorising staff from local session data onto
            // the parameters before they are sent. Any values the caller set in these fields are
            // overwritten.
            param.OperatorName = LocalData.CurrentStaffName;
            param.OperatorId = LocalData.CurrentStaffId;
            param.AuthId = LocalData.AuthStaffId;
            param.AuthName = LocalData.AuthStaffName;

            await ((BaseComponent)Container).InvokeInLoadingWithLoadingTimer(async () =>
            {
                await Service.ChangeServieFeeOriginAmount(feeId, param);

                await AfterOrderDishInteractive();
            });

            return Service.OrderLogic;
        }

        public async Task<ConsumptionLogic?> ChangeServiceFeeBeginTime(long feeId, DateTime beginTime)
        {
            if (!await Container.RightVerifyPower(PosOperateType.OpTable))
            {
                return Service.OrderLogic;
            }

            await ((BaseComponent)Container).InvokeInLoadingWithLoadingTimer(async () =>
            {
                await Service.ChangeServieFeeBeginTime(feeId, beginTime);

                await AfterOrderDishInteractive();
            });

            return Service.OrderLogic;
        }

        /// <summary>
        /// AfterOrderDishInteractive
        /// </summary>
        /// <returns></returns>
        public async Task AfterOrderDishInteractive()
        {
            // 清除回现使用情况下的会员价
            await Service.ClearMemberPriceActivity();

            // The refresh runs after the member price activity is cleared, so the reloaded dishes
            // no longer carry that price.
            await RefreshOrderDishes();
        }

        /// <summary>
        /// AfterAdditionDishes
        /// </summary>
        /// <returns></returns>
        public async Task AfterAdditionDishes()
        {
            // 清除会员时价卡使用情况下的会员价
            await Service.ClearMemberDayActivity();

            // Uses the same refresh order as AfterOrderDishInteractive, but clears the member day
            // activity instead of the member price activity.
            await RefreshOrderDishes();
        }

        /// <summary>
        /// Replaces the order's member coupons and writes the order. Unlike the fee actions, it
        /// performs no right check and no dish refresh.
        /// </summary>
        public async Task<ConsumptionLogic?> RightApplyCoupons(List<BaseCouponVModel> coupons)
        {
            // The coupons are assigned before the write so the write includes them.
            Service.OrderLogic.MemberCoupons = coupons;

            await ((BaseComponent)Container).InvokeInLoadingWithLoadingTimer(async () =>
            {
                await Service.WriteOrder();
            });

            return Service.OrderLogic;
        }
    }
}
