/*
 * Shows a table's current order in a detail panel. The header shows table name, people count,
 * opening time and duration, who opened it, the commission person and the remark. The body shows
 * the ordered dishes and service fees, and the footer shows the dish count, the total and the
 * action buttons. Callers push an order in through Refresh, which makes the panel visible, waits
 * for a render, and then loads the dish list component that the render created. The action buttons
 * come from this device's local configuration, are filtered and relabelled by order state, and are
 * split between the grid and a "more" popover. Clicks are not handled here: each click raises
 * OnExecuteOrderFunc with the function type and the order's sign flag.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Models.Enums.Config;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Components.DallalinPopover;

namespace DALLALIN.RMS.POS.Pages.Restaurant;

public class TableOrderDetailComp : BaseComponent
{
    /// <summary>
    /// 执行桌台订单功能
    /// </summary>
    [Parameter]
    public EventCallback<ExecuteTablePageOrderFuncParam> OnExecuteOrderFunc { get; set; }

    /// <summary>
    /// When false, BuildRenderTree emits nothing at all. Refresh turns it on itself so the dish
    /// list component exists before it is loaded.
    /// </summary>
    [Parameter]
    public bool IsVisiable { get; set; }

    /// <summary>
    /// The order being shown, or null for the placeholder state in which every field renders "-".
    /// It is replaced only by Refresh.
    /// </summary>
    private TableOrderVModel _order;
    public TableOrderVModel Order { get { return _order; } }
    /// <summary>
    /// Table looked up from the cache by the order's TableId. The header uses its TablePeopleNum
    /// when the order is empty.
    /// </summary>
    private BiDiningTableInfo _table;

    /// <summary>
    /// Assigned by the reference capture in BuildRenderTree. That capture only runs while a
    /// non-empty order is rendered, so the field is set only after such a render.
    /// </summary>
    private OrderDishListComp compOrderDishList;
    /// <summary>
    /// Assigned only when the render produced overflow buttons. MoreFuncClick uses it to close the
    /// popover.
    /// </summary>
    private DallalinPopover moreFuncComp;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Set after every completed render. Refresh clears it and waits for it to become true again.
    /// </summary>
    bool isRender;
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        isRender = true;
    }


    /// <summary>
    /// 刷新订单列表
    /// </summary>
    /// <param name="order"></param>
    /// <returns></returns>
    public async Task Refresh(TableOrderVModel order)
    {
        // The table is cleared first so a previous order's table does not stay behind when the new
        // order is null.
        _table = null;
        _order = order;

        // A null order only needs a re-render into the "-" placeholders. Visibility and the dish
        // list are left as they are.
        if (order == null)
        {
            StateHasChanged();
            return;
        }

        // A missing TableId falls back to 0 for the cache lookup.
        _table = DataCache.Instance.GetTableById(_order?.TableId ?? 0);

        // The flag is cleared before requesting the render, so only a render that happens after
        // this point can satisfy the wait below.
        isRender = false;


        // The panel must be visible for the render to create the dish list component that is used
        // below.
        if (!IsVisiable)
        {
            IsVisiable = true;
        }

        StateHasChanged();

        //这里不能直接执行后续代码，否则会导致状态没刷新，而且Refresh执行的位置也是需要注意的，执行前菜品列表的组件需要是可见状态才行
        await WaitIf(() => isRender, 5);

        // Only non-empty orders render OrderDishListComp, so compOrderDishList is used only in
        // that case. It then receives the order's amount logic to rebuild its rows.
        if (!_order.IsEmpty)
        {
            await compOrderDishList.ResetAllOrderData(_order.OrderLogic);
        }


    }

    /// <summary>
    /// 执行功能
    /// </summary>
    /// <param name="funcType"></param>
    /// <returns></returns>
    private async Task DoFunc(TableOrderDetailFuncType funcType)
    {
        if (OnExecuteOrderFunc.HasDelegate)
        {
            // TableFlag is taken from the current order's SignFlag. This lets the handler identify
            // the order the button was pressed for.
            ExecuteTablePageOrderFuncParam param = new ExecuteTablePageOrderFuncParam()
            {
                FuncType = funcType,
                TableFlag = _order.SignFlag
            };
            if (funcType == TableOrderDetailFuncType.Repeal)
            {
                // A Repeal invocation carries a DialogCompOption in Tag for the handler to fill in.
                param.Tag = new DialogCompOption();//会在里面初始化
            }

            await OnExecuteOrderFunc.InvokeAsync(param);
        }
    }

    /// <summary>
    /// 获取需要显示的功能按钮列表
    /// </summary>
    /// <returns></returns>
    private List<TableOrderDetailFuncButtonVModel> GetDisplayFuncItems()
    {

        // The device's saved setting is merged with every function type except None. Only items
        // marked shown are kept, and they are sorted by SortIndex and converted. Items are dropped
        // when CanShowFunc rejects them (null) or when their label ends up blank, which happens
        // for PreSetted on an order that is neither Pending nor Dining.
        return PosLocalConfigVModel.InitLocalConfig(
                    DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn())?.TableOrderDetailFuncSetting,
                    Enum.GetValues<TableOrderDetailFuncType>().Where(t => t != TableOrderDetailFuncType.None).Cast<Enum>().ToList())
                .DragDropItems.Where(item => item.IsShow).OrderBy(item => item.SortIndex)
                .Select(ToDisplayFuncItem).Where(item => item != null && !item.Name.IsNullOrWhiteSpace()).ToList();

    }

    /// <summary>
    /// The grid has six slots. When there are more functions, the sixth slot holds the "more"
    /// button instead of a function.
    /// </summary>
    private const int MaxVisibleFuncCount = 6;

    /// <summary>
    /// 获取桌台详情主通知区按钮列表
    /// </summary>
    /// <param name="items"></param>
    /// <returns></returns>
    private List<TableOrderDetailFuncButtonVModel> GetMainDisplayFuncItems(List<TableOrderDetailFuncButtonVModel> items)
    {
        // Up to six functions all fit in the grid. For example, nine functions give five here, and
        // the other four go to the popover.
        if (items.Count <= MaxVisibleFuncCount)
        {
            return items;
        }

        // One slot is kept free for the "more" button. This is why the result is
        // MaxVisibleFuncCount - 1 items and not six.
        return items.Take(MaxVisibleFuncCount - 1).ToList();
    }

    /// <summary>
    /// 获取更多按钮项中的功能列表
    /// </summary>
    /// <param name="items"></param>
    /// <returns></returns>
    private List<TableOrderDetailFuncButtonVModel> GetMoreDisplayFuncItems(List<TableOrderDetailFuncButtonVModel> items)
    {
        // This mirrors GetMainDisplayFuncItems: with six or fewer functions there is no overflow.
        // Otherwise everything after the first five is returned, so the two lists always split the
        // input without overlap.
        if (items.Count <= MaxVisibleFuncCount)
        {
            return new List<TableOrderDetailFuncButtonVModel>();
        }

        return items.Skip(MaxVisibleFuncCount - 1).ToList();
    }

    /// <summary>
    /// 更多按钮项中的某个按钮被点击
    /// </summary>
    /// <param name="funcType"></param>
    /// <returns></returns>
    private async Task MoreFuncClick(TableOrderDetailFuncType funcType)
    {
        // The popover is hidden before the function runs, so it does not stay open over whatever
        // the handler shows.
        await moreFuncComp?.OnDisplay(false);
        await DoFunc(funcType);
    }

    /// <summary>
    /// 转换为桌台详情功能按钮
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private TableOrderDetailFuncButtonVModel ToDisplayFuncItem(DragDropItemVModel item)
    {
        // The configuration item's Id is the numeric value of the function type it stands for.
        var funcType = (TableOrderDetailFuncType)item.Id;

        // Returning null marks the item as hidden. GetDisplayFuncItems filters these out.
        if (!CanShowFunc(funcType))
        {
            return null;
        }

        var display = item.Name;
        if (funcType == TableOrderDetailFuncType.PreSetted)
        {
            // The label rules below apply only to a non-empty order. For a null or empty order the
            // configured name is kept.
            if (_order != null && !_order.IsEmpty)
            {
                // A Pending order shows the pre-settle button as "撤销预结". A Dining order keeps the
                // configured name. Any other status gets an empty name, which removes the button.
                if (_order.CurrentOrder.OrderStatus == DiningOrderStatus.Pending)
                {
                    display = "撤销预结";
                }
                else if (_order.CurrentOrder.OrderStatus != DiningOrderStatus.Dining)
                {
                    display = "";
                }
            }

        }
        else if (funcType == TableOrderDetailFuncType.LocalTable)
        {
            // A LockStatus of 1 switches the lock button to its unlock label. The function type
            // stays LocalTable either way.
            if (_order != null && !_order.IsEmpty
                && _order.CurrentOrder.LockStatus == 1)
            {
                display = "解锁桌台";
            }
        }
        else if (funcType == TableOrderDetailFuncType.Repeal)
        {
            // When the order has no items, the Repeal button is relabelled as the void-table
            // action. Its function type is unchanged.
            if (_order != null && !_order.IsEmpty
                && _order.CurrentOrderItems.IsNullOrEmpty())
            {
                display = "撤台作废";
            }
        }

        // Only the label changes with the order state. The function type passed on click is always
        // the configured one.
        return new TableOrderDetailFuncButtonVModel()
        {
            FuncType = funcType,
            Name = display
        };
    }

    /// <summary>
    /// 检查功能是否可以显示出来
    /// </summary>
    /// <param name="funcType"></param>
    /// <returns></returns>
    private bool CanShowFunc(TableOrderDetailFuncType funcType)
    {
        // Five function types are gated by LocalBusiness checks against the current order. Every
        // other type is always shown.
        switch (funcType)
        {
            case TableOrderDetailFuncType.MergeOrder:
                return LocalBusiness.CanMergeOrder(_order);
            case TableOrderDetailFuncType.PrintTableBill:
                return LocalBusiness.CanPrintTableBill(_order);
            case TableOrderDetailFuncType.PrintPreSetteBill:
                return LocalBusiness.CanPrintPreSettleBill(_order);
            case TableOrderDetailFuncType.ShareTable:
                return LocalBusiness.CanTableShare(_order);
            case TableOrderDetailFuncType.SwitTable:
                return LocalBusiness.CanSwitTable(_order);
            default:
                return true;
        }
    }

    /// <summary>
    /// 获取按钮的class
    /// </summary>
    /// <param name="funcType"></param>
    /// <returns></returns>
    private string GetFuncButtonClass(TableOrderDetailFuncType funcType, string name)
    {
        // The order-dish and settle buttons get their own colour classes whatever their label.
        switch (funcType)
        {
            case TableOrderDetailFuncType.ToOrderDishPage:
                return "m-btn m-btn--lg grid-btns__btn--brand";
            case TableOrderDetailFuncType.ToSettlePage:
                return "m-btn m-btn--lg m-btn--default grid-btns__btn--orange";
            default:
                //模糊判断名称长度
                if (name.Length >= 4)
                {
                    // Labels of four or more characters, such as "撤销预结" or "解锁桌台", get the
                    // no-padding variant so they fit the button. A two-character label keeps the
                    // default padding.
                    return "m-btn m-btn--lg m-btn--default grid-btns__btn--no-padding";
                }
                return "m-btn m-btn--lg m-btn--default";
        }
    }

    /// <summary>
    /// 渲染桌台详情
    /// </summary>
    /// <param name="builder"></param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing is emitted while hidden. This is also why compOrderDishList cannot exist until
        // the panel is made visible.
        if (!IsVisiable)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "table-detail");
        builder.AddAttribute(2, "data-flag", "TableOrderDetailComp");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "table-detail__header");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "detail-order");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "detail-order__item-header");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "detail-order__item detail-order__tablename");
        // A null order shows "-". Otherwise the table name comes from the order, even when the
        // order is empty.
        if (_order == null)
        {
            builder.AddContent(11, "-");
        }
        else
        {
            builder.AddContent(12, _order?.DisplayTableName);
        }
        builder.CloseElement();
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "detail-order__item detail-order__text-end");
        builder.OpenElement(15, "span");
        builder.AddAttribute(16, "class", "detail-order__people");
        // An empty order has no people count of its own, so the table's configured capacity is
        // shown instead.
        if (_order == null)
        {
            builder.AddContent(17, "-");
        }
        else if (_order.IsEmpty)
        {
            builder.AddContent(18, _table?.TablePeopleNum);
        }
        else
        {
            builder.AddContent(19, _order?.CurrentOrder?.PeopleNum);
        }
        builder.CloseElement();
        builder.AddContent(20, "人");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "detail-order__item");
        builder.AddContent(23, "开台时间：");
        // A null order is treated like an empty one, so the opening time, duration and opener all
        // show "-".
        if (_order?.IsEmpty ?? true)
        {
            builder.AddContent(24, "-");
        }
        else
        {
            builder.AddContent(25, _order.CurrentOrder.CreatedOn.ToString("HH:mm"));
        }
        builder.CloseElement();

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "detail-order__item");
        builder.AddContent(28, "开台时长：");
        if (_order?.IsEmpty ?? true)
        {
            builder.AddContent(29, "-");
        }
        else
        {
            // The open duration is measured from the order's creation time. The 999 argument is
            // passed through to CommonUtil.
            builder.AddContent(30, CommonUtil.GetTimeSpanDesc(_order.CurrentOrder.CreatedOn, 999));
        }
        builder.CloseElement();

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "detail-order__item");
        builder.AddContent(33, "开台人：");
        if (_order?.IsEmpty ?? true)
        {
            builder.AddContent(34, "-");
        }
        else
        {
            builder.AddContent(35, _order.CurrentOrder.CreatedName);
        }
        builder.CloseElement();

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "detail-order__item");
        // The container div is always emitted. The label and value appear only when the order has
        // a waiter id above zero.
        if (_order?.CurrentOrder?.WaiterId > 0)
        {
            builder.AddContent(38, "提成人：");
            if (_order.IsEmpty)
            {
                builder.AddContent(39, "-");
            }
            else
            {
                builder.AddContent(40, _order.CurrentOrder.WaiterName);
            }
        }
        builder.CloseElement();

        // The remark block is emitted only when the order has a non-blank TableRemark. When there
        // is no order or no remark, nothing at all is added.
        if (!(_order?.CurrentOrder?.TableRemark?.IsNullOrWhiteSpace() ?? true))
        {
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "detail-order__item");
            builder.AddContent(43, "备注：");
            builder.AddContent(44, _order.CurrentOrder.TableRemark);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "table-detail__body j-mouse-y-scroll");
        // Dishes and fees exist only for a non-empty order. An empty order leaves the scrollable
        // body blank.
        if (_order != null && !_order.IsEmpty)
        {
            builder.OpenComponent<OrderDishListComp>(47);
            builder.AddAttribute(48, "ShowSummaryItem", false);
            builder.AddAttribute(49, "EmtpyMsg", "没有已下单菜品");
            builder.AddComponentReferenceCapture(50, value => compOrderDishList = (OrderDishListComp)value);
            builder.CloseComponent();

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "service-list");
            // One fee component is rendered per entry in the order's fee list. Each gets the whole
            // amount logic together with its own fee.
            if (_order?.OrderLogic?.OrderFees?.Count > 0)
            {
                foreach (var fee in _order.OrderLogic.OrderFees)
                {
                    builder.OpenComponent<OrderServiceFeeComp>(53);
                    builder.AddAttribute(54, "AmountLogic", _order?.OrderLogic);
                    builder.AddAttribute(55, "ServiceFee", fee);
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "table-detail__footer");
        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "detail-total");

        builder.OpenElement(60, "div");
        builder.AddContent(61, "数量：");
        if (_order == null)
        {
            builder.AddContent(62, "-");
        }
        else if (_order.IsEmpty)
        {
            builder.AddContent(63, "-");
        }
        else
        {
            // Counts only ordered dish quantities. Shopping-cart items, non-dish items and the
            // items inside a package are excluded. For example, two dishes with ItemNum 2 and 1
            // plus a cart line of 3 show 3.
            var itemCount = _order?.CurrentOrderItems?
                .Where(t => !t.IsShopCart && t.ItemType == OrderDishItemType.Dish && t.PackageFlag != OrderDishPackageFlag.PackageItem)
                .Sum(t => t.ItemNum);
            // A null sum, from an order with no item list, is shown as 0.
            builder.AddContent(64, itemCount.GetValueOrDefault().ToString("g0"));
        }
        builder.CloseElement();

        builder.OpenElement(65, "div");
        builder.AddMarkupContent(66, "<span>总计:</span>");
        builder.OpenElement(67, "span");
        builder.AddAttribute(68, "class", "detail-total__value");
        builder.AddContent(69, "￥");
        if (_order == null)
        {
            builder.AddContent(70, "-");
        }
        else if (_order.IsEmpty)
        {
            builder.AddContent(71, "-");
        }
        else
        {
            // The total shown is the amount still to pay, taken from the order's amount logic.
            builder.AddContent(72, _order?.OrderLogic?.NeedPayAmount);
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Buttons are shown only for a non-empty order whose status comes before Completed in the
        // enum. Finished orders get a footer with totals only.
        if (_order != null && !_order.IsEmpty && _order.CurrentOrder.OrderStatus < DiningOrderStatus.Completed)
        {
            // The function list is rebuilt on every render because the labels and the visibility
            // checks depend on the current order state.
            var funcItems = GetDisplayFuncItems();
            var mainItems = GetMainDisplayFuncItems(funcItems);
            var moreItems = GetMoreDisplayFuncItems(funcItems);

            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "grid-btns");
            foreach (var funcItem in mainItems)
            {
                builder.OpenElement(75, "button");
                builder.AddAttribute(76, "class", GetFuncButtonClass(funcItem.FuncType, funcItem.Name));
                // Each lambda captures its own loop item, so every button raises its own function
                // type.
                builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DoFunc(funcItem.FuncType)));
                builder.AddContent(78, funcItem.Name);
                builder.CloseElement();
            }

            // The popover is rendered only when some functions overflowed the grid. With six or
            // fewer functions, no "more" button appears.
            if (!moreItems.IsNullOrEmpty())
            {
                builder.OpenComponent<DallalinPopover>(79);
                builder.AddAttribute(80, "HideParentNode", true);
                builder.AddAttribute(81, "ChildContent", (RenderFragment)(popoverBuilder => BuildMoreFuncPopover(popoverBuilder, moreItems)));
                builder.AddComponentReferenceCapture(82, value => moreFuncComp = (DallalinPopover)value);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 渲染更多按钮的弹出框
    /// </summary>
    /// <param name="builder"></param>
    /// <param name="moreItems"></param>
    private void BuildMoreFuncPopover(RenderTreeBuilder builder, List<TableOrderDetailFuncButtonVModel> moreItems)
    {
        // The tag is the visible "更多" button in the grid. The content holds the overflow buttons.
        builder.OpenComponent<DallalinPopoverTag>(0);
        builder.AddAttribute(1, "ClassName", "m-btn m-btn--lg m-btn--default grid-btns__btn--more");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(tagBuilder => tagBuilder.AddMarkupContent(0, "<span>更多</span>")));
        builder.CloseComponent();

        builder.OpenComponent<DallalinPopoverContent>(3);
        builder.AddAttribute(4, "ClassName", "table-detail-more-popover");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(contentBuilder => BuildMoreFuncButtons(contentBuilder, moreItems)));
        builder.CloseComponent();
    }

    /// <summary>
    /// 渲染更多按钮中的功能按钮
    /// </summary>
    /// <param name="builder"></param>
    /// <param name="moreItems"></param>
    private void BuildMoreFuncButtons(RenderTreeBuilder builder, List<TableOrderDetailFuncButtonVModel> moreItems)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "table-detail-more-popover__content");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "grid-btns");
        foreach (var funcItem in moreItems)
        {
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "class", GetFuncButtonClass(funcItem.FuncType, funcItem.Name));
            // Overflow buttons go through MoreFuncClick instead of DoFunc, so the popover closes
            // before the function runs.
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoreFuncClick(funcItem.FuncType)));
            builder.AddContent(7, funcItem.Name);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 桌台详情功能按钮
    /// </summary>
    private class TableOrderDetailFuncButtonVModel
    {
        /// <summary>
        /// 执行的功能类型
        /// </summary>
        public TableOrderDetailFuncType FuncType { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
    }
}
