/*
 * Renders a dish sales report dialog with three parts: a filter bar, six headline metrics, and a
 * paged table whose columns depend on the chosen statistics type. OnInitializedAsync fills the
 * dropdown option lists from fixed entries, DataCache and enums, then runs the first query. Every
 * query goes through SerachData. It copies the date range into the shared param object, asks
 * ReportApi for one page, and stores that page, its summary rows and the page count for
 * BuildRenderTree to read. The filter controls write straight into param through their
 * ValueChanged callbacks, so each query sends whatever the controls hold at that moment.
 */
#pragma warning disable 108, 0169
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DateTimeRange = BootstrapBlazor.Components.DateTimeRange;
namespace DALLALIN.RMS.POS.Pages.Report
{
    /// <summary>
    /// Dialog component whose whole UI is built by hand in BuildRenderTree. The fields view, param,
    /// pageCount and dateTimeRangeValue are the state shared between the query path and rendering.
    /// </summary>
    public class DishComprehensiveStatisticsDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
    {
        /// <summary>
        /// Starts as an empty page so that a render before the first query returns finds no rows
        /// and shows the empty placeholder.
        /// </summary>
        PagedList<DishComprehensiveStatisticsReportResponseModel> view { get; set; } = new();

        /// <summary>
        /// One API client, reused for every page request this dialog makes.
        /// </summary>
        ReportApi api = new();

        /// <summary>
        /// Page count from the last response. The default of 1 keeps the pager hidden until a
        /// response says there are more pages.
        /// </summary>
        private int pageCount = 1;

        /// <summary>
        /// 查询参数
        /// </summary>
        DishComprehensiveStatisticsParamModel param { get; set; } = new();
        /// <summary>
        /// 销售类型
        /// </summary>
        List<SelectedItem> saleTypeItems { get; set; } = new List<SelectedItem>();

        /// <summary>
        /// 菜品
        /// </summary>
        List<SelectedItem> dishItems { get; set; } = new();
        /// <summary>
        /// 菜品分类
        /// </summary>
        List<SelectedItem> dishTypeItems { get; set; } = new List<SelectedItem>();
        /// <summary>
        /// 订单来源
        /// </summary>
        List<SelectedItem> orderSourceItems { get; set; } = new List<SelectedItem>();
        /// <summary>
        /// 订单类型
        /// </summary>
        List<SelectedItem> orderTypeItems { get; set; } = new List<SelectedItem>();
        /// <summary>
        /// 部门
        /// </summary>
        List<SelectedItem> departmentItems { get; set; } = new List<SelectedItem>();
        /// <summary>
        /// 桌台
        /// </summary>
        List<SelectedItem> tableItems { get; set; } = new List<SelectedItem>();
        /// <summary>
        /// 汇总类型
        /// </summary>
        List<SelectedItem> statisticsTypeItems { get; set; } = new List<SelectedItem>();
        /// <summary>
        /// 同名菜是否合并
        /// </summary>
        List<SelectedItem> groupBySameDishNameItems { get; set; } = new List<SelectedItem>();
        /// <summary>
        /// 营业数据汇总类型
        /// </summary>
        List<SelectedItem> businessStatisticsTypeItems { get; set; } = new List<SelectedItem>();
        /// <summary>
        /// 日期控件绑定属性
        /// </summary>
        DateTimeRangeValue dateTimeRangeValue { get; set; } = new DateTimeRangeValue()
        { Start = DateTime.Now.Date.AddDays(-30), End = DateTime.Now.Date.AddDays(+1) };

