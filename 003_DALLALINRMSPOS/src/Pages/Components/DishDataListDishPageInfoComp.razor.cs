/*
 * Renders a pager bar with up to five numbered page buttons around the current page, previous and
 * next links, and an optional "current/total" label. The component keeps no paging logic of its
 * own. The parent pushes the page index and the total through Refresh, and receives clicks through
 * OnGotoPage, OnPrevClick and OnNextClick, which only report the click. Until Refresh is first
 * called both values are 0, so no page buttons show and both links render disabled.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public class DishDataListDishPageInfoComp : BaseModuleComp
    {
        /// <summary>
        /// Page numbers are 1-based: buttons start at 1, and page 1 disables the previous link.
        /// </summary>
        private int _currentPage;
        private int _totalPages;

        [Parameter]
        public EventCallback OnPrevClick { get; set; }
        
        [Parameter]
        public EventCallback OnNextClick { get; set; }

        [Parameter]
        public bool ShowPageInfo { get; set; }

        [Parameter]
        public EventCallback<int> OnGotoPage { get; set; } // 页码跳转回调

        private async Task OnPrevPage()
        {
            await OnPrevClick.InvokeAsync();
        }

        private async Task OnNextPage()
        {
            await OnNextClick.InvokeAsync();
        }
        
        // 页码跳转方法
        private async Task GotoPage(int page)
        {
            await OnGotoPage.InvokeAsync(page);
        }

        // 更新分页数据
        public void Refresh(int pageIndex, int totalPages)
        {
            _currentPage = pageIndex;
            _totalPages = totalPages;
            StateHasChanged();
        }

        // 最多显示5个页码按钮，当前页尽量居中
        private List<int> GetVisiblePages()
        {
            var pages = new List<int>();
            int first;
            int last;
            if (_totalPages <= 5)
            {
                first = 1;
                last = _totalPages;
            }
            else if (_currentPage <= 3)
            {
                first = 1;
                last = 5;
            }
            else if (_currentPage >= _totalPages - 2)
            {
                // This branch needs a total above 5, so first is never below 2 here.
                first = _totalPages - 4;
                last = _totalPages;
            }
            else
            {
                first = _currentPage - 2;
                last = _currentPage + 2;
            }

            for (int page = first; page <= last; page++)
            {
                pages.Add(page);
            }

            return pages;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-pagination");

            if (_totalPages > 0)
            {
                // Sequence numbers 2–5 repeat on each loop pass and there is no key, so buttons
                // are diffed by position.
                foreach (int page in GetVisiblePages())
                {
                    builder.OpenElement(2, "button");
                    builder.AddAttribute(3, "class", "m-pagination__btn " + (page == _currentPage ? "m-pagination__btn--checked" : ""));
                    // foreach gives each pass its own page variable, so every button reports its
                    // own number.
                    builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GotoPage(page)));
                    builder.AddContent(5, page);
                    builder.CloseElement();
                }
            }

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-pagination__quick");

            // The disabled form is static markup with no handler. It shows on page 1 and before
            // any Refresh.
            if (_currentPage <= 1)
            {
                builder.AddMarkupContent(8, "<div class=\"m-pagination__prev disabled\">上一页</div>");
            }
            else
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "m-pagination__prev");
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPrevPage));
                builder.AddMarkupContent(12, "上一页");
                builder.CloseElement();
            }

            if (ShowPageInfo)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "m-pagination__pager");
                builder.AddContent(15, _currentPage);
                builder.AddContent(16, "/");
                builder.AddContent(17, _totalPages);
                builder.CloseElement();
            }

            // Next is active only while pages remain. When current equals the total, or both are
            // 0, it renders disabled.
            if (_currentPage < _totalPages)
            {
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "m-pagination__next");
                builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNextPage));
                builder.AddMarkupContent(21, "下一页");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(22, "<div class=\"m-pagination__next disabled\">下一页</div>");
            }

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
