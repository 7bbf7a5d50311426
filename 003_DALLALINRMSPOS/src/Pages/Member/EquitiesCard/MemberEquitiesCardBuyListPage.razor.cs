/*
 * Code-behind for a Blazor page that lists equity-card purchase orders with paging, and opens
 * detail, reprint and refund actions for each row. On initialization it sets a page size of 20,
 * loads page 1 through OnPageClick and then builds the two dropdown option lists. Every query goes
 * through OnSearch, which reads the shared QueryRequest, so filters and page number persist
 * between calls. A refund confirmed with Yes re-runs the current query.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Member.EquitiesCard;

public partial class MemberEquitiesCardBuyListPage : BasePage
{
    /// <summary>
    /// Number of pages, recomputed by OnSearch from the returned total and QueryRequest.PageSize.
    /// </summary>
    public int PageCount { get; set; }
    public DateTimeRangeValue MaxMinDateTimeRangeValue { get; set; }
    public List<MemberEquitiesCardBuyListResponse> BuyList { get; set; }
    /// <summary>
    /// Holds the filters and paging state that every search sends to the API.
    /// </summary>
    public QueryEquitiesCardPageListParamModel QueryRequest { get; set; }

    private List<SelectedItem> OrderStatusItems { get; set; }
    private List<SelectedItem> SourceTypeItems { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // Creates a request only if none is set yet; the page size is always reset to 20
        // afterwards.
        QueryRequest ??= new QueryEquitiesCardPageListParamModel();
        QueryRequest.PageSize = 20;
        // PageSize must be set before this call, because OnSearch divides by it.
        await OnPageClick(1);
        await SelectedItemInit();

        await base.OnInitializedAsync();
    }

    private async Task SelectedItemInit()
    {
        // Option values are the enum integers as strings, next to a leading "0" entry.
        OrderStatusItems = new List<SelectedItem>(3)
        {
            new() { Text = "全部", Value = "0" },
            new() {
                Text = MemberOrderStatus.Paid.GetDescription(),
                Value = ((int)MemberOrderStatus.Paid).ToString()
            },
            new() {
                Text = MemberOrderStatus.Refund.GetDescription(),
                Value = ((int)MemberOrderStatus.Refund).ToString()
            }
        };

        SourceTypeItems = new List<SelectedItem>(3)
        {
            new() { Text = "全部", Value = "0" },
            new() { Text = "POS", Value = ((int)MemberOrderSource.POS).ToString() },
            new() { Text = "扫码点餐", Value = ((int)MemberOrderSource.ScanOrder).ToString() }
        };

        await Task.CompletedTask;
    }

    /// <summary>
    /// 查询
    /// </summary>
    private async Task OnPageClick(int pageIndex)
    {
        // Only the paging buttons choose the page number; the search button starts from the first page.
        QueryRequest.PageNum = pageIndex;
        // Searches with the current filters at the page number just set.
        await OnSearch();
    }

    private async Task OnSearch()
    {
        // The date range is copied into the request on every search, so clearing the range clears
        // both bounds.
        QueryRequest.BeginTime = MaxMinDateTimeRangeValue?.Start;
        QueryRequest.EndTime = MaxMinDateTimeRangeValue?.End;

        await this.InvokeInLoading(async () =>
        {
            var apiService = new MemberApi();
            var response = await apiService.EquitiesCardBuyQueryPageList(QueryRequest);
            BuyList = response.Items;

            // Rounds the page count up. For example, 41 items at 20 per page gives 41 % 20 = 1, so
            // the count is 2 + 1 = 3, while 40 items gives exactly 2.
            if (response.TotalCount % QueryRequest.PageSize == 0)
            {
                PageCount = response.TotalCount / QueryRequest.PageSize;
            }
            else
            {
                PageCount = (response.TotalCount / QueryRequest.PageSize) + 1;
            }

            // Requests a re-render so the new list and page count are shown.
            StateHasChanged();

            return true;
        });
    }

    private async Task GoDetail(MemberEquitiesCardBuyListResponse item)
    {
        var opt = new DialogCompOption
        {
            Title = "编辑会员信息",
            ModalClass = "m-bs-custom-modal m-bs-custom-modal--right",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object>()
            {
                { "OrderNo", item.OrderNo }
            }
        };

        // The dialog result is not used, so the list is not refreshed after viewing details.
        await AlertDialog.ShowDialog<MemberEquitiesCardBuyDetailDialog, bool>(opt);
    }

    private async Task OnReprintInvoice(MemberEquitiesCardBuyListResponse item)
    {
        var printService = new PrintService();

        await this.InvokeInLoading(async () =>
        {
            //查询详情
            var resObj = await new MemberApi().QueryBuyEquitiesCardDetail(item.OrderNo);

            await printService.PrintEquityCardBuy(resObj);
            
            await AlertDialog.ShowInfoMessage("已发送打印指令");

            return true;
        });
    }

    private async Task GoRefund(MemberEquitiesCardBuyListResponse item)
    {
        var opt = new DialogCompOption
        {
            Title = "编辑会员信息",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object>()
            {
                { "OrderNo", item.OrderNo }
            }
        };

        var retVal = await AlertDialog.ShowDialog<MemberRefundEquitiesCardDialog, DialogResult>(opt);
        // Only a Yes result reloads the list, keeping the same page and filters.
        if (retVal == DialogResult.Yes)
        {
            await OnSearch();
        }
    }
}
