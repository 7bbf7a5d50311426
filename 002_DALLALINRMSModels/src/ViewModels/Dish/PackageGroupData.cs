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

        /// <summary>
        /// The group needs no choice: it has no optional dishes and none of its required dishes
        /// can be replaced, so its preselected dishes are ordered as they are.
        /// </summary>
        public bool IsCompleted => (PackageGroup?.PackageGroupNotMustDishList == null || PackageGroup.PackageGroupNotMustDishList.Count == 0)
            && (PackageGroup?.PackageGroupMustDishList ?? new List<PackageDishView>()).All(p => p.ReplacePackageDishList == null || p.ReplacePackageDishList.Count == 0);
    }
}
