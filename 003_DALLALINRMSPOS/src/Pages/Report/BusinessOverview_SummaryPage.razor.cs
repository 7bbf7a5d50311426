/*
 * Loads the business summary report for a date range and keeps the page's three selected ids valid
 * against the returned data. The constructor sets the default query and an empty view, and
 * initialization runs SerachData through Invoke. SerachData calls the report API behind a loading
 * overlay, replaces null sections with empty objects or lists, and then moves each selected id to
 * the first available entry if it is no longer present. Failures show an alert and leave the
 * previous view in place.
 */
using DALLALIN.RMS.Business.Apis;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.Models.ParamModel.Report;
using BootstrapBlazor.Components;
using System;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Report;
public partial class BusinessOverview_SummaryPage : BasePage
{
    /// <summary>
    /// Starts as an empty model so the first render has an object to bind to, and is replaced only
    /// after a fetch succeeds.
    /// </summary>
    private BusinessSummaryReportResponseModel view;
    private ReportApi api;

    /// <summary>
    /// 当前显示的营业指标类型
    /// </summary>
    private int metricsTypeId;

    /// <summary>
    /// 当前显示的营业指标分类
    /// </summary>
    private int metricsTakeTypeId;

    /// <summary>
    /// 当前显示的会员余额调账类型
    /// </summary>
    private int memberBalanceChangeTypeId;

    /// <summary>
    /// 查询参数
    /// </summary>
    private BusinessOverviewReportParamModel param;
    /// <summary>
    /// A value a parent passes in replaces the default query built in the constructor.
    /// </summary>
    [Parameter]
    public BusinessOverviewReportParamModel Param
    {
        get { return param; }
        set { param = value; }
    }


    public BusinessOverview_SummaryPage()
    {
        view = new BusinessSummaryReportResponseModel();
        api = new ReportApi();
        // The default range runs from midnight thirty days ago to midnight today.
        param = new BusinessOverviewReportParamModel()
        {
            BeginTime = DateTime.Now.Date.AddDays(-30),
            EndTime = DateTime.Now.Date,
            CouponSelectType = 0
        };
    }

    protected override async Task OnInitializedAsync()
    {
        await Invoke(async () =>
        {
            await SerachData();
        });
        await base.OnInitializedAsync();
    }

    public async Task SerachData()
    {
        await InvokeInLoading(async () =>
        {
            try
            {
                var result = await api.BusinessOverviewSummaryData(param);

                // Filling null sections here lets the markup bind without null checks. A null
                // result would throw here and be handled by the catch.
                result.BusinessCredit ??= new BusinessCreditResponseModel();
                result.BusinessDeposit ??= new BusinessDepositResponseModel();
                result.BusinessExceptions ??= [];
                result.BusinessGifCard ??= new BusinessGifCardResponseModel();
                result.BusinessPromo ??= new BusinessPromoResponseModel();
                result.BusinessSummary ??= new BusinessSummaryIncomeResponseModel();

                result.FloorStatistics ??= [];
                result.MemberBalanceChangeTypeList ??= [];
                result.MemberRecharge ??= new BusinessMemberRechargeResponseModel();
                result.MetricsTypes ??= [];
                result.OrderSourceStatistics ??= [];
                result.OrderTypeStatistics ??= [];
                result.TimeSpanStatistics ??= [];

                view = result;

                // 检查页面上当前显示的营业指标类型是否存在于数据中，避免报错
                if (view.MetricsTypes?.Count > 0 && !view.MetricsTypes.Exists(x => x.MetricsTypeId == metricsTypeId))
                {
                    // For example, if the returned ids are 3 and 5 and the current id is 0, it
                    // becomes 3.
                    metricsTypeId = view.MetricsTypes[0].MetricsTypeId;
                }
                // Take types from every metrics type are combined, not only the selected one, and
                // a null TakeTypeList counts as empty.
                var tktyeList = view.MetricsTypes.SelectMany(x => x.TakeTypeList ?? []).ToList() ?? [];
                // 检查页面上当前显示的营业指标分类是否存在于数据中，避免报错
                if (tktyeList.Count > 0 && !tktyeList.Exists(x => x.MetricsTakeTypeId == metricsTakeTypeId))
                {
                    metricsTakeTypeId = tktyeList[0].MetricsTakeTypeId;
                }

                // 检查页面上当前显示的会员余额调账类型是否存在于数据中，避免报错
                if (view.MemberBalanceChangeTypeList.Count > 0 && !view.MemberBalanceChangeTypeList.Exists(x => x.TypeId == memberBalanceChangeTypeId))
                {
                    memberBalanceChangeTypeId = view.MemberBalanceChangeTypeList[0].TypeId;
                }

            }
            catch (Exception ex)
            {
                // The view and the selected ids keep their earlier values.
                await AlertDialog.ShowErrorMessage(ex?.Message);
            }
        }, "加载中，请稍候...");
    }
}
