/*
 * Drops the cached dish package and package group entities so that the next read reloads them.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.POS.Cores;

public partial class LocalData
{
    /// <summary>
    /// 清除缓存的套餐（套餐菜品、套餐分组），下次读取时重新加载
    /// </summary>
    public static void ClearCachesProductsPack()
    {
        DataCache.Instance.RemoveCache<BiDishPackageInfo>(false);
        DataCache.Instance.RemoveCache<BiDishPackageGroupInfo>(false);
    }
}
