/*
 * Builds the report menu and opens the chosen report. On initialization it fills a dictionary that
 * maps each group heading to a list of tiles. Each tile carries an icon path, a title, a
 * description and an optional dialog opener. A click goes through OpenDialogClick. If the tile has
 * no opener, it shows an in-development notice; otherwise it invokes the opener. Every opener is a
 * lambda over the generic OpenDialogFunc, which shows the dialog type given as its type argument
 * full screen, with an empty title and no parameters, and returns its DialogResult.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Report
{
    public partial class ReportPage : BasePage
    {

        /// <summary>
        /// InitData fills the menu synchronously, so it is complete before the returned task and
        /// before the render that follows initialization.
        /// </summary>
        protected override Task OnInitializedAsync()
        {
            // Dictionary.Add throws on a repeated key, so InitData must not run twice on the same
            // instance.
            InitData();

            return base.OnInitializedAsync();
        }

        /// <summary>
        /// Keyed by group heading; each list keeps its tiles in insertion order. Five groups are
        /// added, holding six, two, eight, two and two tiles.
        /// </summary>
        private Dictionary<string, List<ViewModel>> viewModelDic = new Dictionary<string, List<ViewModel>>();

        private void InitData()
        {
            // Each group's list is a collection expression. The last tile in this group has no
            // OpenDialogFunc, so clicking it ends at the in-development notice rather than a
            // dialog.
            viewModelDic.Add("营业报表", [
                new(){
                    Icon="/images/icons/report/menus/business_yygk.png",
                    Title="营业概况",
                    Desc="营业收入、会员充值收入、菜品销量、收入支付方式构成汇总",
                    OpenDialogFunc=()=> OpenDialogFunc<BusinessOverviewIndexDialog>()
                },
                new(){
                    Icon="/images/icons/report/menus/business_mryygk.png",
                    Title="每日营业明细",
                    Desc="当日营业收入、营业额、订单数、优惠金额、单均等",
                    OpenDialogFunc= ()=>OpenDialogFunc<DayBusinessDetailDialog>()
                },
                new(){
                    Icon="/images/icons/report/menus/business_sdyytj.png",
                    Title="时段营业统计",
                    Desc="按小时、半小时或者餐段（早餐、午餐、晚餐等）汇总营业收入、订单数等营业数据",
                    OpenDialogFunc= ()=> OpenDialogFunc<TimeSpanBusinessStatisticsDialog>()
                },
                new(){
                    Icon="/images/icons/report/menus/business_qyzttj.png",
                    Title="区域桌台统计",
                    Desc="按区域、桌台汇总营业收入、订单数等营业数据",
                    OpenDialogFunc= ()=>OpenDialogFunc<FloorTableStatisticsDialog>()
                },
                new(){
                    Icon="/images/icons/report/menus/business_sryhmx.png",
                    Title="收入优惠明细",
                    Desc="按优惠方案统计优惠金额",
                    OpenDialogFunc= ()=>OpenDialogFunc<PromoStatisticsDialog>()
                },
                new(){
                    Icon="/images/icons/report/menus/business_ycskdd.png",
                    Title="异常收款订单",
                    Desc="自动检查是否存在退款失败、未结账、重复收款等异常订单，推荐每日营业结束时点击查看，避免对账错误"
                },



                ]);
            viewModelDic.Add("财务报表", [
                  new(){
                    // This tile also has no opener and takes the same notice path, while the next
                    // tile in the group opens a dialog.
                    Icon="/images/icons/report/menus/financial_zhsktj.png",
                    Title="综合收款统计",
                    Desc="统计门店所有业务的收入、以及每种收款渠道的收入金额",

                },
                  new(){
                    Icon="/images/icons/report/menus/financial_tgqdz.png",
                    Title="团购券对账",
                    Desc="统计门店核销的团购券数量、券收入，可用于与团购平台核对",
                      OpenDialogFunc= ()=>OpenDialogFunc<ThirdCouponReconciliationDialog>()
                },
                ]);
            // This group and the two after it use one shared icon path for every tile, so only
            // titles, descriptions and dialog types tell their tiles apart.
            viewModelDic.Add("菜品报表统计", [
                  new(){
                    Icon="/images/icons/report/menus/financial_tgqdz.png",
                    Title="菜品综合统计",
                    Desc="按菜品名称、菜品分类（例如查酒水销量）、部门、桌台区域等多种条件查询菜品销量；以及赠菜、退菜的数量和金额",
                    OpenDialogFunc= ()=> OpenDialogFunc<DishComprehensiveStatisticsDialog>()
                },
                  new(){
                    Icon="/images/icons/report/menus/financial_tgqdz.png",
                    Title="套餐统计表",
                    Desc="按套餐外壳、套餐+子菜明细统计套餐的销量数量、菜品收入等",
                    OpenDialogFunc= ()=>OpenDialogFunc<PackageStatisticsDialog>()
                },
                  new(){
                    Icon="/images/icons/report/menus/financial_tgqdz.png",
                    Title="退菜统计",
                    Desc="退菜数量、退菜金额",
                    OpenDialogFunc= ()=>OpenDialogFunc<ReturnDishStatisticsDialog>()
                },
                  new(){
                    Icon="/images/icons/report/menus/financial_tgqdz.png",
                    Title="赠菜统计",
                    Desc="统计手动赠菜、满赠活动产生的赠菜数量、赠菜金额",
                    OpenDialogFunc=()=>OpenDialogFunc<GiftDishStatisticsDialog>()
                },
                  new(){
                    Icon="/images/icons/report/menus/financial_tgqdz.png",
                    Title="规格销售统计",
                    Desc="按规格统计菜品的销量",
                    OpenDialogFunc=()=>OpenDialogFunc<SpecSaleStatisticsDialog>()
                },
                  new(){
                    Icon="/images/icons/report/menus/financial_tgqdz.png",
                    Title="部门菜品销售统计",
                    Desc="按部门统计菜品的销售明细(数量、金额等)",
                    OpenDialogFunc=()=>OpenDialogFunc<DepartmentSaleStatisticsDialog>()
                },
                  new(){
                    Icon="/images/icons/report/menus/financial_tgqdz.png",
                    Title="加料销售统计",
                    Desc="统计加料作为商品单独售卖以及关联商品售卖的销售明细(数量、金额等)",
                    OpenDialogFunc=()=>OpenDialogFunc<FeedingSaleStatisticsDialog>()
                },
                  new(){
                    Icon="/images/icons/report/menus/financial_tgqdz.png",
                    Title="菜品沽清统计",
                    Desc="菜品沽清操作的操作人、沽清数量、沽清方式等明细",
                    OpenDialogFunc=()=>OpenDialogFunc<DishSaleOutStatisticssDialog>()
                },
                ]);


            viewModelDic.Add("储值报表", [
                  new(){
                    Icon="/images/icons/report/menus/financial_tgqdz.png",
                    Title="储值余额汇总",
                    Desc="查询截止到结余日期的门店储值余额",
                    OpenDialogFunc=()=>OpenDialogFunc<MemRechargeBalanceSumarryDialog>()
                },
                  new(){
                    Icon="/images/icons/report/menus/financial_tgqdz.png",
                    Title="储值明细",
                    Desc="在当前门店交易的会员储值变动，用于储值明细查询与核对",
                    OpenDialogFunc=()=>OpenDialogFunc<MemRechargeDetailDialog>()
                },
                ]);

            viewModelDic.Add("经营报表", [
                  new(){
                    Icon="/images/icons/report/menus/financial_tgqdz.png",
                    Title="菜品敏感操作",
                    Desc="赠菜、退菜、菜品打折/减免的操作明细",
                    OpenDialogFunc=()=>OpenDialogFunc<DishExceptionDialog>()
                },
                  new(){
                    Icon="/images/icons/report/menus/financial_tgqdz.png",
                    Title="订单敏感操作稽核",
                    Desc="免单、反结账、作废、整单折扣/整单减免的操作明细",
                    OpenDialogFunc=()=>OpenDialogFunc<ConsumptionExceptionDialog>()
                },
                ]);
        }

        /// <summary>
        /// Data for one menu tile; as a nested class with no access modifier it is private, so only
        /// this page creates and reads it.
        /// </summary>
        class ViewModel
        {
            public string Icon { get; set; }

            public string Title { get; set; }

            public string Desc { get; set; }

            /// <summary>
            /// Null means the report has no dialog yet; when set, invoking it opens the dialog and
            /// yields the dialog's result.
            /// </summary>
            public Func<Task<DialogResult>> OpenDialogFunc { get; set; }
        }

        /// <summary>
        /// Click handler for a tile. The dialog result is awaited so the handler finishes only
        /// after the dialog's task completes, but the value is discarded and nothing on this page
        /// changes.
        /// </summary>
        private async Task OpenDialogClick(ViewModel viewModel)
        {
            // For example, a click on the last tile of the first group reaches this branch and
            // only gets the info message.
            if (viewModel.OpenDialogFunc == null)
            {
                await AlertDialog.ShowInfoMessage("报表开发中");
                return;
            }

            // The lambda chosen in InitData runs here, calling OpenDialogFunc with that tile's
            // dialog type.
            await viewModel.OpenDialogFunc.Invoke();
        }

        /// <summary>
        /// T must be a BaseDialog&lt;DialogResult&gt;, which matches the result type passed to
        /// ShowDialog. Each call builds a new option object, so settings are never shared between
        /// dialogs.
        /// </summary>
        private async Task<DialogResult> OpenDialogFunc<T>() where T : BaseDialog<DialogResult>
        {
            var option = new DialogCompOption();

            option.Title = "";
            option.FullScreen = true;
            option.ModalClass = "m-bs-fullscreen-modal";
            // An empty but non-null parameter map: every report dialog opens without component
            // parameters.
            option.ComponentParamters = new Dictionary<string, object>();

            // Passes the dialog result straight back to the tile's lambda and on to
            // OpenDialogClick.
            return await AlertDialog.ShowDialog<T, DialogResult>(option);
        }
    }
}
