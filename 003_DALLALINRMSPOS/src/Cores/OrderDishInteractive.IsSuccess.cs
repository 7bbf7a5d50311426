namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 操作成功标记（原在不参与编译的分部文件 OrderDishInteractive.DepositRefundAndManualDiscount.cs 中，其他分部文件都用到）
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    /// <summary>
    /// Set after an operation has been carried out (payment, discount, refund ...).
    /// </summary>
    private bool isSuccess;
}
