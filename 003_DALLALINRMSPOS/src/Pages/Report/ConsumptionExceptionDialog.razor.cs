/*
 * Backs a dialog that shows a paged consumption-exception report filtered by date range and
 * exception type. Every load goes through SerachData, which copies the chosen date range into the
 * shared param, calls the report API and stores the result in view and pageCount for the page to
 * render. Initialization fills the exception-type options and then loads the first page. Search,
 * page clicks and type changes each set param.PageNum before reloading.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.POS.Pages.Report
{
    public partial class ConsumptionExceptionDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Starts as an empty list so the page has something to render before the first load
        /// finishes.
        /// </summary>
        PagedList<ConsumptionExceptionReportResponseModel> view = new PagedList<ConsumptionExceptionReportResponseModel>();
        ReportApi api = new ReportApi();
        int pageCount = 1;

        ConsumptionExceptionReportParamModel param = new ConsumptionExceptionReportParamModel();

        List<SelectedItem> opeartionType = new List<SelectedItem>();
        OrderExceptionType currentType = OrderExceptionType.SkipSettlement;

        /// <summary>
        /// Defaults to the last 30 days, from midnight 30 days ago to midnight today.
        /// </summary>
        DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue()
        {
            Start = DateTime.Now.Date.AddDays(-30),
            End = DateTime.Now.Date
        };

        protected override async Task OnInitializedAsync()
        {
            await Invoke(async () =>
            {
                // Each option stores the enum's integer value as text, with its description as the
                // label.
                opeartionType.Add(new SelectedItem { Text = OrderExceptionType.SkipSettlement.GetDescription(), Value = $"{(int)OrderExceptionType.SkipSettlement}" });
                opeartionType.Add(new SelectedItem { Text = OrderExceptionType.FullRefund.GetDescription(), Value = $"{(int)OrderExceptionType.FullRefund}" });
                opeartionType.Add(new SelectedItem { Text = OrderExceptionType.PartRefund.GetDescription(), Value = $"{(int)OrderExceptionType.PartRefund}" });
                opeartionType.Add(new SelectedItem { Text = OrderExceptionType.Discount.GetDescription(), Value = $"{(int)OrderExceptionType.Discount}" });
                opeartionType.Add(new SelectedItem { Text = OrderExceptionType.FunctionalComponent.GetDescription(), Value = $"{(int)OrderExceptionType.FunctionalComponent}" });
                opeartionType.Add(new SelectedItem { Text = OrderExceptionType.PreferentialSales.GetDescription(), Value = $"{(int)OrderExceptionType.PreferentialSales}" });
                await SerachData();
            });
            await base.OnInitializedAsync();
        }
        /// <summary>
        /// 点击搜索
        /// </summary>
        /// <returns></returns>
        public async Task OnSearch()
        {
            // A new search goes back to page 1, because the filtered result may have fewer pages
            // than the current page number.
            param.PageNum = 1;
            await SerachData();
        }

        public async Task SerachData()
        {
            await InvokeInLoading(async () =>
            {
                try
                {
                    // The dates are copied on every load, so paging and type changes use the range
                    // currently shown in the picker.
                    param.BeginTime = dateTimeRangeValue.Start;
                    param.EndTime = dateTimeRangeValue.End;
                    var result = await api.GetConsumptionExceptionData(param);
                    // Missing lists are replaced with empty ones so the view can iterate them
                    // without null checks.
                    result.SummaryData ??= new List<ConsumptionExceptionReportResponseModel>();
                    result.Items ??= new List<ConsumptionExceptionReportResponseModel>();
                    // Rounds the page count up: TotalCount 45 with PageSize 20 gives (45+19)/20 =
                    // 3, and TotalCount 0 gives 0.
                    pageCount = (result.TotalCount + param.PageSize - 1) / param.PageSize;
                    view = result;
                }
                catch (Exception ex)
                {
                    // On failure the error message is shown, and view and pageCount keep their
                    // previous values.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            }, "加载中，请稍候...");
        }
        /// <summary>
        /// 分页点击
        /// </summary>
        /// <returns></returns>
        private async Task OnPageClick(int pageIndex)
        {
            param.PageNum = pageIndex;
            await SerachData();
        }

        private async Task SetExceptionType()
        {
            // Keeps currentType in step with the type chosen in param.ExceptionType, then reloads
            // from page 1.
            currentType = (OrderExceptionType)param.ExceptionType;
            param.PageNum = 1;
            await SerachData();
        }
    }
}
