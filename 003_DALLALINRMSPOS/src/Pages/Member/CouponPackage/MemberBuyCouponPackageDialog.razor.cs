/*
 * Drives a point-of-sale dialog in which a cashier sells a coupon package to the member card
 * passed in as a parameter. On initialization, LoadData fills the payment choices from the cached
 * payment types, fetches the coupon packages, keeps those whose scope covers all members or the
 * card's type, and selects the first one through OnCouponPackageChange. OnCouponPackageChange
 * narrows the payment choices by the package price and loads the package's coupon templates.
 * Pressing buy runs OnBuyCouponPackage: a permission check, input checks, a request built from the
 * card, package, payment, terminal and current handover, a collection dialog, and then the order
 * call, which closes the dialog with Yes on success. The isExcuting flag is shared across these
 * steps to stop a second purchase from starting while one is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using BootstrapBlazor.Components;

using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.BarcodePay;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Business.Services.MemberCard;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.CouponPackage;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Coupon;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.Member.CouponPackage
{
    public partial class MemberBuyCouponPackageDialog
    {
        /// <summary>
        /// Set just before the request is built and cleared on the error and cancel paths, so a
        /// second click while a payment is in progress returns early instead of placing another
        /// order.
        /// </summary>
        private bool isExcuting;

        /// <summary>
        /// Card the package is sold to; when it is null, LoadData skips fetching packages and the
        /// markup shows only the no-member message.
        /// </summary>
        [Parameter]
        public CardDetailVModel CurrentMemberCard { get; set; }

        /// <summary>
        /// Packages this card may buy, as filtered in LoadData; each entry's Id is compared with
        /// CurrentCouponPackage's Id to mark the selected row.
        /// </summary>
        private List<CouponPackageResponse> CouponPackages { get; set; } = new List<CouponPackageResponse>();
        /// <summary>
        /// Starts as an empty instance and becomes null when the filtered list is empty, because
        /// OnCouponPackageChange assigns its argument before checking it for null.
        /// </summary>
        private CouponPackageResponse CurrentCouponPackage { get; set; } = new CouponPackageResponse();

        /// <summary>
        /// Coupon templates of the selected package, reloaded on every package change and shown
        /// next to the package's per-template counts.
        /// </summary>
        private List<CouponTemplateResponse> CouponTemplates { get; set; } = new List<CouponTemplateResponse>();

        /// <summary>
        /// Payment methods offered in the picker, rebuilt by LoadPaymentData on each package
        /// change.
        /// </summary>
        private List<BiPaymentPatternInfo> AllPayments { get; set; } = new List<BiPaymentPatternInfo>();
        /// <summary>
        /// Payment used for the purchase; its PaymentPatternType chooses the collection dialog in
        /// OnBuyCouponPackage.
        /// </summary>
        private BiPaymentPatternInfo CurrentPayment { get; set; } = new BiPaymentPatternInfo();

        private BiStaffInfo curStaff { get; set; }



        protected async override Task OnInitializedAsync()
        {
            await LoadData();
            await base.OnInitializedAsync();
        }

        private async Task LoadData()
        {
            // Runs with the default price of zero, so before any package is chosen only the two
            // scan-type payments are offered; it runs again with the real price once a package is
            // selected.
            LoadPaymentData();


            if (CurrentMemberCard != null)
            {
                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    // The filter below keeps a package when its scope covers all members or lists
                    // the card's type id; for example, a package limited to type ids 3 and 5 is
                    // kept for a card of type 5 and dropped for a card of type 4.
                    CouponPackages = await new CouponApi().GetAllCouponPackage();
                    CouponPackages = CouponPackages.Where(t => (t.ScopeConfigModel.IsAllMember) ||
                    ((!t.ScopeConfigModel.IsAllMember) && t.ScopeConfigModel.CardTypeIds.Contains(CurrentMemberCard.CardTypeId))).ToList();

                    // Selecting the first remaining package also loads its payments and templates;
                    // with an empty list this sets CurrentCouponPackage to null.
                    await OnCouponPackageChange(CouponPackages.FirstOrDefault());
                    return true;
                });
            }
        }

        /// <summary>
        /// Builds AllPayments from the cached payment types: enabled entries of the Jhf_ShouMaBao,
        /// YuanJin_Pay and Virtual_Doudian types, or, when salePrice is zero, entries of only the
        /// first two types, so a free package cannot be paid through Virtual_Doudian.
        /// </summary>
        private void LoadPaymentData(decimal salePrice = 0)
        {
            var allPayment = DataCache.Instance.PaymentTypes;
            AllPayments = allPayment.FindAll(o => o.IsEnable == 1).FindAll(o => o.PaymentPatternType == (long)PaymentPatternType.Jhf_ShouMaBao || o.PaymentPatternType == (long)PaymentPatternType.YuanJin_Pay || o.PaymentPatternType == (long)PaymentPatternType.Virtual_Doudian);

            if (salePrice == 0)
            {
                AllPayments = allPayment.FindAll(o => (o.PaymentPatternType == (long)PaymentPatternType.Jhf_ShouMaBao || o.PaymentPatternType == (long)PaymentPatternType.YuanJin_Pay));
            }
            // Virtual_Doudian is preselected when present, otherwise the first entry, otherwise
            // null; for example, with a price of 99 and enabled YuanJin_Pay and Virtual_Doudian
            // entries, Virtual_Doudian is chosen, while with a price of 0 the YuanJin_Pay entry
            // is.
            CurrentPayment = AllPayments.Find(x => x.PaymentPatternType == (long)PaymentPatternType.Virtual_Doudian) ?? AllPayments.FirstOrDefault();
        }


        /// <summary>
        /// 查看券包详情
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private async Task GoCouponPackageDetail(CouponPackageResponse item)
        {
            // The dictionary key is the parameter name the detail dialog receives the package
            // under.
            var option = new DialogCompOption()
            {
                Title = "优惠券券包详情",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    { "CouponPackageInfo" , item}
                }
            };
            await AlertDialog.ShowDialog<CouponPackageDetailDialog, bool>(option);
        }

        /// <summary>
        /// 切换券包
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private async Task OnCouponPackageChange(CouponPackageResponse item)
        {
            // Assigned before the null check so that passing null clears the selection, which the
            // markup then shows as a prompt to choose a package.
            CurrentCouponPackage = item;
            if (item == null) return;
            // Payment choices depend on price, so they are recomputed for each package before its
            // templates load.
            LoadPaymentData(CurrentCouponPackage.Price);
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                CouponTemplates = await new CouponApi().GetCouponTemplateByPackageId(CurrentCouponPackage.Id);
            });
        }


        private async Task OnSubmit()
        {
            await OnBuyCouponPackage();
        }

        /// <summary>
        /// 购买券包
        /// </summary>
        /// <returns></returns>
        private async Task OnBuyCouponPackage()
        {
            await Invoke(async () =>
            {
                // The permission check comes first and returns before isExcuting is touched, so
                // nothing needs resetting on that path.
                if (await RightVerifyPower(PosOperateType.CouponPackageSell) == false)
                {
                    return;
                }

                if (CurrentPayment == null)
                {
                    await AlertDialog.ShowErrorMessage("请选择支付方式！");
                    isExcuting = false;
                    return;
                }


                if (CurrentCouponPackage == null)
                {
                    await AlertDialog.ShowErrorMessage("请选择优惠券券包！");
                    isExcuting = false;
                    return;
                }

                if (!CurrentMemberCard.IsStored)
                {
                    await AlertDialog.ShowErrorMessage("该卡不支持储值，无法购买！");
                    isExcuting = false;
                    return;
                }

                // Set only after every input check has passed; a click that arrives while a
                // purchase is running returns here.
                if (isExcuting) return;
                isExcuting = true;


                // OperationAmount and PayAmount both carry the package price; PaymentAccountType
                // starts as the pattern type and is replaced by the barcode's account type in the
                // scan branch; TradeNo joins the literal 200, the shop code and a snowflake id.
                var request = new BuyCouponPackageParamModel()
                {
                    BusinessType = BusinessType.Member_BuyCouponPackage,
                    PaymentPatternId = CurrentPayment.PaymentPatternId,
                    PaymentPatternName = CurrentPayment.PaymentPatternName,
                    PaymentPatternType = CurrentPayment.PaymentPatternType,
                    PaymentAccountType = CurrentPayment.PaymentPatternType,
                    TerminalType = ServiceContext.Current.RequestTerminal.TerminalType,
                    TerminalId = ServiceContext.Current.RequestTerminal.DeviceId,

                    BusinessDate = DataCache.Instance.CurrentBusinessDate,

                    HandoverId = await HandoverService.GetCurrentHandoverIdAsync(),
                    TradeNo = $"{200}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
                    BarCode = String.Empty,

                    BusinessId = 0,
                    CardId = CurrentMemberCard.CardId,
                    OperationAmount = CurrentCouponPackage.Price,
                    CouponPackageId = CurrentCouponPackage.Id,
                    PayAmount = CurrentCouponPackage.Price,
                    SalerId = 0,
                    JhfMerchantCode = String.Empty
                };


                // A payment type without a case below keeps this default response, so the order is
                // placed only if its IsPay is true.
                var paramModel = new ConfirmPaymentResponse();
                var PaymentPatternType = (PaymentPatternType)CurrentPayment.PaymentPatternType;
                switch (PaymentPatternType)
                {
                    // These pattern types share the amount-entry PaymentDialog, which receives the
                    // chosen payment and the package price as the amount due.
                    case PaymentPatternType.YuanJin_Pay:
                    case PaymentPatternType.Jhf_ShouMaBao:
                    case PaymentPatternType.Pay_Point:
                        {
                            var option = new DialogCompOption()
                            {
                                Title = $"{CurrentPayment.PaymentPatternName}收款",
                                IsKeyboard = true,
                                Size = Size.Small,
                                ComponentParamters = new Dictionary<string, object>{
                                    { "Payment", CurrentPayment },
                                    { "ParamModel", new ConfirmPaymentResponse(){PayAmount = request.OperationAmount } },
                                },

                            };
                            // A null result from the dialog counts as not paid at the IsPay check
                            // below.
                            paramModel = await AlertDialog.ShowDialog<PaymentDialog, ConfirmPaymentResponse>(option);
                        }
                        break;
                    // Virtual_Doudian collects a scanned payment code instead of an entered
                    // amount.
                    case PaymentPatternType.Virtual_Doudian:
                        {
                            var option = new DialogCompOption()
                            {
                                Title = $"{CurrentPayment.PaymentPatternName}收款",
                                IsKeyboard = true,
                                Size = Size.Small,
                                ComponentParamters = new Dictionary<string, object>{
                                    { "ParamModel", new ConfirmPaymentResponse(){PayAmount = request.OperationAmount } },
                                },

                            };
                            paramModel = await AlertDialog.ShowDialog<ScanPayDialog, ConfirmPaymentResponse>(option);
                        }

                        // A cancelled scan yields a null result, which leaves an empty barcode for
                        // the type check.
                        request.BarCode = paramModel?.BarCode ?? string.Empty;
                        // 以目前的情况，扫码就直接根据账户类型优先，因为支付码里面的字母已经代表了账户类型了
                        var barCodeType = BusinessLogicBiz.GetBarcodeType(request.BarCode);
                        // A code whose account type cannot be recognised stops the sale before any
                        // order call.
                        if (barCodeType == OnlinePaymentAccountType.None)
                        {
                            await AlertDialog.ShowErrorMessage("支付码输入错误");
                            isExcuting = false;
                            return;
                        }

                        //获取支付账号
                        var paymentAccount = BarcodePayService.GetForRecharge(barCodeType);
                        // GetForRecharge supplies the configured account for the detected type;
                        // without one the sale stops here.
                        if (paymentAccount == null)
                        {
                            await AlertDialog.ShowErrorMessage("未配置支付账号");
                            isExcuting = false;
                            return;
                        }

                        // For scanned payments the request carries the barcode's account type, not
                        // the pattern type, plus the merchant code of the found account.
                        request.PaymentAccountType = (long)barCodeType;
                        request.JhfMerchantCode = paymentAccount.JHFMerchantCode;
                        break;
                }



                // The order is placed only when the collection dialog reports the payment as
                // taken; otherwise the flag is cleared so the cashier can try again.
                if (paramModel?.IsPay == true)
                {

                    // The callback passed last also clears isExcuting, alongside the explicit
                    // reset in the failure branch.
                    var success = await InvokeInLoading(async () =>
                    {
                        // Card and payment are checked again inside the loading call; ThrowMsgExIF
                        // raises when its condition is true.
                        ThrowMsgExIF(!CurrentMemberCard.IsStored, $"该卡不支持储值，无法购买！");


                        ThrowMsgExIF(CurrentPayment == null, "请选择支付方式！");

                        var resp = await new BuyCouponPackageService().OrderPayAsync(request);
                        // Only ExecuteStatus 2 is treated as success; any other status shows the
                        // service's error message and keeps the dialog open.
                        if (resp.ExecuteStatus == 2)
                        {
                            await AlertDialog.ShowInfoMessage("支付成功");
                            return true;
                        }
                        else
                        {
                            await AlertDialog.ShowErrorMessage(resp.ExecuteErrorMsg);
                            isExcuting = false;
                            return false;
                        }

                    }, "加载中，请稍候...", null, () =>
                    {
                        isExcuting = false;
                        return Task.CompletedTask;
                    });

                    // The dialog closes with Yes only after a successful order, so its caller can
                    // tell a completed sale from a plain close.
                    if (success)
                    {
                        await Close(DialogResult.Yes);
                    }

                }
                else
                {
                    isExcuting = false;
                }

            });

        }
    }
}
