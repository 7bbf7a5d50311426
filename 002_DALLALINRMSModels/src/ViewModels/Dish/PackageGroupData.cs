namespace DALLALIN.RMS.Models.ViewModels.Dish
{
    /// <summary>
    /// Choice state for one package group: the dishes available for choice and those already
    /// picked.
    /// </summary>
    public class PackageGroupData
    {
        public PackageGroupData()
        {
            DataSouce = new List<PackageOrderDishViewModel>();
            SelectedData = new List<PackageOrderDishViewModel>();
        }

        public PackageGroupDishView PackageGroup { get; set; }
        /// <summary>
        /// Private setter keeps the same list instance. Callers change it in place.
        /// </summary>
        public List<PackageOrderDishViewModel> DataSouce { get; private set; }
        public List<PackageOrderDishViewModel> SelectedData { get; private set; }
    }
}
