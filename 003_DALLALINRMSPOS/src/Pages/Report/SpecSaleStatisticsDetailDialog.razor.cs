/*
 * Shows spec sale statistics in a paged dialog, loaded through ReportApi with the bound parameter
 * model. Data is fetched on initialization, on search (which resets to the first page) and on each
 * page click. Every successful fetch replaces the view and recomputes the page count.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Report
{
    public partial class SpecSaleStatisticsDetailDialog : BaseDialog<DialogResult>
    {
        private PagedList<SpecSaleStatisticsReportResponseModel> view = new PagedList<SpecSaleStatisticsReportResponseModel>();
        private ReportApi api = new ReportApi();
        private int pageCount = 1;
        private SpecSaleStatisticsParamModel param = new SpecSaleStatisticsParamModel();

        [Parameter]
        public SpecSaleStatisticsParamModel Param { get => param; set => param = value; }

        protected override async Task OnInitializedAsync()
        {
            await Invoke(async () => { await SerachData(); });
            await base.OnInitializedAsync();
        }
        public async Task OnSearch()
        {
            // A new search starts at page 1, so an old page number is not reused.
            param.PageNum = 1;
            await SerachData();
        }
        public async Task SerachData()
        {
            await InvokeInLoading(async () =>
            {
                try
                {
                    var res = await api.GetSpecSaleStatisticsData(param);
                    // Null lists become empty lists so that the view can iterate them.
                    res.SummaryData ??= new List<SpecSaleStatisticsReportResponseModel>();
                    res.Items ??= new List<SpecSaleStatisticsReportResponseModel>();
                    // This is ceiling division: 45 items at 20 per page gives (45+19)/20 = 3
                    // pages.
                    pageCount = (res.TotalCount + param.PageSize - 1) / param.PageSize;
                    view = res;
                }
                catch (Exception ex)
                {
                    // On failure, the previous view and page count stay in place.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            }, "加载中，请稍候...");
        }

        private async Task OnPageClick(int pageIndex)
        {
            this.param.PageNum = pageIndex;
            await SerachData();
        }
    }
}
