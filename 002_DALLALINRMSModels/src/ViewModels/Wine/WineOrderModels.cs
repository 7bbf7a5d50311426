/*
 * Defines the shapes used to show a wine-save order. WineOrderBaseInfo is the header with customer
 * and status. WineOrderDetailResponseModel bundles that header with its dish lines and operation
 * records. Read-only properties turn stored values into display text: a masked phone, enum display
 * names, the dish name with its spec, and quantities shown as percentages for opened bottles.
 * WineTakeoutSelected groups chosen dish lines with a remark, and the IsSelected and
 * TakeOutQuantity members on a dish line serve that selection.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;
using DALLALIN.RMS.Models.Helpers;

namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    public class WineOrderBaseInfo
    {
        public long Id { get; set; }

        public string SerialNumber { get; set; }

        public string? CustomerName { get; set; }

        public string? CustomerPhone { get; set; }

        /// <summary>
        /// Recomputed from CustomerPhone through StringUtils.ReservePhone on each read; nothing is
        /// stored.
        /// </summary>
        public string CustomerPhoneHide => StringUtils.ReservePhone(CustomerPhone);

        public WineSaveOrderStatus Status { get; set; }

        public string StatusDesc => Status.GetEnumDisplayName();

        /// <summary>
        /// 是否跨店
        /// </summary>
        public int IsCorss { get; set; }

        public DateTime CreatedOn { get; set; }

        public string Remark { get; set; }
    }

    public class WineOrderDetailResponseModel
    {
        /// <summary>
        /// All three members start initialised, so an empty detail has a blank header and empty
        /// lists instead of nulls.
        /// </summary>
        public WineOrderBaseInfo WineOrderBaseInfo { get; set; } = new WineOrderBaseInfo();

        public List<WineOrderDishItem> DishItems { get; set; } = new List<WineOrderDishItem>();

        public List<WineOrderRecordItem> RecordItems { get; set; } = new List<WineOrderRecordItem>();
    }

    public class WineOrderDishItem
    {
        public long Id { get; set; }

        public long WineSaveOrderId { get; set; }

        public long DishId { get; set; }

        public string DishName { get; set; }

        /// <summary>
        /// For example, DishName "A" with SpecName "B" gives "A(B)"; a null or empty spec returns
        /// DishName alone.
        /// </summary>
        public string DishNameDesc => !string.IsNullOrEmpty(SpecName) ? DishName + "(" + SpecName + ")" : DishName;

        public long SpecId { get; set; }

        public string SpecName { get; set; }

        public long UnitId { get; set; }

        public string UnitName { get; set; }

        public int IsOpeningBottle { get; set; }

        public string Location { get; set; }

        /// <summary>
        /// 保存时的数量
        /// </summary>
        public decimal SaveQuantity { get; set; }

        /// <summary>
        /// When IsOpeningBottle is 1, SaveQuantity is a fraction shown as a percent: 0.35 gives
        /// "35%". Otherwise the quantity is rounded to a whole number, so 2.6 gives "3".
        /// </summary>
        public string SaveQuantityDesc => IsOpeningBottle == 1 ? $"{SaveQuantity * 100:F0}%" : SaveQuantity.ToString("F0") ?? "";

        /// <summary>
        /// 剩余库存
        /// </summary>
        public decimal RemainQuantity { get; set; }

        /// <summary>
        /// Follows the same rule as SaveQuantityDesc: an opened bottle with 0.5 remaining shows
        /// "50%".
        /// </summary>
        public string RemainQuantityDesc => IsOpeningBottle == 1 ? $"{RemainQuantity * 100:F0}%" : RemainQuantity.ToString("F0") ?? "";

        public DateTime ExpireTime { get; set; }

        /// <summary>
        /// Recomputed against DateTime.Now on each read. TimeSpan.Days truncates toward zero, so an
        /// expiry 36 hours ahead gives 1, and 12 hours past expiry gives 0 rather than -1.
        /// </summary>
        public int ExpireDay => (ExpireTime - DateTime.Now).Days;

        public WineSaveOrderStatus Status { get; set; }

        public string StatusDesc => Status.GetEnumDisplayName();

        public int IsOutside { get; set; }

        /// <summary>
        /// 数据来源
        /// </summary>
        public int Source { get; set; }

        #region 取酒列表时使用

        /// <summary>
        /// 是否选择取出
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// 取出数量
        /// </summary>
        public decimal TakeOutQuantity { get; set; }

        /// <summary>
        /// The getter shows up to two decimals and drops trailing zeros, so 1.50 becomes "1.5". The
        /// setter parses with Convert.ToDecimal in the current culture: null yields 0 and
        /// non-numeric text throws FormatException.
        /// </summary>
        public string TakeOutQuantityStr
        {
            get => this.TakeOutQuantity.ToString("0.##");
            set => this.TakeOutQuantity = Convert.ToDecimal(value);
        }
        #endregion
    }

    /// <summary>
    /// The dish list starts empty rather than null.
    /// </summary>
    public class WineTakeoutSelected
    {
        public string? Remark { get; set; }

        public List<WineOrderDishItem> DishItems { get; set; } = new List<WineOrderDishItem>();
    }
}
