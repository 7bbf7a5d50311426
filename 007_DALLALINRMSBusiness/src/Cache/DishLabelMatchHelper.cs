/*
 * Exposes the cached label categories for the ordering page and looks up the dish IDs under one
 * label, reading both from DataCache.Instance.OrderLabelDishTypes.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Business.BaseDataCache
{
    /// <summary>
    /// 菜品标签匹配：点菜页按标签列出的特殊分类
    /// </summary>
    public static class DishLabelMatchHelper
    {
        /// <summary>
        /// 标签分类（每个标签一个分类，带标签下的菜品），按排序码
        /// </summary>
        public static List<DishShowTypeVModel> GetOrderLabelDishTypes()
        {
            return DataCache.Instance.OrderLabelDishTypes;
        }

        /// <summary>
        /// 标签下的菜品ID，标签不存在时为空集合
        /// </summary>
        public static HashSet<long> GetLabelDishIds(long labelId)
        {
            // Find takes the first category whose ShowTypeId matches; when none matches, a new
            // empty set is returned instead of null.
            return DataCache.Instance.OrderLabelDishTypes.Find(t => t.ShowTypeId == labelId)?.DishIds ?? new HashSet<long>();
        }
    }
}
