/*
 * Changes one order item's price or quantity at the POS: it cancels a manual minimum-amount
 * reduction, applies a manual sale discount or price reduction, sets a weight, or sets a count.
 * Most actions check the operator's right through amwf.Container.RightVerifyPower, save through
 * amwf.Service, then reload the dish list with amwf.RefreshOrderDishes. For manual discounts, the
 * permission callbacks first apply the change to a deep clone of the order logic, so the
 * special-permission checks judge the result without touching the live order. isSuccess is set
 * only at the end of a completed save.
 */
using BootstrapBlazor.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Attributes;
using DALLALIN.RMS.BusinessLogicCommon.Dtos;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.ResultModels;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Enums;
using DALLALIN.RMS.POS.Pages;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// Represents interactive functionality for managing order dishes.
    /// </summary>
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        /// <summary>
        /// Needs the ManualOrderMinAmtReduct right and returns quietly if it is refused. Cancel,
        /// refresh and setting isSuccess run in order inside the loading wrapper, so the flag is
        /// set only when both awaited calls finish without throwing.
        /// </summary>
        public async Task TryChangeManualReduceItem(ShowOrderItemVModel dish)
        {
            var hasPower = await amwf.Container.RightVerifyPower(Role.PosOperateType.ManualOrderMinAmtReduct);
            if (!hasPower)
            {
                return;
            }
            await amwf.Container.InvokeInLoadingWithLoadingTimer(async () =>
            {
                await amwf.Service.CancelManualItemReduce(dish.Id);
                await amwf.RefreshOrderDishes();
                this.isSuccess = true;
            });
        }

        public async Task TryChangeItemManualDiscount(ManualItemDiscountEventArgs ev)
        {
            bool hasPower;
            // A Sale discount is checked under ManualSaleDiscount with the multi-discount check.
            // Any other type is checked under ManualOrderPriceReduct with the reduce check.
            if (ev.Data.Type == ManualItemDiscountParamVModel.DiscountType.Sale)
            {
                hasPower = await amwf.Container.RightVerifyPower(Role.PosOperateType.ManualSaleDiscount, accessPwd: () =>
                {
                    // This callback uses LocalData.AuthStaffId as the authorizer. Both the order
                    // logic and ev.Data are deep-cloned so that stamping and applying the discount
                    // here leave the live order and the event data as they were.
                    var orderLogic = amwf.Service.OrderLogic.DeepClone();
                    //模拟修改操作
                    var data = ObjectCopyUtil.DeepCloneByEmit(ev.Data);
                    data.AuthId = LocalData.AuthStaffId;
                    data.AuthName = DataCache.Instance.GetStaffDisplayNameById(data.AuthId);
                    data.OperatorId = LocalData.CurrentStaffId;
                    data.OperatorName = DataCache.Instance.GetStaffDisplayNameById(data.OperatorId);
                    // After the simulated change, only the promos whose ItemGroupUniFlag is one of
                    // the edited groups and whose code is UserMultiDiscount are passed on for the
                    // multiple-discount check.
                    orderLogic.SetItemManualDiscount(data);
                    //多次折扣
                    return UIHelper.CheckDiscountSpecialPermission(amwf.Container.AlertDialog, orderLogic.Consumption.Id,
                       orderLogic.ConsumptionPromos, orderLogic.ConsumptionPromos.Where(bs =>
                       ev.Data.GroupUniFlags.Contains(bs.ItemGroupUniFlag) &&
                       bs.PromoCode is PromotionCode.UserMultiDiscount).ToList(), LocalData.CurrentUser);
                }, accessPwd2: loginInfo =>
                {
                    var orderLogic = amwf.Service.OrderLogic.DeepClone();
                    //模拟修改操作
                    var data = ObjectCopyUtil.DeepCloneByEmit(ev.Data);
                    // In the credentials path, the authorizer is the staff member who just logged
                    // in, not the stored AuthStaffId, and the check also gets that loginInfo.
                    data.AuthId = loginInfo.StaffId;
                    data.AuthName = DataCache.Instance.GetStaffDisplayNameById(data.AuthId);
                    data.OperatorId = LocalData.CurrentStaffId;
                    data.OperatorName = DataCache.Instance.GetStaffDisplayNameById(data.OperatorId);
                    orderLogic.SetItemManualDiscount(data);
                    //多次折扣
                    return UIHelper.CheckDiscountSpecialPermission(amwf.Container.AlertDialog, orderLogic.Consumption.Id,
                       orderLogic.ConsumptionPromos, orderLogic.ConsumptionPromos.Where(bs =>
                       ev.Data.GroupUniFlags.Contains(bs.ItemGroupUniFlag) &&
                       bs.PromoCode is PromotionCode.UserMultiDiscount).ToList(), loginInfo);
                });
            }
            else
            {
                hasPower = await amwf.Container.RightVerifyPower(Role.PosOperateType.ManualOrderPriceReduct, accessPwd: () =>
                {
                    var orderLogic = amwf.Service.OrderLogic.DeepClone();
                    //模拟修改操作
                    var data = ObjectCopyUtil.DeepCloneByEmit(ev.Data);
                    data.AuthId = LocalData.AuthStaffId;
                    data.AuthName = DataCache.Instance.GetStaffDisplayNameById(data.AuthId);
                    data.OperatorId = LocalData.CurrentStaffId;
                    data.OperatorName = DataCache.Instance.GetStaffDisplayNameById(data.OperatorId);
                    orderLogic.SetItemManualDiscount(data);
                    // Same simulation as the sale branch, but the reduce check gets only the
                    // matching promos coded ItemDiscReducePrice.
                    return UIHelper.CheckReduceSpecialPermission(amwf.Container.AlertDialog, orderLogic.Consumption.Id,
                      orderLogic.ConsumptionPromos, orderLogic.ConsumptionPromos.Where(bs =>
                      ev.Data.GroupUniFlags.Contains(bs.ItemGroupUniFlag) &&
                      bs.PromoCode is PromotionCode.ItemDiscReducePrice).ToList(), LocalData.CurrentUser);
                }, accessPwd2: (loginInfo) =>
                {
                    var orderLogic = amwf.Service.OrderLogic.DeepClone();
                    //模拟修改操作
                    var data = ObjectCopyUtil.DeepCloneByEmit(ev.Data);
                    data.AuthId = loginInfo.StaffId;
                    data.AuthName = DataCache.Instance.GetStaffDisplayNameById(data.AuthId);
                    data.OperatorId = LocalData.CurrentStaffId;
                    data.OperatorName = DataCache.Instance.GetStaffDisplayNameById(data.OperatorId);
                    orderLogic.SetItemManualDiscount(data);
                    return UIHelper.CheckReduceSpecialPermission(amwf.Container.AlertDialog, orderLogic.Consumption.Id,
                      orderLogic.ConsumptionPromos, orderLogic.ConsumptionPromos.Where(bs =>
                      ev.Data.GroupUniFlags.Contains(bs.ItemGroupUniFlag) &&
                      bs.PromoCode is PromotionCode.ItemDiscReducePrice).ToList(), loginInfo);
                });
            }
            if (!hasPower)
            {
                return;
            }
            // val is ev.Data itself, not a copy, so the authorizer and operator fields stamped
            // here stay on the event data that is later saved.
            var val = ev.Data;
            val.AuthId = LocalData.AuthStaffId;
            val.AuthName = DataCache.Instance.GetStaffDisplayNameById(val.AuthId);
            val.OperatorId = LocalData.CurrentStaffId;
            val.OperatorName = DataCache.Instance.GetStaffDisplayNameById(val.OperatorId);
            // A non-empty result means the discount clashes with existing promos. The dialog lists
            // them under UserDiscount as the current code, and any answer other than Yes cancels
            // without saving.
            var conflictMsg = amwf.Service.OrderLogic.CheckManualItemDiscountPromoConflict(val);
            if (!conflictMsg.IsNullOrEmpty())
            {
                var msgRs = await amwf.Container.AlertDialog.ShowDialog<OrderPromoConflictMsgDialog, DialogResult>(
                    new DialogCompOption()
                    {
                        Title = "提醒",
                        Size = Size.Large,
                        ComponentParamters = new Dictionary<string, object>() {
                        {nameof(OrderPromoConflictMsgDialog.CurrentPromoCode),PromotionCode.UserDiscount},
                        {nameof(OrderPromoConflictMsgDialog.ConflictPromos),conflictMsg}
                    }
                    });
                if (msgRs != DialogResult.Yes)
                {
                    return;
                }
            }
            // Saves the discount, closes the dialog that raised the event, then reloads the
            // dishes. If the save throws, the dialog stays open and isSuccess is not set.
            await amwf.Container.InvokeInLoadingWithLoadingTimer(async () =>
            {
                await amwf.Service.SetItemManualDiscount(val);
                await ev.Sender.Close();
                await amwf.RefreshOrderDishes();
                this.isSuccess = true;
            });
        }

        /// <summary>
        /// Passes the item count and order unit count from the weight dialog result to the shared
        /// cart. Unlike the other actions, it neither refreshes the dish list nor checks a right
        /// here.
        /// </summary>
        public async Task ChangeOrderWeight(ShowOrderItemVModel dish, DishWeightDialogResult result)
        {
            await amwf.Service.ChangeSharCartWeight(dish.Id, result.OrderDish.ItemNum, result.OrderDish.OrderUnitNum);
        }

        public async Task ChangeOrderNum(ShowOrderItemVModel dish, decimal inputNum)
        {
            var currntLogic = amwf.Service.OrderLogic;
            // Append limits are checked only when the count goes up. For example, with ItemNum 2,
            // an input of 3 is checked, while 2 or 1 goes straight to the update.
            var isAddItem = inputNum > dish.ItemNum;
            if (isAddItem)
            {
                // SingleOrDefault throws if more than one unit info has this item's id. If none
                // matches, the append check is skipped.
                var orderDish = dish.ItemUnitInfos.SingleOrDefault(bs => bs.Dish.DishId == dish.Item.ItemId);
                if (orderDish != null)
                {
                    //验证是否能继续添加
                    var verifyMsg = currntLogic.VerifyAppendItem(orderDish.OrderUnitType, orderDish.OrderUnit);
                    // A non-empty message means the item can't be added in this unit type and
                    // unit. The message is shown and the count stays unchanged.
                    if (!verifyMsg.IsNullOrEmpty())
                    {
                        await amwf.Container.AlertDialog.Success(verifyMsg);
                        return;
                    }
                }
            }
            //设置要数量需要的数量
            await amwf.Service.SetItemNumInputNum(dish.Id, inputNum, amwf.Service.ZhuhaiCurrent!.CanChangeOrderNum);
            // Reloads the dishes so the list shows the count the service has saved.
            await amwf.RefreshOrderDishes();
        }
    }
}
