using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels.Handover
{
    /// <summary>
    /// 营业额统计
    /// </summary>
    public class HandoverSaleDataViewModel
    {
        /// <summary>
        /// 点菜统计(菜品大分类)
        /// </summary>
        public List<HandoverDishStatisticsViewModel> DishBigTypeSummary { get; set; } = new();

        /// <summary>
        /// 点菜统计(菜品分类)
        /// </summary>
        public List<HandoverDishStatisticsViewModel> DishTypeSummary { get; set; } = new();

        /// <summary>
        /// 点菜统计+工作点
        /// </summary>
        public List<HandoverDishStatisticsViewModel> DepartmentSummary { get; set; } = new();

        /// <summary>
        /// 菜品单项统计
        /// </summary>
        public List<HandoverDishStatisticsViewModel> DishSummary { get; set; } = new();

        /// <summary>
        /// 菜品规格统计
        /// </summary>
        public List<HandoverDishStatisticsViewModel> DishSpecSummary { get; set; } = new();

        /// <summary>
        /// 菜品退菜统计
        /// </summary>
        public List<HandoverDishReturnSummaryViewModel> DishReturnSummary { get; set; } = new();

        /// <summary>
        /// 赠菜统计
        /// </summary>
        public List<HandoverDishGiveSummaryViewModel> DishGiveSummary { get; set; } = new();
    }

    /// <summary>
    /// One statistics row, shared by the summaries grouped by big dish type, dish type, department,
    /// dish and spec. Name holds whichever grouping key applies to the list the row sits in.
    /// </summary>
    public class HandoverDishStatisticsViewModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 销售份数
        /// </summary>
        public decimal SaleNum { get; set; }

        /// <summary>
        /// 销售总额
        /// </summary>
        public decimal SaleAmount { get; set; }

        /// <summary>
        /// 销售实收
        /// </summary>
        public decimal SaleIncome { get; set; }

        /// <summary>
        /// 促销优惠金额
        /// </summary>
        public decimal PromoAmount { get; set; }
    }

    /// <summary>
    /// Row of the gifted-dish summary. DishId keys the row, and DishName is carried for display.
    /// </summary>
    public class HandoverDishGiveSummaryViewModel
    {
        public long DishId { get; set; }

        public string DishName { get; set; }

        /// <summary>
        /// 赠菜数量
        /// </summary>
        public decimal GiveNum { get; set; }

        /// <summary>
        /// 赠菜金额
        /// </summary>
        public decimal GiveAmount { get; set; }
    }

    /// <summary>
    /// Row of the returned-dish summary. It is keyed only by name, so two dishes with the same name
    /// cannot be told apart here.
    /// </summary>
    public class HandoverDishReturnSummaryViewModel
    {
        public string DishName { get; set; }

        /// <summary>
        /// 退菜数量
        /// </summary>
        public decimal ReturnNum { get; set; }

        /// <summary>
        /// 退菜金额
        /// </summary>
        public decimal ReturnAmount { get; set; }
    }

    /// <summary>
    /// Daily takeout totals per platform source. Example from the stated formulas: dish 100,
    /// delivery 10, commission 15 gives TotalAmount 95. With merchant activity 8 and platform
    /// activity 5, MerchantIncomeAmount is 92.
    /// </summary>
    public class HandoverThirdTakeoutOrderViewModel
    {
        /// <summary>
        /// 交易时间
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 订单来源
        /// </summary>
        public OrderSourceType OrderSource { get; set; }

        /// <summary>
        /// 笔数
        /// </summary>
        public int OrderCount { get; set; }
        
        /// <summary>
        /// 菜品金额
        /// </summary>
        public decimal DishAmount { get; set; }

        /// <summary>
        /// 平台佣金
        /// </summary>
        public decimal PlatformCommissionAmount { get; set; }

        /// <summary>
        /// 配送费
        /// </summary>
        public decimal DeliveryFeeAmount { get; set; }

        /// <summary>
        /// 商家活动支出
        /// </summary>
        public decimal MerchantActivityPromoAmount { get; set; }

        /// <summary>
        /// 平台活动支出
        /// </summary>
        public decimal PlatformActivityPromoAmount { get; set; }

        /// <summary>
        /// 应结金额 = 菜品价格 + 配送费 - 平台佣金
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// 商家结算收入 = 菜品价格 + 配送费 - 平台佣金 - 商家活动支出+平台活动支出
        /// </summary>
        public decimal MerchantIncomeAmount { get; set; }

        /// <summary>
        /// 商家其他活动支出
        /// </summary>
        public decimal MerchantOtherPromoAmount { get; set; }

        /// <summary>
        /// 总优惠
        /// </summary>
        public decimal TotalPromoAmount { get; set; }

        /// <summary>
        /// 配送费
        /// </summary>
        public decimal MerchantDeliveryPromoAmount { get; set; }
    }
}
