namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 单品厨房通知参数
/// </summary>
public class PrintItemKitNoticeParamVModel
{
    /// <summary>
    /// 通知内容
    /// </summary>
    public string Remark { get; set; }
}
