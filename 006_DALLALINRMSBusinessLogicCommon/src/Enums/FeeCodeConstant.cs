namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 费用项编码（OrderFeeData.FeeItemCode：服务费为其服务费方式 service_fee_type，其它费用为 0）
/// </summary>
public static class FeeCodeConstant
{
    /// <summary>
    /// 按消费比例收取的服务费：结账前置为“临时计算”计时状态，按结账时金额计算
    /// </summary>
    public const int ServiceFeePercentageFeeCode = 2;
}
