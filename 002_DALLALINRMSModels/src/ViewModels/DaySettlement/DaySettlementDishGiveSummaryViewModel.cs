namespace DALLALIN.RMS.Models.ViewModels.DaySettlement
{
    /// <summary>
    /// 赠送汇总统计
    /// </summary>
    public class DaySettlementDishGiveSummaryViewModel
    {
        /// <summary>
        /// 菜品ID
        /// </summary>
        public long DishId { get; set; }
        /// <summary>
        /// 菜品名称
        /// </summary>
        public required string DishName { get; set; }

        /// <summary>
        /// 赠送数量
        /// </summary>
        public decimal GiveNum { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal GiveAmount { get; set; }
    }
}
