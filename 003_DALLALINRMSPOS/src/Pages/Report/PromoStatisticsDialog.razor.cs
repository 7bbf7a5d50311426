/*
 * Shows a paged promotion statistics report inside a dialog and opens a per-promotion detail
 * dialog from a row. On initialisation the filter option lists are built from enums and the first
 * page is loaded. Every query goes through SerachData, which copies the date range into the shared
 * param object, calls the report API and stores the returned page and page count. OnSearch and
 * OnPageClick only change param.PageNum before calling it. The detail dialog is built from the
 * same param, so it reflects the filters of the last query.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Report
{
    /// <summary>
    /// 优惠统计表弹窗
    /// </summary>
    public partial class PromoStatisticsDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Replaced as a whole on each successful query; its Items and SummaryData are never null
        /// after one.
        /// </summary>
        PagedList<Models.ResponseModel.Report.PromoStatisticsReportResponseModel> view = new PagedList<Models.ResponseModel.Report.PromoStatisticsReportResponseModel>();
        ReportApi api = new ReportApi();
        int pageCount = 1;
        /// <summary>
        /// Shared filter state: bound filters plus the page number, sent with every query and
        /// reused when building the detail filter.
        /// </summary>
        PromoStatisticsParamModel param = new PromoStatisticsParamModel();

        List<SelectedItem> promotionCodeItems = new List<SelectedItem>();
        List<SelectedItem> orderSourceItems = new List<SelectedItem>();
        List<SelectedItem> orderTypeItems = new List<SelectedItem>();
        /// <summary>
        /// Defaults to the 30 days before today through today, both at midnight.
        /// </summary>
        DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue()
        {
            Start = DateTime.Now.Date.AddDays(-30),
            End = DateTime.Now.Date
        };
        protected override async Task OnInitializedAsync()
        {
            await Invoke(async () =>
            {
                // Keeps only codes numerically below 8000000, then drops entries whose description
                // is blank.
                promotionCodeItems = EnumUtil.GetEnumList<PromotionCode>().Where(x => (int)x < 8000000).Select(x => new SelectedItem
                {
                    Text = x.GetDescription(),
                    Value = $"{(int)x}"
                }).Where(x => !string.IsNullOrWhiteSpace(x.Text)).ToList();

                orderSourceItems = EnumUtil.GetEnumList<OrderSourceType>().Select(x => new SelectedItem
                {
                    Text = x.GetDescription(),
                    Value = $"{(int)x}"
                }).ToList();

                orderTypeItems = EnumUtil.GetEnumList<OrderType>().Select(x => new SelectedItem
                {
                    Text = x.GetDescription(),
                    Value = $"{(int)x}"
                }).ToList();
                // Runs after the option lists are filled, so the first page loads with the default
                // filters.
                await SerachData();
            });
            await base.OnInitializedAsync();
        }

        public async Task OnSearch()
        {
            // Back to page 1, because new filters may produce fewer pages than the current page
            // number.
            param.PageNum = 1;
            await SerachData();
        }

        public async Task SerachData()
        {
            await InvokeInLoading(async () =>
            {
                try
                {
                    // The range reaches param only here, so picker edits not yet searched do not
                    // affect the detail dialog.
                    param.BeginTime = dateTimeRangeValue.Start;
                    param.EndTime = dateTimeRangeValue.End;
                    var res = await api.GetPromoStatisticsData(param);

                    // 确保列表不为空
                    res.SummaryData ??= new List<Models.ResponseModel.Report.PromoStatisticsReportResponseModel>();
                    res.Items ??= new List<Models.ResponseModel.Report.PromoStatisticsReportResponseModel>();

                    // Ceiling division: TotalCount 45 with PageSize 20 gives (45 + 19) / 20 = 3
                    // pages; TotalCount 0 gives 0.
                    pageCount = (res.TotalCount + param.PageSize - 1) / param.PageSize;
                    view = res;
                }
                catch (Exception ex)
                {
                    // On failure, view and pageCount keep their previous values.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            });
        }

        private async Task OnPageClick(int pageIndex)
        {
            param.PageNum = pageIndex;
            await SerachData();
        }

        private async Task OpenDetialDialog(Models.ResponseModel.Report.PromoStatisticsReportResponseModel data)
        {
            // The detail filter copies the current param and narrows it to this row's single
            // promotion code. A null ActivityName becomes an empty string.
            DialogCompOption option = new()
            {
                Title = "",
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["param"] = new PromoStatisticsDetailParamModel
                    {
                        ActivityName = data.ActivityName ?? "",
                        BeginTime = param.BeginTime,
                        EndTime = param.EndTime,
                        DateType = param.DateType,
                        OrderSourceList = param.OrderSourceList,
                        OrderTypeList = param.OrderTypeList,
                        PromotionCodeList = new List<int> { data.PromotionCode },
                    },
                },
            };
            await AlertDialog.ShowDialog<PromoStatisticsDetialDialog, DialogResult>(option);
        }
    }
}
