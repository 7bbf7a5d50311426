/*
 * Shows a paged dialog report of third-party coupon reconciliation details. On start-up it builds
 * the dropdown option lists, one from the OrderSourceType enum and the rest fixed, then loads the
 * first page. A new search and a page click both update the shared param and then call SerachData,
 * which queries ReportApi and stores the result in view and pageCount. Clicking a row opens a
 * full-screen order dialog focused on that row's consumption serial number.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Order;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Report
{
    public partial class ThirdCouponReconciliationDetailDialog : BaseDialog<DialogResult>
    {
        #region 
        private PagedList<ThirdCouponReconciliationDetailReportResponseModel> view = new();
        private List<SelectedItem> orderSourceItems = [];
        private List<SelectedItem> recordTypeItems = [];
        private List<SelectedItem> reconciliationStatusItems = [];
        private List<SelectedItem> dateTypeItems = [];
        private List<SelectedItem> statisticalPeriodItems = [];
        private readonly ReportApi? api = new ReportApi();
        private int pageCount = 1;
        private ThirdCouponReconciliationDetailParamModel param = new ThirdCouponReconciliationDetailParamModel();
        /// <summary>
        /// The default range runs from midnight 30 days ago to midnight today, because .Date drops
        /// the time of day.
        /// </summary>
        private DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue() { Start = DateTime.Now.Date.AddDays(-30), End = DateTime.Now.Date };

        #endregion
        /// <summary>
        /// The setter stores the caller's object itself, so the page number changes made later are
        /// made on that same instance.
        /// </summary>
        [Parameter]
        public ThirdCouponReconciliationDetailParamModel SearchParam
        {
            get { return param; }
            set { param = value; }
        }
        protected override async Task OnInitializedAsync()
        {
            await Invoke(async () =>
            {
                orderSourceItems = EnumUtil.GetEnumList<OrderSourceType>().Select(
                   x =>
                   {
                       // Value is the enum's numeric value as text, so a member with value 2
                       // becomes "2", while Text comes from the member's description.
                       return new SelectedItem() { Text = x.GetDescription(), Value = $"{(int)x}" };
                   }).ToList();

                recordTypeItems = new List<SelectedItem>
                {
                    new SelectedItem("0","全部"),
                    new SelectedItem("1","核销"),
                    new SelectedItem("2","反核销"),
                   
                };

                reconciliationStatusItems = new List<SelectedItem>
                {
                    new SelectedItem("0","全部"),
                    new SelectedItem("1","已对账"),
                    new SelectedItem("2","未对账"),
                };

                dateTypeItems = new List<SelectedItem>
                {
                    new SelectedItem("0","营业日期"),
                    new SelectedItem("1","核销日期"),
                };
                statisticalPeriodItems = new List<SelectedItem>
                {
                    new SelectedItem("1","按日"),
                    new SelectedItem("2","汇总"),
                };
                // Runs after the option lists are filled, so the first query uses whatever
                // SearchParam was passed in.
                await SerachData();
            });
            await base.OnInitializedAsync();
        }

        public async Task OnSearch()
        {
            // Goes back to page 1 so that new filters don't ask for a page past the end of a
            // smaller result.
            param.PageNum = 1;
            await SerachData();
        }
        public async Task SerachData()
        {
            await InvokeInLoading(async () =>
            {
                try
                {
                    var data = await api.ThirdCouponReconciliationDetailData(param);
                     
                    // Swaps null lists for empty ones so the rest of the component can enumerate
                    // them without null checks.
                    data.SummaryData ??= new List<ThirdCouponReconciliationDetailReportResponseModel>();
                    data.Items ??= new List<ThirdCouponReconciliationDetailReportResponseModel>();
                    // Rounds up, so a TotalCount of 45 with a PageSize of 20 gives (45+19)/20 = 3
                    // pages, and a TotalCount of 0 gives 0.
                    pageCount = (data.TotalCount + param.PageSize - 1) / param.PageSize;
                    view = data;
                }
                catch (Exception ex)
                {
                    // On failure, view and pageCount keep their earlier values, and only the
                    // message is shown.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            }, "加载中，请稍候...");
        }
        private async Task OnPageClick(int pageIndex)
        {
            param.PageNum = pageIndex;
            await SerachData();
        }
        /// <summary>
        /// Inside this method, param means the clicked row and not the search-parameter field.
        /// </summary>
        private async Task OnOrderDetialClick(ThirdCouponReconciliationDetailReportResponseModel param)
        {
            // Once the dialog is shown, it is cast to OrderIndexDialog and switched to tab "1"
            // with the row's ConsumptionSerialNumber. If the cast fails, nothing is selected.
            var componentParam = new DialogCompOption()
            {
                Title = $"",
                Size = Size.ExtraExtraLarge,
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new() { },
                OnShownAsync = async (currentDialog) =>
                {
                    (currentDialog as OrderIndexDialog)?.SetTabIndex("1", param.ConsumptionSerialNumber);
                    await Task.CompletedTask;
                }
            };
            await AlertDialog.ShowDialog<OrderIndexDialog, DialogResult>(componentParam);
        }


    }


}
