/*
 * Describes one operation on a stored wine line: its type, dish, spec, unit, quantity, time and
 * operator. Display properties give the type's display name, the dish name with its spec in
 * parentheses, and the quantity as a percentage for opened bottles.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;
using DALLALIN.RMS.Models.Helpers;

namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    public class WineOrderRecordItem
    {
        public long Id { get; set; }

        public WineSaveOperateType OperateType { get; set; }

        public string OperateTypeDesc => OperateType.GetEnumDisplayName();

        public long DishId { get; set; }

        public string DishName { get; set; }
        
        public string DishNameSpec => !string.IsNullOrEmpty(SpecName) ? DishName + "(" + SpecName + ")" : DishName;  // 酒品名

        public long SpecId { get; set; }

        public string SpecName { get; set; }

        public long UnitId { get; set; }

        public string UnitName { get; set; }

        public decimal OperateQuantity { get; set; }

        /// <summary>
        /// With IsOpeningBottle 1, 0.25 gives "25%"; any other flag value rounds to a whole number,
        /// so 3.4 gives "3".
        /// </summary>
        public string OperateQuantityDesc => IsOpeningBottle == 1 ? $"{OperateQuantity * 100:F0}%" : OperateQuantity.ToString("F0") ?? "";

        public int IsOpeningBottle { get; set; }

        public DateTime CreatedOn { get; set; }

        public string OperUserName { get; set; }
    }
}
