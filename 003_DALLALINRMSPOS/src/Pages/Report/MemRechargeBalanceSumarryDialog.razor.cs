/*
 * Shows stored-value balance totals for member and gift cards as of a chosen date, grouped either
 * by recharge store or by card type, with paging and a totals row. On initialization the two
 * option lists are filled and the first page is loaded. The search button resets to page 1 and the
 * pager sets the chosen page; both then go through SerachData, which fetches from the report API,
 * fills in null lists, computes the page count and swaps in the result. The search controls write
 * straight into the shared param object through their ValueChanged callbacks, so changed filters
 * only reach the server on the next query. BuildRenderTree draws the header, search bar, table and
 * pager from view, pageCount and param.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DALLALIN.RMS.POS.Pages.Report
{
    /// <summary>
    /// Dialog base class typed on DialogResult; the base.Invoke and base.InvokeInLoading wrappers
    /// used below come from it.
    /// </summary>
    public class MemRechargeBalanceSumarryDialog : DALLALIN.RMS.POS.Components.Cores.BaseDialog<DialogResult>
    {


        #region 参数

        /// <summary>
        /// 列表
        /// </summary>
        DALLALIN.RMS.BusinessLogicCommon.Models.PagedList<DALLALIN.RMS.Models.ResponseModel.Report.MemRechargeBalanceSumarryReportResponseModel> view = new();

        /// <summary>
        /// 接口对象
        /// </summary>
        DALLALIN.RMS.Business.Apis.ReportApi api = new();

        /// <summary>
        /// 页数
        /// </summary>
        int pageCount = 1;

        /// <summary>
        /// 查询参数
        /// </summary>
        DALLALIN.RMS.Models.ParamModel.Report.MemRechargeBalanceSumarryParamModel param = new() { EndTime = DateTime.Now };

        /// <summary>
        /// 汇总项
        /// </summary>
        List<SelectedItem> sumarryTypeItems = new();

        /// <summary>
        /// 卡种类
        /// </summary>
        List<SelectedItem> cardTypeItems = new();

        #endregion


        /// <summary>
        /// The option lists must exist before the first render binds them to the Select and
        /// MultiSelect controls. The summary options carry values "0" and "2", which
        /// Select&lt;int&gt; turns into param.SumarryType. The table code also handles SumarryType
        /// 1, but no option here produces it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.Invoke(async () =>
            {

                //汇总项
                sumarryTypeItems = new List<SelectedItem>() { new SelectedItem() { Text = "按充值门店查看", Value = "0" }, new SelectedItem() { Text = "按卡种类查看", Value = "2" } };
                //卡种类
                cardTypeItems = new List<SelectedItem>() { new SelectedItem() { Text = "会员卡", Value = "1" }, new SelectedItem() { Text = "礼品卡", Value = "2" } };
                //查询
                await SerachData();

            });

            await base.OnInitializedAsync();

        }


        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        public async Task OnSearch()
        {
            // A new filter can yield fewer pages than before, so the page number goes back to 1.
            // Without this, a stale PageNum could ask for a page past the end and show the empty
            // placeholder.
            param.PageNum = 1;
            await SerachData();
        }


        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        public async Task SerachData()
        {
            await base.InvokeInLoading(async () =>
            {

                try
                {
                    // The whole param object is sent: the filter values set by the controls plus
                    // PageNum and PageSize.
                    var result = await api.GetRechargeBalanceData(param);

                    // Both lists are replaced with empty ones when null, so view never holds a
                    // null list after a successful query.
                    result.SummaryData ??= new List<DALLALIN.RMS.Models.ResponseModel.Report.MemRechargeBalanceSumarryReportResponseModel>();//使后台不为空
                    result.Items ??= new List<DALLALIN.RMS.Models.ResponseModel.Report.MemRechargeBalanceSumarryReportResponseModel>();
                    // Ceiling division gives the number of pages. For example, with TotalCount 45
                    // and PageSize 20, (45 + 19) / 20 = 3. A TotalCount of 0 gives 0 pages, which
                    // hides the pager. PageSize is not set in this class, so its value comes from
                    // the param model.
                    pageCount = (result.TotalCount + param.PageSize - 1) / param.PageSize;
                    // view is replaced only after the call succeeds. If the call throws, the
                    // previous result stays on screen and only the error message is shown.
                    view = result;
                }
                catch (Exception ex)
                {
                    // The exception is caught inside the loading wrapper, so a failed query shows
                    // a message rather than escaping to the caller.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }



            });


        }



        /// <summary>
        /// 分页按钮点击回调
        /// </summary>
        /// <param name="pageIndex"></param>
        private async Task OnPageClick(int pageIndex)
        {
            // pageIndex comes from the Pagination component and is not range-checked here; it is
            // expected to lie between 1 and pageCount.
            param.PageNum = pageIndex;
            await SerachData();
        }


        /// <summary>
        /// 页面布局
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals, so the renderer can match elements between
            // renders. Each conditional branch uses its own numbers so the branches are not
            // confused when SumarryType changes.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page m-page");
            builder.AddAttribute(2, "data-flag", "MemRechargeBalanceSumarryDialog");

            //头部
            builder.OpenElement(3, "header");
            builder.AddAttribute(4, "class", "page__header");
            builder.OpenElement(5, "nav");
            builder.AddAttribute(6, "class", "m-navbar");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-navbar__left");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-navbar__menu");
            // The back button closes the dialog through Close.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-back\">返回</i>");
            builder.CloseElement();
            builder.AddMarkupContent(13, "<div class=\"m-navbar__title\"><span>储值余额汇总</span></div>");
            builder.CloseElement();
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-navbar__right");
            builder.OpenComponent<DALLALIN.RMS.POS.Pages.Components.TopBarCommonComp>(16);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //主体
            builder.OpenElement(17, "main");
            builder.AddAttribute(18, "class", "page__main");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "m-table-layout");

            //查询条件
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "m-table-layout__search-bar");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "m-search-bar");

            //结余日期
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "m-search-bar__item");
            builder.AddMarkupContent(27, "<div class=\"m-search-bar__label\">结余日期</div>");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "m-search-bar__control");
            // The picker limits the date to the last 365 days up to today. Picking a date only
            // updates param.EndTime; the query runs when the search button is pressed.
            builder.OpenComponent<DateTimePicker<DateTime>>(30);
            builder.AddComponentParameter(31, "MaxValue", (DateTime?)DateTime.Now.Date);
            builder.AddComponentParameter(32, "MinValue", (DateTime?)DateTime.Now.Date.AddDays(-365));
            builder.AddComponentParameter(33, "Value", param.EndTime);
            builder.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { param.EndTime = value; }));
            builder.AddComponentParameter(35, "ValueExpression", (Expression<Func<DateTime>>)(() => param.EndTime));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            //汇总项
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "m-search-bar__item");
            builder.AddMarkupContent(38, "<div class=\"m-search-bar__label\">汇总项</div>");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "m-search-bar__control");
            // The table branches on param.SumarryType at render time. Changing this selection
            // therefore switches the grouping column's header and cell field on the next render,
            // before OnSearch fetches data grouped the new way.
            builder.OpenComponent<Select<int>>(41);
            builder.AddComponentParameter(42, "Class", "m-search-bar__bs-multi-select");
            builder.AddComponentParameter(43, "PlaceHolder", "全部");
            builder.AddComponentParameter(44, "Color", Color.Primary);
            builder.AddComponentParameter(45, "Items", (IEnumerable<SelectedItem>)sumarryTypeItems);
            builder.AddComponentParameter(46, "Value", param.SumarryType);
            builder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { param.SumarryType = value; }));
            builder.AddComponentParameter(48, "ValueExpression", (Expression<Func<int>>)(() => param.SumarryType));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            //卡种类
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "m-search-bar__item");
            builder.AddMarkupContent(51, "<div class=\"m-search-bar__label\">卡种类</div>");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "m-search-bar__control");
            // The card type values "1" and "2" map into param.CardTypeList as integers. An empty
            // selection shows the placeholder "全部".
            builder.OpenComponent<MultiSelect<List<int>>>(54);
            builder.AddComponentParameter(55, "ShowSearch", true);
            builder.AddComponentParameter(56, "Class", "m-search-bar__bs-multi-select");
            builder.AddComponentParameter(57, "PlaceHolder", "全部");
            builder.AddComponentParameter(58, "Color", Color.Primary);
            builder.AddComponentParameter(59, "Items", (IEnumerable<SelectedItem>)cardTypeItems);
            builder.AddComponentParameter(60, "Value", param.CardTypeList);
            builder.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<List<int>>(this, value => { param.CardTypeList = value; }));
            builder.AddComponentParameter(62, "ValueExpression", (Expression<Func<List<int>>>)(() => param.CardTypeList));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            //查询按钮
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "m-search-bar__item");
            builder.OpenElement(65, "button");
            builder.AddAttribute(66, "class", "m-search-bar__btn m-search-bar__btn--submit");
            // The search button goes through OnSearch, not SerachData, so the page number is reset
            // first.
            builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearch));
            builder.AddMarkupContent(68, "查询");
            builder.CloseElement();
            builder.CloseElement();

            // These two closes end the m-search-bar div and its search-bar wrapper.
            builder.CloseElement();
            builder.CloseElement();

            //列表
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "m-table-layout__table-section");
            // The table and pager are drawn only when the current page has rows. Otherwise the
            // empty placeholder below is shown, and the pager is hidden as well.
            if (view.Items?.Count > 0)
            {
                builder.OpenElement(71, "div");
                builder.AddAttribute(72, "class", "m-table m-table-layout__table m-table--layout-fixed content-table j-mouse-x-scroll j-mouse-y-scroll");
                builder.OpenElement(73, "table");

                //表头
                builder.OpenElement(74, "thead");
                builder.OpenElement(75, "tr");
                builder.AddMarkupContent(76, "<th class=\"m-table__sticky-left\">序号</th>");
                // The grouping column's header follows the current SumarryType: 0 gives the
                // recharge store, 1 gives the trading store, and 2 gives the card type. Any other
                // value adds no grouping column.
                if (param.SumarryType == 0)
                {
                    builder.AddMarkupContent(77, "<th>充值门店</th>");
                }
                else if (param.SumarryType == 1)
                {
                    builder.AddMarkupContent(78, "<th>交易门店</th>");
                }
                else if (param.SumarryType == 2)
                {
                    builder.AddMarkupContent(79, "<th>卡种类</th>");
                }
                builder.AddMarkupContent(80, "<th>实储余额</th>");
                builder.AddMarkupContent(81, "<th>赠储余额</th>");
                builder.AddMarkupContent(82, "<th>储值余额</th>");
                builder.CloseElement();
                builder.CloseElement();

                //表体
                builder.OpenElement(83, "tbody");
                foreach (var item in view.Items)
                {
                    builder.OpenElement(84, "tr");
                    builder.OpenElement(85, "td");
                    builder.AddAttribute(86, "class", "m-table__sticky-left");
                    builder.AddContent(87, item.RowNum);
                    builder.CloseElement();
                    // SumarryType 0 and 1 both show OrgName and 2 shows CardTypeName, matching the
                    // header branches above.
                    if (param.SumarryType == 0 || param.SumarryType == 1)
                    {
                        builder.OpenElement(88, "td");
                        builder.AddContent(89, item.OrgName);
                        builder.CloseElement();
                    }
                    else if (param.SumarryType == 2)
                    {
                        builder.OpenElement(90, "td");
                        builder.AddContent(91, item.CardTypeName);
                        builder.CloseElement();
                    }
                    builder.OpenElement(92, "td");
                    builder.AddContent(93, item.SelfAmount);
                    builder.CloseElement();
                    builder.OpenElement(94, "td");
                    builder.AddContent(95, item.GiveAmount);
                    builder.CloseElement();
                    builder.OpenElement(96, "td");
                    builder.AddContent(97, item.RechargeAmount);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                //合计
                if (view.SummaryData?.Count > 0)
                {
                    builder.OpenElement(98, "tr");
                    builder.AddMarkupContent(99, "<td class=\"m-table__sticky-left\">合计</td>");
                    builder.AddMarkupContent(100, "<td>--</td>");
                    builder.OpenElement(101, "td");
                    builder.AddContent(102, view.SummaryData[0].SelfAmount);
                    builder.CloseElement();
                    builder.OpenElement(103, "td");
                    builder.AddContent(104, view.SummaryData[0].GiveAmount);
                    builder.CloseElement();
                    builder.OpenElement(105, "td");
                    builder.AddContent(106, view.SummaryData[0].RechargeAmount);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                //分页
                if (pageCount > 1)
                {
                    builder.OpenComponent<Pagination>(107);
                    builder.AddComponentParameter(108, "Class", "m-table-layout__bs-pagination");
                    builder.AddComponentParameter(109, "PageCount", pageCount);
                    builder.AddComponentParameter(110, "OnPageLinkClick", new Func<int, Task>(OnPageClick));
                    builder.AddComponentParameter(112, "PageIndex", param.PageNum);
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.AddMarkupContent(111, "<div class=\"m-empty\"><span class=\"m-empty__text\">暂无数据</span></div>");
            }
            // Closes the table-section div whether it holds the table or the empty placeholder.
            builder.CloseElement();

            // The remaining closes end the m-table-layout div, the main element and the outer page
            // div.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

    }
}
