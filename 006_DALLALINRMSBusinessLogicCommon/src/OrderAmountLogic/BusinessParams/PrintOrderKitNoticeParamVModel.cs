namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 整单厨房通知参数
/// </summary>
public class PrintOrderKitNoticeParamVModel
{
    /// <summary>
    /// 通知内容
    /// </summary>
    public string Remark { get; set; }
}
