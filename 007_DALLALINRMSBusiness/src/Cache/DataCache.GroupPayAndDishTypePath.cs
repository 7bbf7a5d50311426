/*
 * Adds an enum overload of the group-buy payment check, and fills each dish type's chain of
 * ancestor Ids for the DishTypes cache.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business
{
    public partial class DataCache
    {
        /// <summary>
        /// 是否团购支付（消费支付记录的支付模式类别）
        /// </summary>
        public static bool IsGroupPay(PaymentPatternType paymentPatternType)
        {
            return IsGroupPay((long)paymentPatternType);
        }

        /// <summary>
        /// 填写各类别的上级类别Id（沿 ParentId 向上直到顶级；上级不在列表中或成环时停止）
        /// </summary>
        private static List<BiDishTypeInfo> FillDishTypeParentPath(List<BiDishTypeInfo> dishTypes)
        {
            // When DishTypeIds repeat, the first entry is kept for the parent lookup.
            var byId = dishTypes.GroupBy(t => t.DishTypeId).ToDictionary(t => t.Key, t => t.First());
            foreach (var dishType in dishTypes)
            {
                var path = new List<long>();
                var parentId = dishType.ParentId;
                // Stops at a top level (ParentId of 0 or less), at a reference back to the type
                // itself, or at a repeated Id. A parent missing from the list is still added but
                // ends the walk. Example: for 5 → 3 → 1 → 0 the path of 5 is [3, 1].
                while (parentId > 0 && parentId != dishType.DishTypeId && !path.Contains(parentId))
                {
                    path.Add(parentId);
                    parentId = byId.TryGetValue(parentId, out var parent) ? parent.ParentId : 0;
                }
                dishType.DishTypeParentPath = path;
            }
            return dishTypes;
        }
    }
}
