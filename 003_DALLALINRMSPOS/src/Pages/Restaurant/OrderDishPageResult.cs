namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    /// <summary>
    /// 正餐点菜页的关闭结果
    /// </summary>
    public class OrderDishPageResult
    {
        /// <summary>
        /// 1：拼桌后关闭，ResultData 为拼桌操作的回调结果
        /// </summary>
        public int Type { get; set; }
        public string ResultData { get; set; }
    }
}
