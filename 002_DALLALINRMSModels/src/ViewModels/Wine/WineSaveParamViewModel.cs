/*
 * Builds the input for saving wines. WineSaveParamModel holds the customer and order-level fields
 * plus a list of WineSaveDishItemViewModel lines. Each line keeps its expiry label and location
 * options as JSON strings, which are deserialized with Newtonsoft.Json on every read. The selected
 * label and location are filled on first read: a single option is picked automatically, and
 * otherwise an empty model is returned until a caller sets one.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    public class WineSaveDishItemViewModel
    {
        private WineExpiredLabParamModel _selectedExpiredLab;

        private WineLocationParamModel _selectedLocation;

        public long Id { get; set; }

        public long DishId { get; set; }

        public string DishName { get; set; }

        public string DishNameDesc => !string.IsNullOrEmpty(SpecName) ? DishName + "(" + SpecName + ")" : DishName;

        public long SpecId { get; set; }

        public string SpecName { get; set; }

        public long UnitId { get; set; }

        public string UnitName { get; set; }

        public long DishTypeId { get; set; }

        public string DishTypeName { get; set; }

        public int IsOpeningBottle { get; set; }

        public int IsSaleAsOpeningBottle { get; set; }

        public int IsOutSide { get; set; }

        public string ExpiredLabItems { get; set; }

        /// <summary>
        /// Parsed again on every access, so each read returns a new list; malformed JSON makes
        /// JsonConvert throw.
        /// </summary>
        public List<WineExpiredLabParamModel> LabItems => !string.IsNullOrEmpty(ExpiredLabItems) ? JsonConvert.DeserializeObject<List<WineExpiredLabParamModel>>(ExpiredLabItems) : new List<WineExpiredLabParamModel>();  // 版签签列表

        public WineExpiredLabParamModel SelectedExpiredLab
        {
            get
            {
                // The null check makes the automatic pick run only once. After that the cached
                // value is returned, even if it is an empty model. Setting the property to null
                // makes the next read pick again.
                if (_selectedExpiredLab == null)
                {
                    _selectedExpiredLab = new WineExpiredLabParamModel();

                    var items = this.LabItems;

                    if (items.Count == 1)
                    {
                        _selectedExpiredLab = items[0];  // 版签类型有且仅有一个时直接选中
                        // Reading SelectedExpiredLab can change ExpireTime. A single label with
                        // Day 30 sets it to 30 days after that first read. With zero or several
                        // labels, ExpireTime is left unchanged.
                        ExpireTime = DateTime.Now.AddDays(_selectedExpiredLab.Day);
                    }
                }

                return _selectedExpiredLab;
            }
            set => _selectedExpiredLab = value;
        }

        public string Location { get; set; }

        public List<WineLocationParamModel> LocationItems => !string.IsNullOrEmpty(Location) ? JsonConvert.DeserializeObject<List<WineLocationParamModel>>(Location) : new List<WineLocationParamModel>();  // 酒柜位置列表

        public WineLocationParamModel SelectedLocation
        {
            get
            {
                if (_selectedLocation == null)
                {
                    var items = this.LocationItems;

                    // Unlike the label getter, this sets no other property. With zero or several
                    // locations, it caches an empty model whose Name is null.
                    _selectedLocation = items.Count == 1 ? items[0] : new WineLocationParamModel();  // 位置类型只有有且仅有一个时直接选中
                }

                return _selectedLocation;
            }
            set => _selectedLocation = value;
        }

        public WineDishScene UseScenario { get; set; }

        public decimal SaveQuantity { get; set; }

        /// <summary>
        /// Shows up to two decimals, so 2.50 becomes "2.5". The setter uses Convert.ToDecimal: null
        /// gives 0 and non-numeric text throws.
        /// </summary>
        public string SaveQuantityStr
        {
            get => this.SaveQuantity.ToString("0.##");
            set => this.SaveQuantity = Convert.ToDecimal(value);
        }

        public string QuantityRateDesc { get; set; }

        public DateTime ExpireTime { get; set; }

        /// <summary>
        /// Reads SelectedLocation and so triggers its first-read pick; it returns null when there
        /// is no single location.
        /// </summary>
        public string LocationDesc => this.SelectedLocation.Name;
    }

    /// <summary>
    /// As a record, two instances are equal when all members match, but DishItems is compared by
    /// list reference, not by content.
    /// </summary>
    public record WineSaveParamModel
    {
        public string BusinessNo { get; set; }

        public long MemberId { get; set; }

        public string CustomerName { get; set; }

        public string CustomerPhone { get; set; }

        public int IsCorss { get; set; }

        public string Remark { get; set; }

        public List<WineSaveDishItemViewModel> DishItems { get; set; }
    }
}
