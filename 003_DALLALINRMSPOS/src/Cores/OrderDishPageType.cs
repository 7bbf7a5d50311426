namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 正餐点菜页的页面类型（OrderDishInteractive.PageType 的取值）
    /// </summary>
    public static class OrderDishPageType
    {
        /// <summary>
        /// 点菜（购物车）页
        /// </summary>
        public const int OrderDishPage = 1;

        /// <summary>
        /// 结账页
        /// </summary>
        public const int SettlePage = 2;
    }

    /// <summary>
    /// 快餐点菜页的页面类型（OrderDishInteractive.PageType 的取值）
    /// </summary>
    public enum SnackOrderDishPageType
    {
        /// <summary>
        /// 点菜
        /// </summary>
        OrderDish = 1,

        /// <summary>
        /// 结账
        /// </summary>
        Settle = 2
    }
}
