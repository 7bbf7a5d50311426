/*
 * Wraps the cloud "report" endpoints. Each method posts its parameter model unchanged to
 * "report/<method name>" through the inherited PostAsync and returns the result as deserialized,
 * always with the longer report timeout. Nothing here validates, trims or reshapes the input, so
 * the caller must set store, time range and paging filters before the call. The four business
 * overview methods share one parameter type, so one filter object can feed all four panels. The
 * daily detail report returns table data, and every other report returns one PagedList page.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel;
using DALLALIN.RMS.Models.ResponseModel.Report;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 报表接口（云端统计）：参数模型原样提交，云端按门店、时间范围、分页统计后返回
    /// </summary>
    public class ReportApi : BaseApi
    {
        /// <summary>
        /// Prefix joined to every endpoint below, e.g. "report/GetDishExceptionData"; changing it
        /// moves every report call at once.
        /// </summary>
        private const string Area = "report";
        /// <summary>
        /// 报表统计可能较慢，超时时间放宽
        /// </summary>
        private const int ReportTimeoutSeconds = 60;

        /// <summary>
        /// 营业概况-营业汇总
        /// </summary>
        public async Task<BusinessSummaryReportResponseModel> BusinessOverviewSummaryData(BusinessOverviewReportParamModel param)
        {
            // Summary panel of the business overview; it returns a single summary model rather
            // than a page of rows, and is sent with the 60-second report timeout.
            return await PostAsync<BusinessSummaryReportResponseModel>($"{Area}/BusinessOverviewSummaryData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 营业概况-菜品销售
        /// </summary>
        public async Task<BusinessDishSaleReportResponseModel> BusinessOverviewDishSaleData(BusinessOverviewReportParamModel param)
        {
            // Dish sales panel; it takes the same parameter type as the summary, so an identical
            // filter gives matching panels.
            return await PostAsync<BusinessDishSaleReportResponseModel>($"{Area}/BusinessOverviewDishSaleData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 营业概况-收款方式
        /// </summary>
        public async Task<BusinessPaymentReportData> BusinessOverviewPaymentData(BusinessOverviewReportParamModel param)
        {
            // Payment method panel; the result is a report data model rather than a response model
            // and is returned as deserialized.
            return await PostAsync<BusinessPaymentReportData>($"{Area}/BusinessOverviewPaymentData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 营业概况-会员
        /// </summary>
        public async Task<BusinessMemberReportData> BusinessOverviewMemberData(BusinessOverviewReportParamModel param)
        {
            // Member panel, the last of the four overview calls that share
            // BusinessOverviewReportParamModel.
            return await PostAsync<BusinessMemberReportData>($"{Area}/BusinessOverviewMemberData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 营业日报明细（表格数据）
        /// </summary>
        public async Task<DataTableResponseModel> DayBusinessDetailData(DayBusinessDetailReportParamModel param)
        {
            // Daily business detail comes back as a DataTableResponseModel, the only report here
            // returned in table form instead of a PagedList.
            return await PostAsync<DataTableResponseModel>($"{Area}/DayBusinessDetailData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 区域桌台统计
        /// </summary>
        public async Task<PagedList<FloorTableStatisticsReportResponseModel>> FloorTableStatisticsData(FloorTableStatisticsReportParamModel param)
        {
            // Area and table statistics; paging values travel inside the parameter model and the
            // reply is one PagedList page.
            return await PostAsync<PagedList<FloorTableStatisticsReportResponseModel>>($"{Area}/FloorTableStatisticsData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 时段营业统计
        /// </summary>
        public async Task<PagedList<TimeSpanBusinessStatisticsReportResponseModel>> TimeSpanBusinessStatisticsData(TimeSpanBusinessStatisticsReportParamModel param)
        {
            // Statistics per business time period, paged like the other list reports.
            return await PostAsync<PagedList<TimeSpanBusinessStatisticsReportResponseModel>>($"{Area}/TimeSpanBusinessStatisticsData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 三方券对账
        /// </summary>
        public async Task<PagedList<ThirdCouponReconciliationReportResponseModel>> ThirdCouponReconciliationData(ThirdCouponReconciliationParamModel param)
        {
            // Third party coupon reconciliation summary; the matching rows come from
            // ThirdCouponReconciliationDetailData, which takes its own parameter type.
            return await PostAsync<PagedList<ThirdCouponReconciliationReportResponseModel>>($"{Area}/ThirdCouponReconciliationData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 三方券对账明细
        /// </summary>
        public async Task<PagedList<ThirdCouponReconciliationDetailReportResponseModel>> ThirdCouponReconciliationDetailData(ThirdCouponReconciliationDetailParamModel param)
        {
            // Detail rows for coupon reconciliation, using a separate detail parameter model
            // rather than the summary one.
            return await PostAsync<PagedList<ThirdCouponReconciliationDetailReportResponseModel>>($"{Area}/ThirdCouponReconciliationDetailData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 账单异常统计
        /// </summary>
        public async Task<PagedList<ConsumptionExceptionReportResponseModel>> GetConsumptionExceptionData(ConsumptionExceptionReportParamModel param)
        {
            // From here on the endpoint names carry a Get prefix, but the path still repeats the
            // method name exactly; bill exception statistics.
            return await PostAsync<PagedList<ConsumptionExceptionReportResponseModel>>($"{Area}/GetConsumptionExceptionData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 菜品异常统计
        /// </summary>
        public async Task<PagedList<DishExceptionReportResponseModel>> GetDishExceptionData(DishExceptionReportParamModel param)
        {
            // Dish exception statistics, paged.
            return await PostAsync<PagedList<DishExceptionReportResponseModel>>($"{Area}/GetDishExceptionData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 部门销售统计
        /// </summary>
        public async Task<PagedList<DepartmentSaleStatisticsReportResponseModel>> GetDepartmentSaleStatisticsData(DepartmentSaleStatisticsParamModel param)
        {
            // Sales statistics grouped by department.
            return await PostAsync<PagedList<DepartmentSaleStatisticsReportResponseModel>>($"{Area}/GetDepartmentSaleStatisticsData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 菜品综合统计
        /// </summary>
        public async Task<PagedList<DishComprehensiveStatisticsReportResponseModel>> GetDishComprehensiveStatisticsData(DishComprehensiveStatisticsParamModel param)
        {
            // Combined dish statistics across sales measures.
            return await PostAsync<PagedList<DishComprehensiveStatisticsReportResponseModel>>($"{Area}/GetDishComprehensiveStatisticsData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 菜品沽清统计
        /// </summary>
        public async Task<PagedList<DishSaleOutStatisticsReportResponseModel>> GetDishSaleOutStatisticsData(DishSaleOutStatisticsParamModel param)
        {
            // Statistics of dishes marked sold out.
            return await PostAsync<PagedList<DishSaleOutStatisticsReportResponseModel>>($"{Area}/GetDishSaleOutStatisticsData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 加料销售统计
        /// </summary>
        public async Task<PagedList<FeedingSaleStatisticsReportResponseModel>> GetFeedingSaleStatisticsData(FeedingSaleStatisticsParamModel param)
        {
            // Sales statistics for add-ons (feeding items).
            return await PostAsync<PagedList<FeedingSaleStatisticsReportResponseModel>>($"{Area}/GetFeedingSaleStatisticsData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 赠菜统计
        /// </summary>
        public async Task<PagedList<GiftDishStatisticsReportResponseModel>> GetGiftDishStatisticsData(GiftDishStatisticsParamModel param)
        {
            // Statistics of dishes given as gifts.
            return await PostAsync<PagedList<GiftDishStatisticsReportResponseModel>>($"{Area}/GetGiftDishStatisticsData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 套餐统计
        /// </summary>
        public async Task<PagedList<PackageStatisticsReportResponseModel>> GetPackageStatisticsData(PackageStatisticsParamModel param)
        {
            // Package (set meal) statistics.
            return await PostAsync<PagedList<PackageStatisticsReportResponseModel>>($"{Area}/GetPackageStatisticsData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 优惠统计
        /// </summary>
        public async Task<PagedList<PromoStatisticsReportResponseModel>> GetPromoStatisticsData(PromoStatisticsParamModel param)
        {
            // Promotion statistics summary; per-row detail comes from GetPromoStatisticsDetailData
            // with a different parameter model.
            return await PostAsync<PagedList<PromoStatisticsReportResponseModel>>($"{Area}/GetPromoStatisticsData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 优惠统计明细
        /// </summary>
        public async Task<PagedList<PromoStatisticsDetailReportResponseModel>> GetPromoStatisticsDetailData(PromoStatisticsDetailParamModel param)
        {
            // Promotion detail rows matching the summary above.
            return await PostAsync<PagedList<PromoStatisticsDetailReportResponseModel>>($"{Area}/GetPromoStatisticsDetailData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 会员储值余额汇总
        /// </summary>
        public async Task<PagedList<MemRechargeBalanceSumarryReportResponseModel>> GetRechargeBalanceData(MemRechargeBalanceSumarryParamModel param)
        {
            // Member stored value balance summary; the matching per-record data comes from
            // GetRechargeDetailData.
            return await PostAsync<PagedList<MemRechargeBalanceSumarryReportResponseModel>>($"{Area}/GetRechargeBalanceData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 会员储值明细
        /// </summary>
        public async Task<PagedList<MemRechargeDetailReportResponseModel>> GetRechargeDetailData(MemRechargeDetailParamModel param)
        {
            // Member stored value detail records, paged.
            return await PostAsync<PagedList<MemRechargeDetailReportResponseModel>>($"{Area}/GetRechargeDetailData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 退菜统计
        /// </summary>
        public async Task<PagedList<ReturnDishStatisticsReportResponseModel>> GetReturnDishStatisticsData(ReturnDishStatisticsParamModel param)
        {
            // Statistics of returned dishes.
            return await PostAsync<PagedList<ReturnDishStatisticsReportResponseModel>>($"{Area}/GetReturnDishStatisticsData", param, ReportTimeoutSeconds);
        }

        /// <summary>
        /// 规格销售统计
        /// </summary>
        public async Task<PagedList<SpecSaleStatisticsReportResponseModel>> GetSpecSaleStatisticsData(SpecSaleStatisticsParamModel param)
        {
            // Sales statistics by specification; like every call in this class it uses
            // ReportTimeoutSeconds.
            return await PostAsync<PagedList<SpecSaleStatisticsReportResponseModel>>($"{Area}/GetSpecSaleStatisticsData", param, ReportTimeoutSeconds);
        }
    }
}
