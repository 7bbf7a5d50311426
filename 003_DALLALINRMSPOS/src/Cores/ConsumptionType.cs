namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 点菜容器页类型（IOrderDishInteractive.ContainerPageType 的取值）：正餐点菜页 0，快餐点菜页 1；
    /// 大于 1 的页面不是点菜屏，不往副屏推送点菜（OrderDishInteractive.MemberFunc、.2 按此判断）
    /// </summary>
    public static class ConsumptionType
    {
        /// <summary>
        /// 桌台页
        /// </summary>
        public const int 桌台订单 = 2;
    }
}
