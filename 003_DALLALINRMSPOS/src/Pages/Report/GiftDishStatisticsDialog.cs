/*
 * Loads a paged gift-dish statistics report into a dialog and fills the option lists used to
 * filter it. The lists come from fixed entries, cached dishes, dish types, tables and departments,
 * and enum values. They are built once at initialization, and the first page is then loaded.
 * OnSearch and OnPageClick only change the page number in the shared param. They then call
 * SerachData, which copies the date range into param, fetches the page and updates view and
 * pageCount.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Report
{
    public partial class GiftDishStatisticsDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Holds the page currently shown. A successful load replaces the whole object; a failed
        /// one leaves the previous page in place.
        /// </summary>
        private PagedList<GiftDishStatisticsReportResponseModel> view = new PagedList<GiftDishStatisticsReportResponseModel>();

        private ReportApi api = new ReportApi();

        /// <summary>
        /// Derived from TotalCount and PageSize after each successful load.
        /// </summary>
        private int pageCount = 1;

        /// <summary>
        /// Shared filter and paging state that every load sends to the API; callers set PageNum
        /// before calling SerachData.
        /// </summary>
        private GiftDishStatisticsParamModel param = new GiftDishStatisticsParamModel();

        private List<SelectedItem> saleTypeItems = new List<SelectedItem>();

        private List<SelectedItem> dishItems = new List<SelectedItem>();

        private List<SelectedItem> dishTypeItems = new List<SelectedItem>();

        private List<SelectedItem> orderSourceItems = new List<SelectedItem>();
        private List<SelectedItem> orderTypeItems = new List<SelectedItem>();
        private List<SelectedItem> departmentItems = new List<SelectedItem>();
        private List<SelectedItem> tableItems = new List<SelectedItem>();

        /// <summary>
        /// Defaults to the thirty days ending today; both ends are dates at midnight, because Date
        /// drops the time of day.
        /// </summary>
        private DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue()
        {
            Start = DateTime.Now.Date.AddDays(-30),
            End = DateTime.Now.Date,
        };

        protected override async Task OnInitializedAsync()
        {
            await Invoke(async () =>
            {
                // Sale-type options use the fixed string values "1" to "5".
                saleTypeItems.Add(new SelectedItem() { Text = "单品+套餐", Value = "1" });
                saleTypeItems.Add(new SelectedItem() { Text = "单品", Value = "2" });
                saleTypeItems.Add(new SelectedItem() { Text = "套餐", Value = "3" });
                saleTypeItems.Add(new SelectedItem() { Text = "套餐子菜", Value = "4" });
                saleTypeItems.Add(new SelectedItem() { Text = "单品+套餐子菜", Value = "5" });
                // Cached entities become options whose Value is the id written as a string.
                dishItems = DataCache.Instance.Dishes.Select(x => new SelectedItem() { Text = x.DishName, Value = $"{x.DishId}" }).ToList();
                dishTypeItems = DataCache.Instance.DishTypes.Select(x => new SelectedItem() { Text = x.DishTypeName, Value = $"{x.DishTypeId}" }).ToList();
                // One option per OrderSourceType member, valued by its integer code and labelled
                // with its description.
                orderSourceItems = EnumUtil.GetEnumList<OrderSourceType>().Select(x => new SelectedItem() { Text = x.GetDescription(), Value = $"{((int)x)}" }).ToList();
                // Only these five order types are offered, not every OrderType member.
                orderTypeItems = new List<SelectedItem>(5)
                {
                    new SelectedItem() { Value = $"{((int)OrderType.Dining)}", Text = OrderType.Dining.GetDescription() },
                    new SelectedItem() { Value = $"{((int)OrderType.Delivery)}", Text = OrderType.Delivery.GetDescription() },
                    new SelectedItem() { Value = $"{((int)OrderType.Meet)}", Text = OrderType.Meet.GetDescription() },
                    new SelectedItem() { Value = $"{((int)OrderType.TakeAway)}", Text = OrderType.TakeAway.GetDescription() },
                    new SelectedItem() { Value = $"{((int)OrderType.Asend)}", Text = OrderType.Asend.GetDescription() }
                };
                tableItems = DataCache.Instance.Tables.Select(x => new SelectedItem() { Text = x.TableName, Value = $"{x.DiningTableId}" }).ToList();
                departmentItems = DataCache.Instance.Departments.Select(x => new SelectedItem() { Text = x.DepartmentName, Value = $"{x.DepartmentId}" }).ToList();
                // Runs after all option lists are filled, so the first page loads with them ready.
                await SerachData();
            });
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 搜索数据
        /// </summary>
        /// <returns></returns>
        public async Task OnSearch()
        {
            // Restarts at page one, so a changed filter is not paged from an old page number that
            // may not exist in the new results.
            param.PageNum = 1;
            await SerachData();
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <returns></returns>
        public async Task SerachData()
        {
            await InvokeInLoading(async () =>
            {
                try
                {
                    // The picker's current range is copied on every load, so paging also uses the
                    // latest dates.
                    param.BeginTime = dateTimeRangeValue.Start;
                    param.EndTime = dateTimeRangeValue.End;

                    var data = await api.GetGiftDishStatisticsData(param);
                    // Null lists become empty lists, so view never carries null SummaryData or
                    // Items.
                    data.SummaryData ??= new List<GiftDishStatisticsReportResponseModel>();
                    data.Items ??= new List<GiftDishStatisticsReportResponseModel>();
                    // Rounds up: TotalCount 45 with PageSize 20 gives (45 + 19) / 20 = 3 pages,
                    // and 0 records give 0 pages.
                    pageCount = (data.TotalCount + param.PageSize - 1) / param.PageSize;
                    view = data;
                }
                catch (Exception ex)
                {
                    // The error message is shown, and view and pageCount keep their previous
                    // values.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            }, "加载中，请稍候...");
        }

        /// <summary>
        /// 点击页码触发
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        private async Task OnPageClick(int pageIndex)
        {
            // Keeps all filters and only moves to the clicked page.
            param.PageNum = pageIndex;
            await SerachData();
        }
    }
}
