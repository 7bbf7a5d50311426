namespace DALLALIN.RMS.POS.Pages.Components
{
    /// <summary>
    /// 点击菜品分类（大类/小类/展示方案）的事件参数
    /// </summary>
    public class DishTypeClickArg
    {
        /// <summary>
        /// 选中的大类ID（促销分类为 LocalData.DEFAULT_PROMO_CATEGORY_ID）
        /// </summary>
        public long BigDishTypeId { get; set; }

        /// <summary>
        /// 选中的小类ID
        /// </summary>
        public long SmallDishTypeId { get; set; }

        /// <summary>
        /// 是否按菜品展示方案显示
        /// </summary>
        public bool IsShowPlan { get; set; }

        /// <summary>
        /// 是否为促销活动分类
        /// </summary>
        public bool IsActivity { get; set; }
    }
}
