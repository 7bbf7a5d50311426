/*
 * Hosts the order centre as a full-page dialog with a back button, a horizontally paged row of
 * tabs, a shared top bar and a main area. The page shown in the main area is chosen by the string
 * TabIndex. Clicking a tab sets TabIndex through OnTabChanged, while other code can preselect a
 * tab and pass a value with SetTabIndex. Either way, the next render swaps the page in the main
 * area. TabIndex and DataValue are the only mutable state the render reads.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.AutoPager;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.Member.CouponPackage;
using DALLALIN.RMS.POS.Pages.Member.EquitiesCard;
using DALLALIN.RMS.POS.Pages.Member.Recharge;
using System;
using System.Threading.Tasks;


namespace DALLALIN.RMS.POS.Pages.Order
{
    /// <summary>
    /// 订单首页
    /// </summary>
    public class OrderIndexDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 样式隔离标识
        /// </summary>
        private const string ScopeId = "b-eufk1h5n8j";

        /// <summary>
        /// 当前标签索引
        /// 1:门店订单
        /// 2:接单管理
        /// 3:平台外卖
        /// 6:储值订单
        /// 7:权益卡订单
        /// 8:券包订单
        /// </summary>
        private string TabIndex { get; set; }

        /// <summary>
        /// 传递值
        /// </summary>
        private string DataValue { get; set; }

        /// <summary>
        /// 设置参数
        /// </summary>
        internal void SetTabIndex(string tabIdx, string dataValue = null)
        {
            // Both values are overwritten together, so a call without dataValue clears any earlier
            // one. StateHasChanged then requests a re-render so the chosen page appears.
            this.TabIndex = tabIdx;
            this.DataValue = dataValue;
            base.StateHasChanged();
        }

        /// <summary>
        /// 注销时执行的操作
        /// </summary> 
        public override async ValueTask DisposeAsync()
        {
            await base.DisposeAsync();
        }

        /// <summary>
        /// 呈现完成后执行
        /// </summary>
        /// <param name="firstRender"></param>
        /// <returns></returns>
        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            // These defaults are set after the first render has already been built, and no
            // re-render is requested here, so they apply from the next render on. Until then a
            // null TabIndex matches no case in the switch.
            if (firstRender)
            {
                if (String.IsNullOrEmpty(TabIndex))
                {
                    TabIndex = "1";
                }
                if (String.IsNullOrEmpty(DataValue))
                {
                    DataValue = string.Empty;
                }
            }
            return base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// 初始化时执行的操作
        /// </summary>
        /// <returns></returns>
        protected override Task OnInitializedAsync()
        {

            return base.OnInitializedAsync();
        }

        /// <summary>
        /// 切换菜单时执行的操作
        /// </summary>
        /// <param name="index"></param>
        private void OnTabChanged(int index)
        {
            // Only the tab buttons call this. The event callback created with this as receiver
            // re-renders afterwards, and DataValue is left unchanged.
            TabIndex = index.ToString();
        }

        /// <summary>
        /// 构建界面
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "page m-page");
            builder.AddAttribute(2, "data-flag", "OrderIndexDialog");
            builder.AddAttribute(3, ScopeId);

            ///顶部导航
            builder.OpenElement(4, "header");
            builder.AddAttribute(5, "class", "page__header");
            builder.AddAttribute(6, ScopeId);
            builder.OpenElement(7, "nav");
            builder.AddAttribute(8, "class", "m-navbar navbar");
            builder.AddAttribute(9, ScopeId);
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-navbar__left");
            builder.AddAttribute(12, ScopeId);
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-navbar__menu");
            // The back button closes the dialog without a result.
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(16, ScopeId);
            builder.AddMarkupContent(17, $"<i class=\"iconfont icon-back\" {ScopeId}>返回</i>");
            builder.CloseElement();
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "m-navbar-tabs m-navbar__tabs");
            builder.AddAttribute(20, ScopeId);
            builder.OpenComponent<AutoPagerComp>(21);
            builder.AddComponentParameter(22, "ItemClassName", "m-navbar-tabs__tab");
            builder.AddComponentParameter(23, "Direction", DirectionType.horizontal);
            // The child content is a RenderFragment with its own builder, so its sequence numbers
            // start at 0 independently of the outer ones.
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(pagerBuilder =>
            {
                pagerBuilder.OpenComponent<AutoPagerScrollContainerComp>(0);
                pagerBuilder.AddComponentParameter(1, "ClassName", "m-navbar-tabs__content j-mouse-x-scroll");
                pagerBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(tabBuilder =>
                {
                    // The second argument is the region sequence, 0 to 5 by position. The third is
                    // the TabIndex value the tab selects, which skips 4 and 5.
                    BuildTab(tabBuilder, 0, 1, "门店订单");
                    BuildTab(tabBuilder, 1, 2, "接单管理");
                    BuildTab(tabBuilder, 2, 3, "平台外卖");
                    BuildTab(tabBuilder, 3, 6, "储值订单");
                    BuildTab(tabBuilder, 4, 7, "权益卡订单");
                    BuildTab(tabBuilder, 5, 8, "券包订单");
                }));
                pagerBuilder.CloseComponent();

                pagerBuilder.OpenElement(3, "div");
                pagerBuilder.AddAttribute(4, "class", "m-navbar-tabs__pagination");
                pagerBuilder.AddAttribute(5, ScopeId);
                pagerBuilder.OpenComponent<AutoPagerPrevComp>(6);
                pagerBuilder.AddComponentParameter(7, "ClassName", "m-navbar-tabs__pagination-btn");
                pagerBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.AddMarkupContent(0, $"<i class=\"iconfont icon-prev\" {ScopeId}></i>");
                }));
                pagerBuilder.CloseComponent();
                pagerBuilder.OpenComponent<AutoPagerNextComp>(9);
                pagerBuilder.AddComponentParameter(10, "ClassName", "m-navbar-tabs__pagination-btn");
                pagerBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.AddMarkupContent(0, $"<i class=\"iconfont icon-next\" {ScopeId}></i>");
                }));
                pagerBuilder.CloseComponent();
                pagerBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "m-navbar__right");
            builder.AddAttribute(27, ScopeId);
            builder.OpenComponent<TopBarCommonComp>(28);
            // The top bar receives this dialog, cast to BaseComponent, as its container.
            builder.AddComponentParameter(29, "CurrentContainer", (BaseComponent)this);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            ///页面内容
            builder.OpenElement(30, "main");
            builder.AddAttribute(31, "class", "page__main");
            builder.AddAttribute(32, ScopeId);
            // Each case uses its own sequence number, so switching tabs removes the old page
            // component and creates a new one instead of reusing it. Any value outside 1 to 8
            // leaves the main area empty.
            switch (TabIndex)
            {
                case "1":
                    builder.OpenComponent<ShopOrderPage>(33);
                    // Example: SetTabIndex("1", serial) opens this page with SerialNumber set to
                    // serial. Because tab clicks never clear DataValue, clicking back to tab 1
                    // later passes the same serial again.
                    builder.AddComponentParameter(34, "SerialNumber", DataValue);
                    builder.CloseComponent();
                    break;
                case "2":
                    builder.OpenComponent<WctOrderPage>(35);
                    builder.CloseComponent();
                    break;
                case "3":
                    builder.OpenComponent<ThirdTakeoutPage>(36);
                    builder.CloseComponent();
                    break;
                // Cases 4 and 5 have no tab in the bar, so they are reached only when TabIndex is
                // set to those values from outside, such as through SetTabIndex.
                case "4":
                    builder.OpenComponent<SelfTakeoutOrderPage>(37);
                    builder.CloseComponent();
                    break;
                case "5":
                    builder.OpenComponent<GroupOrderPage>(38);
                    builder.CloseComponent();
                    break;
                case "6":
                    builder.OpenComponent<MemberRechargeListPage>(39);
                    builder.CloseComponent();
                    break;
                case "7":
                    builder.OpenComponent<MemberEquitiesCardBuyListPage>(40);
                    builder.CloseComponent();
                    break;
                case "8":
                    builder.OpenComponent<MemberCouponPackageBuyListPage>(41);
                    builder.CloseComponent();
                    break;
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// 构建标签
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="sequence"></param>
        /// <param name="index"></param>
        /// <param name="title"></param>
        private void BuildTab(RenderTreeBuilder builder, int sequence, int index, string title)
        {
            // A region per tab lets every tab reuse sequence numbers 0 to 4 internally.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            // The active modifier is added when the stored string equals this tab's number written
            // as text.
            builder.AddAttribute(1, "class", "m-navbar-tabs__tab " + (TabIndex == index.ToString() ? "m-navbar-tabs__tab--active" : ""));
            // The lambda captures index, so each tab reports its own value when clicked.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTabChanged(index)));
            builder.AddAttribute(3, ScopeId);
            builder.AddMarkupContent(4, title);
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
