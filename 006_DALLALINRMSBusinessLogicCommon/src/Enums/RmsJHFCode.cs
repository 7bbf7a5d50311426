using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 聚合付交易号前缀（交易号 = 前缀 + 门店代码 + 雪花Id）
/// </summary>
public enum RmsJHFCode
{
    /// <summary>
    /// 平台交易（会员购买权益卡等在平台发起的聚合付支付）
    /// </summary>
    [Description("平台")]
    Platform = 300,
}
