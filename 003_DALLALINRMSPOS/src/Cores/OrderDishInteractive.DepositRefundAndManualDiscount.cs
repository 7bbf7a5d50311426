/*
 * Handles two order-screen actions on the dish interaction class: refunding the current
 * consumption's deposits, and applying a manual whole-order discount or reduction. The refund path
 * turns each unarchived deposit with a positive amount in Service.OrderLogic into a refund
 * parameter and sends the batch through Service. It then reloads the dish list and reports the
 * first error message found in the result list the caller passed in. The discount path first
 * verifies a right by trial-applying the discount to deep clones of the order logic. It then asks
 * for confirmation if the discount conflicts with existing promotions, and only then applies it to
 * the live order inside a loading overlay. Both paths set the shared isSuccess flag and call
 * RefreshOrderDishes so the screen shows the new order state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entity.Sys;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages;
using DALLALIN.RMS.POS.Pages.SharePages;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 已下单菜品的交互逻辑
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    /// <summary>
    /// Flag shared by both methods here: each sets it to true once its service call has completed,
    /// and neither method sets it back to false.
    /// </summary>
    private bool isSuccess;

    /// <summary>
    /// 传入退还订金参数并呼叫服务退订金调账<br />
    /// 成功不会有任何弹出窗口，失败则会提示失败原因
    /// </summary>
    /// <param name="result">退订金结果</param>
    private async Task ConsumptionDepositFullRefundAsync(List<DepositRefundResponseModel> result)
    {
        // Only deposits not marked archived and with Amount above zero are refunded; the Archived
        // test lets through every value other than true. For example, deposits of 100 (active), 0
        // (active) and 50 (archived) yield a single refund entry of 100, and if none qualify an
        // empty list is still passed on. Every other field is copied across unchanged, except
        // FeatureInfo, where a null value becomes the empty JSON object text "{}".
        var inp1 = Service.OrderLogic.ConsumptionDeposits
                          .Where(s =>  s.Archived != true && s.Amount > 0)
                          .Select(deposit => new DepositFullRefundParamVModel
                                             {
                                                 SaleTypeGroupId    = deposit.SaleTypeGroupId,
                                                 ConsumptionId      = deposit.ConsumptionId,
                                                 DepositType        = deposit.DepositType,
                                                 TableCode          = deposit.TableCode,
                                                 DepositAmount      = deposit.Amount,
                                                 CustomerId         = deposit.CustomerId,
                                                 CustomerName       = deposit.CustomerName,
                                                 CustomerPhone      = deposit.CustomerPhone,
                                                 CustomerGender     = deposit.CustomerGender,
                                                 FeatureInfo        = deposit.FeatureInfo ?? "{}",
                                                 BusinessJson       = deposit.BusinessJson,
                                                 PaymentMethod      = deposit.PaymentMethod,
                                                 ChangeAmount       = deposit.ChangeAmount,
                                                 OriginNo           = deposit.OriginNo,
                                                 WorkShift          = deposit.WorkShift,
                                                 BusinessDate       = deposit.BusinessDate,
                                                 StaffId            = deposit.StaffId,
                                                 StaffName          = deposit.StaffName,
                                                 BookingSource      = deposit.BookingSource,
                                                 BookingId          = deposit.BookingId,
                                                 DepositId          = deposit.DepositId,
                                                 Source             = deposit.Source,
                                                 OtherConsumptionNo = deposit.OtherConsumptionNo,
                                                 DepositSn          = deposit.DepositSn,
                                                 FinanceTransactionNo         = deposit.FinanceTransactionNo,
                                                 IotCloudOrderNo        = deposit.IotCloudOrderNo
                                             })
                          .ToList();
        // The refund call is awaited before any state changes here; if it throws, isSuccess is not
        // set and the dish list is not reloaded.
        await Service.DepositRefundAndTransfer(inp1);

        // Set before the error check below, so it is true even when an entry in result carries an
        // error message.
        isSuccess = true;
        // Reload the order dishes so the screen reflects the deposits after the refund call.
        await RefreshOrderDishes();

        // The outcome is read from the result list the caller passed in, not from the refund call
        // above; success shows nothing, and only the first non-empty ErrMsg is shown even if
        // several entries carry one.
        if (result.Any(bs => !string.IsNullOrEmpty(bs.ErrMsg)))
        {
            // The null-forgiving operator holds because the Any test above guarantees at least one
            // entry with a message.
            await Container.AlertDialog.ShowInfoMessage("退订金失败:" +
                                                        result.FirstOrDefault(s => !string.IsNullOrEmpty(s.ErrMsg))!.ErrMsg);
        }
    }

    /// <summary>
    /// 设置手动整单折扣/减免：先校验权限，存在优惠冲突时确认后再设置
    /// </summary>
    /// <param name="ev">手动整单折扣事件参数</param>
    private async Task AfterDiscountSetAsync(ManualOrderDiscountEventArgs ev)
    {
        // val is what gets applied to the live order at the end; the permission callbacks below
        // only change deep copies of it.
        var val = ev.Data;
        // The right checked depends on the discount kind: Promotion checks
        // SelectPromotionTypeDiscount with the discount special-permission rule, and any other
        // type checks SelectReduceTypeDiscount with the reduction rule. Each call passes two
        // callbacks. One stamps LocalData.AuthStaffId and checks against LocalData.CurrentUser.
        // The other stamps the StaffId from the chosen loginInfo and checks against that login.
        var hasPromoRight = ev.Data.Type == ManualOrderDiscountParamVModel.DiscountType.Promotion
            ? await Container.RightVerifyPower(PosOperateType.SelectPromotionTypeDiscount,
                                               getCalculateTempProductInfo: () =>
                                               {
                                                   // Working on a deep clone of the order logic lets
                                                   // the discount be tried out and its resulting
                                                   // promotions inspected without changing the live
                                                   // order.
                                                   var service1 = Service.OrderLogic.DeepClone();
                                                   // The parameters are cloned too, so stamping auth
                                                   // and operator names here leaves val untouched.
                                                   var v1       = ObjectCopyUtil.DeepCloneByEmit(val);
                                                   // The authoriser is whoever LocalData records as
                                                   // authorised staff, while the operator is always the
                                                   // current staff; names are looked up from the staff
                                                   // cache by id.
                                                   v1.AuthId      = LocalData.AuthStaffId;
                                                   v1.AuthName    = DataCache.Instance.GetStaffDisplayNameById(v1.AuthId);
                                                   v1.OperatorId   = LocalData.CurrentStaffId;
                                                   v1.OperatorName = DataCache.Instance.GetStaffDisplayNameById(v1.OperatorId);
                                                   // Apply the discount to the clone so the
                                                   // special-permission check sees the promotions it
                                                   // would produce.
                                                   service1.SetOrderManualDiscount(v1, false);
                                                   // The clone's full promotion list is passed together
                                                   // with just the promotions whose Amount is above
                                                   // zero, and the current user is the identity whose
                                                   // rights are checked.
                                                   return UIHelper.CheckDiscountSpecialPermission(Container.AlertDialog,
                                                                                                  service1.Consumption.Id,
                                                                                                  service1.ConsumptionPromos,
                                                                                                  service1.ConsumptionPromos.Where(s => s.Amount > 0).ToList(),
                                                                                                  LocalData.CurrentUser);
                                               },
                                               loginStaffOptionSelectedFunc: loginInfo =>
                                               {
                                                   // Same trial as above, but for a staff member picked
                                                   // at the login prompt.
                                                   var service1 = Service.OrderLogic.DeepClone();
                                                   var v1       = ObjectCopyUtil.DeepCloneByEmit(val);
                                                   // Here the authoriser is the staff from the login
                                                   // prompt rather than LocalData's recorded
                                                   // authoriser; the operator stays the current staff.
                                                   v1.AuthId      = loginInfo.StaffId;
                                                   v1.AuthName    = DataCache.Instance.GetStaffDisplayNameById(v1.AuthId);
                                                   v1.OperatorId   = LocalData.CurrentStaffId;
                                                   v1.OperatorName = DataCache.Instance.GetStaffDisplayNameById(v1.OperatorId);
                                                   service1.SetOrderManualDiscount(v1, false);
                                                   return UIHelper.CheckDiscountSpecialPermission(Container.AlertDialog,
                                                                                                  service1.Consumption.Id,
                                                                                                  service1.ConsumptionPromos,
                                                                                                  service1.ConsumptionPromos.Where(s => s.Amount > 0).ToList(),
                                                                                                  loginInfo);
                                               })
            : await Container.RightVerifyPower(PosOperateType.SelectReduceTypeDiscount,
                                               getCalculateTempProductInfo: () =>
                                               {
                                                   // Reduction branch: same clone-and-trial steps as
                                                   // the promotion branch, but the result is judged by
                                                   // the reduction special-permission check.
                                                   var service1 = Service.OrderLogic.DeepClone();
                                                   var v1       = ObjectCopyUtil.DeepCloneByEmit(val);
                                                   v1.AuthId      = LocalData.AuthStaffId;
                                                   v1.AuthName    = DataCache.Instance.GetStaffDisplayNameById(v1.AuthId);
                                                   v1.OperatorId   = LocalData.CurrentStaffId;
                                                   v1.OperatorName = DataCache.Instance.GetStaffDisplayNameById(v1.OperatorId);
                                                   service1.SetOrderManualDiscount(v1, false);
                                                   return UIHelper.CheckReduceSpecialPermission(Container.AlertDialog,
                                                                                                service1.Consumption.Id,
                                                                                                service1.ConsumptionPromos,
                                                                                                service1.ConsumptionPromos.Where(s => s.Amount > 0).ToList(),
                                                                                                LocalData.CurrentUser);
                                               },
                                               loginStaffOptionSelectedFunc: loginInfo =>
                                               {
                                                   // Reduction trial for a staff member chosen at the
                                                   // login prompt, checked against that login's rights.
                                                   var service1 = Service.OrderLogic.DeepClone();
                                                   var v1       = ObjectCopyUtil.DeepCloneByEmit(val);
                                                   v1.AuthId      = loginInfo.StaffId;
                                                   v1.AuthName    = DataCache.Instance.GetStaffDisplayNameById(v1.AuthId);
                                                   v1.OperatorId   = LocalData.CurrentStaffId;
                                                   v1.OperatorName = DataCache.Instance.GetStaffDisplayNameById(v1.OperatorId);
                                                   service1.SetOrderManualDiscount(v1, false);
                                                   return UIHelper.CheckReduceSpecialPermission(Container.AlertDialog,
                                                                                                service1.Consumption.Id,
                                                                                                service1.ConsumptionPromos,
                                                                                                service1.ConsumptionPromos.Where(s => s.Amount > 0).ToList(),
                                                                                                loginInfo);
                                               });

        // Without the right nothing is changed and the discount dialog stays open, since
        // ev.Sender.Close is only reached further down.
        if (!hasPromoRight)
        {
            return;
        }

        // The authoriser on the live parameters is read from LocalData.AuthStaffId after
        // verification has finished, not taken from the loginInfo passed to the callbacks.
        val.AuthId       = LocalData.AuthStaffId;
        val.AuthName     = DataCache.Instance.GetStaffDisplayNameById(val.AuthId);
        val.OperatorId   = LocalData.CurrentStaffId;
        val.OperatorName = DataCache.Instance.GetStaffDisplayNameById(val.OperatorId);

        // The conflict check runs on the live order logic with the stamped parameters; when it
        // reports no conflicts the confirmation is skipped and the discount is applied straight
        // away.
        var manualDiscountPromoConflicts = Service.OrderLogic.CheckManualOrderDiscountPromoConflict(val);
        if (!manualDiscountPromoConflicts.IsNullOrEmpty())
        {
            // The dialog shows the manual promotion code being added, chosen by the discount type,
            // beside the conflicting promotions; any answer other than Yes leaves the order
            // unchanged.
            if (await Container.AlertDialog.ShowDialog<OrderPromoConflictMsgDialog, DialogResult>(new DialogCompOption
                                                                                                  {
                                                                                                      Title = "提醒",
                                                                                                      Size  = Size.Large,
                                                                                                      ComponentParamters = new Dictionary<string, object>
                                                                                                      {
                                                                                                          {
                                                                                                              nameof(OrderPromoConflictMsgDialog.CurrentPromoCode),
                                                                                                              val.Type == ManualOrderDiscountParamVModel.DiscountType.Promotion ? PromotionCode.DISPLAY_MANUAL__DO__PROMOTION_DISC : PromotionCode.DISPLAY_MANUAL_REDUCE
                                                                                                          },
                                                                                                          {
                                                                                                              nameof(OrderPromoConflictMsgDialog.ConflictPromos), manualDiscountPromoConflicts
                                                                                                          }
                                                                                                      }
                                                                                                  }) != DialogResult.Yes)
            {
                return;
            }
        }

        // Applying, closing the dialog and refreshing run inside one loading overlay with its
        // timer, in that order.
        await Container.InvokeInLoadingWithLoadingTimer(async () =>
                                                        {
                                                            // Only this call changes the live order; the earlier
                                                            // SetOrderManualDiscount calls worked on clones.
                                                            await Service.SetOrderManualDiscount(val);
                                                            // The discount dialog is closed only after the
                                                            // discount has been applied, so an exception in the
                                                            // apply step leaves it open.
                                                            await ev.Sender.Close();
                                                            await RefreshOrderDishes();
                                                            // Set last, so it becomes true only when applying,
                                                            // closing and refreshing have all completed without
                                                            // throwing.
                                                            isSuccess = true;
                                                        });
    }
}
