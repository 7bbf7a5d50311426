/*
 * Lets the user pick one dish from ReplaceItems as a replacement and returns that pick on submit.
 * SelectReplaceItem stores the clicked dish in selectedItem, and Submit checks it before closing.
 * Cooking and portion changes each look up the dish's entry in CookingMappingDishIdList by ItemId
 * and build a DishMustRequestExtraVModel through OrderDishHelper. They then pass the change, the
 * dish and that model to the parent's callback.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public partial class GroupPackageReplaceDishDialog
{
    /// <summary>
    /// 可替换的列表
    /// </summary>
    [Parameter]
    public List<OrderItemData> ReplaceItems { get; set; }

    /// <summary>
    /// 菜品口味列表
    /// </summary>
    [Parameter]
    public Dictionary<long, List<BiDishRequestMapInfo>> CookingMappingDishIdList { get; set; }

    /// <summary>
    /// 口味选中后事件
    /// </summary>
    [Parameter]
    public Func<List<(BiRequestInfo, BiDishRequestTypeMapInfo)>, OrderItemData, DishMustRequestExtraVModel, Task> OnCookingSelected { get; set; }

    /// <summary>
    /// 改变分量事件
    /// </summary>
    [Parameter]
    public Func<(OrderItemData, int), OrderItemData, DishMustRequestExtraVModel, Task> OnChangeFeedingNum { get; set; }

    /// <summary>
    /// 选中的节点
    /// </summary>
    private OrderItemData selectedItem;

    /// <summary>
    /// 确定关闭弹窗
    /// </summary>
    public override async Task Submit()
    {
        // selectedItem stays null until SelectReplaceItem runs, so submitting without a click
        // shows an error and keeps the dialog open.
        if (selectedItem == null)
        {
            await AlertDialog.ShowErrorMessage("请选择替换菜");
            return;
        }

        await Close(selectedItem);
    }

    /// <summary>
    /// 选择替换菜品
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private Task SelectReplaceItem(OrderItemData item)
    {
        // A later click replaces the earlier pick, so only the last item clicked is submitted.
        this.selectedItem = item;

        // GetValueOrDefault yields null when the dish has no entry in the mapping, so the helper
        // receives null rather than an empty list; the dictionary itself must not be null.
        OrderDishHelper.GetDishMustRequestTypes(item.ItemId, CookingMappingDishIdList.GetValueOrDefault(item.ItemId));

        OrderDishHelper.CheckDishCookingMustChoice(item.ItemId, CookingMappingDishIdList, out var requestList, out var requestTypeList);

        return Task.CompletedTask;
    }

    /// <summary>
    /// 口味被选中
    /// </summary>
    /// <param name="dish"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    private async Task<OrderItemData> CookingSelected(OrderItemData dish, List<(BiRequestInfo, BiDishRequestTypeMapInfo)> data)
    {
        var extraVModel = OrderDishHelper.GetDishMustRequestTypes(dish.ItemId, CookingMappingDishIdList.GetValueOrDefault(dish.ItemId));

        // The parent must supply OnCookingSelected, since invoking a null delegate throws.
        await OnCookingSelected.Invoke(data, dish, extraVModel);

        return dish;
    }


    /// <summary>
    /// 改变分量
    /// </summary>
    /// <param name="dish"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    private async Task<OrderItemData> ChangeFeedingNum(OrderItemData dish, (OrderItemData, int) data)
    {
        var extraVModel = OrderDishHelper.GetDishMustRequestTypes(dish.ItemId, CookingMappingDishIdList.GetValueOrDefault(dish.ItemId));

        // As with cooking, the parent callback does the work and the same dish instance is
        // returned to the caller.
        await OnChangeFeedingNum.Invoke(data, dish, extraVModel);

        return dish;
    }

}
