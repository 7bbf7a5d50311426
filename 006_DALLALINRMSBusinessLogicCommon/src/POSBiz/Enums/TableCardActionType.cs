namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;

/// <summary>
/// 桌台卡片（拼桌选择）上的操作，与 SelectTableShareOrderDialogResult.ActionType 的整数比较
/// </summary>
public static class TableCardActionType
{
    /// <summary>
    /// 单击桌台
    /// </summary>
    public const int Table = 1;

    /// <summary>
    /// 打印账单
    /// </summary>
    public const int OrderPrintBill = 2;

    /// <summary>
    /// 打印预结单
    /// </summary>
    public const int OrderPrintPreSettleBill = 3;

    /// <summary>
    /// 转台
    /// </summary>
    public const int OrderSwitchTable = 4;

    /// <summary>
    /// 并单
    /// </summary>
    public const int OrderMergeTable = 5;

    /// <summary>
    /// 拼桌
    /// </summary>
    public const int OrderTableShare = 6;

    /// <summary>
    /// 长按（双击）桌台
    /// </summary>
    public const int TableLongPress = 101;
}
