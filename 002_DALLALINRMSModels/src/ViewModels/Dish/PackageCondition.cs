namespace DALLALIN.RMS.Models.ViewModels.Dish
{
    /// <summary>
    /// 套餐条件实体
    /// </summary>
    
    public class PackageCondition : BaseDishCondition
    {
        /// <summary>
        /// 套餐构造方法
        /// </summary>
        public PackageCondition()
        {
        }
    }
}
