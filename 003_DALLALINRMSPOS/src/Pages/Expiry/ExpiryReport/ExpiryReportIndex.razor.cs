/*
 * Renders the expiry report page as a two-tab header above a body that holds either the summary or
 * the detail report component. selectType decides both the highlighted tab and which component is
 * shown. Clicking a tab only stores its number; the click callback then re-renders the page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Expiry.ExpiryReport
{
    /// <summary>
    /// 效期报表：效期汇总、效期明细（打印记录）两个标签页
    /// </summary>
    public class ExpiryReportIndex : BasePage
    {
        /// <summary>
        /// 样式隔离标识（与效期索引页相同）
        /// </summary>
        private const string CssScope = "b-qq76xpki5u";

        /// <summary>
        /// 当前标签：1 效期汇总，2 效期明细
        /// </summary>
        private int selectType = 1;

        /// <summary>
        /// 切换标签
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private Task SelectTypeClick(int type)
        {
            // Any value other than 1 shows the detail page, since the body only tests for 1.
            this.selectType = type;
            return Task.CompletedTask;
        }

        /// <summary>
        /// 页面布局
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page-layout");
            builder.AddAttribute(2, "data-flag", "ExpiryReportIndex");
            // Adds the scope string as a value-less attribute so scoped styles match this element;
            // every styled element repeats it.
            builder.AddAttribute(3, CssScope);

            // 分类切换
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "page-layout__header");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "search-tab");
            builder.AddAttribute(9, CssScope);
            BuildTab(builder, 10, 1, "效期汇总");
            BuildTab(builder, 11, 2, "效期明细");
            builder.CloseElement();
            builder.CloseElement();

            // 报表内容：切换标签时销毁旧页面、创建新页面
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "page-layout__body");
            builder.AddAttribute(14, CssScope);
            // The distinct sequence numbers 15 and 16 are what make the renderer see a different
            // component here, rather than reusing the old one.
            if (this.selectType == 1)
            {
                builder.OpenComponent<ExpirySumPage>(15);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ExpiryDetialPage>(16);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// 单个标签（各自一个区域，区域内序号可重复使用）
        /// </summary>
        private void BuildTab(RenderTreeBuilder builder, int sequence, int type, string text)
        {
            // The region gives each tab its own numbering scope. Both calls can therefore use
            // inner numbers 0 to 4, while the outer numbers 10 and 11 keep them apart.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "search-tab__item " + (this.selectType == type ? "selected" : ""));
            // type is a method parameter, so each lambda captures that tab's own value.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectTypeClick(type)));
            builder.AddAttribute(3, CssScope);
            builder.AddMarkupContent(4, text);
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
