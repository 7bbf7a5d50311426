/*
 * Describes a package: required and optional dish lists plus grouped dishes, flattened by
 * PackageDishList and then projected to package entries and replacement entries by the two other
 * properties. Each derived property builds a new list on every read.
 */
using DALLALIN.RMS.Models.Entitys;
using System.Collections.Generic;
using System.Linq;

namespace DALLALIN.RMS.Models.ViewModels.Dish
{
    /// <summary>
    /// 套餐信息
    /// </summary>
    public class PackageView : BaseDishView
    {
        public PackageView()
        {
            MustPackageDishList = new List<PackageDishView>();
            NotMustPackageDishList = new List<PackageDishView>();
            PackageGroupList = new List<PackageGroupDishView>();
        }

        public List<PackageGroupDishView> PackageGroupList { get; set; }


        public List<PackageDishView> MustPackageDishList { get; set; }
        public List<PackageDishView> NotMustPackageDishList { get; set; }



        /// <summary>
        /// Order of the result: required, then optional, then each group's dishes in group order,
        /// each group keeping its own required-then-optional order. Example: one required, two
        /// optional and a group with one required dish give four entries.
        /// </summary>
        public List<PackageDishView> PackageDishList
        {
            get
            {
                var list = new List<PackageDishView>();
                if (MustPackageDishList != null && MustPackageDishList.Count > 0)
                {
                    list.AddRange(MustPackageDishList);
                }
                if (NotMustPackageDishList != null && NotMustPackageDishList.Count > 0)
                {
                    list.AddRange(NotMustPackageDishList);
                }

                if (PackageGroupList != null && PackageGroupList.Count > 0)
                {
                    PackageGroupList.ForEach(a =>
                    {
                        list.AddRange(a.PackageDishList);
                    });
                }

                return list;
            }
        }
        public List<BiDishPackageInfo> DishPackageList
        {
            get
            {
                var list = new List<BiDishPackageInfo>();
                // PackageDishList is rebuilt on each of the two reads here; the result holds one
                // PackageDish per dish, null where a dish has none.
                if (PackageDishList != null && PackageDishList.Count > 0)
                {
                    list.AddRange(PackageDishList.Select(a => a.PackageDish).ToList());
                }
                return list;
            }
        }
        public List<BiDishPackageReplaceInfo> DishPackageReplaceList
        {
            get
            {
                var list = new List<BiDishPackageReplaceInfo>();
                if (PackageDishList != null && PackageDishList.Count > 0)
                {
                    // Dishes with null or empty replacement lists contribute nothing; the others
                    // contribute one ReplacePackageDish per replacement, in dish order.
                    PackageDishList.ForEach(a =>
                    {
                        if (a.ReplacePackageDishList != null && a.ReplacePackageDishList.Count > 0)
                        {
                            list.AddRange(a.ReplacePackageDishList.Select(b => b.ReplacePackageDish).ToList());
                        }
                    });
                }
                return list;
            }
        }
    }
}
