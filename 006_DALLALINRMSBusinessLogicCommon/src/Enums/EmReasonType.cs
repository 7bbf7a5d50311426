using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 原因/备注类型（BiReasonInfo.ReasonType，值同 ReasonTypeEnum）
/// </summary>
public enum EmReasonType
{
    /// <summary>
    /// 单品备注：门店设置中的常用单品通知
    /// </summary>
    [Description("单品备注")]
    item_remark = (int)ReasonTypeEnum.CustomNoticeOrderFood,
}
