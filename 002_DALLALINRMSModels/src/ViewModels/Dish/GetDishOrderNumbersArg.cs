namespace DALLALIN.RMS.Models.ViewModels.Dish
{
    /// <summary>
    /// 获取菜品订单数量参数
    /// </summary>
    public class GetDishOrderNumbersArg
    {
        /// <summary>
        /// 区域ID/桌台ID
        /// </summary>
        public long ItemId { get; set; }

        /// <summary>
        /// 查询类型 (0-区域,1-桌台)
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 菜品ID集合
        /// </summary>
        public HashSet<long> DishIds { get; set; }
    }
}
