namespace DALLALIN.RMS.Models.ResponseModel.Report;

/// <summary>
/// 营业报表-销售总计表-菜品销售报表
/// </summary>
public class BusinessDishSaleReportResponseModel
{
    /// <summary>
    /// 菜品销售总计
    /// </summary>
    public BusinessDishSummaryResponseModel DishSummary { get; set; } = new BusinessDishSummaryResponseModel();

    /// <summary>
    /// 菜品销售指标统计
    /// </summary>
    public List<BusinessDishSummaryMetricsResponseModel> DishSummaryMetrics { get; set; } = new();


    /// <summary>
    /// 菜品销售排名列表
    /// </summary>
    public List<BusinessDishRankingResponseModel> DishRankingList { get; set; } = new();
}

/// <summary>
/// 营业报表-销售总计表-菜品销售报表
/// </summary>
public class BusinessDishSummaryMetricsResponseModel
{
    /// <summary>
    /// 查询方式名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 查询总金额
    /// </summary>
    public string Amount { get; set; }

    /// <summary>
    /// 子表头
    /// </summary>
    public List<BusinessDishSummaryMetricsResponseModel> Children { get; set; } = new();
}

/// <summary>
/// 营业报表-菜品销售报表-菜品销售统计
/// </summary>
public class BusinessDishSummaryResponseModel
{
    /// <summary>
    /// 销售总计-数量
    /// </summary>
    public decimal SaleCount { get; set; }

    /// <summary>
    /// 销售总计-净额
    /// </summary>
    public decimal SaleIncomeAmount { get; set; }

    /// <summary>
    /// 销售总计-折扣
    /// </summary>
    public decimal PromoAmount { get; set; }

    /// <summary>
    /// 销售总计-原价
    /// </summary>
    public decimal OriginAmount { get; set; }

    /// <summary>
    /// 退菜总计-数量
    /// </summary>
    public decimal ReturnCount { get; set; }

    /// <summary>
    /// 退菜总计-金额
    /// </summary>
    public decimal ReturnAmount { get; set; }

    /// <summary>
    /// 赠菜总计-数量
    /// </summary>
    public decimal GiftCount { get; set; }

    /// <summary>
    /// 赠菜总计-金额
    /// </summary>
    public decimal GiftAmount { get; set; }
}

/// <summary>
/// 营业报表-菜品销售报表-菜品排名
/// </summary>
public class BusinessDishRankingResponseModel
{
    /// <summary>
    /// 菜品名称
    /// </summary>
    public string DishName { get; set; }

    /// <summary>
    /// 销售量
    /// </summary>
    public decimal SaleCount { get; set; }

    /// <summary>
    /// 销售优惠
    /// </summary>
    public decimal SalePromoAmount { get; set; }

    /// <summary>
    /// 销售原价
    /// </summary>
    public decimal SaleOriginAmount { get; set; }

    /// <summary>
    /// 销售净额
    /// </summary>
    public decimal SaleIncomeAmount { get; set; }

    /// <summary>
    /// 退菜数量
    /// </summary>
    public decimal ReturnCount { get; set; }

    /// <summary>
    /// 退菜金额
    /// </summary>
    public decimal ReturnOriginAmount { get; set; }

    /// <summary>
    /// 赠菜数量
    /// </summary>
    public decimal GiftCount { get; set; }

    /// <summary>
    /// 赠菜金额
    /// </summary>
    public decimal GiftOriginAmount { get; set; }

    /// <summary>
    /// 菜品类别
    /// </summary>
    public string CategoryName { get; set; }

    /// <summary>
    /// 菜品子类别
    /// </summary>
    public string? SubCategoryName { get; set; }

    /// <summary>
    /// 成套菜标识
    /// </summary>
    public int PackageFlag { get; set; }

    /// <summary>
    /// 退菜率
    /// </summary>
    public string ReturnRatio { get; set; }

    /// <summary>
    /// 赠菜率
    /// </summary>
    public string GiftRatio { get; set; }
}
