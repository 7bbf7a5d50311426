using DALLALIN.RMS.POS.Cores.Models;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 返回点餐界面、清空购物车（原在不参与编译的分部文件 OrderDishInteractive.OrderingCommon.cs 中，主文件和点餐页调用）
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 点餐公共处理

    /// <summary>
    /// 清空当前页面所有选中餐厅项目，切换为普通模式
    /// </summary>
    /// <returns></returns>
    public async Task ClearAllShopCartItemItems()
    {
        await ExecuteOpeation(new() { EventType = OrderOpeationEventType.ClearAllShopCartItem });
    }

    /// <summary>
    /// 关闭上一个弹窗，返回点餐界面
    /// </summary>
    /// <returns>是否关闭了弹窗</returns>
    public async Task<bool> BackToOrder()
    {
        // Returns false when no dialog is registered. The delegate is cleared after one use,
        // so a second call does nothing until a new dialog is registered.
        if (CloseLastDialogFunc == null)
        {
            return false;
        }
        await CloseLastDialogFunc.Invoke();
        CloseLastDialogFunc = null;
        // A short pause after closing gives the closed dialog time before the caller
        // continues.
        await Task.Delay(100);
        return true;
    }

    #endregion
}
