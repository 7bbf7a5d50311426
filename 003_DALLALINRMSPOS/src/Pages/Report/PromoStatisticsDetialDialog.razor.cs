/*
 * Loads and shows one page at a time of a promotion statistics detail report from the report API.
 * Searching resets to the first page and page clicks set the chosen page, then both reload. Each
 * load goes through SerachData, which updates the shared param, view and pageCount.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.ParamModel.Report;

namespace DALLALIN.RMS.POS.Pages.Report;

/// <summary>
/// 收入优惠统计明细
/// </summary>
public partial class PromoStatisticsDetialDialog : BaseDialog<DialogResult>
{
    private PagedList<PromoStatisticsDetailReportResponseModel> view = new PagedList<PromoStatisticsDetailReportResponseModel>();
    //参数
    [Parameter]
    public PromoStatisticsDetailParamModel param { get; set; }
    //接口
    private ReportApi api = new(); 
    private int pageCount = 1;

    protected override async Task OnInitializedAsync()
    {
        await Invoke(async () =>
        {
            await SerachData();
        });

        await base.OnInitializedAsync();
    }

    public async Task OnSearch()
    {
        // Restarts at the first page, since a new search may return fewer pages than the current
        // page number.
        param.PageNum = 1;
        await SerachData();
    }

    public async Task SerachData()
    {
        await InvokeInLoading(async () =>
        {
            try
            {
                var result = await api.GetPromoStatisticsDetailData(param);
                // Replaces null lists with empty ones so the view can read them.
                result.SummaryData ??= new List<PromoStatisticsDetailReportResponseModel>();
                result.Items ??= new List<PromoStatisticsDetailReportResponseModel>();
                // Rounds up: TotalCount 45 and PageSize 20 give (45+19)/20 = 3 pages; TotalCount 0
                // gives 0.
                pageCount = (result.TotalCount + param.PageSize - 1) / param.PageSize;
                view = result;
            }
            catch (Exception ex)
            {
                // The view and pageCount keep their previous values when the call fails.
                await AlertDialog.ShowErrorMessage(ex?.Message);
            }
        });
    }

    private async Task OnPageClick(int pageIndex)
    {
        param.PageNum = pageIndex;
        await SerachData();
    }
}
