namespace DALLALIN.RMS.Models.ResponseModel.Report;

/// <summary>
/// 营业报表-销售总计表
/// </summary>
public class BusinessSummaryReportResponseModel
{
    /// <summary>
    /// 营业收入统计
    /// </summary>
    public BusinessSummaryIncomeResponseModel BusinessSummary { get; set; } = new BusinessSummaryIncomeResponseModel();

    /// <summary>
    /// 订单指标类型
    /// </summary> 
    public List<BusinessMetricsTypeResponseModel> MetricsTypes { get; set; } = new List<BusinessMetricsTypeResponseModel>();

    /// <summary>
    /// 用餐时段统计
    /// </summary>
    public List<BusinessStatisticsResponseModel> TimeSpanStatistics { get; set; } = new List<BusinessStatisticsResponseModel>();

    /// <summary>
    /// 餐厅区域统计
    /// </summary>
    public List<BusinessStatisticsResponseModel> FloorStatistics { get; set; } = new List<BusinessStatisticsResponseModel>();

    /// <summary>
    /// 订单类型统计
    /// </summary>
    public List<BusinessStatisticsResponseModel> OrderTypeStatistics { get; set; } = new List<BusinessStatisticsResponseModel>();

    /// <summary>
    /// 订单来源统计
    /// </summary>
    public List<BusinessStatisticsResponseModel> OrderSourceStatistics { get; set; } = new List<BusinessStatisticsResponseModel>();

    /// <summary>
    /// 消费异常统计
    /// </summary>
    public List<BusinessExceptionResponseModel> BusinessExceptions { get; set; } = new List<BusinessExceptionResponseModel>();

    /// <summary>
    /// 优惠统计
    /// </summary>
    public BusinessPromoResponseModel BusinessPromo { get; set; } = new BusinessPromoResponseModel();

    /// <summary>
    /// 会员储值统计
    /// </summary>
    public BusinessMemberRechargeResponseModel MemberRecharge { get; set; } = new BusinessMemberRechargeResponseModel();
    
    /// <summary>
    /// 定金订单统计
    /// </summary>
    public BusinessDepositResponseModel BusinessDeposit { get; set; } = new BusinessDepositResponseModel();
    
    /// <summary>
    /// 挂账订单统计
    /// </summary>
    public BusinessCreditResponseModel BusinessCredit { get; set; } = new BusinessCreditResponseModel();

    /// <summary>
    /// 礼品卡统计
    /// </summary>
    public BusinessGifCardResponseModel BusinessGifCard { get; set; } = new BusinessGifCardResponseModel();

    /// <summary>
    /// 会员余额变动统计
    /// </summary>
    public List<MemberBalanceChangeRecordTypeResponseModel> MemberBalanceChangeTypeList { get; set; } =
        new List<MemberBalanceChangeRecordTypeResponseModel>();
}
