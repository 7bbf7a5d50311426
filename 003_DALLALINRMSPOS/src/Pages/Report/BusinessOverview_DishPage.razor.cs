/*
 * Renders a dish-sales report page. On first initialization it loads one
 * BusinessDishSaleReportResponseModel for the date range in Param and derives four tables from its
 * DishRankingList. SerachData stores the response in view, then reapplies the tab currently
 * selected in each table, so every list is rebuilt from the newest response. Category rows are
 * summed per category or sub-category. Sale, return and gift rows are filtered by PackageFlag
 * through GetDishRankCondition and by a positive count. BuildRenderTree writes the markup by hand
 * through helpers that each open a region, and clicking a tab calls the matching ranking method to
 * refilter that table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Report
{
    public class BusinessOverview_DishPage : BasePage
    {
        /// <summary>
        /// Created once per page instance in the constructor; its BusinessOverviewDishSaleData call
        /// is the only source of the data for every table on the page.
        /// </summary>
        private ReportApi api;

        /// <summary>
        /// The last response; SerachData replaces it only after the API call returns, and every
        /// table is derived from its DishRankingList.
        /// </summary>
        private BusinessDishSaleReportResponseModel view;

        /// <summary>
        /// Set by the parent component. Blazor assigns parameters before OnInitializedAsync runs,
        /// so a supplied value is used by the first load. Assigning it only stores the value;
        /// nothing reloads until SerachData runs again.
        /// </summary>
        [Parameter]
        public BusinessOverviewReportParamModel Param
        {
            get
            {
                return param;
            }
            set
            {
                param = value;
            }
        }

        private BusinessOverviewReportParamModel param;

        /// <summary>
        /// The selected category tab: 1 groups by category and 2 by sub-category. SerachData reuses
        /// it after each load, and BuildRankingTabs marks it as selected.
        /// </summary>
        private int dishTypeRankingType;

        /// <summary>
        /// 菜品分类销售情况
        /// </summary>
        private List<BusinessDishRankingResponseModel> dishTypeRankings;

        /// <summary>
        /// The five tab definitions shared by the sale, gift and return tables. They are filled in
        /// OnInitializedAsync, so those tables' Type values run from 1 to 5.
        /// </summary>
        private List<DishRankingTypeView> rankingTypeViews;

        /// <summary>
        /// Each DishRankingView holds one table's selected tab and its filtered rows, so the three
        /// tables switch tabs independently.
        /// </summary>
        private DishRankingView returnDishView;

        private DishRankingView giftDishView;

        private DishRankingView saleDishView;

        /// <summary>
        /// Both ends of the default range are at midnight: BeginTime is 30 days before the start of
        /// today and EndTime is the start of today.
        /// </summary>
        public BusinessOverview_DishPage()
        {
            this.api = new ReportApi();
            this.view = new BusinessDishSaleReportResponseModel();
            this.param = new BusinessOverviewReportParamModel()
            {
                BeginTime = DateTime.Now.Date.AddDays(-30),
                EndTime = DateTime.Now.Date,
                CouponSelectType = 0
            };
            this.dishTypeRankingType = 1;
            this.dishTypeRankings = new List<BusinessDishRankingResponseModel>();

            rankingTypeViews = new List<DishRankingTypeView>();
            returnDishView = new DishRankingView();
            giftDishView = new DishRankingView();
            saleDishView = new DishRankingView();
        }

        protected override async Task OnInitializedAsync()
        {
            // The tabs are added before the first load so the tab strips have their labels. Their
            // Type values match the cases handled in GetDishRankCondition.
            rankingTypeViews.Add(new DishRankingTypeView() { Name = "单品+套餐", Type = 1 });
            rankingTypeViews.Add(new DishRankingTypeView() { Name = "单品", Type = 2 });
            rankingTypeViews.Add(new DishRankingTypeView() { Name = "套餐", Type = 3 });
            rankingTypeViews.Add(new DishRankingTypeView() { Name = "套餐子菜", Type = 4 });
            rankingTypeViews.Add(new DishRankingTypeView() { Name = "单品+套餐子菜", Type = 5 });
            await Invoke(async () => await SerachData());

            await base.OnInitializedAsync();
        }

        public async Task SerachData()
        {
            await this.InvokeInLoading(async () =>
            {
                try
                {
                    // The response must be assigned to view before the ranking calls below,
                    // because each of them reads view.DishRankingList.
                    var model = await api.BusinessOverviewDishSaleData(this.param);
                    // Null lists in the response become empty lists, so the filters, sums and
                    // render loops see zero items instead of null.
                    model.DishRankingList ??= new List<BusinessDishRankingResponseModel>();
                    model.DishSummary ??= new BusinessDishSummaryResponseModel();
                    model.DishSummaryMetrics ??= new List<BusinessDishSummaryMetricsResponseModel>();
                    // After the new data is stored, each table reapplies the tab it currently
                    // shows, so a reload keeps the user's selections.
                    this.view = model;
                    //菜品分类排行
                    await this.DishTypeRankings(this.dishTypeRankingType);
                    //菜品销售排行
                    await this.SaleDishRankings(saleDishView.Type);
                    //退菜排行
                    await this.ReturnDishRankings(returnDishView.Type);
                    //赠菜排行
                    await this.GiftDishRankings(giftDishView.Type);
                }
                catch (Exception ex)
                {
                    // The exception message is shown for any failure in the call or the filtering.
                    // If the API call itself throws, view keeps the data it held before.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            }, "加载中，请稍候...");
        }

        /// <summary>
        /// Rebuilds the category table from view. Type 1 keeps rows with a SaleCount above zero and
        /// PackageFlag 0 or 1, then sums each CategoryName group. Type 2 sums the same flags per
        /// SubCategoryName, with no SaleCount filter. For example, two rows in one category with
        /// SaleCount 3 and 2 become one row with SaleCount 5 and summed amounts. Any other type
        /// leaves the list unchanged but still becomes the selected tab.
        /// </summary>
        private async Task DishTypeRankings(int type)
        {
            if (type == 1)
            {
                this.dishTypeRankings = this.view.DishRankingList
                      .Where(x => x.SaleCount > 0)
                     .Where(x => x.PackageFlag == 0 || x.PackageFlag == 1)
                     .GroupBy(x => x.CategoryName)
                     .ToDictionary(x => x.Key, x => x.ToList())
                     .Select(x => new BusinessDishRankingResponseModel()
                     {
                         SaleCount = x.Value.Sum(c => c.SaleCount),
                         SaleOriginAmount = x.Value.Sum(d => d.SaleOriginAmount),
                         SaleIncomeAmount = x.Value.Sum(e => e.SaleIncomeAmount),
                         CategoryName = x.Key
                     })
                     .ToList();
            }
            else if (type == 2)
            {
                // The sub-category name is stored in CategoryName, so the table's first column
                // reads the same property for both tabs.
                this.dishTypeRankings = this.view.DishRankingList
                 .Where(x => x.PackageFlag == 0 || x.PackageFlag == 1)
                 .GroupBy(x => x.SubCategoryName)
                 .ToDictionary(x => x.Key, x => x.ToList())
                 .Select(x => new BusinessDishRankingResponseModel()
                 {
                     SaleCount = x.Value.Sum(c => c.SaleCount),
                     SaleOriginAmount = x.Value.Sum(d => d.SaleOriginAmount),
                     SaleIncomeAmount = x.Value.Sum(e => e.SaleIncomeAmount),
                     CategoryName = x.Key
                 })
                 .ToList();
            }

            // This is set after the list is rebuilt; BuildRankingTabs uses it to mark the selected
            // tab.
            this.dishTypeRankingType = type;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Rows keep the order they have in DishRankingList; nothing here sorts them. Only rows
        /// with a positive SaleCount that match the tab's flag filter are kept.
        /// </summary>
        private async Task SaleDishRankings(int type)
        {
            saleDishView.Type = type;
            var condition = GetDishRankCondition(type);
            saleDishView.DataList = view.DishRankingList
                .Where(x => x.SaleCount > 0)
                 .Where(condition)
                .ToList();
        }

        /// <summary>
        /// Keeps rows that match the tab's flag filter and have a ReturnCount above zero, so a dish
        /// with no returns does not appear.
        /// </summary>
        private async Task ReturnDishRankings(int type)
        {
            returnDishView.Type = type;
            var condition = GetDishRankCondition(type);
            returnDishView.DataList = view.DishRankingList
                .Where(condition)
                .Where(x => x.ReturnCount > 0)
                .ToList();
        }

        /// <summary>
        /// Keeps rows that match the tab's flag filter and have a GiftCount above zero, so a dish
        /// that was never given free does not appear.
        /// </summary>
        private async Task GiftDishRankings(int type)
        {
            giftDishView.Type = type;
            var condition = GetDishRankCondition(type);
            giftDishView.DataList = view.DishRankingList
                .Where(condition)
                .Where(x => x.GiftCount > 0)
                .ToList();
        }

        /// <summary>
        /// Maps a tab code to a PackageFlag filter. By the labels, flag 0 is a single dish, 1 a set
        /// meal and 2 a dish inside a set meal. For example, code 5 keeps flags 0 and 2: single
        /// dishes and set-meal components, without the set meals themselves. Codes other than 1 to
        /// 5 leave the result null.
        /// </summary>
        private Func<BusinessDishRankingResponseModel, bool> GetDishRankCondition(int type)
        {
            Func<BusinessDishRankingResponseModel, bool> condition = null;

            //单品+套餐
            if (type == 1)
            {
                condition = x => x.PackageFlag == 0 || x.PackageFlag == 1;
            }
            //单品
            if (type == 2)
            {
                condition = x => x.PackageFlag == 0;
            }
            //套餐
            if (type == 3)
            {
                condition = x => x.PackageFlag == 1;
            }
            //套餐子菜
            if (type == 4)
            {
                condition = x => x.PackageFlag == 2;
            }
            //单品 + 套餐子菜
            if (type == 5)
            {
                condition = x => x.PackageFlag == 0 || x.PackageFlag == 2;
            }

            return condition;
        }

        /// <summary>
        /// The outer div holds a summary block and three grid columns. Sequence numbers are fixed
        /// literals so the diff can match frames between renders. Helper output sits in regions, so
        /// the numbers used inside the helpers do not clash with the ones here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "data-flag", "BusinessOverview_DishPage");

            //菜品销售情况
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "b-report-statistics-info");
            builder.AddMarkupContent(4, StatisticsHeader("菜品销售情况"));
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "b-report-statistics-info__content");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "b-report-field-show b-report-field-show--col-5");
            // Each summary item gets its own outer sequence number. The value goes through
            // AddContent, so numbers are shown in their default string form.
            BuildSummaryItem(builder, 9, "菜品销售数量", "含赠送，已退减菜", view.DishSummary.SaleCount);
            BuildSummaryItem(builder, 10, "菜品收入", "菜品优惠后的实收", view.DishSummary.SaleIncomeAmount);
            BuildSummaryItem(builder, 11, "菜品优惠金额", "含手动折扣和促销活动", view.DishSummary.PromoAmount);
            BuildSummaryItem(builder, 12, "菜品销售金额", "菜品原价，已减退菜", view.DishSummary.OriginAmount);
            BuildSummaryItem(builder, 13, "退菜数量", "含部分退和整单退", view.DishSummary.ReturnCount);
            BuildSummaryItem(builder, 14, "退菜金额", "按原价统计", view.DishSummary.ReturnAmount);
            BuildSummaryItem(builder, 15, "赠菜数量", "含手动赠菜和满赠活动", view.DishSummary.GiftCount);
            BuildSummaryItem(builder, 16, "赠菜金额", "按原价统计", view.DishSummary.GiftAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "b-report-layout-grid-column b-report-layout-grid-column--col-auto");
            //菜品销售汇总指标
            BuildPanel(builder, 19, "菜品销售汇总指标", content =>
            {
                content.OpenElement(20, "div");
                content.AddAttribute(21, "class", "b-report-info");
                // Every metric goes into its own region at sequence 22. Frames repeated across
                // loop iterations are matched by their position.
                foreach (var metrics in view.DishSummaryMetrics)
                {
                    BuildSummaryMetrics(content, 22, metrics);
                }
                content.CloseElement();
            });
            //菜品销售排行
            BuildPanel(builder, 23, "菜品销售排行", content =>
            {
                // Passing SaleDishRankings as onSelect means a tab click refilters only this
                // table.
                BuildRankingTabs(content, 24, rankingTypeViews, saleDishView.Type, SaleDishRankings);
                BuildRankingTable(content, 25, new[] { "菜品名称", "销售数量", "销售金额", "菜品收入" },
                    saleDishView.DataList,
                    x => new object[] { x.DishName, x.SaleCount, x.SaleOriginAmount, x.SaleIncomeAmount });
            });
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "b-report-layout-grid-column b-report-layout-grid-column--col-auto");
            //菜品分类排行
            BuildPanel(builder, 28, "菜品分类排行", content =>
            {
                // The category tabs are built on each render. Their codes 1 and 2 are the only
                // ones DishTypeRankings handles.
                var categoryTabs = new[]
                {
                    new DishRankingTypeView() { Name = "菜品大类", Type = 1 },
                    new DishRankingTypeView() { Name = "菜品小类", Type = 2 }
                };
                BuildRankingTabs(content, 29, categoryTabs, dishTypeRankingType, DishTypeRankings);
                BuildRankingTable(content, 30, new[] { "菜品类别名称", "销售数量", "销售金额", "菜品收入" },
                    dishTypeRankings,
                    x => new object[] { x.CategoryName, x.SaleCount, x.SaleOriginAmount, x.SaleIncomeAmount });
            });
            //菜品赠菜排行
            BuildPanel(builder, 31, "菜品赠菜排行", content =>
            {
                BuildRankingTabs(content, 32, rankingTypeViews, giftDishView.Type, GiftDishRankings);
                BuildRankingTable(content, 33, new[] { "菜品名称", "赠菜数量", "赠菜金额" },
                    giftDishView.DataList,
                    x => new object[] { x.DishName, x.GiftCount, x.GiftOriginAmount });
            });
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "b-report-layout-grid-column b-report-layout-grid-column--col-2");
            //菜品退菜排行
            BuildPanel(builder, 36, "菜品退菜排行", content =>
            {
                BuildRankingTabs(content, 37, rankingTypeViews, returnDishView.Type, ReturnDishRankings);
                BuildRankingTable(content, 38, new[] { "菜品名称", "退菜数量", "退菜金额", "退菜率" },
                    returnDishView.DataList,
                    x => new object[] { x.DishName, x.ReturnCount, x.ReturnOriginAmount, x.ReturnRatio });
            });
            builder.CloseElement();

            builder.CloseElement();
        }

        private static string StatisticsHeader(string title)
        {
            // Shared by the summary block and by every panel, so all headers use one markup
            // structure added as raw HTML.
            return "<div class=\"b-report-statistics-info__header\"><div class=\"b-report-statistics-info__title\"><span class=\"b-report-statistics-info__title-text\">"
                + title
                + "</span></div></div>";
        }

        /// <summary>
        /// Renders one label and value cell, with a Popover help icon beside the label. The region
        /// lets each caller give the whole item a single outer sequence number.
        /// </summary>
        private static void BuildSummaryItem(RenderTreeBuilder builder, int sequence, string label, string tip, object value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-report-field-show-item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "b-report-field-show-item__label");
            builder.OpenElement(4, "span");
            builder.AddContent(5, label);
            builder.CloseElement();
            builder.OpenComponent<Popover>(6);
            builder.AddComponentParameter(7, "Placement", Placement.Right);
            builder.AddComponentParameter(8, "Content", tip);
            // ChildContent is the element the Popover attaches to, here the question-mark icon,
            // while Content carries the tip text.
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(trigger =>
                trigger.AddMarkupContent(10, "<i class=\"iconfont icon-question b-report-popover-trigger\"></i>")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "b-report-field-show-item__value");
            builder.OpenElement(13, "span");
            builder.AddContent(14, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps caller content in a fixed-height panel with a header. buildContent writes into the
        /// same builder inside an inner region, so the lambda's own sequence numbers start over
        /// there.
        /// </summary>
        private static void BuildPanel(RenderTreeBuilder builder, int sequence, string title, Action<RenderTreeBuilder> buildContent)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-report-layout-grid-column__item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "b-report-statistics-info");
            builder.AddMarkupContent(4, StatisticsHeader(title));
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "b-report-statistics-info__content b-report-statistics-info__content--fix-height");
            builder.OpenRegion(7);
            buildContent(builder);
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one metric with its amount and, when it has children, a nested list of child
        /// rows. A null child name or amount is shown as empty text.
        /// </summary>
        private static void BuildSummaryMetrics(RenderTreeBuilder builder, int sequence, BusinessDishSummaryMetricsResponseModel metrics)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-report-info__item");
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "b-report-info__label");
            builder.AddContent(4, metrics.Name);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "b-report-info__control");
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "b-report-info__value");
            builder.AddContent(9, metrics.Amount);
            builder.CloseElement();
            builder.CloseElement();
            if (metrics?.Children?.Count > 0)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "b-report-info__extrol");
                foreach (var child in metrics.Children)
                {
                    builder.OpenElement(12, "div");
                    builder.AddAttribute(13, "class", "b-report-info__item");
                    builder.OpenElement(14, "span");
                    builder.AddAttribute(15, "class", "b-report-info__label b-report-info__label--tree-item");
                    builder.AddContent(16, child.Name ?? "");
                    builder.CloseElement();
                    builder.OpenElement(17, "div");
                    builder.AddAttribute(18, "class", "b-report-info__control");
                    builder.OpenElement(19, "span");
                    builder.AddAttribute(20, "class", "b-report-info__value");
                    builder.AddContent(21, child.Amount ?? "");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Each tab's click handler calls onSelect with that tab's Type. The foreach variable is
        /// captured per iteration, so each handler keeps its own value. The callback is created
        /// with this component as the receiver, so the click is handled by the component and it
        /// re-renders with the new list.
        /// </summary>
        private void BuildRankingTabs(RenderTreeBuilder builder, int sequence, IEnumerable<DishRankingTypeView> tabs, int selectedType, Func<int, Task> onSelect)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-report-horizontal-tab");
            foreach (var tab in tabs)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => onSelect(tab.Type)));
                // Only the tab whose Type equals selectedType gets the selected class.
                builder.AddAttribute(4, "class", "b-report-horizontal-tab__item " + (selectedType == tab.Type ? "selected" : ""));
                builder.AddContent(5, tab.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Null or empty rows render the placeholder instead of a table. cells maps a row to its
        /// column values, in the same order as headers.
        /// </summary>
        private static void BuildRankingTable(RenderTreeBuilder builder, int sequence, string[] headers,
            List<BusinessDishRankingResponseModel> rows, Func<BusinessDishRankingResponseModel, object[]> cells)
        {
            builder.OpenRegion(sequence);
            if (rows?.Count > 0)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "m-table m-table--h-100 j-mouse-x-scroll j-mouse-y-scroll");
                builder.OpenElement(2, "table");
                // The header cells are joined into one markup string because they do not depend on
                // the rows.
                builder.AddMarkupContent(3, "<thead><tr>" + string.Concat(headers.Select(x => "<th>" + x + "</th>")) + "</tr></thead>");
                builder.OpenElement(4, "tbody");
                foreach (var row in rows)
                {
                    builder.OpenElement(5, "tr");
                    foreach (var cell in cells(row))
                    {
                        builder.OpenElement(6, "td");
                        builder.AddContent(7, cell);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(8, "<div class=\"m-empty\"><div class=\"m-empty__text\">暂无数据</div></div>");
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// The label and code of one tab; the code is what the ranking methods receive.
        /// </summary>
        private class DishRankingTypeView
        {
            public string Name { get; set; }

            public int Type { get; set; }
        }

        /// <summary>
        /// Type defaults to 1, the first tab, so the first load shows single dishes plus set meals.
        /// DataList starts empty until a ranking method fills it.
        /// </summary>
        private class DishRankingView
        {
            public int Type { get; set; } = 1;

            public List<BusinessDishRankingResponseModel> DataList { get; set; } = new List<BusinessDishRankingResponseModel>();
        }
    }
}
