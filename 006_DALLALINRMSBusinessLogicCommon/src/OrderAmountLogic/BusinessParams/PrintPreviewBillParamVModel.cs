namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 打印预览结算单参数
/// </summary>
public class PrintPreviewBillParamVModel : OrderOperateParamVModel
{
}