        /// <summary>
        /// The option lists are filled before the first query, so the filter bar already has
        /// choices when the first results render. Each option's Value is a number written as text,
        /// which the bound select converts back to the type of its param field.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // All setup, including the first SerachData call, runs inside the base dialog's Invoke
            // wrapper. The base initializer is awaited only after that wrapper has finished.
            await Invoke(async () =>
            {
                //营业数据汇总类型
                businessStatisticsTypeItems.Add(new SelectedItem()
                {
                    Text = "按日",
                    Value = "0",
                });
                // Business statistics type values are 0 (按日), 1 (按月) and 2 (汇总). The chosen number
                // goes into param.BusinessStatisticsType.
                businessStatisticsTypeItems.Add(new SelectedItem()
                {
                    Text = "按月",
                    Value = "1",
                });
                businessStatisticsTypeItems.Add(new SelectedItem()
                {
                    Text = "汇总",
                    Value = "2",
                });
                //汇总类型
                statisticsTypeItems.Add(new SelectedItem()
                {
                    Text = "菜品名称",
                    Value = "0",
                });
                // Statistics type values 0 to 3 are the ones BuildRenderTree tests to decide which
                // label columns the table shows. Reordering or renumbering these entries changes
                // which columns appear.
                statisticsTypeItems.Add(new SelectedItem()
                {
                    Text = "菜品大类",
                    Value = "1",
                });
                statisticsTypeItems.Add(new SelectedItem()
                {
                    Text = "菜品小类",
                    Value = "2",
                });
                statisticsTypeItems.Add(new SelectedItem()
                {
                    Text = "菜品名称 + 规格",
                    Value = "3",
                });
                //同名菜是否合并
                groupBySameDishNameItems.Add(new SelectedItem()
                {
                    Text = "合并统计",
                    Value = "0",
                });
                // 合并统计 is 0 and 分别统计 is 1. The selection is written to param.GroupBySameDishName.
                groupBySameDishNameItems.Add(new SelectedItem()
                {
                    Text = "分别统计",
                    Value = "1",
                });
                //销售类型
                saleTypeItems.Add(new SelectedItem()
                {
                    Text = "单品+套餐",
                    Value = "1",
                });
                // Sale type values start at 1, unlike the other fixed lists here, which start at
                // 0.
                saleTypeItems.Add(new SelectedItem()
                {
                    Text = "单品",
                    Value = "2",
                });
                saleTypeItems.Add(new SelectedItem()
                {
                    Text = "套餐",
                    Value = "3",
                });
                saleTypeItems.Add(new SelectedItem()
                {
                    Text = "套餐子菜",
                    Value = "4",
                });
                saleTypeItems.Add(new SelectedItem()
                {
                    Text = "单品+套餐子菜",
                    Value = "5",
                });
                //菜品
                dishItems = DataCache.Instance.Dishes.Select(x => new SelectedItem
                {
                    Text = x.DishName,
                    Value = $"{x.DishId}"
                }).ToList();
                //菜品分类
                dishTypeItems = DataCache.Instance.DishTypes.Select(x => new SelectedItem
                {
                    Text = x.DishTypeName,
                    Value = $"{x.DishTypeId}"
                }).ToList();
                //订单来源
                orderSourceItems = EnumUtil.GetEnumList<DALLALIN.RMS.BusinessLogicCommon.Enums.OrderSourceType>().Select(x => new SelectedItem()
                {
                    Text = x.GetDescription(),
                    Value = $"{(int)x}",
                }).ToList();
                //订单类型
                orderTypeItems = new List<SelectedItem>(5)
                {
                    new SelectedItem() {
                        // Only these five order types are offered, out of whatever the enum
                        // defines. Each Value is the enum's integer and each Text is its
                        // description; the capacity of 5 matches the entries.
                        Value = $"{(int)DALLALIN.RMS.BusinessLogicCommon.Enums.OrderType.堂食}",
                        Text = DALLALIN.RMS.BusinessLogicCommon.Enums.OrderType.堂食.GetDescription()
                    },
                    new SelectedItem() {
                        Value = $"{(int)OrderType.预点菜}",
                        Text = OrderType.预点菜.GetDescription()
                    },
                    new SelectedItem() {
                        Value = $"{(int)DALLALIN.RMS.BusinessLogicCommon.Enums.OrderType.出售单}",
                        Text = DALLALIN.RMS.BusinessLogicCommon.Enums.OrderType.出售单.GetDescription()
                    },
                    new SelectedItem() {
                        Value = $"{(int)OrderType.小程序}",
                        Text = OrderType.小程序.GetDescription()
                    },
                    new SelectedItem() {
                        Value = $"{(int)DALLALIN.RMS.BusinessLogicCommon.Enums.OrderType.扫码点单}",
                        Text = DALLALIN.RMS.BusinessLogicCommon.Enums.OrderType.扫码点单.GetDescription()
                    }
                };
                //桌台
                tableItems = DataCache.Instance.Tables.Select(x => new SelectedItem
                {
                    Text = x.TableName,
                    Value = $"{x.DiningTableId}"
                }).ToList();
                //部门
                departmentItems = DataCache.Instance.Departments.Select(x => new SelectedItem
                {
                    Text = x.DepartmentName,
                    Value = $"{x.DepartmentId}"
                }).ToList();
                // The first query uses param's default values and the preset range from 30 days
                // ago up to tomorrow's midnight. The dialog therefore opens already showing
                // results.
                await SerachData();
            });
            // Runs only after the option lists are built and the first query has finished.
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 根据关键字检索菜品
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        private IEnumerable<SelectedItem> SearchDish(string? keyword)
        {
            // Matches the keyword case-insensitively against the alias, mnemonic code, name and
            // serial number of every cached dish; a hit on any one field is enough. The ids are
            // kept as strings so they compare directly with the option Values.
            var dishIds = DataCache.Instance.Dishes.Where(t => t.DishAlias.Contains(keyword, StringComparison.OrdinalIgnoreCase) ||
                                                               t.MnemonicCode.Contains(keyword, StringComparison.OrdinalIgnoreCase) ||
                                                               t.DishName.Contains(keyword, StringComparison.OrdinalIgnoreCase) ||
                                                               t.DishSerial.Contains(keyword, StringComparison.OrdinalIgnoreCase))
                               .Select(t => t.DishId.ToStr());
            // dishIds is a deferred query, so Any() and every later Contains call re-run the
            // filter over the cache. With no match an empty array is returned. Example: if "ab"
            // matches dishes 7 and 12, only the options with Value "7" and "12" come back, in
            // dishItems order.
            return dishIds.Any() ? dishItems.Where(t => dishIds.Contains(t.Value)) : Array.Empty<SelectedItem>();
        }

