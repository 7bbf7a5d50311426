using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.DaySettlement;
using DALLALIN.RMS.Models.ViewModels.Handover;
using SqlSugar;

namespace DALLALIN.RMS.Business.Services.Handover
{
    public partial class HandoverService
    {
        #region 菜品统计（交班与日结共用）

        /// <summary>
        /// 已结账单的菜品记录：按菜品、规格、大类、小类、出品部门合并；未退的计销售（其中赠送的另计赠菜），已退的计退菜（退菜金额按单价，已退的菜品金额为 0）
        /// </summary>
        internal static async Task<List<DaySettlementDishRecord>> LoadDishRecordsAsync(ISqlSugarClient db, List<long> consumptionIds)
        {
            if (consumptionIds.Count == 0)
            {
                return new List<DaySettlementDishRecord>();
            }
            var dishType = (int)OrderDishItemType.Dish;
            var dishes = await db.Queryable<PosOrderDishInfo>()
                .Where(t => consumptionIds.Contains(t.ConsumptionId) && t.StatusCode == 1 && t.IsTest == 0 && t.ItemType == dishType)
                .ToListAsync();
            return dishes
                .GroupBy(t => new { t.ItemName, t.SpecName, t.BigItemTypeName, t.ItemTypeName, t.DepartmentName, t.PackageFlag })
                .Select(g =>
                {
                    var sold = g.Where(t => t.IsReturn == 0).ToList();
                    var returned = g.Where(t => t.IsReturn != 0).ToList();
                    var given = sold.Where(t => t.FreeType != 0).ToList();
                    return new DaySettlementDishRecord
                    {
                        DishName = g.Key.ItemName,
                        SpecName = g.Key.SpecName,
                        BigDishTypeName = g.Key.BigItemTypeName,
                        DishTypeName = g.Key.ItemTypeName,
                        DepartmentName = g.Key.DepartmentName,
                        PackageFlag = g.Key.PackageFlag,
                        DishCount = sold.Sum(t => t.ItemNum),
                        OriginAmount = sold.Sum(t => t.ItemOriginAmount),
                        PromoAmount = sold.Sum(t => t.ItemTotalPromoAmount),
                        IncomeAmount = sold.Sum(t => t.ItemActualAmount - t.ItemPayPromoAmount),
                        ReturnCount = returned.Sum(t => t.ItemNum),
                        ReturnAmount = returned.Sum(t => t.ItemOriginPrice * t.ItemNum),
                        GiftCount = given.Sum(t => t.ItemNum),
                        GiftAmount = given.Sum(t => t.ItemOriginAmount)
                    };
                })
                .ToList();
        }

        /// <summary>
        /// 菜品统计：按大类、小类、出品部门、菜品、菜品+规格汇总销售，及退菜、赠菜
        /// </summary>
        internal static HandoverSaleDataViewModel GetSaleData(List<DaySettlementDishRecord> records)
        {
            var sold = (records ?? new List<DaySettlementDishRecord>()).Where(t => t.DishCount > 0).ToList();
            List<HandoverDishStatisticsViewModel> Summary(Func<DaySettlementDishRecord, string> name) => sold
                .GroupBy(t => name(t).IsNullOrWhiteSpace() ? "未分类" : name(t))
                .Select(g => new HandoverDishStatisticsViewModel
                {
                    Name = g.Key,
                    SaleNum = g.Sum(t => t.DishCount),
                    SaleAmount = g.Sum(t => t.OriginAmount),
                    PromoAmount = g.Sum(t => t.PromoAmount),
                    SaleIncome = g.Sum(t => t.IncomeAmount)
                })
                .OrderByDescending(t => t.SaleAmount)
                .ToList();
            return new HandoverSaleDataViewModel
            {
                DishBigTypeSummary = Summary(t => t.BigDishTypeName),
                DishTypeSummary = Summary(t => t.DishTypeName),
                DepartmentSummary = Summary(t => t.DepartmentName),
                DishSummary = Summary(t => t.DishName),
                DishSpecSummary = Summary(t => t.SpecName.IsNullOrWhiteSpace() ? t.DishName : $"{t.DishName}({t.SpecName})"),
                DishReturnSummary = (records ?? new List<DaySettlementDishRecord>()).Where(t => t.ReturnCount > 0).GroupBy(t => t.DishName)
                    .Select(g => new HandoverDishReturnSummaryViewModel { DishName = g.Key, ReturnNum = g.Sum(t => t.ReturnCount), ReturnAmount = g.Sum(t => t.ReturnAmount) })
                    .ToList(),
                DishGiveSummary = sold.Where(t => t.GiftCount > 0).GroupBy(t => t.DishName)
                    .Select(g => new HandoverDishGiveSummaryViewModel { DishName = g.Key, GiveNum = g.Sum(t => t.GiftCount), GiveAmount = g.Sum(t => t.GiftAmount) })
                    .ToList()
            };
        }

        #endregion
    }
}
