/*
 * Shows a paged dish sell-out statistics report inside a dialog, with filters for business date
 * range, dish category, dish, sell-out method and operation type. On initialization the filter
 * option lists are built from two enums and from the cached dish types and dishes, and then the
 * first page is loaded. SerachData is the single query path: it copies the date range into the
 * shared param object, calls ReportApi, and stores the result in view and pageCount, which
 * BuildRenderTree reads. OnSearch and OnPageClick only set param.PageNum before calling it. Filter
 * changes only update state, so nothing is fetched until the query button or a page link is
 * clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DateTimeRange = BootstrapBlazor.Components.DateTimeRange;

namespace DALLALIN.RMS.POS.Pages.Report
{
    /// <summary>
    /// 菜品沽清统计
    /// </summary>
    public class DishSaleOutStatisticssDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 报表数据
        /// </summary>
        PagedList<DishSaleOutStatisticsReportResponseModel> view = new();

        /// <summary>
        /// api
        /// </summary>
        ReportApi api = new();
        /// <summary>
        /// 总页数
        /// </summary>
        int pageCount = 1;

        /// <summary>
        /// 查询参数
        /// </summary>
        DishSaleOutStatisticsParamModel param = new();
        /// <summary>
        /// 估清方式
        /// </summary>
        List<SelectedItem> saleOutTypeItems = new();
        /// <summary>
        /// 操作方式
        /// </summary>
        List<SelectedItem> operationTypeItems = new();
        /// <summary>
        /// 菜品种类
        /// </summary>
        List<SelectedItem> dishTypeItems = new();
        /// <summary>
        /// 菜品
        /// </summary>
        List<SelectedItem> dishItems = new();
        /// <summary>
        /// 绑定时间
        /// </summary>
        DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue() { Start = DateTime.Now.Date.AddDays(-30), End = DateTime.Now.Date };
        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            // The option lists are filled before SerachData is awaited in the same block, so the
            // filters already have their items once the first report page arrives.
            await Invoke(async () =>
            {
                // 估清方式
                saleOutTypeItems = EnumUtil.GetEnumList<DishSaleOutType>().Select(x => new SelectedItem()
                {
                    Text = x.GetDescription(),
                    Value = $"{(int)x}"
                }).ToList();
                // 操作类型
                operationTypeItems = EnumUtil.GetEnumList<DishSaleoutLogOperationType>().Select(x => new SelectedItem()
                {
                    Text = x.GetDescription(),
                    Value = $"{(int)x}"
                }).ToList();
                // 菜品种类
                dishTypeItems = DataCache.Instance.DishTypes.Where(x => x.ParentId > 0).Select(x => new SelectedItem()
                {
                    Text = x.DishTypeName,
                    Value = $"{x.DishTypeId}"
                }).ToList();
                // 菜品
                dishItems = DataCache.Instance.Dishes.Select(x => new SelectedItem()
                {
                    Text = x.DishName,
                    Value = $"{x.DishId}"
                }).ToList();
                // 加载报表数据
                await SerachData();
            });
            // The base initialization runs only after the option lists and the first page have
            // been handled.
            await base.OnInitializedAsync();
        }
        /// <summary>
        /// 搜索
        /// </summary>
        /// <returns></returns>
        public async Task OnSearch()
        {
            // A new search goes back to page 1 so that a narrower result is not asked for a page
            // beyond its range. For example, moving from page 5 to a filter that yields 2 pages
            // would otherwise request an empty page 5.
            param.PageNum = 1;
            await SerachData();
        }
        /// <summary>
        /// 分页搜索
        /// </summary>
        /// <returns></returns>
        public async Task SerachData()
        {
            // The text passed with the callback is the loading message that goes to
            // InvokeInLoading.
            await InvokeInLoading(async () =>
            {
                try
                {
                    // 时间赋值
                    param.BeginTime = dateTimeRangeValue.Start;
                    // The dates are read from the picker only at query time, so a picked range
                    // takes effect on the next search or page click. By default Start is midnight
                    // 30 days before today and End is midnight today.
                    param.EndTime = dateTimeRangeValue.End;
                    // 请求报表数据
                    var data = await api.GetDishSaleOutStatisticsData(param);
                    // 归并
                    data.SummaryData ??= new();
                    // Null summary and item collections are replaced with empty ones, so code that
                    // reads view later does not get null for them.
                    data.Items ??= new();
                    // 总页数
                    pageCount = (data.TotalCount + param.PageSize - 1) / param.PageSize;
                    // view is assigned last, after the page count has been computed. If the API
                    // call throws, view and pageCount keep their previous values. The page count
                    // above is a ceiling division: 45 rows with PageSize 20 gives (45 + 19) / 20 =
                    // 3, and 0 rows gives 0.
                    view = data;
                }
                catch (Exception ex)
                {
                    // Any failure in the request or in processing the result is shown as an error
                    // message instead of propagating out of the loading wrapper.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            }, "加载中，请稍候...");
        }
        /// <summary>
        /// 分页搜索
        /// </summary>
        /// <returns></returns>
        async Task OnPageClick(int pageIndex)
        {
            // pageIndex comes from the Pagination component's OnPageLinkClick, and the filters and
            // dates otherwise stay as they are.
            param.PageNum = pageIndex;
            await SerachData();
        }

        /// <summary>
        /// 页面渲染
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // 触屏页面
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page m-page");
            // The data-flag attribute marks the page root element with this dialog's name.
            builder.AddAttribute(2, "data-flag", "DishSaleOutStatisticssDialog");

            // 页面header
            builder.OpenElement(3, "header");
            builder.AddAttribute(4, "class", "page__header");
            builder.OpenElement(5, "nav");
            builder.AddAttribute(6, "class", "m-navbar");
            // 左侧内容
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-navbar__left");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-navbar__menu");
            // The back button closes the dialog through the inherited Close method.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-back\">返回</i>");
            builder.CloseElement();
            builder.AddMarkupContent(13, "<div class=\"m-navbar__title\"><span>菜品沽清统计</span></div>");
            builder.CloseElement();
            // 右侧内容
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-navbar__right");
            // The shared top bar component is rendered on the right of the navbar without
            // parameters.
            builder.OpenComponent<TopBarCommonComp>(16);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 页面主要内容
            builder.OpenElement(17, "main");
            builder.AddAttribute(18, "class", "page__main");
            // 表格布局
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "m-table-layout");
            // 搜索栏
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "m-table-layout__search-bar");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "m-search-bar");

            // 营业日期
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "m-search-bar__item");
            builder.AddMarkupContent(27, "<div class=\"m-search-bar__label\">营业日期</div>");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "m-search-bar__control");
            // The date picker is the aliased BootstrapBlazor DateTimeRange component, so it does
            // not refer to any DateTimeRange type in the other imported namespaces.
            builder.OpenComponent<DateTimeRange>(30);
            builder.AddComponentParameter(31, "Class", "m-search-bar__bs-datetime-range");
            builder.AddComponentParameter(32, "ShowSidebar", true);
            builder.AddComponentParameter(33, "AutoCloseClickSideBar", true);
            builder.AddComponentParameter(34, "RenderMode", DateTimeRangeRenderMode.Double);
            // The clear button is hidden, so the bound range always keeps a start and an end to
            // copy into the query.
            builder.AddComponentParameter(35, "ShowClearButton", false);
            builder.AddComponentParameter(36, "Value", dateTimeRangeValue);
            // Choosing a range only replaces the field, and the query reads it later.
            builder.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => dateTimeRangeValue = value));
            // ValueExpression is given together with Value and ValueChanged, as Blazor's bound
            // input components expect for a two-way binding.
            builder.AddComponentParameter(38, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => dateTimeRangeValue));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // 菜品分类
            RenderMultiSelectItem(builder, 39, "菜品分类", dishTypeItems, param.DishTypeIds, value => param.DishTypeIds = value, () => param.DishTypeIds);
            // 菜品名称
            RenderMultiSelectItem(builder, 40, "菜品名称", dishItems, param.DishIds, value => param.DishIds = value, () => param.DishIds);
            // 估清方式
            RenderMultiSelectItem(builder, 41, "估清方式", saleOutTypeItems, param.SaleOutTypes, value => param.SaleOutTypes = value, () => param.SaleOutTypes);
            // 操作类型
            RenderMultiSelectItem(builder, 42, "操作类型", operationTypeItems, param.OperationTypes, value => param.OperationTypes = value, () => param.OperationTypes);

            // 查询
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "m-search-bar__item");
            builder.OpenElement(45, "button");
            builder.AddAttribute(46, "class", "m-search-bar__btn m-search-bar__btn--submit");
            // The query button calls OnSearch, which resets the page to 1 before loading.
            builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSearch()));
            builder.AddContent(48, "查询");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 表格区域
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "m-table-layout__table-section");
            // When there are no items, either before any data is loaded or for an empty result,
            // the empty-state markup is shown instead of the table and pagination.
            if (view.Items?.Count > 0)
            {
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "m-table m-table-layout__table m-table--layout-fixed content-table j-mouse-x-scroll j-mouse-y-scroll");
                builder.OpenElement(53, "table");
                // The header columns are written as one static markup block and must stay in the
                // same order as the cells rendered per row below.
                builder.AddMarkupContent(54, "<thead><tr><th class=\"m-table__sticky-left\">序号</th>"
                    + "<th>菜品名称</th>"
                    + "<th>菜品类别</th>"
                    + "<th>菜品编码</th>"
                    + "<th>规格</th>"
                    + "<th>单位</th>"
                    + "<th>估清方式</th>"
                    + "<th>操作类型</th>"
                    + "<th>估清/售罄操作时间</th>"
                    + "<th>估清人</th>"
                    + "<th>估清数量</th></tr></thead>");
                builder.OpenElement(55, "tbody");
                // Each row reuses the same sequence numbers, because they identify the position in
                // the template rather than the row.
                foreach (var item in view.Items)
                {
                    builder.OpenElement(56, "tr");
                    builder.OpenElement(57, "td");
                    builder.AddAttribute(58, "class", "m-table__sticky-left");
                    // The row number comes from the response model rather than from a counter kept
                    // during rendering.
                    builder.AddContent(59, item.RowNum);
                    builder.CloseElement();
                    // Each cell goes through RenderCell, which wraps it in its own region so its
                    // internal sequence numbers do not clash with the numbers used here.
                    RenderCell(builder, 60, item.DishName);
                    RenderCell(builder, 61, item.DishTypeName);
                    RenderCell(builder, 62, item.DishSerial);
                    RenderCell(builder, 63, item.SpecName);
                    RenderCell(builder, 64, item.UnitName);
                    RenderCell(builder, 65, item.SaleOutTypeStr);
                    RenderCell(builder, 66, item.OperationTypeStr);
                    RenderCell(builder, 67, item.OperationTimeStr);
                    RenderCell(builder, 68, item.OperationName);
                    // The sell-out quantity is passed as an object and written as text by
                    // AddContent.
                    RenderCell(builder, 69, item.TotalSaleOutNum);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                // Pagination is rendered only when there is more than one page, so a single-page
                // result shows just the table.
                if (pageCount > 1)
                {
                    builder.OpenComponent<Pagination>(70);
                    builder.AddComponentParameter(71, "Class", "m-table-layout__bs-pagination");
                    builder.AddComponentParameter(72, "PageCount", pageCount);
                    // The page handler is passed directly as a Func<int, Task> delegate for the
                    // component's page-link callback.
                    builder.AddComponentParameter(73, "OnPageLinkClick", new Func<int, Task>(OnPageClick));
                    // PageIndex is taken from param.PageNum, so the highlighted page matches the
                    // page last requested.
                    builder.AddComponentParameter(75, "PageIndex", param.PageNum);
                    builder.CloseComponent();
                }
            }
            else
            {
                // This empty-state markup uses sequence 74, which no element in the other branch
                // uses.
                builder.AddMarkupContent(74, "<div class=\"m-empty\"><span class=\"m-empty__text\">暂无数据</span></div>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 多选搜索项
        /// </summary>
        void RenderMultiSelectItem<TValue>(RenderTreeBuilder builder, int sequence, string label, List<SelectedItem> items, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            // The region gives the helper its own sequence space, so its numbers 0 to 15 do not
            // collide with the caller's. The four calls each pass a distinct outer sequence from
            // 39 to 42.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-search-bar__item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-search-bar__label");
            // The label is added as text content, so it is rendered as text rather than as markup.
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-search-bar__control");
            // The component type is generic over TValue, which is inferred from the param property
            // passed in, so each filter binds directly to its own property type.
            builder.OpenComponent<MultiSelect<TValue>>(7);
            builder.AddComponentParameter(8, "ShowSearch", true);
            builder.AddComponentParameter(9, "Class", "m-search-bar__bs-multi-select");
            // The placeholder shown when nothing is selected is the text "全部", passed as given.
            builder.AddComponentParameter(10, "PlaceHolder", "全部");
            builder.AddComponentParameter(11, "Color", Color.Primary);
            builder.AddComponentParameter(12, "Items", (IEnumerable<SelectedItem>)items);
            builder.AddComponentParameter(13, "Value", value);
            // The setter lambda only writes back to param, and the new selection is sent on the
            // next query.
            builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddComponentParameter(15, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 表格单元格
        /// </summary>
        static void RenderCell(RenderTreeBuilder builder, int sequence, object value)
        {
            // As in RenderMultiSelectItem, the region keeps the cell's sequence numbers 0 and 1
            // separate from the row's own numbers.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.AddContent(1, value);
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
