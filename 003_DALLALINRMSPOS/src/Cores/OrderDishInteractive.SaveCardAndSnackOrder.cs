/*
 * Member and checkout actions for the order-dish screen. A member is identified either through the
 * login dialog or from a newly opened card. That member is logged into amwf.Service, the member's
 * coupons are saved, and the dishes are refreshed, all inside the MainWindow loading timer. Other
 * methods close the current order as free or save a snack order. Each action sets isSuccess only
 * after its awaited steps have returned without throwing.
 */
using System.Collections.Concurrent;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.ModifyTable.OrderDish;
using DALLALIN.RMS.BusinessLogicCommon.ModifyTable.Products;
using DALLALIN.RMS.BusinessLogicCommon.ModifyTable.Tables;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Products;
using DALLALIN.RMS.BusinessLogicCommon.Events;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.Models.InputModels;
using DALLALIN.RMS.BusinessLogicCommon.Models.Orders;
using DALLALIN.RMS.BusinessLogicCommon.ModelsWrapper;
using DALLALIN.RMS.BusinessLogicCommon.Orders;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.POS.Components.Events;
using DALLALIN.RMS.POS.Pages.SharePages;
using SqlSugar;
using DALLALIN.RMS.Core.Device;
using DALLALIN.RMS.Core.Device.DataStructures;
using DALLALIN.RMS.Models.RequestModels.OnlineOrder;
using DALLALIN.RMS.Models.RequestModels.OnlineOrder.BanquetBooking;
using DALLALIN.RMS.Models.RequestModels.OnlineOrder.ProductSync;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Models;
using DALLALIN.RMS.POS.Pages.Member.RegisterCard;
using Flurl.Http;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Log;
using DALLALIN.RMS.BusinessLogicCommon.LogsWriter;
using JsonObject = BootstrapBlazor.Components.JsonObject;