        #region 事件
        /// <summary>
        /// 搜索事件
        /// </summary>
        /// <returns></returns>
        public async Task OnSearch()
        {
            // A new search always starts from page 1. A page number left over from earlier filters
            // could otherwise point past the end of the new result.
            param.PageNum = 1;
            // Reloads with all current filters, including the date range copied in by SerachData.
            await SerachData();
        }
        #endregion

        /// <summary>
        /// 重新加载表格数据
        /// </summary>
        /// <returns></returns>
        public async Task SerachData()
        {
            // The request runs inside InvokeInLoading, with the given text shown while it is
            // pending.
            await InvokeInLoading(async () =>
            {
                try
                {
                    // The date picker binds to dateTimeRangeValue, not to param. Its range must
                    // therefore be copied in before every request, paging requests included.
                    param.BeginTime = dateTimeRangeValue.Start;
                    param.EndTime = dateTimeRangeValue.End;
                    // If the call throws, this assignment never happens: view keeps the previous
                    // page and the exception message appears in an alert.
                    view = await api.GetDishComprehensiveStatisticsData(param);
                    // Null collections in the response are replaced with empty lists, so later
                    // reads of SummaryData and Items always see a list.
                    view.SummaryData ??= new();
                    view.Items ??= new();
                    // Ceiling division. TotalCount 45 with PageSize 20 gives (45 + 19) / 20 = 3
                    // pages; TotalCount 0 gives 0, which keeps the pager hidden.
                    pageCount = (view.TotalCount + param.PageSize - 1) / param.PageSize;
                }
                catch (Exception ex)
                {
                    // The null-conditional passes a null message through rather than dereferencing
                    // a null exception.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            }, "加载中，请稍候...");
        }

        /// <summary>
        /// 分页请求事件
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        private async Task OnPageClick(int pageIndex)
        {
            // Pager callback. Only the page number changes; every other filter in param is sent
            // again as it currently stands.
            param.PageNum = pageIndex;
            await SerachData();
        }

        #region 页面布局
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Only the first summary row is used. With none, the headline metrics show zero and
            // the total row is left out.
            var summary = view.SummaryData?.Count > 0 ? view.SummaryData[0] : null;
            // Flags from the statistics type. Type 0 shows dish name and small category; 1 shows
            // only the big category; 2 shows big and small category; 3 shows name, spec, big and
            // small category. The header, data rows and total row all use these flags, so their
            // column counts stay equal. The select updates param at once, so columns switch before
            // the next query.
            var showDishName = param.StatisticsType == 0 || param.StatisticsType == 3;
            var showSpec = param.StatisticsType == 3;
            var showSmallType = param.StatisticsType != 1;

            // Sequence numbers here are fixed per source position, which is how Blazor's diff
            // matches elements between renders. Rows built in the loop reuse the same numbers on
            // each pass.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page m-page");
            builder.AddAttribute(2, "data-flag", "DishComprehensiveStatisticsDialog");

            //标题栏
            builder.OpenElement(3, "header");
            builder.AddAttribute(4, "class", "page__header");
            builder.OpenElement(5, "nav");
            builder.AddAttribute(6, "class", "m-navbar");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-navbar__left");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-navbar__menu");
            // The back button closes the dialog through the base class Close.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-back\">返回</i>");
            builder.CloseElement();
            builder.AddMarkupContent(13, "<div class=\"m-navbar__title\"><span>菜品综合统计</span></div>");
            builder.CloseElement();
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-navbar__right");
            builder.OpenComponent<TopBarCommonComp>(16);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "main");
            builder.AddAttribute(18, "class", "page__main");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "m-table-layout");

