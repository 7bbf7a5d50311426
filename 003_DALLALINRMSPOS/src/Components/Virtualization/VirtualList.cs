// Stand-in for the outside virtual-scroll component library (namespace Blazor.Virtualization), which is not served:
// the members the POS pages call, written for this project.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Blazor.Virtualization
{
    /// <summary>
    /// 虚拟列表：只渲染滚动容器可视区内的数据项。
    /// 滚动容器是本组件的父元素（调用方的可滚动 div）；布局由 <see cref="VLayout"/> 决定（如 <see cref="VirtualGridLayout{T}"/>）。
    /// </summary>
    public class VirtualList<T> : ComponentBase, IVirtualList<T>, IAsyncDisposable
    {
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;

        /// <summary>
        /// 滚动位置（px），双向绑定
        /// </summary>
        [Parameter] public float ScrollTop { get; set; }

        [Parameter] public EventCallback<float> ScrollTopChanged { get; set; }

        /// <summary>
        /// 布局模板，参数为列表本身
        /// </summary>
        [Parameter] public RenderFragment<IVirtualList<T>>? VLayout { get; set; }

        [Parameter] public RenderFragment<T>? ItemTemplate { get; set; }

        /// <summary>
        /// 无数据时显示的内容
        /// </summary>
        [Parameter] public RenderFragment? EmptyTemplate { get; set; }

        /// <summary>
        /// Unique per instance; the JS module uses this id to find the container element and to
        /// report its events.
        /// </summary>
        private readonly string id = "vlist_" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Imported on the first JsInit and reused after that. While it is null, ScrollToAsync does
        /// nothing and DisposeAsync skips the JS cleanup.
        /// </summary>
        private IJSObjectReference? module;
        /// <summary>
        /// The handle through which the JS module calls OnScroll and OnResize; it is disposed last
        /// in DisposeAsync.
        /// </summary>
        private DotNetObjectReference<VirtualList<T>>? objRef;
        private List<T> items = new List<T>();

        public IReadOnlyList<T> Items => items;

        /// <summary>
        /// Stays 0 until JsInit succeeds, so before the first measurement a grid layout renders
        /// every row in one column.
        /// </summary>
        public double ViewWidth { get; private set; }

        public double ViewHeight { get; private set; }

        /// <summary>
        /// 量取滚动容器大小并监听其滚动；容器还不在页面上时返回 false（调用方下次再试）
        /// </summary>
        public async Task<bool> JsInit()
        {
            try
            {
                // The ??= assignments let callers retry JsInit without importing the module or
                // creating the handle a second time.
                module ??= await JSRuntime.InvokeAsync<IJSObjectReference>("import", "./js/virtual-list.js");
                objRef ??= DotNetObjectReference.Create(this);
                // Expects [width, height]; a null result or one with fewer than two values returns
                // false and leaves the size unchanged.
                var size = await module.InvokeAsync<double[]?>("init", id, objRef);
                if (size == null || size.Length < 2)
                {
                    return false;
                }
                ViewWidth = size[0];
                ViewHeight = size[1];
                // Re-renders so the layout recomputes columns and visible rows for the new size.
                StateHasChanged();
                return true;
            }
            catch (JSException)
            {
                // Script errors and a lost connection are reported as false and are never thrown.
                return false;
            }
            catch (JSDisconnectedException)
            {
                return false;
            }
        }

        /// <summary>
        /// 换一批数据并重新渲染
        /// </summary>
        public Task RefreshItems(IEnumerable<T> data)
        {
            // Copies the sequence into a new list, with null becoming empty, so later changes to
            // the source are not seen until the next call. InvokeAsync lets this method be called
            // from outside the renderer's thread.
            items = data?.ToList() ?? new List<T>();
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// 把滚动容器滚到指定位置（px）；滚动事件随后经 <see cref="OnScroll"/> 回报新位置
        /// </summary>
        public async Task ScrollToAsync(double top)
        {
            if (module == null)
            {
                return;
            }
            try
            {
                // Script errors and a lost connection are ignored, and the scroll simply does not
                // happen.
                await module.InvokeVoidAsync("scrollTo", id, top);
            }
            catch (JSException)
            {
            }
            catch (JSDisconnectedException)
            {
            }
        }

        /// <summary>
        /// 滚动容器滚动时由 JS 调用
        /// </summary>
        [JSInvokable]
        public async Task OnScroll(float scrollTop)
        {
            // ScrollTop is updated before the bound callback, so the re-render below works out the
            // visible rows from the new position.
            ScrollTop = scrollTop;
            await ScrollTopChanged.InvokeAsync(scrollTop);
            StateHasChanged();
        }

        /// <summary>
        /// 滚动容器大小变化时由 JS 调用
        /// </summary>
        [JSInvokable]
        public void OnResize(double width, double height)
        {
            ViewWidth = width;
            ViewHeight = height;
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", id);
            builder.AddAttribute(2, "class", "virtual-list");
            // With no items the empty template renders and the layout is skipped. With items but
            // no VLayout, the div stays empty.
            if (items.Count == 0)
            {
                builder.AddContent(3, EmptyTemplate);
            }
            else if (VLayout != null)
            {
                builder.AddContent(4, VLayout(this));
            }
            builder.CloseElement();
        }

        public async ValueTask DisposeAsync()
        {
            if (module != null)
            {
                try
                {
                    // The JS side is cleaned up before the module reference is released; only a
                    // lost connection is tolerated here.
                    await module.InvokeVoidAsync("dispose", id);
                    await module.DisposeAsync();
                }
                catch (JSDisconnectedException)
                {
                }
            }
            objRef?.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