namespace DALLALIN.RMS.POS.Cores
{
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        /// <summary>
        /// Nothing runs unless the member login dialog returns IsOk; a cancelled dialog leaves
        /// isSuccess unchanged.
        /// </summary>
        public async Task UserCouponWithoutPay()
        {
            try
            {
                MemberLoginDialogResult card = await amwf.Container.MemberLoginDialog.Verify();
                if (card.IsOk)
                {
                    CardDetailVModel cardDetail = card.Detail;
                    await ((MainWindow)amwf.Container).InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        // The steps are awaited in strict order: member login, then the coupon
                        // save, then RefreshOrderDishes. The refresh therefore runs after the
                        // member and coupons are stored on the service.
                        await amwf.Service.MemberLogin(cardDetail, card.MemberFrom, card.HasCheckCardPwd);

                        //NOTE:获取会员全部优惠券并保存

                        if (cardDetail.CouponCount > 0)
                        {
                            // Coupons are queried only when the card reports a CouponCount above
                            // zero, passing an empty id list and true. A null result skips
                            // SaveCoupons, but the refresh still runs.
                            var couponApi = new CouponApi();
                            List<BaseCouponVModel> coupons =
                                await couponApi.QueryCouponList(cardDetail.MemberId, new List<long>(), true);
                            if (coupons != null)
                            {
                                await amwf.Service.SaveCoupons(coupons);
                            }
                        }

                        await amwf.RefreshOrderDishes();
                        // This is reached only if every awaited step in the delegate finished
                        // without an exception.
                        isSuccess = true;
                    });

                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the dialog, is shown with its full text,
                // written to the file log, and rethrown to the caller.
                await ((MainWindow)amwf.Container).AlertDialog.ShowErrorMessage("未知异常" + ex);
                FileLogWriter.WriteExceptionLog("UserCouponWithoutPayOnClick ex: ", ex);
                throw;
            }
        }

        /// <summary>
        /// 保存会员卡信息
        /// </summary>
        public async Task SaveMemberCardInfo(MemberOpenCardResponse result)
        {
            // A CardId of zero or less means no card came back from opening, so the method does
            // nothing.
            if (result.CardId > 0)
            {
                // The card is reloaded by id, and the order is only updated when the reloaded
                // CardId is also positive.
                CardDetailVModel cardDetail = await new MemberApi().GetMemberCardById(result.CardId);

                //保存会员卡信息到订单
                if (cardDetail.CardId > 0)
                {
                    await ((MainWindow)amwf.Container).InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        // Login skips the password check and passes true where
                        // UserCouponWithoutPay passes the dialog's HasCheckCardPwd.
                        await amwf.Service.MemberLogin(cardDetail, MemberLoginType.WithoutCheckPassword, true);

                        //NOTE:获取会员全部优惠券并保存

                        if (cardDetail.CouponCount > 0)
                        {
                            var couponApi = new CouponApi();
                            List<BaseCouponVModel> coupons =
                                await couponApi.QueryCouponList(cardDetail.MemberId, new List<long>(), true);
                            if (coupons != null)
                            {
                                await amwf.Service.SaveCoupons(coupons);
                            }
                        }

                        await amwf.RefreshOrderDishes();
                        isSuccess = true;
                    });

                    //有积分的才弹窗提示
                    if (cardDetail.Integral > 0)
                    {
                        // The HTML prompt shows the serial number, balance, points and coupon
                        // count. It appears only when Integral is above zero and after the loading
                        // block has completed.
                        string content = $"<div class='font-30'>会员卡&nbsp;&nbsp;<b>{cardDetail.CardSerialNo}</b>&nbsp;&nbsp; 余额为&nbsp;&nbsp;<span style='color:red'>{cardDetail.Balance.RemoveTrailingZeros()}</span>!</div>"
                                     + $"<div class='mt-3 w-100'>积分为：<span style='color:orangered'>{cardDetail.Integral.RemoveTrailingZeros()}</span>!</div>"
                                     + $"<div class='mt-3 w-100'>优惠券数<span style='color:orangered'>{cardDetail.CouponCount}</span></div>";
                        await ((MainWindow)amwf.Container).AlertDialog.ShowInfoMessage(content, AlertDialogType.IntegralBalanceQuery, true);
                    }
                }
            }
        }

        /// <summary>
        /// 保存优惠券信息
        /// </summary>
        private async Task SaveCardCouponInfo(CardDetailVModel card, BaseCouponVModel coupon)
        {
            bool isOk = false;
            await ((MainWindow)amwf.Container).InvokeInLoadingWithLoadingTimer(async () =>
            {
                // This path logs in with ScannedFaceNumberToValidate and false, and it fetches
                // coupons without first checking CouponCount.
                await amwf.Service.MemberLogin(card, MemberLoginType.ScannedFaceNumberToValidate, false);

                List<BaseCouponVModel> coupons =
                    await new CouponApi().QueryCouponList(card.MemberId, new(), true);
                if (coupons != null)
                {
                    await amwf.Service.SaveCoupons(coupons);
                }

                isOk = true;
            });
        }

        public async Task BuyerConfirm(decimal inputAmount = 0)
        {
            // The order id is read from Service here because Service is set to null later in this
            // method. RefundChangeMoney is always false.
            FreeOrderParamVModel freeParam = new FreeOrderParamVModel
            {
                RefundChangeMoney = false, OrderId = amwf.Service.OrderLogic.Consumption.Id
            };

            // Only a SnackFree order goes through SnackFreeOrder; every other OrderProperty uses
            // StandartFreeOrder.
            if (amwf.Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.SnackFree)
            {
                await amwf.Service.SnackFreeOrder(freeParam);
            }
            else
            {
                await amwf.Service.StandartFreeOrder(freeParam);
            }

            // The order of these steps matters: close the sender, clear Service, mark success,
            // then run AfterSettled. Anything after the clearing step must not rely on
            // amwf.Service.
            await ev.Sender.Close();

            amwf.Service = null;
            isSuccess = true;
            await amwf.AfterSettled();
        }

        public async Task SaveSnackOrder(bool createNewOrder = false)
        {
            // The parameters are fixed: sale-out checking, cross-dish, kitchen bill printing and
            // order-dish are all true. The operator comes from LocalData's current staff.
            OrderDishParam param = new OrderDishParam
            {
                CheckSaleout = true,
                IsCrossDish = true,
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                PrintKitBill = true,
                IsOrderDish = true
            };
            await amwf.Service.SaveSnackOrder(param, createNewOrder);

            // The confirmation message appears only when a new order was requested; it tells the
            // user the order was placed in the order center.
            if (createNewOrder)
            {
                await amwf.Container.AlertDialog.ShowInfoMessage("下单成功，订单已放至订单中心！");
            }

            isSuccess = true;
        }
    }
}
