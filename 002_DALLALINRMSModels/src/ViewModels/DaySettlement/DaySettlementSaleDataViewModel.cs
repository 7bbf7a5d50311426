using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.DaySettlement
{
    /// <summary>
    /// 销售数据
    /// </summary>
    public class DaySettlementSaleDataViewModel
    {
        /// <summary>
        /// 菜品大类统计数据列表
        /// </summary>
        public List<DaySettlementDishStatisticsViewModel> DishBigTypeSummary { get; set; } = new List<DaySettlementDishStatisticsViewModel>();
        /// <summary>
        /// 菜品品类统计数据列表
        /// </summary>
        public List<DaySettlementDishStatisticsViewModel> DishTypeSummary { get; set; } = new List<DaySettlementDishStatisticsViewModel>();
        /// <summary>
        /// 菜品出品部门统计数据列表
        /// </summary>
        public List<DaySettlementDishStatisticsViewModel> DepartmentSummary { get; set; } = new List<DaySettlementDishStatisticsViewModel>();
        /// <summary>
        /// 菜品汇总统计数据列表
        /// </summary>
        public List<DaySettlementDishStatisticsViewModel> DishSummary { get; set; } = new List<DaySettlementDishStatisticsViewModel>();
        /// <summary>
        /// 规格汇总统计数据列表
        /// </summary>
        public List<DaySettlementDishStatisticsViewModel> DishSpecSummary { get; set; } = new List<DaySettlementDishStatisticsViewModel>();
        /// <summary>
        /// 退菜汇总统计
        /// </summary>
        public List<DaySettlementDishReturnSummaryViewModel> DishReturnSummary { get; set; } = new List<DaySettlementDishReturnSummaryViewModel>();

        /// <summary>
        /// 赠送汇总统计
        /// </summary>
        public List<DaySettlementDishGiveSummaryViewModel> DishGiveSummary { get; set; } = new List<DaySettlementDishGiveSummaryViewModel>();
    }
}
