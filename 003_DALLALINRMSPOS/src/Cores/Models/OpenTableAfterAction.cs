namespace DALLALIN.RMS.POS.Cores.Models
{
    /// <summary>
    /// 开台后需要执行的操作
    /// </summary>
    public enum OpenTableAfterAction
    {
        /// <summary>
        /// 无
        /// </summary>
        None,

        /// <summary>
        /// 开台后，跳转到加菜界面
        /// </summary>
        ToOrderItem,

        /// <summary>
        /// 开台后，跳转到订金页面
        /// </summary>
        ToOrderItemAndDeposit,

        /// <summary>
        /// 开台后，如果是团购订单，跳转到核销页面
        /// </summary>
        ToOrderItemAndCheckGroupCoupon
    }
}
