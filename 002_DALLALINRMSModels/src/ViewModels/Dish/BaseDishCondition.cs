
namespace DALLALIN.RMS.Models.ViewModels.Dish
{
    /// <summary>
    /// 菜品条件之基类
    /// </summary>

    public class BaseDishCondition
    {
        /// <summary>
        /// 菜品ID
        /// </summary>
        public long DishId { get; set; }

        /// <summary>
        /// 关键字
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 实体关键字段类型
        /// </summary>
        public Models.Enums.Dish.DishKeyType KeyType { get; set; }
    }
}
