namespace DALLALIN.RMS.POS.Pages.Components
{
    /// <summary>
    /// Picks whether a quantity is shown as a multiplier or as a count of items.
    /// </summary>
    public enum DisplayNumType
    {
        /// <summary>
        /// 倍数
        /// </summary>
        MultipleNum,

        /// <summary>
        /// 份数  菜品数量
        /// </summary>
        ItemNum

    }
}
