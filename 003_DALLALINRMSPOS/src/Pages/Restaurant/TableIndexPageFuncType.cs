namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    /// <summary>
    /// 桌台页面左边功能类型
    /// </summary>
    public enum TableIndexPageFuncType
    {
        /// <summary>
        /// 加开
        /// </summary>
        OrderDish,

        /// <summary>
        /// 结账
        /// </summary>
        Checkout,

        /// <summary>
        /// 并台
        /// </summary>
        MergeOrder,

        /// <summary>
        /// 拼台
        /// </summary>
        TableShare,

        /// <summary>
        /// 打印预览
        /// </summary>
        PrintPreBill,

        /// <summary>
        /// 打印台头
        /// </summary>
        PrintTableBill,        

        /// <summary>
        /// 换台
        /// </summary>
        SwitTable
    }
}
