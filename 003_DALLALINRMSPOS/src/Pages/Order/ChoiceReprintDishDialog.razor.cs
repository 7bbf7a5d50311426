/*
 * Shows a dialog listing order dishes, each with its child dishes indented beneath it, and lets
 * the user tick which ones to reprint before returning them as a list of OrderItemData. The caller
 * passes in the view models, and the three check handlers change their IsChecked flags in place
 * and ask for a re-render. The render tree reads those flags back into the checkboxes. On confirm,
 * the flags are turned into the result: ticked parents go whole, and a partly ticked parent goes
 * as a copy holding only its ticked children. Cancel and the header close icon end the dialog
 * without a list.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Order;

public class ChoiceReprintDishDialog : BaseDialog<List<OrderItemData>>
{
    /// <summary>
    /// Blazor CSS-isolation scope attribute; it is added to every element written here, including
    /// inside raw markup strings, so the component's scoped styles match them.
    /// </summary>
    private const string Scope = "b-6ck6fzx3q3";

    [Parameter]
    public string Title { get; set; }
    [Parameter]
    public string TicketTypeName { get; set; }
    
    /// <summary>
    /// State of the select-all checkbox. CheckedAll flips it, and CheckedItem and CheckedChildItem
    /// recompute it from the top-level items.
    /// </summary>
    private bool isCheckedAll = false;
    
    /// <summary>
    /// Starts as an empty list, so OnConfirm and the check handlers can loop before a caller
    /// assigns anything. The render path still guards against a null list.
    /// </summary>
    private List<ChoiceReprintDishViewModel> viewModels = new ();
    /// <summary>
    /// The parameter writes straight into the backing field, so the dialog edits the caller's own
    /// view model objects rather than copies.
    /// </summary>
    [Parameter]
    public List<ChoiceReprintDishViewModel> ViewModels
    {
        get => viewModels;
        set => viewModels = value;
    }
    
    #region 加载方法

    /// <summary>
    /// 确认
    /// </summary>
    /// <returns></returns>
    private async Task OnConfirm()
    {
        // Checked parents are added by reference; a parent taken with only some of its children
        // is added as a copy, so the caller's OrderItemData objects keep their ChildItems.
        List<OrderItemData> SelectDishes = new();
        // 整理选中菜品数据
        foreach (var viewModel in viewModels)
        {
            var orderItemData = viewModel.OrderItemData;
            // A ticked parent is added whole, with all of its ChildItems as they stand, and its
            // child view models are not inspected.
            if (viewModel.IsChecked)
            {
                SelectDishes.Add(orderItemData);
                continue;
            }
            
            // For an unticked parent, each child is checked on its own, so partial selections
            // within a combo are kept.
            foreach (var childViewModel  in viewModel.ChildItems)
            {
                if (childViewModel.IsChecked)
                {
                    var childOrderItemData = childViewModel.OrderItemData;
                    
                    // The first checked child of an unchecked parent adds a copy of the parent
                    // with its ChildItems emptied, so only the checked children go out with it.
                    // For a parent with children A, B and C where only B is checked, the result
                    // holds the copy with ChildItems containing only B.
                    if (!SelectDishes.Contains(orderItemData))
                    {
                        // 如果选中菜品中不存在父菜品，则复制父菜品并清空其子菜品数据，添加父菜品
                        orderItemData = orderItemData.DeepCloneByEmit();
                        SelectDishes.Add(orderItemData);
                        // Only the copy is cleared; the caller's OrderItemData keeps all its
                        // children.
                        orderItemData.ChildItems.Clear();
                    }
                    
                    // After the copy is made, orderItemData points at it, so for every later
                    // ticked child Contains finds it and the child is just appended. For example,
                    // if B and C are ticked under parent P, B creates one copy of P holding B, and
                    // C is then added to that same copy, giving a single entry whose children are
                    // B and C.
                    orderItemData.ChildItems.Add(childOrderItemData);
                }
            }
        }

        // 不能不选，都不选给出提示
        if (SelectDishes.Count == 0)
        {
            await AlertDialog.ShowInfoMessage("请选择菜品");
            return;
        }
        
        // The list follows the order of viewModels, with each partial parent copy placed where its
        // first ticked child was found.
        await Close(SelectDishes);
    }

    /// <summary>
    /// 取消，关闭窗口
    /// </summary>
    /// <returns></returns>
    private async Task OnCancel()
    {
        // Closes without passing a selection list, as the header close icon also does.
        await Close();
    }
    #endregion

    #region 页面逻辑
    
    /// <summary>
    /// 全选事件
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    private async Task CheckedAll(bool v)
    {
        // The checkbox's new value v is not read. The method flips its own flag instead, so the
        // first click ticks every enabled item and the next one clears them.
        isCheckedAll = !isCheckedAll;
        foreach (var item in viewModels)
        {
            // Disabled (joint-package) parents keep whatever state they already had.
            if (!item.IsDisabled)
            {
                item.IsChecked = isCheckedAll;
            }
            
            // Children copy the parent's state after it has been updated. A child under a disabled
            // parent therefore follows that parent's unchanged state, and disabled children are
            // left as they are.
            foreach (var childItem in item.ChildItems)
            {
                if (!childItem.IsDisabled)
                {
                    childItem.IsChecked = item.IsChecked;
                }
            }
        }

        // The view models are changed in place, so nothing else would trigger a re-render.
        // StateHasChanged makes the checkboxes show the new flags, and the awaited completed task
        // only satisfies the async signature.
        StateHasChanged();
        await Task.CompletedTask;
    }
    
    /// <summary>
    /// 单个选项事件
    /// </summary>
    /// <param name="v"></param>
    /// <param name="item"></param>
    /// <returns></returns>
    private async Task CheckedItem(bool v, ChoiceReprintDishViewModel item)
    {
        // Clicks on a disabled row change nothing, including the select-all flag.
        if (item.IsDisabled)
        {
            return;
        }
        
        // The stored flag is toggled and v is ignored. Each click inverts the row, which relies on
        // Value being re-rendered from IsChecked afterwards.
        item.IsChecked = !item.IsChecked;

        // Every child is set to the parent's new state without checking its own IsDisabled, unlike
        // CheckedAll.
        foreach (var childItem in item.ChildItems)
        {
            childItem.IsChecked = item.IsChecked;
        }
        
        // Select-all shows ticked only when no top-level item is unticked. Child flags are not
        // looked at here.
        isCheckedAll = !viewModels.Exists(x => x.IsChecked == false);
        
        StateHasChanged();
        await Task.CompletedTask;
    }
    
    /// <summary>
    /// 单个选项子项目
    /// </summary>
    /// <param name="v"></param>
    /// <param name="item"></param>
    /// <param name="parentItem"></param>
    /// <returns></returns>
    private async Task CheckedChildItem(bool v, ChoiceReprintDishViewModel item, ChoiceReprintDishViewModel parentItem)
    {
        if (item.IsDisabled)
        {
            return;
        }
        
        item.IsChecked = !item.IsChecked;
        // The parent counts as ticked only when all of its children are. For example, with
        // children A and B both unticked, ticking A leaves the parent unticked, and then ticking B
        // ticks it. Unticking either one unticks the parent again.
        parentItem.IsChecked = !parentItem.ChildItems.Exists(x => x.IsChecked == false);
        // This runs after the parent is updated, so completing the last child's set can also turn
        // select-all on.
        isCheckedAll = !viewModels.Exists(x => x.IsChecked == false);
        
        StateHasChanged();
        await Task.CompletedTask;
    }
    
    #endregion

    #region 页面布局

    /// <summary>
    /// Hand-built render tree with a header, a scrollable list and a footer. Sequence numbers are
    /// fixed per source position, and rows inside the loops reuse the same numbers each time. With
    /// no keys set, Blazor matches repeated rows to their earlier versions by position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal choice-modal");
        builder.AddAttribute(2, "data-flag", "ChoiceReprintDishDialog");
        builder.AddAttribute(3, Scope);

        // 标题
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header choice-modal__header");
        builder.AddAttribute(6, Scope);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-modal__title");
        builder.AddAttribute(9, Scope);
        builder.AddContent(10, Title);
        builder.CloseElement();
        builder.AddMarkupContent(11, "\r\n        ");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "m-modal__close-btn");
        // The close icon passes null instead of a dish list.
        builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(null)));
        builder.AddAttribute(15, Scope);
        builder.AddMarkupContent(16, "<i class=\"iconfont icon-modal-close\" b-6ck6fzx3q3></i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(17, "\r\n\r\n    ");

        // 菜品列表
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "m-modal__body choice-modal__body");
        builder.AddAttribute(20, Scope);
        // A null or empty list skips the whole choose block and shows the no-data placeholder
        // markup instead.
        if (viewModels?.Count > 0)
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "m-modal-choose");
            builder.AddAttribute(23, Scope);
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "m-modal-choose__title");
            builder.AddAttribute(26, Scope);
            builder.AddContent(27, TicketTypeName);
            builder.CloseElement();
            builder.AddMarkupContent(28, "\r\n                ");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "m-modal-choose__content");
            builder.AddAttribute(31, Scope);
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "choose");
            builder.AddAttribute(34, Scope);
            foreach (var item in viewModels)
            {
                // Runs once for every top-level item on every render, before its row is written.
                // It is not called for child items.
                LogicBiz.GetDishFlags(item.OrderItemData);

                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "choose__item");
                builder.AddAttribute(37, Scope);
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "choose__col");
                builder.AddAttribute(40, Scope);
                builder.OpenElement(41, "label");
                builder.AddAttribute(42, "class", "choose__label");
                builder.AddAttribute(43, Scope);
                builder.OpenComponent<Checkbox<bool>>(44);
                builder.AddComponentParameter(45, "class", "choose__bs-checkbox");
                builder.AddComponentParameter(46, "IsDisabled", item.IsDisabled);
                // The lambda captures this iteration's item, since each foreach pass has its own
                // variable. Each checkbox therefore toggles its own view model.
                builder.AddComponentParameter(47, "OnValueChanged", new Func<bool, Task>(v => CheckedItem(v, item)));
                // Value flows one way from IsChecked. The handlers write the model, and the next
                // render pushes the new value back into the checkbox.
                builder.AddComponentParameter(48, "Value", item.IsChecked);
                builder.AddComponentParameter(49, "ShowAfterLabel", true);
                builder.CloseComponent();
                builder.AddMarkupContent(50, "\r\n                                            ");
                builder.OpenElement(51, "span");
                builder.AddAttribute(52, "class", "choose__title");
                builder.AddAttribute(53, Scope);
                builder.AddContent(54, item.OrderItemData.ItemName);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(55, "\r\n                                    ");
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "choose__col");
                builder.AddAttribute(58, Scope);
                builder.OpenElement(59, "span");
                builder.AddAttribute(60, "class", "choose__count");
                builder.AddAttribute(61, Scope);
                builder.AddContent(62, "x ");
                builder.AddContent(63, item.OrderItemData.ItemNum.DecimalToStr());
                builder.CloseElement();
                builder.AddMarkupContent(64, "\r\n                                        ");
                builder.OpenElement(65, "span");
                builder.AddAttribute(66, "class", "choose__unit");
                builder.AddAttribute(67, Scope);
                builder.AddContent(68, item.OrderItemData.UnitName);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(69, "\r\n                                    ");
                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "choose__col");
                builder.AddAttribute(72, Scope);
                builder.OpenElement(73, "span");
                builder.AddAttribute(74, "class", "choose__amount b-cn-money");
                builder.AddAttribute(75, Scope);
                builder.AddContent(76, item.OrderItemData.TotalOriginAmount);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Child rows use the same three-column layout as their parent, indented by a left
                // margin and emitted right after the parent's row.
                if (item.ChildItems?.Count > 0)
                {
                    foreach (var childItem in item.ChildItems)
                    {
                        builder.OpenElement(77, "div");
                        builder.AddAttribute(78, "class", "choose__item");
                        builder.AddAttribute(79, Scope);
                        builder.OpenElement(80, "div");
                        builder.AddAttribute(81, "class", "choose__col");
                        builder.AddAttribute(82, "style", "margin-left:1rem");
                        builder.AddAttribute(83, Scope);
                        builder.OpenElement(84, "label");
                        builder.AddAttribute(85, "class", "choose__label");
                        builder.AddAttribute(86, Scope);
                        builder.OpenComponent<Checkbox<bool>>(87);
                        builder.AddComponentParameter(88, "class", "choose__bs-checkbox");
                        builder.AddComponentParameter(89, "IsDisabled", childItem.IsDisabled);
                        // The parent view model is passed along so CheckedChildItem can recompute
                        // the parent's flag from its siblings.
                        builder.AddComponentParameter(90, "OnValueChanged", new Func<bool, Task>(v => CheckedChildItem(v, childItem, item)));
                        builder.AddComponentParameter(91, "Value", childItem.IsChecked);
                        builder.AddComponentParameter(92, "ShowAfterLabel", true);
                        builder.CloseComponent();
                        builder.AddMarkupContent(93, "\r\n                                                    ");
                        builder.OpenElement(94, "span");
                        builder.AddAttribute(95, "class", "choose__title");
                        builder.AddAttribute(96, Scope);
                        builder.AddContent(97, childItem.OrderItemData.ItemName);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(98, "\r\n                                            ");
                        builder.OpenElement(99, "div");
                        builder.AddAttribute(100, "class", "choose__col");
                        builder.AddAttribute(101, Scope);
                        builder.OpenElement(102, "span");
                        builder.AddAttribute(103, "class", "choose__count");
                        builder.AddAttribute(104, Scope);
                        builder.AddContent(105, "x ");
                        builder.AddContent(106, childItem.OrderItemData.ItemNum.DecimalToStr());
                        builder.CloseElement();
                        builder.AddMarkupContent(107, "\r\n                                                ");
                        builder.OpenElement(108, "span");
                        builder.AddAttribute(109, "class", "choose__unit");
                        builder.AddAttribute(110, Scope);
                        builder.AddContent(111, childItem.OrderItemData.UnitName);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(112, "\r\n                                            ");
                        builder.OpenElement(113, "div");
                        builder.AddAttribute(114, "class", "choose__col");
                        builder.AddAttribute(115, Scope);
                        builder.OpenElement(116, "span");
                        builder.AddAttribute(117, "class", "choose__amount b-cn-money");
                        builder.AddAttribute(118, Scope);
                        builder.AddContent(119, childItem.OrderItemData.TotalOriginAmount);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(120, "<div class=\"m-empty\" b-6ck6fzx3q3><div class=\"m-empty__text\" b-6ck6fzx3q3>暂无数据</div></div>");
        }
        builder.CloseElement();
        builder.AddMarkupContent(121, "\r\n\r\n    ");

        // 底部按钮
        builder.OpenElement(122, "div");
        builder.AddAttribute(123, "class", "m-modal__footer choice-modal__footer");
        builder.AddAttribute(124, Scope);
        // The select-all checkbox appears only when there are rows. The cancel and confirm buttons
        // are always rendered.
        if (viewModels?.Count > 0)
        {
            builder.OpenElement(125, "div");
            builder.AddAttribute(126, "class", "choose-all");
            builder.AddAttribute(127, Scope);
            builder.OpenComponent<Checkbox<bool>>(128);
            builder.AddComponentParameter(129, "class", "choose-all__bs-checkbox");
            builder.AddComponentParameter(130, "OnValueChanged", new Func<bool, Task>(v => CheckedAll(v)));
            builder.AddComponentParameter(131, "Value", isCheckedAll);
            builder.AddComponentParameter(132, "ShowAfterLabel", true);
            builder.AddAttribute(133, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddMarkupContent(134, "\r\n                    全选\r\n                ");
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.OpenElement(135, "div");
        builder.AddAttribute(136, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(137, Scope);
        builder.OpenElement(138, "button");
        builder.AddAttribute(139, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddAttribute(141, Scope);
        builder.AddMarkupContent(142, "取消");
        builder.CloseElement();
        builder.AddMarkupContent(143, "\r\n            ");
        builder.OpenElement(144, "button");
        builder.AddAttribute(145, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(146, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConfirm));
        builder.AddAttribute(147, Scope);
        builder.AddMarkupContent(148, "确定");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    #endregion
}
