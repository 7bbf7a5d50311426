using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    public partial class OrderDishPage
    {
        /// <summary>
        /// 刷新固定的做法/加料容器：正餐点菜页没有固定容器（IsFixedCookingContainter 恒为 false），
        /// 做法/加料通过弹窗选择，这里不需要刷新
        /// </summary>
        public Task RefreshFixedCookingContainer(ShowOrderItemVModel item) => Task.CompletedTask;
    }
}
