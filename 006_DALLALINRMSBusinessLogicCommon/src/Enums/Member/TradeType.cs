using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

/// <summary>
/// 会员卡交易类型（交易号前缀：交易号 = 类型值 + 门店代码 + 雪花Id）
/// </summary>
public enum TradeType
{
    /// <summary>
    /// 实体卡退卡
    /// </summary>
    [Description("退卡")]
    CardRefund = 201,
}
