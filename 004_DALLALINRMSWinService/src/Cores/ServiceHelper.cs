/*
 * Decides whether this process should do its service work. The database must be reachable, and
 * when isOnlyRunHost is true the configured run flag must also match this client's id.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.WinService.Cores;

public static class ServiceHelper
{
    public static async Task<bool> CanRun(bool isOnlyRunHost = true)
    {
        try
        {
            // Initialization is tried only while the database is not marked ok, and a throw makes
            // the result false.
            if (!DbConnectHelper.IsDbOk) await DbConnectHelper.Init();
        }
        catch (System.Exception ex)
        {
            LogUtil.Error("无法连接数据库！", ex);
            return false;
        }

        try
        {
            // Init can return without throwing yet leave the database not ok, hence this second
            // check.
            if (!DbConnectHelper.IsDbOk)
            {
                return false;
            }

            if (!Business.Infrastructure.ShopConfig.Instance.IsRegistered)
            {
                Business.Infrastructure.ShopConfig.Instance.Reset();
            }

            if (isOnlyRunHost)
            {
                // An empty flag, or one naming another client, returns false, so only the matching
                // client runs.
                if (Business.DataCache.Instance.OfflineConfig.ApiRunFlag.IsNullOrWhiteSpace() || !Business.DataCache.Instance.OfflineConfig.ApiRunFlag.Equals(Common.SecurityUtil.ClientId))
                {
                    return false;
                }
            }
        }
        catch (System.Exception ex)
        {
            LogUtil.Error("无法获取运行状态！", ex);
            return false;
        }

        return true;
    }
}
