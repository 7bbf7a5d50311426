/*
 * Revokes an already recorded payment of one of six kinds (member card, scan pay, member score,
 * deduction coupon, gift card, credit) by sending the matching _iam.Service call a
 * RevokePayParamVModel. That model is built from the current and authorising staff in LocalData
 * plus the payment's id. Each method follows the same order: refuse with an error when
 * LocalData.IsNetOk is false, await the service call, show a success message, set _iam.isSuccess,
 * reload the order dishes, sometimes reload member card details, and finally send a table refresh
 * for Eat orders. Every step is awaited in sequence, so an exception from the service call
 * propagates and skips the message, the flag and all refreshes.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.POS;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.PartialPages;

namespace DALLALIN.RMS.POS.Cores;

public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 支付信息相关操作

    /// <summary>
    /// Revokes a member-card payment through RevokeMemberCardPay; from the pay argument only
    /// pay.Pay.Id is used.
    /// </summary>
    public async Task RevokePayWeChat(PaymentWarpModel pay)
    {
        // Checked before any request, so nothing is sent while offline and the method returns with
        // no state changed.
        if (!LocalData.IsNetOk)
        {
            await _iam.Container.AlertDialog.ShowErrorMessage("当前网络异常，请检查！");
            return;
        }
        // Operator fields come from the logged-in staff and Auth fields from the authorising staff
        // in LocalData, read at the moment of the call.
        await _iam.Service.RevokeMemberCardPay(new RevokePayParamVModel
        {
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            PayId = pay.Pay.Id
        });//撤销会员卡支付

        await _iam.Container.AlertDialog.ShowInfoMessage("撤销支付成功！");
        // Set only after the service call and the message have completed, so it stays untouched
        // when the network check fails or the call throws.
        _iam.isSuccess = true;

        // Awaited before the table check below, so OrderProperty is read after the order has been
        // reloaded.
        await _iam.RefreshOrderDishes();

        // Called with null after the dishes refresh; the card, score, gift-card and credit revokes
        // do this, while the scan-pay and coupon revokes skip it.
        await _iam.RefreshMemberCardDetailInfo(null);

        //撤销支付刷新桌位订单状态
        if (_iam.Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.Eat)
        {
            // Sent only when the consumption's OrderProperty is Eat; orders with any other
            // property get no table message.
            LocalData.LocalMessage.SendTableRefreshMsg();
        }
    }
    /// <summary>
    /// Same flow as RevokePayWeChat, but it calls RevokeScanPay, its message says the original
    /// payment is returned the way it came, and it does not refresh member card details.
    /// </summary>
    public async Task RevokeScanWayWeChat(PaymentWarpModel pay)
    {
        if (!LocalData.IsNetOk)
        {
            await _iam.Container.AlertDialog.ShowErrorMessage("当前网络异常，请检查！");
            return;
        }
        await _iam.Service.RevokeScanPay(new RevokePayParamVModel
        {
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            PayId = pay.Pay.Id
        });//撤销扫码支付

        await _iam.Container.AlertDialog.ShowInfoMessage("撤销支付成功，原支付将会原路退回！");
        _iam.isSuccess = true;

        await _iam.RefreshOrderDishes();//刷新支付

        //撤销支付刷新桌位订单状态
        if (_iam.Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.Eat)
        {
            LocalData.LocalMessage.SendTableRefreshMsg();
        }
    }
    /// <summary>
    /// Revokes a member score payment, then refreshes both the dishes and the member card details.
    /// </summary>
    public async Task RevokeMemberScorePay(PaymentWarpModel pay)
    {
        if (!LocalData.IsNetOk)
        {
            await _iam.Container.AlertDialog.ShowErrorMessage("当前网络异常，请检查！");
            return;
        }
        await _iam.Service.RevokeMemberScorePay(new RevokePayParamVModel
        {
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            PayId = pay.Pay.Id
        });//撤销会员积分支付

        await _iam.Container.AlertDialog.ShowInfoMessage("撤销支付成功！");
        _iam.isSuccess = true;

        await _iam.RefreshOrderDishes();
        await _iam.RefreshMemberCardDetailInfo(null);

        //撤销支付刷新桌位订单状态
        if (_iam.Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.Eat)
        {
            LocalData.LocalMessage.SendTableRefreshMsg();
        }
    }
    /// <summary>
    /// Calls RevokeDedecutionCouponPay; like the scan-pay revoke, it refreshes only the dishes.
    /// </summary>
    public async Task RevokeDecutionCoupon(PaymentWarpModel pay)
    {
        if (!LocalData.IsNetOk)
        {
            await _iam.Container.AlertDialog.ShowErrorMessage("当前网络异常，请检查！");
            return;
        }
        await _iam.Service.RevokeDedecutionCouponPay(new RevokePayParamVModel
        {
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            PayId = pay.Pay.Id
        });//撤销抵扣券支付

        await _iam.Container.AlertDialog.ShowInfoMessage("撤销支付成功！");
        _iam.isSuccess = true;

        await _iam.RefreshOrderDishes();

        //撤销支付刷新桌位订单状态
        if (_iam.Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.Eat)
        {
            LocalData.LocalMessage.SendTableRefreshMsg();
        }
    }
    /// <summary>
    /// Gift-card revoke; it follows the member-card flow but calls RevokeGiftCardPay.
    /// </summary>
    public async Task RevokeGiftCardPay(PaymentWarpModel pay)
    {
        if (!LocalData.IsNetOk)
        {
            await _iam.Container.AlertDialog.ShowErrorMessage("当前网络异常，请检查！");
            return;
        }
        await _iam.Service.RevokeGiftCardPay(new RevokePayParamVModel
        {
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            PayId = pay.Pay.Id
        });//撤销礼品卡支付

        await _iam.Container.AlertDialog.ShowInfoMessage("撤销支付成功！");
        _iam.isSuccess = true;

        await _iam.RefreshOrderDishes();

        await _iam.RefreshMemberCardDetailInfo(null);

        //撤销支付刷新桌位订单状态
        if (_iam.Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.Eat)
        {
            LocalData.LocalMessage.SendTableRefreshMsg();
        }
    }
    /// <summary>
    /// Credit revoke; same sequence, calling RevokeCreditPay and then refreshing member card
    /// details.
    /// </summary>
    public async Task RevokeCreditPay(PaymentWarpModel pay)
    {
        if (!LocalData.IsNetOk)
        {
            await _iam.Container.AlertDialog.ShowErrorMessage("当前网络异常，请检查！");
            return;
        }
        await _iam.Service.RevokeCreditPay(new RevokePayParamVModel
        {
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            PayId = pay.Pay.Id
        });//撤销挂账支付

        await _iam.Container.AlertDialog.ShowInfoMessage("撤销支付成功！");
        _iam.isSuccess = true;

        await _iam.RefreshOrderDishes();

        await _iam.RefreshMemberCardDetailInfo(null);

        //撤销支付刷新桌位订单状态
        if (_iam.Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.Eat)
        {
            LocalData.LocalMessage.SendTableRefreshMsg();
        }
    }

    #endregion
}
