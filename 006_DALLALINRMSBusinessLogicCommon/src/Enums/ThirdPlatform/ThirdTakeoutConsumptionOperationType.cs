using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

/// <summary>
/// 外卖订单操作对本地消费单的处理（值同 ThirdTakeoutOperationType）
/// </summary>
public enum ThirdTakeoutConsumptionOperationType
{
    /// <summary>
    /// 接单：关联本地消费单
    /// </summary>
    [Description("接单")]
    接单 = ThirdTakeoutOperationType.接单,
}
