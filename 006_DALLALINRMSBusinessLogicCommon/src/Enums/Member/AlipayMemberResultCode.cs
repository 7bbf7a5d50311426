namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

/// <summary>
/// 付款码查询会员的结果状态
/// </summary>
public enum AlipayMemberResultCode
{
    /// <summary>
    /// 查询成功（已找到会员卡）
    /// </summary>
    Success = 2,
}
