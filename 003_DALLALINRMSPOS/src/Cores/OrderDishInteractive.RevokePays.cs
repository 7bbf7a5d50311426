/*
 * Handles payment actions for the second page of an order: settling with a third-party group-buy
 * coupon, taking a credit payment, and revoking cash, bank, custom and deposit payments. Each
 * method builds a parameter model from its input and the staff held in LocalData, then awaits the
 * matching amwf.Service call. Only after that call returns does it set the shared isSuccess flag,
 * so an exception from the service leaves the flag untouched and passes to the caller. The revoke
 * methods share one order: service call, success message, flag, order reload, then a table refresh
 * message for OrderPropertyType.堂食 orders.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.Models.SecondPage.Discount;
using DALLALIN.RMS.BusinessLogicCommon.Models.SecondPage.Exception;
using DALLALIN.RMS.BusinessLogicCommon.Models.SecondPage.Gift;
using DALLALIN.RMS.BusinessLogicCommon.Models.SecondPage.MemberDeposit;
using DALLALIN.RMS.BusinessLogicCommon.Models.SecondPage.PrintDish;
using DALLALIN.RMS.BusinessLogicCommon.Models.SecondPage.Remark;
using DALLALIN.RMS.BusinessLogicCommon.Models.SecondPage.Return;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Enums;
using DALLALIN.RMS.Models.Essential;
using DALLALIN.RMS.POS.Pages.SecondPage.Exceptions;
using DALLALIN.RMS.POS.Pages.SharePages.Disc;
using DALLALIN.RMS.POS.Pages.SharePages.Gift;
using DALLALIN.RMS.POS.Pages.SharePages.PrintDish;
using DALLALIN.RMS.POS.Pages.SharePages.Return;
using DALLALIN.RMS.POS.Pages.SharePages.Rush;
using DALLALIN.RMS.POS.Attributes;
using DALLALIN.RMS.POS.Pages.SharePays;
using DALLALIN.RMS.POS.Pages.SharePays.MultiPays;
using DALLALIN.RMS.POS.Pages.SharePays.Reprint;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;
using Microsoft.AspNetCore.Components;
using Microsoft.Web.WebView2.Core;
using DALLALIN.RMS.POS.Util;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using DALLALIN.RMS.Common.Ext;
using DALLALIN.RMS.POS.Pages.SecondPage;
using DALLALIN.RMS.POS.Pages.SecondPage.Members;
using DALLALIN.RMS.BusinessLogicCommon.Models.SecondPage.Renew;
using DALLALIN.RMS.POS.Pages.SecondPage.Renews;
using DALLALIN.RMS.POS.Pages.SecondPage.Promotion;
using DALLALIN.RMS.BusinessLogicCommon.Models.SecondPage.Promotion.Base;
using DALLALIN.RMS.BusinessLogicCommon.Models.SecondPage.Promotion;
using DALLALIN.RMS.POS.Pages.Base;
using DALLALIN.RMS.BusinessLogicCommon.Models.SecondPage.DiscountCoupon;
using DALLALIN.RMS.POS.Pages.SecondPage.DiscountCoupon;
using DALLALIN.RMS.Business.Ext;
using DALLALIN.RMS.BusinessLogicCommon.Models.SecondPage.CashPay;
using DALLALIN.RMS.POS.Pages.SecondPage.Order;
using ZXing.QrCode.Internal;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 用来实现第二页交互逻辑的相关类
    /// </summary>
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        /// <summary>
        /// 选择第三方团购券支付核心处理
        /// </summary>
        internal async Task GroupPayThirdCoupon(ThirdCouponPayDialogResult result)
        {
            // Amount is passed as zero. The coupon result, the codes and available count from the
            // prepare step, and the verify request id describe what is redeemed, and result.Pay is
            // handed to the service alongside the model. result.PrepareResponseModel and its
            // ThirdCouponTemplateVModel must be non-null, or building the model throws before any
            // service call.
            await amwf.Service.ThirdGroupCouponPay(
                new ThirdGroupCouponPayParamVModel
                {
                    Amount = decimal.Zero,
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
                    VerifyRequestId = result.PrepareResponseModel.VerifyRequestId }, result.Pay);
            // The order is reloaded before isSuccess is set, so a failing reload leaves the flag
            // false.
            await amwf.RefreshOrderDishes();
            isSuccess = true;
        }
        /// <summary>
        /// Revokes the single payment identified by pay.Pay.Id and records both the current
        /// operator and the authorizing staff member.
        /// </summary>
        internal async Task RevokeCashPay(ConsumptionPayVModel pay)
        {
            await amwf.Service.RevokeCashPay(new RevokePayParamVModel
            {
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                AuthId = LocalData.AuthStaffId,
                AuthName = LocalData.AuthStaffName,
                PayId = pay.Pay.Id
            });
            // The success message appears only after the service call returns, and the user sees
            // it before the order is reloaded.
            await amwf.Container.AlertDialog.ShowInfoMessage("撤销支付成功！");
            // Unlike GroupPayThirdCoupon, the flag is set before the reload, so it stays true even
            // if reloading fails.
            isSuccess = true;
            await amwf.RefreshOrderDishes();
            // The order type is read after the reload. Only OrderPropertyType.堂食 orders send a
            // table refresh message, and other order types skip it.
            if (amwf.Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.堂食)
                LocalData.LocalMessage.SendTableRefreshMsg();
        }
        /// <summary>
        /// Follows the same sequence as RevokeCashPay, but routes to the bank revoke service call.
        /// </summary>
        internal async Task RevokeBankPay(ConsumptionPayVModel pay)
        {
            await amwf.Service.RevokeBankPay(new RevokePayParamVModel
            {
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                AuthId = LocalData.AuthStaffId,
                AuthName = LocalData.AuthStaffName,
                PayId = pay.Pay.Id
            });
            await amwf.Container.AlertDialog.ShowInfoMessage("撤销支付成功！");
            isSuccess = true;
            await amwf.RefreshOrderDishes();
            if (amwf.Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.堂食)
                LocalData.LocalMessage.SendTableRefreshMsg();
        }
        /// <summary>
        /// Follows the same sequence as RevokeCashPay, but routes to the custom-pay revoke service
        /// call.
        /// </summary>
        internal async Task RevokeCustomPay(ConsumptionPayVModel pay)
        {
            await amwf.Service.RevokeCustomPay(new RevokePayParamVModel
            {
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                AuthId = LocalData.AuthStaffId,
                AuthName = LocalData.AuthStaffName,
                PayId = pay.Pay.Id
            });
            await amwf.Container.AlertDialog.ShowInfoMessage("撤销支付成功！");
            isSuccess = true;
            await amwf.RefreshOrderDishes();
            if (amwf.Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.堂食)
                LocalData.LocalMessage.SendTableRefreshMsg();
        }
        /// <summary>
        /// Follows the same sequence as the other revoke methods, with a network check first.
        /// </summary>
        internal async Task RevokeDepositPay(ConsumptionPayVModel pay)
        {
            // When LocalData.IsNetOk is false, the method shows an error and returns without
            // calling the service. In that case isSuccess is unchanged and the order is not
            // reloaded.
            if (!LocalData.IsNetOk)
            {
                await amwf.Container.AlertDialog.ShowErrorMessage("当前网络异常，请检查！");
                return;
            }
            await amwf.Service.RevokeDepositPay(new RevokePayParamVModel
            {
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                AuthId = LocalData.AuthStaffId,
                AuthName = LocalData.AuthStaffName,
                PayId = pay.Pay.Id
            });
            await amwf.Container.AlertDialog.ShowInfoMessage("撤销支付成功！");
            isSuccess = true;
            await amwf.RefreshOrderDishes();
            if (amwf.Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.堂食)
                LocalData.LocalMessage.SendTableRefreshMsg();
        }
        /// <summary>
        /// Records a credit payment of ev.PayAmount against ev.Customer. Unlike the revoke methods,
        /// the operator comes from the event args rather than LocalData, while authorization still
        /// comes from LocalData.
        /// </summary>
        internal async Task CreditPay(CreditPayEventArgs ev, PaymentVModel payment)
        {
            // The customer's credit limit and pending repayment amount are forwarded as they are.
            // This method does not itself compare PayAmount with CreditLimitAmount.
            await amwf.Service.CreditPay(new CreditPayParamVModel
            {
                Amount = ev.PayAmount,
                OperatorId = ev.OperatorId,
                OperatorName = ev.OperatorName,
                AuthId = LocalData.AuthStaffId,
                AuthName = LocalData.AuthStaffName,
                CreditLimitAmount = ev.Customer.CreditLimitAmount,
                CreditorId = ev.Customer.Id,
                CreditorName = ev.Customer.Name,
                CreditorPhone = ev.Customer.Phone,
                PendingRepaymentAmount = ev.Customer.PendingRepaymentAmount,
                Remark = ev.Remark
            }, payment);
            // The flag is set before the dialog that raised the event is closed, so it already
            // reads true when the close completes. No order reload happens in this method.
            isSuccess = true;
            await ev.Sender.Close();
        }
    }
}
