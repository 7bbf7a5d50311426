/*
 * Shows a dialog listing the must-order items an order has triggered, takes a quantity for each,
 * and closes with either a "skip" result or the chosen items. OnInitializedAsync seeds a map of
 * quantity text keyed by item Id from each item's current ItemNum. The stepper inputs write into
 * that map as the user edits, and the render methods read it back to show ordered and missing
 * counts. Submit copies the map back onto the items, rejects a submission where no quantity is
 * positive, and otherwise closes with Status 1 and only the positive-quantity items.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components;
using WebMouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;

namespace DALLALIN.RMS.POS.Pages.SharePages;

/// <summary>
/// Builds its markup by hand in BuildRenderTree. Each helper uses its own block of sequence numbers
/// (0s, 10s, 30s, 100s, 200s, 300s), so the renderer's diff stays stable. Repeated cards reuse the
/// same numbers on each pass of the loop.
/// </summary>
public class MustOrderItemSelectDialog : BaseDialog<MustOrderItemSelectDialogResult>
{
    /// <summary>
    /// 必点商品列表
    /// </summary>
    [Parameter]
    public List<SaveOrderMustItemVModel> MustItems { get; set; } = null!;

    [Parameter]
    public ConsumptionLogic OrderLogic { get; set; } = default!;

    /// <summary>
    /// Added as a bare attribute to every element, and written into the raw markup strings, so the
    /// component's scoped style rules still match this hand-built tree.
    /// </summary>
    private const string ScopeAttribute = "b-326llchls1";

    /// <summary>
    /// Holds quantity text rather than numbers because the input component binds string values.
    /// Items that share an Id share one entry.
    /// </summary>
    private Dictionary<long, string> idNumMaps = new();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        foreach (var model in this.MustItems)
        {
            // RenderDishCard indexes this map directly, so every item must have an entry here
            // before any card is rendered.
            idNumMaps[model.Item.Id] = model.Item.ItemNum.ToString("g0");
        }
    }

    public override async Task Submit()
    {
        await base.Invoke(async () =>
        {

            foreach (var model in this.MustItems)
            {
                // Writes the edited quantities back onto the caller's item models. This happens
                // before validation, so the items are changed even when the error below is shown.
                model.Item.ItemNum = idNumMaps[model.Item.Id].ToInt();
            }

            // All returns true for an empty list, so an empty MustItems also ends with this error.
            if (MustItems.All(t => t.Item.ItemNum <= 0))
            {
                await AlertDialog.ShowErrorMessage("请选择加购商品");
                return;
            }
            // Only items with a positive quantity are returned. For example, quantities 2, 0 and 1
            // give a SelectItems list of two items.
            await this.Close(new MustOrderItemSelectDialogResult
            {
                Status = 1,
                SelectItems = this.MustItems.Where(t => t.Item.ItemNum > 0).Select(t => t.Item).ToList(),
            });
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal mustorder-modal");
        builder.AddAttribute(2, "data-flag", "MustOrderItemSelectDialog");
        builder.AddAttribute(3, ScopeAttribute);
        RenderHeader(builder);
        RenderBody(builder);
        RenderFooter(builder);
        builder.CloseElement();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-modal__header");
        builder.AddAttribute(12, ScopeAttribute);
        builder.AddMarkupContent(13, $"<div class=\"m-modal__title\" {ScopeAttribute}>需要加购的必点商品及数量规则</div>");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "m-modal__close-btn");
        // Calls Close with no result, unlike the footer's skip button, which closes with Status 0.
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create(this, () => Close()));
        builder.AddAttribute(17, ScopeAttribute);
        builder.AddMarkupContent(18, $"<i class=\"iconfont icon-modal-close\" {ScopeAttribute}></i>");
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "m-modal__body mustorder-modal__body");
        builder.AddAttribute(32, ScopeAttribute);

        // The body wrapper is always emitted, and the plan list only when there are items.
        if (!MustItems.IsNullOrEmpty())
        {
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "plan");
            builder.AddAttribute(35, ScopeAttribute);

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "plan__list");
            builder.AddAttribute(38, ScopeAttribute);

            foreach (var item in MustItems)
            {
                RenderDishCard(builder, item);
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void RenderDishCard(RenderTreeBuilder builder, SaveOrderMustItemVModel item)
    {
        // Only rule 1 has a fixed required quantity. Under any other rule mustNum is 0, so the
        // ordered-count block below is skipped for that card.
        decimal mustNum = item.MustOrderPlan.MustOrderRule == 1 ? item.MustNum : 0;

        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", "dish-card");
        builder.AddAttribute(102, ScopeAttribute);

        builder.OpenElement(103, "div");
        builder.AddAttribute(104, "class", "dish-card__main");
        builder.AddAttribute(105, ScopeAttribute);

        builder.OpenElement(106, "div");
        builder.AddAttribute(107, "class", "dish-card__info");
        builder.AddAttribute(108, ScopeAttribute);

        builder.OpenElement(109, "div");
        builder.AddAttribute(110, "class", "dish-card__info-control");
        builder.AddAttribute(111, ScopeAttribute);

        builder.OpenElement(112, "div");
        builder.AddAttribute(113, "class", "dish-card__name");
        builder.AddAttribute(114, ScopeAttribute);
        builder.AddContent(115, item.Item.ItemName);
        builder.AddContent(116, "[");
        builder.AddContent(117, item.Item.SpecName);
        builder.AddContent(118, "]");
        builder.CloseElement();

        if (mustNum > 0)
        {
            RenderOrderedCount(builder, item, mustNum);
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(130, "div");
        builder.AddAttribute(131, "class", "dish-card__desc");
        builder.AddAttribute(132, ScopeAttribute);
        builder.OpenElement(133, "div");
        builder.AddAttribute(134, ScopeAttribute);
        // TrigeType 1 means a specific item triggered the rule, and any other value is treated as
        // a category.
        if (item.TrigeType == 1)
        {
            builder.AddMarkupContent(135, "订单包含指定商品【");
        }
        else
        {
            builder.AddMarkupContent(136, "订单包含指定分类【");
        }
        builder.AddContent(137, item.TrigeTypeName);
        builder.AddMarkupContent(138, "】，");
        builder.AddContent(139, GetRuleText(item));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(150, "div");
        builder.AddAttribute(151, "class", "dish-card__control");
        builder.AddAttribute(152, ScopeAttribute);
        builder.OpenComponent<DallalinInput>(153);
        builder.AddComponentParameter(154, "Class", "dish-card__dallalin-stepper");
        builder.AddComponentParameter(155, "ShowButton", true);
        builder.AddComponentParameter(156, "InputType", DallalinInput.DallalinInputType.Int);
        builder.AddComponentParameter(157, "Max", "9999");
        builder.AddComponentParameter(158, "Min", "0");
        builder.AddComponentParameter(159, "Step", "1");
        builder.AddComponentParameter(160, "UseInputEvent", true);
        builder.AddComponentParameter(161, "Value", idNumMaps[item.Item.Id]);
        // Because the callback is created with this component as receiver, each change re-renders
        // the dialog, and RenderOrderedCount then shows the new count beside the name.
        builder.AddComponentParameter(162, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => idNumMaps[item.Item.Id] = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderOrderedCount(RenderTreeBuilder builder, SaveOrderMustItemVModel item, decimal mustNum)
    {
        // TryGetValue leaves numText null for an unknown Id. The parse is given 0 as its fallback.
        idNumMaps.TryGetValue(item.Item.Id, out var numText);
        decimal orderedNum = numText.ToDecimal(0);

        builder.OpenElement(200, "div");
        builder.AddAttribute(201, "class", "dish-card__acount");
        builder.AddAttribute(202, ScopeAttribute);

        builder.OpenElement(203, "span");
        builder.AddAttribute(204, ScopeAttribute);
        builder.AddMarkupContent(205, "已点");
        builder.OpenElement(206, "span");
        builder.AddAttribute(207, "class", "text-highlight");
        builder.AddAttribute(208, ScopeAttribute);
        builder.AddContent(209, orderedNum.ToString("g0"));
        builder.AddMarkupContent(210, "份");
        builder.CloseElement();
        builder.CloseElement();

        // The shortfall appears only while the entered amount is below the requirement. For
        // example, mustNum 3 with 1 entered shows "还需加购2份", and 3 or more entered hides this span.
        if (mustNum > orderedNum)
        {
            builder.OpenElement(211, "span");
            builder.AddAttribute(212, ScopeAttribute);
            builder.AddMarkupContent(213, "未点够必点数量，还需加购");
            builder.OpenElement(214, "span");
            builder.AddAttribute(215, "class", "text-highlight");
            builder.AddAttribute(216, ScopeAttribute);
            builder.AddContent(217, (mustNum - orderedNum).ToString("g0"));
            builder.AddMarkupContent(218, "份");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private static string GetRuleText(SaveOrderMustItemVModel item)
    {
        // Any rule other than 1 is described as self-select mode, with no quantity.
        if (item.MustOrderPlan.MustOrderRule != 1)
        {
            return "触发自选模式";
        }

        // MustOrderType 1 counts per person, and any other value counts per table. For example,
        // type 2 with a count of 2 gives "每桌必点2份【name】".
        var unit = item.MustOrderPlan.MustOrderType == 1 ? "人" : "桌";
        return $"每{unit}必点{item.MustOrderPlan.MustOrderTypeCount.ToString("g0")}份【{item.Item.ItemName}】";
    }

    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(300, "div");
        builder.AddAttribute(301, "class", "m-modal__footer");
        builder.AddAttribute(302, ScopeAttribute);

        builder.OpenElement(303, "div");
        builder.AddAttribute(304, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(305, ScopeAttribute);

        builder.OpenComponent<BootstrapBlazor.Components.Button>(306);
        builder.AddComponentParameter(307, "class", "m-modal__btn m-modal__btn--default");
        builder.AddComponentParameter(308, "OnClick",
            EventCallback.Factory.Create<WebMouseEventArgs>(this, () => Close(new MustOrderItemSelectDialogResult { Status = 0 })));
        builder.AddComponentParameter(309, "ChildContent", TextFragment("不加购，直接下单"));
        builder.CloseComponent();

        builder.OpenComponent<BootstrapBlazor.Components.Button>(310);
        builder.AddComponentParameter(311, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddComponentParameter(312, "OnClick",
            EventCallback.Factory.Create<WebMouseEventArgs>(this, () => Submit()));
        builder.AddComponentParameter(313, "ChildContent", TextFragment("加购并下单"));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    private static RenderFragment TextFragment(string text)
    {
        // AddMarkupContent inserts the text as raw markup without encoding, and this helper is
        // passed only the fixed button labels.
        return fragmentBuilder => fragmentBuilder.AddMarkupContent(0, text);
    }
}

/// <summary>
/// Returned when the dialog closes. Status says whether items were chosen, and SelectItems holds
/// the chosen items' OrderItemData with the entered quantities.
/// </summary>
public class MustOrderItemSelectDialogResult
{
    /// <summary>
    /// 0：不加购，1：加购
    /// </summary>
    public int Status { get; set; }

    /// <summary>
    /// 用户选择的商品信息
    /// </summary>
    public List<OrderItemData> SelectItems { get; set; } = null!;
}
