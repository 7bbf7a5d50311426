/*
 * A package group: its group info plus required and optional dish lists, which PackageDishList
 * joins into one list.
 */
using DALLALIN.RMS.Models.Entitys;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.Dish
{
    /// <summary>
    /// 套餐单品标签信息
    /// </summary>
    public class PackageGroupDishView
    {
        public PackageGroupDishView()
        {
            PackageGroupMustDishList = new List<PackageDishView>();
            PackageGroupNotMustDishList = new List<PackageDishView>();
        }
        public BiDishPackageGroupInfo PackageGroup { get; set; }

        public List<PackageDishView> PackageGroupMustDishList { get; set; }
        public List<PackageDishView> PackageGroupNotMustDishList { get; set; }

        /// <summary>
        /// Builds a fresh list on each read: two required and one optional dish give three entries,
        /// required first; null or empty lists add nothing, and changes to the result leave the
        /// source lists alone.
        /// </summary>
        public List<PackageDishView> PackageDishList
        {
            get
            {
                var list = new List<PackageDishView>();
                if (PackageGroupMustDishList != null && PackageGroupMustDishList.Count > 0)
                {
                    list.AddRange(PackageGroupMustDishList);
                }
                if (PackageGroupNotMustDishList != null && PackageGroupNotMustDishList.Count > 0)
                {
                    list.AddRange(PackageGroupNotMustDishList);
                }
                return list;
            }
        }
    }
}
