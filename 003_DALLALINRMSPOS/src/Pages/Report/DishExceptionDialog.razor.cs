/*
 * Code-behind for a dialog that shows a paged dish exception report. On start it fills a dish list
 * from the cached dishes and an operation-type list from five fixed exception types, then loads
 * the first page. Every load goes through SerachData, which copies the date range into the shared
 * param object, calls the report API and stores the page and page count. OnSearch, OnPageClick and
 * SetExceptionType only set the page number or type on param before calling it.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ViewModels;
using System.Linq.Expressions;

namespace DALLALIN.RMS.POS.Pages.Report
{
    public partial class DishExceptionDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Holds the last page that loaded. It is replaced only when a call succeeds, so after a
        /// failed call the earlier rows stay on screen.
        /// </summary>
        PagedList<DishExceptionReportResponseModel> view = new();
        ReportApi api = new();
        int pageCount = 1;
        DishExceptionReportParamModel param = new();
        private List<SelectedItem> dishItems = new();
        private List<SelectedItem> opeartionType = new();
        private OrderExceptionType currentType = OrderExceptionType.菜品赠送;

        /// <summary>
        /// The default range starts 30 days before today at midnight and ends at today's midnight.
        /// </summary>
        private DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue() { Start = DateTime.Now.Date.AddDays(-30), End = DateTime.Now.Date };
        protected override async Task OnInitializedAsync()
        {
            await base.Invoke(async () =>
            {
                dishItems = DataCache.Instance.Dishes.Select(x => new SelectedItem()
                {
                    Text = x.DishName,
                    Value = $"{x.DishId}"
                }).ToList();
                // Each Value is the enum's integer as text, which matches the int-to-enum cast in
                // SetExceptionType.
                opeartionType.Add(new SelectedItem()
                {
                    Text = OrderExceptionType.菜品赠送.GetDescription(),
                    Value = $"{(int)OrderExceptionType.菜品赠送}"
                });
                opeartionType.Add(new SelectedItem()
                {
                    Text = OrderExceptionType.菜品废弃.GetDescription(),
                    Value = $"{(int)OrderExceptionType.菜品废弃}"
                });
                opeartionType.Add(new SelectedItem()
                {
                    Text = OrderExceptionType.折扣.GetDescription(),
                    Value = $"{(int)OrderExceptionType.折扣}"
                });
                opeartionType.Add(new SelectedItem()
                {
                    Text = OrderExceptionType.改价.GetDescription(),
                    Value = $"{(int)OrderExceptionType.改价}"
                }); 
                opeartionType.Add(new SelectedItem()
                {
                    Text = OrderExceptionType.时价菜品调整.GetDescription(),
                    Value = $"{(int)OrderExceptionType.时价菜品调整}"
                });
                await SerachData();
            });

            await base.OnInitializedAsync();

        }
        public async Task OnSearch()
        {
            // Starting again at page 1 stops a new search from asking for a page past the end of a
            // smaller result.
            param.PageNum = 1;
            await SerachData();
        }
        public async Task SerachData()
        {
            await InvokeInLoading(async () =>
            {
                try
                {
                    param.BeginTime = dateTimeRangeValue.Start;
                    param.EndTime = dateTimeRangeValue.End;
                    var result = await api.GetDishExceptionData(param);
                    // Replacing null lists with empty ones lets the view loop over them without
                    // null checks.
                    result.SummaryData ??= new List<DishExceptionReportResponseModel>();
                    result.Items ??= new List<DishExceptionReportResponseModel>();
                    // This is ceiling division. For example, TotalCount 45 and PageSize 20 give
                    // (45+19)/20 = 3 pages, and TotalCount 0 gives 0 pages.
                    pageCount = (result.TotalCount + param.PageSize - 1) / param.PageSize;
                    view = result;
                }
                catch (Exception ex)
                {
                    // The exception is shown here and not rethrown, so view and pageCount keep
                    // their earlier values.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            });

        }
        async Task OnPageClick(int pageIndex)
        {
            param.PageNum = pageIndex;
            await SerachData();
        }
        async Task SetExceptionType()
        {
            // currentType follows the integer in param.ExceptionType, cast back to the enum.
            currentType = (OrderExceptionType)param.ExceptionType;
            param.PageNum = 1;
            await SerachData();
        }

    }
}
