// Stand-in for the outside virtual-scroll component library (namespace Blazor.Virtualization), which is not served:
// the members the POS pages call, written for this project.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Blazor.Virtualization
{
    /// <summary>
    /// 网格布局：固定宽高的项按行排列，只渲染可视区（上下各多一行）内的行
    /// </summary>
    public class VirtualGridLayout<T> : ComponentBase
    {
        /// <summary>
        /// The list passes itself in through its VLayout template.
        /// </summary>
        [Parameter] public IVirtualList<T>? VirtualList { get; set; }

        /// <summary>
        /// 列间距（px）
        /// </summary>
        [Parameter] public int HorizontalSpacing { get; set; }

        /// <summary>
        /// 行间距（px）
        /// </summary>
        [Parameter] public int VerticalSpacing { get; set; }

        /// <summary>
        /// 间距模式：0 列间距固定为 HorizontalSpacing、多余宽度留在右侧；1 列数按最小间距算出后，多余宽度平均分到列间距
        /// </summary>
        [Parameter] public int SpacingMode { get; set; }

        /// <summary>
        /// 同 <see cref="SpacingMode"/>（部分页面以此名传入）
        /// </summary>
        [Parameter] public int Mode { get => SpacingMode; set => SpacingMode = value; }

        [Parameter] public int ItemWidth { get; set; }

        [Parameter] public int ItemHeight { get; set; }

        /// <summary>
        /// 第一次渲染出数据后触发
        /// </summary>
        [Parameter] public EventCallback OnFirstLoad { get; set; }

        /// <summary>
        /// Makes OnFirstLoad fire only once per component instance.
        /// </summary>
        private bool firstLoaded;

        /// <summary>
        /// Columns that fit are floor((viewWidth + HorizontalSpacing) / (ItemWidth +
        /// HorizontalSpacing)), with a minimum of 1. Example: width 1000, item 150 and spacing 10
        /// give floor(1010 / 160) = 6 columns. Mode 0 keeps the gap at 10 and leaves 50 px unused
        /// on the right. Mode 1 spreads that space as max(10, (1000 - 900) / 5) = 20.
        /// </summary>
        private (int cols, double gap) Columns(double viewWidth)
        {
            if (ItemWidth <= 0)
            {
                return (1, HorizontalSpacing);
            }
            // An unmeasured width (0 before the list is initialised) yields one column.
            var cols = viewWidth <= 0 ? 1 : Math.Max(1, (int)Math.Floor((viewWidth + HorizontalSpacing) / (ItemWidth + HorizontalSpacing)));
            double gap = HorizontalSpacing;
            if (SpacingMode == 1 && cols > 1 && viewWidth > 0)
            {
                gap = Math.Max(HorizontalSpacing, (viewWidth - cols * ItemWidth) / (cols - 1));
            }
            return (cols, gap);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var list = VirtualList;
            if (list == null || list.ItemTemplate == null)
            {
                return;
            }
            var count = list.Items.Count;
            var (cols, gap) = Columns(list.ViewWidth);
            // The row pitch includes the vertical gap, and totalHeight drops the gap after the
            // last row. Example: 13 items in 6 columns give 3 rows; with height 100 and gap 10,
            // total = 3 * 110 - 10 = 320.
            var rowHeight = ItemHeight + VerticalSpacing;
            var rows = (int)Math.Ceiling(count / (double)cols);
            var totalHeight = rows <= 0 ? 0 : rows * rowHeight - VerticalSpacing;

            // Without a measured height every row renders. With no items lastRow is -1 and nothing
            // renders.
            int firstRow = 0, lastRow = rows - 1;
            if (rowHeight > 0 && list.ViewHeight > 0)
            {
                // Renders one extra row above and one below the visible band. Example: scrollTop
                // 250, view height 300 and pitch 110 give firstRow = 2 - 1 = 1 and lastRow =
                // min(2, 5 + 1) = 2.
                firstRow = Math.Max(0, (int)Math.Floor(list.ScrollTop / rowHeight) - 1);
                lastRow = Math.Min(rows - 1, (int)Math.Ceiling((list.ScrollTop + list.ViewHeight) / rowHeight) + 1);
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "virtual-grid");
            // The container takes the full height, so the scrollbar spans all rows while only the
            // visible rows exist as absolutely positioned children.
            builder.AddAttribute(2, "style", $"position:relative;width:100%;height:{totalHeight}px");
            for (var row = firstRow; row <= lastRow; row++)
            {
                for (var col = 0; col < cols; col++)
                {
                    var index = row * cols + col;
                    if (index >= count)
                    {
                        break;
                    }
                    var item = list.Items[index];
                    // Invariant culture keeps a dot as the decimal separator in the CSS value.
                    var left = (col * (ItemWidth + gap)).ToString("0.##", CultureInfo.InvariantCulture);
                    builder.OpenElement(3, "div");
                    // Keyed by item index, so each rendered element stays tied to its position in
                    // the list.
                    builder.SetKey(index);
                    builder.AddAttribute(4, "class", "virtual-grid__item");
                    builder.AddAttribute(5, "style", $"position:absolute;left:{left}px;top:{row * rowHeight}px;width:{ItemWidth}px;height:{ItemHeight}px");
                    builder.AddContent(6, list.ItemTemplate(item));
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!firstLoaded && VirtualList != null && VirtualList.Items.Count > 0)
            {
                firstLoaded = true;
                await OnFirstLoad.InvokeAsync();
            }
        }
    }
}
