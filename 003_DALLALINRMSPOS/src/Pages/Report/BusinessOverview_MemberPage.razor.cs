/*
 * Renders the member section of a business overview report as a Blazor component. It fetches
 * member counts, balance, recharge and consumption figures through ReportApi for the range in
 * param, and keeps the result in view. It then draws a summary strip and four info cards by
 * building the render tree by hand. Loading starts in OnInitializedAsync, and SerachData replaces
 * every missing section with an empty object so the render code can read nested fields directly.
 * The helper methods wrap their output in regions, so each one numbers its own frames from zero.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Report
{
    public class BusinessOverview_MemberPage : BasePage
    {
        /// <summary>
        /// Raw icon markup used as the visible trigger of each summary item's Popover hint.
        /// </summary>
        private const string QuestionIconMarkup = "<i class=\"iconfont icon-question b-report-popover-trigger\"></i>";

        private ReportApi api = new ReportApi();
        /// <summary>
        /// Starts as an empty object so a render that runs before the query finishes does not
        /// dereference a null view.
        /// </summary>
        private BusinessMemberReportData view = new BusinessMemberReportData();

        /// <summary>
        /// The default range starts at midnight 30 days before today and ends at midnight today.
        /// </summary>
        private BusinessOverviewReportParamModel param = new BusinessOverviewReportParamModel
        {
            BeginTime = DateTime.Now.Date.AddDays(-30),
            EndTime = DateTime.Now.Date,
            CouponSelectType = 0
        };

        /// <summary>
        /// Exposes the same backing field that SerachData reads. A parent that replaces it after
        /// initialization starts no new query; SerachData must be called again.
        /// </summary>
        [Parameter]
        public BusinessOverviewReportParamModel Param
        {
            get => param;
            set => param = value;
        }

        protected override async Task OnInitializedAsync()
        {
            // The first query runs before the base initialization continues.
            await Invoke(async () => { await SerachData(); });

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 开始查询
        /// </summary>
        /// <returns></returns>
        public async Task SerachData()
        {
            await InvokeInLoading(async () =>
            {
                try
                {
                    // A null response becomes an empty report, so view is never null after a
                    // successful call.
                    view = await api.BusinessOverviewMemberData(param) ?? new BusinessMemberReportData();

                    // Balance, consumption and recharge share the BusinessMemberRecharge shape, so
                    // one model type serves three cards.
                    view.MemberBalance ??= new BusinessMemberRecharge();
                    view.MemberConsumption ??= new BusinessMemberRecharge();
                    view.MemberCount ??= new BusinessMemberCount();
                    view.MemberRecharge ??= new BusinessMemberRecharge();
                    view.MemberSummary ??= new BusinessMemberSummary();
                }
                catch (Exception ex)
                {
                    // If the API throws, view is not reassigned, so the page keeps showing the
                    // previous data under the error dialog.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            }, "加载中，请稍候...", null, null, 0);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The data-flag attribute marks the root element with the page name.
            builder.AddAttribute(1, "data-flag", "BusinessOverview_MemberPage");

            // 汇总指标
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "b-report-statistics-info");
            builder.AddMarkupContent(4, HeaderMarkup("汇总指标"));
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "b-report-statistics-info__content");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "b-report-field-show b-report-field-show--col-auto");
            // Each helper call takes one sequence number here (9–12). Its inner frames live in
            // their own region, so they do not clash with the numbers in this method.
            RenderSummaryItem(builder, 9, "会员数", "选中时间终点的累计会员数", view.MemberSummary.MemberCount);
            RenderSummaryItem(builder, 10, "储值余额（实储+储赠）", "选中时间终点的储值余额", view.MemberSummary.RechargeBalance);
            // The recharge figure comes from MemberRecharge, while the other three items read
            // MemberSummary.
            RenderSummaryItem(builder, 11, "储值充值（实储+储赠）",
                "选中时间周期的储值充值金额，包含实储+赠储，扣除充值的撤销金额，按交易门店统计：按照充值交易金额实际发生门店统计",
                view.MemberRecharge.RechargeAmount);
            RenderSummaryItem(builder, 12, "储值消费（实储+储赠）",
                "选中时间周期的储值消费金额，包含实储+赠储，扣除充值的撤销金额，按交易门店统计：按照消费金额实际发生门店统计",
                view.MemberSummary.ConsumptionAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 会员数 / 储值余额
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "b-report-layout-grid-column b-report-layout-grid-column--col-auto");
            // Each tuple becomes one label/value row; this card has four rows and the others have
            // three.
            RenderInfoCard(builder, 15, "会员数",
                ("累计会员数", view.MemberCount.TotalMemberCount),
                ("新增会员数", view.MemberCount.NewTotalMemberCount),
                ("累计储值会员数", view.MemberCount.RechargeMemberCount),
                ("新增储值会员数", view.MemberCount.NewRechargeMemberCount));
            RenderInfoCard(builder, 16, "储值余额",
                ("储值余额(元)", view.MemberBalance.RechargeAmount),
                ("实储余额(元)", view.MemberBalance.SelfAmount),
                ("赠储余额(元)", view.MemberBalance.GiveAmount));
            builder.CloseElement();

            // 储值充值 / 储值消费
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "b-report-layout-grid-column b-report-layout-grid-column--col-auto");
            RenderInfoCard(builder, 19, "储值充值",
                ("储值充值(元)", view.MemberRecharge.RechargeAmount),
                ("实储充值(元)", view.MemberRecharge.SelfAmount),
                ("赠储充值(元)", view.MemberRecharge.GiveAmount));
            RenderInfoCard(builder, 20, "储值消费",
                ("储值消费(元)", view.MemberConsumption.RechargeAmount),
                ("实储消费(元)", view.MemberConsumption.SelfAmount),
                ("赠储消费(元)", view.MemberConsumption.GiveAmount));
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Builds the shared header HTML. The title is concatenated into raw markup without
        /// encoding.
        /// </summary>
        private static string HeaderMarkup(string title)
        {
            return "<div class=\"b-report-statistics-info__header\"><div class=\"b-report-statistics-info__title\"><div class=\"b-report-statistics-info__title-text\">"
                + title + "</div></div></div>";
        }

        /// <summary>
        /// Emits one summary item: a label with a right-placed popover hint, then the value in a
        /// span.
        /// </summary>
        private static void RenderSummaryItem(RenderTreeBuilder builder, int sequence, string label, string tip, object value)
        {
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-report-field-show-item");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "b-report-field-show-item__label");
            builder.AddMarkupContent(4, "<span>" + label + "</span>");
            builder.OpenComponent<Popover>(5);
            builder.AddComponentParameter(6, "Placement", Placement.Right);
            builder.AddComponentParameter(7, "Content", tip);
            // The ChildContent fragment has its own builder, so its sequence 9 is independent of
            // this region's numbers.
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(child => child.AddMarkupContent(9, QuestionIconMarkup)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "b-report-field-show-item__value");
            builder.OpenElement(12, "span");
            // The object overload renders the value's text form, so any numeric type can be
            // passed.
            builder.AddContent(13, value);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.CloseRegion();
        }

        /// <summary>
        /// Writes a titled card and loops over rows. Within the region every row reuses sequences
        /// 9–16, which lets Blazor diff rows by position.
        /// </summary>
        private static void RenderInfoCard(RenderTreeBuilder builder, int sequence, string title, params (string Label, object Value)[] rows)
        {
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-report-layout-grid-column__item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "b-report-statistics-info");
            builder.AddMarkupContent(4, HeaderMarkup(title));
            builder.OpenElement(5, "div");
            // The card content has a fixed 150 height, and the scroll hooks on the next element
            // let longer row lists scroll vertically.
            builder.AddAttribute(6, "class", "b-report-statistics-info__content b-report-statistics-info__content--fix-height-150");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "b-report-info j-mouse-y-scroll j-wheel-y-scroll");

            foreach (var row in rows)
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "b-report-info__item");
                builder.AddMarkupContent(11, "<span class=\"b-report-info__label\">" + row.Label + "</span>");
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "b-report-info__control");
                builder.OpenElement(14, "span");
                builder.AddAttribute(15, "class", "b-report-info__value");
                builder.AddContent(16, row.Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // These four closes match the four elements opened before the loop; the row elements
            // are already closed inside it.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseRegion();
        }
    }
}
