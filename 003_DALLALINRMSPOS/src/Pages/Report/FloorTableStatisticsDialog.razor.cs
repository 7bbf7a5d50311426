/*
 * Drives a floor and table statistics report dialog. On initialization it builds dropdown choices
 * for order source, table and floor, then loads data. OnSearch resets to page one and OnPageClick
 * sets the chosen page. Both then call SerachData, which fills the shared param with the date
 * range, queries the report API and updates view and pageCount.
 */
namespace DALLALIN.RMS.POS.Pages.Report;

using BootstrapBlazor.Components;
using global::DALLALIN.RMS.Business;
using global::DALLALIN.RMS.Business.Apis;
using global::DALLALIN.RMS.BusinessLogicCommon.Enums;
using global::DALLALIN.RMS.BusinessLogicCommon.Models;
using global::DALLALIN.RMS.Common;
using global::DALLALIN.RMS.Common.Extends;
using global::DALLALIN.RMS.Models.ParamModel.Report;
using global::DALLALIN.RMS.Models.ResponseModel.Report;
using POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// 区域桌台统计
/// </summary>
public partial class FloorTableStatisticsDialog
{
    PagedList<FloorTableStatisticsReportResponseModel> view = new();

    ReportApi api = new ReportApi();

    /// <summary>
    /// 总页数
    /// </summary>
    int pageCount = 1;

    FloorTableStatisticsReportParamModel param = new FloorTableStatisticsReportParamModel();

    List<SelectedItem> orderSourceItems = new List<SelectedItem>();

    List<SelectedItem> tableItems = new List<SelectedItem>();

    List<SelectedItem> floorItems = new List<SelectedItem>();

    /// <summary>
    /// The default range runs from 30 days before today to today, both at midnight.
    /// </summary>
    DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue()
    {
        Start = DateTime.Now.Date.AddDays(-30),
        End = DateTime.Now.Date,
    };

    protected override async Task OnInitializedAsync()
    {
        await Invoke(async () =>
        {
            // Each option's Value holds the enum's integer value as a string, and its Text holds
            // the enum's description.
            orderSourceItems = EnumUtil.GetEnumList<OrderSourceType>().Select(x =>
            {
                return new SelectedItem()
                {
                    Text = x.GetDescription(),
                    Value = $"{(int)x}",
                };
            }).ToList();



            tableItems = DataCache.Instance.Tables.Select(x =>
            {
                return new SelectedItem()
                {
                    Text = x.TableName,
                    Value = $"{x.DiningTableId}",
                };
            }).ToList();

            floorItems = DataCache.Instance.Floors.Select(x =>
            {
                return new SelectedItem()
                {
                    Text = x.FloorName,
                    Value = $"{x.FloorId}",
                };
            }).ToList();

            await SerachData();
        });
        await base.OnInitializedAsync();
    }

    public async Task OnSearch()
    {
        // A new search may return fewer pages than before, so paging restarts at the first page.
        param.PageNum = 1;

        await SerachData();
    }

    /// <summary>
    /// 加载
    /// </summary>
    /// <returns></returns>
    public async Task SerachData()
    {
        await InvokeInLoading(async () =>
        {
            try
            {
                // The dates are copied on every load, so page changes also use the current picker
                // values.
                param.BeginTime = dateTimeRangeValue.Start;
                param.EndTime = dateTimeRangeValue.End;
                var result = await api.FloorTableStatisticsData(param);

                // Null lists become empty so that code reading view never has to handle null.
                result.SummaryData ??= new List<FloorTableStatisticsReportResponseModel>();
                result.Items ??= new List<FloorTableStatisticsReportResponseModel>();

                // Integer ceiling division: with 45 rows and a PageSize of 20, (45 + 19) / 20
                // gives 3 pages. With 0 rows it gives 0.
                pageCount = (result.TotalCount + param.PageSize - 1) / param.PageSize;
                view = result;
            }
            catch (Exception ex)
            {
                // On failure, view and pageCount are not assigned, so they keep their previous
                // values.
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
