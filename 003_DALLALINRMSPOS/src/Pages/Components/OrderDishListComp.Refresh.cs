namespace DALLALIN.RMS.POS.Pages.Components
{
    public partial class OrderDishListComp
    {
        /// <summary>
        /// 刷新：用当前 OrderLogic 重建菜品列表（ResetAllOrderData 会按 Id 保留原选中项）
        /// </summary>
        public Task Refresh()
        {
            return ResetAllOrderData(OrderLogic);
        }
    }
}
