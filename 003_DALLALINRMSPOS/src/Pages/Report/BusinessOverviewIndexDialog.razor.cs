/*
 * Renders a full-page report dialog with a back button, a date-range picker, a search button and
 * four tabs. Below these it shows one of four report child components, chosen by the selected tab.
 * The picker's range is held on its own and copied into a single shared parameter object only when
 * a tab is clicked or a search runs. That same object is passed to whichever child is shown. Each
 * child is captured into a field when it renders, and the search button calls the load method of
 * the child for the current tab.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json.Linq;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.POS.Components.Cores;
using System.Linq.Expressions;

namespace DALLALIN.RMS.POS.Pages.Report
{
    public class BusinessOverviewIndexDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Added as a valueless attribute on every element built here, matching the same attribute
        /// written inside the markup strings, so styles scoped to that attribute apply across the
        /// dialog.
        /// </summary>
        private const string ScopeId = "b-czpctcflu5";

        private int selectType;                             //1.营业概况 2.菜品销售 3.收款对账 4.会员数据

        /// <summary>
        /// Set by reference capture when the child renders. Nothing clears these fields, so one
        /// keeps its last instance after its tab is left, but OnSearch only uses the field for the
        /// current tab.
        /// </summary>
        private BusinessOverview_SummaryPage summaryPage;    //营业概况
        private BusinessOverview_DishPage dishPage;         //菜品销售
        private BusinessOverview_PayPage payPage;           //收款对账
        private BusinessOverview_MemberPage memberPage;   //会员数据

        private DateTimeRangeValue dateTimeRangeValue;
        
        BusinessOverviewReportParamModel param;

        public BusinessOverviewIndexDialog() : base()
        {
            this.selectType = 1;
            // The picker starts at 30 days before today and ends at midnight tomorrow, while param
            // ends at midnight today. For example, on the 10th the picker ends at the 11th 00:00
            // but param ends at the 10th 00:00, until a tab click or search copies the picker
            // values across.
            this.dateTimeRangeValue = new DateTimeRangeValue
            {
                Start = DateTime.Today.AddDays(-30),
                End = DateTime.Now.Date.AddDays(1)
            };
            this.param = new BusinessOverviewReportParamModel
            {
                BeginTime = DateTime.Now.Date.AddDays(-30),
                EndTime = DateTime.Now.Date,
                CouponSelectType = 0
            };
        }
        private async Task SelectTypeClick(int type)
        {
            // Copied before the tab changes, so the child rendered for the new tab receives the
            // picker's current range through the shared param.
            param.BeginTime = this.dateTimeRangeValue.Start;
            param.EndTime = this.dateTimeRangeValue.End;

            this.selectType = type;
            // Only makes the method awaitable; the re-render that swaps the child comes from the
            // event callback completing.
            await Task.CompletedTask;
        }
        private async Task OnSearch()
        {
            // Writes into the same param instance the visible child already holds, so the child
            // sees the new range before the load call below.
            param.BeginTime = this.dateTimeRangeValue.Start;
            param.EndTime = this.dateTimeRangeValue.End;

            // Dispatches to the captured child for the current tab; a selectType outside 1 to 4
            // does nothing.
            if (this.selectType == 1)
            {
                await this.summaryPage.SerachData();
            }
            else if (this.selectType == 2)
            {
                await this.dishPage.SerachData();
            }
            else if (this.selectType == 3)
            {
                await this.payPage.SerachData();
            }
            else if (this.selectType == 4)
            {
                await this.memberPage.SerachData();
            }
        }

        /// <summary>
        /// Sequence numbers are fixed literals so the diff can match frames between renders; gaps
        /// are harmless, but each number must stay with its element.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page m-page");
            builder.AddAttribute(2, "data-flag", "BusinessOverviewIndexDialog");
            builder.AddAttribute(3, ScopeId);

            // 顶部导航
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
            // Back button: the click is bound to the inherited Close.
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(16, ScopeId);
            builder.AddMarkupContent(17, "<i class=\"iconfont icon-back\" b-czpctcflu5>返回</i>");
            builder.CloseElement();
            builder.AddMarkupContent(18, "<div class=\"m-navbar__title\" b-czpctcflu5><span b-czpctcflu5>营业概况</span></div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(20, "main");
            builder.AddAttribute(21, "class", "page__main");
            builder.AddAttribute(22, ScopeId);
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "page-layout");
            builder.AddAttribute(25, ScopeId);
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "page-layout__header");
            builder.AddAttribute(28, ScopeId);

            // 查询条件
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "m-search-bar");
            builder.AddAttribute(32, ScopeId);
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "m-search-bar__item");
            builder.AddAttribute(35, ScopeId);
            builder.AddMarkupContent(36, "<div class=\"m-search-bar__label\" b-czpctcflu5>营业日期</div>");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "m-search-bar__control");
            builder.AddAttribute(39, ScopeId);
            builder.OpenComponent<DateTimeRange>(40);
            builder.AddComponentParameter(41, "Class", "m-search-bar__bs-datetime-range");
            builder.AddComponentParameter(42, "ShowSidebar", true);
            builder.AddComponentParameter(43, "AutoCloseClickSideBar", true);
            builder.AddComponentParameter(44, "RenderMode", DateTimeRangeRenderMode.Double);
            builder.AddComponentParameter(45, "ShowClearButton", false);
            builder.AddComponentParameter(46, "Value", this.dateTimeRangeValue);
            // ValueChanged and ValueExpression form the two-way binding. The picker writes its new
            // range into dateTimeRangeValue, which param only picks up later in SelectTypeClick or
            // OnSearch.
            builder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => this.dateTimeRangeValue = value));
            builder.AddComponentParameter(48, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => this.dateTimeRangeValue));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "m-search-bar__item");
            builder.AddAttribute(52, ScopeId);
            builder.OpenElement(53, "button");
            builder.AddAttribute(54, "class", "m-search-bar__btn m-search-bar__btn--submit");
            // Discards the click arguments and returns OnSearch's task, so the callback awaits the
            // load before re-rendering.
            builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSearch()));
            builder.AddAttribute(56, ScopeId);
            builder.AddMarkupContent(57, "查询");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 分类切换
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "search-tab");
            builder.AddAttribute(61, ScopeId);
            // Each tab gets its own region sequence, so BuildTab can reuse inner numbers 0 to 4
            // without clashing.
            BuildTab(builder, 62, 1, "营业数据");
            BuildTab(builder, 63, 2, "菜品销售");
            BuildTab(builder, 64, 3, "收款对账");
            BuildTab(builder, 65, 4, "会员数据");
            builder.CloseElement();
            builder.CloseElement();

            // 报表内容
            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "page-layout__body");
            builder.AddAttribute(88, ScopeId);
            // Only one child is rendered. Each branch uses distinct sequence numbers, so switching
            // tabs replaces the previous child with a new instance instead of updating it.
            if (this.selectType == 1)
            {
                builder.OpenComponent<BusinessOverview_SummaryPage>(89);
                builder.AddComponentParameter(90, "Param", this.param);
                builder.AddComponentReferenceCapture(91, value => this.summaryPage = (BusinessOverview_SummaryPage)value);
                builder.CloseComponent();
            }
            else if (this.selectType == 2)
            {
                builder.OpenComponent<BusinessOverview_DishPage>(92);
                builder.AddComponentParameter(93, "Param", this.param);
                builder.AddComponentReferenceCapture(94, value => this.dishPage = (BusinessOverview_DishPage)value);
                builder.CloseComponent();
            }
            else if (this.selectType == 3)
            {
                builder.OpenComponent<BusinessOverview_PayPage>(95);
                builder.AddComponentParameter(96, "Param", this.param);
                builder.AddComponentReferenceCapture(97, value => this.payPage = (BusinessOverview_PayPage)value);
                builder.CloseComponent();
            }
            else if (this.selectType == 4)
            {
                builder.OpenComponent<BusinessOverview_MemberPage>(98);
                builder.AddComponentParameter(99, "Param", this.param);
                builder.AddComponentReferenceCapture(100, value => this.memberPage = (BusinessOverview_MemberPage)value);
                builder.CloseComponent();
            }
            // Closes, in order, the body div, the page-layout div, main and the root div.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders one tab button. The click lambda captures type, so each tab passes its own
        /// number to SelectTypeClick.
        /// </summary>
        private void BuildTab(RenderTreeBuilder builder, int sequence, int type, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            // Only the tab matching selectType gets selected; the others keep a trailing space
            // after search-tab__item.
            builder.AddAttribute(1, "class", "search-tab__item " + (this.selectType == type ? "selected" : ""));
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectTypeClick(type)));
            builder.AddAttribute(3, ScopeId);
            builder.AddMarkupContent(4, text);
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
