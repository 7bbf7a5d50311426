namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 服务费金额的来源（订单费用 IsChangedAmount，以整数比较）
/// </summary>
public static class OauthServiceChargeType
{
    /// <summary>
    /// 按方案自动计算（未手动改过金额）
    /// </summary>
    public const int Auto = 0;

    /// <summary>
    /// 手动修改过金额
    /// </summary>
    public const int Manual = 1;
}
