/*
 * Renders a pager bar for a page count and a current page supplied by the parent. OnParametersSet
 * copies the parameters into private fields, and AutoCheckPage clamps the page into 1..total.
 * BuildRenderTree draws a window of at most five numbered buttons, then previous, optional
 * "current/total" text, and next. Every click funnels through ChangePage. That method updates the
 * private page first and then raises both callbacks. Refresh lets the owner push new values
 * directly and re-render without going through parameters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Components
{
    public class DallalinPagination : BaseModuleComp
    {
        /// <summary>
        /// Private copies of the page state, so clicks and Refresh can move the page without
        /// waiting for the parent to send new parameters.
        /// </summary>
        private int _currentPage;
        private int _totalPages;

        [Parameter]
        public int PageCount { get; set; }

        [Parameter]
        public int CurrentPage { get; set; }

        [Parameter]
        public EventCallback<int> CurrentPageChanged { get; set; }

        [Parameter]
        public String ClassName { get; set; }

        [Parameter]
        public bool ShowPageInfo { get; set; }

        [Parameter]
        public EventCallback<int> OnGotoPage { get; set; } // 跳页回调

        protected override void OnParametersSet()
        {
            _totalPages = PageCount;
            // A CurrentPage of 0 or less leaves the previously held page in place instead of
            // overwriting it; AutoCheckPage then raises it to 1 if it is still below 1.
            if (CurrentPage > 0)
            {
                _currentPage = CurrentPage;
            }
            AutoCheckPage();
        }

        private void AutoCheckPage()
        {
            // With no pages yet, nothing is clamped. Otherwise, with 8 pages, a page of 0 becomes
            // 1 and a page of 12 becomes 8.
            if (_totalPages <=0)
            {
                return;
            }
            if (_currentPage < 1)
            {
                _currentPage = 1;
            }
            if (_currentPage > _totalPages)
            {
                _currentPage = _totalPages;
            }
        }

        // 上一页
        private async Task OnPrevPage()
        {
            if (_currentPage <= 1) return;
            await ChangePage(_currentPage - 1);
        }
        // 下一页
        private async Task OnNextPage()
        {
            if (_currentPage >= _totalPages) return;
            await ChangePage(_currentPage + 1);
        }
        // 跳转到指定页
        private async Task GotoPage(int page)
        {
            // Out-of-range numbers and a click on the page already shown raise no callbacks.
            if (page < 1 || page > _totalPages || page == _currentPage) return;
            await ChangePage(page);
        }

        // 统一处理页码变化
        private async Task ChangePage(int newPage)
        {
            // The internal page is set before the awaits, so a re-render triggered by either
            // callback already sees the new page.
            _currentPage = newPage;
            // 1. 通知外部绑定（双向绑定）
            if (CurrentPageChanged.HasDelegate)
            {
                // This is raised first for two-way binding, then OnGotoPage. Both fire when both
                // are set, so a parent wiring both sees two notifications per click.
                await CurrentPageChanged.InvokeAsync(newPage);
            }
            // 2. 触发外部回调（跳页请求）
            if (OnGotoPage.HasDelegate)
            {
                await OnGotoPage.InvokeAsync(newPage);
            }
        }

        /// <summary>
        /// 刷新组件
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="totalPages"></param>
        public void Refresh(int pageIndex,int totalPages)
        {
            // Values are stored as given, without passing through AutoCheckPage, and the UI is
            // redrawn immediately.
            _currentPage = pageIndex;
            _totalPages = totalPages;
            StateHasChanged();
        }


        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A single page or none renders nothing at all, not even the page-info text.
            if (_totalPages > 1) {//分页要大于1，不然不显示分页按钮
                // 计算显示的页码范围（最多5个）
                var pages = new List<int>();
                if (_totalPages <= 5)
                {
                    // 页数不超过5，全部显示
                    for (int i = 1; i <= _totalPages; i++)
                    {
                        pages.Add(i);
                    }
                }
                else
                {
                    // 页数超过5，显示当前页前后各2页
                    int startPage, endPage;

                    // Worked example with 10 pages: page 2 shows 1-5, page 9 shows 6-10, and page
                    // 6 shows 4-8. Each case yields exactly five buttons because _totalPages is
                    // above 5 here.
                    if (_currentPage <= 3)
                    {
                        // 靠近开头，显示前5页
                        startPage = 1;
                        endPage = 5;
                    }
                    else if (_currentPage >= _totalPages - 2)
                    {
                        // 靠近末尾，显示后5页
                        startPage = _totalPages - 4;
                        endPage = _totalPages;
                    }
                    else
                    {
                        // 显示当前页前后各2页
                        startPage = _currentPage - 2;
                        endPage = _currentPage + 2;
                    }

                    for (int i = startPage; i <= endPage; i++)
                    {
                        pages.Add(i);
                    }
                }
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", $"dallalin-pagination m-pagination {ClassName}"); // 根节点容器
                builder.AddAttribute(2, "role", "navigation");
                builder.AddAttribute(3, "aria-label", "分页导航");

                // 第二层：数字分页组
                // 遍历页码数组生成数字按钮
                foreach (var page in pages)
                {
                    builder.OpenElement(5, "button");
                    builder.AddAttribute(6, "class", "m-pagination__btn " + (page == _currentPage ? "m-pagination__btn--checked" : ""));
                    // A null value makes Blazor omit the attribute, so only the current page's
                    // button carries aria-current.
                    builder.AddAttribute(7, "aria-current", page == _currentPage ? "page" : null);
                    // `page` is the foreach variable, so each lambda captures its own number.
                    builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GotoPage(page)));
                    builder.AddContent(10, page);
                    builder.CloseElement();
                }


                // 第三层：快捷操作区
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "m-pagination__quick"); // 快捷入口容器
                                                                           // 上一页
                if (_currentPage <= 1)
                {
                    // The disabled state is static markup with no onclick, so on page 1 there is
                    // no handler to invoke.
                    builder.AddMarkupContent(14, "<div class=\"m-pagination__prev disabled dallalin-pagination__prev\">上一页</div>");
                }
                else
                {
                    builder.OpenElement(15, "div");
                    builder.AddAttribute(16, "class", "m-pagination__prev dallalin-pagination__prev");
                    builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPrevPage));
                    builder.AddMarkupContent(19, "上一页");
                    builder.CloseElement();
                }
                //页面状态
                if (this.ShowPageInfo) {
                    builder.OpenElement(20, "div");
                    builder.AddAttribute(21, "class", "m-pagination__pager dallalin-pagination__pager");
                    builder.AddContent(23, _currentPage);
                    builder.AddContent(24, "/");
                    builder.AddContent(25, _totalPages);
                    builder.CloseElement();
                }
                // 下一页
                if (_currentPage < _totalPages)
                {
                    builder.OpenElement(26, "div");
                    builder.AddAttribute(27, "class", "m-pagination__next dallalin-pagination__next");
                    builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNextPage));
                    builder.AddMarkupContent(30, "下一页");
                    builder.CloseElement();
                }
                else
                {

                    // This mirrors the previous button: on the last page only inert markup is
                    // emitted.
                    builder.AddMarkupContent(31, "<div class=\"m-pagination__next disabled dallalin-pagination__next\">下一页</div>");
                }

                builder.CloseElement(); // 关闭m-pagination__quick div
                                        // 关闭最外层容器div
                builder.CloseElement();
            }
        }
    }


}
