namespace DALLALIN.RMS.Models.ViewModels.DaySettlement
{
    /// <summary>
    /// 退菜汇总统计
    /// </summary>
    public class DaySettlementDishReturnSummaryViewModel
    {
        /// <summary>
        /// 菜品名称
        /// </summary>
        public required string DishName { get; set; }

        /// <summary>
        /// 退菜数量
        /// </summary>
        public decimal ReturnNum { get; set; }

        /// <summary>
        /// 退菜金额
        /// </summary>
        public decimal ReturnAmount { get; set; }
    }
}
