namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 划菜参数
/// </summary>
public class CrossItemParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 要划的菜品键（菜品组标识、条目标识或条目Id）
    /// </summary>
    public List<string> ItemUniKeys { get; set; } = new List<string>();
}
