namespace DALLALIN.RMS.Models.ViewModels.DaySettlement
{
    /// <summary>
    /// 菜品统计数据
    /// </summary>
    public class DaySettlementDishStatisticsViewModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        public required string Name { get; set; }

        /// <summary>
        /// 销售份数
        /// </summary>
        public decimal SaleNum { get; set; }

        /// <summary>
        /// 销售金额
        /// </summary>
        public decimal SaleAmount { get; set; }

        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal SaleIncome { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PromoAmount { get; set; }
    }
}
