/*
 * Handles item-level and order-level actions on the current POS order: single-item discount,
 * slashing, merging dishes, securities-free dishes, kitchen reprints, adding, changing and
 * removing service fees, weight confirmation, third-party coupon payment, member card payment and
 * online payment. Most actions clear the shared isSuccess flag, call amwf.Service, reload the dish
 * list with amwf.RefreshOrderDishes and often show a message, then set isSuccess to true. If any
 * await throws, the flag stays false. The service-fee actions open a modal and pass it a callback
 * delegate in a parameter dictionary, so the real work runs only when the dialog invokes that
 * callback.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.API;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.Models.RequestModel;
using DALLALIN.RMS.BusinessLogicCommon.Models.ThirdPartyDto;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.VModel;
using DALLALIN.RMS.BusinessLogicCommon.VModel.POS;
using DALLALIN.RMS.Common.Tasks;
using DALLALIN.RMS.POS.Api;
using DALLALIN.RMS.POS.Models;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.SharePages.Modals;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;
using DALLALIN.RMS.POS.ViewModels;
using DALLALIN.RMS.POS.ViewModels.Print.AddFoodTicket;
using DALLALIN.RMS.POS.ViewModels.Print.PosPrinter;

using static DALLALIN.RMS.POS.Helpers.Commons;

namespace DALLALIN.RMS.POS.Cores;

public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 折扣
    /// <summary>
    /// 设置菜品单品折扣
    /// </summary>
    public async Task SetDishDiscount(long itemId, decimal discountRate)
    {
        // isSuccess is set to true only after the service call, the refresh and the message all
        // finish, so a failure at any step leaves it false for callers that read it.
        isSuccess = false;
        // The discount is applied through the list-based API, with a one-element id list and the
        // rate passed through unchanged.
        DALLALIN.RMS.BusinessLogicCommon.VModel.POS.ResponseOrderItemParamVModel param = new() { OrderItemIds = [itemId], DiscountRate = discountRate };
        var actResult = await amwf.Service.SetItemsDiscount(param);

        await amwf.RefreshOrderDishes();

        await amwf.Container.AlertDialog.ShowInfoMessage("操作成功");

        isSuccess = true;
    }
    #endregion

    #region 划菜
    /// <summary>
    /// 划菜
    /// </summary>
    public async Task SlashDish(ShowOrderItemVModel dish)
    {
        isSuccess = false;
        // The slash is recorded against the staff member currently logged in, taken from
        // LocalData.
        await amwf.Service.SlashItem(new SlashItemParamVModel() { OrderItem = dish.Item, OperatorId = LocalData.CurrentStaffId, OperatorName = LocalData.CurrentStaffName });
        await amwf.RefreshOrderDishes();

        // 提示
        await amwf.Container.AlertDialog.ShowInfoMessage("划菜成功");

        isSuccess = true;
    }
    #endregion

    #region 拼菜
    /// <summary>
    /// 拼菜
    /// </summary>
    public async Task CohereOrderDish(string cohereKey, List<OrderItemData> listOrderDishes)
    {
        isSuccess = false;
        // The list must not be empty, because FirstOrDefault then returns null and the flag
        // assignments below would throw. Only the first entry's flags are changed.
        var modifyDish = listOrderDishes.FirstOrDefault();

        modifyDish.CohereFlag = OrderDishCohereFlag.聚合菜;    //多规格拼菜后不能加料修改
        modifyDish.MultiFlag = OrderDishMultiFlag.正常菜品;
        modifyDish.PackageFlag = OrderDishPackageFlag.正常菜品;

        // The flags are set before the list is handed to the cart service, so that call receives
        // the merged dish already marked as a cohered, non-multi, non-package item.
        await amwf.Service.ChangeShopCartCohereDishInfo(cohereKey, listOrderDishes);
        // 提示
        await amwf.Container.AlertDialog.ShowInfoMessage("拼菜成功");

        // Unlike the other actions, the success message appears before the refresh, so the user
        // sees it while the old dish list is still shown.
        await amwf.RefreshOrderDishes();

        isSuccess = true;
    }
    #endregion

    #region 证券送菜

    public async Task SecuritiesFreeDish(ShowOrderItemVModel item)
    {
        isSuccess = false;
        // A combo main dish is recognised by the combo item type together with ParentItemId 0.
        // Child items of a combo have a nonzero parent and pass this check.
        if (item.Item.ItemType == OrderDishType.套餐菜 && item.Item.ParentItemId == 0)
            throw new RmsOperateInvalidException("证券送菜不允许操作套餐主菜！");
        await amwf.Service.SecuritiesFreeDish(item.Item);
        await amwf.RefreshOrderDishes();
        await amwf.Container.AlertDialog.ShowInfoMessage("操作成功");

        isSuccess = true;
    }

    #endregion

    #region 厨打
    public async Task KitchenPrinting(long itemId)
    {
        // This method never touches isSuccess. When the print type is not Custom, the empty list
        // is passed through unchanged to RetryKitchenPrinting.
        List<long> printers = [];
        // The factory supplies a default config when the cache has no entry, and the null check
        // below covers a null result as well.
        var printType = LocalKvCache.GetKvCache(Keys.KvCacheKeys.ShopSettings_KitchenPrinting_PrintType, () => new ShopSettingConfigModel());
        if (printType == null) printType = new();
        // In Custom mode, printer ids are gathered from both cashier binding groups without
        // removing duplicates. For example, printers 3 and 5 in OrderToOne plus 5 in the weigh
        // group give the list [3, 5, 5].
        if (printType.PrintType == (byte)ShopSettingConfigModel.TitleTypeEnum.Custom)
        {
            if (amwf.BindPrinters.CheckoutBindPrinters.OrderToOne != null)
            {
                printers.AddRange(amwf.BindPrinters.CheckoutBindPrinters.OrderToOne.Printers.Select(o => o.Id));
            }
            if (amwf.BindPrinters.CheckoutBindPrinters.OrderToOneKitchenPrintSetWeigh != null)
            {
                printers.AddRange(amwf.BindPrinters.CheckoutBindPrinters.OrderToOneKitchenPrintSetWeigh.Printers.Select(o => o.Id));
            }
            // If neither group contributes a printer, an error is shown and the method returns
            // without calling the print service.
            if (printers.Count <= 0)
            {
                await amwf.Container.AlertDialog.ShowErrorMessage("未找到配菜单的绑定打印机，请在【收银台绑定】处绑定打印机");
                return;
            }
        }
        var result = await amwf.Service.RetryKitchenPrinting(itemId, printers, true);
        // The success message appears only when the result's UseReprint is 1. Any other value
        // returns without a message.
        if (result.UseReprint == 1) await amwf.Container.AlertDialog.ShowInfoMessage("操作成功");
    }
    #endregion

    #region 添加服务费

    public async Task AppendOrderServiceFee()
    {
        // The key is the string CallBackAsync taken through nameof, so the modal receives the
        // callback as the parameter with that name.
        var param = new Dictionary<string, object>
        {
            [nameof(Pages.SharePages.SingleSelectionDialog<OrderServiceFee>.CallBackAsync)] = new Func<OrderServiceFee?, Task>(async value =>
            {
                isSuccess = false;
                // Every field of the selected fee is copied into the add request. The resident and
                // staff rule lists are rebuilt as new rule objects that carry only ToId and
                // ToStaffName.
                AddOrderServiceFeeParamModel addParam = new AddOrderServiceFeeParamModel
                {
                    BaseValue = value.BaseValue,
                    ChargeMode = value.ChargeMode,
                    CheckNumber = value.CheckNumber,
                    ExpressFee = value.ExpressFee,
                    FeeName = value.FeeName,
                    Id = value.Id,
                    IsDefault = value.IsDefault,
                    Note = value.Note,
                    Number = value.Number,
                    PackageFee = value.PackageFee,
                    Rate = value.Rate,
                    ResidentList =
                    [
                        ..value.ResidentList.Select(o => new OrderServiceFeeRuleResident { ToId = o.ToId, ToStaffName = o.ToStaffName })
                        ],
                    StaffList =
                    [
                        ..value.StaffList.Select(o => new OrderServiceFeeRuleStaff { ToId = o.ToId, ToStaffName = o.ToStaffName })
                        ]
                };
                await amwf.Service.AddOrderServiceFee(addParam);
                await amwf.RefreshOrderDishes();

                await amwf.Container.AlertDialog.ShowInfoMessage("操作成功");
                
                isSuccess = true;
            })
        };

        await amwf.Container.Modal.Show<Pages.SharePages.Dialogs.ServiceFeeListDialog>(param);
    }



    #endregion

    #region 更改服务费基数

    public async Task ChangeOrderServiceFeeAmount(long feeId)
    {
        // The fee is looked up by AppendId among the order's appends and converted into the
        // dialog's model. Id is filled from FeeId, and the rules' ToId from FromId. If no append
        // matches, an empty OrderServiceFee is used so the dialog still opens.
        var _serviceFee = amwf.Service.Appends.Where(o => o.AppendId == feeId)
            .Select(o => new OrderServiceFee
            {
                FeeName = o.Name,
                BaseValue = o.BaseValue,
                CheckNumber = o.CheckNumber,
                ChargeMode = o.ChargeMode,
                ExpressFee = o.ExpressFee,
                Rate = o.Rate,
                Id = o.FeeId,
                Number = o.Number,
                PackageFee = o.PackageFee,
                IsDefault = o.DefaultAppend,
                SaleType = (DeskType)o.SaleType,
                ResidentList = o.ResidentList.Select(s => new OrderServiceFeeRuleResident { ToId = s.FromId, ToStaffName = s.ToStaffName }).ToList(),
                StaffList = o.StaffList.Select(s => new OrderServiceFeeRuleStaff { ToId = s.FromId, ToStaffName = s.ToStaffName }).ToList(),
                Note = o.Note
            })
            .FirstOrDefault() ?? new OrderServiceFee();

        var param = new Dictionary<string, object>
        {
            [nameof(Pages.SharePages.ChangeServiceFeeAmountDialog.ServiceFee)] = _serviceFee,
            [nameof(Pages.SharePages.ChangeServiceFeeAmountDialog.CallBackAsync)] = new Func<DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams.ChangeServiceFeeParamVModel, Task>(async param =>
            {
                isSuccess = false;
                // The callback sends the append id captured from the method's argument, together
                // with the values the dialog returns.
                await amwf.Service.ChangeServieFeeOriginAmount(feeId, param);
                await amwf.RefreshOrderDishes();

                // 提示
                await amwf.Container.AlertDialog.ShowInfoMessage("操作成功");
                isSuccess = true;
            })
        };

        await amwf.Container.Modal.Show<Pages.SharePages.ChangeServiceFeeAmountDialog>(param);
    }



    #endregion

    #region 更改服务费基数成功广播收银机刷新数据（服务器）

    public async Task NotifyAndRefreshItems()
    {
        // Reloads the dish list and then forces the dish container to re-render, without touching
        // isSuccess and without showing a message.
        await amwf.RefreshOrderDishes();

        amwf.DishInteractive.ContainerStateHasChanged();
    }

    #endregion

    #region 删除服务费

    public async Task RemoveOrderServiceFee(long feeId)
    {
        isSuccess = false;
        // Removal is followed by a refresh and a forced re-render. No confirmation message is
        // shown.
        await amwf.Service.RemoveOrderServiceFee(feeId);
        await amwf.RefreshOrderDishes();
        amwf.DishInteractive.ContainerStateHasChanged();
        isSuccess = true;
    }
    #endregion

    #region 确认菜品按称重支付
    public async Task ConfirmItemWeight(DishWeightDialogResult result)
    {
        isSuccess = false;
        // The item id, item count and order unit count come from the dish inside the dialog
        // result, and PrintWeightBill decides whether a weight bill is printed.
        await amwf.Service.ConfirmItemWeight(result.OrderDish.ItemId, result.OrderDish.ItemNum, result.OrderDish.OrderUnitNum, result.PrintWeightBill);
        //用于同步在菜下单界面
        await amwf.RefreshOrderDishes();
        isSuccess = true;
    }

    #endregion

    #region 优惠券支付
    public async Task ThirdCouponPay(ThirdCouponPayOrderDishDialogResult result)
    {
        // The finished-order check runs before isSuccess is reset, so when it throws, isSuccess
        // keeps whatever value it had before.
        var( isOk,msg) = amwf.OrderHistory.CheckOrderFinished(amwf.OrderHistory.OrderStates, amwf.OrderHistory.OrderState, "当前菜品", LocalData.State);
        if (!isOk)
            throw new RmsOperateInvalidException(msg);

        isSuccess = false;
        // Amount is fixed at 0. The coupon details are combined from the dialog's PayCouponResult
        // and from the prepare response, which supplies the codes, available count, coupon item id
        // and verify request id.
        await amwf.Service.ThirdGroupCouponPay(
            new ThirdGroupCouponPayParamVModel()
            {
                Amount = 0,
                AuthId = LocalData.AuthStaffId,
                AuthName = LocalData.AuthStaffName,
                CouponInfo = result.PayCouponResult,
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                UsedCouponNum = result.PayCouponResult.UsedCouponNum,
                CouponCodes = result.PrepareResponseModel.CouponCodes,
                AvailableNum = result.PrepareResponseModel.AvailableNum,
                CouponCode = result.CouponCode,
                PlatformType = result.PlatformType,
                ThirdCouponItemId = result.PrepareResponseModel.ThirdCouponTemplateVModel.ThirdCouponItemId,
                VerifyRequestId= result.PrepareResponseModel.VerifyRequestId
            },
            result.Payment
        );
        // isSuccess becomes true before the refresh, so a failing refresh still leaves the flag
        // set to true.
        isSuccess = true;
        await amwf.RefreshOrderDishes();
    }
    /// <summary>
    /// 继续使用优惠券和 OrderDishInteractive.ThirdCouponPay(ThirdCouponPayOrderDishDialogResult result 区别的是 PayCouponResult 是根据优惠券返回的
    /// </summary>
    /// <param name="result"></param>
    /// <returns></returns>
    public async Task<bool> ThirdCouponPayWithContinue(ThirdCouponPayOrderDishDialogResult result)
    {
        // This variant skips the finished-order check. It returns true once the payment call
        // completes, and a failing call throws instead of returning false.
        bool isOk = false;

        isSuccess = false;
        await amwf.Service.ThirdGroupCouponPay(
            new ThirdGroupCouponPayParamVModel()
            {
                Amount = 0,
                AuthId = LocalData.AuthStaffId,
                AuthName = LocalData.AuthStaffName,
                CouponInfo = result.PayCouponResult,
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                UsedCouponNum = result.PayCouponResult.UsedCouponNum,
                CouponCodes = result.PrepareResponseModel.CouponCodes,
                AvailableNum = result.PrepareResponseModel.AvailableNum,
                CouponCode = result.CouponCode,
                PlatformType = result.PlatformType,
                ThirdCouponItemId = result.PrepareResponseModel.ThirdCouponTemplateVModel.ThirdCouponItemId,
                VerifyRequestId = result.PrepareResponseModel.VerifyRequestId
            },
            result.Payment
        );
        isOk = true;
        isSuccess = true;
        await amwf.RefreshOrderDishes();
        return isOk;
    }
    #endregion

    #region 会员卡余额支付
    public async Task MemberCardPay(DALLALIN.RMS.POS.Pages.SharePages.Pays.MemberCardPayEventArgs ev)
    {
        isSuccess = false;
        // The amount, the operator and the card come from the event args, while the payment passed
        // in is the class's own payment field.
        await amwf.Service.MemberPay(
            new MemberCardPayParamVModel
            {
                Amount = ev.PayAmount,
                OperatorId = ev.OperatorId,
                OperatorName = ev.OperatorName,
                Card = ev.Card
            },
            payment
        );
        isSuccess = true;
        // The sending dialog is closed only after the payment succeeds, so if MemberPay throws,
        // the dialog stays open.
        await ev.Sender.Close();
    }
    #endregion

    #region 线上订单支付
    public async Task OnLineOrderPayment(ConsumptionPayData pay,CancellationSourceWithReason cancellationToken)
    {
        //firstcashflag-线上混合支付,先线下再线上
        if (!pay.FirstCashFlag)
        {
            //非先线下操作则弹出线上支付窗
           await ConduitReservationOrderPayment(pay, cancellationToken);
        }
    }
    #endregion
}
