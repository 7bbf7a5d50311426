namespace DALLALIN.RMS.POS.Pages.Components
{
    /// <summary>
    /// Tells a shared component which page hosts it, so it can adjust its behaviour per container.
    /// </summary>
    public enum ParentContainerType
    {
        /// <summary>
        /// 点菜
        /// </summary>
        StandartOrderDish,
        /// <summary>
        /// 快餐下单
        /// </summary>
        SnackOrderDish,
        /// <summary>
        /// 沽清管理
        /// </summary>
        Saleout,
        /// <summary>
        /// 其他页面
        /// </summary>
        Other,
        /// <summary>
        /// 未指定宿主
        /// </summary>
        None,
        /// <summary>
        /// 点菜（同 StandartOrderDish，部分组件以此名判断）
        /// </summary>
        DishOrderDish = StandartOrderDish
    }
}
