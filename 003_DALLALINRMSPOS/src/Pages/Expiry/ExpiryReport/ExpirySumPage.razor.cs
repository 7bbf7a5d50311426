/*
 * Backs a Blazor page that shows a paged summary of expiry print records for a date range. The
 * constructor sets the range to the last 30 days through the end of today. OnSearch copies that
 * range into the shared query model, fetches one page from the expiry service inside a loading
 * wrapper, and stores the items and the derived page count. The page runs one search when it
 * initializes, and a page click sets the page number on the same query model before searching
 * again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Expiry;
using DALLALIN.RMS.Models.ParamModel.Expiry;
using DALLALIN.RMS.Models.ResponseModel.Expiry;
using DALLALIN.RMS.POS.Components;
using static DALLALIN.RMS.POS.Components.DallalinInput;

namespace DALLALIN.RMS.POS.Pages.Expiry.ExpiryReport
{
    public partial class ExpirySumPage : POS.Components.Cores.BasePage
    {
        private readonly ExpiryMaterialPrintRecordSummaryParamModel queryRequest;
        private List<ExpiryMaterialPrintRecordSummaryResponse> responseList;
        private int pageCount;
        private readonly ExpiryService service;
        private DateTimeRangeValue maxMinDateTimeRangeValue;

        public ExpirySumPage()
        {
            queryRequest = new ExpiryMaterialPrintRecordSummaryParamModel();
            responseList = new List<ExpiryMaterialPrintRecordSummaryResponse>();
            service = new ExpiryService();
            // End is midnight tomorrow, so records from any time today fall inside the range.
            maxMinDateTimeRangeValue = new DateTimeRangeValue()
            {
                Start = DateTime.Today.AddDays(-30),
                End = DateTime.Now.Date.AddDays(1)
            };
        }

        protected override async Task OnInitializedAsync()
        {
            await OnSearch();
            await base.OnInitializedAsync();
        }

        private async Task OnSearch()
        {
            // The range is copied on every search, so a page click also re-applies whatever range
            // is currently selected.
            queryRequest.BeginTime = maxMinDateTimeRangeValue.Start;
            queryRequest.EndTime = maxMinDateTimeRangeValue.End;

            await InvokeInLoading(async () =>
            {
                try
                {
                    var headPageData = await service.GetExpiryMaterailPrintRecordSummary(queryRequest);
                    // A null Items value becomes an empty list, so rendering never gets a null
                    // list.
                    responseList = headPageData.Items ?? new List<ExpiryMaterialPrintRecordSummaryResponse>();

                    // Rounds the page count up. For example, TotalCount 45 with PageSize 20 gives
                    // 45 / 20 = 2, and the remainder 5 adds one page, so 3 pages; 40 gives exactly
                    // 2.
                    pageCount = headPageData.TotalCount % queryRequest.PageSize == 0
                            ? headPageData.TotalCount / queryRequest.PageSize
                            : (headPageData.TotalCount / queryRequest.PageSize) + 1;

                    StateHasChanged();
                }
                catch (Exception e)
                {
                    // Errors are shown in a dialog instead of propagating, and the previous list
                    // and page count are kept.
                    await AlertDialog.ShowErrorMessage(e?.Message);
                }
            });
        }

        private async Task OnPageClick(int pageIndex)
        {
            // PageNum stays on the shared query model, so a later search, even with a new range,
            // reuses this page number.
            queryRequest.PageNum = pageIndex;
            await OnSearch();
        }
    }
}
