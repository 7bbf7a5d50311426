/*
 * A flattened row pairing one dish with one of its specs, with text helpers for display.
 */
namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    /// <summary>
    /// 展平行：一份菜品 × 一份规格
    /// </summary>
    public class DishSpecRow
    {
        public long DishId { get; set; }
        public long SpecId { get; set; }

        public string? DishName { get; set; }
        public string? DishSerial { get; set; }
        public string? ImageUrl { get; set; }
        public long DishTypeId { get; set; }

        public string? SpecName { get; set; }
        public decimal Price { get; set; }

        public string Key { get; set; }

        public string? MnemonicCode { get; set; }
        /// <summary>
        /// For dish "Tea" with spec "Large" this gives "Tea(Large)"; an empty spec yields just
        /// DishName.
        /// </summary>
        public string DisplayText => string.IsNullOrEmpty(SpecName)
            ? DishName
            : $"{DishName}({SpecName})";
        /// <summary>
        /// A price of 12.5 shows as "¥12.50"; zero or negative prices show nothing.
        /// </summary>
        public string PriceText => Price > 0 ? $"¥{Price:F2}" : "";
    }
}
