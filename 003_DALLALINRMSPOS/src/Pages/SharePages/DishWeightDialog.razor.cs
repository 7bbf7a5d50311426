/*
 * Edits the weight, price and order-unit quantity of one dish, then returns the dish through a
 * DishWeightDialogResult. On init it stores the Dish parameter and seeds the text fields from it.
 * The print-weight-bill default comes from the online config, and is forced off for shopping-cart
 * items. Scale readings arrive through HandleStable, while typed values arrive through
 * ManualChangeItem; both rewrite ItemNum and ItemOriginAmount on the same orderDish object. Submit
 * validates that object, may mark its weight confirmed, and closes the dialog with it.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public partial class DishWeightDialog
{
    /// <summary>
    /// 菜品数据
    /// </summary>
    [Parameter]
    public OrderItemData? Dish { get; set; }

    /// <summary>
    /// 最小重量
    /// </summary>
    [Parameter]
    public decimal MinWeight { get; set; }

    /// <summary>
    /// 是否配置重量
    /// </summary>
    [Parameter]
    public bool IsConfigWeight { get; set; }

    protected override bool RegisterEnterShortcutKey => false;

    /// <summary>
    /// Bound text for the order-unit quantity; it starts at "1" and is parsed again in Submit.
    /// </summary>
    private string orderUnitNum = "1";
    private string price = "0";

    private bool printWeightBill;

    private OrderItemData? orderDish;
    private PosLocalConfigVModel localConfig = new();

    private bool isStable;
    private string configWeight = "";

    // 获取原始单价，未修改前价格
    private decimal oldPrice;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await Invoke(() =>
        {
            orderDish = Dish!;
            // 原始单价
            oldPrice = orderDish.ItemOriginPrice;
            price = orderDish.ItemOriginPrice.ToStr();
            localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn())!;

            printWeightBill = DataCache.Instance.OnlineConfig.DefaultCheckPrintKitchenOrderWhenModifyingWeight == 1;
            // 购物车里面的称重菜不用打印称重单
            if (Dish!.IsShopCart)
            {
                printWeightBill = false;
            }

            configWeight = orderDish.ItemNum.ToString("g0");
            // A stored quantity of zero or less is shown as "1".
            orderUnitNum = orderDish.OrderUnitNum <= 0 ? "1" : orderDish.OrderUnitNum.ToString("g0");

            return Task.CompletedTask;
        });
    }

    private async Task HandleStable(decimal weight)
    {
        isStable = true;
        // A zero reading counts as not stable, but it still updates the item below.
        if (weight == 0)
        {
            isStable = false;
        }

        // 计算
        if (orderDish!.UnitWeightRate != 1 && orderDish.UnitWeightRate != 0)
        {
            orderDish.ItemNum = ((weight * 1000) / orderDish.UnitWeightRate).ToFixed(2);
        }
        else
        {
            orderDish.ItemNum = weight;
        }

        configWeight = orderDish.ItemNum.ToString("g0");

        // The amount is unit price times quantity, for example 12 × 2 = 24.
        orderDish.ItemOriginAmount = (orderDish.ItemOriginPrice * orderDish.ItemNum).ToFixed(2);

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    ///   手动更改称重重量
    /// </summary>
    private async Task ManualChangeItem()
    {
        // The typed price is parsed with oldPrice passed as the default value.
        orderDish!.ItemOriginPrice = price.ToDecimal(oldPrice);

        orderDish.ItemNum = configWeight.ToDecimal();
        orderDish.ItemOriginAmount = (orderDish.ItemOriginPrice * orderDish.ItemNum).ToFixed(2);

        await Task.CompletedTask;
    }

    // 打印称重单设置改变
    private async Task OnPrintSetChanged(bool v1)
    {
        // If the permission check fails, printWeightBill keeps its old value.
        if (!await RightVerifyPower(PosOperateType.打印称重单))
        {
            return;
        }

        printWeightBill = v1;
    }

    public override Task Submit()
    {
        return Invoke(async () =>
        {
            var itemQty = orderUnitNum.ToDecimal();
            // A positive quantity is required only when the dish has an order unit.
            if (orderDish!.OrderUnitId > 0 && itemQty <= 0)
            {
                await AlertDialog.ShowErrorMessage("请输入点单数量");
                return;
            }

            // The checks run in order and stop at the first failure, leaving the dialog open.
            if (MinWeight > 0 && orderDish.ItemNum < MinWeight)
            {
                await AlertDialog.ShowErrorMessage($"菜品最小重量不能小于{MinWeight}");
                return;
            }

            if (IsConfigWeight && orderDish.ItemNum <= 0)
            {
                await AlertDialog.ShowErrorMessage("请输入菜品重量");
                return;
            }

            if (orderDish.ItemName.IsNullOrWhiteSpace())
            {
                await AlertDialog.ShowErrorMessage("请输入菜品名称");
                return;
            }

            // The quantity is written back only after every check passes.
            orderDish.OrderUnitNum = itemQty;
            // 只有稳定之后，才需要修改成已确认
            if (isStable || MinWeight > 0)
            {
                orderDish.ConfirmWeightStatus = OrderDishConfirmWeightType.已确认;
            }

            await Close(new DishWeightDialogResult
            {
                IsStable = isStable,
                PrintWeightBill = printWeightBill,
                OrderDish = orderDish
            });
        });
    }

    private string OrderUnitNum
    {
        get => orderUnitNum;
        // Typed input is normalised through ToDecimal(0) before it is stored.
        set => orderUnitNum = value.ToDecimal(0).ToString("g0");
    }
}

// 自定义关闭参数
public class DishWeightDialogResult
{
    /// <summary>
    /// The edited dish that Submit passes back to the caller.
    /// </summary>
    public OrderItemData? OrderDish { get; set; }

    public bool PrintWeightBill { get; set; } = false;

    public bool IsStable { get; set; }
}
