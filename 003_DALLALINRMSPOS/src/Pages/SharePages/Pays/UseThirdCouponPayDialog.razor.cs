/*
 * A Blazor dialog for applying a third-party group-buy coupon to an order; it works on deep clones
 * of the coupon and of the Settle order, so the caller's order is not modified here. On start it
 * runs a trial use of the coupon on a scratch clone (tryUsedInfo). In normal mode that trial count
 * is the ceiling for the real coupon payment, which is built on copyOrderLogic (realUsedInfo). In
 * order-dish mode the coupon's dish is added to the scratch order and the trial count itself is
 * what the user adjusts. The add, change and subtract handlers adjust the count, checking it
 * against the trial ceiling (normal mode) or AvailableNum and the per-order limit (order-dish
 * mode). Submit returns a clone of the chosen coupon details.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using OrderAmountLogic = DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

    public partial class UseThirdCouponPayDialog : BaseDialog<UseThirdCouponPayDialogResult>
    {
        /// <summary>
        /// The caller's order; this class only reads it to count earlier coupon pays and to make
        /// clones.
        /// </summary>
        [Parameter] public OrderAmountLogic.ConsumptionLogic Settle { get; set; }
        [Parameter] public ThirdCouponPrepareResponseModel Coupon { get; set; }
        [Parameter] public BiPaymentPatternInfo CurrentPay { get; set; }
        [Parameter] public ThirdPlatformType PlatformType { get; set; }
        
        [Parameter] public string PlatformTypeName { get; set; }
        
        [Parameter] public bool IsOrderDish { get; set; }
        
        [Parameter]
        public DishPriceModel Dish { get; set; }

        /// <summary>
        /// Working clone of Settle that holds the real coupon payment in normal mode;
        /// GetDeductionAmount and GetDeductionNum read its Pays.
        /// </summary>
        private OrderAmountLogic.ConsumptionLogic copyOrderLogic;
        
        /// <summary>
        /// Trial result from a second clone; in normal mode its UsedCouponNum caps the real count,
        /// in order-dish mode it is the selected count that Submit returns.
        /// </summary>
        private OrderAmountLogic.ConsumptionPayData tryUsedInfo;
        
        private ThirdCouponPrepareResponseModel coupon;

        /// <summary>
        /// Real pay entry on copyOrderLogic in normal mode; null until the first add or change, and
        /// reset to null when subtracting reaches zero.
        /// </summary>
        private OrderAmountLogic.ConsumptionPayData realUsedInfo;
        
        /// <summary>
        /// True when currentUsedNum plus coupons already spent on successful group-pay entries of
        /// Settle with the same CouponId stays within the per-order limit; limit type 0 means
        /// int.MaxValue. Example: limit 3 with 1 already paid allows 2 (1+2=3) but rejects 3.
        /// </summary>
        private bool CheckOrderDishMaxCanUseNum(int currentUsedNum)
        {
            var maxOrder = coupon.ThirdCouponTemplateVModel.PreferentialConfig.PreOrderLimitType == 0
                ? Int32.MaxValue
                : coupon.ThirdCouponTemplateVModel.PreferentialConfig.PreOrderLimitNum;

            // A null Pays list yields a null sum, which GetValueOrDefault below treats as 0.
            var tempNum = Settle.Pays?.Where(t => t.Pay.IsSuccessPay && DataCache.IsGroupPay(t.Pay.PaymentPatternType) &&
                                                  t.Pay.CouponId == tryUsedInfo?.CouponId)
                .Sum(t => t.Pay.CouponCounts);
            if (tempNum.GetValueOrDefault() + currentUsedNum > maxOrder)
            {
                return false;
            }

            return true;
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            
            await Invoke(async () =>
            {
                // The trial runs on orderLogic, a clone of the clone, so trial pays never reach
                // copyOrderLogic.
                coupon = Coupon.DeepCloneByEmit();
                copyOrderLogic = Settle.DeepClone();
                var orderLogic = copyOrderLogic.DeepClone();
                if (!IsOrderDish)
                {
                    tryUsedInfo = orderLogic.TryUseThirdGroupCoupon(coupon.ThirdCouponTemplateVModel,
                        (PaymentPatternType)CurrentPay.PaymentPatternType, coupon.AvailableNum);
                }
                else
                {
                    // Adds one order item built from Dish and its first spec to the scratch order,
                    // giving the coupon an item to apply to.
                    var orderItemDta = BusinessLogicBiz.OrderOneDish(Dish, Dish.Specs.FirstOrDefault(), new decimal(999));
                    orderLogic.AddToShopCart(new List<OrderItemData>()
                    {
                        orderItemDta
                    }, false, false);
                    // In order-dish mode the trial asks for a single coupon.
                    tryUsedInfo = orderLogic.TryUseThirdGroupCoupon(coupon.ThirdCouponTemplateVModel,
                        (PaymentPatternType)CurrentPay.PaymentPatternType, 1);
                    // If the trial count would exceed the per-order limit with earlier pays, zero
                    // it so the step below retries.
                    if (CheckOrderDishMaxCanUseNum(tryUsedInfo.ThirdCouponExtraVm.UsedCouponNum) == false)
                    {
                        tryUsedInfo.ThirdCouponExtraVm.UsedCouponNum = 0;
                    }
                }

                // A zero count in order-dish mode triggers one attempt to select a coupon;
                // AddDeductionCoupon rechecks the limit and shows an error instead if it is still
                // exceeded.
                if (IsOrderDish && tryUsedInfo.ThirdCouponExtraVm.UsedCouponNum == 0)
                {
                    await AddDeductionCoupon(coupon, 1);
                }
            });
        }
        
        /// <summary>
        /// Sums PaidAmount of copyOrderLogic pays matching realUsedInfo's Id; with no match or no
        /// realUsedInfo the result is 0.
        /// </summary>
        private decimal GetDeductionAmount()
        {
            var amount = copyOrderLogic.Pays.Where(t => t.Pay.Id == realUsedInfo?.Id)?.Sum(t => t.Pay.PaidAmount);
            if (amount == null)
            {
                return decimal.Zero;
            }

            return amount.GetValueOrDefault();
        }

        /// <summary>
        /// Current coupon count on the real pay entry, or 0 when it does not exist.
        /// </summary>
        private int GetDeductionNum()
        {
            var usedCouponNum = copyOrderLogic.Pays.FirstOrDefault(t => t.Pay.Id == realUsedInfo?.Id)?.Pay?.ThirdCouponExtraVm?.UsedCouponNum;
            return usedCouponNum.GetValueOrDefault();
        }

        /// <summary>
        /// Normal mode: the new count is current plus num and is rejected with an error if above
        /// the trial ceiling; the first call creates the pay entry, later calls set CouponCounts
        /// and recalculate. Example: ceiling 3, current 2, num 1 gives 3; num 2 would give 4 and is
        /// rejected.
        /// </summary>
        private async Task AddDeductionCoupon(ThirdCouponPrepareResponseModel coupon, int num)
        {
            await Invoke(async () =>
            {
                if (IsOrderDish == false)
                {
                    var tempNum = GetDeductionNum();
                    if (tempNum + num > tryUsedInfo.ThirdCouponExtraVm.UsedCouponNum)
                    {
                        await AlertDialog.ShowErrorMessage("无法使用更多的券");
                        return;
                    }
                    else
                    {
                        tempNum += num;
                    }

                    if (realUsedInfo == null)
                    {
                        realUsedInfo = copyOrderLogic.TryUseThirdGroupCoupon(coupon.ThirdCouponTemplateVModel,
                            (PaymentPatternType)CurrentPay.PaymentPatternType, tempNum);
                    }
                    else
                    {
                        realUsedInfo.CouponCounts = tempNum;
                        copyOrderLogic.CalcConsumptionAmount(false, false, false, false);
                    }
                }
                else
                {
                    // Order-dish mode ignores num: it adds one, clamps to AvailableNum, and leaves
                    // the count unchanged if the per-order limit fails.
                    var tempNum = tryUsedInfo.ThirdCouponExtraVm.UsedCouponNum;
                    tempNum++;

                    if (tempNum > coupon.AvailableNum)
                    {
                        tempNum = coupon.AvailableNum;
                    }

                    if (CheckOrderDishMaxCanUseNum(tempNum))
                    {
                        tryUsedInfo.ThirdCouponExtraVm.UsedCouponNum = tempNum;
                    }
                    else
                    {
                        await AlertDialog.ShowErrorMessage(
                        $"超过了每单使用限制{coupon.ThirdCouponTemplateVModel.PreferentialConfig.PreOrderLimitNum}张");
                    }
                }
            });
        }

        /// <summary>
        /// Normal mode sets the absolute count to num; a value above the trial ceiling shows an
        /// error but is still applied clamped, e.g. ceiling 3, num 5 applies 3. Order-dish mode
        /// instead adds num to the current trial count before the same clamp and limit check as
        /// adding.
        /// </summary>
        private async Task ChangeDeductionCouponNum(ThirdCouponPrepareResponseModel coupon, int num)
        {
            await Invoke(async () =>
            {
                if (IsOrderDish == false)
                {
                    var deductionNum = num;
                    if (deductionNum > tryUsedInfo.ThirdCouponExtraVm.UsedCouponNum)
                    {
                        await AlertDialog.ShowErrorMessage("无法使用更多的券");
                        deductionNum = tryUsedInfo.ThirdCouponExtraVm.UsedCouponNum;
                    }

                    if (realUsedInfo == null)
                    {
                        realUsedInfo = copyOrderLogic.TryUseThirdGroupCoupon(coupon.ThirdCouponTemplateVModel,
                            (PaymentPatternType)CurrentPay.PaymentPatternType, deductionNum);
                    }
                    else
                    {
                        realUsedInfo.CouponCounts = deductionNum;
                        copyOrderLogic.CalcConsumptionAmount(false, false, false, false);
                    }
                }
                else
                {
                    var tempNum = tryUsedInfo.ThirdCouponExtraVm.UsedCouponNum + num;

                    if (tempNum > coupon.AvailableNum)
                    {
                        tempNum = coupon.AvailableNum;
                    }

                    if (CheckOrderDishMaxCanUseNum(tempNum))
                    {
                        tryUsedInfo.ThirdCouponExtraVm.UsedCouponNum = tempNum;
                    }
                    else
                    {
                        await AlertDialog.ShowErrorMessage(
                        $"超过了每单使用限制{coupon.ThirdCouponTemplateVModel.PreferentialConfig.PreOrderLimitNum}张");
                    }
                }
            });
        }

        /// <summary>
        /// Normal mode subtracts num from the real count; at zero or below the pay entry is removed
        /// and realUsedInfo cleared, so the next add creates a fresh entry via
        /// TryUseThirdGroupCoupon.
        /// </summary>
        private async Task SubtractDeductionCoupon(ThirdCouponPrepareResponseModel coupon, int num)
        {
            await Invoke(async () =>
            {
                if (IsOrderDish == false)
                {
                    var deductionNum = GetDeductionNum();
                    deductionNum -= num;

                    if (deductionNum <= 0)
                    {
                        copyOrderLogic.Pays.RemoveAll(t => t.Pay.Id == realUsedInfo?.Id);
                        realUsedInfo = null;
                        copyOrderLogic.CalcConsumptionAmount(false, false, false, false);
                    }
                    else
                    {
                        realUsedInfo.CouponCounts = deductionNum;
                        copyOrderLogic.CalcConsumptionAmount(false, false, false, false);
                    }
                }
                else
                {
                    // Order-dish mode ignores num and steps down by one, with a floor of 0.
                    tryUsedInfo.ThirdCouponExtraVm.UsedCouponNum--;
                    if (tryUsedInfo.ThirdCouponExtraVm.UsedCouponNum < 0)
                    {
                        tryUsedInfo.ThirdCouponExtraVm.UsedCouponNum = 0;
                    }
                }
            });
        }

        /// <summary>
        /// Normal mode requires a real pay entry with a nonzero coupon count and nonzero paid
        /// amount, otherwise it shows an error. Order-dish mode closes only when the count is above
        /// zero and otherwise leaves the dialog open silently. The result carries a clone of the
        /// coupon details and the original Coupon parameter, not the local clone.
        /// </summary>
        public override Task Submit()
        {
            return Invoke(async () =>
            {
                if (IsOrderDish == false)
                {
                    if (realUsedInfo == null || realUsedInfo.ThirdCouponExtraVm.UsedCouponNum == 0 ||
                        realUsedInfo.PaidAmount == decimal.Zero)
                    {
                        await AlertDialog.ShowErrorMessage("不能使用此券");
                        return;
                    }

                    await Close(new UseThirdCouponPayDialogResult()
                        { PayCouponResult = realUsedInfo.ThirdCouponExtraVm.DeepCloneByEmit(), PrepareResponseModel = Coupon });
                }
                else if (tryUsedInfo.ThirdCouponExtraVm.UsedCouponNum > 0)
                {
                    await Close(new UseThirdCouponPayDialogResult()
                        { PayCouponResult = tryUsedInfo.ThirdCouponExtraVm.DeepCloneByEmit(), PrepareResponseModel = Coupon });
                }
            });
        }
    }
