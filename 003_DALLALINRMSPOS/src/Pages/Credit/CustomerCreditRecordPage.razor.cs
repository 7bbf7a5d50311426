/*
 * Shows one credit customer's details with a paged, filtered list of that customer's credit
 * transactions, and lets staff open repayment details or reverse a repayment. On initialization,
 * Reset puts the date range on the current business date, rebuilds the query model and loads the
 * first page; the customer detail is then fetched by the id parsed from the route. Search, paging
 * and the refresh after a reversal all go through GetTransactionList, which copies DateRange into
 * the shared ParamModel before each request, so the filter state lives in those two fields between
 * calls.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.Business;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.POS.Pages.Credit;

[Route("/customer-credit-record")]
[Route("/customer-credit-record/{CustomerIdStr}")]
public partial class CustomerCreditRecordPage : BasePage
{
    [Parameter]
    public string CustomerIdStr { get; set; }
    /// <summary>
    /// Yields 0 on a missing or non-numeric route value; the bare "/customer-credit-record" route
    /// leaves CustomerIdStr null.
    /// </summary>
    private long CustomerId => long.TryParse(CustomerIdStr, out var id) ? id : 0;
    /// <summary>
    /// Shared query state: Reset replaces it, Search and OnPageChanged set PageNum, and
    /// GetTransactionList overwrites BeginTime and EndTime on every load.
    /// </summary>
    private CreditTransactionListParamModel ParamModel = new();
    private CreditCustomerListViewModel Customer { get; set; }
    private PagedList<CreditTransactionListViewModel> TranscationPageList { get; set; }

    /// <summary>
    /// Options for the transaction-type selector, with the first entry covering every type.
    /// </summary>
    List<SelectedItem> TransactionTypes = new List<SelectedItem>()
    {
        new() { Text = "全部", Value = "0" }, 
        new() { Text = "挂账消费", Value = "1" }, 
        new() { Text = "挂账还款", Value = "2" }, 
        new() { Text = "撤销挂账", Value = "3" }, 
        new() { Text = "撤销还款", Value = "4" }
    };

    private DateTimeRangeValue DateRange = new();

    /// <summary>
    /// Read once when the page instance is created, so a later change to the cached business date
    /// is not picked up here.
    /// </summary>
    private DateTime MaxDate = DataCache.Instance.CurrentBusinessDate;
    /// <summary>
    /// Copied from the last loaded page's TotalCount after each successful load.
    /// </summary>
    int totalCount = 0;
    protected override async Task OnInitializedAsync()
    {
        // Reset runs first, so the first transaction query goes out before the customer header is
        // loaded; both use the CustomerId parsed from the route.
        await Reset();
        await GetCustomerDetail();
        await base.OnInitializedAsync();
    }

    private async Task GetCustomerDetail()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // With the bare route, CustomerId is 0 and that value is sent unchanged.
            Customer = await new CreditApi().GetCreditCustomerDetailAsync(CustomerId);
        });
    }
    private async Task GetTransactionList()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // These assignments replace the BeginTime and EndTime that Reset put into the model,
            // so DateRange is the single source for the time filter.
            ParamModel.BeginTime = DateRange.Start;
            ParamModel.EndTime = TryConvertUtil.ToDateTime(DateRange.End.ToDateMaxString());
            TranscationPageList = (await new CreditApi().GetCreditTransactionListAsync(ParamModel)).PagedList;
            totalCount = TranscationPageList.TotalCount;
        });
    }

    /// <summary>
    /// Credit and cancel-credit rows get fixed labels; repayments and their reversals show the
    /// passed-in pattern name, and any other type shows an empty string.
    /// </summary>
    private string ShowPaymentPatternName(CreditTransactionType type, string paymentPatternName)
    {
        return type switch
        {
            CreditTransactionType.Credit => "挂账",
            CreditTransactionType.CancelCredit => "退账",
            CreditTransactionType.Repayment => paymentPatternName,
            CreditTransactionType.CancelRepayment => paymentPatternName,
            _ => ""
        };
    }

    private async Task Search()
    {
        // Returns to page 1 so a narrower filter does not request a page past the new result
        // count.
        ResetPageNum();
        await GetTransactionList();
    }

    private async Task Reset()
    {
        // Both ends are the business date, so the default view covers a single day.
        DateRange.Start = DataCache.Instance.CurrentBusinessDate;
        DateRange.End = DataCache.Instance.CurrentBusinessDate;
        // Replaced rather than mutated, so any keyword or type chosen earlier is cleared along
        // with the page number.
        ParamModel = new CreditTransactionListParamModel
        {
            CustomerId = CustomerId,
            BeginTime = DateRange.Start,
            EndTime = DateRange.End,
            PageNum = 1,
            PageSize = 10,
            SearchKeyWord = "",
            TransactionType = CreditTransactionType.All
        };

        await GetTransactionList();
    }

    private async Task ViewDetails(long id, CreditTransactionType type)
    {
        // Only the two repayment types open a dialog, both with the same detail component and
        // parameters and differing only in title; any other type does nothing.
        if (type == CreditTransactionType.Repayment) //挂账还款
        {
            var option = new DialogCompOption()
            {
                Title = "挂账还款详情",
                IsKeyboard = true,
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["TransactionRecordId"] = id, ["CustomerId"] = CustomerId
                }
            };
            // The result is not used, and closing the detail dialog does not reload anything.
            var diaRes = await AlertDialog.ShowDialog<CreditRepaymentRecordDetailDialog, DialogResult>(option);
        }
        if (type == CreditTransactionType.CancelRepayment) //撤销还款
        {
            var option = new DialogCompOption()
            {
                Title = "撤销还款详情",
                IsKeyboard = true,
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["TransactionRecordId"] = id, ["CustomerId"] = CustomerId
                }
            };
            var diaRes = await AlertDialog.ShowDialog<CreditRepaymentRecordDetailDialog, DialogResult>(option);
        }
    }

    private async Task RepaymentReverse(long transactionId, decimal refundAmount, decimal discountAmount)
    {
        // The permission check comes first; if it fails, no dialog is shown.
        var verfiyRes = await RightVerifyPower(PosOperateType.PosRepaymentReverse, 0, "");
        if (verfiyRes == false) return;
        // The amounts are summed before Abs. For example, refund -80 and discount -20 give 100,
        // while opposite signs partly cancel.
        RepaymentReverseParamModel param = new()
        {
            CreditCustomerId = CustomerId,
            CreditRepaymentOrderId = transactionId,
            OperationAmount = Math.Abs(refundAmount + discountAmount),
            CreatedBy = LocalData.CurrentStaffId
        };
        var option = new DialogCompOption()
        {
            Title = "撤销还款",
            IsKeyboard = true,
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object>()
            {
                ["ParamModel"] = param
            }
        };
        var diaRes = await AlertDialog.ShowDialog<CreditRepaymentReverseDialog, DialogResult>(option);
        // Only a Yes result reloads the customer detail and the current page, keeping the current
        // filters and page number.
        if (diaRes == DialogResult.Yes) //撤销还款成功后 刷新
        {
            await GetCustomerDetail();
            await GetTransactionList();
            await AlertDialog.ShowInfoMessage("撤销成功");
        }
    }

    private async Task OnPageChanged(int page)
    {
        // Only the page number changes; the filters from the last search or reset stay in place.
        ParamModel.PageNum = page;
        await GetTransactionList();
    }
    private void ResetPageNum()
    {
        ParamModel.PageNum = 1;
    }
}
