/*
 * Lists the saved snack hang orders in a modal and lets the user either delete one or pick one up.
 * After the first render it loads the orders through OrderBusiness and turns each one's
 * HangContent into a ConsumptionLogic. These are kept in a dictionary keyed by the order record,
 * and the render tree reads that dictionary for the count, order type, dish names and total.
 * Deleting needs a permission check and a confirmation, then reloads the dictionary. Picking up an
 * order does nothing itself; it passes this dialog and the chosen order to the OnFetchHangOrder
 * callback.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components.Cores;
using System.Collections.Concurrent;

namespace DALLALIN.RMS.POS.Pages.Snack;


/// <summary>
/// 挂单取单对话框组件
/// </summary>
public class TakeSnakHangOrderDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Added to every element and to the raw markup, so the component's scoped style rules apply.
    /// </summary>
    private const string CssScope = "b-pz4foaaqjd";

    /// <summary>
    /// Pairs each hang order record with its deserialized amount logic, so rendering never parses
    /// HangContent again. It is empty, and shows a count of 0, until the first load finishes.
    /// </summary>
    private Dictionary<PosHangOrderInfo, ConsumptionLogic> _hangOrders =
        new Dictionary<PosHangOrderInfo, ConsumptionLogic>();

    /// <summary>
    /// 取单时的回调（参数：当前对话框、取回的挂单）
    /// </summary>
    [Parameter]
    public Func<TakeSnakHangOrderDialog, PosHangOrderInfo, Task>? OnFetchHangOrder { get; set; }

    /// <summary>
    /// Loading runs after the first render, not during initialization, so the dialog first appears
    /// empty and fills in once StateHasChanged runs.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // LoadHangOrder is synchronous; the awaited completed task only satisfies the
                // async lambda. StateHasChanged is needed because finishing OnAfterRenderAsync
                // does not trigger a render by itself.
                LoadHangOrder();
                await Task.CompletedTask;
                StateHasChanged();
            });
        }
    }

    /// <summary>
    /// 删除挂单
    /// </summary>
    private async Task DeleteHangOrder(PosHangOrderInfo hangOrder)
    {
        //删除的时候验证权限
        if (!await RightVerifyPower(PosOperateType.MarkOrderReCall)) return;

        // Only DialogResult.Yes goes on to delete; any other answer leaves the order untouched.
        var dialogResult = await AlertDialog.ShowConfirm("确定要删除此笔挂单吗？", "操作提示", true, true, Size.Small, "确认", "取消");

        if (dialogResult != DialogResult.Yes) return;

        // The list is reloaded after deletion so the removed order disappears. The handler runs as
        // an event callback, so the component renders again when it completes.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            //执行删除挂单
            await new ConsumptionService().DeleteHangOrder(hangOrder.Id);
            await AlertDialog.ShowInfoMessage("删除挂单成功！");
            LoadHangOrder();
        }, "删除挂单中...");
    }

    /// <summary>
    /// 加载挂单
    /// </summary>
    private void LoadHangOrder()
    {
        // Clearing before refilling keeps deleted orders from lingering and stops old entries
        // mixing with new ones.
        _hangOrders?.Clear();
        var hangOrders = new OrderBusiness().GetSnackHangOrders();
        foreach (var posHangOrderInfo in hangOrders)
        {
            // Assigning through the indexer overwrites an existing key instead of throwing the way
            // Add would on a duplicate.
            _hangOrders[posHangOrderInfo] = ConsumptionLogic.DeserializeAmountLogic(posHangOrderInfo.HangContent);
        }
    }

    /// <summary>
    /// 获取挂单
    /// </summary>
    private async Task FetchHangOrder(PosHangOrderInfo hangOrder)
    {
        // With no callback set, the pick-up button does nothing.
        if (OnFetchHangOrder != null)
        {
            await OnFetchHangOrder(this, hangOrder);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal hang-modal");
        builder.AddAttribute(2, "data-flag", "TakeSnakHangOrderDialog");
        builder.AddAttribute(3, CssScope);

        // 头部
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header hang-modal__header");
        builder.AddAttribute(6, CssScope);
        builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-pz4foaaqjd>挂单-取单</div>\r\n        ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "hang-modal__total");
        builder.AddAttribute(10, CssScope);
        builder.AddMarkupContent(11, "当前已存");
        builder.OpenElement(12, "span");
        builder.AddAttribute(13, CssScope);
        // The count comes from the dictionary, so it reads 0 until loading completes.
        builder.AddContent(14, _hangOrders.Count);
        builder.CloseElement();
        builder.AddMarkupContent(15, "单");
        builder.CloseElement();
        builder.AddMarkupContent(16, "\r\n        ");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "m-modal__close-btn hang-modal__close-btn");
        // The header close icon and the footer button both call the inherited Close method.
        builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(20, CssScope);
        builder.AddMarkupContent(21, "<i class=\"iconfont icon-modal-close\" b-pz4foaaqjd></i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(22, "\r\n\r\n    ");

        // 挂单列表
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "m-modal__body hang-modal__body");
        builder.AddAttribute(25, CssScope);
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "hang-list");
        builder.AddAttribute(28, CssScope);
        // Select pairs each entry with its zero-based position, and the label shows position plus
        // one. For example, the third entry reads 挂单3. Numbering follows the dictionary's
        // enumeration order.
        foreach (var (item, index) in _hangOrders.Select((item, i) => (item, i)))
        {
            // These locals are captured by the delete and pick-up lambdas. The foreach variable is
            // new on each pass, so every button acts on its own order.
            var order = item.Key;
            var logic = item.Value;

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "hang-order");
            builder.AddAttribute(31, CssScope);

            builder.OpenElement(32, "span");
            builder.AddAttribute(33, "class", "hang-order__mark-tag");
            builder.AddAttribute(34, CssScope);
            builder.AddMarkupContent(35, "挂单");
            builder.AddContent(36, index + 1);
            builder.CloseElement();
            builder.AddMarkupContent(37, "\r\n                    ");

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "hang-order__actions");
            builder.AddAttribute(40, CssScope);
            builder.OpenElement(41, "button");
            builder.AddAttribute(42, "class", "m-btn m-btn--sm m-btn--default");
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteHangOrder(order)));
            builder.AddAttribute(44, CssScope);
            builder.AddMarkupContent(45, "删除");
            builder.CloseElement();
            builder.AddMarkupContent(46, "\r\n                        ");
            builder.OpenElement(47, "button");
            builder.AddAttribute(48, "class", "m-btn m-btn--sm m-btn--primary");
            builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => FetchHangOrder(order)));
            builder.AddAttribute(50, CssScope);
            builder.AddMarkupContent(51, "取单");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(52, "\r\n\r\n                    ");

            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "hang-order__header");
            builder.AddAttribute(55, CssScope);
            builder.OpenElement(56, "div");
            // The modifier comes from the enum name; for example, OrderType.TakeAway gives
            // "hang-order__type-tag--TakeAway".
            builder.AddAttribute(57, "class", "hang-order__type-tag hang-order__type-tag--" + logic.MainOrder.Order.OrderType.ToString());
            builder.AddAttribute(58, CssScope);
            // Only TakeAway is labelled 外带; every other order type is shown as 堂食.
            builder.AddContent(59, logic.MainOrder.Order.OrderType == OrderType.TakeAway ? "外带" : "堂食");
            builder.CloseElement();
            builder.AddMarkupContent(60, "\r\n                        ");
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "hang-order__time");
            builder.AddAttribute(63, CssScope);
            builder.AddMarkupContent(64, "<span class=\"hang-order__time-label\" b-pz4foaaqjd>挂单时间</span>\r\n                            ");
            builder.OpenElement(65, "span");
            builder.AddAttribute(66, "class", "hang-order__time-value");
            builder.AddAttribute(67, CssScope);
            // The format shows month, day and 24-hour time with no year.
            builder.AddContent(68, order.CreatedOn.ToString("MM-dd HH:mm"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(69, "\r\n\r\n                    ");

            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "hang-order__footer");
            builder.AddAttribute(72, CssScope);
            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "hang-order__dishs");
            builder.AddAttribute(75, CssScope);
            // Only dish rows are listed, and package detail rows are left out so a package appears
            // once under its own name. For example, dish A, package detail B and dish C give
            // "A、C". With no matching rows the line is empty.
            builder.AddContent(76, string.Join("、", logic.OrderItems
                .Where(t => t.ItemType == OrderDishItemType.Dish && t.PackageFlag != OrderDishPackageFlag.PackageDetail)
                .Select(t => t.ItemName)));
            builder.CloseElement();
            builder.AddMarkupContent(77, "\r\n                        ");
            builder.OpenElement(78, "div");
            builder.AddAttribute(79, "class", "hang-order__amount");
            builder.AddAttribute(80, CssScope);
            builder.OpenElement(81, "span");
            builder.AddAttribute(82, "class", "b-cn-money");
            builder.AddAttribute(83, CssScope);
            // Shows the total stored in the deserialized logic; nothing is recalculated here.
            builder.AddContent(84, logic.Consumption.TotalActualAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(85, "\r\n\r\n    ");

        // 底部
        builder.OpenElement(86, "div");
        builder.AddAttribute(87, "class", "m-modal__footer");
        builder.AddAttribute(88, CssScope);
        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(91, CssScope);
        builder.OpenElement(92, "button");
        builder.AddAttribute(93, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(94, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(95, CssScope);
        builder.AddMarkupContent(96, "关闭");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