            //查询条件
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "m-search-bar");
            // Date range picker bound through the Value/ValueChanged/ValueExpression triple. A new
            // selection only updates dateTimeRangeValue and takes effect at the next SerachData.
            builder.AddContent(23, SearchItem("营业日期", control =>
            {
                control.OpenComponent<DateTimeRange>(0);
                control.AddComponentParameter(1, "ShowSidebar", true);
                control.AddComponentParameter(2, "AutoCloseClickSideBar", true);
                control.AddComponentParameter(3, "RenderMode", DateTimeRangeRenderMode.Double);
                control.AddComponentParameter(4, "ShowClearButton", false);
                control.AddComponentParameter(5, "Value", dateTimeRangeValue);
                control.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => dateTimeRangeValue = value));
                control.AddComponentParameter(7, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => dateTimeRangeValue));
                control.CloseComponent();
            }));
            // Each select writes the picked value straight into param through its lambda. Nothing
            // is queried until 查询 is pressed.
            builder.AddContent(24, SearchItem("汇总类型", SelectControl(businessStatisticsTypeItems, param.BusinessStatisticsType, value => param.BusinessStatisticsType = value, () => param.BusinessStatisticsType)));
            builder.AddContent(25, SearchItem("统计类型", SelectControl(statisticsTypeItems, param.StatisticsType, value => param.StatisticsType = value, () => param.StatisticsType)));
            builder.AddContent(26, SearchItem("同名菜合并", SelectControl(groupBySameDishNameItems, param.GroupBySameDishName, value => param.GroupBySameDishName = value, () => param.GroupBySameDishName)));
            // Only the dish multi-select gets a search function, SearchDish. Typing therefore
            // matches alias, mnemonic code and serial number as well as the name.
            builder.AddContent(27, SearchItem("菜品名称", MultiSelectControl(dishItems, param.DishIds, value => param.DishIds = value, () => param.DishIds, SearchDish)));
            builder.AddContent(28, SearchItem("销售类型", SelectControl(saleTypeItems, param.SaleType, value => param.SaleType = value, () => param.SaleType)));
            builder.AddContent(29, SearchItem("菜品分类", MultiSelectControl(dishTypeItems, param.DishTypeIds, value => param.DishTypeIds = value, () => param.DishTypeIds)));
            builder.AddContent(30, SearchItem("订单来源", MultiSelectControl(orderSourceItems, param.OrderSourceTypes, value => param.OrderSourceTypes = value, () => param.OrderSourceTypes)));
            builder.AddContent(31, SearchItem("订单类型", MultiSelectControl(orderTypeItems, param.OrderTypes, value => param.OrderTypes = value, () => param.OrderTypes)));
            builder.AddContent(32, SearchItem("部门名称", MultiSelectControl(departmentItems, param.DepartmentIds, value => param.DepartmentIds = value, () => param.DepartmentIds)));
            builder.AddContent(33, SearchItem("桌台名称", MultiSelectControl(tableItems, param.TableIds, value => param.TableIds = value, () => param.TableIds)));
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "m-search-bar__item");
            builder.OpenElement(36, "button");
            builder.AddAttribute(37, "class", "m-search-bar__btn m-search-bar__btn--submit");
            // 查询 goes through OnSearch, which resets the page to 1 before loading.
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSearch()));
            builder.AddContent(39, "查询");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //核心指标
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "b-report-statistics-info b-report-statistics-info--no-margin");
            builder.AddMarkupContent(42, "<div class=\"b-report-statistics-info__header\"><div class=\"b-report-statistics-info__title\"><span class=\"b-report-statistics-info__title-text\">核心指标</span></div></div>");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "b-report-statistics-info__content");
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "b-report-field-show b-report-field-show--col-auto");
            // Headline figures come from the summary row, or zero without one. The last argument
            // marks money values so they get the currency style.
            builder.AddContent(47, SummaryField("销售数量", "含赠送，已减退菜", summary != null ? summary.SaleUnitNum : decimal.Zero, false));
            builder.AddContent(48, SummaryField("销售金额", "按原价统计", summary != null ? summary.SaleAmount : decimal.Zero, true));
            builder.AddContent(49, SummaryField("退菜数量", "整单退和部分退", summary != null ? summary.ReturnUnitNum : decimal.Zero, false));
            builder.AddContent(50, SummaryField("退菜金额", "按原价统计", summary != null ? summary.ReturnAmount : decimal.Zero, true));
            builder.AddContent(51, SummaryField("赠菜数量", "含手动赠送和促销赠送", summary != null ? summary.GiftUnitNum : decimal.Zero, false));
            builder.AddContent(52, SummaryField("赠菜金额", "菜品原价", summary != null ? summary.GiftAmount : decimal.Zero, true));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //报表数据
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "m-table-layout__table-section");
            // With no rows, the table, total row and pager are replaced by the 暂无数据 placeholder.
            // The headline metrics above still render.
            if (view.Items?.Count > 0)
            {
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "m-table m-table-layout__table m-table--layout-fixed content-table j-mouse-x-scroll j-mouse-y-scroll");
                builder.OpenElement(57, "table");
                builder.AddContent(58, TableHeader(showDishName, showSpec, showSmallType));
                builder.OpenElement(59, "tbody");
                foreach (var item in view.Items)
                {
                    builder.OpenElement(60, "tr");
                    builder.OpenElement(61, "td");
                    builder.AddAttribute(62, "class", "m-table__sticky-left");
                    // The row number comes from the response, so numbering continues across pages
                    // as the server supplies it.
                    builder.AddContent(63, item.RowNum);
                    builder.CloseElement();
                    // AddCell uses its sequence and the next one, so these calls step by two: 64,
                    // 66, 68, 70, 72.
                    AddCell(builder, 64, item.BusinessDateStr);
                    if (showDishName)
                    {
                        AddCell(builder, 66, item.DishName);
                    }
                    if (showSpec)
                    {
                        AddCell(builder, 68, item.SpecName);
                    }
                    AddCell(builder, 70, item.DishBigTypeName);
                    if (showSmallType)
                    {
                        AddCell(builder, 72, item.DishTypeName);
                    }
                    // The 22 quantity and amount cells come from AmountCells, in the same order as
                    // the header's leaf columns.
                    builder.AddContent(74, AmountCells(item));
                    builder.CloseElement();
                }
                //合计行
                if (summary != null)
                {
                    builder.OpenElement(75, "tr");
                    // The total row puts -- in each visible label column, checking the same flags
                    // as the header. This lines the summary amounts up under their headers.
                    builder.AddMarkupContent(76, "<td class=\"m-table__sticky-left\">合计</td>");
                    builder.AddMarkupContent(77, "<td>--</td>");
                    if (showDishName)
                    {
                        builder.AddMarkupContent(78, "<td>--</td>");
                    }
                    if (showSpec)
                    {
                        builder.AddMarkupContent(79, "<td>--</td>");
                    }
                    builder.AddMarkupContent(80, "<td>--</td>");
                    if (showSmallType)
                    {
                        builder.AddMarkupContent(81, "<td>--</td>");
                    }
                    builder.AddContent(82, AmountCells(summary));
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                // The pager appears only when there is more than one page. Clicks go to
                // OnPageClick, and the highlighted page comes from param.PageNum.
                if (pageCount > 1)
                {
                    builder.OpenComponent<Pagination>(83);
                    builder.AddComponentParameter(84, "Class", "m-table-layout__bs-pagination");
                    builder.AddComponentParameter(85, "PageCount", pageCount);
                    builder.AddComponentParameter(86, "OnPageLinkClick", new Func<int, Task>(OnPageClick));
                    builder.AddComponentParameter(88, "PageIndex", param.PageNum);
                    builder.CloseComponent();
                }
            }
            else
            {
                // Shown both before any data arrives and when a query returns no rows.
                builder.AddMarkupContent(87, "<div class=\"m-empty\"><span class=\"m-empty__text\">暂无数据</span></div>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 查询条件项
        /// </summary>
        private static RenderFragment SearchItem(string label, RenderFragment control) => builder =>
        {
            // Wraps any control in the search bar's label/control layout. It is static because it
            // uses only its arguments.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-search-bar__item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-search-bar__label");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-search-bar__control");
            builder.AddContent(7, control);
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// 单选下拉框
        /// </summary>
        private RenderFragment SelectControl(IEnumerable<SelectedItem> items, int value, Action<int> valueChanged, Expression<Func<int>> valueExpression) => builder =>
        {
            // Select<int> binds through Value, ValueChanged and ValueExpression, as @bind-Value
            // would. The callback's receiver is this component, so a change re-renders the dialog.
            builder.OpenComponent<Select<int>>(0);
            builder.AddComponentParameter(1, "Class", "m-search-bar__bs-select");
            builder.AddComponentParameter(2, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.AddComponentParameter(3, "Items", items);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// 多选下拉框
        /// </summary>
        private RenderFragment MultiSelectControl<TValue>(IEnumerable<SelectedItem> items, List<TValue> value, Action<List<TValue>> valueChanged, Expression<Func<List<TValue>>> valueExpression, Func<string, IEnumerable<SelectedItem>>? onSearchTextChanged = null) => builder =>
        {
            // The component is typed on List<TValue> so the selection it hands back can be
            // assigned directly to the matching param list.
            builder.OpenComponent<MultiSelect<List<TValue>>>(0);
            builder.AddComponentParameter(1, "ShowSearch", true);
            // OnSearchTextChanged is added only when a search function is supplied, which here is
            // only for dishes.
            if (onSearchTextChanged != null)
            {
                builder.AddComponentParameter(2, "OnSearchTextChanged", onSearchTextChanged);
            }
            builder.AddComponentParameter(3, "Class", "m-search-bar__bs-multi-select");
            // When nothing is selected, the control shows 全部 as its placeholder.
            builder.AddComponentParameter(4, "PlaceHolder", "全部");
            builder.AddComponentParameter(5, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.AddComponentParameter(6, "Items", items);
            builder.AddComponentParameter(7, "Value", value);
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
            builder.AddComponentParameter(9, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// 核心指标项
        /// </summary>
        private static RenderFragment SummaryField(string label, string tip, object value, bool isMoney) => builder =>
        {
            // Builds a label with a popover question icon carrying the explanatory tip, then the
            // value. The value arrives as object, so a decimal renders through its text form.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-report-field-show-item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "b-report-field-show-item");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "b-report-field-show-item__label");
            builder.OpenElement(6, "span");
            builder.AddContent(7, label);
            builder.CloseElement();
            builder.OpenComponent<Popover>(8);
            builder.AddComponentParameter(9, "Placement", Placement.Right);
            builder.AddComponentParameter(10, "Content", tip);
            builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(0, "<i class=\"iconfont icon-question b-report-popover-trigger\"></i>")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "b-report-field-show-item__value");
            builder.OpenElement(14, "span");
            // Money figures get the b-cn-money class; quantities do not.
            if (isMoney)
            {
                builder.AddAttribute(15, "class", "b-cn-money");
            }
            builder.AddContent(16, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// 表头
        /// </summary>
        private static RenderFragment TableHeader(bool showDishName, bool showSpec, bool showSmallType) => builder =>
        {
            // Two-row header. Single columns span both rows; grouped columns span one row, and
            // their leaf titles fill the second row in the same order.
            builder.OpenElement(0, "thead");
            builder.OpenElement(1, "tr");
            // The index column is sticky on the left, like the row-number cell in each data row.
            builder.AddMarkupContent(2, "<th rowspan=\"2\" colspan=\"1\" class=\"content-table__th content-table__th--index m-table__sticky-left\">序号</th>");
            builder.AddMarkupContent(3, HeaderCell("营业日期"));
            if (showDishName)
            {
                builder.AddMarkupContent(4, HeaderCell("菜品名称"));
            }
            if (showSpec)
            {
                builder.AddMarkupContent(5, HeaderCell("规格"));
            }
            builder.AddMarkupContent(6, HeaderCell("大类名称"));
            if (showSmallType)
            {
                builder.AddMarkupContent(7, HeaderCell("小类名称"));
            }
            // Group widths 2, 2, 4, 2 and 2 add up to the twelve cells of the second row. Together
            // with the ten single amount columns that makes 22, matching AmountCells.
            builder.AddMarkupContent(8, GroupHeaderCell("双单位销售数量", 2));
            builder.AddMarkupContent(9, HeaderCell("销售金额"));
            builder.AddMarkupContent(10, HeaderCell("菜品平均销售价格"));
            builder.AddMarkupContent(11, GroupHeaderCell("双单位点菜数量", 2));
            builder.AddMarkupContent(12, HeaderCell("点菜金额"));
            builder.AddMarkupContent(13, HeaderCell("菜品优惠金额"));
            builder.AddMarkupContent(14, HeaderCell("菜品收入"));
            builder.AddMarkupContent(15, HeaderCell("收入占比"));
            builder.AddMarkupContent(16, HeaderCell("服务费分摊收入"));
            builder.AddMarkupContent(17, GroupHeaderCell("销售金额构成", 4));
            builder.AddMarkupContent(18, GroupHeaderCell("双单位赠送数量", 2));
            builder.AddMarkupContent(19, HeaderCell("赠送金额"));
            builder.AddMarkupContent(20, GroupHeaderCell("双单位退菜数量", 2));
            builder.AddMarkupContent(21, HeaderCell("退菜金额"));
            builder.AddMarkupContent(22, HeaderCell("退菜率"));
            builder.CloseElement();
            // The border-right classes fall on the last leaf of the 销售金额构成 group and on the final
            // leaf cell.
            builder.AddMarkupContent(23, "<tr><th>点单单位数量</th><th>计价单位数量</th><th>点单单位数量</th><th>计价单位数量</th>"
                                         + "<th>菜品金额</th><th>做法金额</th><th>加料金额</th><th class=\"m-table__th--border-right\">餐盒金额</th>"
                                         + "<th>点单单位数量</th><th>计价单位数量</th><th>点单单位数量</th><th class=\"m-table__th--border-right\">计价单位数量</th></tr>");
            builder.CloseElement();
        };

        /// <summary>
        /// The title is inserted as raw markup without encoding; only fixed literals are passed
        /// here.
        /// </summary>
        private static string HeaderCell(string title) => $"<th rowspan=\"2\" colspan=\"1\">{title}</th>";

        /// <summary>
        /// Example: GroupHeaderCell("销售金额构成", 4) yields colspan="4" and the class
        /// content-table__th--4.
        /// </summary>
        private static string GroupHeaderCell(string title, int columns) =>
            $"<th rowspan=\"1\" colspan=\"{columns}\" class=\"content-table__th content-table__th--{columns} m-table__th--border-bottom\">{title}</th>";

        /// <summary>
        /// 单元格
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, object? value)
        {
            // Takes two sequence numbers: sequence for the td and sequence + 1 for its content.
            // Callers must leave that gap between calls.
            builder.OpenElement(sequence, "td");
            builder.AddContent(sequence + 1, value);
            builder.CloseElement();
        }

        /// <summary>
        /// 数量与金额列
        /// </summary>
        private static RenderFragment AmountCells(DishComprehensiveStatisticsReportResponseModel data) => builder =>
        {
            // The order must match the header's leaf columns exactly. Data rows and the total row
            // both use this list, so they always line up with each other.
            var values = new object?[]
            {
                data.SaleOrderUnitNum,
                data.SaleUnitNum,
                data.SaleAmount,
                data.DishAvgPrice,
                data.DishOrderUnitNum,
                data.DishUnitNum,
                data.DishOrderAmount,
                data.PromoAmount,
                data.IncomeAmount,
                data.IncomeRatio,
                data.ServiceIncomeAmount,
                data.SaleDishAmount,
                data.SaleCookAmount,
                data.SaleFeedingAmount,
                data.SaleBoxAmount,
                data.GiftOrderUnitNum,
                data.GiftUnitNum,
                data.GiftAmount,
                data.ReturnOrderUnitNum,
                data.ReturnUnitNum,
                data.ReturnAmount,
                data.ReturnRatio
            };
            foreach (var value in values)
            {
                // Every cell uses sequence 0 inside this fragment's own builder scope. Values
                // render through AddContent, so a null value gives an empty cell.
                AddCell(builder, 0, value);
            }
        };
        #endregion
    }
}
