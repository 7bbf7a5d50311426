/*
 * Fetches a payment breakdown report for a date range and shows it as a tree table. The query
 * starts as the last 30 days and can be replaced by a parent through Param. SerachData fetches
 * with that shared param when the page first initializes and again on each IncludeAdvanceChange
 * call. It replaces the whole view and re-renders, and TreeNodeConverter turns summary rows into
 * tree nodes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Report
{
    public partial class BusinessOverview_PayPage : BasePage
    {
        private ReportApi api;
        private BusinessPaymentReportData view;
        private BusinessOverviewReportParamModel param;

        public BusinessOverview_PayPage()
        {
            api = new ReportApi();
            view = new();
            // Both bounds fall at midnight, so the default range runs from 30 days ago to the
            // start of today.
            param = new()
            {
                BeginTime = DateTime.Now.Date.AddDays(-30),
                EndTime = DateTime.Now.Date,
                CouponSelectType = 0,
            };
        }

        [Parameter]
        public BusinessOverviewReportParamModel Param
        {
            get { return param; }
            // Assigning replaces the default query object, and every later fetch reads whichever
            // object is held here.
            set { param = value; }
        }

        protected override async Task OnInitializedAsync()
        {
            await this.Invoke(async () =>
            {
                await SerachData();
            });
            await base.OnInitializedAsync();
        }

        private async Task IncludeAdvanceChange(int type)
        {
            await this.Invoke(async () =>
            {
                await SerachData();
            });
        }

        private async Task<IEnumerable<TableTreeNode<BusinessPaymentSummaryData>>> TreeNodeConverter(IEnumerable<BusinessPaymentSummaryData> items)
        {
            // Only one level of children is built. A null Child gives HasChildren false, because
            // null > 0 is false, and Items becomes an empty list.
            return items.Select(x => new TableTreeNode<BusinessPaymentSummaryData>(x)
            {
                HasChildren = x.Child?.Count > 0,
                Items = x.Child?.Select(d => new TableTreeNode<BusinessPaymentSummaryData>(d))?.ToList() ?? new(),
            }).ToList();
        }

        public async Task SerachData()
        {
            await this.InvokeInLoading(async () =>
            {
                try
                {
                    // A null result becomes an empty view, and a null list becomes empty, so the
                    // markup can bind without null checks.
                    this.view = await api.BusinessOverviewPaymentData(param) ?? new();
                    view.SummaryDataList ??= [];

                    StateHasChanged();
                }
                catch (Exception ex)
                {
                    // On failure the previous view stays in place and only the exception message
                    // is shown.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            });
        }
    }
}
