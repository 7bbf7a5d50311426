/*
 * Shows a member's consumption records as a paged list inside a dialog. Initialization builds the
 * query from the MemberId parameter and loads page 1. A page click sets the page number and reruns
 * the search. The search copies the date range into the shared QueryRequest, calls MemberApi under
 * a loading indicator, and stores the returned items and page count. Clicking a row opens a
 * full-screen detail dialog for that record's consumption and organization ids.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Member
{
    public partial class MemberConsumeListDialog
    {
        [Parameter]
        public long MemberId { get; set; }
        private int PageCount { get; set; }

        private DateTimeRangeValue MaxMinDateTimeRangeValue { get; set; } = new DateTimeRangeValue()
        {
        };
        private List<ConsumeFlowListResponse>? ConsumeList { get; set; } = new List<ConsumeFlowListResponse>();

        private QueryConsumePageListVModel QueryRequest { get; set; } = new QueryConsumePageListVModel()
        {
            PageNum = 1,
            PageSize = 20,
        };

        protected override async Task OnInitializedAsync()
        {
            // The query is rebuilt here because Blazor assigns MemberId only after the property
            // initializer has run. Without this step the query would not carry the member's id.
            QueryRequest = new QueryConsumePageListVModel()
            {
                PageNum = 1,
                PageSize = 20,
                MemberId = this.MemberId
            };
            await OnPageClick(1);

            await base.OnInitializedAsync();
        }

        private async Task GoBack()
        {
            await this.Close(DialogResult.Yes);
        }

        private async Task OnPageClick(int pageIndex)
        {
            QueryRequest.PageNum = pageIndex;
            await OnSearch();
        }

        private async Task GoDetail(ConsumeFlowListResponse item)
        {
            // Parameters are keyed with nameof, so renaming a property on the detail dialog keeps
            // these keys matching.
            var option = new DialogCompOption
            {
                Title = $"消费详情",
                Size = Size.ExtraExtraLarge,
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object?>()
                {
                    [nameof(MemberConsumeDetailDialog.ConsumptionId)] = item.ConsumptionId,
                    [nameof(MemberConsumeDetailDialog.OrgId)] = item.OrgId
                }
            };
            await AlertDialog.ShowDialog<MemberConsumeDetailDialog, DialogResult>(option);
        }

        private async Task OnSearch()
        {
            // The range is copied on every search, so the Query button always sends the picker's
            // current values. The Query button starts from page 1.
            QueryRequest.BeginTime = MaxMinDateTimeRangeValue.Start;
            QueryRequest.EndTime = MaxMinDateTimeRangeValue.End;

            await this.InvokeInLoading(async () =>
            {
                var api = new MemberApi();
                var result = await api.QueryConsumeFlowList(QueryRequest);

                ConsumeList = result.Items;
                // Rounds up so a partial last page still counts: 45 records at PageSize 20 gives
                // 2.25, so 3 pages. The decimal cast stops the division from truncating.
                PageCount = (int)Math.Ceiling((decimal)result.TotalCount / QueryRequest.PageSize);
                this.StateHasChanged();
                return true;
            });
        }
    }
}
