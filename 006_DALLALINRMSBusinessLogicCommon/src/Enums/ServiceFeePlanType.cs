namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 服务费方案的收费方式（bm_service_fee_plan_published.service_fee_type，订单费用的 service_fee_type 同值，
/// 与 FeeCodeConstant 一样以整数比较）
/// </summary>
public static class ServiceFeePlanType
{
    /// <summary>
    /// 按固定金额收取
    /// </summary>
    public const int Fixed = 1;

    /// <summary>
    /// 按消费比例收取（同 FeeCodeConstant.ServiceFeePercentageFeeCode）
    /// </summary>
    public const int Percentage = FeeCodeConstant.ServiceFeePercentageFeeCode;

    /// <summary>
    /// 按时长计时收取
    /// </summary>
    public const int Time = 3;

    /// <summary>
    /// 同 Time
    /// </summary>
    public const int TimeFee = Time;

    /// <summary>
    /// 同 Time
    /// </summary>
    public const int ByTimeMinutes = Time;

    /// <summary>
    /// 同 Time
    /// </summary>
    public const int 分钟服务费 = Time;
}
