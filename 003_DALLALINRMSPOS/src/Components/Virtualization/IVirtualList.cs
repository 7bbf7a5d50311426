// Stand-in for the outside virtual-scroll component library (namespace Blazor.Virtualization), which is not served:
// the members the POS pages call, written for this project.
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;

namespace Blazor.Virtualization
{
    /// <summary>
    /// 虚拟列表提供给布局组件的数据：全部数据、滚动位置、可视区大小与模板
    /// </summary>
    public interface IVirtualList<T>
    {
        /// <summary>
        /// 全部数据（可含占位的 null）
        /// </summary>
        IReadOnlyList<T> Items { get; }

        /// <summary>
        /// 滚动容器的当前滚动位置（px）
        /// </summary>
        float ScrollTop { get; }

        /// <summary>
        /// 滚动容器的可视宽度（px），JsInit 之前为 0
        /// </summary>
        double ViewWidth { get; }

        /// <summary>
        /// 滚动容器的可视高度（px），JsInit 之前为 0
        /// </summary>
        double ViewHeight { get; }

        /// <summary>
        /// 单项模板
        /// </summary>
        RenderFragment<T>? ItemTemplate { get; }
    }
}
