namespace DALLALIN.RMS.Models.ResponseModel.Report;

/// <summary>
/// 营业报表-销售总计表-会员相关 
/// </summary>
public class BusinessMemberReportData
{
    /// <summary>
    ///  会员总计
    /// </summary>
    public BusinessMemberSummary MemberSummary { get; set; } = new BusinessMemberSummary();

    /// <summary>
    /// 会员数量
    /// </summary>
    public BusinessMemberCount MemberCount { get; set; } = new BusinessMemberCount();
    /// <summary>
    /// 会员充值
    /// </summary>
    public BusinessMemberRecharge MemberRecharge { get; set; } = new BusinessMemberRecharge();
    /// <summary>
    /// 会员余额统计
    /// </summary>
    public BusinessMemberRecharge MemberBalance { get; set; } = new BusinessMemberRecharge();
    /// <summary>
    /// 会员消费统计
    /// </summary>
    public BusinessMemberRecharge MemberConsumption { get; set; } = new BusinessMemberRecharge();
}

/// <summary>
/// Member totals for the reporting period. Check the data source for what RechargeBalance and
/// RechargeAmount hold rather than relying on their names.
/// </summary>
public class BusinessMemberSummary
{
    
    /// <summary>
    /// 会员总计-人数 
    /// </summary>
    public int MemberCount { get; set; }

    /// <summary>
    /// 会员总计-充值
    /// </summary>
    public decimal RechargeBalance { get; set; }

    /// <summary>
    /// 会员总计-余额
    /// </summary>
    public decimal RechargeAmount { get; set; }

    /// <summary>
    /// 会员总计-消费
    /// </summary>
    public decimal ConsumptionAmount { get; set; }
}

/// <summary>
/// Member headcounts. The New* counts cover only members added in the period, while the Total and
/// Recharge counts cover all members.
/// </summary>
public class BusinessMemberCount
{
    /// <summary>
    /// 会员数量-总会员数
    /// </summary>
    public int TotalMemberCount { get; set; }

    /// <summary>
    /// 会员数量-充值会员数
    /// </summary>
    public int RechargeMemberCount { get; set; }

    /// <summary>
    /// 会员数量-新增总人数
    /// </summary>
    public int NewTotalMemberCount { get; set; }

    /// <summary>
    /// 会员数量-新增充值人数
    /// </summary>
    public int NewRechargeMemberCount { get; set; }
}

/// <summary>
/// Split of one balance figure. It is reused by BusinessMemberReportData for recharge, balance and
/// consumption, so one change here affects all three sections.
/// </summary>
public class BusinessMemberRecharge
{
    /// <summary>
    /// 赠送金额
    /// </summary>
    public decimal GiveAmount { get; set; }

    /// <summary>
    /// 充值金额
    /// </summary>
    public decimal RechargeAmount { get; set; }

    /// <summary>
    /// 本金金额
    /// </summary>
    public decimal SelfAmount { get; set; }
}
