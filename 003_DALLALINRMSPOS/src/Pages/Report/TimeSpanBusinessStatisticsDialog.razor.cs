/*
 * Shows a paged report of business figures per time period inside a dialog, with all of its markup
 * built in code rather than in a Razor template. The filter controls write straight into one
 * shared param object. SerachData copies the chosen date range into param, calls the report API,
 * and stores the paged result and a page count, which BuildTableSection then renders. When the
 * custom-period granularity is picked, up to five editable time-range rows appear; their begin and
 * end dropdowns draw on a fixed half-hour list and are checked against the row's other bound and
 * against the other rows. Initialization fills the option lists and runs the first query; later
 * queries run from the search button, which resets to page 1, or from a pagination click.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Components.Cores;
using System.Linq.Expressions;

namespace DALLALIN.RMS.POS.Pages.Report
{
    /// <summary>
    /// A dialog typed on DialogResult; the back button in the header calls Close.
    /// </summary>
    public class TimeSpanBusinessStatisticsDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Holds the last successful query result; the table section reads its Items and
        /// SummaryData, and it is replaced only when a query succeeds.
        /// </summary>
        private BusinessLogicCommon.Models.PagedList<TimeSpanBusinessStatisticsReportResponseModel> view = new BusinessLogicCommon.Models.PagedList<TimeSpanBusinessStatisticsReportResponseModel>();
        private ReportApi api = new ReportApi();
        /// <summary>
        /// Derived in SerachData from the total count; the pagination control is rendered only when
        /// this is above 1.
        /// </summary>
        private int pageCount = 1;
        /// <summary>
        /// The single query state: form bindings, the time-range rows, paging and search all read
        /// and write this one object.
        /// </summary>
        private TimeSpanBusinessStatisticsReportParamModel param = new TimeSpanBusinessStatisticsReportParamModel();

        /// <summary>
        /// Filled in OnInitializedAsync; each Value is the numeric enum value as text, so
        /// selections bind to the List&lt;int&gt; fields in param.
        /// </summary>
        private List<SelectedItem> orderSourceItems = new List<SelectedItem>();
        private List<SelectedItem> orderTypeItems = new List<SelectedItem>();

        /// <summary>
        /// Dropdown options for the time-range rows, built from timeRangeStrList with the same
        /// Minutes keys.
        /// </summary>
        private List<SelectedItem> timeRangeItems = new List<SelectedItem>();
        /// <summary>
        /// One selectable time of day; Minutes, as a string, is the option Value and the key used
        /// to map a picked item back to its TimeSpan.
        /// </summary>
        private class TimeRangeStr
        {
            public TimeSpan TimeSpan { get; set; }
            public string? TimeSpanStr { get; set; }

            public int Minutes { get; set; }
        }

        /// <summary>
        /// The 49 entries from GetTimeRange; every begin/end lookup searches this list.
        /// </summary>
        private List<TimeRangeStr> timeRangeStrList = new List<TimeRangeStr>();


        /// <summary>
        /// Computed once when the dialog is created: from 30 days before today's midnight up to
        /// today's midnight. It reaches param only inside SerachData.
        /// </summary>
        private DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue()
        {
            Start = DateTime.Now.Date.AddDays(-30),
            End = DateTime.Now.Date
        };

        protected override async Task OnInitializedAsync()
        {
            await this.Invoke(async () =>
            {
                // Offers every OrderSourceType value, labelled by its description.
                orderSourceItems = EnumUtil.GetEnumList<OrderSourceType>()
                .Select(x => new SelectedItem()
                {
                    Text = x.GetDescription(),
                    Value = $"{(int)x}"
                }).ToList();

                // Only these five order types are offered, not the whole OrderType enum.
                orderTypeItems = new List<SelectedItem>(5)
                {
                    new SelectedItem()
                    {
                        Value=$"{(int)OrderType.店内点餐}",
                        Text= OrderType.店内点餐.GetDescription(),
                    },
                    new SelectedItem()
                    {
                        Value=$"{(int)OrderType.店内外卖}",
                        Text= OrderType.店内外卖.GetDescription(),
                    },
                    new SelectedItem()
                    {
                        Value=$"{(int)OrderType.员工餐}",
                        Text= OrderType.员工餐.GetDescription(),
                    },
                    new SelectedItem()
                    {
                        Value=$"{(int)OrderType.宾客}",
                        Text= OrderType.宾客.GetDescription(),
                    },
                    new SelectedItem()
                    {
                        Value=$"{(int)OrderType.营销订单}",
                        Text= OrderType.营销订单.GetDescription(),
                    }
                };

                // timeRangeStrList must be filled before timeRangeItems is projected from it and
                // before any dropdown lookup runs.
                timeRangeStrList = GetTimeRange();
                timeRangeItems = timeRangeStrList.Select(x => new SelectedItem
                {
                    Text = x.TimeSpanStr,
                    Value = x.Minutes.ToString()
                }).ToList();

                // The first query runs with the default filters and the 30-day range.
                await SerachData();

            });

            await base.OnInitializedAsync();
        }

        private async Task AfterTimeChanged()
        {
            // 4 is the custom-period option of the granularity radio list; AddTimeRang seeds the
            // first row if none exist, otherwise it appends another blank row.
            if (param.TimeParticle == 4)
            {
                await AddTimeRang();
            }
        }

        public async Task OnSearch()
        {
            // A new search starts from page 1 so the page index cannot point past the new result's
            // last page.
            param.PageNum = 1;
            await SerachData();
        }

        public async Task SerachData()
        {
            await InvokeInLoading(async () =>
            {
                try
                {
                    // The picker writes only to dateTimeRangeValue, so a date change takes effect
                    // at the next query, page clicks included.
                    param.BeginTime = dateTimeRangeValue.Start;
                    param.EndTime = dateTimeRangeValue.End;
                    var result = await api.TimeSpanBusinessStatisticsData(param);
                    // Null lists from the API are replaced by empty ones before the result is
                    // stored.
                    result.SummaryData ??= [];
                    result.Items ??= [];

                    // Ceiling division: TotalCount 45 with PageSize 20 gives (45 + 19) / 20 = 3
                    // pages, and TotalCount 40 gives 59 / 20 = 2.
                    pageCount = (result.TotalCount + param.PageSize - 1) / param.PageSize;

                    // Reached only on success; on an exception the message is shown and the
                    // previous view stays on screen.
                    this.view = result;

                }
                catch (Exception ex)
                {
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            }, "加载中，请稍候...");
        }

        private async Task OnPageClick(int pageIndex)
        {
            // Keeps every other filter in param as it currently stands in the form, so the page is
            // fetched with the current selections.
            param.PageNum = pageIndex;
            await SerachData();
        }

        private async Task AddTimeRang()
        {
            // With no rows yet, one row covering the whole day, 00:00 to 23:59:59, is created, and
            // the method returns without adding more.
            if (param.TimeRangeList == null || param.TimeRangeList.Count == 0)
            {
                param.TimeRangeList = new List<BusinessLogicCommon.Models.TimeRange>(1)
                {
                     new BusinessLogicCommon.Models.TimeRange()
                     {
                         BeginTime=new TimeSpan(0, 0, 0),
                         EndTime=new TimeSpan(23, 59,59)
                     }
                };
                return;
            }

            // Five rows is the cap; the user gets an info message and nothing is added.
            if (param.TimeRangeList.Count == 5)
            {
                await AlertDialog.ShowInfoMessage("最多5个时间段");
                return;
            }

            // TimeSpan(-1) is minus one tick; a negative bound marks it as not chosen yet, so the
            // dropdown shows the placeholder and the overlap checks skip this row.
            param.TimeRangeList.Add(new BusinessLogicCommon.Models.TimeRange()
            {
                BeginTime = new TimeSpan(-1),
                EndTime = new TimeSpan(-1)
            });

            // The method has no real awaits; this only satisfies the async signature.
            await Task.CompletedTask;
        }

        private async Task DeleteTimeRang(BusinessLogicCommon.Models.TimeRange item)
        {
            // The first row has no delete button in BuildTimeRows, so only rows after it can be
            // removed this way.
            param.TimeRangeList.Remove(item);
            await Task.CompletedTask;
        }

        private async Task OnFuncBeginTimeSelected(SelectedItem selectedItem, BusinessLogicCommon.Models.TimeRange timeRange)
        {
            // The begin time is assigned only when the check returns true; a blocked pick leaves
            // the row unchanged.
            if (BeginTimeIsDisabled(selectedItem, timeRange))
            {
                // Maps the option's Minutes key back to its TimeSpan, e.g. "570" gives 09:30.
                timeRange.BeginTime = timeRangeStrList.Find(x => x.Minutes.ToString() == selectedItem.Value).TimeSpan;
            }
        }

        /// <summary>
        /// Returns false, which blocks the pick, when this row already has a set end time that does
        /// not come after the chosen begin time, or when the chosen begin time falls inside any
        /// other fully set row. That check leaves out the row itself, and its bounds are inclusive.
        /// Otherwise it returns true. The check looks at the candidate item.
        /// </summary>
        private bool BeginTimeIsDisabled(SelectedItem selectedItem, BusinessLogicCommon.Models.TimeRange timeRange)
        {
            var selectedTime = timeRangeStrList.Find(x => x.Minutes.ToString() == selectedItem.Value).TimeSpan;
            // A non-negative EndTime means this row's end has been chosen. Example: with an end of
            // 12:00 (720 minutes), picking 12:00 or later is blocked and 11:30 is allowed.
            if (timeRange.EndTime.TotalMinutes >= 0)
            {
                if (selectedTime.TotalMinutes >= timeRange.EndTime.TotalMinutes)
                {
                    return false;
                }
            }

            var list = param.TimeRangeList.Where(x => x.BeginTime.TotalMinutes >= 0 && x.EndTime.TotalMilliseconds >= 0 && !ReferenceEquals(x, timeRange)).ToList();
            if (list.Count > 0)
            {
                foreach (var item in list)
                {
                    // Example: another row set to 08:00 to 10:00 (480 to 600) blocks picks of
                    // 08:00 through 10:00, since both bounds are inclusive, while 10:30 (630)
                    // passes.
                    if (selectedTime.TotalMinutes >= item.BeginTime.TotalMinutes)
                    {
                        if (selectedTime.TotalMinutes <= item.EndTime.TotalMinutes)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        private async Task OnFuncEndTimeSelected(SelectedItem selectedItem, BusinessLogicCommon.Models.TimeRange timeRange)
        {
            // As for begin times, the end time is assigned only when the check returns true.
            if (EndTimeIsDisabled(selectedItem, timeRange))
            {
                timeRange.EndTime = timeRangeStrList.Find(x => x.Minutes.ToString() == selectedItem.Value).TimeSpan;
            }
        }

        /// <summary>
        /// Returns false, which blocks the pick, when the chosen end does not come after this row's
        /// begin time, or when it falls inside another fully set row; otherwise true.
        /// </summary>
        private bool EndTimeIsDisabled(SelectedItem selectedItem, BusinessLogicCommon.Models.TimeRange timeRange)
        {
            var selectedTime = timeRangeStrList.Find(x => x.Minutes.ToString() == selectedItem.Value).TimeSpan;
            // Example: with a begin of 09:00 (540), picking 09:00 or earlier is blocked and 09:30
            // (570) is allowed.
            if (timeRange.BeginTime.TotalMinutes > 0)
            {
                if (selectedTime.TotalMinutes <= timeRange.BeginTime.TotalMinutes)
                {
                    return false;
                }
            }



            // The same overlap test as for begin times, run on the chosen end time and leaving
            // out the row itself.
            var list = param.TimeRangeList.Where(x => x.BeginTime.TotalMinutes >= 0 && x.EndTime.TotalMilliseconds >= 0 && !ReferenceEquals(x, timeRange)).ToList();
            if (list.Count > 0)
            {
                foreach (var item in list)
                {
                    if (selectedTime.TotalMinutes >= item.BeginTime.TotalMinutes)
                    {
                        if (selectedTime.TotalMinutes <= item.EndTime.TotalMinutes)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the choices for a day in half-hour steps: for i = 9 it adds 09:00 with Minutes
        /// 540 and 09:30 with Minutes 570, giving 48 entries from 00:00 to 23:30.
        /// </summary>
        private List<TimeRangeStr> GetTimeRange()
        {
            List<TimeRangeStr> timeRangeStr = new List<TimeRangeStr>();
            for (int i = 0; i < 24; i++)
            {
                timeRangeStr.Add(new TimeRangeStr
                {
                    TimeSpan = new TimeSpan(i, 0, 0),
                    TimeSpanStr = $"{i:00}:00",
                    Minutes = i * 60
                });

                timeRangeStr.Add(new TimeRangeStr
                {
                    TimeSpan = new TimeSpan(i, 30, 0),
                    TimeSpanStr = $"{i:00}:30",
                    Minutes = i * 60 + 30
                });

            }

            // A final 23:59:59 entry, shown as 23:59 with Minutes 1439, lets a range end at the
            // close of the day, matching the end of the row that AddTimeRang seeds.
            timeRangeStr.Add(new TimeRangeStr
            {
                TimeSpan = new TimeSpan(23, 59, 59),
                TimeSpanStr = "23:59",
                Minutes = 23 * 60 + 59
            });

            return timeRangeStr;
        }

        /// <summary>
        /// Each helper is wrapped in its own region, so it can number its frames from 0 without
        /// clashing with the sequence numbers here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page");
            builder.AddAttribute(2, "data-flag", "TimeSpanBusinessStatisticsDialog");

            builder.OpenRegion(3);
            BuildHeader(builder);
            builder.CloseRegion();

            builder.OpenElement(4, "main");
            builder.AddAttribute(5, "class", "page__main");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-table-layout");

            builder.OpenRegion(8);
            BuildSearchBar(builder);
            builder.CloseRegion();

            builder.OpenRegion(9);
            BuildTableSection(builder);
            builder.CloseRegion();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "header");
            builder.AddAttribute(1, "class", "page__header");
            builder.OpenElement(2, "nav");
            builder.AddAttribute(3, "class", "m-navbar");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-navbar__left");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-navbar__menu");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create(this, () => Close()));
            builder.AddMarkupContent(9, "<i class=\"iconfont icon-back\">返回</i>");
            builder.CloseElement();
            builder.AddMarkupContent(10, "<div class=\"m-navbar__title\"><span>时段营业统计</span></div>");
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "m-navbar__right");
            // The shared top-bar component fills the right side of the navbar.
            builder.OpenComponent<Pages.Components.TopBarCommonComp>(13);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildSearchBar(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-table-layout__search-bar m-search-bar");

            // The business-date item holds a radio list for StatisticsType (0 or 1) and a date
            // range picker bound to dateTimeRangeValue.
            AddSearchItem(builder, 2, "营业日期", b =>
            {
                AddRadioList(b, 0,
                    new List<SelectedItem> { new SelectedItem("0", "按日"), new SelectedItem("1", "汇总") },
                    param.StatisticsType,
                    EventCallback.Factory.Create<int>(this, value => param.StatisticsType = value),
                    () => param.StatisticsType);

                b.OpenComponent<DateTimeRange>(1);
                b.AddComponentParameter(2, "Class", "m-search-bar__bs-datetime-range");
                b.AddComponentParameter(3, "ShowSidebar", true);
                b.AddComponentParameter(4, "AutoCloseClickSideBar", true);
                b.AddComponentParameter(5, "RenderMode", DateTimeRangeRenderMode.Single);
                b.AddComponentParameter(6, "ShowClearButton", false);
                // Value, ValueChanged and ValueExpression together give two-way binding of the
                // picker to dateTimeRangeValue.
                b.AddComponentParameter(7, "Value", dateTimeRangeValue);
                b.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => dateTimeRangeValue = value));
                b.AddComponentParameter(9, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => dateTimeRangeValue));
                b.CloseComponent();
            });

            AddSearchItem(builder, 3, "订单类型", b => AddMultiSelect(b, 0,
                orderTypeItems,
                param.OrderTypeList,
                EventCallback.Factory.Create<List<int>>(this, value => param.OrderTypeList = value),
                () => param.OrderTypeList));

            AddSearchItem(builder, 4, "订单来源", b => AddMultiSelect(b, 0,
                orderSourceItems,
                param.OrderSourceList,
                EventCallback.Factory.Create<List<int>>(this, value => param.OrderSourceList = value),
                () => param.OrderSourceList));

            AddSearchItem(builder, 5, "时间维度", b => AddRadioList(b, 0,
                new List<SelectedItem> { new SelectedItem("0", "按时段"), new SelectedItem("1", "按市别") },
                param.TimeDimension,
                EventCallback.Factory.Create<int>(this, value => param.TimeDimension = value),
                () => param.TimeDimension));

            // Granularity is offered only for time dimension 0, and the custom rows only for
            // granularity 4; hiding them does not clear the values already in param.
            if (param.TimeDimension == 0)
            {
                AddSearchItem(builder, 6, "时间颗粒", b => AddRadioList(b, 0,
                    new List<SelectedItem>
                    {
                        new SelectedItem("1", "1小时"),
                        new SelectedItem("2", "30分钟"),
                        new SelectedItem("3", "15分钟"),
                        new SelectedItem("4", "自定义时段")
                    },
                    param.TimeParticle,
                    EventCallback.Factory.Create<int>(this, async value =>
                    {
                        param.TimeParticle = value;
                        await AfterTimeChanged();
                    }),
                    () => param.TimeParticle));

                if (param.TimeParticle == 4)
                {
                    builder.OpenRegion(7);
                    BuildTimeRows(builder);
                    builder.CloseRegion();
                }
            }

            AddSearchItem(builder, 8, "划分订单", b => AddRadioList(b, 0,
                new List<SelectedItem> { new SelectedItem("0", "按下单时间统计"), new SelectedItem("1", "按结账时间统计") },
                param.OrderTimeType,
                EventCallback.Factory.Create<int>(this, value => param.OrderTimeType = value),
                () => param.OrderTimeType));

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-search-bar__item");
            builder.OpenComponent<Checkbox<bool>>(11);
            builder.AddComponentParameter(12, "Class", "m-search-bar__bs-checkbox");
            builder.AddComponentParameter(13, "State", CheckboxState.Checked);
            // The callback ignores its state argument and flips IsGroupByFloor between 0 and 1.
            builder.AddComponentParameter(14, "OnValueChanged", new Func<bool, Task>(state =>
            {
                param.IsGroupByFloor = param.IsGroupByFloor == 0 ? 1 : 0;
                return Task.CompletedTask;
            }));
            // The column titles, row cells and summary cells all read this same flag when they
            // render, so the floor column appears or disappears in all of them together.
            builder.AddComponentParameter(15, "Value", param.IsGroupByFloor == 1);
            builder.AddComponentParameter(16, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(0, "<span>订单按桌台区域分开统计</span>")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "m-search-bar__item");
            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "class", "m-search-bar__btn m-search-bar__btn--submit");
            // Runs OnSearch, which resets to page 1 before querying.
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create(this, () => OnSearch()));
            builder.AddContent(22, "查询");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void BuildTimeRows(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-search-bar__item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "time-row");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "time-row__list");

            // Every iteration reuses the same sequence numbers, which the render tree expects for
            // frames built in a loop.
            for (int i = 0; i < param.TimeRangeList.Count; i++)
            {
                var item = param.TimeRangeList[i];

                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "time-row__item");

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "time-row__item-title");
                builder.AddContent(10, "时段");
                // Row labels count from 1.
                builder.AddContent(11, i + 1);
                builder.CloseElement();

                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "time-row__item-content");
                // item is a new local in each iteration, so each row's lambdas check and update
                // their own TimeRange.
                AddTimeDropdown(builder, 14, () => item.BeginTime,
                    context => BeginTimeIsDisabled(context, item),
                    context => OnFuncBeginTimeSelected(context, item));
                builder.AddMarkupContent(15, "<div class=\"time-row__item-divider\">至</div>");
                AddTimeDropdown(builder, 16, () => item.EndTime,
                    context => EndTimeIsDisabled(context, item),
                    context => OnFuncEndTimeSelected(context, item));
                builder.AddMarkupContent(17, "<i class=\"iconfont icon-time\"></i>");
                builder.CloseElement();

                // The first row gets no delete button, so the list cannot be emptied from the UI.
                if (i != 0)
                {
                    builder.OpenElement(18, "div");
                    builder.AddAttribute(19, "class", "time-row__item-close");
                    builder.AddAttribute(20, "onclick", EventCallback.Factory.Create(this, () => DeleteTimeRang(item)));
                    builder.AddMarkupContent(21, "<i class=\"iconfont icon-shouyecehuaguanbi\"></i>");
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "time-row__btn");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create(this, () => AddTimeRang()));
            builder.AddContent(25, "新增时段");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void AddTimeDropdown(RenderTreeBuilder builder, int sequence, Func<TimeSpan> getTime, Func<SelectedItem, bool> isDisabled, Func<SelectedItem, Task> onSelected)
        {
            // Read once for the button caption; the item template calls getTime again so the
            // highlight uses the row's value at the time the menu renders.
            var time = getTime();

            builder.OpenRegion(sequence);
            builder.OpenComponent<Dropdown<string>>(0);
            builder.AddComponentParameter(1, "class", "time-row__bs-dropdown");
            builder.AddComponentParameter(2, "MenuAlignment", Alignment.Left);
            builder.AddComponentParameter(3, "Items", timeRangeItems);
            builder.AddComponentParameter(4, "IsFixedButtonText", true);
            // A set time shows as hh:mm, e.g. 09:30; a negative, unset time shows the placeholder
            // text.
            builder.AddComponentParameter(5, "FixedButtonText", time.TotalMinutes >= 0 ? time.ToString("hh\\:mm") : "请选择");
            builder.AddComponentParameter(6, "ItemTemplate", (RenderFragment<SelectedItem>)(context => b =>
            {
                var disabledClass = isDisabled(context) ? "disabled" : "";
                // An item is marked selected when its Minutes key matches the row's current total
                // minutes as text, e.g. "570" for 09:30.
                var selectedClass = context.Value == getTime().TotalMinutes.ToString() ? "selected" : "";

                b.OpenElement(0, "div");
                b.AddAttribute(1, "class", "time-row__bs-dropdown-drop-item " + disabledClass + " " + selectedClass);
                // Every click is passed on to the row's handler, which runs the check again before
                // assigning anything.
                b.AddAttribute(2, "onclick", EventCallback.Factory.Create(this, () => onSelected(context)));
                b.OpenElement(3, "span");
                b.AddAttribute(4, "class");
                b.AddContent(5, context.Text);
                b.CloseElement();
                b.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void BuildTableSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-table-layout__table-section");

            // The table is drawn only when the current page has rows; otherwise just the
            // empty-state message is shown.
            if (view.Items?.Count > 0)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "m-table m-table-layout__table  m-table--layout-fixed content-table j-mouse-x-scroll j-mouse-y-scroll");
                builder.OpenElement(4, "table");

                builder.OpenElement(5, "thead");
                builder.OpenElement(6, "tr");
                builder.OpenElement(7, "th");
                builder.AddAttribute(8, "class", "content-table__th--index");
                builder.AddContent(9, "序号");
                builder.CloseElement();
                foreach (var title in GetColumnTitles())
                {
                    builder.OpenElement(10, "th");
                    builder.AddAttribute(11, "class", "content-table__th--1");
                    builder.AddContent(12, title);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(13, "tbody");
                // Each data row becomes one tr built from GetRowCells, in the same column order as
                // the headers.
                foreach (var row in view.Items)
                {
                    AddRow(builder, 14, GetRowCells(row));
                }
                // Only the first summary entry is used, added as a totals row after the page's
                // data rows.
                if (view.SummaryData?.Count > 0)
                {
                    AddRow(builder, 15, GetSummaryCells(view.SummaryData[0]));
                }
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();

                // PageIndex comes from param.PageNum, so the control highlights the page that was
                // last requested.
                if (pageCount > 1)
                {
                    builder.OpenComponent<Pagination>(16);
                    builder.AddComponentParameter(17, "Class", "m-table-layout__bs-pagination");
                    builder.AddComponentParameter(18, "PageCount", pageCount);
                    builder.AddComponentParameter(19, "OnPageLinkClick", new Func<int, Task>(OnPageClick));
                    builder.AddComponentParameter(21, "PageIndex", param.PageNum);
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.AddMarkupContent(20, "<div class=\"m-empty\"><span class=\"m-empty__text\">暂无数据</span></div>");
            }

            builder.CloseElement();
        }

        /// <summary>
        /// The headers must line up with GetRowCells. Without the floor column there are 1 index
        /// header plus 1 + 16 titles = 18 columns, and a row has RowNum, BusinessDateStr, TimeSpan
        /// and 15 amounts, also 18.
        /// </summary>
        private List<string> GetColumnTitles()
        {
            var titles = new List<string> { "营业日期" };
            if (param.IsGroupByFloor == 1)
            {
                titles.Add("消费区域");
            }
            titles.AddRange(new[]
            {
                "时段", "营业额", "优惠金额", "营业收入", "订单数", "折前单均", "折后单均",
                "堂食开台数", "开台率", "翻台率", "堂食就餐人数", "堂食折前人均", "堂食折后人均",
                "外带就餐人数", "外带折前人均", "外带折后人均"
            });
            return titles;
        }

        private List<object?> GetRowCells(TimeSpanBusinessStatisticsReportResponseModel row)
        {
            // RowNum sits under the index header and BusinessDateStr under the business-date
            // title.
            var cells = new List<object?> { row.RowNum, row.BusinessDateStr };
            if (param.IsGroupByFloor == 1)
            {
                cells.Add(row.FloorName);
            }
            cells.Add(row.TimeSpan);
            cells.AddRange(GetAmountCells(row));
            return cells;
        }

        private List<object?> GetSummaryCells(TimeSpanBusinessStatisticsReportResponseModel summary)
        {
            // The totals label takes the index column, and placeholders fill the date, optional
            // floor and period columns, so the amounts line up under their titles.
            var cells = new List<object?> { "合计", "--" };
            if (param.IsGroupByFloor == 1)
            {
                cells.Add("--");
            }
            cells.Add("--");
            cells.AddRange(GetAmountCells(summary));
            return cells;
        }

        /// <summary>
        /// The order must match the titles that follow the period column; the data rows and the
        /// summary row both use this one list, so they stay in step.
        /// </summary>
        private static IEnumerable<object?> GetAmountCells(TimeSpanBusinessStatisticsReportResponseModel model)
        {
            return new object?[]
            {
                model.OriginAmount,
                model.PromoAmount,
                model.IncomeAmount,
                model.OrderCount,
                model.BeforeDiscountOrderAvgPrice,
                model.AfterDiscountOrderAvgPrice,
                model.RoomOpenTableCount,
                model.OpenTableRateStr,
                model.TurnoverRateStr,
                model.RoomPeopleNum,
                model.RoomBeforeDiscountPeopleAvgPrice,
                model.RoomAfterDiscountPeopleAvgPrice,
                model.CustomerTakePeopleNum,
                model.CustomerTakeBeforeDiscountPeopleAvgPrice,
                model.CustomerTakeAfterDiscountPeopleAvgPrice
            };
        }

        /// <summary>
        /// The region lets every call number its frames from 0, whichever sequence the caller
        /// passes.
        /// </summary>
        private static void AddRow(RenderTreeBuilder builder, int sequence, IEnumerable<object?> cells)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            foreach (var cell in cells)
            {
                builder.OpenElement(1, "td");
                // Each cell is added as an object and rendered by its string form; numbers and
                // text appear as is.
                builder.AddContent(2, cell);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Places a label beside any control fragment in one search-bar item; every filter is added
        /// through this method.
        /// </summary>
        private static void AddSearchItem(RenderTreeBuilder builder, int sequence, string label, RenderFragment control)
        {
            builder.OpenRegion(sequence);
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
            builder.CloseRegion();
        }

        /// <summary>
        /// Binds a button-style RadioList&lt;int&gt; to one int field of param through the callback
        /// and the expression.
        /// </summary>
        private static void AddRadioList(RenderTreeBuilder builder, int sequence, List<SelectedItem> items, int value, EventCallback<int> valueChanged, Expression<Func<int>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadioList<int>>(0);
            builder.AddComponentParameter(1, "Class", "m-search-bar__bs-radio-list");
            builder.AddComponentParameter(2, "Items", items);
            builder.AddComponentParameter(3, "IsButton", true);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", valueChanged);
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Binds a searchable MultiSelect to a List&lt;int&gt; in param; the placeholder text is
        /// shown while nothing is selected.
        /// </summary>
        private static void AddMultiSelect(RenderTreeBuilder builder, int sequence, List<SelectedItem> items, List<int> value, EventCallback<List<int>> valueChanged, Expression<Func<List<int>>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MultiSelect<List<int>>>(0);
            builder.AddComponentParameter(1, "ShowSearch", true);
            builder.AddComponentParameter(2, "Class", "m-search-bar__bs-multi-select");
            builder.AddComponentParameter(3, "PlaceHolder", "全部");
            builder.AddComponentParameter(4, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.AddComponentParameter(5, "Items", items);
            builder.AddComponentParameter(6, "Value", value);
            builder.AddComponentParameter(7, "ValueChanged", valueChanged);
            builder.AddComponentParameter(8, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
