/*
 * Shows a paged report of returned-dish statistics in a dialog. On initialisation it builds the
 * dropdown option lists from the shared data cache and from enums, then runs the first query.
 * OnSearch and OnPageClick both change the page number in the shared filter model and then call
 * SerachData. SerachData copies the chosen date range into that model, calls the report API, fills
 * in empty lists where the result has none, works out the page count and swaps in the new result.
 * Errors are shown in an alert dialog.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;

using DALLALIN.RMS.Models;

using DALLALIN.RMS.Models.ParamModel.Report;

using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Report;

public partial class ReturnDishStatisticsDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Holds the current page and its summary rows. It is replaced whole only after a query
    /// succeeds, so a failed query leaves the earlier result on screen.
    /// </summary>
    private PagedList<ReturnDishStatisticsReportResponseModel> view = new();

    private ReportApi api = new ReportApi();

    /// <summary>
    /// Stays at 1 until the first query finishes. After that it is always worked out from the total
    /// count.
    /// </summary>
    private int pageCount = 1;

    /// <summary>
    /// Filter and paging state shared by every query path. OnSearch and OnPageClick change PageNum
    /// before each call.
    /// </summary>
    private ReturnDishStatisticsParamModel param = new();

    List<SelectedItem> saleTypeItems = new();
    List<SelectedItem> dishItems = new();
    List<SelectedItem> dishTypeItems = new();
    List<SelectedItem> orderSourceItems = new();
    List<SelectedItem> orderTypeItems = new();
    List<SelectedItem> departmentItems = new();
    List<SelectedItem> tableItems = new();

    /// <summary>
    /// Default range is the last 30 days. Both ends fall at midnight, so End is the start of today.
    /// </summary>
    DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue
    {
        Start = DateTime.Now.Date.AddDays(-30),
        End = DateTime.Now.Date,
    };
    protected override async Task OnInitializedAsync()
    {
        await Invoke(async () =>
        {
            // The sale-type options are fixed, with string values "1" to "5".
            saleTypeItems.Add(new SelectedItem()
            {
                Text = "单品+套餐",
                Value = "1"
            });
            saleTypeItems.Add(new SelectedItem()
            {
                Text = "单品",
                Value = "2"
            });
            saleTypeItems.Add(new SelectedItem()
            {
                Text = "套餐",
                Value = "3"
            });
            saleTypeItems.Add(new SelectedItem()
            {
                Text = "套餐子菜",
                Value = "4"
            });
            saleTypeItems.Add(new SelectedItem()
            {
                Text = "单品+套餐子菜",
                Value = "5"
            });


            // Built from a snapshot of the cache at initialisation, so cache changes after the
            // dialog opens do not show up here.
            dishItems = DataCache.Instance.Dishes.Select(x => new SelectedItem
            {
                Text = x.DishName,
                Value = $"{x.DishId}",
            }).ToList();


            dishTypeItems = DataCache.Instance.DishTypes.Select(x => new SelectedItem
            {
                Text = x.DishTypeName,
                Value = $"{x.DishTypeId}",
            }).ToList();


            // Each option's value is the enum's integer as a string, and its text is the enum's
            // description.
            orderSourceItems = EnumUtil.GetEnumList<OrderSourceType>().Select(x => new SelectedItem
            {
                Text = x.GetDescription(),
                Value = (int)x + "",
            }).ToList();


            // Lists just these five order types, keyed by their integer value.
            orderTypeItems = new List<SelectedItem>(5)
            {
                new SelectedItem()
                {
                    Value = $"{(int)OrderType.Dining}",
                    Text = OrderType.Dining.GetDescription(),
                },
                new SelectedItem()
                {
                    Value = $"{(int)OrderType.TakeAway}",
                    Text = OrderType.TakeAway.GetDescription(),
                },
                new SelectedItem()
                {
                    Value = $"{(int)OrderType.Delivery}",
                    Text = OrderType.Delivery.GetDescription(),
                },
                new SelectedItem()
                {
                    Value = $"{(int)OrderType.BulkTabling}",
                    Text = OrderType.BulkTabling.GetDescription(),
                },
                new SelectedItem()
                {
                    Value = $"{(int)OrderType.InERP}",
                    Text = OrderType.InERP.GetDescription(),
                }
            };


            tableItems = DataCache.Instance.Tables.Select(x => new SelectedItem
            {
                Text = x.TableName,
                Value = $"{x.DiningTableId}",
            }).ToList();


            departmentItems = DataCache.Instance.Departments.Select(x => new SelectedItem
            {
                Text = x.DepartmentName,
                Value = $"{x.DepartmentId}",
            }).ToList();


            // Runs last, so the first load happens only after every option list is ready.
            await SerachData();
        });

        await base.OnInitializedAsync();
    }

    public async Task OnSearch()
    {
        // Goes back to page 1 so that new filters with fewer results cannot leave the view on a
        // page past the end.
        param.PageNum = 1;
        await SerachData();
    }


    public async Task SerachData()
    {
        await InvokeInLoading(async () =>
        {
            try
            {
                // The picker's range is read on every query, so an edited range also applies to
                // paging.
                param.BeginTime = dateTimeRangeValue.Start;
                param.EndTime = dateTimeRangeValue.End;

                var ret = await api.GetReturnDishStatisticsData(param);

                // Empty lists take the place of nulls, so the view can enumerate them without
                // checks.
                ret.SummaryData ??= new List<ReturnDishStatisticsReportResponseModel>();
                ret.Items ??= new List<ReturnDishStatisticsReportResponseModel>();

                // Ceiling division: with TotalCount 45 and PageSize 20, (45 + 19) / 20 gives 3
                // pages, and with TotalCount 0 it gives 0.
                pageCount = (ret.TotalCount + param.PageSize - 1) / param.PageSize;

                view = ret;
            }
            catch (Exception ex)
            {
                // View and pageCount keep their earlier values, and only the message is shown.
                await AlertDialog.ShowErrorMessage(ex?.Message);
            }
        });
    }

    private async Task OnPageClick(int pageIndex)
    {
        // The clicked index is used as the page number, and the filters stay as they are.
        param.PageNum = pageIndex;
        await SerachData();
    }
}
