/*
 * Turns scanner input and smart-tray tag reads on the single-item ordering page into ordered
 * dishes or a quick payment. HandleSinglePageBarcodeBusiness tries, in order: the shop's own
 * barcodes (deposit refunds), a dish picture code, a scale label carrying an amount and/or weight,
 * and finally a payment code. Scale labels go through the private OrderDish overload, which scales
 * the raw digits and converts them into a quantity and price before passing the item on to the
 * list-based OrderDish and AfterOrderDish. HandleSinglePageZhiPan orders one unit per tag read and
 * binds the tag uid to the new items. Each handler uses its own busy flag to drop input that
 * arrives while a previous one is still awaited.
 */
using BootstrapBlazor.Components;
using NetCoreServer;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using Flurl.Http;
using POS.Cores.OrderOpeationCalculates;
using DALLALIN.RMS.POS.Cores.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DALLALIN.RMS.Common.Api;

namespace DALLALIN.RMS.POS.Cores
{
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        /// <summary>
        /// 处理单品页订单的条码
        /// </summary>
        /// <param name="scanValue"></param>
        public override async Task HandleSinglePageBarcodeBusiness(string scanValue)
        {
            // A scan that arrives while an earlier one is still awaited is dropped, not queued;
            // the flag is cleared in finally, so an exception cannot leave scanning blocked.
            if (isHandleBarcodeBuiness)
                return;

            isHandleBarcodeBuiness = true;
            try
            {
                // Only the single page parses dish and scale barcodes. Every page type can still
                // reach the payment-code check below.
                if (PageType == OrderDishPageType.SinglePage)
                {
                    var barcodeRule = new DecodeBarcodeRule(scanValue);
                    // Any barcode recognised by DecodeBarcodeRule ends the handling here. Only
                    // deposit barcodes trigger an action, and a failed refund is shown to the user
                    // rather than only logged.
                    if (barcodeRule.IsDallalinBarcode)
                    {
                        if (barcodeRule.IsDespositBarcode)
                        {
                            try
                            {
                                await UIHelper.SnackRefundDeposit(Container.AlertDialog, barcodeRule.Barcode);
                            }
                            catch (Exception ex)
                            {
                                await Container.AlertDialog.ShowErrorMessage(ex.Message);
                            }
                        }
                        return;
                    }

                    if (scanValue.Length <= 13)
                    {
                        // A dish picture code of up to 13 characters is tried first. Any match
                        // returns at the end of this block, even when nothing was ordered, so a
                        // matching 13-character code is never read as a scale label.
                        var dish = ListDishes.Where(s => s.Dish.DishPictureCode == scanValue)?.FirstOrDefault();
                        if (dish != null)
                        {
                            // The cached dish is cloned before specs are removed, so ListDishes
                            // keeps its full spec list. Only a dish left with exactly one regular
                            // spec is ordered; otherwise the scan is ignored.
                            var temp = ObjectCopyUtil.DeepCloneByEmit(dish);
                            temp.Specs.RemoveAll(s => s.SpecNormsTypeCode != DishSpecNormsType.常规.GetDesc());
                            if (temp.Specs.Count == 1)
                                await OnOrderDish(new DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models.DishClickEventData { Dish = temp, Num = 1 });
                            return;
                        }
                    }

                    // Reached by codes of 13 characters or fewer that matched no dish, and by
                    // 18-character codes. Lengths 14 to 17 skip straight to the payment check.
                    if (scanValue.Length == 13 || scanValue.Length == 18)
                    {
                        var barcodeScaleType = DataCache.Instance.OfflineConfig.BarcodeScaleType;
                        // Scale labels are recognised only when a scale type is configured and the
                        // first two characters equal the configured flag. Characters 2 to 6 are
                        // then looked up as the dish picture code.
                        if (barcodeScaleType > 0 && scanValue[0..2] == DataCache.Instance.OfflineConfig.BarcodeScaleFlag)
                        {
                            var dishBarCode = scanValue.Substring(2, 5);
                            var item = ListDishes.Where(w => w.Dish.DishPictureCode == dishBarCode)
                                .FirstOrDefault();
                            // Only weighed standard dishes are ordered from a scale label. Any
                            // other match falls through to the payment check.
                            if (item != null && item.Dish.IsConfirmWeight == 1 && item.Dish.DishProperty == DishPropertyType.标品)
                            {
                                var dish = ObjectCopyUtil.DeepCloneByEmit(item);
                                dish.Specs.RemoveAll(s => s.SpecNormsTypeCode != DishSpecNormsType.常规.GetDesc());

                                // Field layout by scale type: 1 means a 13-character label whose
                                // chars 7–11 are the amount; 2 means the same field holds the
                                // weight; 3 means an 18-character label with the amount at 7–11
                                // and the weight at 12–16; 4 swaps those two fields. A type that
                                // does not fit the length falls through.
                                if (scanValue.Length == 13)
                                {
                                    if (barcodeScaleType == 1)
                                    {
                                        await OrderDish(dish, scanValue.Substring(7, 5).ToDecimal(), 0);
                                        return;
                                    }
                                    else if (barcodeScaleType == 2)
                                    {
                                        await OrderDish(dish, 0, scanValue.Substring(7, 5).ToDecimal());
                                        return;
                                    }
                                }
                                else if (scanValue.Length == 18)
                                {
                                    if (barcodeScaleType == 3)
                                    {
                                        await OrderDish(dish, scanValue.Substring(7, 5).ToDecimal(), scanValue.Substring(12, 5).ToDecimal());
                                        return;
                                    }
                                    else if (barcodeScaleType == 4)
                                    {
                                        await OrderDish(dish, scanValue.Substring(12, 5).ToDecimal(), scanValue.Substring(7, 5).ToDecimal());
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }

                // Payment handling continues only for OrderPropertyType.通吃 on the multi page, or
                // for 切后 on any page. All other combinations return silently.
                if (BusinessLogicBiz.GetBarcodeType(scanValue) != 0)
                {
                    if (Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.通吃 && PageType != OrderDishPageType.MultiPage)
                        return;

                    if (Service.OrderLogic.Consumption.OrderProperty != OrderPropertyType.通吃 && Service.OrderLogic.Consumption.OrderProperty != OrderPropertyType.切后)
                        return;

                    // The first quick-pay payment type whose code is one of the five listed is
                    // used.
                    var payType = DataCache.Instance.PaymentTypes.FirstOrDefault(x => x.QuicklyPay == 1 && (x.PaymentType.Equals("61") || x.PaymentType.Equals("62") || x.PaymentType.Equals("63") || x.PaymentType.Equals("66") || x.PaymentType.Equals("69")));
                    if (payType != null)
                    {
                        // The barcode is written onto a clone, so the cached payment type in
                        // DataCache is left unchanged.
                        var cloned = ObjectCopyUtil.DeepCloneByEmit(payType);
                        cloned.Barcode = scanValue;
                        _ = await ExecuteOpeation(new OrderOpeationEventArg
                        {
                            EventType = OrderOpeationEventType.Pay,
                            Arg = cloned,
                            Tag = new PayOpeationTagVModel { IsQuicklyPay = true }
                        });
                    }
                    else
                        await Container.AlertDialog.ShowErrorMessage("没有开启扫码支付");
                }
            }
            catch (Exception ex)
            {
                // Apart from the explicit dialogs above, failures are only logged, so the cashier
                // sees nothing.
                LogUtil.Error($"处理接收条码{scanValue}错误", ex);
            }
            finally
            {
                isHandleBarcodeBuiness = false;
            }
        }

        /// <summary>
        /// 处理条码，称重码转成重量
        /// </summary>
        /// <param name="dish"></param>
        private async Task OrderDish(DishPriceModel dish, decimal amount, decimal weight)
        {
            // A label whose amount and weight are both zero orders nothing.
            if (amount == 0 && weight == 0)
                return;

            // Raw label digits are integers and are divided by ten to the configured degree. For
            // example, "01250" with an amount degree of 2 gives 12.50, and "00750" with a weight
            // degree of 3 gives 0.750.
            var dishDecimal = DataCache.Instance.OfflineConfig.BarcodeScaleAmountDegree.ToInt(2);
            var weightDecimal = DataCache.Instance.OfflineConfig.BarcodeScaleWeightDegree.ToInt(3);

            if (dishDecimal > 0)
                amount = amount / (int)Math.Pow(10, dishDecimal);

            // Uses > 0 like the amount, so any positive weight degree divides the weight.
            if (weightDecimal > 0)
                weight = weight / (int)Math.Pow(10, weightDecimal);

            //扫码点菜不能手输重量和金额
            dish.Dish.IsConfirmWeight = 0;

            // The dish's own current-price setting is captured before it is cleared on the clone.
            // It is then restored on the ordered item's DishConfig, so only the ordering call sees
            // it as off.
            bool isCurrentPrice = dish.Dish.IsCurrentPrice == 1;
            // 强制直接修改菜品价格
            dish.Dish.IsCurrentPrice = 0;

            // With no weight, one unit is ordered, and the quantity is then rewritten from the
            // amount below.
            var item = (await orderDishHelper.OrderDish(dish, weight == 0 ? 1 : weight, ListTypes, ListDishes))?.FirstOrDefault();
            if (item != null)
            {
                item.DishConfig.IsCurrentPrice = isCurrentPrice;

                if (weight == 0)
                {
                    // The quantity is the amount divided by the unit price. For example, 12.50 /
                    // 25 gives an ItemNum of 0.5. A zero price throws, which the caller logs.
                    if (item.ItemOriginPrice > 0)
                        item.ItemNum = (amount / item.ItemOriginPrice).ToFixed(3);
                    else
                        throw new DALLALIN.RMS.Common.Exceptions.MessageException("菜品金额为0，操作失败");
                }
                else
                {
                    // A unit weight rate other than 0 or 1 converts the weight into units. For
                    // example, 0.75 × 1000 / 500 gives 1.5. If an amount is also present, the unit
                    // price becomes amount / quantity: 12.50 / 1.5 gives 8.33.
                    if (item.UnitWeightRate != 1 && item.UnitWeightRate != 0)
                        item.ItemNum = (weight * 1000 / item.UnitWeightRate).ToFixed(3);
                    else
                        item.ItemNum = weight;

                    if (amount > 0)
                        item.ItemOriginPrice = (amount / item.ItemNum).ToFixed(2);
                }

                item.ConfirmWeightStatus = OrderDishConfirmWeightType.扫码实际称重点菜;

                if (item.UseDoubleUnit)
                {
                    // Items with a double unit always count as one order unit, whatever weight was
                    // scanned.
                    item.OrderUnitNum = 1;
                }
                // The prepared item goes through the list-based OrderDish, followed by
                // AfterOrderDish, the same sequence the tray handler uses.
                await OrderDish(new List<OrderItemData>(1) { item });
                await AfterOrderDish();
            }
        }

        /// <summary>
        /// 处理单品页的智盘标签
        /// </summary>
        /// <param name="code"></param>
        /// <param name="tagUid"></param>
        public override async Task HandleSinglePageZhiPan(string code, string? tagUid)
        {
            // Tray reads are handled only on the single page and with a non-blank dish code. The
            // busy flag is checked only after those tests.
            if (PageType == OrderDishPageType.SinglePage && !string.IsNullOrWhiteSpace(code))
            {
                if (isHandleZhiPanBuiness)
                    return;
                isHandleZhiPanBuiness = true;
                try
                {
                    // Tray codes are matched on DishCode, not on the picture code used for
                    // barcodes.
                    var item = this.ListDishes.FirstOrDefault(x => x.Dish.DishCode == code);
                    if (item is null)
                        return;

                    // Once a tag uid is on any existing order item, further reads of that tag are
                    // ignored, so a tray lying on the reader is not ordered repeatedly. Reads
                    // without a uid are never deduplicated.
                    if (!tagUid.IsNullOrWhiteSpace())
                    {
                        // 如果已存在具备此标签注册信息的数据，跳过
                        if (this.Service?.OrderLogic?.OrderItems?.Any(x => x.BizExtraVm.ZhiPanTagUid == tagUid) == true)
                            return;
                    }

                    var dish = ObjectCopyUtil.DeepCloneByEmit(item);
                    // Only dishes with exactly one spec are ordered. Unlike the barcode path,
                    // specs are not filtered first, and AllDishList is passed instead of
                    // ListDishes.
                    if (dish.Specs.Count != 1)
                        return;
                    var data = await this.orderDishHelper.OrderDish(dish, 1, ListTypes, AllDishList);
                    if (data is null)
                        return;

                    // 如果该标签未注册过，则绑定标签
                    if (!tagUid.IsNullOrWhiteSpace())
                    {
                        // Every item returned for this read is stamped with the tag uid, and
                        // RefreshBizExtra is called with that item's updated BizExtraVm.
                        foreach (var d in data)
                        {
                            d.BizExtraVm.ZhiPanTagUid = tagUid;
                            d.RefreshBizExtra(d.BizExtraVm);
                        }
                    }

                    await OrderDish(data);
                    await AfterOrderDish();
                }
                catch (Exception ex)
                {
                    // Failures are logged only; the flag is still reset in finally.
                    LogUtil.Error($"处理智盘标签{code}错误", ex);
                }
                finally
                {
                    isHandleZhiPanBuiness = false;
                }
            }
        }
    }
}
