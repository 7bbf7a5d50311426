/*
 * Turns a scanned code into an order line. HandleScanParse first looks the code up as a spec
 * barcode and orders one of that spec. Otherwise it reads the code as a scale label: it takes the
 * dish code from positions 2 to 6, reads the amount and/or weight according to the configured
 * layout, and orders that weight of the dish. A flag drops scans that arrive while another is
 * being handled.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Cores.Models;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 扫码点菜（点菜页、快餐点菜页的扫码枪和条码扫描操作调用）
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 扫码点菜

    /// <summary>
    /// 条码扫描操作：参数为扫到的条码
    /// </summary>
    private Task<bool> HandleBarcodeBuiness(OrderOpeationEventArg opeationEventArg)
    {
        // A null argument becomes a null string, which HandleScanParse rejects.
        return HandleScanParse(opeationEventArg.Arg?.ToString());
    }

    /// <summary>
    /// 扫码点菜：条码是菜品规格的条码（菜品规格关联的 Barcode）时点一份该规格的菜品并加入购物车；
    /// 否则按系统设置的条码秤格式（2位秤标识+5位菜品条码+金额/重量）解析条码秤标签，按标签重量点称重菜品。
    /// 只在点菜界面处理；处理中扫到的码丢弃。返回是否点了菜
    /// </summary>
    public async Task<bool> HandleScanParse(string scanValue)
    {
        if (string.IsNullOrWhiteSpace(scanValue) || isHandleBarcodeBuiness || PageType != OrderDishPageType.OrderDishPage)
        {
            return false;
        }
        // Cleared in finally, so an exception or an early return never leaves scanning blocked.
        isHandleBarcodeBuiness = true;
        try
        {
            var code = scanValue.Trim();
            var (item, specMap) = FindDishByBarcode(code);
            if (item != null)
            {
                var dish = item.DeepCloneByEmit();
                // 只点扫到的规格
                dish.Specs.RemoveAll(s => s.SpecId != specMap.SpecId);
                var data = await orderDishHelper.OrderDish(dish, 1, ListTypes, AllDishList);
                if (data.IsNullOrEmpty())
                {
                    return false;
                }
                await ShowAllDishList(data);
                await AfterOrderDish();
                return true;
            }

            // 条码秤标签：13位（类型1金额、2重量）或18位（类型3金额+重量、4重量+金额）
            var config = DataCache.Instance.OfflineConfig;
            // Example: flag 21 and code 2100123012507. The prefix 21 matches, the dish code is
            // 00123, the value sits at positions 7 to 11, and the last digit is not read.
            if (config == null || config.BarcodeScaleType <= 0 || (code.Length != 13 && code.Length != 18) || code[..2] != config.BarcodeScaleFlag)
            {
                return false;
            }
            var (scaleItem, scaleSpecMap) = FindDishByBarcode(code.Substring(2, 5));
            if (scaleItem == null || scaleItem.Dish.IsConfirmWeight != 1 || scaleItem.Dish.DishProperty != DishPropertyType.标品)
            {
                return false;
            }
            decimal amount = 0, weight = 0;
            switch (config.BarcodeScaleType)
            {
                // Type and length must agree. A 13-digit code with type 3 or 4, or an 18-digit
                // code with type 1 or 2, falls through to default and is rejected.
                case 1 when code.Length == 13:
                    amount = GetBarcodeScaleValue(code.Substring(7, 5), config.BarcodeScaleAmountDegree);
                    break;
                case 2 when code.Length == 13:
                    weight = GetBarcodeScaleValue(code.Substring(7, 5), config.BarcodeScaleWeightDegree);
                    break;
                case 3 when code.Length == 18:
                    amount = GetBarcodeScaleValue(code.Substring(7, 5), config.BarcodeScaleAmountDegree);
                    weight = GetBarcodeScaleValue(code.Substring(12, 5), config.BarcodeScaleWeightDegree);
                    break;
                case 4 when code.Length == 18:
                    weight = GetBarcodeScaleValue(code.Substring(7, 5), config.BarcodeScaleWeightDegree);
                    amount = GetBarcodeScaleValue(code.Substring(12, 5), config.BarcodeScaleAmountDegree);
                    break;
                default:
                    return false;
            }
            var scaleDish = scaleItem.DeepCloneByEmit();
            scaleDish.Specs.RemoveAll(s => s.SpecId != scaleSpecMap.SpecId);
            // 只有金额的标签按该规格售价折算重量
            if (weight <= 0 && amount > 0)
            {
                // Example: an amount of 6.78 at price 12 gives weight round(6.78 / 12, 3) = 0.565.
                var price = scaleDish.GetSaleInfo(scaleDish.Specs.FirstOrDefault()).SalePrice;
                if (price > 0)
                {
                    weight = Math.Round(amount / price, 3);
                }
            }
            // A spec without a positive price leaves the weight at 0, so the scan is rejected.
            if (weight <= 0)
            {
                return false;
            }
            // When the label carries a weight, any amount on it is ignored.
            await OrderHandScaleDish(scaleDish, weight);
            await AfterOrderDish();
            return true;
        }
        catch (MessageException ex)
        {
            // Business messages are shown as they are; other errors are also logged together with
            // the scanned value.
            await Container.AlertDialog.ShowErrorMessage(ex.Message);
            return false;
        }
        catch (Exception ex)
        {
            LogUtil.Error($"扫码点菜{scanValue}错误", ex);
            await Container.AlertDialog.ShowErrorMessage(ex.Message);
            return false;
        }
        finally
        {
            isHandleBarcodeBuiness = false;
        }
    }

    /// <summary>
    /// 按条码找可点的菜品及其规格关联（菜品规格关联的 Barcode）
    /// </summary>
    private (DishPriceModel? Dish, BiDishSpecMapInfo? SpecMap) FindDishByBarcode(string barcode)
    {
        if (ListDishes == null)
        {
            return (null, null);
        }
        // Several spec maps can share one barcode; the first whose dish and spec are both in
        // ListDishes wins.
        foreach (var specMap in DataCache.Instance.DishSpecMaps.Where(x => x.Barcode == barcode))
        {
            var dish = ListDishes.FirstOrDefault(x => x.Dish.DishId == specMap.DishId && x.Specs.Any(s => s.SpecId == specMap.SpecId));
            if (dish != null)
            {
                return (dish, specMap);
            }
        }
        return (null, null);
    }

    /// <summary>
    /// 条码秤标签中的金额/重量：5位数字按设置的小数位换算，如 00678 两位小数为 6.78
    /// </summary>
    private static decimal GetBarcodeScaleValue(string digits, string degree)
    {
        // Divides by 10 once for each unit of degree. Example: 01250 with degree 3 gives 1.25; a
        // degree that ToInt reads as 0 leaves 1250.
        var value = digits.ToDecimal();
        for (int i = 0; i < degree.ToInt(0); i++)
        {
            value /= 10;
        }
        return value;
    }

    #endregion
}
