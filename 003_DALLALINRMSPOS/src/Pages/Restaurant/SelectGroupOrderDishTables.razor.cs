/*
 * Lets the user choose which of several orders' tables the current dish order goes to, then
 * returns the chosen order ids. The selection lives in selectIds. It starts from SelectedOrderIds
 * and changes when a table is tapped (OnSelect) or the select-all checkbox is toggled
 * (OnSelectAllChanged). Rendering reads it to mark items and to set the checkbox. Submit refuses
 * an empty selection and otherwise closes with the ids in a SelectGroupOrderDishTablesResult.
 * Cancel and the close icon close with no result.
 */
namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
    using DALLALIN.RMS.Common.Extends;
    using DALLALIN.RMS.POS.Components.Cores;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using BootstrapBlazor.Components;

    /// <summary>
    /// 选择本次下单的桌台
    /// </summary>
    public class SelectGroupOrderDishTables : BaseDialog<SelectGroupOrderDishTablesResult>
    {
        private const string CssScope = "b-1ora6z5ztl";

        /// <summary>
        /// 要选择的订单
        /// </summary>
        [Parameter]
        
        public List<OrderData> Orders { get; set; } = default!;

        /// <summary>
        /// 已经选中的
        /// </summary>
        [Parameter]
        public List<long> SelectedOrderIds { get; set; } = default!;

        /// <summary>
        /// The current selection, read by rendering, IsAllSelected and Submit.
        /// </summary>
        private List<long> selectIds = [];

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Takes the caller's list object itself, so OnSelect and clearing change that same
            // list until select-all replaces it with a new one.
            selectIds = SelectedOrderIds;
        }

        private bool IsAllSelected()
        {
            // Compares counts only: with 3 orders and 3 selected ids the checkbox shows checked,
            // and with 2 it shows unchecked.
            return selectIds.Count == Orders.Count;
        }

        private Task OnSelectAllChanged(bool selected)
        {
            if (selected)
            {
                // Builds a fresh list of every order id and replaces the previous list instance.
                selectIds = [.. Orders.Select(t => t.Id)];
            }
            else
            {
                selectIds?.Clear();
            }
            // The checkbox calls this through a plain Func rather than an EventCallback, so the
            // dialog re-renders only because of this explicit call.
            base.StateHasChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Toggles one id; the re-render comes from the EventCallback created for this component,
        /// so none is requested here.
        /// </summary>
        private void OnSelect(OrderData order)
        {
            if (selectIds.Contains(order.Id))
            {
                selectIds.Remove(order.Id);
            }
            else
            {
                selectIds.Add(order.Id);
            }
        }

        public override async Task Submit()
        {
            // A null or empty selection shows an error and keeps the dialog open.
            if (selectIds.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("请选择桌台");
                return;
            }
            // The result holds selectIds itself, not a copy.
            await Close(new SelectGroupOrderDishTablesResult
            {
                OrderIds = selectIds
            });
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal sgodt-modal");
            builder.AddAttribute(2, "data-flag", "SelectGroupOrderDishTables");
            builder.AddAttribute(3, CssScope);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-1ora6z5ztl>\r\n            选择本次下单的桌台\r\n        </div> \r\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-1ora6z5ztl></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n    ");

            // 桌台列表
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body sgodt-modal__body");
            builder.AddAttribute(16, CssScope);
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "table-container");
            builder.AddAttribute(19, CssScope);
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "table-container__header");
            builder.AddAttribute(22, CssScope);
            builder.AddMarkupContent(23, "<div class=\"table-container__title\" b-1ora6z5ztl>本次下单菜品将下到已选桌台：</div>\r\n                ");
            builder.OpenComponent<Checkbox<bool>>(24);
            builder.AddComponentParameter(25, "State", CheckboxState.UnChecked);
            builder.AddComponentParameter(26, "ShowAfterLabel", true);
            builder.AddComponentParameter(27, "DisplayText", "全选");
            builder.AddComponentParameter(28, "Size", Size.Small);
            // The checkbox value is recomputed from IsAllSelected on every render, so tapping
            // tables one by one until all are chosen also checks it.
            builder.AddComponentParameter(29, "Value", IsAllSelected());
            builder.AddComponentParameter(30, "OnValueChanged", new Func<bool, Task>(v => OnSelectAllChanged(v)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(31, "\r\n            ");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "table-container__list");
            builder.AddAttribute(34, CssScope);
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "table-container__grid");
            builder.AddAttribute(37, CssScope);
            // A null or empty Orders list renders an empty grid.
            if (!Orders.IsNullOrEmpty())
            {
                foreach (var order in Orders)
                {
                    var isSelected = selectIds.Contains(order.Id);
                    builder.OpenElement(38, "div");
                    // Selected items get the selected class; unselected ones get only a trailing
                    // space after the base class.
                    builder.AddAttribute(39, "class", "table-container__item " + (isSelected ? "selected" : ""));
                    builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelect(order)));
                    builder.AddAttribute(41, CssScope);
                    builder.OpenElement(42, "span");
                    builder.AddAttribute(43, CssScope);
                    builder.AddContent(44, order.DisplayTableName);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(45, "\r\n    ");

            // 底部按钮
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "m-modal__footer");
            builder.AddAttribute(48, CssScope);
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(51, CssScope);
            builder.OpenElement(52, "button");
            builder.AddAttribute(53, "class", "m-modal__btn m-modal__btn--default free-modal__btn");
            // Cancel closes without a result, the same as the close icon.
            builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddAttribute(55, CssScope);
            builder.AddMarkupContent(56, "取消");
            builder.CloseElement();
            builder.AddMarkupContent(57, "\r\n            ");
            builder.OpenElement(58, "button");
            builder.AddAttribute(59, "class", "m-modal__btn m-modal__btn--primary free-modal__btn");
            builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit()));
            builder.AddAttribute(61, CssScope);
            builder.AddMarkupContent(62, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    public class SelectGroupOrderDishTablesResult
    {
        /// <summary>
        /// Ids of the chosen orders; never empty when produced by Submit.
        /// </summary>
        public List<long> OrderIds { get; set; } = default!;
    }
}
