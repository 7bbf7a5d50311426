/*
 * Wraps BootstrapBlazor's Select<string> so that callers bind a whole SelectedItem. The item's
 * string Value is passed down to the inner select. The inner select's change callback goes through
 * OnItemChanged, which stores the new item, raises ValueChanged for two-way binding and then calls
 * OnSelectedItemChanged.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RMS.POS.Components
{
    /// <summary>
    /// 下拉选择框：绑定值为选中项本身（SelectedItem），选项为 Items；
    /// 选中项变化时更新绑定值并回调 OnSelectedItemChanged
    /// </summary>
    public class BootstrapSelect : ComponentBase
    {
        /// <summary>
        /// 当前选中项
        /// </summary>
        [Parameter]
        public SelectedItem Value { get; set; }

        [Parameter]
        public EventCallback<SelectedItem> ValueChanged { get; set; }

        /// <summary>
        /// 选项
        /// </summary>
        [Parameter]
        public IEnumerable<SelectedItem> Items { get; set; }

        /// <summary>
        /// 选中项变化回调
        /// </summary>
        [Parameter]
        public Func<SelectedItem, Task> OnSelectedItemChanged { get; set; }

        /// <summary>
        /// Collects every attribute that matches no parameter; these are passed on to the inner
        /// Select ahead of the explicit parameters.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true)]
        public IDictionary<string, object> AdditionalAttributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Select<string>>(0);
            builder.AddMultipleAttributes(1, AdditionalAttributes);
            builder.AddComponentParameter(2, nameof(Select<string>.Items), Items);
            // A null Value passes null as the inner select's value.
            builder.AddComponentParameter(3, nameof(Select<string>.Value), Value?.Value);
            builder.AddComponentParameter(4, nameof(Select<string>.OnSelectedItemChanged), (Func<SelectedItem, Task>)OnItemChanged);
            builder.CloseComponent();
        }

        private async Task OnItemChanged(SelectedItem item)
        {
            // 值相同（首次渲染时选中当前项）不重复回调
            if (item == null || item.Value == Value?.Value)
            {
                return;
            }
            // Value is stored first, then ValueChanged runs, then OnSelectedItemChanged, each
            // awaited in turn.
            Value = item;
            await ValueChanged.InvokeAsync(item);
            if (OnSelectedItemChanged != null)
            {
                await OnSelectedItemChanged(item);
            }
        }
    }
}
