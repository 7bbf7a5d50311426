namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 预结（或撤销预结）参数
/// </summary>
public class OrderPreSettleParam : OrderOperateParamVModel
{
}
