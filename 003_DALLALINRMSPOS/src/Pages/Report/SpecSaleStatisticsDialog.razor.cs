/*
 * Shows a paged report of sales statistics by spec inside a dialog, filtered by date range and
 * several dropdowns. On initialization it fills the dropdown option lists from the in-memory
 * DataCache, from enums and from fixed codes, and then runs the first query. Every query goes
 * through SerachData, which copies the date picker range into the shared param object, calls
 * ReportApi and replaces the view and page count. OnSearch and OnPageClick change only
 * param.PageNum before querying. The detail action opens a full-screen detail dialog with a deep
 * copy of the current filter narrowed to one spec.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Print;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Report;

public partial class SpecSaleStatisticsDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// 数据源
    /// </summary>
    private PagedList<SpecSaleStatisticsReportResponseModel> view = new PagedList<SpecSaleStatisticsReportResponseModel>();

    /// <summary>
    /// api
    /// </summary>
    private ReportApi api = new ReportApi();

    /// <summary>
    /// 分页
    /// </summary>
    private int pageCount = 1;

    /// <summary>
    /// 列表查询参数
    /// </summary>
    private SpecSaleStatisticsParamModel param = new SpecSaleStatisticsParamModel();

    /// <summary>
    /// 菜品类型列表
    /// </summary>
    private List<SelectedItem> dishTypeItems = new List<SelectedItem>();

    /// <summary>
    /// 菜品列表
    /// </summary>
    private List<SelectedItem> dishItems = new List<SelectedItem>();

    /// <summary>
    /// 订单类型下拉框数据
    /// </summary>
    private List<SelectedItem> orderTypeItems = new List<SelectedItem>();

    /// <summary>
    /// 订单来源下拉框数据
    /// </summary>
    private List<SelectedItem> orderSourceItems = new List<SelectedItem>();

    /// <summary>
    /// 规格列表
    /// </summary>
    private List<SelectedItem> specItems = new List<SelectedItem>();

    /// <summary>
    /// 统计方式列表
    /// </summary>
    private List<SelectedItem> statisticsTypeItems = new List<SelectedItem>();

    /// <summary>
    /// 销售类型列表
    /// </summary>
    private List<SelectedItem> saleTypeItems = new List<SelectedItem>();

    /// <summary>
    /// 营业日期搜索条件双向绑定
    /// </summary>
    private DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue()
    {
        Start = DateTime.Now.Date.AddDays(-30),
        End = DateTime.Now.Date
    };

    /// <summary>
    /// Builds every option list before the first query, so the dropdowns are already populated when
    /// the initial results render with the default 30-day range.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await Invoke(async () =>
        {
            #region 销售类型
            // Sale type codes are fixed strings from "1" to "5". The strings themselves are the
            // values that reach the filter, so the server must understand these exact codes.
            saleTypeItems.Add(new SelectedItem
            {
                Text = "单品+套餐",
                Value = "1",
            });
            saleTypeItems.Add(new SelectedItem
            {
                Text = "单品",
                Value = "2",
            });
            saleTypeItems.Add(new SelectedItem
            {
                Text = "套餐",
                Value = "3",
            });
            saleTypeItems.Add(new SelectedItem
            {
                Text = "套餐子菜",
                Value = "4",
            });
            saleTypeItems.Add(new SelectedItem
            {
                Text = "单品+套餐子菜",
                Value = "5",
            });
            #endregion

            #region 菜品列表
            // Dish options come from the cached dish list, with the numeric id converted to a
            // string to serve as the option value.
            dishItems = DataCache.Instance.Dishes.Select(x => new SelectedItem
            {
                Text = x.DishName,
                Value = $"{x.DishId}"
            }).ToList();
            #endregion

            #region 菜品类型列表
            dishTypeItems = DataCache.Instance.DishTypes.Select(x => new SelectedItem
            {
                Text = x.DishTypeName,
                Value = $"{x.DishTypeId}"
            }).ToList();
            #endregion

            #region 订单来源
            // Lists every OrderSourceType member, using its description as the text and its
            // integer value, converted to a string, as the option value.
            orderSourceItems = EnumUtil.GetEnumList<OrderSourceType>().Select(x => new SelectedItem
            {
                Text = x.GetDescription(),
                Value = $"{(int)x}"
            }).ToList();
            #endregion

            #region 订单类型
            // Unlike order sources, order types are a hand-picked list of five enum members in a
            // fixed display order.
            orderTypeItems = [
                new SelectedItem {
                    Value = $"{ (int)OrderType.Draft }", Text = OrderType.Draft.GetDescription()
                },
                    new SelectedItem {
                    Value = $"{ (int)OrderType.Settle }", Text = OrderType.Settle.GetDescription() },
                new SelectedItem {
                    Value = $"{ (int)OrderType.Prepaid }", Text = OrderType.Prepaid.GetDescription() },
                new SelectedItem {
                    Value = $"{ (int)OrderType.Padding }", Text = OrderType.Padding.GetDescription() },
                new SelectedItem {
                    Value = $"{ (int)OrderType.Delivery }", Text = OrderType.Delivery.GetDescription() }
            ];
            #endregion

            #region 规格列表
            specItems = DataCache.Instance.Specs.Select(x => new SelectedItem
            {
                Text = x.SpecName,
                Value = $"{x.SpecId}"
            }).ToList();
            #endregion

            #region 统计类型
            // "0" means summary by spec and "1" means by dish. OnDetialClick forces the value 1
            // for the detail view.
            statisticsTypeItems.Add(new SelectedItem
            {
                Text = "按规格汇总统计",
                Value = "0",
            });
            statisticsTypeItems.Add(new SelectedItem
            {
                Text = "按菜品统计",
                Value = "1",
            });
            #endregion

            // Runs inside the same Invoke call, after all lists are built.
            await SerachData();
        });

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// 查询事件
    /// </summary>
    /// <returns></returns>
    public async Task OnSearch()
    {
        // Resets to the first page so that a narrower filter cannot leave the pager past the last
        // page of the new results.
        param.PageNum = 1;
        await SerachData();
    }

    /// <summary>
    /// 根据查询条件查询数据
    /// </summary>
    /// <returns></returns>
    public async Task SerachData()
    {
        await InvokeInLoading(async () =>
        {
            try
            {
                // Re-reads the picker on every query, so paging also picks up any date change the
                // user made without pressing search.
                param.BeginTime = dateTimeRangeValue.Start;
                param.EndTime = dateTimeRangeValue.End;
                var result = await api.GetSpecSaleStatisticsData(param);
                // Replaces missing lists with empty ones, so the view can iterate the summary and
                // the items without null checks.
                result.SummaryData ??= [];
                result.Items ??= [];
                // Ceiling division. For example, 45 rows with a page size of 20 give (45 + 19) /
                // 20 = 3 pages, and 0 rows give 0 pages.
                pageCount = (result.TotalCount + param.PageSize - 1) / param.PageSize;

                // The view is swapped only after a successful call. On an exception, the previous
                // results and page count stay on screen.
                view = result;
            }
            catch (Exception ex)
            {
                // The error message is shown to the user and the exception goes no further, so the
                // caller continues normally.
                await AlertDialog.ShowErrorMessage(ex?.Message);
            }
        });
    }

    /// <summary>
    /// 分页请求 
    /// </summary>
    /// <returns></returns>
    private async Task OnPageClick(int pageIndex)
    {
        // The page index is stored as given, and the query reuses every other filter in param.
        param.PageNum = pageIndex;
        await SerachData();
    }

    /// <summary>
    /// 明细
    /// </summary>
    /// <returns></returns>
    private async Task OnDetialClick(long specId)
    {
        // The deep copy means that narrowing to one spec here does not alter the filter this
        // dialog keeps using. The local variable hides the field of the same name.
        var param = ObjectCopyUtil.DeepCloneByEmit(this.param);
        param.SpecIds = [specId];
        param.PageNum = 1;
        // Starts the detail dialog on its first page in the by-dish mode, keeping every other
        // filter from this dialog.
        param.StatisticsType = 1;
        var dco = new DialogCompOption() { Title = "", FullScreen = true, ModalClass = "m-bs-fullscreen-modal" };
        // The copied filter is handed to the detail dialog under the key "Param".
        dco.ComponentParamters = new Dictionary<string, object>
        {
            { "Param", param },
        };
        // Waits for the detail dialog to close. Its result is not used, and this dialog's data is
        // not refreshed afterward.
        await AlertDialog.ShowDialog<SpecSaleStatisticsDetailDialog, DialogResult>(dco);
    }
}
